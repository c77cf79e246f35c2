/*
 * Keeps player health in static fields, so it carries across level loads until Reset;
 * ConsumeHealth subtracts and clamps at zero.
 */
using UnityEngine;

public class PlayerInfo
{
	private static readonly int START_HEALTH = 3;
	public static readonly int START_ANGER = 25;
	private static int currentHealth = START_HEALTH;

	public static int Health
	{
		get
		{
			return currentHealth;
		}
	}

	public static int ConsumeHealth(int amount)
	{
		currentHealth -= amount;
		currentHealth = Mathf.Max(0, currentHealth);
		return currentHealth;
	}

	public static void Reset()
	{
		currentHealth = START_HEALTH;
	}
}
