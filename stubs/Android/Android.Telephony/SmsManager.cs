// Stand-in for Mono.Android's Android.Telephony.SmsManager: splits a text into SMS parts as Android does and sends
// them through one of the device's SIMs into its outbox, then sends the app's sent and delivered PendingIntents.
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Telephony
{
    public sealed partial class SmsManager : Java.Lang.Object
    {
        SmsManager(int subscriptionId) { SubscriptionId = subscriptionId; }

        /// <summary>The subscription (SIM) this manager sends through.</summary>
        public int SubscriptionId { get; }

        /// <summary>The manager of the device's default SMS subscription.</summary>
        public static SmsManager Default => new SmsManager(SubscriptionManager.DefaultSmsSubscriptionId);

        public static SmsManager GetSmsManagerForSubscriptionId(int subscriptionId) => new SmsManager(subscriptionId);

        /// <summary>Splits a text into the parts it is sent as: GSM 7-bit when every character is in the GSM alphabet
        /// (160 septets in one SMS, 153 per part of a longer one; an extension character takes two and is never cut),
        /// otherwise UCS-2 (70 characters in one SMS, 67 per part; a surrogate pair is never cut). An empty text has no
        /// part.</summary>
        public IList<string> DivideMessage(string text)
        {
            if (text == null)
                throw new Java.Lang.IllegalArgumentException("text is null");
            return SmsText.Divide(text);
        }

        /// <summary>Sends the parts as one message; part i's sent and delivered intents are the lists' i-th (none when
        /// a list is shorter).</summary>
        public void SendMultipartTextMessage(string destinationAddress, string scAddress, IList<string> parts, IList<PendingIntent> sentIntents, IList<PendingIntent> deliveryIntents)
        {
            if (string.IsNullOrEmpty(destinationAddress))
                throw new Java.Lang.IllegalArgumentException("Invalid destinationAddress");
            if (parts == null || parts.Count < 1)
                throw new Java.Lang.IllegalArgumentException("Invalid message body");
            Device.SendSms(SubscriptionId, destinationAddress, new List<string>(parts),
                sentIntents == null ? new List<PendingIntent>() : new List<PendingIntent>(sentIntents),
                deliveryIntents == null ? new List<PendingIntent>() : new List<PendingIntent>(deliveryIntents));
        }
    }

    /// <summary>The GSM 03.38 alphabet and the split of a text into SMS parts.</summary>
    static class SmsText
    {
        // The default alphabet (the escape at 0x1B left out) and its extension table, whose characters take two septets.
        const string Basic = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        const string Extension = "\f^{}\\[~]|€";

        const int SeptetsSingle = 160, SeptetsPerPart = 153;
        const int UnitsSingle = 70, UnitsPerPart = 67;

        /// <summary>Septets a character takes in GSM 7-bit: 1, 2 (extension table) or 0 when it has none.</summary>
        static int Septets(char c) => Basic.IndexOf(c) >= 0 ? 1 : Extension.IndexOf(c) >= 0 ? 2 : 0;

        public static List<string> Divide(string text)
        {
            var parts = new List<string>();
            if (text.Length == 0)
                return parts;
            if (text.All(c => Septets(c) > 0))
            {
                int limit = text.Sum(Septets) <= SeptetsSingle ? SeptetsSingle : SeptetsPerPart;
                int start = 0, used = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    int size = Septets(text[i]);
                    if (used + size > limit)
                    {
                        parts.Add(text.Substring(start, i - start));
                        start = i;
                        used = 0;
                    }
                    used += size;
                }
                parts.Add(text.Substring(start));
            }
            else
            {
                int limit = text.Length <= UnitsSingle ? UnitsSingle : UnitsPerPart;
                int start = 0;
                while (start < text.Length)
                {
                    int end = System.Math.Min(start + limit, text.Length);
                    if (end < text.Length && char.IsHighSurrogate(text[end - 1]) && end - 1 > start)
                        end--;
                    parts.Add(text.Substring(start, end - start));
                    start = end;
                }
            }
            return parts;
        }
    }
}
