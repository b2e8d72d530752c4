/*
 * Supplies XAML value converters for coloring status cells and theme-dependent colors. The three
 * bool converters read a stamped flag from the binding and a status code from the converter
 * parameter. They return a background, border or text color, with a fixed fallback when the cell
 * is unstamped or the code is unrecognised. The multi-value converter picks one of two color
 * strings based on the running app theme. None supports ConvertBack, so bindings that use them
 * must be one-way.
 */
using System;
using System.Globalization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace maui_welletia.Views
{
    // Background Converter
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or not a bool.
            bool isStamped = (bool)value;
            string? status = parameter?.ToString();

            if (!isStamped) return Colors.Transparent;

            // Codes match exactly and case-sensitively, so a parameter of "p" falls through to
            // transparent, the same as unstamped.
            return status switch
            {
                "P" => Color.FromArgb("#DCFCE7"),
                "A" => Color.FromArgb("#FEE2E2"),
                "L" => Color.FromArgb("#FEF3C7"),
                _ => Colors.Transparent
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    // Border Converter
    public class BoolToStrokeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isStamped = (bool)value;
            string? status = parameter?.ToString();

            // The unstamped color equals the unknown-code fallback, so an unrecognised code draws
            // the same border as an unstamped cell.
            if (!isStamped) return Color.FromArgb("#E2E8F0");

            return status switch
            {
                "P" => Color.FromArgb("#22C55E"),
                "A" => Color.FromArgb("#EF4444"),
                "L" => Color.FromArgb("#F59E0B"),
                _ => Color.FromArgb("#E2E8F0")
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    // Text Converter
    public class BoolToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isStamped = (bool)value;
            string? status = parameter?.ToString();

            // As with the border, an unstamped cell and an unknown code both get this one fallback
            // text color.
            if (!isStamped) return Color.FromArgb("#64748B");

            return status switch
            {
                "P" => Color.FromArgb("#16A34A"),
                "A" => Color.FromArgb("#DC2626"),
                "L" => Color.FromArgb("#D97706"),
                _ => Color.FromArgb("#64748B")
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    // Theme-Aware Converter (For Dynamic Status Colors)
    public class ThemeAwareColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two bound values yields transparent rather than an index error.
            if (values == null || values.Length < 2)
                return Colors.Transparent;

            string lightColor = values[0]?.ToString();
            string darkColor = values[1]?.ToString();

            var app = Application.Current;
            // A missing Application or any theme other than Dark, including Unspecified, selects
            // the light color.
            bool isDark = app != null && app.RequestedTheme == AppTheme.Dark;

            string colorString = isDark ? darkColor : lightColor;

            // The literal "Transparent" is handled here because Color.FromArgb parses hex strings;
            // for example, "#FFFFFF" in light mode goes straight to FromArgb.
            if (string.IsNullOrEmpty(colorString) || colorString == "Transparent")
                return Colors.Transparent;

            return Color.FromArgb(colorString);
        }

        /// <summary>
        /// Throwing means a TwoWay binding through this converter fails when it tries to write
        /// back.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
