// Stand-in for the engine's built-in components: Camera, Animator, BoxCollider2D, AudioSource, SpriteRenderer.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera mainCamera;

		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				// With no camera yet, this stub creates one; Unity instead gives null when no
				// camera is tagged MainCamera.
				if (!mainCamera)
					mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
				return mainCamera;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = orthographicSize / (Screen.height / 2f);
			return new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField] Dictionary<string, string[]> clips = new Dictionary<string, string[]>();
		readonly List<string> playing = new List<string>();

		// Host only: a placeholder clip whose events are these methods, sent one per frame in order.
		public void AddClip(string trigger, params string[] eventMethodNames)
		{
			clips[trigger] = eventMethodNames;
		}

		public void SetTrigger(string name)
		{
			string[] events;
			if (gameObject.activeInHierarchy && clips.TryGetValue(name, out events))
				playing.AddRange(events);
		}

		void Update()
		{
			if (playing.Count == 0)
				return;
			string method = playing[0];
			playing.RemoveAt(0);
			gameObject.SendMessage(method);
		}
	}

	public class BoxCollider2D : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>
		/// Empty here; Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}
}
