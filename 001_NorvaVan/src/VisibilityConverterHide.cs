/*
 * Converts a nullable bool to Visibility for one-way WPF bindings, optionally inverted by a
 * converter parameter; false and null both map to Hidden, so the element keeps its layout space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NorvaVan
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class VisibilityConverterHide : IValueConverter
    {
        public const string Invert = "Invert";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                throw new InvalidOperationException(global::NorvaVan.gv.baz(24844));
            }

            bool? visible = (bool?)value;

            // When the parameter matches, true and false swap but null stays null, so null still
            // yields Hidden; for example, false inverted gives Visible.
            if (parameter != null && parameter as string == global::NorvaVan.gv.baz(24877))
            {
                visible = visible == null ? null : new bool?(!visible.GetValueOrDefault());
            }

            return (visible == true) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way data binding only
            throw new NotSupportedException();
        }
    }
}
