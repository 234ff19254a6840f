using System.Collections.Generic;
using System.Windows;

namespace BacnetImport
{
    /// <summary>
    /// Lets the user tick the object types and properties to show; ShowDialog is true after OK.
    /// </summary>
    public partial class FilterWindow : Window
    {
        public List<TableProperty> FilterObj;
        public List<TableProperty> FilterProp;

        public FilterWindow()
        {
            InitializeComponent();
        }

        public void Init()
        {
            ObjectsList.ItemsSource = FilterObj;
            PropertiesList.ItemsSource = FilterProp;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
