using UnityEngine;

public class UIInGameActivator : MonoBehaviour
{
    /// <summary>
    /// Show in game UI only if the visual interface is not already shown
    /// </summary>
    private MainMenuControl mmc;
    // Start is called before the first frame update
    void Start()
    {
        mmc = GetComponent<MainMenuControl>();
    }

    /// <summary>
    /// The "i" key reopens the menu only while it is hidden, so a second press does not call showUI
    /// again.
    /// </summary>
    void LateUpdate()
    {
        if (Input.GetKeyDown("i") && mmc.ui.active == false)
        {
            mmc.showUI();
        }
    }
}
