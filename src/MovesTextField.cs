/*
 * Plays the moves-added animation when GameEvents requests it. Its public callbacks add one move
 * to Level.moves on each OnAnimationPike and report completion from OnAnimationEnd.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MovesTextField : MonoBehaviour {

    public Text textField;
    public Animator animator;

    void Start() {
        textField = GetComponent<Text>();
        animator = GetComponent<Animator>();
        // Subscribed here and removed in OnDestroy, so the static event doesn't call into a
        // destroyed object.
        GameEvents.OnAddMovesAnimationPlay += OnAddMovesAnimationPlayHandler;
    }

    void OnDestroy() {
        GameEvents.OnAddMovesAnimationPlay -= OnAddMovesAnimationPlayHandler;
    }

	void Update () {}
	
    public void OnAnimationPike() {
        Level.moves++;
    }

    public void OnAnimationEnd() {
        GameEvents.OnMovesAnimationEnd();
    }

    private void OnAddMovesAnimationPlayHandler() {
        animator.SetTrigger("playAnimation");
    }
}
