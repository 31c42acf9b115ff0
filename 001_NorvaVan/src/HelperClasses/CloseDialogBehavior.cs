/*
 * Attached bool? property that closes the Window it is set on: changing it to any non-null value,
 * true or false, calls Close, so a dialog can be closed through a binding.
 */
using System.Windows;

namespace NorvaVan.HelperClasses
{
    public class CloseDialogBehavior
    {
        public static readonly DependencyProperty CloseDialogFlagProperty =
            DependencyProperty.RegisterAttached("CloseDialogFlag", typeof (bool?), typeof (CloseDialogBehavior),
                new UIPropertyMetadata(null, (o, e) =>
                {
                    var dialog = o as Window;
                    // Resetting to null does nothing, and on a non-Window element the value is
                    // stored but ignored.
                    if (dialog != null && e.NewValue != null)
                        dialog.Close();
                }));

        public static bool? GetCloseDialogFlag(DependencyObject element)
        {
            return (bool?) element.GetValue(CloseDialogFlagProperty);
        }

        public static void SetCloseDialogFlag(DependencyObject element, bool? value)
        {
            element.SetValue(CloseDialogFlagProperty, value);
        }
    }
}
