/*
 * Progress window; its cancel handler casts DataContext to ProgressViewModel and cancels through
 * it, so DataContext must be one.
 */
using System.Windows;

namespace Tallenex.ModelExporter.HardCore.UserInterface.Views
{
    public partial class ProgressView : Window
    {
        public ProgressView()
        {
            InitializeComponent();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ((ProgressViewModel)DataContext).Cancel();
        }
    }
}
