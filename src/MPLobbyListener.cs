/// <summary>
/// What the multiplayer lobby tells the menu: a status line to show while it connects, and that
/// the lobby dialog can close. NavigationMenuPrincipal implements it.
/// </summary>
public interface MPLobbyListener
{
	void SetLobbyStatusMessage(string message);
	void HideLobby();
}
