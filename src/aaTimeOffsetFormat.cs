using System;
using System.Globalization;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Reads time offsets written as "[days ]hours:minutes:seconds[.fraction]" or as a number of
    /// seconds, with the separators of the source.
    /// </summary>
    public static class aaTimeOffsetFormat
    {
        /// <summary>
        /// Takes the number before the first delimiter off the front of s, for example the day
        /// count of "1 02:03" leaving "02:03". index tells where the delimiter was; when no field
        /// stands before it, s is kept and 0 returned, unless the field is required.
        /// </summary>
        public static long ExtractField(ref string s, string delimiter, bool required, out int index)
        {
            index = s.IndexOf(delimiter, StringComparison.Ordinal);
            if (index <= 0)
            {
                if (required)
                {
                    throw new FormatException("No field before '" + delimiter + "' in: " + s);
                }
                return 0;
            }
            long field = ParseDigits(s.Substring(0, index));
            s = s.Substring(index + delimiter.Length);
            return field;
        }

        /// <summary>
        /// Parses "[days ]hours{ts}minutes{ts}seconds[{ds}fraction]" or "seconds[{ds}fraction]";
        /// anything else throws a FormatException.
        /// </summary>
        public static TimeSpan ParseTimeOffsetUnsigned(string s, string decimalSeparator, string timeSeparator)
        {
            string rest = s.Trim();
            int index;
            long days = ExtractField(ref rest, " ", false, out index);
            string[] fields = rest.Trim().Split(new string[] { timeSeparator }, StringSplitOptions.None);

            // The fraction follows the decimal separator of the last field; when both separators
            // are the same, it is the field after the seconds.
            string fraction = "";
            int last = fields.Length - 1;
            if (decimalSeparator == timeSeparator)
            {
                if (fields.Length == 2 || fields.Length == 4)
                {
                    fraction = fields[last];
                    Array.Resize(ref fields, last);
                }
            }
            else
            {
                int decimalIndex = fields[last].IndexOf(decimalSeparator, StringComparison.Ordinal);
                if (decimalIndex >= 0)
                {
                    fraction = fields[last].Substring(decimalIndex + decimalSeparator.Length);
                    fields[last] = fields[last].Substring(0, decimalIndex);
                }
            }
            if (fields.Length != 1 && fields.Length != 3)
            {
                throw new FormatException("Not a time offset: " + s);
            }

            long seconds = 0;
            foreach (string field in fields)
            {
                seconds = seconds * 60 + ParseDigits(field);
            }
            long ticks = (days * 86400 + seconds) * TimeSpan.TicksPerSecond;
            if (fraction.Length > 0)
            {
                ParseDigits(fraction);
                ticks += (long)Math.Round(double.Parse("0." + fraction, CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond);
            }
            return new TimeSpan(ticks);
        }

        // Digits only: no sign, space or group separator.
        private static long ParseDigits(string field)
        {
            return long.Parse(field, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
