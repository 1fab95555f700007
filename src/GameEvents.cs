using System;

public class GameEvents
{
    // Every event starts with an empty handler, so it can be raised with no subscriber.
    public static Action OnLocalizationChanged = delegate {};
    public static Action OnScreenSizeChanged = delegate {};
    public static Action OnGameInitialized = delegate {};
    public static Action OnScoresChange = delegate {};
    public static Action OnMovesChanged = delegate {};
    public static Action OnMoveEnd = delegate {};
    public static Action OnLevelStartAnimationEnd = delegate {};
    public static Action OnAddMovesAnimationPlay = delegate {};
    public static Action OnMovesAnimationEnd = delegate {};
    public static Action OnSoundSettingsChanged = delegate {};
    public static Action OnFirstConnect = delegate {};
    public static Action EndGameDialogClosed = delegate {};

    public static Action<Ball, Ball> OnBallSwapEnd = delegate {};
    public static Action<Ball> OnBallCreated = delegate {};
    public static Action<Ball> OnBallRemoved = delegate {};

    /// <summary>
    /// Main.Start calls this after every Awake has subscribed; the events already hold their
    /// empty handlers, so nothing is reset and no subscription is dropped.
    /// </summary>
    public static void Initialize()
    {
    }
}
