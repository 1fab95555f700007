/*
 * Tracks open dialogs and one shared shade: ShowDialog adds, shows and raises a dialog and turns
 * the shade on; HideDialog hides it, drops the shade once nothing stays open and, for a tracked
 * dialog, calls OnHide and destroys it if destroyable. On a screen size change it refits open
 * dialogs that don't listen themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DialogManager
{
	private static List<Dialog> openDialogs = new List<Dialog>();
	private static GameObject _shade;

	/// <summary>
	/// The modal shade behind the open dialogs; created on first use.
	/// </summary>
	public static GameObject shade
	{
		get
		{
			if (_shade == null)
				_shade = new GameObject("Shade");
			return _shade;
		}
	}

	static DialogManager()
	{
		GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
	}

	public static void ShowDialog(Dialog dialog)
	{
		// Destroyed dialogs compare equal to null in Unity, so they are pruned here.
		openDialogs.RemoveAll(d => d == null);
		if (!openDialogs.Contains(dialog))
			openDialogs.Add(dialog);
		dialog.Show();
		dialog.transform.SetAsLastSibling();
		shade.SetActive(true);
	}

	public static void ShowDialog(string name)
	{
		if (name == "ExitGamePopup")
			ExitGamePopup.Instance.InitInfo();
	}

	public static void HideDialog(Dialog dialog)
	{
		if (dialog == null)
			return;
		dialog.gameObject.SetActive(false);
		bool wasOpen = openDialogs.Remove(dialog);
		openDialogs.RemoveAll(d => d == null);
		shade.SetActive(openDialogs.Count > 0);
		// A dialog hidden without being shown through ShowDialog is only deactivated, never
		// destroyed.
		if (!wasOpen)
			return;
		dialog.OnHide();
		if (dialog.destroyable)
			dialog.DestroyDialog();
	}

	internal static bool ListensToScreenSize(Dialog dialog)
	{
		foreach (Delegate handler in GameEvents.OnScreenSizeChanged.GetInvocationList())
		{
			if (handler.Target == (object)dialog)
				return true;
		}
		return false;
	}

	private static void OnScreenSizeChanged()
	{
		foreach (Dialog dialog in openDialogs.ToArray())
		{
			if (dialog != null && !ListensToScreenSize(dialog))
				dialog.OnScreenSizeChanged();
		}
	}
}
