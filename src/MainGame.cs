/*
 * Drives the landscape in-game panel. Awake looks up every child widget by name, scales the panel
 * to the screen, subscribes to game events for score, moves, game start, screen size and
 * localization, and then refreshes. When the game is initialized, the panel rebuilds the star
 * markers along the progress bar, shows the moves, timer, target-score or ingredient blocks that
 * the task type needs, and recreates the booster icons. Activating a booster moves its icon under
 * a dimming layer. Every booster call is repeated on MainGameVertical. Update polls the timer
 * every frame, and the panel is active only after the game has started and while the screen is
 * wider than tall.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

/*
 * Game dialog script with all game information
*/

public class MainGame : Dialog
{
	#region Объекты
	/// <summary>
	/// Set directly in Awake. If Instance is read before Awake runs, it is filled by SetInstance.
	/// </summary>
	private static MainGame _instance;
	
	public GameObject scoreStarPrefab; 
	
	public GameObject info; //Объект, в котором содержится информация об игре
	
	//Объекты, содержащиеся в info
	public GameObject stars; //Количество звёзд, выдаваемых за уровень
		/// <summary>
		/// Rebuilt by SetStars with one marker per star threshold. SetScore indexes this list by
		/// threshold, so SetStars must run before scores change.
		/// </summary>
		public List<GameObject> starsList = new List<GameObject>();
	
	public GameObject scoresStarsObject;
	
	public Slider progress; 	//Полоска прогресса выполнения задания на уровне; в структуре MainGame находится этот объект 
	public Text tfMovesNum; 	//Количество оставшихся ходов для текущего уровня; в структуре MainGame находится этот объект
	public Text tfScoreNum; 	//Количество набранных очков; в структуре MainGame находится этот объект
	public Text tfMoves;	 	//Текст перед количеством ходов; в структуре MainGame находится этот объект
	public Text tfScore;		//Текст перед количеством очков; в структуре MainGame находится этот объект
		
		public SoundSettings menu;
	
	public GameObject boosters; //Объект, в котором содержаться бустеры
	public Image boostersHolder;
	
	public Image targetScore; //Объект, в котором содержится информация о целевых очках
	
	public Image targetIngradients; //Объект, в котором содержится информация о заданиях по ингредиентам
	
	//Объекты, содержащиеся в targetScore
	public Text tfTarget; //Текст перед обозначением задания
	public Text tfTargetNum; //Непосредственно обозначение испольняемого задания
	//------------------------------------
	
	public Image moves;
	
	public Image timer; //Объект, в котором содержится информация о текущем таймере
	
	//Объекты, содержащиеся в timer
	public Image  timerCircle; //Кружок, заполняющийся в результате рассчита оставшегося времени
	public Text tf_time; //Время, оставшееся на прохождение уровня
	//-----------------------------
	
	
	public GameObject boosterBgSmall;
	
	private float upShiftBoosters = 0;
	private float boostersOrigY;
	
	public GameObject boosterPrefab;
	
	public IngradientTargetItem[] ingradientsList;
	
	/// <summary>
	/// The dimming overlays of info, boosters and menu, which SetShadow always switches together.
	/// </summary>
	public List<GameObject> shadow;
	
	public Image boosterUseInfo;
	public Text tf_boosterUseInfo;
	
	/// <summary>
	/// The highest star threshold, used as the divisor for both the marker positions and the
	/// progress fraction. While it is zero, SetScore leaves the progress bar untouched.
	/// </summary>
	public long maxScores;
	
	/// <summary>
	/// The same object as the second entry of shadow. An activated booster icon is moved under it
	/// so that the icon is drawn above the dimming.
	/// </summary>
	private Image boosterShadow;
	private bool sliding;
	
	public static MainGame Instance 
	{ get
		{ 
            if (_instance == null)
            {
                SetInstance<MainGame>(out _instance);
			}
			return _instance;
		} 
	}
	#endregion

