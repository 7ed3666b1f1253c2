/*
 * Displays seven figures of a drive current graph as one multi-line label. Each property setter
 * stores its value and then rebuilds the whole label text through updateText, so the label always
 * shows the latest value of every figure, and setting several figures rebuilds the text once per
 * setter.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PanTiltControls.UserControls.Graphs
{
    /// <summary>
    /// Shows the figures of a drive current graph: span of time, RMS, averages and extremes of the positive and negative currents, and the number of samples.
    /// </summary>
    [ComVisible(false)]
    public class UserControlDriveCurrentProperties : UserControl
    {
        /// <summary>
        /// The only child control, docked to fill this control; the figures exist only as its one
        /// Text.
        /// </summary>
        private readonly Label labelValues;
        private TimeSpan time;
        private decimal rms;
        private decimal positiveAverage;
        private decimal positiveMax;
        private decimal negativeAverage;
        private decimal negativeMax;
        private int samples;

        public UserControlDriveCurrentProperties()
        {
            labelValues = new Label { Dock = DockStyle.Fill };
            Controls.Add(labelValues);
            // Called once here so that every line shows a zero value before any property is set,
            // for example Time: 00:00:00 and Samples: 0.
            updateText();
        }

        public TimeSpan Time
        {
            get { return time; }
            set { time = value; updateText(); }
        }

        public decimal Rms
        {
            get { return rms; }
            set { rms = value; updateText(); }
        }

        public decimal PositiveAverage
        {
            get { return positiveAverage; }
            set { positiveAverage = value; updateText(); }
        }

        public decimal PositiveMax
        {
            get { return positiveMax; }
            set { positiveMax = value; updateText(); }
        }

        public decimal NegativeAverage
        {
            get { return negativeAverage; }
            set { negativeAverage = value; updateText(); }
        }

        public decimal NegativeMax
        {
            get { return negativeMax; }
            set { negativeMax = value; updateText(); }
        }

        public int Samples
        {
            get { return samples; }
            set { samples = value; updateText(); }
        }

        /// <summary>The values shown, one a line.</summary>
        public override string Text
        {
            // Reads back the label text that updateText built, so callers get the same seven lines
            // the user sees.
            get { return labelValues.Text; }
        }

        private void updateText()
        {
            // Values are joined with their default ToString, so decimals follow the current
            // culture and keep the scale they were given, for example 1.50 stays 1.50.
            labelValues.Text = "Time: " + time + Environment.NewLine +
                "RMS: " + rms + Environment.NewLine +
                "Positive average: " + positiveAverage + Environment.NewLine +
                "Positive maximum: " + positiveMax + Environment.NewLine +
                "Negative average: " + negativeAverage + Environment.NewLine +
                "Negative maximum: " + negativeMax + Environment.NewLine +
                "Samples: " + samples;
        }
    }
}
