using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace CommonControls.Components
{
    /// <summary>
    /// A text box for a number between Minimum and Maximum with DecimalPlaces decimals, shown with
    /// its Units after it. The typed text is taken when the box is left or Enter is pressed;
    /// a value outside the range is clamped and text that is no number restores the value.
    /// </summary>
    public class TextBoxNumericInput : TextBox
    {
        private decimal value;
        private decimal minimum;
        private decimal maximum = 100;
        private int decimalPlaces;
        private string units = string.Empty;

        public TextBoxNumericInput()
        {
            showValue();
        }

        public event EventHandler ValueChanged;

        public decimal Value
        {
            get { return value; }
            set
            {
                decimal clamped = Math.Round(Math.Max(minimum, Math.Min(maximum, value)), decimalPlaces);
                bool changed = clamped != this.value;
                this.value = clamped;
                showValue();
                if (changed && ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        public decimal Minimum
        {
            get { return minimum; }
            set { minimum = value; Value = this.value; }
        }

        public decimal Maximum
        {
            get { return maximum; }
            set { maximum = value; Value = this.value; }
        }

        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = Math.Max(0, value); Value = this.value; }
        }

        public string Units
        {
            get { return units; }
            set { units = value ?? string.Empty; showValue(); }
        }

        /// <summary>
        /// Takes the typed text as the value.
        /// </summary>
        public void ParseText()
        {
            string text = Text;
            if (units.Length > 0 && text.EndsWith(units, StringComparison.Ordinal))
                text = text.Substring(0, text.Length - units.Length);

            decimal typed;
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out typed))
                Value = typed;
            else
                showValue();
        }

        protected override void OnLeave(EventArgs e)
        {
            ParseText();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                ParseText();
                e.SuppressKeyPress = true;
            }
            base.OnKeyDown(e);
        }

        private void showValue()
        {
            Text = value.ToString("F" + decimalPlaces, CultureInfo.CurrentCulture) + units;
        }
    }
}
