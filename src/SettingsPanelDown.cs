/*
 * Each frame, when the down arrow is pressed, this checks whether UI focus is on one of the four
 * panels' default controls and, if so, opens that panel through SettingsMenuControl.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class SettingsPanelDown : MonoBehaviour
{
    public SettingsMenuControl settingsMenu;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("down"))
        {
            // currentSelectedGameObject is null when nothing has focus; the show methods do
            // nothing if their panel is already selected.
            if (EventSystem.current.currentSelectedGameObject == settingsMenu.HRFlicDefaultSelectable.gameObject)
            {
                settingsMenu.showHRFlicPanel();
            }
        }
        // The four checks are independent and all use the same key press. Only the check whose
        // default control holds focus does anything, and every default control must be assigned.
        if (Input.GetKeyDown("down"))
        {
            if (EventSystem.current.currentSelectedGameObject == settingsMenu.sensorDefaultSelectable.gameObject)
            {
                settingsMenu.showSensorPanel();
            }
        }

        if (Input.GetKeyDown("down"))
        {
            if (EventSystem.current.currentSelectedGameObject == settingsMenu.UploadDefaultSelectable.gameObject)
            {
                settingsMenu.showUploadPanel();
            }
        }

        if (Input.GetKeyDown("down"))
        {
            if (EventSystem.current.currentSelectedGameObject == settingsMenu.usersDefaultSelectable.gameObject)
            {
                settingsMenu.showUsersPanel();
            }
        }
    }
}
