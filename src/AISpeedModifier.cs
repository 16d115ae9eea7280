using System.Collections;
using UnityEngine;

/// <summary>
/// On each AI racer: sets its pace (PlayerExtras.kSpeed) from the AI level, 1 to 20. Level 6, the
/// default of the in-race menu, keeps the racer's own pace (3.2 m/s times its coefficient); each
/// level adds or takes off 10% of it, so level 1 runs at 0.5 times and level 20 at 2.4 times.
/// </summary>
public class AISpeedModifier : MonoBehaviour
{
	public int ailevel;

	private const int NIVEAU_REFERENCE = 6;
	private const float PAS_PAR_NIVEAU = 0.1f;

	private PlayerExtras _playerExtras;
	// Factor already in kSpeed. Only the ratio of the new factor to the old one is applied, so the
	// racer's own coefficient and its boosts or penalties are kept.
	private float facteurApplique = 1f;

	// Waits one frame, so that the racer has its own parameters first: Niveau gives them in its
	// Start (PlayerExtras.setPlayerParameters), which sets kSpeed afresh.
	IEnumerator Start()
	{
		yield return null;
		// Same key and default as MainMenuControl, which changes ailevel during the race.
		ailevel = PlayerPrefs.GetInt("AILevel", NIVEAU_REFERENCE);
		updatekSpeed();
	}

	public void updatekSpeed()
	{
		if (_playerExtras == null)
		{
			_playerExtras = GetComponent<PlayerExtras>();
		}

		float facteur = 1f + (ailevel - NIVEAU_REFERENCE) * PAS_PAR_NIVEAU;
		_playerExtras.kSpeed = _playerExtras.kSpeed / facteurApplique * facteur;
		facteurApplique = facteur;
	}
}
