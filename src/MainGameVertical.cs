/*
 * Runs the portrait in-game HUD for a match-three level: it binds its child widgets by name in
 * Start, then refreshes itself from GameEvents for score, moves, level initialization, screen size
 * and localization, and polls the timer every frame. Level initialization builds the star markers
 * on the progress bar, picks which goal and counter panels to show for the task type, and rebuilds
 * the booster buttons. While a booster is active, SetShadow dims both panels and reparents the
 * active booster icon and the star row above the dim layers. Star reveals in SetScore are held
 * back for as long as that shadow is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using U3DXT.iOS.Nat.Social;
using U3DXT.Utils.Notifications;

/// <summary>
/// Основное окно игры
/// </summary>
public class MainGameVertical : Dialog {
	/// <summary>
	/// Set both by the lazy getter and by Start, so whichever runs first supplies the shared
	/// instance.
	/// </summary>
	private static MainGameVertical _instance = null;
	
	public static MainGameVertical Instance {
		get {
			if (_instance==null) {
				SetInstance(out _instance);
			}
			return _instance;
		}
	}
	
	//==========================
	// Префабы
	//==========================
	public GameObject scoreStarPrefab;
	public GameObject boosterPrefab;
	
	public GameObject info;
	//  - Звезды
	public GameObject stars;
	//  - Прогресс игры
	public Slider progress;
	//  - Количество ходов
	public Text tfMovesNum;
	//  - Кол-во очков
	public Text tfScoreNum;
	public Text tfMoves;
	public Text tfScore;
	//  - Кнопка "меню (настройки)"
	public GameObject scoresStarsObject = null;
	public SoundSettings menu = null;
	
	public GameObject boosters;
	//  - Кнопки доступных бустеров
	public Image boostersHolder;
	//  - Целевой результат
	public Image targetScore;
	public Image targetIngradients;
	public Text tfTarget;
	public Text tfTargetNum;
	//  - Информация по бустерам
	public Image boosterUseInfo;
	public Text tf_boosterUseInfo;

	/// <summary>
	/// Holds exactly two goal slots, filled in Start, each of which shows one ingredient of a
	/// collect-items task.
	/// </summary>
	public IngradientTargetItem[] ingradientsList;
	
	public Image moves;
	public Image timer;
	public Image timerCircle;
	public Text tf_time;
	
	private float upShiftBoosters;
	private float boostersOrigY;
	
	/// <summary>
	/// One marker per star threshold, rebuilt by SetStars; SetScore and SetStarsShadow index into
	/// it by threshold.
	/// </summary>
	public List<GameObject> starsList = new List<GameObject>();
	/// <summary>
	/// Index 0 is the info panel's dim layer and index 1 is the boosters panel's dim layer; the
	/// code relies on this order.
	/// </summary>
	public List<GameObject> shadow;
	public Button buttonOff;
	
	/// <summary>
	/// Starts at 1 so that SetScore can divide before SetStars has supplied the real maximum.
	/// </summary>
	public long maxScores = 1;
	/// <summary>
	/// Mirrors the last SetShadow call; while true, SetScore reveals no stars.
	/// </summary>
	public bool shadowActive = false;
	private bool sliding;
	
	// Инициализация
	public override void Awake ()
	{
		base.Awake ();
		gameObject.SetActive(true);
	}

	protected override void Start ()
	{
		// Assigned here as well, so event handlers that go through Instance reach this object.
		_instance = this;
		animatedShow = false;
		
		info = gameObject.transform.FindChild ("info").gameObject;
		stars = info.transform.FindChild ("stars").gameObject;
		progress = info.transform.FindChild ("progress").gameObject.GetComponent<Slider> ();
		tfScoreNum = info.transform.FindChild ("tfScoreNum").gameObject.GetComponent<Text> ();
		tfScore = info.transform.FindChild ("tfScore").gameObject.GetComponent<Text> ();

		moves = info.transform.FindChild ("moves").gameObject.GetComponent<Image> ();
		tfMovesNum = moves.transform.FindChild ("tfMovesNum").gameObject.GetComponent<Text> ();
		tfMoves = moves.transform.FindChild ("tfMoves").gameObject.GetComponent<Text> ();

		menu = info.transform.FindChild("menu").gameObject.GetComponent<SoundSettings>();
		// Called by hand right after the lookup, so the settings button is set up before this
		// screen uses it.
		menu.Awake();
		
		boosters = gameObject.transform.FindChild ("boosters").gameObject;
		boostersHolder = boosters.transform.FindChild ("boostersHolder").GetComponent<Image> ();
		targetScore = boosters.transform.FindChild ("targetScore").gameObject.GetComponent<Image> ();
		tfTarget = targetScore.transform.FindChild ("tfTarget").gameObject.GetComponent<Text> ();
		tfTargetNum = targetScore.transform.FindChild ("tfTargetNum").gameObject.GetComponent<Text> ();
		boosterUseInfo = boosters.transform.FindChild ("boosterUseInfo").GetComponent<Image> ();
		tf_boosterUseInfo = boosterUseInfo.transform.FindChild ("tf_discription").GetComponent<Text> ();
		
		targetIngradients = boosters.transform.FindChild ("targetIngradients").gameObject.GetComponent<Image> ();
		ingradientsList = new IngradientTargetItem[] { targetIngradients.transform.FindChild ("ingradient1").GetComponent<IngradientTargetItem> (),
														targetIngradients.transform.FindChild ("ingradient2").GetComponent<IngradientTargetItem> () };
		
		shadow = new List<GameObject> { info.transform.FindChild ("shadow").gameObject,
										boosters.transform.FindChild ("shadow").gameObject };

		timer = info.transform.FindChild ("timer").GetComponent<Image> ();
		timerCircle = timer.transform.FindChild ("timerCircle").GetComponent<Image> ();
		tf_time = timer.transform.FindChild ("tf_time").GetComponent<Text> ();
		
		dialogName = this.GetType ().Name;
		
		setMenuScale ();
		setPosition ();		
		
		SetShadow (false);
		SetBoosterInfo (false);
		
		progress.value = 0;
		
		RectTransform boostRect = boosters.GetComponent<RectTransform> ();
		boostersOrigY = boostRect.position.y;

		// From here on, score and move changes and level setup push updates into this HUD; the
		// handlers depend on the fields found above.
		GameEvents.OnScoresChange += SetScore;
		GameEvents.OnMovesChanged += SetMoves;
		GameEvents.OnGameInitialized += OnGameInitializedHandler;
		GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;

		// Run once now, to apply scale, position and portrait-only visibility before any resize
		// event arrives.
		OnScreenSizeChanged ();
		
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization ();
	}

	void OnDestroy () {
		GameEvents.OnScoresChange -= SetScore;
		GameEvents.OnMovesChanged -= SetMoves;
		GameEvents.OnGameInitialized -= OnGameInitializedHandler;
		GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
	}

	//==========================
	// Информация по бустерам
	//==========================
	public void SetBoosterInfo(bool visible, string text = "") {
		boosterUseInfo.gameObject.SetActive(visible);
		
		tf_boosterUseInfo.text = text;
	}

	/// <summary>
	/// itemVertical is the BoosterIcon linked in UpdateBoostersInfo; moving it under the boosters dim
	/// layer keeps it out of the dimming while the rest of the screen darkens.
	/// </summary>
	internal void SetActivatedBooster (Booster booster) {
		booster.itemVertical.transform.SetParent(shadow[1].transform);
		SetShadow (true);
	}
	
	/// <summary>
	/// Undoes SetActivatedBooster: the icon goes back into the holder and the dimming is removed.
	/// </summary>
	internal void UnsetActivatedBooster (Booster booster) {
		booster.itemVertical.transform.SetParent(boostersHolder.transform);
		SetShadow (false);
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
	}
	
	public void UpdateLocalization(){
		tfMoves.text = Localization.t("info_game_moves");
		tfScore.text = Localization.t("info_game_score");
		tfTarget.text = Localization.t("popup_level_start_scores_target");
	}
	
	protected override void setScale ()
	{
	}
	
	private void OnGameInitializedHandler(){
		FieldBackground.instance.SetEpisodeBG();
		// The third threshold is passed as the maximum, so the top star sits at the right end of
		// the progress bar.
		Instance.SetStars(Level.current.scoresStars, Level.current.scoresStars[2]);

		// The integer Random.Range excludes its upper bound, so this picks track 1 or track 2.
		SoundCollection.PlayMusic("ingame_music" + Random.Range(1, 3));

		// Убираем таймер, кроме REACH_SCORE_TIME
		switch (Level.current.taskType) {
			case TaskManager.Type.REACH_SCORE:
				timer.gameObject.SetActive (false);
				moves.gameObject.SetActive (true);
				targetScore.gameObject.SetActive (true);
				targetIngradients.gameObject.SetActive (false);
				break;
	
			case TaskManager.Type.REACH_SCORE_TIME:
				moves.gameObject.SetActive (false);
				timer.gameObject.SetActive (true);
				targetScore.gameObject.SetActive (true);
				targetIngradients.gameObject.SetActive (false);
				break;
	
			case TaskManager.Type.COLLECT_ITEMS:
				// Инициализируем ингридиенты
				for (int i = 0; i < ingradientsList.Length; i++) {
					ingradientsList [i].gameObject.SetActive (true);
					ingradientsList [i].Initialize (i);
					// If ingredient 0 has none left to collect and none on the field, slot 1 moves
					// into slot 0's place so that no gap is left.
					if (i == 1 && ((TaskCollectItems)TaskManager.currentTask).ingradients [0] + ((TaskCollectItems)TaskManager.currentTask).ingradientsOnField [0] == 0) {
						ingradientsList [i].GetComponent<RectTransform> ().anchoredPosition = ingradientsList [0].defaultPosition;
					} else {
						ingradientsList [i].GetComponent<RectTransform> ().anchoredPosition = ingradientsList [i].defaultPosition;
					}
				}
				timer.gameObject.SetActive (false);
				moves.gameObject.SetActive (true);
				targetScore.gameObject.SetActive(false);
				targetIngradients.gameObject.SetActive(true);
				break;
	
			case TaskManager.Type.BLOW_ALL_GLASSES:
				timer.gameObject.SetActive (false);
				moves.gameObject.SetActive (true);
				targetScore.gameObject.SetActive(true);
				targetIngradients.gameObject.SetActive(false);
				break;
		}
		// Written for every task type, even when the score target panel is hidden.
		tfTargetNum.text = TaskManager.currentTask.scores.ToString();
		
		UpdateBoostersInfo ();
	}
	
	//==========================
	// Установка и подгон размера меню
	//==========================
	private void setMenuScale() {
		// Определяем размеры / позицию рабочей зоны
		Transform popupBG = base.gameObject.transform.FindChild ("popupBG");
		Image background = popupBG.gameObject.GetComponent<Image> ();
		int workHeight = (int)background.rectTransform.sizeDelta.y;
		float factor = (float)Screen.height / (float)workHeight;
		
		// The uniform scale stretches the design width to the screen width; a 1080-pixel screen
		// with a 640-unit design width gives about 1.69 on both axes.
		boosters.transform.localScale = new Vector3 (Screen.width / boosters.GetComponent<RectTransform> ().sizeDelta.x, Screen.width / boosters.GetComponent<RectTransform> ().sizeDelta.x, 1);
		
		info.transform.localScale = new Vector3 (Screen.width / info.GetComponent<RectTransform> ().sizeDelta.x, Screen.width / info.GetComponent<RectTransform> ().sizeDelta.x, 1);
	}
	
	//==========================
	// Установка и подгон позиции меню
	//==========================
	private void setPosition ()
	{
		RectTransform popupPos = gameObject.GetComponent<RectTransform> ();
		popupPos.position = new Vector3 (0, 0, 0);

		int posX = 0;
		int posY = 0;

		// Эмитируем анимацию
		if (!Globals.ShowAnimation) {
			gameObject.transform.position = new Vector3(posX, posY, 0);
			boosters.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			info.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
		} else if (!sliding) {
			// Running on Globals.field keeps the slide going even if OnScreenSizeChanged
			// deactivates this object.
			Globals.field.StartCoroutine(ShowAnimation());
		}
	}
	
	IEnumerator ShowAnimation() {
		sliding = true;
		RectTransform boostRect = boosters.GetComponent<RectTransform> ();
		boostRect.anchoredPosition = new Vector2 (0, 200);
		
		RectTransform infoRect = info.GetComponent<RectTransform> ();
		infoRect.anchoredPosition = new Vector2 (0, -100);
		
		// At 200 units per second, the boosters drop from 200 to 0 in about one second, and only
		// then does the info panel rise from -100 in about half a second.
		while (boostRect.anchoredPosition.y > 0) {
			boostRect.anchoredPosition += new Vector2 (0, -200 * Time.deltaTime);
			yield return null;
		}
		// The final frame can overshoot below zero, so the position is snapped back exactly.
		boostRect.anchoredPosition = new Vector3 (0, 0, 0);
		while (infoRect.anchoredPosition.y < 0) {
			infoRect.anchoredPosition += new Vector2 (0, +200 * Time.deltaTime);
			yield return null;
		}
		infoRect.anchoredPosition = new Vector2 (0, 0);
		sliding = false;
		// Clearing the flag makes later setPosition calls, such as those on resize, place the
		// panels at once without replaying the slide.
		Globals.ShowAnimation = false;
	}

	//==========================
	// Установка очков
	//==========================
	public void SetScore() {
		for (int i = 0; i < Level.current.scoresStars.Length; i++) {
			// Each star shows and animates only once, the first time the score reaches its
			// threshold, and never while the screen is dimmed.
			if (Scores.current >= Level.current.scoresStars [i] && starsList [i].transform.FindChild ("star").gameObject.activeSelf == false && shadowActive == false) {
				starsList [i].transform.FindChild ("star").gameObject.SetActive (true);
				starsList [i].transform.FindChild ("star").gameObject.GetComponent<Animator> ().SetTrigger ("play");
			}
		}

		tfScoreNum.text = Scores.current.ToString ();

		if (maxScores != 0) {
			// For example, a score of 3000 against a maximum of 4000 sets the bar to 0.75; the
			// clamp holds the value at 1 once the score goes past the maximum.
			progress.value = Mathf.Clamp ((float)Scores.current / (float)maxScores, 0, 1);
		}
	}
	
	//==========================
	// Установка ходов
	//==========================
	public void SetMoves() {
		tfMovesNum.text = Level.moves.ToString ();		
	}
	
	//==========================
	// Установка таймера
	//==========================
	public void SetTimer() {
		// Only timed score tasks have a timer, so for every other task type this does nothing.
		if (TaskManager.currentTask is TaskReachScoreTime) {
			tf_time.text = ((TaskReachScoreTime)TaskManager.currentTask).timer.GetTimeString ("MM:SS");
			timerCircle.fillAmount = (int)(((TaskReachScoreTime)TaskManager.currentTask).timer.leftTime + 1) / ((TaskReachScoreTime)TaskManager.currentTask).timer.basicTime;
		}
	}
	
	//==========================
	// Установка звезд
	//==========================
	public void SetStars(long[] scoresStars, long max) {
		maxScores = max;
		
		// Each threshold is turned into a fraction of the maximum; thresholds of 1000, 2000 and
		// 4000 give 0.25, 0.5 and 1.0, and on a 400-unit bar the stars land at x = 100, 200 and
		// 400. Both the levels and this code expect three thresholds.
		float[] starScores = new float[] { (float)scoresStars [0] / (float)maxScores, 
											(float)scoresStars [1] / (float)maxScores, 
											(float)scoresStars [2] / (float)maxScores };
		
		float localY = -1.5f;
		RectTransform progressRect = progress.GetComponent<RectTransform> ();
		float progX1 = progressRect.rect.x;
		float progX2 = (progressRect.rect.x + progressRect.rect.width);
		// Markers from an earlier level are destroyed at once, so the list can be rebuilt from
		// scratch.
		for (int i = 0; i < starsList.Count; i++) {
			DestroyImmediate (starsList [i]);
		}
		starsList = new List<GameObject>();
		for (int i = 0; i < Level.current.scoresStars.Length; i++) {
			float distX = (progX2 - progX1) * starScores[i];
			Vector3 localPosition = new Vector3 (distX, localY, 0);
			GameObject star = Instantiate (scoresStarsObject, localPosition, Quaternion.identity) as GameObject;
			star.name = "ScoresStars";
			star.transform.SetParent (stars.transform);
			star.transform.localScale = new Vector3 (1, 1, 1);
			// Set again after SetParent, so the position is measured in the stars container's
			// local space.
			star.transform.localPosition = new Vector3 (distX, localY, 0);
			starsList.Add (star);
			// The last star marks the end of the bar, so its own frame image is hidden and only
			// its child images stay visible.
			if (i == Level.current.scoresStars.Length - 1) {
				star.GetComponent<Image> ().enabled = false;
			}
		}
	}
	
	public void SetStarsShadow(bool active) {
		Color starColor;
		if (active) {
			starColor = new Color (0.4f, 0.4f, 0.4f);
		} else {
			starColor = new Color (1f, 1f, 1f);
		}	
	
		for (int i = 0; i < starsList.Count; i++) {
			starsList[i].transform.FindChild("StarNONE").GetComponent<Image>().color = starColor;
			starsList[i].transform.FindChild("star").GetComponent<Image>().color = starColor;
			starsList[i].transform.GetComponent<Image>().color = starColor;
		}
		// The star row moves under the info dim layer while dimmed and back under info afterwards.
		stars.transform.SetParent (active ? shadow[0].transform : info.transform);
	}
	
	public void UpdateBoostersInfo() {
		// Получаем список бустеров
		List<Booster> boosterInfoList = Booster.GetUnlockedBoosters(Level.current.taskType);
		
		// Определяем размерность: если не больше 3 - строка, иначе столбец
		SetBoostersView(boosterInfoList.Count <= 3);
		
		// Избавляемся от старых объектов
		foreach (Transform item in boostersHolder.transform) {
			// Old icons remove themselves through BoosterIcon, which keeps buttons from a previous
			// level from piling up.
			item.GetComponent<BoosterIcon>().DestroyObject();
		}
		
		for (int i = 0; i < boosterInfoList.Count; i++) {
			// Клонируем кнопку
			GameObject booster = Instantiate(boosterPrefab);
			RectTransform button_rt = booster.GetComponent<RectTransform> ();
			BoosterIcon item = booster.GetComponent<BoosterIcon> ();
			
			// Добавляем в контейнер
			booster.transform.SetParent (boostersHolder.transform);
			// Six buttons fit in a row, 98 units apart, and rows are 84 units apart; i = 7 lands
			// at (196, 106).
			button_rt.localPosition = new Vector3 (98 + i % 6 * 98, 22 + i / 6 * 84);
			button_rt.localScale = new Vector3(1,1,1);
			
			// Настраиваем её
			item.booster = boosterInfoList[i];
			// The link back from the booster lets SetActivatedBooster and UnsetActivatedBooster
			// find and move this icon.
			boosterInfoList[i].itemVertical = item;
			item.Initialize();
		}
	}
	
	private void SetBoostersView(bool small) {
		RectTransform boostRect = boosters.GetComponent<RectTransform> ();
	}
	
	private void Update ()
	{
		// Polled every frame because the timer text and the fill of the circle change all the
		// time.
		SetTimer ();
	}
	
	public void HideGame() {
	}
	
	public void SetShadow(bool visible) {
		// Updated first, so that SetScore, called while the dim is on, sees the new state.
		shadowActive = visible;
		SetStarsShadow (visible);
		shadow.ForEach (shad => shad.SetActive (visible));
	}

	public override void OnScreenSizeChanged () {
		setMenuScale ();
		setPosition ();

		// The HUD is visible only once the game has started and only in portrait, that is, when
		// the screen is narrower than it is tall.
		if (StatusBar.Instance.isGameStarted) {
			gameObject.SetActive(Screen.width < Screen.height);
		} else {
			gameObject.SetActive(false);
		}
	}
}
