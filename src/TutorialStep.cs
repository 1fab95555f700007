/*
 * Runs one tutorial step: it shows itself, highlights its cells through Tutorial, and either waits
 * for a tap or limits the field to the balls at its allowedSwitch positions. It then waits for
 * those two balls to be swapped. Initialize must come before StartStep. The Done path cancels the
 * tap timeout, unsubscribes from game events, hides the step and asks Tutorial for the next one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialStep : MonoBehaviour {

	public Image darkArea, panda, popupBG;
	public Text tf_title, tf_discription;
	public bool tapStep;
	public int levelKey;
	public List<Vector2> highlightCells, allowedSwitch;
	public SimpleTimer closeTapStepTimer;

	void Awake () {
		tf_title = transform.Find("popupBG/tf_title").GetComponent<Text>();
		tf_discription = transform.Find("tf_discription") ? transform.Find("tf_discription").GetComponent<Text>() : null;
	}

	/// <summary>
	/// Stores the cell lists that StartStep reads. A null allowedSwitch means the field is not
	/// restricted and no swap or move events are subscribed.
	/// </summary>
	public void Initialize(List<Vector2> highlightCells, List<Vector2> allowedSwitch, bool tapStep = false){
		this.highlightCells = highlightCells;
		this.allowedSwitch = allowedSwitch;
		this.tapStep = tapStep;
	}

	public void DrawCellsWholes(){

	}
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// step and substep are zero-based, and the key adds one to each, so step 0 with substep 2
	/// reads "tutorial_1.3_title".
	/// </summary>
	internal void StartStep(int step, int substep){
		gameObject.SetActive(true);
		Tutorial.HighlightCells(highlightCells);
		if(allowedSwitch != null){
			// A fresh list replaces any earlier one, so balls allowed by a previous step are no
			// longer allowed.
			Globals.field.allowedSwitches = new List<Ball>();
			for (int i = 0; i < allowedSwitch.Count; i++) {
				Globals.field.allowedSwitches.Add(Cell.GetBall(allowedSwitch[i]));	
			}
			GameEvents.OnBallSwapEnd += OnBallsSwappedHandler;
			GameEvents.OnMoveEnd += OnMoveEndHandler;
		}
		Tutorial.Instance.popupBG.gameObject.SetActive(tapStep);
		Globals.tutorialTapStep = tapStep;
		if(tapStep){
			closeTapStepTimer = SimpleTimer.SetTimeout(Done, 5f);
		}
		tf_title.text = Localization.t("tutorial_" + (step + 1) + "." + (substep + 1) + "_title");
		if(tf_discription){
			tf_discription.text = Localization.t("tutorial_" + (step + 1) + "." + (substep + 1) + "_description");
		}
	}

	/// <summary>
	/// Balls are looked up again by cell position after every move, so the allowed list follows
	/// whatever ball now sits in each cell.
	/// </summary>
	void OnMoveEndHandler(){
		Tutorial.HighlightCells(highlightCells);
		if(allowedSwitch != null){
			Globals.field.allowedSwitches = new List<Ball>();
			for (int i = 0; i < allowedSwitch.Count; i++) {
				Globals.field.allowedSwitches.Add(Cell.GetBall(allowedSwitch[i]));	
			}
		}
	}

	void OnBallsSwappedHandler (Ball selected, Ball target)
	{
		// The step completes only when both swapped balls are in the allowed list.
		if(Globals.field.allowedSwitches.Count > 0 
			&& Globals.field.allowedSwitches.Contains(selected)
			&& Globals.field.allowedSwitches.Contains(target)){
			Done();
		}
	}

	internal void Done(){
		// Removing the timer stops a tap step's 5-second timeout from calling Done again after the
		// step has already ended.
		SimpleTimer.RemoveTimer(closeTapStepTimer);
		DestroyObject();
		Tutorial.Instance.SetNextStep();
	}

	internal void DestroyObject(){
		SimpleTimer.RemoveTimer(closeTapStepTimer);
		// Removing a handler that was never added has no effect, so tap steps can share this path.
		GameEvents.OnBallSwapEnd -= OnBallsSwappedHandler;
		GameEvents.OnMoveEnd -= OnMoveEndHandler;
		// Any exception from deactivating is swallowed, so Done still goes on to SetNextStep.
		try {
			gameObject.SetActive(false);
		} catch (System.Exception) {
		}
	}
}
