using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components
{
    /// <summary>
    /// A level bar that paints itself directly (no animation), for levels that change many times
    /// a second; Percentage (0..100) is the level. Taller than wide, it fills from the bottom.
    /// </summary>
    public class ProgressBarFastResponse : Control
    {
        private int percentage;

        public ProgressBarFastResponse()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            ForeColor = Color.LimeGreen;
            BackColor = SystemColors.Control;
            Size = new Size(100, 16);
        }

        public int Percentage
        {
            get { return percentage; }
            set
            {
                int clamped = Math.Max(0, Math.Min(100, value));
                if (clamped == percentage)
                    return;
                percentage = clamped;
                Invalidate();
            }
        }

        /// <summary>
        /// The same as Percentage.
        /// </summary>
        public int Value
        {
            get { return Percentage; }
            set { Percentage = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            using (Brush brush = new SolidBrush(ForeColor))
            {
                if (bounds.Height > bounds.Width)
                {
                    int height = bounds.Height * percentage / 100;
                    e.Graphics.FillRectangle(brush, 0, bounds.Height - height, bounds.Width, height);
                }
                else
                {
                    e.Graphics.FillRectangle(brush, 0, 0, bounds.Width * percentage / 100, bounds.Height);
                }
            }
            ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    /// <summary>
    /// Event data carrying a text.
    /// </summary>
    public class TextEventArgs : EventArgs
    {
        public TextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
