using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BacnetImport
{
    /// <summary>
    /// A found device in the search window. It is a border, not a button, so its
    /// MouseLeftButtonUp reaches the window; the selected one is highlighted.
    /// </summary>
    public class MyButton : Border
    {
        private bool selected;

        public MyButton(string text)
        {
            Child = new TextBlock { Text = text, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Margin = new Thickness(2);
            Selected = false;
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Background = value ? Brushes.LightSkyBlue : Brushes.WhiteSmoke;
            }
        }
    }
}
