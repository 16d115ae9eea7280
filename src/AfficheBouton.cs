using UnityEngine;

/// <summary>
/// Aide à l'écran sur les boutons de course (saut, demi-tour, changement de couloir). Elle est
/// montrée tant que le joueur ne s'en est jamais servi, et cachée dès la première utilisation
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
