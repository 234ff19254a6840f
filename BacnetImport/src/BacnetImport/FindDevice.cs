/*
 * Runs the device search window. It sends a BACnet Who-Is from each local network interface, or a
 * directed Who-Is to one IP, and collects I-Am replies into a static list. The found devices are
 * laid out as buttons in a three-column grid. Clicking a button reads a fixed set of device-object
 * properties once and shows them. Import writes the chosen device's address into the shared
 * settings, saves them as JSON, and can open the main window. Each search and each read captures
 * the StopToken current at its start, and stop and search buttons cancel it. Logger messages reach
 * the status bar and the log through Message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.IO.BACnet;

namespace BacnetImport
{
    /// <summary>
    /// Логика взаимодействия для FindDevice.xaml
    /// </summary>
    public partial class FindDevice : System.Windows.Window
    {
        static Common.Logging.ILog Log;

        GridLength Height;

        CancellationTokenSource StopToken;

        /// <summary>
        /// Milliseconds each network interface waits for I-Am replies. Window_Loaded replaces it
        /// with twice the configured read timeout.
        /// </summary>
        int Timeout = 1000;

        BacnetDevice Device;
        MainWindowViewModel WindowComponents;

        StreamWriter myFile;
        TextWriterTraceListener myListener;

        /// <summary>
        /// Properties read from the device object when its button is first clicked, in this order.
        /// </summary>
        BacnetPropertyIds[] Types = new BacnetPropertyIds[]{
                                                              BacnetPropertyIds.PROP_OBJECT_IDENTIFIER, //75
                                                              BacnetPropertyIds.PROP_OBJECT_NAME, //77
                                                              BacnetPropertyIds.PROP_OBJECT_TYPE, //79
                                                              BacnetPropertyIds.PROP_VENDOR_NAME, //121
                                                              BacnetPropertyIds.PROP_VENDOR_IDENTIFIER, //120
                                                              BacnetPropertyIds.PROP_MODEL_NAME, //70
                                                              BacnetPropertyIds.PROP_FIRMWARE_REVISION, //44
                                                              BacnetPropertyIds.PROP_APPLICATION_SOFTWARE_VERSION, //12
                                                              BacnetPropertyIds.PROP_LOCATION, //58
                                                              BacnetPropertyIds.PROP_DESCRIPTION, //28
                                                           };

        public FindDevice()
        {
            InitializeComponent();
            WindowComponents = new MainWindowViewModel();
            DataContext = WindowComponents;
        }

        /// <summary>
        /// Reads each entry of Types from the device object one at a time on a worker thread. It
        /// waits on every request and keeps only the first returned value as text.
        /// </summary>
        async Task ClickAsync()
        {
            // This read's own device and token, so a click on another device does not redirect it.
            var device = Device;
            var stopToken = StopToken;
            await Task.Run(() =>
            {
                var objectIdentifier = new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, device.DeviceId);
                var prop = new List<DeviceProperties>();
                foreach (BacnetPropertyIds type in Types)
                {
                    //Если нажат стоп
                    if (stopToken != null && stopToken.IsCancellationRequested)
                    {
                        // Returning here skips AddProperties, so values read before the stop are
                        // dropped. The device keeps only its identity rows and stays unread.
                        Logger.SendMessage("Aborted", TypeMessage.Info, true);
                        return;
                    }

                    Logger.SendMessage("Read " + type.ToString(), TypeMessage.Info, true);
                    //Прочитать все доступные свойства
                    Task<IList<BacnetValue>> rrp;
                    try
                    {
                        rrp = device.Client.ReadPropertyAsync(device.Address, objectIdentifier, type);
                        rrp.Wait();
                        // A failed request, or a result with no values, lands in the catch. That
                        // property is logged and skipped, and the loop goes on with the next one.
                        var p = new DeviceProperties(type.ToString(), rrp.Result[0].Value.ToString());
                        prop.Add(p);
                    }
                    catch (Exception ex)
                    {
                        Logger.SendMessage("Error read properties " + type.ToString() + " " + ex.Message, TypeMessage.Error, false);
                    }
                };
                // PropertyIsGet is set only if at least one read succeeded, so a device whose
                // reads all failed is read again on its next click.
                if (prop.Count > 0)
                {
                    device.PropertyIsGet = true;
                    device.AddProperties(prop);
                }
            });
        }

        //Нажатие на кнопку
        private async void Click(object Sender, RoutedEventArgs args)
        {
            var sm = Sender as MyButton;
            if (sm == null)
            {
                MessageBox.Show(Properties.Resources.MessageErrorConvert, Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            //Снимаем выделение со всех кнопок
            foreach (var bt in TableDevice.Children)
                (bt as MyButton).Selected = false;
            // Device is set before the read starts. ImportDevice_Click works on the last clicked
            // device even while its read is still running.
            Device = sm.Tag as BacnetDevice;

            sm.Selected = true;
            if (!Device.PropertyIsGet)
            {
                // Each read gets a fresh token that the stop, search and import buttons can
                // cancel.
                StopToken = new CancellationTokenSource();
                await ClickAsync();
                // ItemsSource is set after the await, back on the UI thread, whether the read
                // finished, failed or was aborted.
                TableProperties.ItemsSource = Device.Prop;
                Logger.SendMessage("Reading properties complete", TypeMessage.Info, true);
            }
            else
            {
                TableProperties.ItemsSource = Device.Prop;
            }
        }

        //Нажатие кнопки автопоиска
        private void AutoSearch_Click(object sender, RoutedEventArgs e)
        {
            // Cancels any running read or search before the new search replaces StopToken.
            if (StopToken != null)
                StopToken.Cancel();
            Logger.SendMessage("Start autosearch", TypeMessage.Info, true);
            Search();
        }

        //Нажатие кнопки поиска по диапазону
        private void AutoRange_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();
            try
            {
                var From = uint.Parse(FindFrom.Text);
                var To = uint.Parse(FindTo.Text);
                // A reversed range is sent to the same catch as a parse error, so both show the
                // range message. For example, From 100 and To 50 gives the message and no search.
                if (From > To)
                    throw new Exception();
                Logger.SendMessage($"Start search from {From} to {To}", TypeMessage.Info, true);
                Search((int)From, (int)To, "");
            }
            catch
            {
                System.Windows.MessageBox.Show(Properties.Resources.MessageBoxIncorrectRange);
            }
        }

        /// <summary>
        /// Called by a client for each I-Am reply it receives, on the client's receive thread
        /// rather than the UI thread. That is why the list is locked.
        /// </summary>
        static async void OnIAm(BacnetClient sender, BacnetAddress adr, uint deviceid, uint maxapdu, BacnetSegmentations segmentation, ushort vendorid)
        {
            Logger.SendMessage(string.Format("Detected device {0} at {1}", deviceid, adr), TypeMessage.Info, true);

            //Добавляем в список
            lock (ListDevices)
            {
                // The device keeps the client that heard it, and later property reads and the main
                // window use that client.
                var BD = new BacnetDevice(sender, adr, deviceid);

                ListDevices.Add(BD);
            }
        }

        //Поиск по диапазону
        Task SearchAsync(int From = -1, int To = -1, string IpAddrSt = "")
        {
            // This search's own token, so a search started after a stop does not revive it.
            var stopToken = StopToken;
            // Runs on a worker thread. For each local network interface it opens a client, asks
            // for devices, and waits Timeout milliseconds for replies before moving on. Total time
            // therefore grows with the number of interfaces.
            return Task.Run(() =>
            {
                // The port comes from the saved router address as host:port. If there is no colon,
                // it stays at 47808, the standard BACnet/IP UDP port.
                string[] StrPort = CommonParameters.Input.Properties.RouterAddress.Split(':');
                uint PortBacApp = 47808; //default
                if (StrPort.Length == 2)
                {
                    try
                    {
                        PortBacApp = uint.Parse(StrPort[1]);
                    }
                    catch (Exception)
                    {
                        // The message box is shown from the worker thread, and the search ends
                        // before any interface is tried.
                        MessageBox.Show(Properties.Resources.MessageNotInit, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                List<NetworkProperty> AddrList;
                BacnetClient bnet = null;

                //Получить сетевые настройки ПК
                CommonParameters.GetNetworks(out AddrList);
                //Перебрать сетевые настройки
                foreach (NetworkProperty s in AddrList)
                {
                    // An exception on one interface is logged, and the loop goes on with the next
                    // interface.
                    try
                    {
                        //Если нажат стоп
                        if (stopToken != null && stopToken.IsCancellationRequested)
                        {
                            Logger.SendMessage("Aborted", TypeMessage.Info, true);
                            // Devices already found are discarded on stop, so the grid built
                            // afterwards stays empty; a newer search's devices are kept.
                            if (stopToken == StopToken) ListDevices.Clear();
                            return;
                        }

                        //Полный набор адреса
                        string str = s.IP.ToString();

                        //Создаем транспорт для работы с балконетом
                        bnet = new BacnetClient(new BacnetIpUdpProtocolTransport((int)PortBacApp, false, false, 1472, str), 1000, 3);
                        // OnIAm is subscribed before Start and the request, so replies that arrive
                        // right away are still caught.
                        bnet.OnIam += new BacnetClient.IamHandler(OnIAm);
                        bnet.Start();

                        if (IpAddrSt != "")
                        {
                            Logger.SendMessage("Send RemoteWhoIs to " + IpAddrSt + " from Net " + str, TypeMessage.Info, true);
                            // A directed Who-Is sent to port 47808 of the typed IP. The From and
                            // To limits are not used on this path.
                            bnet.RemoteWhoIs(IpAddrSt, 47808, -1, -1);
                        }
                        else
                        {
                            Logger.SendMessage("Send WhoIs to net " + str, TypeMessage.Info, true);
                            // Auto search passes -1 for both limits. The range search passes the
                            // parsed From and To.
                            bnet.WhoIs(From, To);
                        }
                        // Replies are gathered only during this sleep. After it, the handler is
                        // removed and later I-Am replies on this client are ignored.
                        Thread.Sleep(Timeout);
                        bnet.OnIam -= new BacnetClient.IamHandler(OnIAm);
                        // A client that found no device is released here; the others go with
                        // their devices.
                        lock (ListDevices)
                            if (!ListDevices.Exists(d => d.Client == bnet)) bnet.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Logger.SendMessage(ex.Message, TypeMessage.Error, true);
                    }
                }
            });
        }

        /// <summary>
        /// Shared by every instance of the window and filled by the static OnIAm handler. Search
        /// clears it at the start of each run.
        /// </summary>
        static List<BacnetDevice> ListDevices = new List<BacnetDevice>();
        //Поиск устройств
        async void Search(int From = -1, int To = -1, string IpAddrSt = "")
        {
            // Buttons stay disabled until the worker search returns or stop is pressed.
            WindowComponents.ButtonIsEnable = false;

            // Clients of the previous search's devices are released here, since devices that were
            // found kept theirs open.
            foreach(var Dev in ListDevices)
            {
                Dev.Client.Dispose();
            }
            ListDevices.Clear();
            TableDevice.Children.Clear();
            TableDevice.RowDefinitions.Clear();

            // Each search gets its own token. A stop cancels this one, and SearchAsync's captured
            // copy sees it at the next interface.
            StopToken = new CancellationTokenSource();

            //Запустить в отдельном потоке
            await SearchAsync(From, To, IpAddrSt);

            // The code after the await runs on the UI thread, so the grid can be rebuilt from
            // ListDevices.
            WindowComponents.ButtonIsEnable = true;

            ///Построить кнопки

            //Посчитать число строк
            var cnt = ListDevices.Count;
            // Rounds up to whole rows of three. For example, 7 devices gives 7/3 = 2 with
            // remainder 1, so 3 rows.
            var rows = cnt / 3;
            if (cnt % 3 > 0)
                rows++;

            //Добавить строки
            for (int i = 0; i < rows; i++)
            {
                var gr = new RowDefinition();
                // Every row reuses the height of the first row defined in the window, which
                // Window_Loaded saved before any rows were cleared.
                gr.Height = Height;
                TableDevice.RowDefinitions.Add(gr);
            }
            //Заполняем кнопки
            int row = 0, col = 0;
            foreach (BacnetDevice i in ListDevices)
            {
                var bt = new MyButton(i.GetName());
                bt.Tag = i;
                bt.MouseLeftButtonUp += Click;
                TableDevice.Children.Add(bt);
                Grid.SetRow(bt, row);
                Grid.SetColumn(bt, col);
                col++;
                // Wraps to the next row after the third column. The seventh device, at index 6,
                // goes to row 2, column 0.
                if (col >= 3)
                {
                    col = 0;
                    row++;
                }
            }
            Logger.SendMessage("Search complete", TypeMessage.Info, true);
        }

        //Нажатие кнопки поиска по ip
        private void FindByIp_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();

            var IPSt = $"Find by IP {IdAddressString.Text}";
            string IpAddrSt = IdAddressString.Text;
            IPAddress IpAddr;
            // Only text that parses as an IP address starts the directed search. Any other text
            // shows a message, though the running search was already cancelled.
            if (!IPAddress.TryParse(IpAddrSt, out IpAddr))
            {
                MessageBox.Show(Properties.Resources.MessageIncorrectIP, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            Logger.SendMessage(IPSt, TypeMessage.Info, true);
            Search(-1, -1, IpAddrSt);
        }

        private void ImportDevice_Click(object sender, RoutedEventArgs e)
        {
            if (Device == null)
            {
                MessageBox.Show(Properties.Resources.MessageDeviceNotSelected, Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (StopToken != null)
                StopToken.Cancel();

            try
            {
                // Spaces in the MAC text become colons, and leading and trailing spaces are
                // trimmed first.
                CommonParameters.Input.Properties.DeviceAddress = Device.GetMAC().Trim().Replace(' ', ':');
                CommonParameters.Input.Properties.DeviceNumber = Device.DeviceId.ToString();
                CommonParameters.Input.Properties.NetworkNumber = Device.GetNetwork();
                CommonParameters.Input.Properties.RouterAddress = Device.Address.ToString();
                string json = System.Text.Json.JsonSerializer.Serialize(CommonParameters.Input);
                // The whole shared settings object is written to the profile path, replacing that
                // file.
                System.IO.File.WriteAllText(CommonParameters.GetPrfPath(), json);
            }
            catch (Exception ex)
            {
                // A failed save is only logged. The main window may still open and this window
                // still closes.
                Logger.SendMessage("ImportDevice " + ex.Message, TypeMessage.Error, false);
            }
            if (CommonParameters.StartWithImportTag)
            {
                // The main window gets its own node built from the selected device's client,
                // address and ID.
                var Net = new BacNode(Device.Client, Device.Address, Device.DeviceId);
                var main = new MainWindow() { Device = Net };
                main.Show();
            }
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.OnMessage += Message;

            // Needs at least one row defined for TableDevice when the window loads, because Search
            // later clears the rows and reuses this height.
            Height = TableDevice.RowDefinitions[0].Height;

            try
            {
                string LogName = @"c:\ProgramData\AlvaVio\Multi-Protocol MasterOPC Server\SERVERLOGS\BacnetFindDevice.log";
                // The old log is deleted first, so each opening of the window starts a fresh file.
                File.Delete(LogName);
                // FileShare.Read lets other programs read the log while the window holds it open.
                myFile = new StreamWriter(File.Open(LogName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), System.Text.Encoding.Default);
                myListener = new TextWriterTraceListener(myFile);
                Trace.Listeners.Add(myListener);

            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.MessageErrorGetLog + '\n' + ex.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // The logger is taken in finally, so Message can use Log even when the log file
                // could not be opened.
                Log = Common.Logging.LogManager.GetLogger("FindDevice");
            }
            Activate();
            // Switching Topmost on and off raises the window above the others without keeping it
            // pinned there.
            Topmost = true;  // important
            Topmost = false; // important
            Focus();         // important

            try
            {
                Timeout = int.Parse(CommonParameters.Input.Properties.ReadTimeout);
                // For example, a saved ReadTimeout of 500 gives a wait of 1000 ms per interface.
                // If the text does not parse, the 1000 ms default is used.
                Timeout *= 2;
            }
            catch (Exception ex)
            {
                Logger.SendMessage("Window_Loaded " + ex.Message, TypeMessage.Error, false);
                Timeout = 1000;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The static Logger event would otherwise keep the closed window and keep calling its
            // handler.
            Logger.OnMessage -= Message;

            myFile?.Flush();
            myFile?.Close();
            myListener?.Close();
        }

        private void StopRead_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();
            // Buttons are re-enabled at once, while the worker search keeps running until its next
            // check of the token.
            WindowComponents.ButtonIsEnable = true;
        }

        //Сообщение из лога
        private void Message(string Message, TypeMessage Type, bool ToStatus)
        {
            // Flushes the trace file on every message, so the log on disk stays current while the
            // window is open.
            myFile?.Flush();
            // Only messages sent with ToStatus replace the status bar text. Every message goes to
            // the log.
            if (ToStatus)
                WindowComponents.StatusValue = Message;
            switch (Type)
            {
                case TypeMessage.Info:
                    Log.Info(Message);
                    break;
                case TypeMessage.Warn:
                    Log.Warn(Message);
                    break;
                case TypeMessage.Error:
                    Log.Error(Message);
                    break;
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            CommonParameters.ShowHelp("interfejs_okna_poiska_ustrojstv.html");
        }
    }
}
