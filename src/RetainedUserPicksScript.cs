/*
 * Keeps user picks in one lazily created static instance; levelUnlocked reads multiplayerGame from
 * it, and all fields start at their defaults.
 */
using UnityEngine;

public class RetainedUserPicksScript
{
	private static RetainedUserPicksScript _instance;

	public int carSelected;

	public int diffSelected;

	public bool multiplayerGame;

	private RetainedUserPicksScript()
	{
		
	}

	public static RetainedUserPicksScript Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RetainedUserPicksScript();
			}
			return _instance;
		}
	}

   
}