	/// <summary>
	/// Every lookup must come before setMenuScale, SetShadow and the event subscriptions, because
	/// those steps and the handlers read the fields filled here.
	/// </summary>
	public override void Awake ()
	{
		animatedShow = false;
		
		//Инициализация объекта информации
		info = gameObject.transform.FindChild("info").gameObject;
			
			//Инициализация объектов, содержащихся в объекте info
			stars = info.transform.FindChild("stars").gameObject;
			progress = info.transform.FindChild("progress").gameObject.GetComponent<Slider>();
			tfScoreNum = info.transform.FindChild("tfScoreNum").gameObject.GetComponent<Text>();
			tfScore = info.transform.FindChild("tfScore").gameObject.GetComponent<Text>();
			moves = info.transform.FindChild("moves").gameObject.GetComponent<Image>();
				tfMovesNum = moves.transform.FindChild("tfMovesNum").gameObject.GetComponent<Text>();
				tfMoves = moves.transform.FindChild("tfMoves").gameObject.GetComponent<Text>();
		
		menu = gameObject.transform.FindChild("menu").gameObject.GetComponent<SoundSettings>();
		menu.Awake();
		
		boosters = gameObject.transform.FindChild("boosters").gameObject;
		boostersHolder = boosters.transform.FindChild("boostersHolder").GetComponent<Image>();
		//Инициализация объекта, содержащего информацию о необходимых для прохождения уровня очках
		targetScore = info.transform.FindChild("targetScore").gameObject.GetComponent<Image>();
			
			//Инициализация объектов, содержащихся в targetScore
			tfTarget = targetScore.transform.FindChild("tfTarget").gameObject.GetComponent<Text>();
			tfTargetNum = targetScore.transform.FindChild("tfTargetNum").gameObject.GetComponent<Text>();
		//--------------------------------------------------
		boosterUseInfo = boosters.transform.FindChild("boosterUseInfo").GetComponent<Image>();
		tf_boosterUseInfo = boosterUseInfo.transform.FindChild("tf_discription").GetComponent<Text>();
			
		
		//Инициализация объекта, содержащего информацию о необходимых для прохождения уровня ингредиентах
		targetIngradients = info.transform.FindChild("targetIngradients").gameObject.GetComponent<Image>();
		
		// Order is info, boosters, menu. The menu lookup needs the menu field set above.
		shadow = new List<GameObject>
		{
			info.transform.FindChild("shadow").gameObject,
			boosters.transform.FindChild("shadow").gameObject,
			menu.transform.FindChild("shadow").gameObject,
		};
		
		// There are exactly two ingredient slots. The collect-items layout checks the first slot's
		// counts to decide where the second slot goes.
		ingradientsList = new IngradientTargetItem[]
		{
			targetIngradients.transform.FindChild("ingradient1").GetComponent<IngradientTargetItem>(),
			targetIngradients.transform.FindChild("ingradient2").GetComponent<IngradientTargetItem>()
		};

		//Инициализация объектов, содержащихся в timer
		timer = info.transform.FindChild("timer").GetComponent<Image>();
			timerCircle = timer.transform.FindChild("timerCircle").GetComponent<Image>();
			tf_time = timer.transform.FindChild("tf_time").GetComponent<Text>();
		//--------------------------------------------
			
			

		boosterShadow = boosters.transform.FindChild("shadow").GetComponent<Image>();

		
		// Assigned here so that Instance returns this object without calling SetInstance.
		_instance = this;
		
		//Общее----------------------
		dialogName = GetType().Name;//Наименование диалогового окна
		
		setMenuScale();
		setPosition();
		
		// Runs after boosterShadow is found, so every overlay, including the booster one, starts
		// hidden.
		SetShadow(false);
		
		progress.value = 0;
		
		RectTransform rt = boosters.GetComponent<RectTransform>();
		boostersOrigY = rt.position.y;
		
		
		GameEvents.OnScoresChange += SetScore;
		GameEvents.OnMovesChanged += SetMoves;
		GameEvents.OnGameInitialized += OnGameInitializedHandler;
		GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
		
		// Repeats the scaling and positioning, then decides whether the panel is visible. At this
		// point the game has usually not started, so the panel is hidden.
		OnScreenSizeChanged();
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	void OnDestroy()
	{
		GameEvents.OnScoresChange -= SetScore;
		GameEvents.OnMovesChanged -= SetMoves;
		GameEvents.OnGameInitialized -= OnGameInitializedHandler;
		GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
	}
	
	/// <summary>
	/// Shows or hides the booster hint. The default empty text clears the label when the hint is
	/// hidden.
	/// </summary>
	public void SetBoosterInfo(bool visible, string text = "")
	{
		boosterUseInfo.gameObject.SetActive(visible);
		tf_boosterUseInfo.text = text;
		MainGameVertical.Instance.SetBoosterInfo(visible, text);
	}
	
	/// <summary>
	/// Moves the icon under the booster shadow and dims the panel and the field.
	/// UnsetActivatedBooster undoes this by moving the icon back to boostersHolder.
	/// </summary>
	internal void SetActivatedBooster(Booster booster)
	{
		booster.item.transform.SetParent(boosterShadow.transform);
		SetShadow(true);
		FieldBackground.instance.SetShadow(true);
		MainGameVertical.Instance.SetActivatedBooster(booster);
	}
	
	internal void UnsetActivatedBooster(Booster booster)
	{
		booster.item.transform.SetParent(boostersHolder.transform);
		SetShadow(false);
		FieldBackground.instance.SetShadow(false);
		MainGameVertical.Instance.UnsetActivatedBooster(booster);
	}
	
	public void UpdateLocalization()
	{
		tfMoves.text = Localization.t("info_game_moves");
		tfScore.text = Localization.t("info_game_score");
		tfTarget.text = Localization.t("popup_level_start_scores_target");
	}

	/// <summary>
	/// Здесь будут описаны основные действия, которые необходимо выполнить после инициализации игрового поля
	/// </summary>
	private void OnGameInitializedHandler()
	{
		SetBoosterInfo(false);
		FieldBackground.instance.SetEpisodeBG();
		
		// Reads index 2, so the level needs at least three thresholds. The progress bar becomes
		// full at the third one.
		Instance.SetStars(Level.current.scoresStars, Level.current.scoresStars[2]);
		
		// The integer overload of Random.Range excludes its upper bound, so this plays
		// ingame_music1 or ingame_music2.
		SoundCollection.PlayMusic("ingame_music"+UnityEngine.Random.Range(1,3));
		
		switch (Level.current.taskType) //В зависимости от типа задания, назначенного для этого уровня
		{
			case TaskManager.Type.REACH_SCORE: // - необходимо набрать определённое количество очков
			{
				timer.gameObject.SetActive(false);
				moves.gameObject.SetActive(true);
				targetScore.gameObject.SetActive(true);
				targetIngradients.gameObject.SetActive(false);
				break;
			}
			case TaskManager.Type.REACH_SCORE_TIME: // - необходимо набрать определённое количество очков за заданное время
			{
				moves.gameObject.SetActive(false);
				timer.gameObject.SetActive(true);
				targetScore.gameObject.SetActive(true);
				targetIngradients.gameObject.SetActive(false);
				break;
			}
			case TaskManager.Type.COLLECT_ITEMS: // - необходимо собрать ингредиенты
			{
				for (int i = 0; i < ingradientsList.Length; i++)
				{
					ingradientsList[i].gameObject.SetActive(true);
					ingradientsList[i].Initialize(i);
					RectTransform itemRect = ingradientsList[i].GetComponent<RectTransform>();
					// If the first ingredient has nothing left and nothing on the field (for
					// example 0 + 0 == 0), the second slot takes the first slot's default
					// position. Otherwise each slot keeps its own position.
					if (i == 1 && ((TaskCollectItems)TaskManager.currentTask).ingradients[0] + ((TaskCollectItems)TaskManager.currentTask).ingradientsOnField[0] == 0)
						itemRect.anchoredPosition = (Vector2)ingradientsList[0].defaultPosition;
					else
						itemRect.anchoredPosition = (Vector2)ingradientsList[i].defaultPosition;
				}
				timer.gameObject.SetActive(false);
				moves.gameObject.SetActive(true);
				targetScore.gameObject.SetActive(false);
				targetIngradients.gameObject.SetActive(true);
				break;
			}
			case TaskManager.Type.BLOW_ALL_GLASSES: // - необходимо разбить стаканы
			{
				timer.gameObject.SetActive(false);
				moves.gameObject.SetActive(true);
				targetScore.gameObject.SetActive(true);
				targetIngradients.gameObject.SetActive(false);
				break;
			}
			default: break;
		}
		
		//Меняем счёт, необходимый для прохождения в соответствии с текущим заданием после инициализации уровня
		tfTargetNum.text = TaskManager.currentTask.scores.ToString();
		UpdateBoostersInfo();

		// Run again so that visibility follows isGameStarted now that the level exists.
		OnScreenSizeChanged();
	}

	/// <summary>
	/// Происходит при старте игры и настраивает размеры меню в интерфейсе игры под нужный размер
	/// </summary>
	private void setMenuScale ()
	{
		// The panel is scaled so that the popupBG height fills the screen height. For example, a
		// BG of 640 on a 1080 screen gives 1.6875, and sizeDelta is set to the screen size divided
		// by that scale, so the panel covers the screen in local units.
		Transform popupBG = gameObject.transform.FindChild("popupBG");
		Image IMGpopupBG = popupBG.gameObject.GetComponent<Image>();
		int BGheight = (int)(IMGpopupBG.rectTransform.sizeDelta.y);
		
		float scale_f = (float)Screen.height / BGheight;
		
		RectTransform tempScaleRT = gameObject.GetComponent<RectTransform>();
		tempScaleRT.localScale = new Vector3(scale_f, scale_f, 1);
		tempScaleRT.sizeDelta = new Vector3((Screen.width / scale_f), (Screen.height / scale_f));
		
		float aspect = (float) Screen.width / (float) Screen.height;
		// For narrower screens the scale is shrunk by linear interpolation: S = (aspect − 1.32) /
		// 0.18, and scale_delta = 0.81 + 0.14·S. At 1.5, S = 1 gives 0.95. At 4:3, S ≈ 0.074 gives
		// about 0.82. Below 1.32 the result is not clamped, so S goes negative and the factor
		// drops under 0.81.
		if (aspect <= 1.5f)
		{
			float minScaleDelta = 0.81f;
			float minBGAspect = 1.32f;
			float maxScaleDelta = 0.95f;
			float maxBGAspect = 1.5f;

			float S = (aspect -  minBGAspect) / (maxBGAspect - minBGAspect);
			
			float scale_delta = minScaleDelta + (maxScaleDelta - minScaleDelta) * S;
			
			float newScale = scale_f * scale_delta;
			tempScaleRT.localScale = new Vector3(newScale, newScale, 1);
			tempScaleRT.sizeDelta = new Vector3(Screen.width / newScale, Screen.height / newScale);
		}
	}
	
	//Устанавливает позицию диалогового окна, в соответствии с его размером
	private void setPosition ()
	{
		RectTransform tempPosRT = gameObject.GetComponent<RectTransform>();
		tempPosRT.position = new Vector3(0,0,0);
		
		// The first show slides the panels in once, and ShowAnimation then clears the flag, so later
		// calls from screen-size changes place them directly. The coroutine runs on Globals.field,
		// so deactivating this panel does not stop it.
		if (Globals.ShowAnimation && !sliding)
			Globals.field.StartCoroutine(ShowAnimation());
		else if (!Globals.ShowAnimation)
		{
			boosters.GetComponent<RectTransform>().anchoredPosition = new Vector3(-37, 120, 0);
			info.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -240);
		}

	}
	
