// Stand-in for the CButtonLib control library (no registry serves it): a button that paints the
// gradient given by ColorFillBlend and raises ClickButtonArea when clicked. Called members only.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CButtonLib
{
    public class cBlendItems
    {
        public Color[] iColor;
        public float[] iPoint;

        public cBlendItems(Color[] colors, float[] points)
        {
            iColor = colors;
            iPoint = points;
        }
    }

    public class CButton : Button
    {
        private cBlendItems colorFillBlend = new cBlendItems(new[] { Color.White, Color.LightGray, Color.White }, new float[] { 0, .5f, 1 });

        public event EventHandler ClickButtonArea;

        public cBlendItems ColorFillBlend
        {
            get { return colorFillBlend; }
            set { colorFillBlend = value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ClickButtonArea != null) ClickButtonArea(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.White, Color.White, LinearGradientMode.Vertical))
            {
                ColorBlend blend = new ColorBlend();
                blend.Colors = colorFillBlend.iColor;
                blend.Positions = colorFillBlend.iPoint;
                brush.InterpolationColors = blend;
                e.Graphics.FillRectangle(brush, r);
            }
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, r.Width - 1, r.Height - 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
