using UnityEngine;

public class PathManager : MonoBehaviour
{
	// The level's path, set in the scene.
	public Vector3[] points;

	// Vector3.zero past the last point: the scripts read it as the path's end.
	public Vector3 GetNextPosition(int index)
	{
		// Indices from 0 up are expected; a negative one throws on the array.
		if (index >= points.Length)
		{
			return Vector3.zero;
		}
		return points[index];
	}

	public int GetClosestPathIndex(Vector3 position, bool left)
	{
		// If no point lies on the asked side, index 0 is returned.
		int closestIndex = 0;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < points.Length; i++)
		{
			float distance = (points[i] - position).magnitude;
			// A point level with the position counts for both sides. A tie keeps the lower index.
			bool onSide = left ? points[i].x <= position.x : points[i].x >= position.x;
			if (onSide && distance < closestDistance)
			{
				closestIndex = i;
				closestDistance = distance;
			}
		}
		return closestIndex;
	}
}
