/*
 * Displays five figures of a drive health graph as one multi-line label; every setter stores its
 * value and calls updateText, which rebuilds all five lines, so the label never lags behind a
 * property.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PanTiltControls.UserControls.Graphs
{
    /// <summary>
    /// Shows the figures of a drive health graph: span of time, average, minimum and maximum, and the number of samples.
    /// </summary>
    [ComVisible(false)]
    public class UserControlDriveHealthProperties : UserControl
    {
        /// <summary>
        /// Sole child control, filling this control; the figures exist only as its Text.
        /// </summary>
        private readonly Label labelValues;
        private TimeSpan time;
        private decimal average;
        private decimal min;
        private decimal max;
        private int samples;

        public UserControlDriveHealthProperties()
        {
            labelValues = new Label { Dock = DockStyle.Fill };
            Controls.Add(labelValues);
            // Runs once so that the label starts with all lines at zero, for example Average: 0
            // and Samples: 0.
            updateText();
        }

        public TimeSpan Time
        {
            get { return time; }
            set { time = value; updateText(); }
        }

        public decimal Average
        {
            get { return average; }
            set { average = value; updateText(); }
        }

        public decimal Min
        {
            get { return min; }
            set { min = value; updateText(); }
        }

        public decimal Max
        {
            get { return max; }
            set { max = value; updateText(); }
        }

        public int Samples
        {
            get { return samples; }
            set { samples = value; updateText(); }
        }

        /// <summary>The values shown, one a line.</summary>
        public override string Text
        {
            get { return labelValues.Text; }
        }

        private void updateText()
        {
            // Rebuilds every line from the fields with default ToString, so decimals use the
            // current culture and the TimeSpan shows as hh:mm:ss, with a day part when it has one.
            labelValues.Text = "Time: " + time + Environment.NewLine +
                "Average: " + average + Environment.NewLine +
                "Minimum: " + min + Environment.NewLine +
                "Maximum: " + max + Environment.NewLine +
                "Samples: " + samples;
        }
    }
}
