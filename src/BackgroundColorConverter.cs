/*
 * Turns a single Color into a vertical three-stop gradient brush that gets lighter toward the top,
 * for use as a control background. The incoming value must be a boxed Color, and the converter
 * works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TemperatureIndicator
{
    /// <summary>
    /// This converter converts a color to a gradient brush so that the background of the control is colored.
    /// </summary>
    public class BackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws for anything but a Color, including null.
            Color colorBackground = (Color)value;
            LinearGradientBrush backgroundBrush = new LinearGradientBrush();
            // Points are relative to the brush area: the gradient runs from near the top (y 0.052)
            // to near the bottom (y 0.95).
            backgroundBrush.StartPoint = new System.Windows.Point(0.5, 0.052);
            backgroundBrush.EndPoint = new System.Windows.Point(0.5, 0.95);

            GradientStop lowerStop = new GradientStop();
            lowerStop.Offset = 0.8942;
            lowerStop.Color = colorBackground;

            GradientStop middleStop = new GradientStop();
            middleStop.Offset = 0.533;
            // Sums are computed as int before narrowing, so clamping to 255 avoids byte
            // wrap-around; e.g. base (100,100,100) gives (115,114,113).
            middleStop.Color = Color.FromRgb(colorBackground.R + 15 > 255 ? (byte)255 : (byte)(colorBackground.R + 15), colorBackground.G + 14 > 255 ? (byte)255 : (byte)(colorBackground.G + 14), colorBackground.B + 13 > 255 ? (byte)255 : (byte)(colorBackground.B + 13));

            GradientStop upperStop = new GradientStop();
            upperStop.Offset = 0.0159;
            // Lightened from the middle stop, so the example continues to (134,131,130) at the
            // top.
            upperStop.Color = Color.FromRgb(middleStop.Color.R + 19 > 255 ? (byte)255 : (byte)(middleStop.Color.R + 19), middleStop.Color.G + 17 > 255 ? (byte)255 : (byte)(middleStop.Color.G + 17), middleStop.Color.B + 17 > 255 ? (byte)255 : (byte)(middleStop.Color.B + 17));

            backgroundBrush.GradientStops.Add(lowerStop);
            backgroundBrush.GradientStops.Add(middleStop);
            backgroundBrush.GradientStops.Add(upperStop);
            return backgroundBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Convert is implemented, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
