using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One step of the AI level gauge in the settings. Its level is its place in
/// SettingsScript.AILevelSelectors plus one; the steps up to the chosen level take the active
/// colour and the others the inactive one. Pressing a step chooses its level, which the settings
/// save under "AILevel".
/// </summary>
public class AILevelSelector : MonoBehaviour
{
	public Color couleurActive = Color.green;
	public Color couleurInactive = Color.grey;

	private SettingsScript getSettings()
	{
		return GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>();
	}

	private int getNiveau(SettingsScript settings)
	{
		return Array.IndexOf(settings.AILevelSelectors, GetComponent<Image>()) + 1;
	}

	public void majCouleur()
	{
		SettingsScript settings = getSettings();

		if (getNiveau(settings) <= settings.AILevel)
		{
			GetComponent<Image>().color = couleurActive;
		}
		else
		{
			GetComponent<Image>().color = couleurInactive;
		}
	}

	public void choisirNiveau()
	{
		SettingsScript settings = getSettings();

		settings.AILevel = getNiveau(settings);
		settings.majAILevelSelectors();
	}
}
