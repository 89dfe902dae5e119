using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using System;

namespace evroren.smartsms
{
    /// <summary>
    /// The main screen's bottom bar, drawn with a round notch in the middle of its top edge where the centre
    /// button sits.
    /// </summary>
    public class CurvedBottomNavigationView : BottomNavigationView
    {
        // Half the width of the centre button (56dp) and a margin around it.
        const int CurveRadiusInDips = 36;

        Path CurvePath;
        Paint CurvePaint;

        public CurvedBottomNavigationView(Context context) : base(context)
        {
            Initilize();
        }

        public CurvedBottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initilize();
        }

        protected CurvedBottomNavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void Initilize()
        {
            CurvePath = new Path();
            CurvePaint = new Paint(PaintFlags.AntiAlias)
            {
                Color = Color.White
            };
            CurvePaint.SetStyle(Paint.Style.Fill);
            // The bar's own background would hide the notch, so only the curve is painted.
            SetBackgroundColor(Color.Transparent);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            float Radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, CurveRadiusInDips, Resources.DisplayMetrics);
            float Center = w / 2f;

            // Flat to the notch, down round the button and back up, then the rest of the bar.
            CurvePath.Reset();
            CurvePath.MoveTo(0, 0);
            CurvePath.LineTo(Center - Radius * 2, 0);
            CurvePath.CubicTo(Center - Radius, 0, Center - Radius, Radius, Center, Radius);
            CurvePath.CubicTo(Center + Radius, Radius, Center + Radius, 0, Center + Radius * 2, 0);
            CurvePath.LineTo(w, 0);
            CurvePath.LineTo(w, h);
            CurvePath.LineTo(0, h);
            CurvePath.Close();
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.DrawPath(CurvePath, CurvePaint);
            base.OnDraw(canvas);
        }
    }
}
