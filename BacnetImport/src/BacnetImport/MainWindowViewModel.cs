/*
 * Holds three values the windows bind to and raises PropertyChanged with the property's name on
 * every set, so bound controls refresh.
 */
using System.ComponentModel;

namespace BacnetImport
{
    /// <summary>
    /// What the windows bind to: the enabled state of their buttons, the status line and the device.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Buttons start enabled until something sets this to false.
        /// </summary>
        private bool buttonIsEnable = true;
        private string statusValue;
        private string bacDevice;

        public bool ButtonIsEnable
        {
            get { return buttonIsEnable; }
            // The event fires even when the new value equals the old one.
            set { buttonIsEnable = value; OnPropertyChanged("ButtonIsEnable"); }
        }

        public string StatusValue
        {
            get { return statusValue; }
            set { statusValue = value; OnPropertyChanged("StatusValue"); }
        }

        public string BacDevice
        {
            get { return bacDevice; }
            set { bacDevice = value; OnPropertyChanged("BacDevice"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, or bindings to it will not update.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
