// Stand-in for the platform's common extension methods (Pridavex.AppFoundation.Common).
using System;
using System.Globalization;

namespace Pridavex.AppFoundation.Common
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>The value as a decimal; 0 when it is null or not a number.</summary>
        public static decimal ToDecimal(this object value)
        {
            if (value == null || value is DBNull)
                return 0;
            if (value is decimal)
                return (decimal)value;
            decimal result;
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>The value as an int (decimals truncated); 0 when it is null or not a number.</summary>
        public static int ToInt(this object value)
        {
            decimal number = value.ToDecimal();
            return number > int.MaxValue || number < int.MinValue ? 0 : (int)number;
        }

        /// <summary>True for true/1/y/yes (any case); false otherwise.</summary>
        public static bool ToBool(this object value)
        {
            if (value == null || value is DBNull)
                return false;
            if (value is bool)
                return (bool)value;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
            return text == "true" || text == "1" || text == "y" || text == "yes";
        }

        public static bool IsNull<T>(this T? value) where T : struct
        {
            return !value.HasValue;
        }

        /// <summary>Adds an input parameter; null is sent as SQL NULL.</summary>
        public static System.Data.SqlClient.SqlParameter AddParameter(this System.Data.SqlClient.SqlCommand command, string name, object value)
        {
            return command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        /// <summary>The value as a Guid; Guid.Empty when it is not one.</summary>
        public static Guid ToGuid(this object value)
        {
            if (value is Guid)
                return (Guid)value;
            Guid result;
            return value != null && Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out result) ? result : Guid.Empty;
        }
    }
}
