/*
 * The number, bool and date helpers trim the value's ToString text and parse it with the framework
 * TryParse methods under the current culture. ToString only maps null and DBNull to the fallback.
 * ConvertType instead uses the target type's TypeConverter and, failing that, Convert.ChangeType.
 */
using System;
using System.ComponentModel;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Lenient conversions of loosely typed values (JSON fields, text boxes, log lines): a value
    /// that does not convert gives the fallback.
    /// </summary>
    public class Conversion
    {
        public static string ToString(object obj)
        {
            return ToString(obj, "");
        }

        public static string ToString(object obj, string defaultValue)
        {
            return obj == null || obj == DBNull.Value ? defaultValue : obj.ToString();
        }

        public static int ToInt(object obj, int defaultValue)
        {
            int result;
            // "  42 " gives 42, while "4.2" and "" give defaultValue because int.TryParse rejects
            // them.
            return obj != null && int.TryParse(obj.ToString().Trim(), out result) ? result : defaultValue;
        }

        public static double ToDouble(object obj, double defaultValue)
        {
            double result;
            return obj != null && double.TryParse(obj.ToString().Trim(), out result) ? result : defaultValue;
        }

        public static bool ToBool(object obj)
        {
            bool result;
            // There is no separate fallback: null, unparseable text and "false" all give false,
            // while "TRUE" parses to true.
            return obj != null && bool.TryParse(obj.ToString().Trim(), out result) && result;
        }

        public static DateTime ToDate(object obj, DateTime defaultValue)
        {
            DateTime result;
            return obj != null && DateTime.TryParse(obj.ToString().Trim(), out result) ? result : defaultValue;
        }

        public static T ConvertType<T>(object obj)
        {
            // Unlike the helpers above, nothing is caught here, so an unconvertible value throws;
            // null gives default(T), that is null for a Nullable type and 0 for int.
            if (obj == null) return default(T);
            // For T = int?, the string "5" goes through Int32Converter and gives 5; a double 3.7
            // is not taken by that converter, and Convert.ChangeType rounds it to 4.
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(obj.GetType()))
                return (T)converter.ConvertFrom(obj);
            return (T)Convert.ChangeType(obj, target);
        }
    }
}
