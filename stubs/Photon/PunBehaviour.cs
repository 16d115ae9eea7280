// Stand-in for PUN classic's Photon.PunBehaviour (a MonoBehaviour with photonView and the PUN callbacks as
// virtual methods) and for the GameObject.GetActive() extension of namespace Photon.Pun.
// The callbacks are called by name on every MonoBehaviour of the scene (PhotonServer.Callback).
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();

        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

namespace Photon.Pun
{
    public static class GameObjectExtensions
    {
        public static bool GetActive(this GameObject target) => target.activeInHierarchy;
    }
}
