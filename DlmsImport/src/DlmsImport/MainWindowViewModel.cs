/*
 * Exposes the button state, device name and status line to the window's bindings, raising
 * PropertyChanged with the property's name after each assignment.
 */
using System.ComponentModel;

namespace DlmsImport
{
    /// <summary>
    /// What the window binds to: the enabled state of its buttons, the device and the status line.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Buttons start enabled until something sets this to false.
        /// </summary>
        private bool buttonIsEnable = true;
        private string deviceName;
        private string statusValue;

        public bool ButtonIsEnable
        {
            get { return buttonIsEnable; }
            // No equality check, so assigning the same value still notifies the bindings.
            set { buttonIsEnable = value; OnPropertyChanged("ButtonIsEnable"); }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        public string StatusValue
        {
            get { return statusValue; }
            set { statusValue = value; OnPropertyChanged("StatusValue"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string passed must match the property name exactly, or bound controls keep showing
        /// the old value.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
