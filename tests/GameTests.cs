/*
 * Drives the game through the host's text commands and checks the screens, Photon state and
 * component fields that result. Host.Start begins each test. Run sends script lines such as
 * "click", "press", "type" and "wait" one at a time. Host.Show returns the rendered screen text
 * that most assertions match against. Lobby and Play build on each other, so a test needing a
 * running map reuses the full menu path.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The jobs, then the rules they rest on, run on the example's scenes through the host's own calls.
public class GameTests
{
    /// <summary>
    /// Each line goes to Host.Do in the given order, so later commands see the state earlier ones
    /// left.
    /// </summary>
    static void Run(params string[] lines) { foreach (var line in lines) Host.Do(line); }
    static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();
    /// <summary>
    /// Matches on a substring of any logged line, so a single call can cover a message wherever it
    /// appears in a longer log entry.
    /// </summary>
    static bool Logged(string text) => Debug.lines.Any(l => l.Contains(text));

    static void Lobby()
    {
        Host.Start();
        // The name fields are filled by selecting, pressing Submit to start editing, typing, then
        // pressing Submit again to end the edit, before CreateRoom is clicked.
        Run("select PlayerName", "press Submit", "type Ann", "press Submit", "select RoomName", "press Submit", "type Den", "press Submit", "click CreateRoom");
    }

    static PlayerController Play()
    {
        Lobby();
        // The one-second wait comes before the search so the map scene holding the
        // PlayerController has loaded.
        Run("click StartGame", "wait 1");
        return Find<PlayerController>();
    }

    [Fact]
    public void StartConnectsThenEnablesCreateAndJoin()
    {
        Host.Start();
        Assert.Contains("[CreateRoom] (disabled)\n  [JoinRoom] (disabled)", Host.Show());
        // Create and Join start disabled and become enabled only after a zero wait lets the
        // connection complete.
        Run("wait 0");
        Assert.Contains("[CreateRoom]\n  [JoinRoom]\n", Host.Show());
    }

    [Fact]
    public void SubmitEditsTheSelectedFieldAndEndingSetsTheNickName()
    {
        Host.Start();
        // Selecting RoomName first and then PlayerName shows that Submit edits the field selected
        // last.
        Run("select RoomName", "select PlayerName", "press Submit", "type Ann");
        Assert.Contains("PlayerName: \"Ann\" (editing)\n  RoomName: \"\"\n", Host.Show());
        Run("press Submit");
        Assert.Equal("Ann", PhotonNetwork.NickName);
        // Cancel ends the edit that Submit reopened, so the typed "Bo" afterwards is ignored.
        Run("press Cancel", "press Submit", "press Cancel", "type Bo");
        Assert.Contains("PlayerName: \"Ann\"\n", Host.Show());
    }

    [Fact]
    public void CreateRoomShowsTheLobbyWithTypedOrGeneratedNames()
    {
        Lobby();
        Assert.Matches(@"== MainMenu: Lobby ==\n  RoomNameDisplay at .*\n    Den\n  PlayerList at .*\n    Players:\n    Ann\n  \[StartGame\]\n", Host.Show());
        Host.Start();
        Run("wait 0", "click CreateRoom");
        // With both fields left empty, the room gets a four-digit name and the player gets
        // "Player" followed by three digits.
        Assert.Matches(@"Lobby ==\n.*\n    \d{4}\n.*\n    Players:\n    Player \d{3}\n", Host.Show());
    }

    [Fact]
    public void JoinRoomShowsTheLobbyAndWarnsBeforeTheConnection()
    {
        Host.Start();
        // Calling JoinRoom before any wait only logs a warning, and the later click still joins
        // once connected.
        NetworkManager.instance.JoinRoom("Den");
        Assert.True(Logged("Tried to join room before Photon was connected."));
        Run("wait 0", "click JoinRoom");
        Assert.Contains("Lobby ==", Host.Show());
    }

    [Fact]
    public void LeavingTheLobbyReturnsToTheMainMenu()
    {
        Lobby();
        Run("click LeaveLobby", "wait 0.1");
        Assert.False(PhotonNetwork.InRoom);
        Assert.Contains("MainMenu ==\n  PlayerName: \"Ann\"\n  RoomName: \"", Host.Show());
        Assert.Contains("[CreateRoom]\n  [JoinRoom]\n", Host.Show());
    }

    [Fact]
    public void CreditsLinksOpenTheirUrlsAndNothingBesideThem()
    {
        Host.Start();
        Run("click Credits");
        // For each of five text lines, clicks at the centre of that line's height go at column 0.5
        // and column 40, and a further click lands above the text, none of which may open a URL or
        // log an error.
        for (int line = 0; line < 5; line++) Run($"click CreditsText 0.5 {-line - 0.5f}", $"click CreditsText 40 {-line - 0.5f}");
        Run("click CreditsText 0.5 0.5");
        Assert.False(Logged("OpenURL") || Logged("Error"));
        Run("click CreditsText 13 -0.5", "click CreditsText 6 -4.5");
        // Only the two link clicks open URLs, in click order, compared by the last path segment.
        Assert.Equal(new[] { "pun-2-free-119922", "kloppenheim_06_puresky" }, Debug.lines.Where(l => l.Contains("OpenURL")).Select(l => l.Split('/').Last()));
        Run("click Back");
        Assert.Contains("MainMenu ==", Host.Show());
    }

    [Fact]
    public void StartGameLoadsAMapWhereThePlayerSpawnsWithItsNametag()
    {
        var player = Play();
        Assert.Contains(Engine.scene, MenuUI.mapSceneNames);
        Assert.Contains("Gameplay ==\n  Nametag at ", Host.Show());
        Assert.Equal("Ann", player.nametag.GetComponent<TMPro.TMP_Text>().text);
        player.transform.position = new Vector3(2, 3, 0);
        Run("wait 0");
        // Moving the player to (2, 3, 0) puts the nametag one unit higher after a frame.
        Assert.Equal("(2, 4, 0)", player.nametag.transform.position.ToString());
    }

    [Fact]
    public void FirePressesAndTimeCountWhileTheRunIsInProgress()
    {
        var player = Play();
        float start = player.runTime;
        Run("press Fire", "press Fire", "wait 1");
        Assert.Equal(2, player.hitCounter);
        // The third argument is the number of decimal places the comparison uses.
        Assert.Equal(1.04f, player.runTime - start, 3);
    }

    [Fact]
    public void MenuTogglePausesAndUnpausesOnlyInAMap()
    {
        Host.Start();
        Run("press MenuToggle");
        Assert.Contains("MainMenu: MainMenu ==", Host.Show());
        Assert.False(Logged("Error"));
        Play();
        Run("press MenuToggle");
        Assert.Contains("GameplayMenu ==\n  [Resume]", Host.Show());
        Assert.Equal(ControlsType.UI, InputManager.CurrentControlsType);
        Run("press MenuToggle");
        Assert.Contains("Gameplay ==", Host.Show());
        Assert.Equal(ControlsType.Player, InputManager.CurrentControlsType);
    }

    [Fact]
    public void FinishingShowsTheFinalScoresThenBackToMenu()
    {
        Play();
        Run("press Fire", "press Fire", "wait 2", "goal");
        Assert.Matches(@"GameplayEnd ==\n  FinalScores at .*\n    Final Scores:\n    1\. Ann Time: \d\.\d{3} Hit Counter: 2\n  \[BackToMenu\]", Host.Show());
        Run("click BackToMenu", "wait 1");
        // Returning to the menu clears both name fields.
        Assert.Contains("MainMenu: MainMenu ==\n  PlayerName: \"\"\n  RoomName: \"\"\n  [CreateRoom]\n  [JoinRoom]\n", Host.Show());
    }

    [Fact]
    public void EndScoresSortByTimeThenHitsWithRetiredLast()
    {
        Lobby();
        var menu = MenuUI.instance;
        menu.UpdateAllPlayersInRoom();
        // A float.MaxValue time prints as RETIRED and sorts last. Between the two 4.000 times, the
        // entry given -2 hits prints 0 and ranks above the one with 5, and only the first row is
        // bold and underlined.
        menu.UpdateEndScores(1, float.MaxValue, 0);
        menu.UpdateEndScores(1, 4f, 5);
        menu.UpdateEndScores(1, 4f, -2);
        Assert.Equal("<smallcaps><b>Final Scores:</b></smallcaps>\n<b><u>1. Ann Time: 4.000 Hit Counter: 0</u></b>\n"
            + "2. Ann Time: 4.000 Hit Counter: 5\n3. Ann Time: RETIRED Hit Counter: 0", menu.playerFinalSubmissionsText.text);
    }

    [Fact]
    public void OnlyAnUnfinishedRunRetiresAndTheGoalRecordsOnce()
    {
        var player = Play();
        // Before reaching the goal, a retirement check replaces runTime with float.MaxValue.
        player.CheckDidNotComplete();
        Assert.Equal(float.MaxValue, player.runTime);
        player.runTime = 1;
        player.ReachedGoal();
        // A second ReachedGoal adds no win, and the later retirement check leaves the finished
        // time of 1 in place.
        player.ReachedGoal();
        player.CheckDidNotComplete();
        Assert.Equal(1, player.runTime);
        Assert.Equal(1, GameManager.instance.playersWonGame);
    }

    [Fact]
    public void APlayerLeavingDropsCountersToZeroAtMostAndOnlyTheMasterEndsTheGame()
    {
        Play();
        var game = GameManager.instance;
        game.OnPlayerLeftRoom(PhotonNetwork.LocalPlayer);
        // Leaving twice clamps both counters at zero instead of going negative.
        game.OnPlayerLeftRoom(PhotonNetwork.LocalPlayer);
        Assert.Equal((0, 0), (game.playersInGame, game.playersWonGame));
        MenuUI.instance.OnPlayerLeftRoom(PhotonNetwork.LocalPlayer);
        MenuUI.instance.OnPlayerLeftRoom(PhotonNetwork.LocalPlayer);
        // The list is rebuilt from the room's current players, so the local player stays listed.
        Assert.Equal("Players:\nAnn\n", MenuUI.instance.playerListText.text);
        PhotonNetwork.LeaveRoom();
        Run("wait 0");
        // Once out of the room this client is not the master, so recording a finish leaves the
        // Gameplay screen up.
        game.RecordPlayerFinish(1, 1, 0);
        Assert.Contains("Gameplay ==", Host.Show());
    }

    [Fact]
    public void InputManagerSwitchesMapsAndReadsOnlyEnabledOnes()
    {
        Host.Start();
        var actions = InputManager.inputActions;
        InputManager.SwitchToControls(ControlsType.Player);
        Assert.Equal((true, false), (actions.Player.enabled, actions.UI.enabled));
        InputManager.SwitchToControls(ControlsType.None);
        Assert.Equal((false, false), (actions.Player.enabled, actions.UI.enabled));
        InputManager.ToggleControls();
        // From None, a toggle moves to UI. The next toggle moves back to Player.
        Assert.Equal((ControlsType.UI, false, true), (InputManager.CurrentControlsType, actions.Player.enabled, actions.UI.enabled));
        InputManager.ToggleControls();
        Assert.Equal(ControlsType.Player, InputManager.CurrentControlsType);
        // An aim of 0.1 on x does not count as held, while 0.2 on y does.
        Run("press Aim 0.1 0");
        Assert.False(InputManager.PlayerAimWasHeldThisFrame());
        Run("press Aim 0 0.2", "press Fire");
        Assert.True(InputManager.PlayerAimWasHeldThisFrame() && InputManager.PlayerFireWasPressedThisFrame());
        InputManager.SwitchToControls(ControlsType.UI);
        // With the Player map disabled, reads report false and a zero aim.
        Assert.False(InputManager.PlayerAimWasHeldThisFrame() || InputManager.PlayerFireWasPressedThisFrame());
        Assert.Equal(Vector2.zero, InputManager.PlayerAimThisFrame());
    }

    [Fact]
    public void CoroutinesWaitScaledUnscaledAndFixedTime()
    {
        Host.Start();
        var fired = new List<string>();
        MenuUI.instance.StartCoroutine(Coroutines.DelayedAction(1, () => fired.Add("scaled")));
        // Setting timeScale to 0 stalls the scaled delay but not the unscaled one, so after 1.1
        // seconds only "unscaled" has fired.
        Time.timeScale = 0;
        MenuUI.instance.StartCoroutine(Coroutines.DelayedActionUnscaled(1, () => fired.Add("unscaled")));
        // The fixed wait is stepped by hand rather than started, and it finishes once the waited
        // time passes.
        var fixedWait = Coroutines.WaitForFixedSecondsCoroutine(1);
        Assert.True(fixedWait.MoveNext());
        Run("wait 1.1");
        Assert.Equal(new[] { "unscaled" }, fired);
        Time.timeScale = 1;
        Run("wait 1.1");
        Assert.Equal(new[] { "unscaled", "scaled" }, fired);
        Assert.False(fixedWait.MoveNext());
    }

    [Fact]
    public void CameraSizeAndLineWidthFollowTheAspect()
    {
        Play();
        Run("wait 5");
        // At 1920 by 1080 the expected size is 10 / (2 × 1.778) ≈ 2.81, read after five seconds of
        // play.
        Assert.Equal(10 / (2 * 1920 / 1080f), Find<Cinemachine.CinemachineVirtualCamera>().m_Lens.OrthographicSize, 2);
        Assert.Equal(3, GameManager.ScaledLineWidth, 4);
        // At a width of 1080 the camera size becomes 10 / (2 × 1) = 5, and the line width scales
        // from 3 to 3 × 1080 / 1920 ≈ 1.69.
        Screen.width = 1080;
        Assert.Equal(5, Find<PlayerCamera>().CalculateCameraSize(), 4);
        Assert.Equal(3 * 1080 / 1920f, GameManager.CalculateScaledLineWidth(), 4);
    }

    [Fact]
    public void SwitchingToAMissingScreenKeepsTheCurrentOne()
    {
        Host.Start();
        // ScreenType 99 matches no screen, so the main menu stays shown.
        MenuUI.instance.SwitchToScreen((ScreenType)99);
        Assert.Contains("MainMenu: MainMenu ==", Host.Show());
    }
}
