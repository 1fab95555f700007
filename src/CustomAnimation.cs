using UnityEngine;

public class CustomAnimation : MonoBehaviour
{
    /// <summary>
    /// Seconds the animation plays before its object is removed.
    /// </summary>
    private float playTime = 1f;

    /// <summary>
    /// Plays a copy of the animation object at (x, y); the copy removes itself when done.
    /// </summary>
    public static CustomAnimation Create(float x, float y, GameObject animation)
    {
        GameObject copy = (GameObject)Instantiate(animation, new Vector3(x, y, 0), Quaternion.identity);
        copy.SetActive(true);
        return copy.AddComponent<CustomAnimation>();
    }

    void Update()
    {
        playTime -= Time.deltaTime;
        if (playTime <= 0)
            Destroy(gameObject);
    }
}
