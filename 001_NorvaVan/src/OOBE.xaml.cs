/*
 * Code-behind for a setup window. It binds the window to an OOBEModelMain view model and picks
 * localized images for the current UI language. It also ties two spinner controls to the
 * visibility of their grids and reports a welcome-screen view when the window loads. Closing the
 * window is handed to the view model.
 */
using log4net;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using NorvaVan.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using CustomWindowLib;

namespace NorvaVan
{
    public partial class OOBE : Window
    {
        private CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
        private static readonly log4net.ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public OOBE()
        {
            this.InitializeComponent();
            DataContext = new OOBEModelMain();
            m_log.Debug(global::NorvaVan.gv.baz(24884) + cultureInfo.TwoLetterISOLanguageName);
            // The two image sources are replaced only for one specific UI language; for any other
            // language the images set in markup stay.
            if (cultureInfo.TwoLetterISOLanguageName == global::NorvaVan.gv.baz(32442))
            {
                AppleImage.Source = App.L_Resource.getImageSource(global::NorvaVan.gv.baz(32444));
                AndroidImage.Source = App.L_Resource.getImageSource(global::NorvaVan.gv.baz(32437));
            }
            fx.axz();
        }

        private void Spin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_log.Debug(global::NorvaVan.gv.baz(24902));
            startSpinner.Show((sender as Grid).IsVisible);
        }

        private void OOBE_Loaded(object sender, RoutedEventArgs e)
        {
            // The tracking call runs on a thread-pool task, so the Loaded handler returns without
            // waiting for it.
            Task.Run(() =>
            {
                NorvaVan.Utilities.GlideClipboard.Tracker().windowViewed(NorvaVan.Utilities.screens.welcome);
            });
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (DataContext as OOBEModelMain).CloseWindow();
        }

        private void NoInternetSpin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            internetSpinner.Show((sender as Grid).IsVisible);
        }
    }
}
