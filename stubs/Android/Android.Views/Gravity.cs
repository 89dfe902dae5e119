// Stand-in for Mono.Android's Android.Views.GravityFlags: where a view sits in its space.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    /// <summary>Reads a gravity attribute ("center_vertical|right").</summary>
    internal static class Gravities
    {
        public static GravityFlags Parse(string value)
        {
            var gravity = GravityFlags.NoGravity;
            if (string.IsNullOrEmpty(value))
                return gravity;
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "center": gravity |= GravityFlags.Center; break;
                    case "center_horizontal": gravity |= GravityFlags.CenterHorizontal; break;
                    case "center_vertical": gravity |= GravityFlags.CenterVertical; break;
                    case "left": gravity |= GravityFlags.Left; break;
                    case "right": gravity |= GravityFlags.Right; break;
                    case "top": gravity |= GravityFlags.Top; break;
                    case "bottom": gravity |= GravityFlags.Bottom; break;
                    case "start": gravity |= GravityFlags.Start; break;
                    case "end": gravity |= GravityFlags.End; break;
                    case "fill": gravity |= GravityFlags.Fill; break;
                    case "fill_horizontal": gravity |= GravityFlags.FillHorizontal; break;
                    case "fill_vertical": gravity |= GravityFlags.FillVertical; break;
                }
            }
            return gravity;
        }
    }
}
