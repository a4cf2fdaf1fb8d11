// The start: a console program that does the engine's part for the game's scripts. It lays out the
// scenes MainMenu, Map1 and Map2 as the editor would, runs frames and turns typed lines into a
// user's actions, printing what the screen shows after each.
using System;
using System.Linq;
using Cinemachine;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// One simulated frame; wait turns seconds into frames by this, so wait 1 runs 50 frames.
    /// </summary>
    public const float FrameSeconds = 0.02f;

    static void Main()
    {
        Start();
        Console.WriteLine(Show());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Do(line);
            Console.WriteLine(Show());
        }
    }

    /// <summary>A fresh start on a 1920x1080 screen: MainMenu loaded, its objects awake.</summary>
    public static void Start()
    {
        // Every root object is destroyed, time is zeroed and the log is cleared before anything is
        // built, so a second Start keeps nothing from the first run.
        Engine.Reset();
        Debug.lines.Clear();
        Screen.width = 1920;
        Screen.height = 1080;
        foreach (var scene in new[] { "MainMenu", "Map1", "Map2" }) Engine.scenes[scene] = Build;
        // LoadScene only records the scene. The first frame builds MainMenu at its end and wakes
        // it (Awake, OnEnable), and the second frame runs Start and then the first Update.
        SceneManager.LoadScene("MainMenu");
        Engine.Frame(FrameSeconds);
        Engine.Frame(FrameSeconds);
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        return go;
    }

    /// <summary>
    /// Runs while Engine.building is set, so AddComponent wakes nothing here; every component is
    /// woken afterwards in creation order, once all references are in place.
    /// </summary>
    static void Build(string scene)
    {
        bool map = scene != "MainMenu";
        Make("InputManager").AddComponent<InputManager>();
        var network = Make("NetworkManager");
        network.AddComponent<PhotonView>();
        network.AddComponent<NetworkManager>();
        // Resources.Add takes this object out of the scene, so it never wakes, and keeps it as the
        // prefab named NetworkManager; SpawnScriptManager is handed that prefab, not a live
        // object.
        Resources.Add(network);
        Make("SpawnScriptManager").AddComponent<SpawnScriptManager>().networkManager = network;
        Make("EventSystem").AddComponent<EventSystem>();

        GameManager game = null;
        if (map)
        {
            var manager = Make("GameManager");
            // PhotonView.RPC refuses view IDs of 0 or less, so the scene's views get fixed IDs
            // (Canvas 1, GameManager 2); PhotonNetwork.Instantiate numbers its views from 1001.
            manager.AddComponent<PhotonView>().ViewID = 2;
            game = manager.AddComponent<GameManager>();
            game.PlayerSpawn = Make("PlayerSpawn").transform;
            game.PlayerSpawn.position = new Vector3(scene == "Map1" ? 0 : 5, 0, 0);
            var player = Make("Player");
            player.AddComponent<PhotonView>();
            var controller = player.AddComponent<PlayerController>();
            var nametag = Make("Nametag", player);
            nametag.AddComponent<TextMeshProUGUI>();
            nametag.AddComponent<PositionConstraint>();
            controller.nametag = nametag.AddComponent<PlayerNametag>();
            // The player and its Nametag child leave the scene together, because Resources.Add
            // removes the whole tree; PhotonNetwork.Instantiate("Player", ...) clones it and gives
            // the clone an owner and a view ID.
            Resources.Add(player);
            game.PlayerPrefab = player;
            var camera = Make("Camera");
            camera.AddComponent<CinemachineVirtualCamera>();
            camera.AddComponent<PlayerCamera>();
        }

        var canvas = Make("Canvas");
        canvas.AddComponent<PhotonView>().ViewID = 1;
        var menu = canvas.AddComponent<MenuUI>();
        menu.startScreenType = map ? ScreenType.Gameplay : ScreenType.MainMenu;
        menu.startControlsType = map ? ControlsType.Player : ControlsType.UI;

        // Each screen is a Canvas child named after its type, e.g. MainMenuCredits, which is the
        // name Visible finds it by.
        GameObject Page(ScreenType type)
        {
            var screen = Make(type.ToString(), canvas);
            screen.AddComponent<MenuScreen>().type = type;
            return screen;
        }
        TMP_InputField Field(string name, GameObject screen)
        {
            var field = Make(name, screen).AddComponent<TMP_InputField>();
            field.gameObject.AddComponent<TMPInputFieldController>();
            field.gameObject.AddComponent<WebGLInputFocus>();
            return field;
        }
        Button Click(string name, GameObject screen, Action onClick)
        {
            var button = Make(name, screen).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
        TextMeshProUGUI Text(string name, GameObject screen, string text = "")
        {
            var label = Make(name, screen).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }
        void Select(GameObject screen, Component selected)
        {
            var menuScreen = screen.GetComponent<MenuScreen>();
            menuScreen.onSwitchInteractable = menuScreen.defaultInteractable = selected.gameObject;
        }

        var main = Page(ScreenType.MainMenu);
        menu.playerNameInputField = Field("PlayerName", main);
        // onEndEdit fires when a field that is being edited is deactivated, and here it hands
        // MenuUI the field itself rather than the text.
        menu.playerNameInputField.onEndEdit.AddListener(_ => menu.OnPlayerNameUpdate(menu.playerNameInputField));
        menu.roomNameInputField = Field("RoomName", main);
        menu.createRoomButton = Click("CreateRoom", main, () => menu.OnCreateRoomButton(menu.roomNameInputField));
        menu.joinRoomButton = Click("JoinRoom", main, () => menu.OnJoinRoomButton(menu.roomNameInputField));
        Click("Credits", main, menu.SwitchToMainMenuCreditsScreen);
        Select(main, menu.playerNameInputField);

        var credits = Page(ScreenType.MainMenuCredits);
        // TMP_Text strips the tags, so the first line shows as Networking: PUN 2, with link
        // linkPUN over columns 12 to 16; this text sits at the origin, so a point at (13, 0) falls
        // on that link.
        Text("CreditsText", credits, "Networking: <link=\"linkPUN\">PUN 2</link>\nLines: <link=\"linkALINE\">ALINE</link>\n"
            + "Effects: <link=\"linkFEEL\">Feel</link>\nSound: <link=\"linkUSFX\">Universal Sound FX</link>\n"
            + "Sky: <link=\"linkSKYBOX\">Kloppenheim 06</link>").gameObject.AddComponent<TMPLinkHandler>();
        Select(credits, Click("Back", credits, menu.SwitchToMainMenuScreen));

        var lobby = Page(ScreenType.Lobby);
        menu.roomNameDisplay = Text("RoomNameDisplay", lobby);
        menu.playerListText = Text("PlayerList", lobby);
        menu.startGameButton = Click("StartGame", lobby, menu.OnStartGameButton);
        Select(lobby, Click("LeaveLobby", lobby, menu.OnLeaveLobbyButton));

        Page(ScreenType.Gameplay);
        var pause = Page(ScreenType.GameplayMenu);
        Select(pause, Click("Resume", pause, menu.OnMenuPress));
        Click("BackToMenu", pause, () => game.BackToMenu());

        var end = Page(ScreenType.GameplayEnd);
        menu.playerFinalSubmissionsText = Text("FinalScores", end);
        Select(end, Click("BackToMenu", end, () => game.BackToMenu()));
    }

    /// <summary>
    /// Only objects active in the hierarchy are searched, so a hidden screen's children are not
    /// found. With duplicate names, such as the two BackToMenu buttons, the first active one in
    /// creation order wins. No match throws, and Do logs it.
    /// </summary>
    static GameObject Visible(string name) =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == name)?.gameObject
        ?? throw new ArgumentException("nothing visible is named " + name);

    /// <summary>One typed line: a user's action, then the frames that follow it.</summary>
    public static void Do(string line)
    {
        // argument is the trimmed line after the first word and one space, so "type Big Room"
        // gives "Big Room" with its inner space kept; a lone word gives null.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? line.Trim().Substring(words[0].Length + 1) : null;
        int frames = 1;
        Vector2? point = null;
        try
        {
            // A third and fourth word form a point, x then y: press uses it as the action's value
            // and click as the pointer position, so "press Aim 1 0" holds Aim at (1, 0).
            if (words.Length > 3) point = new Vector2(float.Parse(words[2]), float.Parse(words[3]));
            switch (words.FirstOrDefault())
            {
                case "select":
                    Object.FindFirstObjectByType<EventSystem>().SetSelectedGameObject(Visible(argument));
                    break;
                case "type":
                    foreach (var field in Object.FindObjectsOfType<TMP_InputField>()) field.Type(argument);
                    break;
                case "press":
                    // The matching actions are collected before any press. An action that a press
                    // handler enables is therefore not pressed by the same line, and Press itself
                    // skips one that a handler has just disabled.
                    foreach (var action in new InputActionMap[] { InputManager.inputActions.UI, InputManager.inputActions.Player }.SelectMany(m => m.actions).Where(a => a.name == words[1] && a.enabled).ToList()) action.Press(point);
                    break;
                case "click":
                    var data = new PointerEventData { position = point ?? default };
                    // Every pointer-click handler on the object is called; a Button that is not
                    // interactable ignores it.
                    foreach (var handler in Visible(words[1]).GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
                    break;
                case "wait":
                    // wait 1 gives 50 frames, and wait 0 still gives one.
                    frames = Math.Max(1, (int)MathF.Round(float.Parse(words[1]) / FrameSeconds));
                    break;
                case "goal":
                    // The local player is the PlayerController whose view this client owns; when
                    // there is none, as on MainMenu, First throws and the error is logged.
                    Object.FindObjectsOfType<PlayerController>().First(p => p.photonView.IsMine).ReachedGoal();
                    break;
                default:
                    throw new FormatException("unknown action");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Can't do \"" + line + "\": " + e.Message);
        }
        for (int i = 0; i < frames; i++) Engine.Frame(FrameSeconds);
    }

    /// <summary>What the screen shows: the visible screen, then each visible text, field and button.</summary>
    public static string Show()
    {
        // Only active screens are found, so this is the one shown; when there is none, the type
        // prints empty.
        var screen = Object.FindObjectsOfType<MenuScreen>().FirstOrDefault();
        var shown = "== " + Engine.scene + ": " + screen?.type + " ==";
        // Components come in their objects' creation order, then each object's own order. Any
        // TMP_Text, the Nametag's included, prints its position and its text without tags,
        // indented four spaces per line.
        foreach (var c in Object.FindObjectsOfType<Component>())
            shown += c switch
            {
                Button b => "\n  [" + b.gameObject.name + "]" + (b.interactable ? "" : " (disabled)"),
                TMP_InputField f => "\n  " + f.gameObject.name + ": \"" + f.text + "\"" + (f.isFocused ? " (editing)" : ""),
                TMP_Text t => "\n  " + t.gameObject.name + " at " + t.transform.position + ":\n    " + t.GetParsedText().TrimEnd().Replace("\n", "\n    "),
                _ => ""
            };
        return shown;
    }
}
