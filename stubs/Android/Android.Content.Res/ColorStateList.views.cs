// Stand-in for Mono.Android's Android.Content.Res.ColorStateList: the colours a view takes by state; made here from one
// colour (ValueOf), so every state has it.
using Android.Graphics;

namespace Android.Content.Res
{
    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
        }

        public int[][] States { get; }

        public int[] Colors { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });

        public int DefaultColor => Colors.Length > 0 ? Colors[0] : 0;

        /// <summary>The colour of the first state set the given states all match; the default when none does.</summary>
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (int i = 0; i < States.Length; i++)
            {
                bool match = true;
                foreach (int state in States[i])
                    if (System.Array.IndexOf(stateSet ?? new int[0], state) < 0)
                        match = false;
                if (match)
                    return Colors[i];
            }
            return defaultColor;
        }
    }
}
