/*
 * Code-behind for the WPF main window; the constructor only loads the content defined in XAML.
 */
using System.Windows;

namespace LiveTiming
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
