/*
 * Attached to a settings tab, this component opens the tab's panel as soon as the UI event system
 * selects it. Moving focus with keys or a gamepad therefore switches panels without a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SettingsMenuMove : MonoBehaviour, ISelectHandler {
    /// <summary>
    /// Names the panel this tab opens, as one of the SettingsMenuControl panel constants. Any other
    /// value, including the default 0, makes OnSelect do nothing.
    /// </summary>
    public int type1 = 0;
    public SettingsMenuControl settingsMenu;

    public void OnSelect(BaseEventData eventData)
    {
            // Skips the call when this panel is already open, although the show methods guard
            // against that case too.
            if (type1 != settingsMenu.selectedPanel)
            {
                switch (type1)
                {
                    case SettingsMenuControl.SENSOR_PANEL:
                        settingsMenu.showSensorPanel();
                        break;
                    case SettingsMenuControl.USERS_PANEL:
                        settingsMenu.showUsersPanel();
                        break;
                    case SettingsMenuControl.HR_FLIC_PANEL:
                        settingsMenu.showHRFlicPanel();
                        break;
                    case SettingsMenuControl.UPLOAD_PANEL:
                        settingsMenu.showUploadPanel();
                        break;
                }
            }
    }
}
