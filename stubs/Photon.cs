// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime) and its server: one local client, no
// network. The server's answers come back as callbacks a frame (one hop) later, dispatched from a
// kept handler object to every enabled MonoBehaviourPunCallbacks; RPCs run on this client only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public class AppSettings { public string FixedRegion; }
    public class ServerSettings { public AppSettings AppSettings = new(); }

    public static class PhotonNetwork
    {
        public static string GameVersion;
        public static readonly ServerSettings PhotonServerSettings = new();
        public static readonly Player LocalPlayer = new() { ActorNumber = -1 };
        public static Room CurrentRoom { get; private set; }
        public static bool IsConnectedAndReady { get; private set; }
        public static string CloudRegion { get; private set; }
        static readonly List<(int frame, Action answer)> answers = new();
        static Handler handler;

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool InRoom => CurrentRoom != null;
        /// <summary>
        /// Only the local player is listed here, where PUN lists everyone in the room.
        /// </summary>
        public static Player[] PlayerList => InRoom ? new[] { LocalPlayer } : new Player[0];
        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
        public static int CountOfPlayers => IsConnectedAndReady ? 1 : 0;

        class Handler : MonoBehaviour
        {
            void Update()
            {
                foreach (var a in answers.Where(a => a.frame <= Time.frameCount).ToList())
                {
                    answers.Remove(a);
                    a.answer();
                }
            }
        }

        static void Later(int hops, Action answer)
        {
            if (handler == null)
            {
                handler = new GameObject("PhotonMono").AddComponent<Handler>();
                UnityEngine.Object.DontDestroyOnLoad(handler);
            }
            answers.Add((Time.frameCount + hops, answer));
        }

        static void Callback(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (c.enabled) callback(c);
        }

        /// <summary>Connects through the name server (one hop) to the master server (another).</summary>
        public static bool ConnectUsingSettings()
        {
            answers.Clear();
            CurrentRoom = null;
            IsConnectedAndReady = false;
            Later(2, ReachMaster);
            return true;
        }

        static void ReachMaster()
        {
            IsConnectedAndReady = true;
            // With no fixed region this stays null here, whereas PUN reports the region it picked.
            CloudRegion = PhotonServerSettings.AppSettings.FixedRegion;
            Callback(c => c.OnConnectedToMaster());
        }

        /// <summary>
        /// Room options and lobby are ignored here, and creating a room whose name is taken never
        /// fails, as it can in PUN.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null) => Enter("CreateRoom", roomName);

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => Enter("JoinOrCreateRoom", roomName);

        // No other client holds a room here, so every room entered is a new one with this client as master.
        static bool Enter(string operation, string roomName)
        {
            if (!IsConnectedAndReady || InRoom)
            {
                Debug.LogError(operation + " failed: the client is not on the master server.");
                return false;
            }
            IsConnectedAndReady = false;
            Later(1, () =>
            {
                LocalPlayer.ActorNumber = 1;
                CurrentRoom = new Room { Name = roomName, MasterClientId = 1 };
                IsConnectedAndReady = true;
                Callback(c => c.OnCreatedRoom());
                Callback(c => c.OnJoinedRoom());
            });
            return true;
        }

        /// <summary>Leaves the game server (one hop) and returns to the master server (another).</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return false;
            IsConnectedAndReady = false;
            Later(1, () =>
            {
                CurrentRoom = null;
                Callback(c => c.OnLeftRoom());
                Later(1, ReachMaster);
            });
            return true;
        }

        public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

        private static int lastViewID = 1000;

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName));
            go.transform.position = position;
            var view = go.GetComponent<PhotonView>();
            view.ViewID = ++lastViewID;
            view.Owner = LocalPlayer;
            return go;
        }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner { get; internal set; }
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        /// <summary>
        /// Every target that runs on this client runs at once here, AllViaServer included, which
        /// PUN delays for a server round trip. Buffered calls are not kept for players who join
        /// later, and methods are matched by name and parameter count only.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (ViewID <= 0)
            {
                Debug.LogError("Illegal view ID " + ViewID + " for RPC " + methodName);
                return;
            }
            if (target is RpcTarget.Others or RpcTarget.OthersBuffered || target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient) return;
            var calls = gameObject.GetComponents<MonoBehaviour>()
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC)) && m.GetParameters().Length == parameters.Length)
                    .Select(m => (c, m))).ToList();
            if (calls.Count == 0) Debug.LogError("RPC method '" + methodName + "' not found on " + gameObject.name);
            foreach (var (c, m) in calls) m.Invoke(c, parameters);
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView view;
        public PhotonView photonView => view ??= GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        /// <summary>
        /// OnJoinRoomFailed, OnDisconnected and OnPlayerLeftRoom are never raised here, while PUN
        /// raises them on a failed join, a lost connection and a departing player.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public int ActorNumber;
    }

    public class Room
    {
        public string Name { get; internal set; }
        public int MasterClientId { get; internal set; }
    }

    public class RoomOptions
    {
        public bool IsVisible, IsOpen, CleanupCacheOnLeave;
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new();
    }

    public enum DisconnectCause { None }
}
