using UnityEngine;

public class Localization
{
    /// <summary>
    /// The English strings table, read on the first call.
    /// </summary>
    private static JSONObject strings;

    /// <summary>
    /// Formats the key's text with the args, e.g. t("level_number_title", 5) gives "Level 5". A
    /// key that has no text returns the key itself.
    /// </summary>
    public static string t(string key, params object[] args)
    {
        if (strings == null)
            strings = new JSONObject(Resources.Load<TextAsset>("Strings").text);

        JSONObject text = strings[key];
        if (text == null)
            return key;

        return string.Format(text.str, args);
    }
}
