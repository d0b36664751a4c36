/*
 * Wraps a bound Color in a SolidColorBrush, one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TemperatureIndicator {
    public class ColorToSolidColorBrushConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return new SolidColorBrush((Color) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Reverse conversion always throws.
            throw new NotSupportedException();
        }
    }
}
