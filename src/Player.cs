/*
 * Keeps the player's stats in one lazily made object, read from PlayerPrefs on the first
 * Instance() call. Level defaults to 1 and the rest to 0. Changes stay in memory until Save writes
 * all six back.
 */
using UnityEngine;

public class Player
{
	private static Player instance;
	public int level;
	public int reaction;
	public int handling;
	public int reputation;
	private int money;
	private int xp;

	public static Player Instance()
	{
		if(instance == null)
		{
			instance = new Player();
			instance.level = PlayerPrefs.GetInt("playerLevel", 1);
			instance.reaction = PlayerPrefs.GetInt("playerReaction", 0);
			instance.handling = PlayerPrefs.GetInt("playerHandling", 0);
			instance.reputation = PlayerPrefs.GetInt("playerReputation", 0);
			instance.money = PlayerPrefs.GetInt("playerMoney", 0);
			instance.xp = PlayerPrefs.GetInt("playerXP", 0);
		}
		return instance;
	}

	public int GetXP()
	{
		return xp;
	}

	public void AddMoney(int amount)
	{
		money += amount;
	}

	/// <summary>
	/// A level is gained at each 1000 XP.
	/// </summary>
	public void AddXP(int amount)
	{
		// Counts the 1000-XP marks crossed: 950 + 100 gives 1 - 0 = 1 level, and 0 + 2500 gives 2.
		level += (xp + amount) / 1000 - xp / 1000;
		xp += amount;
	}

	public void Save()
	{
		PlayerPrefs.SetInt("playerLevel", level);
		PlayerPrefs.SetInt("playerReaction", reaction);
		PlayerPrefs.SetInt("playerHandling", handling);
		PlayerPrefs.SetInt("playerReputation", reputation);
		PlayerPrefs.SetInt("playerMoney", money);
		PlayerPrefs.SetInt("playerXP", xp);
	}
}