	/// <summary>
	/// Runs in two stages. First the boosters fall from y 400 to 120 at 400 units per second, which
	/// takes about 0.7 s. Then info slides from x −500 to 0 at the same speed, about 1.25 s. Each
	/// end value is snapped to the static layout used in setPosition.
	/// </summary>
	private IEnumerator ShowAnimation()
	{
		sliding = true;
		RectTransform boostRect = boosters.GetComponent<RectTransform>();
		boostRect.anchoredPosition = new Vector2(-37, 400);
		RectTransform infoRect = info.GetComponent<RectTransform>();
		infoRect.anchoredPosition = new Vector2(-500, -240);
		while (boostRect.anchoredPosition.y > 120)
		{
			boostRect.anchoredPosition += new Vector2(0, -400 * Time.deltaTime);
			yield return null;
		}
		boostRect.anchoredPosition = new Vector3(-37, 120, 0);
		while (infoRect.anchoredPosition.x < 0)
		{
			infoRect.anchoredPosition += new Vector2(400 * Time.deltaTime, 0);
			yield return null;
		}
		infoRect.anchoredPosition = new Vector2(0, -240);
		sliding = false;
		Globals.ShowAnimation = false;
	}

	/// <summary>
	/// Изменяет значения наборанных очков и производит изменение полоски выполнения целевого задания
	/// </summary>
	public void SetScore()
	{
		// A star is switched on the first time the score reaches its threshold. The activeSelf
		// check stops the animation from being triggered again on later score changes.
		for (int i = 0; i < Level.current.scoresStars.Length; i++)
		{
			GameObject star = starsList[i];
			if (Scores.current >= Level.current.scoresStars[i])
			{
				if (!star.transform.FindChild("star").gameObject.activeSelf)
				{
				star.transform.FindChild("star").gameObject.SetActive(true);
				star.transform.FindChild("star").gameObject.GetComponent<Animator>().SetTrigger("play");
				}
			}
		}
		tfScoreNum.text = Scores.current.ToString();
		// Skipped until SetStars has set maxScores, which avoids dividing by zero.
		if (maxScores != 0)
			progress.value = Mathf.Clamp((float)Scores.current / (float)maxScores, 0, 1);
	}
	
