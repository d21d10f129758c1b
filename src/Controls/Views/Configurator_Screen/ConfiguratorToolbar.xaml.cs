/*
 * Code-behind for a toolbar whose help and options buttons open dialogs directly, while the start
 * button only raises an event for a listener to act on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Simulator.ServiceClasses;
using Simulator.Windows;

namespace Simulator.Controls.Views.Configurator_Screen
{
    /// <summary>
    /// Interaction logic for ConfiguratorToolbar.xaml
    /// </summary>
    public partial class ConfiguratorToolbar : UserControl
    {
        public event EventHandler<EventArgs> Completed;
        public ConfiguratorToolbar() => InitializeComponent();

        private void HelpButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowInterfaceWindow(NavigationWindow.Section.StartNewSession);
        private void OptionsButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowOptionsWindow();
        /// <summary>
        /// With no subscriber attached, the null-conditional call makes Start do nothing.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e) => Completed?.Invoke(this, EventArgs.Empty);
    }
}
