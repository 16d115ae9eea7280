using UnityEngine;

/// <summary>
/// The training selector (MenuControl.trainingSelectorPanel): a list of trainings per distance. The
/// choice goes to Preferences.Instance.entrainementChoisi, which TrainingIndicator reads in the race.
/// </summary>
public class TrainingSelectorMenuControl : MonoBehaviour
{
	public GameObject trainings100Panel;
	public GameObject trainings400Panel;
	public GameObject trainings1000Panel;
	public GameObject trainings2000Panel;
	public GameObject trainings5000Panel;
	public GameObject trainings10000Panel;
	public GameObject trainings20000Panel;
	public GameObject trainings40000Panel;

	// Dernière entrée (vide) de TrainingIndicator.tableauEntrainement : sans palier, la consigne
	// reste celle de la distance de la course
	public const int ENTRAINEMENT_AUTOMATIQUE = 40;

	private static int visibleVariable = Animator.StringToHash("Visible");

	/// <summary>
	/// Selects the automatic training and shows the list of the chosen distance.
	/// </summary>
	public void selectAutomaticTraning()
	{
		Preferences.Instance.entrainementChoisi = ENTRAINEMENT_AUTOMATIQUE;
		switch (Preferences.Instance.levelDistance)
		{
			case "100":
				ToggleTrainings100Panel();
				break;

			case "400":
				ToggleTrainings400Panel();
				break;

			case "1000":
				ToggleTrainings1000Panel();
				break;

			case "2000":
				ToggleTrainings2000Panel();
				break;

			case "5000":
				ToggleTrainings5000Panel();
				break;

			case "10000":
				ToggleTrainings10000Panel();
				break;

			case "21097":
				ToggleTrainings20000Panel();
				break;

			case "42195":
				ToggleTrainings40000Panel();
				break;
		}
	}

	/// <summary>
	/// A training's button: numeroEntrainement indexes TrainingIndicator.tableauEntrainement. The game
	/// starts as from the menu.
	/// </summary>
	public void selectTraining(int numeroEntrainement)
	{
		Preferences.Instance.entrainementChoisi = numeroEntrainement;
		GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().launchGame();
	}

	public void ToggleTrainings100Panel()
	{
		TogglePanel(trainings100Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings400Panel()
	{
		TogglePanel(trainings400Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings1000Panel()
	{
		TogglePanel(trainings1000Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings2000Panel()
	{
		TogglePanel(trainings2000Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings5000Panel()
	{
		TogglePanel(trainings5000Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings10000Panel()
	{
		TogglePanel(trainings10000Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings20000Panel()
	{
		TogglePanel(trainings20000Panel.GetComponent<Animator>());
	}

	public void ToggleTrainings40000Panel()
	{
		TogglePanel(trainings40000Panel.GetComponent<Animator>());
	}

	public void TogglePanel(Animator panelAnimator)
	{
		panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
	}
}
