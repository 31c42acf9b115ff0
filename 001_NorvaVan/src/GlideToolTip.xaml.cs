/*
 * Shows tip text with a label either above or below it. Setting TipText or TipLabelLocation fires
 * a static change callback that writes the value into named XAML elements. The constructor sets
 * the initial Top layout directly, and UpdateTip replaces the text with a localized update
 * message.
 */
using NorvaVan.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for GlideToolTip.xaml
    /// </summary>
    public partial class GlideToolTip : UserControl
    {
        public static readonly DependencyProperty TipTextProperty =
            DependencyProperty.Register("TipText", typeof(string), typeof(GlideToolTip), new PropertyMetadata(string.Empty, OnTipTextChanged));

        /// <summary>
        /// This is registered under the name TipLabelLocation, which is the name XAML must use,
        /// even though the field is named LabelLocationProperty.
        /// </summary>
        public static readonly DependencyProperty LabelLocationProperty =
           DependencyProperty.Register("TipLabelLocation", typeof(LabelLocation), typeof(GlideToolTip), new PropertyMetadata(LabelLocation.Top, OnTipLabelChanged));
        

        public enum LabelLocation
        {
            Top,
            Bottom,
        }

        private static void OnTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            GlideToolTip control = d as GlideToolTip;
            control.ToolTipText.Text = control.TipText;

        }

        private static void OnTipLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            GlideToolTip control = d as GlideToolTip;
            LabelLocation location = control.TipLabelLocation;
            // Hidden, unlike Collapsed, keeps the unused label's layout space, so the tip text
            // does not shift when the location flips.
            switch (location)
            {
                case LabelLocation.Bottom:
                    {
                        control.TopLabel.Visibility = System.Windows.Visibility.Hidden;
                        control.BottomLabel.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case LabelLocation.Top:
                // Any value outside the enum, such as a cast integer, falls back to the Top
                // layout.
                default:
                    {
                        control.TopLabel.Visibility = System.Windows.Visibility.Visible;
                        control.BottomLabel.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    }
            }


        }


        public string TipText
        {
            get { return (string)GetValue(TipTextProperty); }
            set { SetValue(TipTextProperty, value); }
        }

        public LabelLocation TipLabelLocation
        {
            get { return (LabelLocation)GetValue(LabelLocationProperty); }
            set { SetValue(LabelLocationProperty, value); }
        }

        public GlideToolTip()
        {
            InitializeComponent();
            // Top is the registered default, so this assignment leaves the effective value
            // unchanged and does not fire OnTipLabelChanged. That is why the next two lines set
            // the initial visibility by hand.
            TipLabelLocation = LabelLocation.Top;
            TopLabel.Visibility = Visibility.Visible;
            BottomLabel.Visibility = Visibility.Hidden;
        }

        private void ClosePopup(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Turns this tip into the update notice (true).
        /// </summary>
        public void UpdateTip(bool update)
        {
            // When the argument is false, the current text is kept and nothing is reset.
            if (update)
            {
                TipText = App.L_Resource.getString("UPDATE_TIP");
            }
        }
    }
}
