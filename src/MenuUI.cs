using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

/// <summary>
/// UI and logic tracking for flow between start menu, lobby, and loading.
/// </summary>
public class MenuUI : MonoBehaviourPunCallbacks
{
    #region Class Instancing

    /// <summary>
    /// The shared instance for this class within the current scene.
    /// </summary>
    public static MenuUI instance;
    /// <summary>
    /// The name of this player's UI entry.
    /// </summary>
    private string playerName;
    /// <summary>
    /// The name of the room to create or join.
    /// </summary>
    private string roomName;

    #endregion

    [Header("Settings")]
    [SerializeField]
    public ScreenType startScreenType;
    [SerializeField]
    public ControlsType startControlsType;
    [Header("Main Screen References")]
    [SerializeField]
    public TMP_InputField playerNameInputField;
    [SerializeField]
    public TMP_InputField roomNameInputField;
    [SerializeField]
    public Button createRoomButton;
    [SerializeField]
    public Button joinRoomButton;
    [Header("Lobby Screen References")]
    [SerializeField]
    public TextMeshProUGUI playerListText;
    [SerializeField]
    public TextMeshProUGUI roomNameDisplay;
    [SerializeField]
    public Button startGameButton;

    [Header("Gameplay End Screen References")]
    [SerializeField]
    public TextMeshProUGUI playerFinalSubmissionsText;
    /// <summary>
    /// Event system being used by this UI.
    /// </summary>
    private EventSystem eventSystem;
    /// <summary>
    /// All screens decendent from this menu's parent. Useful for referencing all screens without needing a reference to a screen or the method of switching between screens.
    /// </summary>
    private List<MenuScreen> allMenuScreens;
    /// <summary>
    /// Last switched menu screen, or the start screen if no switch has occurred yet.
    /// </summary>
    private MenuScreen lastActivatedMenuScreen;
    private List<PlayerFinalScore> finalScores;

    /// <summary>
    /// Player instances present for this scene and run.
    /// </summary>
    private static Player[] _allPlayersInRoom;

    #region Scene Management 

    /// <summary>
    /// Names of map scenes chosen from when starting a game.
    /// </summary>
    public static string[] mapSceneNames = new string[] { "Map1", "Map2" };
    
    #endregion

    #region Singleton Pattern & OnEnable + OnDisable

    /// <summary>
    /// Toggles setup for the singleton pattern for class instance interaction.
    /// </summary>
    private void Awake()
    {
        //If this instance is the first instance, set the instance to this. // Otherwise, destroy this single instance to implement the singleton pattern.
        if (instance == null)
        {
            // Only the first MenuUI in the scene becomes the shared instance that other scripts
            // reach through MenuUI.instance.
            instance = this;
        }
        else if (instance != this)
        {
            // This removes only the duplicate component, not its GameObject. The return skips the
            // rest of Awake, so the duplicate never subscribes to input or hides screens.
            Destroy(this);
            return;
        }
        //Use the event system already present in the scene.
        eventSystem = FindFirstObjectByType<EventSystem>();
        // Setup continues without an event system. SetSelectedGameObject and DeselectGameObject
        // then do nothing, so controller selection is lost but the menus still switch.
        if (eventSystem == null) { Debug.LogError("Event system must be set in the MenuUI inspector! This will cause issues!"); }
        //Update our list of screens before disabling them.
        UpdateAllScreensList();
        // The order matters. GetComponentsInChildren skips inactive objects, so the screens must
        // be gathered while still active, and DisableAllScreensInList returns early on an empty
        // list.
        DisableAllScreensInList();
        //Input Actions
        InputManager.inputActions.Player.MenuToggle.performed += OnMenuPress;
        // The toggle is bound in both maps, so the pause toggle works whether player or UI
        // controls are enabled.
        InputManager.inputActions.UI.MenuToggle.performed += OnMenuPress;
        //Variables
        playerName = string.Empty;
        // These start empty rather than null so the Trim calls in the create and join handlers
        // never throw.
        roomName = string.Empty;
    }

    /// <summary>
    /// Toggles desetup of the singleton pattern as necessary.
    /// </summary>
    private void OnDestroy()
    {
        // InputManager.inputActions outlives this scene, so the handlers must be removed here or a
        // destroyed menu would keep receiving presses.
        InputManager.inputActions.Player.MenuToggle.performed -= OnMenuPress;
        InputManager.inputActions.UI.MenuToggle.performed -= OnMenuPress;
    }

