// Stand-in for the support library's Android.Support.V4.View.Animation.FastOutSlowInInterpolator: the material easing
// curve, a cubic Bezier through (0.4, 0) and (0.2, 1).
using Android.Views.Animations;

namespace Android.Support.V4.View.Animation
{
    public partial class FastOutSlowInInterpolator : Java.Lang.Object, IInterpolator
    {
        public FastOutSlowInInterpolator() { }

        public float GetInterpolation(float input)
        {
            if (input <= 0f)
                return 0f;
            if (input >= 1f)
                return 1f;
            // Solve x(t) = input for t by bisection, then give y(t).
            double lo = 0, hi = 1, t = input;
            for (int i = 0; i < 30; i++)
            {
                t = (lo + hi) / 2;
                if (Bezier(t, 0.4, 0.2) < input)
                    lo = t;
                else
                    hi = t;
            }
            return (float)Bezier(t, 0.0, 1.0);
        }

        static double Bezier(double t, double p1, double p2)
        {
            double u = 1 - t;
            return 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t;
        }
    }
}
