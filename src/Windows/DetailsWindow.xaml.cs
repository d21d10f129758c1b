using System.Collections.Generic;
using System.Windows;
using Simulator.DataClasses;

namespace Simulator.Windows
{
    /// <summary>
    /// Lists the devices that already use the licence key.
    /// </summary>
    public partial class DetailsWindow : Window
    {
        public DetailsWindow()
        {
            InitializeComponent();
        }

        public List<DeviceInfo> Details
        {
            get => DeviceList.ItemsSource as List<DeviceInfo>;
            set => DeviceList.ItemsSource = value;
        }
    }
}
