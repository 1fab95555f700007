public class RenatusTrackingController
{
    public static void SendEnterGame()
    {
        UnityRenatusSDK.Instance().SendEvent("enter_game", "level", (Main.user.levelsHistory.Count + 1).ToString());
    }

    /// <summary>
    /// receipt is the store's purchase token or receipt, tier the bank pack's price tier.
    /// </summary>
    public static void SendOrder(string receipt, int tier)
    {
        UnityRenatusSDK.Instance().SendEvent("order", "receipt", receipt, "tier", tier.ToString());
    }
}
