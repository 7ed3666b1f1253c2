/*
 * Shows four labelled text boxes stacked 26 pixels apart, one for each of latitude, longitude,
 * heading and elevation. The double properties hold no copy of their value: each read parses the
 * box's current text and each write formats into it, both in the invariant culture. The read-only
 * flags pass straight through to each box, and the constructor builds the rows before giving every
 * field a starting 0.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CommonControls.UserControls.Map
{
    /// <summary>
    /// Shows and edits a place: latitude and longitude (degrees), heading (degrees) and elevation;
    /// each field can be made read-only.
    /// </summary>
    public class UserControlSpatialCoordinate3d : UserControlBase
    {
        private readonly TextBox textBoxLatitude = new TextBox();
        private readonly TextBox textBoxLongitude = new TextBox();
        private readonly TextBox textBoxHeading = new TextBox();
        private readonly TextBox textBoxElevation = new TextBox();

        public UserControlSpatialCoordinate3d()
        {
            // The four rows are added while layout is suspended. Only after layout resumes are the
            // fields set to 0, so each box starts with the text "0".
            SuspendLayout();
            addRow(0, "Latitude", textBoxLatitude);
            addRow(1, "Longitude", textBoxLongitude);
            addRow(2, "Heading", textBoxHeading);
            addRow(3, "Elevation", textBoxElevation);
            Size = new Size(197, 104);
            ResumeLayout(false);
            Latitude = 0;
            Longitude = 0;
            Heading = 0;
            Elevation = 0;
        }

        /// <summary>
        /// Values are parsed on each get, so a user's edit counts at once. With NumberStyles.Float
        /// and the invariant culture, "12.5" reads as 12.5, but "12,5" has no allowed separator and
        /// reads as 0.
        /// </summary>
        public double Latitude { get { return read(textBoxLatitude); } set { write(textBoxLatitude, value); } }
        public double Longitude { get { return read(textBoxLongitude); } set { write(textBoxLongitude, value); } }
        public double Heading { get { return read(textBoxHeading); } set { write(textBoxHeading, value); } }
        public double Elevation { get { return read(textBoxElevation); } set { write(textBoxElevation, value); } }

        public bool LatitudeReadOnly { get { return textBoxLatitude.ReadOnly; } set { textBoxLatitude.ReadOnly = value; } }
        public bool LongitudeReadOnly { get { return textBoxLongitude.ReadOnly; } set { textBoxLongitude.ReadOnly = value; } }
        public bool HeadingReadOnly { get { return textBoxHeading.ReadOnly; } set { textBoxHeading.ReadOnly = value; } }
        public bool ElevationReadOnly { get { return textBoxElevation.ReadOnly; } set { textBoxElevation.ReadOnly = value; } }

        /// <summary>
        /// The number in the box; text that is no number reads as 0.
        /// </summary>
        private static double read(TextBox textBox)
        {
            double value;
            return double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static void write(TextBox textBox, double value)
        {
            // The "R" format gives text that parses back to the same double. For example, 0.1 is
            // written as "0.1", so a write followed by a read returns the value unchanged.
            textBox.Text = value.ToString("R", CultureInfo.InvariantCulture);
        }

        private void addRow(int row, string text, TextBox textBox)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            // For row 2 the label sits at y=58 and its box at y=55. The label is placed 3 pixels
            // lower so its text lines up with the text in the box.
            label.Location = new Point(3, 6 + row * 26);
            textBox.Location = new Point(80, 3 + row * 26);
            textBox.Size = new Size(110, 20);
            textBox.Name = "textBox" + text;
            Controls.Add(label);
            Controls.Add(textBox);
        }
    }
}
