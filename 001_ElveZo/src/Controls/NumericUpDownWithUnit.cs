using System;
using System.Globalization;
using System.Windows.Forms;

namespace ElveZo.Controls
{
    /// <summary>
    /// Zahlenfeld, das seinen Wert mit Einheit anzeigt ("12 mm") und eingegebenen Text ohne die Einheit liest.
    /// </summary>
    public class NumericUpDownWithUnit : NumericUpDown
    {
        private string unit = string.Empty;
        public string Unit
        {
            get { return unit; }
            set
            {
                unit = value ?? string.Empty;
                UpdateEditText();
            }
        }

        private bool unitFirst;
        public bool UnitFirst
        {
            get { return unitFirst; }
            set
            {
                unitFirst = value;
                UpdateEditText();
            }
        }

        protected override void UpdateEditText()
        {
            string number = Value.ToString((ThousandsSeparator ? "N" : "F") + DecimalPlaces, CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(Unit))
                Text = number;
            else
                Text = UnitFirst ? Unit + " " + number : number + " " + Unit;
        }

        protected override void ValidateEditText()
        {
            string text = string.IsNullOrEmpty(Unit) ? Text : Text.Replace(Unit, string.Empty);
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out decimal value))
            {
                Value = Math.Max(Minimum, Math.Min(Maximum, value));
            }
            UserEdit = false;
            UpdateEditText();
        }
    }
}