	public void SetMoves()
	{
		tfMovesNum.text = Level.moves.ToString();
	}
	
	/// <summary>
	/// Called every frame from Update and does nothing unless the task is timed. The fill is
	/// (int)(leftTime + 1) / basicTime. For example, basicTime 60 and leftTime 29.4 give 30/60 =
	/// 0.5. At the start, 61/60 is above 1, and Image clamps fillAmount to the range 0 to 1.
	/// </summary>
	public void SetTimer()
	{
		if (TaskManager.currentTask is TaskReachScoreTime)
		{
			tf_time.text = (TaskManager.currentTask as TaskReachScoreTime).timer.GetTimeString("MM:SS");
			timerCircle.fillAmount = (((int)((TaskManager.currentTask as TaskReachScoreTime).timer.leftTime + 1))) / (TaskManager.currentTask as TaskReachScoreTime).timer.basicTime;
		}
	} 
	
	/// <summary>
	/// Each marker's x is the bar width times threshold/max. For example, thresholds 1000, 2000 and
	/// 4000 on a 300-wide bar give 75, 150 and 300. Only three fractions are built, and the last
	/// marker's image is hidden.
	/// </summary>
	public void SetStars(long[] scoresStars, long max)
	{
		maxScores = max;
		float[] starsPercents = { (float)scoresStars[0]/(float)maxScores, (float)scoresStars[1]/(float)maxScores, (float)scoresStars[2]/(float)maxScores };
		float starsY = -1.5f;
		
		RectTransform progressRT = progress.GetComponent<RectTransform>();
		float scaNullPos = progressRT.rect.x;
		float scaMaxPos = (progressRT.rect.x + progressRT.rect.width);
		foreach(GameObject obj in starsList)
			DestroyImmediate(obj);
		starsList = new List<GameObject>();
		for (int i = 0; i < Level.current.scoresStars.Length; i++)
		{
			float x = (scaMaxPos - scaNullPos) * starsPercents[i];
			Vector3 position = new Vector3(x, starsY, 0);
				
			// The position passed to Instantiate is in world space. It is replaced by
			// localPosition after parenting.
			GameObject star = Instantiate(scoresStarsObject, position, Quaternion.identity) as GameObject;
			star.name = "ScoresStars";
			star.transform.SetParent(stars.transform);
			star.transform.localScale = new Vector3(1,1,1);
			star.transform.localPosition = new Vector3(x, starsY, 0);
			starsList.Add(star);
			if (i == Level.current.scoresStars.Length-1)
			{
				star.GetComponent<Image>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Destroys the current icons and lays out one icon per unlocked booster, three per row. Each
	/// row after the first is shifted 45 to the right, and when there are more than three boosters
	/// the whole grid moves down 50. For example, with five boosters the icon at i=4 goes to (241,
	/// 40) and the icon at i=0 to (98, −50).
	/// </summary>
	public void UpdateBoostersInfo()
	{
		List<Booster> unlockedBoosters = Booster.GetUnlockedBoosters(Level.current.taskType, false);
	   
		foreach ( Transform child in boostersHolder.transform)
		{
			child.GetComponent<BoosterIcon>().DestroyObject();
		}
		
		
		for (int i = 0; i < unlockedBoosters.Count; i++)
		{
			GameObject booster = Instantiate( boosterPrefab );
			RectTransform rt = booster.GetComponent<RectTransform>();
			BoosterIcon boosterComp = booster.GetComponent<BoosterIcon>();
			booster.transform.SetParent(boostersHolder.transform);
			rt.anchoredPosition = new Vector3(98+((i%3)*98)+(i>=3?45:0), (i/3)*90 +(unlockedBoosters.Count>3?-50:0));
			rt.localScale = new Vector3(1, 1, 1);
			boosterComp.booster = unlockedBoosters[i];
			// The link back from the booster is what Set/UnsetActivatedBooster use to move the
			// icon.
			unlockedBoosters[i].item = boosterComp;
			boosterComp.Initialize(true);
		}
		
	}
	
	
	void Update()
	{
		SetTimer();
	}
	
	public void HideGame()
	{
	}

	public void SetShadow(bool visible)
	{
		// The booster shadow is both in this list and in boosterShadow. It is forced off below and
		// then set again from visible, so once boosterShadow exists it ends up matching visible.
		shadow.ForEach((GameObject shad) =>
		{
			shad.SetActive(visible);
		});
		boosters.transform.FindChild("shadow").gameObject.SetActive(false);
		if (boosterShadow != null)
			boosterShadow.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Rescales and repositions the panel, then shows it only in landscape after the game has
	/// started. Any exception thrown by the check is caught and ignored, which leaves the active
	/// state unchanged.
	/// </summary>
	public override void OnScreenSizeChanged ()
	{
		setMenuScale ();
		setPosition ();
		                              
		try
		{
			if(StatusBar.Instance.isGameStarted)
				gameObject.SetActive(Screen.width > Screen.height);
			else
				gameObject.SetActive(false);
		}
		catch(Exception)
		{
			
		}
	}
}
