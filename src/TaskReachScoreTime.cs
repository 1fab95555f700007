using UnityEngine;
using System.Collections.Generic;

public class TaskReachScoreTime : Task
{
	public bool timeEplaced = false;
	public SimpleTimer timer;
	public int ballsRemovedCount = 0;
    public List<Ball> ballsWithTime = new List<Ball>(); 
	
	public TaskReachScoreTime()
	{
        GameEvents.OnScoresChange += CheckTaskDone;
        GameEvents.OnMoveEnd += CheckLevelFinished;
        GameEvents.OnBallCreated += OnBallCreatedHandler;
        GameEvents.OnBallRemoved += OnBallRemovedHandler;
        GameEvents.OnLevelStartAniamtionEnd += OnGameInitialized;

        timer = SimpleTimer.SetTimeout(TimeEplacedHandler, Level.time);

        timer.UpdateTimer();
        timer.OnPause = true;
	}

    void OnGameInitialized()
    { 
        timer.OnPause = false;
    }

    void OnBallRemovedHandler(Ball sender)
    {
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
        timer = SimpleTimer.SetTimeout(TimeEplacedHandler, Level.time);
        timeEplaced = false;
    }

    protected void OnBallCreatedHandler(Ball ball)
    {
        ballsRemovedCount++;

        if (ballsRemovedCount > 35 && ballsWithTime.Count < 3)
        {
            ballsRemovedCount = 0;
            ball.haveTime = true;
            ballsWithTime.Add(ball);
        }
    }

    private void TimeEplacedHandler()
    {
        timeEplaced = true;
        Level.time = 0;

        if (Globals.state == State.PLAYING)
        { 
            CheckLevelFinished();
        }
    }


    //когда сеткончилось время а шарики не падали
    private void CheckLevelFinished()
    {
        if(Level.time == 0 && !Globals.endGameInitialized && timeEplaced && !BallFish.animationPlaying && !BallCoconut.animationPlaying)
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
        GameEvents.OnLevelStartAniamtionEnd -= OnGameInitialized;
        base.DestroyObject();
    }
}
