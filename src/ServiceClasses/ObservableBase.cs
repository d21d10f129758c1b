/*
 * Base class for bindable objects. SetProperty stores the new value in a backing field and raises
 * PropertyChanged, with the property name filled in by CallerMemberName.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Simulator.ServiceClasses
{
    public class ObservableBase : INotifyPropertyChanged
    {
        protected void SetProperty<T>(ref T property, T value, [CallerMemberName]string propertyName = null)
        {
            // No equality check is made, so the event fires even when the value has not changed.
            property = value;
            OnPropertyChanged(propertyName);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
