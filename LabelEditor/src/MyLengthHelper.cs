/*
 * Rounds, compares, formats and parses lengths at two decimal places, with formatting that drops
 * trailing zeros.
 */
using System;
namespace LabelEditor
{
    public static class MyLengthHelper
    {
        /// <summary>
        /// Sets the most decimals ToString keeps: none, one or two.
        /// </summary>
        public enum TSDL   //Three Significant Digital Length
        {
            Digital_0,
            Digital_1,
            Digital_2
        }

        public static bool Equals(double x, double y)
        {
            // Values closer than 0.0001 count as equal.
            return Math.Abs(x - y) < 0.0001;
        }

        public static double Floor(double x)
        {
            // Cuts down to hundredths: 1.239 gives 1.23, while Ceiling gives 1.24.
            return (Math.Floor(x * 100) / 100);
        }

        public static double Ceiling(double x)
        {
            return (Math.Ceiling(x * 100) / 100);
        }

        public static string ToString(double x)
        {
            return ToString(x, TSDL.Digital_2);
        }

        public static string ToString(double x, TSDL digitalLen)
        {
			// The sign is removed before half-up rounding and put back afterwards, so positive and
			// negative values round alike.
			bool bMinus = (x < 0);
			if(bMinus)
			{
				x = -x;
			}
			string strRect = null;
            switch (digitalLen)
            {
                case TSDL.Digital_0:
                    strRect = string.Format("{0}", (long)(x + 0.5));
					break;
                case TSDL.Digital_1:
                    long digital_1 = (long)(x * 10 + 0.5);
                    if (digital_1 % 10 == 0)
                        strRect = string.Format("{0}", digital_1 / 10);
                    else
                        strRect = string.Format("{0}.{1}", digital_1 / 10, digital_1 % 10);
					break;
                default:
                    // Example: 3.456 becomes 346 and prints "3.46", 2.5 prints "2.5", and 4 prints
                    // "4".
                    long digital_2 = (long)(x * 100 + 0.5);
                    if (digital_2 % 100 == 0)
                        strRect = string.Format("{0}", digital_2 / 100);
                    else if (digital_2%10 == 0)
                        strRect = string.Format("{0}.{1}", digital_2 / 100, digital_2 % 100 / 10);
                    else
                        strRect = string.Format("{0}.{1}{2}", digital_2 / 100, digital_2 % 100 / 10, digital_2 % 10);
					break;
            }
			return bMinus ? "-" + strRect : strRect;
        }

        public static string ToStringZTE(double x)
        {
            // Near-zero values give an empty string instead of "0".
            if (Equals(x, 0))
            {
                return string.Empty;
            }
            return ToString(x);
        }

        public static double FromString(string s)
        {
            return FromString(s, 0);
        }

        public static double FromString(string s, double defaultValue)
        {
            double ret;
            try
            {
                // The en-US culture makes "." the decimal separator whatever the system settings
                // are.
                ret = Convert.ToDouble(s, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {
                ret = defaultValue;
            }
            // The parsed value is rounded to hundredths: "1.236" gives 1.24.
            return (((long)(ret * 100 + 0.5)) / 100.0);
        }
    }
}
