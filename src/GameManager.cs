/*
 * Runs one networked match on each client: every client announces itself with a buffered ImInGame
 * call, and once the count reaches the room's player list the master client tells every client to
 * spawn its own player. Finish reports raise playersWonGame, and the master ends the game for all
 * players once every other player has finished. The static instance and ScaledLineWidth are shared
 * with other scripts, and ScaledLineWidth is refreshed every frame.
 */
using Photon.Pun;
using UnityEngine;

public class GameManager : MonoBehaviourPunCallbacks
{
    public static GameManager instance;
    public static float ScaledLineWidth { get; private set; }

    const int StandardScreenWidth = 1920;
    const int StandardScreenHeight = 1080;
    /// <summary>
    /// Ratio of the reference 1920×1080 screen, about 1.778; its inverse is 0.5625.
    /// </summary>
    const float StandardAspectRatio = StandardScreenWidth / (float)StandardScreenHeight;
    const float StandardAspectRatioInv = 1f / StandardAspectRatio;
    const float StandardLineWidth = 3f;

    public Transform PlayerSpawn;
    public GameObject PlayerPrefab;

    public bool gameEnded = false;
    public int playersInGame { get; set; }
    public int playersWonGame { get; set; }
    public bool GameManagerIsInitialized { get; private set; }

    public bool AlreadySpawnedMyPlayer { get; private set; }

    private void Awake()
    {
        // Keeps the first GameManager as instance; a later duplicate removes only this component
        // and skips the flag reset.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
            return;
        }

        GameManagerIsInitialized = false;
        AlreadySpawnedMyPlayer = false;
    }

    private void Start()
    {
        Debug.Log("The local GameManager is Initialized! I'll let all of the players know that I am ready to spawn in my player!");
        GameManagerIsInitialized = true;
        // AllBuffered means clients joining later still receive this announcement, and the sender
        // counts itself too.
        photonView.RPC("ImInGame", RpcTarget.AllBuffered);
    }

    private void Update()
    {
        ScaledLineWidth = CalculateScaledLineWidth();
    }

    public static float CalculateScaledLineWidth()
    {
        // Scales the 3-unit line width by how much wider the screen is than 16:9, so 1920×1080
        // gives 3 and 2560×1080 gives 3 × 2.370 × 0.5625 = 4.
        return StandardLineWidth * (Screen.width / (float)Screen.height) * StandardAspectRatioInv;
    }

    #region RPCs
    [PunRPC]
    public void RecordPlayerFinish(int id, float _runTime, int _hitCounter)
    {
        Debug.Log("Player #" + id + " has just finished the course at a time of " + _runTime.ToString("F3") + " in " + _hitCounter + " hits.");
        playersWonGame++;

        // Only the master client decides when the game ends; with 4 players it acts when the third
        // finish is recorded, or whenever one or fewer players remain.
        if (PhotonNetwork.IsMasterClient)
        {
            //Can remove the +1 bc the master client is leaving the room when they finish:
            if (PhotonNetwork.PlayerList.Length <= 1 || playersWonGame == PhotonNetwork.PlayerList.Length - 1)
            {
                MenuUI.instance.photonView.RPC("UpdateAllPlayersInRoom", RpcTarget.AllBuffered);
                var AllPlayerScripts = FindObjectsByType<PlayerController>(FindObjectsSortMode.None);
                foreach (var player in AllPlayerScripts)
                {
                    // Each player object receives the three end-of-game calls in this order,
                    // buffered so clients that join later replay them too.
                    player.photonView.RPC("CheckDidNotComplete", RpcTarget.AllBuffered);
                    player.photonView.RPC("EndGameSelf", RpcTarget.AllBuffered);
                    player.photonView.RPC("SendScoresToGameplayEnd", RpcTarget.AllBuffered);
                }
            }
        }
    }

    [PunRPC]
    void ImInGame()
    {
        playersInGame++;

        Debug.Log("Player in game map: " + playersInGame + "/" + PhotonNetwork.PlayerList.Length);
        // Spawning starts only when the count equals the room size, and only on the master client.
        if (playersInGame == PhotonNetwork.PlayerList.Length && PhotonNetwork.IsMasterClient)
        {
            SpawnPlayer();
        }
    }

    [PunRPC]
    void AssignAndSpawnPlayer()
    {
        if (AlreadySpawnedMyPlayer) return; // Don't spawn a player if we already have

        // Spawn and get a ref to my local network instance of my player
        GameObject myPlayerGameObject = PhotonNetwork.Instantiate(PlayerPrefab.name, PlayerSpawn.position, Quaternion.identity);
        var myPlayerController = myPlayerGameObject.GetComponent<PlayerController>(); // All-local ref

        // Tell everybody to run the initialize method for my new player, because my client can only see my own variables!
        myPlayerController.photonView.RPC("Initialize", RpcTarget.All, PhotonNetwork.NickName);
        // Marks this client as spawned so any later AssignAndSpawnPlayer call returns at the guard
        // above.
        AlreadySpawnedMyPlayer = true;
    }
    #endregion

    #region Methods
    void SpawnPlayer()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            photonView.RPC("AssignAndSpawnPlayer", RpcTarget.AllBuffered);
        }
    }

    public void BackToMenu()
    {
        // Leaves the Photon room, then loads the menu through a direct local call to
        // NetworkManager.ChangeScene rather than an RPC.
        PhotonNetwork.LeaveRoom(true);
        NetworkManager.instance.ChangeScene("MainMenu");
    }
    #endregion


    #region CALLBACKS
    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        // Both counters drop by one for every departing player and are clamped at zero.
        playersInGame--;
        if (playersInGame < 0) playersInGame = 0;

        playersWonGame--;
        if (playersWonGame < 0) playersWonGame = 0;
    }
    #endregion
}
