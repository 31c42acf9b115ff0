/*
 * Code-behind for a control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVan.Utilities;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for EndOfContent.xaml
    /// </summary>
    public partial class EndOfContent : UserControl
    {
        public EndOfContent()
        {
            InitializeComponent();
        }
    }
}
