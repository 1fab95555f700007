// Host example (the engine's part of starting the game): puts the scene's root objects and components in place.
using System.Collections.Generic;
using UnityEngine;

public static class GameScene
{
	public static void Build()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		Root("Main").AddComponent<Main>();
		Root("Http").AddComponent<Http>();
		Root("Payments").AddComponent<Payments>();
		Root("Notifications").AddComponent<Notifications>();
		Root("CameraControls").AddComponent<CameraControls>();
		Root("LoadingAnimation").AddComponent<LoadingAnimation>();
		Root("LevelPreloaderAnimation").AddComponent<LevelPreloaderAnimation>();
		Root("FieldBackground").AddComponent<FieldBackground>();
		Root("Field").AddComponent<Field>();
		Root("Map").AddComponent<Map>();
		StatusBar statusBar = Root("StatusBar").AddComponent<StatusBar>();
		statusBar.width = 640;
		statusBar.height = 1136;
		BoosterBlocked boosterBlocked = Root("BoosterBlocked").AddComponent<BoosterBlocked>();
		MainGame mainGame = Root("MainGame").AddComponent<MainGame>();
		MainGameVertical mainGameVertical = Root("MainGameVertical").AddComponent<MainGameVertical>();
		Welcome welcome = Root("Welcome").AddComponent<Welcome>();

		AddMovesTextField(mainGame);
		AddMovesTextField(mainGameVertical);
		// A star marker's lit star starts hidden; SetScore shows it.
		mainGame.scoresStarsObject.transform.Find("star").gameObject.SetActive(false);
		mainGameVertical.scoresStarsObject.transform.Find("star").gameObject.SetActive(false);

		foreach (GameObject root in roots)
			root.SetActive(true);
		// A hidden popup: LevelStart and the booster icons show it.
		boosterBlocked.gameObject.SetActive(false);

		mainGame.Initialize();
		mainGameVertical.Initialize();
		welcome.Initialize();
	}

	// The moves field of a HUD, with the extra-moves clip: three moves, then the end.
	static void AddMovesTextField(Component hud)
	{
		GameObject field = hud.transform.Find("info/moves/tfMovesNum").gameObject;
		field.AddComponent<MovesTextField>();
		field.GetComponent<Animator>().AddClip("playAnimation", "OnAnimationPike", "OnAnimationPike", "OnAnimationPike", "OnAnimationEnd");
	}
}
