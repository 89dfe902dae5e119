/*
 * Plain data holder shared by the contact list, the dialog and EXCEPTIONCONTACTS rows:
 * ExceptionType and CallTypeFlag hold enum values as ints, while IsAdded and IsExisting decide
 * which buttons the list and dialog show.
 */
using System;
using Android.Graphics;
using Object = Java.Lang.Object;



namespace Smart_SMS.ContactDisplay
{
    public class ContactItemParam
    {
        #region Variables

        #endregion Variables

        #region Property
        public string Id { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// Row ID in EXCEPTIONCONTACTS, used by delete, update and edit.
        /// </summary>
        public int ConId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }

        public string PhotoUri { get; set; }

        public Bitmap ProfileImage { get; set; }

        public int ExceptionType { get; set; }

        public int CallTypeFlag { get; set; }

        public bool IsAdded { get; set; }

        public bool IsExisting { get; set; }

        public string CustomMessage { get; set; }

        public string Color { get; set; }

        public int Flag { get; set; }

        public bool IsChecked { get; set; }




        #endregion Property

    }
}
