/*
 * Shared enums and one parameterless delegate used across the game; most of the enums are plain
 * named states.
 */
using UnityEngine;
using System.Collections;
using System;

public enum AudioClipPlayType
{
  Default,
  OneShot,
  ClipAtPoint
}

public enum AudioPlayType
{
  Default,
  OneShot,
  ClipAtPoint
}

/// <summary>
/// Starts with Off, Full, Fast and Old in the same order as ShadowProjectorMethod, then adds two
/// more values.
/// </summary>
public enum BloomRenderMethod
{
  Off,
  Full,
  Fast,
  Old,
  Ext,
  Ext2
}

public enum ButtonType
{
  None,
  Play,
  Leaderboards,
  World,
  Restart,
  Quit,
  Back,
  Level,
  Credits,
  Scores,
  Sound,
  Pause,
  Facebook,
  Twitter,
  Show,
  Hide,
  Next,
  BuyCans,
  UpgradeBall,
  SkipLevel,
  Powerup,
  Achievements,
  SwitchLanguage,
  ICloudSync,
  News,
  Option,
  MoreGames,
  Gift,
  ChallengeFriends,
  Options,
  Classic,
  Dot,
  Unlock,
  Separator
}

public delegate void Callback();

public enum ClassicFinishedState
{
  None,
  EndlessScore,
  BestScore,
  Finish
}

public enum CustomQualityLevel
{
  VeryLow,
  Low,
  Medium,
  High,
  VeryHigh
}

public enum DebugConsoleScreen
{
  Off,
  Main,
  Save,
  Gameplay,
  Logs,
  Camera,
  Details,
  Physics
}

public enum DynamicObjectType
{
  Default,
  Can,
  Ball,
  Destructible,
  Toxic,
  PropSolid
}

public enum GameMode
{
  Normal,
  Classic,
  Tutorial,
  /// <summary>
  /// Singleplayer is an alias of Normal, so both have the value 0 and compare as equal.
  /// </summary>
  Singleplayer = Normal
}

public enum HandleTouch
{
  Released,
  Pressed,
  ReleasedSpecial
}

public enum LauncherMode
{
  Queue,
  Random,
  RandomOneTime
}

public enum LevelSuccessState
{
  None,
  LevelScore,
  BallsBonus,
  TimeBonus,
  Finish
}

public enum LightLayerMode
{
  Add,
  Multiply
}

public enum LightSetupType
{
  Default,
  Sine,
  Strobe,
  Dark,
  Custom
}

public enum LocalizationTextCase
{
  None,
  Upper,
  Lower
}

public enum MenuSlideState
{
  None,
  Horizontal,
  Vertical
}

public enum MenuType
{
  Start,
  Main,
  SelectWorld,
  SelectLevel,
  GUIMain,
  GUIPause,
  GUISuccess,
  GUIFailed,
  Options,
  Achievements,
  Leaderboards,
  Info,
  GUIShop,
  GUIBalls,
  GUITutorial,
  GUIUnlocked
}

public enum OptionOnOff
{
  Off,
  On
}

public enum OptionType
{
  None,
  Sound,
  Music,
  Twitter,
  Facebook,
  iCloud
}

public enum PlatformAnimSmooth
{
  Linear,
  Cosine
}

public enum PlatformAnimType
{
  Loop,
  Once,
  PingPong
}

public enum PlatformType
{
  Scroll,
  Circle,
  Lines,
  Capsule
}

public enum ProbesDisplayType
{
  Off,
  SinglePlane,
  Volume
}

public enum ProjectorType
{
  Shadow,
  Lightmap
}

/// <summary>
/// The values match Unity's built-in render queue numbers, so a member cast to int can be assigned
/// to a material's renderQueue.
/// </summary>
public enum RenderQueueType
{
  Background = 1000,
  Geometry = 2000,
  AlphaTest = 2450,
  Transparent = 3000,
  Overlay = 4000
}

/// <summary>
/// ShadowProjector keeps its camera off for Off and picks its filter passes from Full, Fast or Old.
/// </summary>
public enum ShadowProjectorMethod
{
  Off,
  Full,
  Fast,
  Old
}

public enum ThrowType
{
  Normal,
  Timeout,
  Down,
  Stop,
  Fail
}

/// <summary>
/// SplashTexture pins the texture to the left edge for Lewo and to the right edge for Prawo; with
/// NieLep it leaves x unchanged.
/// </summary>
public enum eLepyHorizontal
{
  NieLep,
  Lewo,
  Prawo
}

public enum eLepyHorizontal2
{
  NieLep,
  Lewo,
  Prawo
}

/// <summary>
/// SplashTexture pins the texture to the top for Gora and to the bottom for Dol; with NieLep it
/// leaves y unchanged.
/// </summary>
public enum eLepyVertical
{
  NieLep,
  Gora,
  Dol
}

public enum eLepyVertical2
{
  NieLep,
  Gora,
  Dol
}
