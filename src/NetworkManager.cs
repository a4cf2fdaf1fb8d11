/*
 * Keeps one persistent Photon connection manager: Awake sets the game version and a fixed region,
 * gives a scene PhotonView an id if it has none, and starts connecting. Room creation and joining
 * share the same room options, and the callbacks only log connection and room events.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class NetworkManager : MonoBehaviourPunCallbacks
{
    public static NetworkManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        PhotonNetwork.GameVersion = "1.0";
        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = "us";

        // Important for baked scene objects with photonView
        var localPhotonView = GetComponent<PhotonView>();
        // Only an unset id of zero or below is replaced; a positive one is kept.
        if (localPhotonView != null && localPhotonView.ViewID <= 0)
        {
            localPhotonView.ViewID = 69;
        }

        PhotonNetwork.ConnectUsingSettings();
    }




    #region ROOMS
    public void CreateRoom(string roomName)
    {
        // Up to eight players; with CleanupCacheOnLeave false, a leaving player's buffered events
        // and networked objects stay in the room.
        RoomOptions options = new RoomOptions()
        {
            IsVisible = true,
            IsOpen = true,
            MaxPlayers = 8,
            CleanupCacheOnLeave = false
        };

        PhotonNetwork.CreateRoom(roomName, options, TypedLobby.Default);
    }

    public void JoinRoom(string roomName)
    {
        // Joining is attempted only once the client is connected and ready; otherwise the request
        // is dropped with a warning.
        if (PhotonNetwork.IsConnectedAndReady)
        {
            RoomOptions options = new RoomOptions()
            {
                IsVisible = true,
                IsOpen = true,
                MaxPlayers = 8,
                CleanupCacheOnLeave = false
            };

            // Joins the named room, or creates it with the same options when it does not exist
            // yet.
            PhotonNetwork.JoinOrCreateRoom(roomName, options, TypedLobby.Default);
        }
        else
        {
            Debug.LogWarning("Tried to join room before Photon was connected.");
        }
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// An RPC so the master client can move everyone.
    /// </summary>
    [PunRPC]
    public void ChangeScene(string sceneName)
    {
        // Loads the scene through Photon; sent as an RPC it runs on every targeted client.
        PhotonNetwork.LoadLevel(sceneName);
    }

    public int CountOfPlayers()
    {
        // Photon's count of players across the whole application, not only this room.
        return PhotonNetwork.CountOfPlayers;
    }

    public bool IsMasterClient()
    {
        return PhotonNetwork.IsMasterClient;
    }
    #endregion


    public override void OnConnectedToMaster()
    {
        Debug.Log("Connected to master server. Region: " + PhotonNetwork.CloudRegion);
    }

    public override void OnCreatedRoom()
    {
        Debug.Log("Room \"" + PhotonNetwork.CurrentRoom.Name + "\" has been made");
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("Joined room: " + PhotonNetwork.CurrentRoom.Name);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.LogWarning($"JoinRoom failed. Code: {returnCode}, Message: {message}");
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarning($"Disconnected from Photon: {cause}");
    }
}
