// Stand-in for Mono.Android's Android.Util.TypedValue and ComplexUnitType: a dimension in dp turned into pixels by
// the screen's metrics.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Dip = 1,
    }

    public partial class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value * metrics.Density;
    }
}
