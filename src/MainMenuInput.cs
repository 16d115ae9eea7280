/*
 * Reads menu input once per frame, after other updates, and hands it to the MenuControl on the
 * same object. Cancel or xButton calls its cancel handler. While its policy panel shows, arrow
 * keys or UTurn/xButton step the policy scrollbar. Every joystick button from 0 to 19 pressed this
 * frame is logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuInput : MonoBehaviour
{
	private StandaloneInputModule sim;
	private MenuControl mc;
	private string submitButton;
    public Scrollbar _policyScroll;
    float _time;


    bool scrollPossible =true;

	void Start()
	{
        mc = GetComponent<MenuControl>();
        scrollPossible = true;  
    }

	void LateUpdate()
	{
        if (mc == null)
        {
            // The lookup is retried each frame while null, because the cancelPressed call below
            // needs it.
            mc = GetComponent<MenuControl>();
        }

        // Cancel button
        if (Input.GetButtonDown("Cancel") || Input.GetButtonDown("xButton"))
		{
			mc.cancelPressed();
		}
        if (Input.GetAxis("Vertical") > -0.1f && Input.GetAxis("Vertical") <0.1f)
        {
            scrollPossible = true;
        }

        if (mc.isShowingPolicyPanel)
        {
            // cursor up
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetButtonDown("UTurn"))
            {
                // Each press moves a tenth of the range, clamped to 0..1, so 0.95 plus 0.1 gives
                // 1.
                _policyScroll.value = Mathf.Clamp(_policyScroll.value + 0.1f, 0, 1);
                scrollPossible = false;
            }
            // cursor down
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetButtonDown("xButton"))
            {
                _policyScroll.value = Mathf.Clamp(_policyScroll.value - 0.1f, 0, 1);
                scrollPossible = false;
            }
        }
        // The button names are built as strings, "joystick button 0" through "joystick button 19".
        for (int i = 0; i < 20; i++)
        {
            if (Input.GetKeyDown("joystick button " + i))
            {
                Debug.Log("button " + i);
            }
        }
    }

}
