// Stand-in for iTween, which no registry serves: MoveTo moves the object by (position - where it is) over the
// time, easeInExpo or evenly. Each call is a component of its own, so that tweens on one object add up.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInExpo
	}

	private Vector3 distance;
	private float time;
	private float elapsed;
	private bool easeInExpo;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Add(target, (Vector3)args["position"], (float)args["time"], EaseType.easeInExpo.Equals(args["easetype"]));
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Add(target, position, time, false);
	}

	private static void Add(GameObject target, Vector3 position, float time, bool easeInExpo)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.distance = position - target.transform.position;
		tween.time = time;
		tween.easeInExpo = easeInExpo;
	}

	void Update()
	{
		float before = Ease(elapsed / time);
		elapsed = Math.Min(elapsed + Time.smoothDeltaTime, time);
		transform.position += distance * (Ease(elapsed / time) - before);
		if (elapsed >= time)
		{
			Destroy(this);
		}
	}

	private float Ease(float t)
	{
		if (!easeInExpo || t <= 0 || t >= 1)
		{
			return t;
		}
		return (float)Math.Pow(2, 10 * (t - 1));
	}
}
