/*
 * Shows a level-goal banner that slides vertically across the screen before play starts. InitInfo
 * fills the title and goal text from Level.current, starts the animator and arms a timer. Each
 * frame, Update maps animationPosition onto a y coordinate. AnimationEnd is reached from the timer
 * or from the close button, marks the game as started and opens the tutorial. That happens only on
 * the first call for each showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelStartAnimation : Dialog
{
    public bool animationPlaying = false;

    public float animationPosition;

    public RectTransform rect;

    public Animator animator;

    static LevelStartAnimation _instance;

    public Image popupBG;

    /// <summary>
    /// Recomputed every frame in Update from the background height and the current scale.
    /// </summary>
    public float bottomPoint;

    public float topPoint;

    Text tf_task1, tf_task2;

    public static LevelStartAnimation Instance
    {
        get
        {
            if (_instance == null)
                SetInstance<LevelStartAnimation>(out _instance);
            return _instance;
        }
    }

    public override void Awake()
    {
        _instance = this;
        animatedShow = false;
        buttonClose = base.gameObject.transform.FindChild("buttonClose").gameObject.GetComponent<Button>();
        buttonClose.onClick.AddListener(AnimationEnd);
        popupBG = base.gameObject.transform.FindChild("popupBG").gameObject.GetComponent<Image>();
        tf_task1 = transform.Find("BG/tf_task1").GetComponent<Text>();
        tf_task2 = transform.Find("BG/tf_task2").GetComponent<Text>();
        base.Awake();
        OnScreenSizeChanged();
        // Unsubscribed in DestroyDialog.
        GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
        animationPlaying = false;
    }

    void Update()
    {
        // bottomPoint puts the banner just below the screen and topPoint puts it just above. For
        // example, with a 400-high background, scale 0.5 and a 1080 screen, bottom is -100 and top
        // is 1180. An animationPosition of 0.5 then gives y = 1280 * 0.5 - 100 = 540, the middle
        // of the screen. Nothing in this class writes animationPosition.
        bottomPoint = -popupBG.rectTransform.sizeDelta.y / 2 * base.transform.localScale.x;
        topPoint = Screen.height + popupBG.rectTransform.sizeDelta.y / 2 * base.transform.localScale.x;
        transform.position = new Vector3(transform.position.x, (topPoint - bottomPoint) * animationPosition + bottomPoint, transform.position.z);
        Vector3 position = rect.anchoredPosition;
        // Keeps the banner horizontally centred whatever moves its x.
        position.x = 0;
        rect.anchoredPosition = position;
    }

    internal void InitInfo()
    {
        animationPlaying = true;
        DialogManager.ShowDialog(this);
        transform.Find("BG/tf_title").GetComponent<Text>().text = Localization.t("popup_animation_start_title", Level.current.id);
        // Task types not listed here leave both text fields as they were from the previous
        // showing.
        switch (Level.current.taskType)
        {
            case TaskManager.Type.REACH_SCORE:
                {
                    tf_task1.text = Localization.t("level_start_task_score", Level.current.scoresStars[0]);
                    tf_task2.gameObject.SetActive(false);
                }
                break;
            case TaskManager.Type.BLOW_ALL_GLASSES:
                {
                    tf_task1.text = Localization.t("level_start_task_score", Level.current.scoresStars[0]);
                    tf_task2.gameObject.SetActive(true);
                    tf_task2.text = Localization.t("level_start_task_blockers");
                } break;
            case TaskManager.Type.COLLECT_ITEMS:
                {
                    tf_task1.text = Localization.t("level_start_task_score", Level.current.scoresStars[0]);
                    tf_task2.gameObject.SetActive(true);
                    tf_task2.text = Localization.t("level_start_task_ingradients");
                } break;
            case TaskManager.Type.REACH_SCORE_TIME:
                {
                    tf_task1.text = Localization.t("level_start_task_scoreInTime", Level.current.scoresStars[0], Level.current.timeCount);
                    tf_task2.gameObject.SetActive(false);
                } break;
        }
        animator = GetComponent<Animator>();
        animator.SetTrigger("playAnimation");
        // The close button can also call AnimationEnd, so both paths may fire.
        SimpleTimer.SetTimeout(AnimationEnd, 3);
        // Positions the banner right away, before the first frame renders.
        Update();
    }

    public void AnimationEnd()
    {
        // The guard makes game start, the tutorial and the end event happen once even if both the
        // timer and the button call this. Hiding the dialog still runs each time.
        if (animationPlaying)
        {
            Globals.gameStarted = true;
            Tutorial.Instance.InitInfo();
            animationPlaying = false;
            GameEvents.OnLevelStartAnimationEnd();
        }
        DialogManager.HideDialog(this);
    }

    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();
               
        // Shrinks whatever scale base.OnScreenSizeChanged set: by 1.5 in portrait and by 2 in
        // landscape.
        transform.localScale /= (Screen.width < Screen.height) ? 1.5f : 2f;
    }

    public override void DestroyDialog()
    {
        GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
        _instance = null;
        base.DestroyDialog();
    }
}
