/*
 * Base for popups: Awake names the dialog after its type, wires the optional close button and
 * hides the object; Show activates it and fits it to the screen. The child popupBG sets the size:
 * setScale fits it into 90% of the screen and setCenterPos centres it. SetInstance finds or
 * creates a dialog of a type and runs Initialize once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	public Button buttonClose;
	public bool animatedShow = true;
	public bool destroyable = true;
	public string dialogName;

	private bool initialized;

	public virtual void Awake()
	{
		dialogName = GetType().Name;
		if (buttonClose != null)
		{
			// Removed first so the listener is never added twice.
			buttonClose.onClick.RemoveListener(OnBtnCloseClick);
			buttonClose.onClick.AddListener(OnBtnCloseClick);
		}
		gameObject.SetActive(false);
	}

	protected virtual void Start()
	{
	}

	public virtual void Initialize()
	{
		initialized = true;
		dialogName = GetType().Name;
		// Subscribes only if not already listening, so repeated Initialize calls don't refit the
		// dialog twice per change.
		if (!DialogManager.ListensToScreenSize(this))
			GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
	}

	protected virtual void setScale()
	{
		RectTransform bg = transform.FindChild("popupBG").GetComponent<RectTransform>();
		// A 600x800 popupBG on a 1136x640 screen gives min(1.704, 0.72) = 0.72.
		float scale = Mathf.Min(Screen.width / bg.sizeDelta.x * 0.9f, Screen.height / bg.sizeDelta.y * 0.9f);
		transform.localScale = new Vector3(scale, scale, 1);
	}

	protected virtual void setCenterPos()
	{
		RectTransform bg = transform.FindChild("popupBG").GetComponent<RectTransform>();
		float scale = transform.localScale.x;
		transform.position = new Vector3(Screen.width / 2 - bg.sizeDelta.x / 2 * scale, Screen.height / 2 + bg.sizeDelta.y / 2 * scale, 0);
	}

	public virtual void OnScreenSizeChanged()
	{
		setScale();
		setCenterPos();
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		OnScreenSizeChanged();
	}

	public virtual void OnHide()
	{
	}

	public virtual void DestroyDialog()
	{
		GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
		Destroy(gameObject);
	}

	internal virtual void OnBtnCloseClick()
	{
		DialogManager.HideDialog(this);
	}

	protected static void SetInstance<T>(out T instance) where T : Dialog
	{
		instance = FindObjectOfType<T>();
		bool created = instance == null;
		if (created)
		{
			GameObject go = new GameObject(typeof(T).Name);
			instance = go.AddComponent<T>();
		}
		if (!instance.initialized)
			instance.Initialize();
		// A new dialog waits hidden until it is shown, also one whose Awake leaves it open (Tutorial).
		if (created)
			instance.gameObject.SetActive(false);
	}
}
