using UnityEngine;

/// <summary>
/// Shows the race buttons' help (jump, U-turn, lane change) until the player first uses one
/// (PlayerPrefs firstJumpDone).
/// </summary>
public class AfficheBouton : MonoBehaviour {

	public GameObject[] aidesBoutons;

	// Use this for initialization
	void Start () {
		bool afficher = PlayerPrefs.GetInt("firstJumpDone", 0) == 0;
		foreach (GameObject aide in aidesBoutons)
		{
			aide.SetActive(afficher);
		}
	}

	public void onTouchButton()
	{
		PlayerPrefs.SetInt("firstJumpDone", 1);
		Preferences.Instance.firstJumpDone = true;
		foreach (GameObject aide in aidesBoutons)
		{
			aide.SetActive(false);
		}
	}
}
