// Stand-in for Glide's Com.Bumptech.Glide.Load.Engine.GlideException: why a load failed, with its causes.
using System.Collections.Generic;

namespace Com.Bumptech.Glide.Load.Engine
{
    public sealed partial class GlideException : Java.Lang.Exception
    {
        public GlideException(string message) : this(message, new List<Java.Lang.Throwable>()) { }

        public GlideException(string message, Java.Lang.Throwable cause) : this(message, cause == null ? new List<Java.Lang.Throwable>() : new List<Java.Lang.Throwable> { cause }) { }

        public GlideException(string message, IList<Java.Lang.Throwable> causes) : base(message, causes.Count > 0 ? causes[0] : null)
        {
            Causes = causes;
        }

        public IList<Java.Lang.Throwable> Causes { get; }

        public override string Message
        {
            get
            {
                var text = base.Message + (Causes.Count > 0 ? ", " + Causes.Count + " cause" + (Causes.Count == 1 ? "" : "s") + ":" : "");
                foreach (var cause in Causes)
                    text += " (" + cause + ")";
                return text;
            }
        }
    }
}
