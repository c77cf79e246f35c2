/*
 * Moves an attack effect along the direction Init gives at 3 units per second, destroying it 1.6
 * seconds after Init.
 */
using UnityEngine;

public class Attack : MonoBehaviour
{
	private Vector3 direction = Vector3.zero;
	private float speed = 3.0f;

	void Update () 
	{
		if (!direction.Equals(Vector2.zero))
		{
			transform.position += direction * speed * Time.smoothDeltaTime;
		}
	}

	public void Init(Vector3 direction)
	{
		this.direction = direction;
		Destroy(gameObject, 1.6f);
	}
}
