using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sur un champ de saisie du menu : le bouton qui prend le focus quand on appuie sur Cancel
/// dans le champ (MenuControl.cancelPressed).
/// </summary>
public class SelectCustomButton : MonoBehaviour {

	public Selectable bottomButton;
}
