using UnityEngine;

public class SoundCollection
{
    public static AudioSource sounds;

    public static AudioSource music;

    /// <summary>
    /// The track PlayMusic was last asked for; turning music back on plays it again.
    /// </summary>
    public static string lastMusic = "menu_music";

    /// <summary>
    /// Creates the "SoundCollection" root with its two sources on first use.
    /// </summary>
    private static void Create()
    {
        if (sounds != null && music != null)
            return;

        Transform root = new GameObject("SoundCollection").transform;
        sounds = root.FindChild("sounds").gameObject.GetComponent<AudioSource>();
        music = root.FindChild("music").gameObject.GetComponent<AudioSource>();
    }

    public static void PlaySound(string name)
    {
        if (!Main.user.SoundSettings)
            return;

        Create();
        sounds.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
    }

    public static void PlayMusic(string name)
    {
        lastMusic = name;
        if (!Main.user.MusicSettings)
            return;

        Create();
        music.clip = Resources.Load<AudioClip>("Sounds/" + name);
        music.loop = true;
        music.Play();
    }

    public static void StopMusic()
    {
        Create();
        music.Stop();
    }
}

public class SoundControl
{
    public static void playSound(string name)
    {
        SoundCollection.PlaySound(name);
    }
}
