/*
 * Describes one toolbar entry with a label, icon, margin and an arbitrary Tag object. IsSelected
 * and IsChecked are set through ObservableBase.SetProperty, while Label, Icon, Margin and Tag are
 * plain auto-properties that do not call it.
 */
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
    public class ToolbarItem : ObservableBase
    {
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
        public string Label { get; set; } = "";
        public Material.Icons.MaterialIconKind Icon { get; set; } = (Material.Icons.MaterialIconKind)2784;
        public System.Windows.Thickness Margin { get; set; } = new System.Windows.Thickness(0, 0, 0, 0);
        bool _isSelected = false;
        bool _isChecked = false;
        public object Tag { get; set; } = null;
    }
}
