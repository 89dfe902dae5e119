/*
 * Exposes a fixed set of lowercase string keys as read-only static properties of the nested
 * Separator class. The keys cover actions (add, update, action), ids, contact fields, social links
 * and two flags.
 */
using System;

namespace Smart_SMS.HelperClass
{
    public class AppHelper
    {
        /// <summary>
        /// Instances carry no state; the keys are read through AppHelper.Separator without creating
        /// an AppHelper.
        /// </summary>
        public AppHelper() { }

        public static class Separator
        {
            /// <summary>
            /// Each getter returns a fixed literal, so these act like constants. Being properties
            /// rather than const fields, they cannot be used as switch case labels.
            /// </summary>
            public static string Add { get { return "add"; } }
            public static string Update { get { return "update"; } }
            public static string Action { get { return "action"; } }

            public static string ServerId { get { return "serverid"; } }
            public static string Id { get { return "id"; } }

            public static string Name { get { return "name"; } }
            public static string Email { get { return "email"; } }
            public static string Mobile { get { return "mobile"; } }
            public static string Post { get { return "post"; } }
            public static string Photo { get { return "photo"; } }
            public static string Success { get { return "success"; } }
            public static string Website { get { return "website"; } }

            public static string Facebook { get { return "facebook"; } }
            public static string Twitter { get { return "twitter"; } }
            public static string LinkedIn { get { return "linkedin"; } }
            public static string Instagram { get { return "instagram"; } }
            public static string Youtube { get { return "youtube"; } }

            public static string Flag { get { return "flag"; } }
            public static string WebFlag { get { return "webflag"; } }
        }
    }
}
