using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a menu input field: the button that gets the focus when Cancel is pressed in the field
/// (MenuControl.cancelPressed).
/// </summary>
public class SelectCustomButton : MonoBehaviour {

	public Selectable bottomButton;
}
