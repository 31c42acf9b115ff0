/*
 * Exposes a bindable ActionName string property, null by default, and makes the control its own
 * data context so its XAML bindings resolve against that property.
 */
using System.Windows;
using System.Windows.Controls;


namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ActionControl.xaml
    /// </summary>
    public partial class ActionControl : UserControl  
    {
       

        public string ActionName
        {
            get { return (string)GetValue(ActionNameProperty); }
            set { SetValue(ActionNameProperty, value); }
        }
        public static readonly DependencyProperty ActionNameProperty =
            DependencyProperty.Register("ActionName", typeof(string), typeof(ActionControl), new FrameworkPropertyMetadata(null));

        public ActionControl()
        {
            InitializeComponent();
            // Without this, XAML bindings would resolve against the parent's inherited context
            // instead of ActionName.
            DataContext = this;
        }

       
    }
}
