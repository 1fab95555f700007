// Stand-in for the U3DXT iOS SDK: in-app purchase answering unpaid unless a test pays the next one, logged notifications, JSON helper.
using System;
using System.Text;
using System.Text.Json;

namespace U3DXT
{
    public static class U3DXTPlaceholder
    {
    }
}

namespace U3DXT.Core
{
    public class U3DXTErrorEventArgs : EventArgs
    {
        public string domain;
        public int code;
        public string description;
    }
}

namespace U3DXT.iOS.Native.Internals
{
    public static class InternalsPlaceholder
    {
    }
}

namespace U3DXT.iOS.Nat.Social
{
    public static class SocialPlaceholder
    {
    }
}

namespace U3DXT.Utils
{
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value);
        }
    }
}

namespace U3DXT.Utils.Notifications
{
    public static class NotificationUtilsPlaceholder
    {
    }
}

namespace U3DXT.iOS.Notifications
{
    [Flags]
    public enum UIUserNotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public static class NotificationXT
    {
        /// <summary>
        /// Only logs here, whereas U3DXT asks iOS for permission to show these notification types.
        /// </summary>
        public static void RegisterForNotifications(UIUserNotificationType types)
        {
            UnityEngine.Debug.Log("NotificationXT: registered for " + types);
        }
    }
}

namespace U3DXT.iOS.IAP
{
    using U3DXT.Core;

    public class InitializationEventArgs : EventArgs
    {
        public string[] invalidIDs;
    }

    public class TransactionReceipt
    {
        public string Uuid;

        public byte[] ToByteArray()
        {
            return Encoding.UTF8.GetBytes(Uuid);
        }
    }

    public class Transaction
    {
        public TransactionReceipt transactionReceipt;
    }

    public class TransactionEventArgs : EventArgs
    {
        public string productID;
        public int quantity;
        public Transaction transaction;
    }

    public class Download
    {
        public string downloadState;
        public float progress;
    }

    public class DownloadEventArgs : EventArgs
    {
        public Download[] downloads;
    }

    public static class IAPXT
    {
        public static event EventHandler<InitializationEventArgs> InitializationCompleted;
#pragma warning disable 67
        public static event EventHandler<InitializationEventArgs> InitializationFailed;
        public static event EventHandler<DownloadEventArgs> DownloadUpdated;
        public static event EventHandler<EventArgs> RestorationCompleted;
        public static event EventHandler<U3DXTErrorEventArgs> RestorationFailed;
#pragma warning restore 67
        public static event EventHandler<TransactionEventArgs> TransactionCompleted;
        public static event EventHandler<TransactionEventArgs> TransactionFailed;

        private static bool payNext;

        public static void Init(string[] productIDs)
        {
            UnityEngine.Debug.Log("IAPXT: init with " + productIDs.Length + " products");
            // Every product ID is reported valid at once here; U3DXT checks them with the App
            // Store and lists the unknown ones in invalidIDs.
            if (InitializationCompleted != null)
                InitializationCompleted(null, new InitializationEventArgs { invalidIDs = new string[0] });
        }

        // For tests: the next purchase is paid.
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        public static void Buy(string productID)
        {
            bool paid = payNext;
            payNext = false;
            UnityEngine.Debug.Log("IAPXT: " + productID + (paid ? " paid" : " not paid"));
            TransactionEventArgs args = new TransactionEventArgs { productID = productID, quantity = 1 };
            if (paid)
            {
                // The receipt holds only a new GUID's text, not App Store receipt data.
                args.transaction = new Transaction { transactionReceipt = new TransactionReceipt { Uuid = Guid.NewGuid().ToString() } };
                if (TransactionCompleted != null)
                    TransactionCompleted(null, args);
            }
            else if (TransactionFailed != null)
            {
                TransactionFailed(null, args);
            }
        }
    }
}
