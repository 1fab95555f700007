// Stand-in for the engine's UI components and event system: plain state, clicks come from Engine.Click.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1);

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] float fill = 1;

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp(value, 0f, 1f); }
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Selectable
	{
		public float value;
	}

	public class Toggle : Selectable
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		[SerializeField] bool on;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem currentSystem;

		public static EventSystem current
		{
			get
			{
				// The first use creates an EventSystem object, where Unity gives null while none
				// exists.
				if (!currentSystem)
					currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
				return currentSystem;
			}
		}

		public GameObject currentSelectedGameObject { get; internal set; }

		public bool IsPointerOverGameObject()
		{
			return Input.pointerOver;
		}
	}
}
