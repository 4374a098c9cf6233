// Stand-in for Syncfusion.Styles.ValueConvert (a grid cell value formatted as text) and the namespaces
// 008 imports with nothing taken from them (Syncfusion.Windows.Forms.Grid.GridDataGrouping).
using System;
using System.Globalization;

namespace Syncfusion.Styles
{
    public static class ValueConvert
    {
        public static string FormatValue(object value, Type valueType, string format, CultureInfo culture, NumberFormatInfo nfi)
        {
            if (value == null || value is DBNull)
                return "";
            if (valueType != null && value is IConvertible && !valueType.IsInstanceOfType(value))
                value = Convert.ChangeType(value, valueType, culture);
            IFormattable formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(format))
                return formattable.ToString(format, (IFormatProvider)nfi ?? culture);
            return Convert.ToString(value, culture);
        }
    }
}

namespace Syncfusion.Windows.Forms.Grid.GridDataGrouping { }
