using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One local player profile slot. Its number is its place in SettingsScript.TableauPlayerSelector
/// plus one (1 to 4, as Preferences.selectedPlayerToNom numbers the players). It shows the slot's
/// name ("Create Player" while empty) and is highlighted when it is the selected player.
/// </summary>
public class PlayerSelector : MonoBehaviour
{
	public Text nomJoueur;
	public GameObject surbrillance;

	private SettingsScript getSettings()
	{
		return GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>();
	}

	private int getNumero(SettingsScript settings)
	{
		return Array.IndexOf(settings.TableauPlayerSelector, this) + 1;
	}

	public void majSelector()
	{
		SettingsScript settings = getSettings();
		int numero = getNumero(settings);

		nomJoueur.text = Preferences.selectedPlayerToNom(numero);
		surbrillance.SetActive(numero == settings.selectedPlayer);
	}

	/// <summary>
	/// The slot's button: a created player becomes the selected one (majPlayersSelector keeps the
	/// choice); an empty slot opens the create player panel.
	/// </summary>
	public void selectionnePlayer()
	{
		SettingsScript settings = getSettings();
		int numero = getNumero(settings);

		if (numero <= PlayerPrefs.GetInt("numberOfPlayers", 0))
		{
			settings.selectedPlayer = numero;
			settings.majPlayersSelector();
		}
		else
		{
			GameObject.Find("Interface").GetComponent<MenuControl>().showPlayerCreatePanel();
		}
	}
}
