// Stand-in for PUN classic's Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the callbacks src overrides).

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	/// <summary>
	/// Only nine of PUN's callbacks are declared here, each an empty virtual method.
	/// </summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnJoinedLobby() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
	}
}
