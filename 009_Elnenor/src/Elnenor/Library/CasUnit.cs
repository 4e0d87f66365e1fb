using System;

namespace Elnenor.Library
{
    /// <summary>
    /// A measurement unit of a numeric field. Values are stored in the primary unit of the
    /// category; Factor converts a stored value into this unit (shown = stored / Factor).
    /// </summary>
    [Serializable]
    public class CasUnit
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The unit category (length, duration, size ...) the unit belongs to.
        /// </summary>
        public byte Category { get; set; }

        /// <summary>
        /// The primary unit of a category has a factor of 1.
        /// </summary>
        public bool IsPrimary { get; set; }

        public bool IsSytemUnit { get; set; }

        public double Factor { get; set; } = 1;

        /// <summary>
        /// Converts a value given in this unit into the target unit.
        /// </summary>
        public double Convert(double value, CasUnit target)
        {
            double primary = value * Factor;
            return target == null || target.Factor == 0 ? primary : primary / target.Factor;
        }

        /// <summary>
        /// Reads a value written with this unit's name (for example "12.5 MB") and gives it in
        /// the primary unit, as stored. Text without the unit name is read as a plain number.
        /// </summary>
        public string GetValueWithUnit(string text)
        {
            string number = text == null ? string.Empty : text.Trim();
            if (!string.IsNullOrEmpty(Name) && number.EndsWith(Name, StringComparison.OrdinalIgnoreCase))
            {
                number = number.Substring(0, number.Length - Name.Length).Trim();
                return (double.Parse(number, System.Globalization.CultureInfo.InvariantCulture) * Factor).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return double.Parse(number, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
