/*
 * A welcome screen whose buttons open the interface, options and download pages through
 * DialogService. A dismiss button raises the Dismissed event so that the host can close the
 * screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Simulator.Controls.Views.Welcome_Screen
{
    public partial class WelcomeView : UserControl
    {
        /// <summary>
        /// Raised by the dismiss button with null event args. Nothing happens if no handler is
        /// attached.
        /// </summary>
        public event EventHandler Dismissed;
        
        public WelcomeView()
        {
            InitializeComponent();
        }
        
        private void OnInterfaceClick(object sender, RoutedEventArgs e)
        {
            // The Welcome section is passed so the interface window opens at that section.
            Simulator.ServiceClasses.DialogService.ShowInterfaceWindow(Simulator.Windows.NavigationWindow.Section.Welcome);
        }

        private void OnOptionsClick(object sender, RoutedEventArgs e)
        {
            ServiceClasses.DialogService.ShowOptionsWindow();
        }

        private void OnDismissClick(object sender, RoutedEventArgs e)
        {
            Dismissed?.Invoke(this, null);
        }

        private void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            Simulator.ServiceClasses.DialogService.OpenDownloadPage();
        }
    }
}
