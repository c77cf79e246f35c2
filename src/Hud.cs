/*
 * Flips the levelcomplete sprite between shown and hidden on each call.
 */
using UnityEngine;

public class Hud : MonoBehaviour
{
	public void ToggleLevelCompleteMessage()
	{
		SpriteRenderer message = GameObject.Find("levelcomplete").GetComponent<SpriteRenderer>();
		message.enabled = !message.enabled;
	}
}
