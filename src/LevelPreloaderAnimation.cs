/*
 * Stores itself as the static instance in Start and hides its own GameObject there, so Instance is
 * null until Start has run.
 */
using UnityEngine;

using DG.Tweening;

public class LevelPreloaderAnimation : MonoBehaviour {
	
	private static LevelPreloaderAnimation _instance;

    public static LevelPreloaderAnimation Instance {
		get {
			return _instance;
		}
	}
	
	private void Start ()
	{
		_instance = this;
		gameObject.SetActive(false);
	}
	
	
	private void Update () {




	}

}
