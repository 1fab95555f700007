/*
 * Drives a sound and music panel: each toggle flips the user's setting, plays the click and saves,
 * and the state labels follow the settings and language events. Awake can run again, so listeners
 * are cleared or unsubscribed before they are added, which keeps one of each.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundSettings : MonoBehaviour
{
	private Button buttonSound;
	private Button buttonMusic;
	private Button buttonExit;

	/// <summary>
	/// Also called by hand from StatusBar, MainGame and MainGameVertical, so every step here can
	/// run twice. The exit button is shown only in the in-game menus.
	/// </summary>
	public void Awake()
	{
		buttonSound = transform.FindChild("buttonSound").GetComponent<Button>();
		buttonMusic = transform.FindChild("buttonMusic").GetComponent<Button>();
		buttonExit = transform.FindChild("buttonExit").GetComponent<Button>();

		buttonSound.onClick.RemoveAllListeners();
		buttonSound.onClick.AddListener(ToggleSound);
		buttonMusic.onClick.RemoveAllListeners();
		buttonMusic.onClick.AddListener(ToggleMusic);
		buttonExit.onClick.RemoveAllListeners();
		buttonExit.onClick.AddListener(Exit);

		// Hidden when the panel sits under the status bar; with no status bar, every panel shows
		// it.
		buttonExit.gameObject.SetActive(StatusBar.Instance == null || !transform.IsChildOf(StatusBar.Instance.transform));

		GameEvents.OnSoundSettingsChanged -= UpdateLocalization;
		GameEvents.OnSoundSettingsChanged += UpdateLocalization;
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		buttonSound.transform.FindChild("tf_state").GetComponent<Text>().text = Localization.t(Main.user.SoundSettings ? "settings_sound_on" : "settings_sound_off");
		buttonMusic.transform.FindChild("tf_state").GetComponent<Text>().text = Localization.t(Main.user.MusicSettings ? "settings_music_on" : "settings_music_off");
	}

	private void ToggleSound()
	{
		// The click is played after sound is switched, so it is heard only when sound has just
		// been turned on.
		Main.user.SoundSettings = !Main.user.SoundSettings;
		SoundCollection.PlaySound("sound_click_button");
		LocalStorage.Save();
	}

	private void ToggleMusic()
	{
		// Here the click comes first and is played under the current sound setting, since the
		// music switch does not affect it.
		SoundCollection.PlaySound("sound_click_button");
		Main.user.MusicSettings = !Main.user.MusicSettings;
		LocalStorage.Save();
	}

	private void Exit()
	{
		SoundCollection.PlaySound("sound_click_button");
		LevelFailedIngame.Instance.InitInfo(true);
	}

	void OnDestroy()
	{
		GameEvents.OnSoundSettingsChanged -= UpdateLocalization;
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
	}
}
