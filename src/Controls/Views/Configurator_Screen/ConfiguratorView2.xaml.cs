using System;
using System.Windows;
using System.Windows.Controls;
using Simulator.ServiceClasses;
using Simulator.Windows;

namespace Simulator.Controls.Views.Configurator_Screen
{
    /// <summary>
    /// Interaction logic for ConfiguratorView2.xaml
    /// </summary>
    public partial class ConfiguratorView2 : UserControl
    {
        public event EventHandler<EventArgs> Completed;
        public ConfiguratorView2() => InitializeComponent();

        private void BackButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowInterfaceWindow(NavigationWindow.Section.StartNewSession);
        private void OptionsButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowOptionsWindow();
        /// <summary>
        /// Tells the host that configuration is done; with no subscriber the null-conditional skips
        /// the call, so clicking does nothing.
        /// </summary>
        private void OLd_ExamConfig_Picker(object sender, RoutedEventArgs e) => Completed?.Invoke(this, EventArgs.Empty);
    }
}
