/*
 * Timed score task: the player wins if the score target has been reached when the level timer runs
 * out, and loses otherwise. The constructor subscribes to game events and starts a paused timer
 * for Level.time, which resumes when the level start animation ends. Created balls can carry a
 * time bonus that adds 5 seconds when the ball is removed. DestroyObject removes the timer and
 * unsubscribes each handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskReachScoreTime : Task
{
	public bool timeElapsed = false;
	public SimpleTimer timer;
	public int ballsCreatedCount = 0;
    public List<Ball> ballsWithTime = new List<Ball>(); 
	
	public TaskReachScoreTime()
	{
        GameEvents.OnScoresChange += CheckTaskDone;
        GameEvents.OnMoveEnd += CheckLevelFinished;
        GameEvents.OnBallCreated += OnBallCreatedHandler;
        GameEvents.OnBallRemoved += OnBallRemovedHandler;
        GameEvents.OnLevelStartAnimationEnd += OnLevelStartAnimationEndHandler;

        timer = SimpleTimer.SetTimeout(TimeElapsedHandler, Level.time);

        timer.UpdateTimer();
        // The timer stays paused until OnLevelStartAnimationEndHandler runs.
        timer.OnPause = true;
	}

    void OnLevelStartAnimationEndHandler()
    { 
        timer.OnPause = false;
    }

    void OnBallRemovedHandler(Ball sender)
    {
        // The bonus applies only before the end game starts; clearing haveTime stops the same ball
        // from adding time twice.
        if (sender.haveTime && !Globals.endGameInitialized)
        {
            timer.leftTime+=5f;

            if (ballsWithTime.Contains(sender))
                ballsWithTime.Remove(sender);

            sender.haveTime = false;
        }
    }

    internal void UpdateTimer()
    {
        SimpleTimer.RemoveTimer(timer);
        // Restarts the countdown from the current Level.time and clears timeElapsed.
        timer = SimpleTimer.SetTimeout(TimeElapsedHandler, Level.time);
        timeElapsed = false;
    }

    protected void OnBallCreatedHandler(Ball ball)
    {
        ballsCreatedCount++;

        // The 36th ball since the last bonus ball becomes a bonus ball once fewer than three are
        // held; if three are held, the count keeps growing until a slot frees.
        if (ballsCreatedCount > 35 && ballsWithTime.Count < 3)
        {
            ballsCreatedCount = 0;
            ball.haveTime = true;
            ballsWithTime.Add(ball);
        }
    }

    private void TimeElapsedHandler()
    {
        timeElapsed = true;
        // Level.time = 0 is one of the conditions CheckLevelFinished requires.
        Level.time = 0;

        if (Globals.state == State.PLAYING)
        { 
            CheckLevelFinished();
        }
    }


    //когда закончилось время а шарики не падали
    private void CheckLevelFinished()
    {
        // The end is decided once, when time is zero, the timer has elapsed and no fish or coconut
        // animation is playing; otherwise the check repeats at each move end.
        if(Level.time == 0 && !Globals.endGameInitialized && timeElapsed && !BallFish.animationPlaying && !BallCoconut.animationPlaying)
        {
            Globals.endGameInitialized = true;

            if (isDone)
                TaskManager.OnGameWin();
            else
                TaskManager.OnGameLoose();
        }
    }

    internal void Initialize(long scores)
    {   
        this.scores = scores;
    }
    public override void CheckTaskDone()
    {
        base.CheckTaskDone();
        // isDone is set once the score reaches the target and is not cleared in this class.
        if (Scores.current >= scores)
        {
            isDone = true;
        }
    }

    internal override void DestroyObject()
    {
        SimpleTimer.RemoveTimer(timer);
        GameEvents.OnScoresChange -= CheckTaskDone;
        GameEvents.OnMoveEnd -= CheckLevelFinished;
        GameEvents.OnBallCreated -= OnBallCreatedHandler;
        GameEvents.OnBallRemoved -= OnBallRemovedHandler;
        GameEvents.OnLevelStartAnimationEnd -= OnLevelStartAnimationEndHandler;
        base.DestroyObject();
    }
}
