/*
 * Picks the first window at startup from a JSON parameter file whose path comes from
 * CommonParameters.GetPrfPath. The parsed input is kept in CommonParameters.Input for the windows
 * to read. A "FindDevice" command opens the device search window. Any other command opens the tag
 * import window unless the user answers No at the address prompt, and any failure while reading or
 * parsing falls back to the import window.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows;

using System.Windows.Forms;

namespace BacnetImport
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            string path = CommonParameters.GetPrfPath();
            try
            {
                // A missing file, invalid JSON, or a null result, Command or Properties throws
                // here and lands in the catch below.
                CommonParameters.Input = JsonSerializer.Deserialize<JsonInput>(File.ReadAllText(path));
                if (CommonParameters.Input.Command.Name == "FindDevice")
                {
                    this.StartupUri = new Uri("FindDevice/FindDevice.xaml", UriKind.Relative);
                }
                else
                {
                    if (CommonParameters.Input.Properties.DeviceAddress == "127.0.0.1:47808" && CommonParameters.Input.Properties.RouterAddress == "255.255.255.255:47808") {
                        // Shown only when both addresses equal these exact strings; Yes, the
                        // default button, keeps the import window.
                        if (System.Windows.Forms.MessageBox.Show(BacnetImport.Properties.Resources.DialogFindOrImport, BacnetImport.Properties.Resources.HeaderIncorrectParameterDevice,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly) == System.Windows.Forms.DialogResult.No) {
                            CommonParameters.StartWithImportTag = true;
                            this.StartupUri = new Uri("FindDevice/FindDevice.xaml", UriKind.Relative);
                            return;
                        }
                    }
                    this.StartupUri = new Uri("ImportTags/MainWindow.xaml", UriKind.Relative);
                }
                    
            }
            catch
            {
                this.StartupUri = new Uri("ImportTags/MainWindow.xaml", UriKind.Relative);
            }
            return;
        }
    }
}
