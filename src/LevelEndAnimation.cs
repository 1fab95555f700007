/*
 * Shows the win or lose banner that ends a level. InitInfo shows the dialog, triggers the
 * animator, picks the cat image and texts, and schedules AnimationEnd after 3 seconds; the close
 * button can end it sooner. Each frame, Update places the panel vertically from animationPosition.
 * AnimationEnd notifies TaskManager once and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEndAnimation : Dialog {

	public Image popupBG;
	public Text tf_title, tf_hint;
	private Image catWin, catLose;
	/// <summary>
	/// At 0 the panel sits at bottomPoint and at 1 at topPoint.
	/// </summary>
	public float animationPosition;
	public bool animationPlaying;
	public Animator animator;
	
	public float bottomPoint;
	public float topPoint;
	private RectTransform rect;
	
	private static LevelEndAnimation _instance;
	public static LevelEndAnimation Instance
	{
		get
		{
			if(_instance == null)
			{
				SetInstance(out _instance);
			}
			return _instance;
		}
	}

	public override void Awake () {
		_instance = this;
		animator = GetComponent<Animator>();
		buttonClose = gameObject.transform.FindChild("buttonClose").gameObject.GetComponent<Button> ();
		buttonClose.onClick.AddListener(AnimationEnd);
		popupBG = gameObject.transform.FindChild("popupBG").gameObject.GetComponent<Image> ();
		tf_title = gameObject.transform.FindChild("tf_title").gameObject.GetComponent<Text> ();
		tf_hint = gameObject.transform.FindChild("tf_hint").gameObject.GetComponent<Text> ();
		catWin = transform.Find("catWin").GetComponent<Image>();
		catLose = transform.Find("catLose").GetComponent<Image>();
		rect = transform.GetComponent<RectTransform>();
		base.Awake();
		OnScreenSizeChanged ();
		GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization ();
		animationPlaying = false;
	}

	public void UpdateLocalization () {
		tf_title.text = Localization.t (catWin.gameObject.activeSelf ? "popup_congratulations_title" : "popup_faliled_title");
	}

	void Update () {
		// bottomPoint lies half the scaled popup height below the screen and topPoint the same
		// distance above it. With height 400 at scale 0.5 on a 1080 screen, these are -100 and
		// 1180, and animationPosition 0.5 gives y = 540.
		bottomPoint = -popupBG.rectTransform.sizeDelta.y / 2 * transform.localScale.x;
		topPoint = Screen.height - bottomPoint;
		transform.position = new Vector3(transform.position.x, (topPoint - bottomPoint) * animationPosition + bottomPoint, transform.position.z);
		Vector3 temp = rect.anchoredPosition;
		// Forcing anchored x to 0 keeps the panel horizontally on its anchor while only y moves.
		temp.x = 0;
		rect.anchoredPosition = temp;
	}

	internal void InitInfo(bool win){
		DialogManager.ShowDialog(this);
		animator.SetTrigger ("playAnimation");
		catWin.gameObject.SetActive(win);
		catLose.gameObject.SetActive(!win);
		tf_hint.text =  win? Localization.t ("popup_animation_complete", Level.current.id): Localization.t("level_failed_title", Level.current.id);
		tf_title.text = win? Localization.t ("popup_congratulations_title", Level.current.id): Localization.t ("popup_faliled_title", Level.current.id);
		animationPlaying = true;
		SimpleTimer.SetTimeout (AnimationEnd, 3);
		
		// Calling Update once places the panel immediately instead of waiting for the next frame.
		Update();
	}
	
	public void AnimationEnd () {
		// The flag lets only the first of the timeout and the close button notify TaskManager,
		// while HideDialog runs on both.
		if (animationPlaying) {
			animationPlaying = false;
			TaskManager.OnAnimationEnd();
		}
		DialogManager.HideDialog(this);
	}

	public override void OnScreenSizeChanged () {
		base.OnScreenSizeChanged ();
		// Shrinks the scale set by the base handler by 1.5 in either orientation.
		transform.localScale /= 1.5f;
	}
	
	public override void DestroyDialog(){
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
        GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
		_instance = null;
		base.DestroyDialog();
	}
}
