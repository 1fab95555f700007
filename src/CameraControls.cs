/*
 * Polls the screen size every frame and raises GameEvents.OnScreenSizeChanged once per change. The
 * static conversion factors are reciprocals, 0.01 and 100.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour
{
	Vector2 lastScreenSize;

	public static float UnitsPerPixel = 0.01f;

	public static float PixelsPerUnit = 100f;

	void Awake ()
	{
		lastScreenSize = new Vector2(Screen.width, Screen.height);
	}

	void Update ()
	{
		var screenSize = new Vector2(Screen.width, Screen.height);

		if(lastScreenSize != screenSize)
		{
			lastScreenSize = screenSize;
			GameEvents.OnScreenSizeChanged();
		}

	}
}
