using UnityEngine;

public class FieldBackground : MonoBehaviour
{
	public static FieldBackground instance;

	void Awake()
	{
		instance = this;
		SetShadow(false);
	}

	/// <summary>
	/// The child "shadow" dims the field while a booster is being used.
	/// </summary>
	public void SetShadow(bool visible)
	{
		transform.FindChild("shadow").gameObject.SetActive(visible);
	}

	/// <summary>
	/// Shows the child "episode" + k for the episode of Level.current and hides the others.
	/// </summary>
	public void SetEpisodeBG()
	{
		int episode = 1;
		for (int k = 1; k < Map.Instance.episodeEndLevels.Count; k++)
		{
			if (Level.current.id > Map.Instance.episodeEndLevels[k])
				episode = k + 1;
		}
		for (int k = 1; k < Map.Instance.episodeEndLevels.Count; k++)
		{
			transform.FindChild("episode" + k).gameObject.SetActive(k == episode);
		}
	}
}
