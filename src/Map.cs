/*
 * The level map: a chip per level ("level1".."levelN", each with the Texts "tf_number" and
 * "stars" and the child "lock"), an episode gate item per locked-able episode ("episode2"..
 * "episode6") and an episode background per episode ("episodeBG1"..).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
	public static Map Instance;

	/// <summary>
	/// Episode k+1 starts after level episodeEndLevels[k].
	/// </summary>
	public List<int> episodeEndLevels = new List<int> { 0, 10, 15, 20 };

	/// <summary>
	/// Index 0 is episode 2.
	/// </summary>
	public List<EpisodeUnlockItem> episodes = new List<EpisodeUnlockItem>();

	private EpisodeUnlockItem _currentEpisode;
	public EpisodeUnlockItem currentEpisode
	{
		get { return _currentEpisode; }
		set { _currentEpisode = value; }
	}

	public bool fromLevelCompleted;

	private List<GameObject2D> chips = new List<GameObject2D>();
	private List<MapEpisodesBG> episodesBG = new List<MapEpisodesBG>();

	void Awake()
	{
		Instance = this;

		for (int n = 1; n <= GameConfig.LEVELS_COUNT; n++)
		{
			GameObject2D chip = new GameObject2D();
			chip.gameObject.name = "level" + n;
			chip.gameObject.transform.SetParent(transform);
			// A zigzag path upwards, five chips per row.
			chip.x = ((n - 1) / 5 % 2 == 0 ? (n - 1) % 5 : 4 - (n - 1) % 5) * 120;
			chip.y = -(n - 1) / 5 * 150;
			chip.gameObject.transform.FindChild("tf_number").GetComponent<Text>().text = n.ToString();
			int level = n;
			chip.gameObject.GetComponent<Button>().onClick.AddListener(() => OnLevelClick(level));
			chips.Add(chip);
		}

		for (int episode = 2; episode <= 6; episode++)
		{
			episodes.Add(transform.FindChild("episode" + episode).GetComponent<EpisodeUnlockItem>());
		}

		for (int k = 1; k < episodeEndLevels.Count; k++)
		{
			episodesBG.Add(transform.FindChild("episodeBG" + k).GetComponent<MapEpisodesBG>());
		}

		GameEvents.EndGameDialogClosed += OnEndGameDialogClosed;
	}

	void OnDestroy()
	{
		GameEvents.EndGameDialogClosed -= OnEndGameDialogClosed;
	}

	/// <summary>
	/// True while the player's progress stands at a gate (k >= 1) whose episode is still locked.
	/// </summary>
	private bool IsAtLockedGate()
	{
		int k = episodeEndLevels.IndexOf(Main.user.levelsHistory.Count);
		return k >= 1 && !Main.user.unlockedEpisodes.Contains(k + 1);
	}

	/// <summary>
	/// Played levels stay playable; the next one is, unless a locked gate stands before it.
	/// </summary>
	private bool IsPlayable(int level)
	{
		return level <= Main.user.levelsHistory.Count || level == Main.user.levelsHistory.Count + 1 && !IsAtLockedGate();
	}

	/// <summary>
	/// True for the next level when it opens an episode that is still locked.
	/// </summary>
	private bool IsNextAtLockedGate(int level)
	{
		return level == Main.user.levelsHistory.Count + 1 && level <= GameConfig.LEVELS_COUNT && IsAtLockedGate();
	}

	private void OnLevelClick(int level)
	{
		SoundCollection.PlaySound("sound_click_button");
		if (IsPlayable(level))
			LevelStart.Instance.InitInfo(level);
		else if (IsNextAtLockedGate(level))
			UnlockMoreLevelsAskFriends.Instance.InitInfo();
	}

	private void OnEndGameDialogClosed()
	{
		UpdateLevelChips();
		if (!fromLevelCompleted || !LevelCompleted.fromNextButton)
			return;

		int next = Level.current.id + 1;
		if (IsNextAtLockedGate(next))
		{
			UnlockMoreLevelsAskFriends.unlockMoreLevelsTimer = SimpleTimer.SetTimeout(UnlockMoreLevelsAskFriends.Instance.InitInfo, 0.5f);
		}
		else
		{
			LevelCompleted levelCompleted = LevelCompleted.Instance;
			LevelStart.nextLevelTimer = SimpleTimer.SetTimeout(() => levelCompleted.ShowNextLevel(next), 0.5f);
		}
	}

	public void UpdateLevelChips()
	{
		for (int n = 1; n <= chips.Count; n++)
		{
			Transform chip = chips[n - 1].gameObject.transform;
			chip.FindChild("stars").GetComponent<Text>().text = (n <= Main.user.levelsHistory.Count ? Level.GetStarsCount(Main.user.levelsHistory[n - 1], LevelsData.GetLevel(n)) : 0).ToString();
			chip.FindChild("lock").gameObject.SetActive(!IsPlayable(n));
		}
	}

	public void UpdateEpisodes()
	{
		for (int i = 0; i < episodes.Count; i++)
		{
			episodes[i].transform.FindChild("lock").gameObject.SetActive(!Main.user.unlockedEpisodes.Contains(i + 2));
		}
		for (int k = 0; k < episodesBG.Count; k++)
		{
			episodesBG[k].Resize();
			episodesBG[k].SetPosition(k);
		}
	}

	/// <summary>
	/// Shows the status bar's daily bonus button while the bonus is due; otherwise hides it and
	/// sets the notification for the time left.
	/// </summary>
	public void checkDailyBonus()
	{
		Button button = StatusBar.Instance.buttonDaiilyBonusIdle;
		button.onClick.RemoveListener(ShowFreeGold);
		button.onClick.AddListener(ShowFreeGold);

		bool due = FreeGold.IsDue();
		button.gameObject.SetActive(due);
		if (due)
		{
			Notifications.RemoveNotification(Notifications.Type.DAILY_BONUS_RESTORED);
		}
		else
		{
			float delay = Notifications.notificationsList[Notifications.Type.DAILY_BONUS_RESTORED].delaySeconds;
			float left = delay - (Main.GetUnixTime() - Main.user.lastBonusAddedTime);
			Notifications.SetNotification(Notifications.Type.DAILY_BONUS_RESTORED, left / delay);
		}
	}

	private void ShowFreeGold()
	{
		FreeGold.Instance.InitInfo();
	}

	/// <summary>
	/// Scrolls the map so that the chip of the next level to play after level completed levels is
	/// in view.
	/// </summary>
	public void SetFocus(int level)
	{
		level = Mathf.Clamp(level + 1, 1, chips.Count);
		Vector3 position = transform.localPosition;
		position.y = -chips[level - 1].gameObject.transform.localPosition.y;
		transform.localPosition = position;
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void BlowCoins()
	{
		SoundControl.playSound("sound_buy");
	}
}

/// <summary>
/// An episode gate on the map: the child "lock" and the avatars "avatar1".."avatar3" of the
/// friends who reached the episode (sids).
/// </summary>
public class EpisodeUnlockItem : MonoBehaviour
{
	public List<string> sids = new List<string>();
	public List<Image> avatars = new List<Image>();

	void Awake()
	{
		for (int i = 1; i <= UnlockMoreLevelsAskFriends.AVATARS_COUNT; i++)
		{
			Image avatar = transform.FindChild("avatar" + i).GetComponent<Image>();
			avatar.gameObject.SetActive(false);
			avatars.Add(avatar);
		}
	}
}
