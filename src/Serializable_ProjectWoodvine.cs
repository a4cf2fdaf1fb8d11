/*
 * Declares shared enums naming game screens, input control modes and player progress stages.
 */
using UnityEngine;

public enum ScreenType { MainMenu, MainMenuCredits, Lobby, Gameplay, GameplayMenu, GameplayEnd };

public enum ControlsType { None, Player, UI };

public enum PlayerState { Pregame, InProgress, Success };
