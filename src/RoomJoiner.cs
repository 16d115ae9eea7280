using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One room list button; updateRoomsButtons fills in RoomName and is_joinable.
/// </summary>
public class RoomJoiner : MonoBehaviour {
	public string RoomName;					//created room name


	public Image icone;
	public Button bouton;
	public Text texte;

	public Sprite track;
	public Sprite steeple;
	public Sprite trail;
	public Sprite castle;
	public Sprite space;
	public Sprite transparent;


	public bool is_joinable=false;

	public void Join(){									//method called when a room is joined
		Debug.Log ("RoomName :" + RoomName);
		if (!is_joinable) {
			return;
		}

		char[] delimiterChars = {';'};
		string[] infos = RoomName.Split (delimiterChars);
		string trackType = infos [0] + infos [1];

		// The fourth field exists, empty, even without "obs", hence the explicit check.
		if(infos.Length >= 4 && infos[3].Equals ("obs")){			//if infos[3] is garbage but exists (ex: when no spectacular --> infos[3] = '' )
			if (infos [0].Equals ("Track")) {						//we switch to steeple
				Preferences.Instance.isSteeple = true;
			} else {
				Preferences.Instance.isSteeple = false;
			}
		} else {
			Preferences.Instance.isSteeple = false;
		}

		// Track100 without the steeple flag can always be joined; other rooms need multiplayerOk,
		// else the invite panel is shown.
		if(
			( (trackType.Equals("Track100")) && (!Preferences.Instance.isSteeple) )         //if track 100 : check 
					||
			( Preferences.multiplayerOk() ) 													//if arcade : check
		){
			if (infos.Length >= 3) {
				Preferences.Instance.levelType = infos [0];
				Preferences.Instance.levelDistance = infos [1];
			}
			PhotonNetwork.JoinRoom (RoomName);
		}else{
			GameObject.Find ("Interface").GetComponent<MenuControl> ().showMultiplayerBuyInvitePanel ();
		}
	}
}
