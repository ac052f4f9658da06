// Stand-in for the DOALibrary control library (no registry serves it): a label whose background is
// painted as a gradient from BackgroundGradientColor1 to BackgroundGradientColor2. Called members only.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DOALibrary
{
    public class DOALabel : Label
    {
        private Color color1 = SystemColors.Control;
        private Color color2 = SystemColors.Control;

        public Color BackgroundGradientColor1
        {
            get { return color1; }
            set { color1 = value; Invalidate(); }
        }

        public Color BackgroundGradientColor2
        {
            get { return color2; }
            set { color2 = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Width <= 0 || Height <= 0) return;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, color1, color2, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }
}
