using UnityEngine;

/// <summary>
/// Shows the menu's info panel (MenuControl.infoPanel) for tempsAffichage seconds, then hides it.
/// </summary>
public class AfficheurPanel : MonoBehaviour {

	private static int visibleVariable = Animator.StringToHash("Visible");

	public bool affichageEnCours = false;
	public float tempsAffichage = 0;

	public void affiche(float temps)
	{
		tempsAffichage = temps;
		affichageEnCours = true;
		GetComponent<Animator>().SetBool(visibleVariable, true);
	}

	// Update is called once per frame
	void Update () {
		if (affichageEnCours)
		{
			tempsAffichage -= Time.deltaTime;
			if (tempsAffichage <= 0)
			{
				affichageEnCours = false;
				GetComponent<Animator>().SetBool(visibleVariable, false);
			}
		}
	}
}