    #endregion

    #region LateUpdate()

    private void Start()
    {
        //Disable buttons before connection is made so users aren't prematurely attempting to interact with the UI.
        createRoomButton.interactable = false;
        joinRoomButton.interactable = false;
        // Start runs after every Awake, so allMenuScreens is already filled and every screen is
        // disabled before the start screen is shown.
        SwitchToScreen(startScreenType);
        InputManager.SwitchToControls(startControlsType);
    }

    /// <summary>
    /// Runs last-secnd fixes, such as resetting the selected game object to ensure a selected object always exists. This is imperative for the fluid experience of our UI.
    /// </summary>
    private void LateUpdate()
    {
        // If selection is lost, for example by clicking empty space, the current screen's default
        // control is reselected so controller navigation always has a target.
        if (eventSystem != null && eventSystem.currentSelectedGameObject == null && lastActivatedMenuScreen != null && lastActivatedMenuScreen.defaultInteractable != null)
        {
            SetSelectedGameObject(lastActivatedMenuScreen.defaultInteractable);
        }
    }

    #endregion

    #region Networking Connection

    /// <summary>
    /// Networking override executed once the MasterServer is connected. This will execute before OnConnectedToMaster in our NetworkManager, thus why we reenable the buttons here and not in NetworkManager.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        //Enable buttons used for interacting with the master server when a connection has been created.
        createRoomButton.interactable = true;
        joinRoomButton.interactable = true;
    }

    /// <summary>
    /// Callback for when the 'Create Room' UI button is clicked.
    /// </summary>
    public void OnCreateRoomButton(TMP_InputField roomNameInput)
    {
        //Get the current time in ms
        long currentTimeMS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        //Get final 4 digits of time for room number
        int roomNumber = (int)(currentTimeMS % 10000);
        //Get final 3 digits of time for player number
        int playerNumber = (int)(currentTimeMS % 1000);
        
        //If the room name field is empty, simply use the current time to create the room name.
        roomName = roomNameInput.text;
        // Whitespace-only input trims to empty and gets a generated name. For example, a time
        // ending in ...1234567 gives room "4567", and a time ending in ...0042 gives "0042".
        roomName = roomName.Trim();
        roomNameInputField.SetTextWithoutNotify(roomName);
        // After Trim the name cannot be null, so only the empty case applies here.
        if (roomName == null || roomName == string.Empty)
        {
            roomName = roomNumber.ToString().PadLeft(4, '0');
            roomNameInputField.SetTextWithoutNotify(roomName);
        }
        //If the player name field is empty, simply use the current time to create the player name.
        playerName = playerName.Trim();
        // The trimmed name is sent to PhotonNetwork.NickName first. If it is blank, it is replaced
        // below, for example "Player 567" from a time ending in ...567.
        OnPlayerNameUpdate(playerName);
        playerNameInputField.SetTextWithoutNotify(playerName);
        if (playerName == null || playerName == string.Empty)
        {
            // The player number is the last three digits of the same timestamp as the room number,
            // so it repeats the room number's last three digits.
            playerName = "Player " + playerNumber.ToString().PadLeft(3, '0');
            OnPlayerNameUpdate(playerName);
            playerNameInputField.SetTextWithoutNotify(playerName);
        }
        //Set the room display in the lobby to the name of the room.
        roomNameDisplay.text = roomName;
        //Create room
        NetworkManager.instance.CreateRoom(roomNameInput.text);
    }

    /// <summary>
    /// Callback for when the 'Join Room' UI button is clicked.
    /// </summary>
    public void OnJoinRoomButton(TMP_InputField roomNameInput)
    {
        //Get the current time in ms
        long currentTimeMS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        //Get final 4 digits of time for room number
        int roomNumber = (int)(currentTimeMS % 10000);
        //Get final 3 digits of time for player number
        int playerNumber = (int)(currentTimeMS % 1000);
        
        //If the room name field is empty, simply use the current time to create the room name.
        roomName = roomNameInput.text;
        roomName = roomName.Trim();
        roomNameInputField.SetTextWithoutNotify(roomName);
        // The join path uses the same fallback as room creation. A blank field therefore joins a
        // room named from the current time, such as "4567".
        if (roomName == null || roomName == string.Empty)
        {
            roomName = roomNumber.ToString().PadLeft(4, '0');
            roomNameInputField.SetTextWithoutNotify(roomName);
        }
        //If the player name field is empty, simply use the current time to create the player name.
        playerName = playerName.Trim();
        OnPlayerNameUpdate(playerName);
        playerNameInputField.SetTextWithoutNotify(playerName);
        if (playerName == null || playerName == string.Empty)
        {
            playerName = "Player " + playerNumber.ToString().PadLeft(3, '0');
            OnPlayerNameUpdate(playerName);
            playerNameInputField.SetTextWithoutNotify(playerName);
        }
        //Set the room display in the lobby to the name of the room.
        roomNameDisplay.text = roomName;
        //Join Room
        NetworkManager.instance.JoinRoom(roomNameInput.text);
    }

    /// <summary>
    /// Callback to update the player name when stored within PhotonServerSettings (essentially a preset nickname replacing the 'default' username) and our UI display.
    /// </summary>
    /// <param name="playerNameInput">Input field holding the new nickname for this player</param>
    public void OnPlayerNameUpdate(TMP_InputField playerNameInput)
    {
        // Unlike the create and join paths, this version stores the field text without trimming.
        PhotonNetwork.NickName = playerNameInput.text;
        playerName = playerNameInput.text;
        // The field is updated without raising its change events.
        playerNameInputField.SetTextWithoutNotify(playerName);
    }

    /// <summary>
    /// Callback to update the player name when stored within PhotonServerSettings (essentially a preset nickname replacing the 'default' username) and our UI display, when you know nothing input *was* present for the player name.
    /// </summary>
    /// <param name="nickName">New nickname for this player</param>
    public void OnPlayerNameUpdate(string nickName)
    {
        PhotonNetwork.NickName = nickName;
        playerName = nickName;
        playerNameInputField.SetTextWithoutNotify(playerName);
    }

    /// <summary>
    /// Updates the UI display of this player as well as the start button's enabled status.
    /// </summary>
    [PunRPC]
    public void UpdateLobbyUI()
    {
        //Loop through players. Update player list display
        // The list is rebuilt from scratch each call, so repeated RPCs never duplicate names.
        playerListText.text = string.Empty;
        playerListText.text += "Players:\n";
        foreach (Player p in PhotonNetwork.PlayerList)
        {
            playerListText.text += p.NickName + "\n";
        }
        //Update start game button based on whether this player is a master client or not.
        if (PhotonNetwork.IsMasterClient)
        {
            // Only the master client can start. OnPlayerLeftRoom reruns this, so if the host
            // leaves, the new master's button is enabled.
            startGameButton.interactable = true;
        }
        else
        {
            startGameButton.interactable = false;
        }
    }

    #endregion

    #region Joining Room 

    /// <summary>
    /// Networking override invoked when the player successfully joins a room and displays the lobby screen for all connected menus.
    /// </summary>
    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() has been called, moving to the Lobby UI!");
        SwitchToScreen(ScreenType.Lobby);
        // Every client in the room refreshes its list, including the client that just joined.
        photonView.RPC("UpdateLobbyUI", RpcTarget.All);
    }

    /// <summary>
    /// Networking override invoked when a player leaves the room, updating the player list UIs appropriately.
    /// </summary>
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        //Update the lobby UI to remove the player.
        UpdateLobbyUI();
    }

    /// <summary>
    /// Callback for when the 'Leave Lobby' UI button is clicked.
    /// </summary>
    public void OnLeaveLobbyButton()
    {
        //Disconnect from room.
        PhotonNetwork.LeaveRoom();
        // The screen changes at once, without waiting for Photon to confirm the leave.
        SwitchToScreen(ScreenType.MainMenu);
    }
    
    #endregion

    #region Scene Management

    /// <summary>
    /// Switches the scene through the NetworkManager.
    /// </summary>
    /// <param name="sceneName">Name of scene to switch to.</param>
    public void ChangeScenePhoton(string sceneName)
    {
        // The scene change goes through NetworkManager instead of loading locally.
        NetworkManager.instance.ChangeScene(sceneName);
    }
    
    /// <summary>
    /// Switches the scene on the local client for offline or occasional functionality.
    /// </summary>
    /// <param name="sceneName">Name of scene to switch to.</param>
    public void ChangeSceneLocal(string sceneName)
    {
        // This loads only on this client. Other players in the room stay in their current scene.
        SceneManager.LoadScene(sceneName);
    }

    #endregion

    #region Lobby Screen

    /// <summary>
    /// Callback invoked when the server is prepared to leave the lobby and begin game.
    /// </summary>
    public void OnStartGameButton()
    {
        // Only the client that presses Start picks the map. The int overload of Random.Range
        // excludes its maximum, so the index is always 0 to Length - 1.
        if (NetworkManager.instance == null)
        {
            Debug.LogError("NetworkManager instance is null!");
            return;
        }

        if (NetworkManager.instance.photonView == null)
        {
            Debug.LogError("PhotonView is null on NetworkManager!");
            return;
        }

        //Switch all clients to a randomly chosen map scene.
        NetworkManager.instance.photonView.RPC(
            "ChangeScene",
            RpcTarget.All,
            mapSceneNames[UnityEngine.Random.Range(0, mapSceneNames.Length)]);
    }

    #endregion

    #region Input Handling

    /// <summary>
    /// Instructs the event system to indicate a new selected game object.
    /// </summary>
    public void SetSelectedGameObject(GameObject gameObject)
    {
        if (eventSystem == null){ return; }
        eventSystem.SetSelectedGameObject(gameObject);
    }

    /// <summary>
    /// Instructs the event system to deselect the selected game object.
    /// </summary>
    public void DeselectGameObject()
    {
        if (eventSystem == null) { return; } 
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Invokes when the 'Menu Toggle' button is pressed on a controller or on the keyboard.
    /// </summary>
    public void OnMenuPress(InputAction.CallbackContext context) { OnMenuPress(); }

    /// <summary>
    /// Invokes when the 'Menu Toggle' button is pressed on a controller or on the keyboard.
    /// </summary>
    public void OnMenuPress()
    {
        // Pause toggling applies only in gameplay scenes. In menu scenes the press is ignored.
        if (startScreenType == ScreenType.Gameplay || startScreenType == ScreenType.GameplayMenu)
        {
            // This relies on Start having already shown a screen. lastActivatedMenuScreen is null
            // until then.
            switch (lastActivatedMenuScreen.type)
            {
                case ScreenType.Gameplay:
                    SwitchToUIControls();
                    SwitchToScreen(ScreenType.GameplayMenu);
                    break;
                    
                case ScreenType.GameplayMenu: // If we're back in our desired 'main gameplay' menu (I.E. we basically un-pause), switch back to player controls and switch to the gameplay screen;
                    SwitchToPlayerControls();
                    SwitchToScreen(ScreenType.Gameplay);
                    break;
                    
                default:
                    // The end screen also lands here, so pressing the toggle there changes
                    // nothing.
                    Debug.LogError("Something had gone wrong with the screen switching! The lastActivatedMenuScreen does not reflect the fact that our startScreenType was part of the gameplay.");
                    break;
            }
        }
    }

    #endregion

    #region Screen Toggling

    /// <summary>
    /// Switches menu screens in the scene.
    /// </summary>
    /// <param name="type">Identifier for screens in the scene, used to disable all screens and enable specific screens.</param>
    public void SwitchToScreen(ScreenType type)
    {
        //Switch to screen if it exists by finding it in our list, enabling it, and indicating what the player should select to start using it.
        MenuScreen screen = allMenuScreens.Find(x => x.IsScreenType(type));
        // An unknown type leaves the current screen active and the selection unchanged.
        if (screen != null)
        {
            if (lastActivatedMenuScreen != null)
            {
                // Only the previously shown screen is disabled, not every screen in the list.
                lastActivatedMenuScreen.DisableScreen();
            }
            screen.gameObject.SetActive(true);
            // Clearing the selection first makes the event system fire select events on the new
            // target even if it was already selected.
            DeselectGameObject();
            SetSelectedGameObject(screen.onSwitchInteractable);
            // This is recorded for the LateUpdate reselection and for OnMenuPress.
            lastActivatedMenuScreen = screen;
        }
        else
        {
            //Otherwise, debug log that such a screen does not exist in the hierarchy.
            Debug.LogWarning("No screen of ScreenType " + type + " found!");
        }
    }

    #endregion

    #region UI Callback Input Functions

    #region Gameplay End Screen

    [PunRPC]
    public void UpdateAllPlayersInRoom()
    {
        // Names on the end screen are looked up in this snapshot, so it must be filled before the
        // first UpdateEndScores call.
        _allPlayersInRoom = PhotonNetwork.PlayerList;
    }

    [PunRPC]
    public void UpdateEndScores(int id, float runTime, int hitCounter)
    {
        //Instantiate the list if necessary
        if (finalScores == null)
        {
            // Scores build up for the life of this component. Each call adds a row, so a repeated
            // id shows twice.
            finalScores = new List<PlayerFinalScore>();
        }

        //Create this specific player's score before sorting our list.
        var p = new PlayerFinalScore(id, runTime, hitCounter);
        finalScores.Add(p);
        // The list is re-sorted on every arrival, so the first row is always the current leader
        // under PlayerFinalScore's comparison.
        finalScores.Sort(PlayerFinalScore.CompareScoresByScoringStandard);

        //Use the sorted list to create a specific order of reporting (first -> last).
        // The whole table is rewritten from the sorted list on every call.
        playerFinalSubmissionsText.text = string.Empty;
        playerFinalSubmissionsText.text += "<smallcaps><b>Final Scores:</b></smallcaps>\n";
        for (int i = 0; i < finalScores.Count; i++)
        {
            //Write the first standing for the victory screen slightly differently.
            if (i == 0) { playerFinalSubmissionsText.text += "<b><u>"; }
            // First() throws if the id is missing from the snapshot. A run time of MaxValue or
            // infinity shows as RETIRED, otherwise for example 83.4567 shows as "83.457". The
            // clamp turns negative hit counts into 0, so -2 shows as 0 and 5 stays 5.
            playerFinalSubmissionsText.text += (i + 1) + ". " + _allPlayersInRoom.Where(x => x.ActorNumber == finalScores[i].id).First().NickName + " Time: " + (finalScores[i].runTime == float.MaxValue || finalScores[i].runTime == float.PositiveInfinity ? "RETIRED" : finalScores[i].runTime.ToString("F3")) + " Hit Counter: " + Mathf.Clamp(finalScores[i].hitCounter, 0, Mathf.Abs(finalScores[i].hitCounter)); //Write the standing, then the player name, then the time, then the hit counter.
            if (i == 0) { playerFinalSubmissionsText.text += "</u></b>"; }
            //Write new line depending on the above logic.
            if (i < finalScores.Count - 1) { playerFinalSubmissionsText.text += "\n"; }
        }
    }

    #endregion

    #endregion

    #region Direct Input Callback Functions

    public void SwitchToPlayerControls()
    {
        InputManager.SwitchToPlayerControls();
    }

    public void SwitchToUIControls()
    {
        InputManager.SwitchToUIControls();
    }

    public void SwitchToMainMenuScreen()
    {
        SwitchToScreen(ScreenType.MainMenu);
    }

    public void SwitchToMainMenuCreditsScreen()
    {
        SwitchToScreen(ScreenType.MainMenuCredits);
    }

    public void SwitchToLobbyScreen()
    {
        SwitchToScreen(ScreenType.Lobby);
    }

    public void SwitchToGameplayScreen()
    {
        SwitchToScreen(ScreenType.Gameplay);
    }
    
    public void SwitchToGameplayMenuScreen()
    {
        SwitchToScreen(ScreenType.GameplayMenu);
    }

    public void SwitchToGameplayEndScreen()
    {
        SwitchToScreen(ScreenType.GameplayEnd);
    }

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Disables all screens decendent from the parent of this component.
    /// </summary>
    public void DisableAllScreensInList()
    {
        // The early return also skips the deselect below.
        if (allMenuScreens == null || allMenuScreens.Count == 0) { return; } //If we've never queried for all screens before, quit.
        allMenuScreens.ForEach(x => { x.DisableScreen(); });
        DeselectGameObject(); //For safety, deselect whatever game object is currently selected in the UI.
    }

    /// <summary>
    /// Updates list of all menu screens found decendent from the parent of this component.
    /// </summary>
    public void UpdateAllScreensList()
    {
        // This includes this object's own MenuScreen if it has one, but only screens that are
        // active at call time.
        allMenuScreens = this.GetComponentsInChildren<MenuScreen>().ToList();
    }

    #endregion
}
