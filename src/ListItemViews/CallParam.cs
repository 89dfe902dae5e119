/*
 * Plain data record for one call-log or message row, holding the texts, SIM details and a Bitmap
 * that CallParamAdapter binds into a list card. No property here checks or derives anything.
 */
using Android.Graphics;

namespace Smart_SMS.ListItemViews
{
    public class CallParam
    {
        public int Id { get; set; }
        public string UniqueId { get; set; }
        public int Flag { get; set; }
        /// <summary>
        /// Dates and Times are shown joined by one space, so each should hold only its own part.
        /// </summary>
        public string Dates { get; set; }
        public string Times { get; set; }
        public string CellName
        {
            get; set;
        }

        public string CellId
        {
            get; set;
        }
        public string PhotoId
        {
            get; set;
        }
        public string CellNumber
        {
            get; set;
        }
        public string CallType
        {
            get; set;
        }
        public string CallLog
        {
            get; set;
        }
        /// <summary>
        /// An empty or null MsgLog hides both the message line and the SIM line in the adapter.
        /// </summary>
        public string MsgLog
        {
            get; set;
        }
        public string SimId
        {
            get; set;
        }

        public string SimName
        {
            get; set;
        }

        public string CallDuration
        {
            get; set;
        }

        public string ContactLookUpUri
        {
            get; set;
        }

        public Bitmap CallBitmap
        {
            get; set;
        }
    }
}
