/*
 * Code-behind for a panel whose only action passes its button click on to the shared exam window.
 */
using Simulator.DataClasses;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views.Configurator_Screen
{
    /// <summary>
    /// Interaction logic for ConfiguratorPanel.xaml
    /// </summary>
    public partial class ConfiguratorPanel : UserControl
    {
        public ConfiguratorPanel() => InitializeComponent();

        /// <summary>
        /// Reaches the window through the view model singleton, not through the visual tree.
        /// </summary>
        private void ConfiguratorButton_Click(object sender, RoutedEventArgs e) => ExamViewModel.Instance.Window.SetupVariables();
    }
}
