/*
 * Builds a tree of BACnet tags for one device, from a live device or from an Excel sheet, and
 * writes the chosen tags to a semicolon-separated import file or to an Excel sheet. Device search
 * tries a direct ReadProperty first, then remote and then local Who-Is on each network, and a
 * static I-Am handler collects the answers in DevicesList. The device's object list is read, each
 * object's properties come from an embedded XML template, and AddElementToTable splits dotted
 * names into tree nodes kept in the static AllTags. Filtered views are deep clones of AllTags, and
 * long reads run on Task.Run and watch the shared StopToken, which the read buttons cancel and
 * replace.
 */
using BacnetImport.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.BACnet;
using System.IO.BACnet.Serialize;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Common.Logging;
using Aga.Controls.Tree;
using Microsoft.Win32;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Media.Animation;
using System.Collections;
using Microsoft.Office.Interop.Excel;
using DataObject = System.Windows.DataObject;
using Window = System.Windows.Window;
using BacnetImport;
using Forms = System.Windows.Forms;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using System.Net.Sockets;

namespace BacnetImport
{
  /// <summary>
  /// Логика взаимодействия для MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Registered under the name "Reg1", which is the CLR property below, so bindings to Reg1 see
    /// each new model that a read, an open or a filter assigns.
    /// </summary>
    public static readonly DependencyProperty Reg = DependencyProperty.Register("Reg1", typeof(RegistryModel),
        typeof(MainWindow));

    Task MyTask;
    /// <summary>
    /// Shared cancel source: every button that starts or stops work cancels it, and only
    /// GetDeviceTags and ReadDeviceTags create a new one; the running Task.Run bodies copy it first
    /// so they watch their own token.
    /// </summary>
    CancellationTokenSource StopToken;
    static ILog Log;

    public RegistryModel Reg1
    {
      get { return (RegistryModel)GetValue(Reg); }
      set { SetValue(Reg, value); }
    }
    /// <summary>
    /// Created in Window_Loaded; the read and search methods dereference it, so they rely on the
    /// window having loaded.
    /// </summary>
    InputBacnetDevice InputDevice;
    /// <summary>
    /// Full tag tree from the last successful device read or opened file; it is static, so every
    /// window shares it, and filters never change it.
    /// </summary>
    static List<BacnetTag> AllTags = new List<BacnetTag>();
    BacNode _Device = null;
    /// <summary>
    /// Setting the device also applies the user's timeout to its client and rebuilds the four-line
    /// IP/MAC/Id/Net text shown in the window; null clears that text.
    /// </summary>
    public BacNode Device
    {
      get { return _Device; }
      set
      {
        _Device = value;
        string DeviceStr = "";
        if (_Device != null)
        {
          if (InputDevice != null)
          {
            _Device.Client.Timeout = InputDevice.TimeOut;
          }
          DeviceStr = "IP " + _Device.adr.ToString() + "\n";
          DeviceStr += "MAC " + CommonParameters.GetMAC(_Device.adr) + "\n";
          DeviceStr += "Id " + _Device.device_id.ToString() + "\n";
          DeviceStr += "Net " + CommonParameters.GetNetwork(_Device.adr);
        }
        this.WindowComponents.BacDevice = DeviceStr;
      }
    }
    MainWindowViewModel WindowComponents;

    /// <summary>
    /// Object-type filter entries, built lazily by InitFilterSettings and replaced by the dialog's
    /// edited clones when the filter dialog is accepted.
    /// </summary>
    List<TableProperty> FilterObj;

    /// <summary>
    /// Property filter entries, built lazily from the resource names and replaced the same way as
    /// FilterObj.
    /// </summary>
    List<TableProperty> FilterProp;

    /// <summary>
    /// Writer behind the trace listener; Message flushes it before each log entry so the file keeps
    /// up with the log.
    /// </summary>
    StreamWriter myFile;

    /// <summary>
    /// Object types the tool handles: GetPropertyObject rejects any other type, and
    /// InitFilterSettings turns these into the object-type filter names.
    /// </summary>
    BacnetObjectTypes[] SupportTypesBacnetObject = new BacnetObjectTypes[] { BacnetObjectTypes.OBJECT_ANALOG_INPUT, BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, BacnetObjectTypes.OBJECT_ANALOG_VALUE,
      BacnetObjectTypes.OBJECT_BINARY_INPUT, BacnetObjectTypes.OBJECT_BINARY_OUTPUT, BacnetObjectTypes.OBJECT_BINARY_VALUE, BacnetObjectTypes.OBJECT_FILE,
      BacnetObjectTypes.OBJECT_LOOP, BacnetObjectTypes.OBJECT_MULTI_STATE_INPUT, BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT, BacnetObjectTypes.OBJECT_NOTIFICATION_CLASS,
      BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, BacnetObjectTypes.OBJECT_SCHEDULE, BacnetObjectTypes.OBJECT_AVERAGING, BacnetObjectTypes.OBJECT_TRENDLOG,
      BacnetObjectTypes.OBJECT_LIFE_SAFETY_POINT, BacnetObjectTypes.OBJECT_LIFE_SAFETY_ZONE, BacnetObjectTypes.OBJECT_ACCUMULATOR, BacnetObjectTypes.OBJECT_PULSE_CONVERTER,
      BacnetObjectTypes.OBJECT_DATE_VALUE, BacnetObjectTypes.OBJECT_DATETIME_VALUE, BacnetObjectTypes.OBJECT_INTEGER_VALUE, BacnetObjectTypes.OBJECT_LARGE_ANALOG_VALUE,
      BacnetObjectTypes.OBJECT_OCTETSTRING_VALUE, BacnetObjectTypes.OBJECT_POSITIVE_INTEGER_VALUE, BacnetObjectTypes.OBJECT_LIGHTING_OUTPUT};

    /// <summary>
    /// Pass counter for GetCheckedTags; each caller passes the current value and increments it, so
    /// every walk marks nodes with a number that earlier walks did not use.
    /// </summary>
    int StateRead = 1;

    /// <summary>
    /// Destination of the CSV written by ImportTag; it is overwritten on each import.
    /// </summary>
    string OutFilePath = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVEREXPORT\\mpsimport.csv";

    public MainWindow()
    {
      InitializeComponent();
      // The view model is the DataContext, so BacDevice, StatusValue and ButtonIsEnable set
      // elsewhere drive the bound controls.
      WindowComponents = new MainWindowViewModel();
      DataContext = WindowComponents;
    }

    void ImportTag()
    {
      try
      {
        // This takes the list behind the tree's current model. After a filter, that is a clone of
        // AllTags and not AllTags itself.
        List<BacnetTag> AccessAll = ((RegistryModel)_tree.Model).Tags;
        // The header fixes the column order that AddTag writes for each tag.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Name;DataType;Access;ObjectType;ObjectNumber;PropertyType;Comment");

        // FileMode.Create truncates any existing import file. If the folder does not exist, the
        // error is caught below, shown, and the window stays open with its tags.
        using (FileStream CsvFile = File.Open(OutFilePath, FileMode.Create))
        {
          using (StreamWriter sw = new StreamWriter(CsvFile, Encoding.Unicode))
          {
            // AddTag empties the list as it writes, so the tree behind the model is emptied too.
            AddTag(ref AccessAll, ref sb);
            sw.Write(sb.ToString());
            sw.Flush();
          }
        }
      }
      catch (Exception err)
      {
        Logger.SendMessage("Error import " + err.Message, TypeMessage.Error, false);
        MessageBox.Show(err.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }
      // Once the file is written, the window closes and the shared static AllTags is cleared.
      Close();
      AllTags.Clear();
      return;
    }

    private void AddTag(ref List<BacnetTag> Tags, ref StringBuilder sb)
    {

      // Walks the tree depth first; a parent is written only through its children, and every node
      // is removed after it is visited, which is why i is stepped back after each removal.
      for (int i = 0; i < Tags.Count; i++)
      {

        if (Tags[i].Child.Count > 0)
        {
          AddTag(ref Tags[i].Child, ref sb);
        }
        else
        {
          BacnetTag Tag = Tags[i];

          // Unchecked leaves are skipped by continue and so stay in the list; only checked leaves
          // and parents reach the removal below.
          if (Tag.Check == false) continue;

          string Object = Tag.Object;

          // Object names made by DeleteAndFirstUpper give "Trendlog" for OBJECT_TRENDLOG; the
          // import file uses "TrendLog".
          if (Object == "Trendlog") Object = "TrendLog";

          // Keeps only letters, digits, space and . , _ -, which also drops any ';' so a
          // description cannot break the field layout.
          string Descr = new string(Tag.Description.Where(c => (char.IsLetter(c) || char.IsDigit(c) || c == ' ' || c == '.' || c == ',' || c == '_' || c == '-')).ToArray());

          try
          {
            // Example line:
            // "OBJECTS_ANALOG_INPUT.Room.PresentValue;float;ReadOnly;AnalogInput;5;PresentValue;Room
            // temp"; DataType is lowercased here.
            string CurrentPointTag = Tag.FullName + ";" + Tag.DataType.ToLower() + ";" + Tag.RWValue + ";" + Object + ";" + Tag.Number + 
              ";" + Tag.Property + ";" + Descr;
            sb.AppendLine(CurrentPointTag);
          }
          catch { }
        }
        Tags.Remove(Tags[i]);
        i--;
      }
    }

    /// <summary>
    /// Определяем Value и тип по типу из заголовка BaCNet пакета
    /// </summary>
    /// <param name="Type">тип</param>
    /// <returns>строковое значение самого типа</returns>
    private string ConvertBacnetTypeToString(BacnetApplicationTags Type)
    {
      // Maps the application tag of a read value to the data type name kept in DataType; any tag
      // not listed gives "Err type " plus the enum name.
      switch (Type)
      {
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_BIT_STRING:
          return "string";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN:
          return "bool";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING:
          return "string";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_DATE:
          return "datetime";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_TIMESTAMP:
          return "datetime";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_DOUBLE:
          return "double";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED:
          return "uint32";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_OCTET_STRING:
          return "string";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT:
          return "uint32";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_SIGNED_INT:
          return "int32";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL:
          return "float";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_SPECIAL_EVENT:
          return "string";
        case BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_ENCODED:
          return "string";
        default:
          return ("Err type " + Type.ToString());
      }
    }

    /// <summary>
    /// Sends one Who-Is limited to InputDevice.DeviceId, through a client on the given address,
    /// then waits TimeOut milliseconds while handler_OnIam records answers in DevicesList.
    /// </summary>
    void WhoIsRequest(string Addr, bool Remote = true)
    {
      BacnetClient Client = null;
      try
      {
        if (Remote)
          Logger.SendMessage("Send RemoteWhoIs to net " + Addr, TypeMessage.Info, true);
        else
          Logger.SendMessage("Send WhoIs to net " + Addr, TypeMessage.Info, true);

        // A new client per request; it is started before the handler is attached and the request
        // sent, and the handler is removed in finally once the wait ends.
        Client = new BacnetClient(new BacnetIpUdpProtocolTransport(InputDevice.Port, false, false, 1472, Addr), 1000, 3);
        Client.Start();
        Client.OnIam += handler_OnIam;
        if (Remote)
        {
          // Remote form goes to the router address and port; both range limits are the same id, so
          // only that device should answer.
          Client.RemoteWhoIs(InputDevice.RouterIpAddress, InputDevice.Port, InputDevice.DeviceId, InputDevice.DeviceId);
        }
        else
        {
          Client.WhoIs(InputDevice.DeviceId, InputDevice.DeviceId);
        }
        // Blocks for the whole timeout, so the caller's time is roughly TimeOut times the number
        // of networks tried.
        Thread.Sleep(InputDevice.TimeOut);
      }
      catch (Exception e)
      {
        Logger.SendMessage(e.Message, TypeMessage.Error, false);
      }
      finally
      {
        if (Client != null)
          Client.OnIam -= handler_OnIam;

      }

    }

    /// <summary>
    /// Searches by remote Who-Is: first only on the network that FindNetwork pairs with the router
    /// address, then on every network from GetNetworks. It returns true when DevicesList holds any
    /// device, not only a matching one, so FindDevice still checks with CheckFindedDevice.
    /// </summary>
    private bool FindByAddress()
    {
      try
      {
        if (CommonParameters.FindNetwork(InputDevice.RouterIpAddress, out IPAddress RouterAddr))
        {
          WhoIsRequest(RouterAddr.ToString());
          if (DevicesList.Count > 0)
          {
            return true;
          }
        }

        CommonParameters.GetNetworks(out List<NetworkProperty> Networks);

        foreach (NetworkProperty network in Networks)
        {
          // Checked between networks only; a Who-Is already waiting runs to the end of its
          // timeout.
          if (StopToken != null && StopToken.IsCancellationRequested)
          {
            Logger.SendMessage("Aborted", TypeMessage.Info, true);
            Device = null;
            return false;
          }
          WhoIsRequest(network.IP.ToString());
        }


        if (DevicesList.Count > 0)
        {
          return true;
        }

        return false;
      }
      catch (Exception)
      {
        Logger.SendMessage("FindByAddress error ", TypeMessage.Error, false);
        return false;
      }
    }

    /// <summary>
    /// Proves the device answers at IpAddr by reading its device object's name through a client on
    /// NetAddr; the name is discarded and only success matters.
    /// </summary>
    private bool AppendAnswer(IPAddress NetAddr, BacnetAddress IpAddr)
    {
      Logger.SendMessage("Attempt poll device " + InputDevice.RouterIpAddress + " in Net " + NetAddr.ToString(), TypeMessage.Info, true);

      BacnetIpUdpProtocolTransport Transport = new BacnetIpUdpProtocolTransport(InputDevice.Port, false, false, 1472, NetAddr.ToString());
      Transport.Start();
      BacnetClient Client = new BacnetClient(Transport, 1000, 3);
      Client.Start();
      try
      {

        BacnetObjectId DeviceObjID = new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, (uint)InputDevice.DeviceId);
        Task<IList<BacnetValue>> ResultTask = Client.ReadPropertyAsync(IpAddr, DeviceObjID, BacnetPropertyIds.PROP_OBJECT_NAME, 0);
        ResultTask.Wait();
        _ = ResultTask.Result;

        // On success the client used for the test becomes the device's client for all later reads.
        Device = new BacNode(Client, IpAddr, (uint)InputDevice.DeviceId);

        return true;
      }
      catch (Exception err)
      {
        // A timeout or error reply ends here and the caller tries the next network.
        Logger.SendMessage("Not founded " + err.Message, TypeMessage.Error, false);
      }
      return false;
    }

    /// <summary>
    /// Builds the device address from the router IP and port, adds a routed source when a network
    /// number is given, and tries AppendAnswer on the router's own network or else on each network
    /// in turn.
    /// </summary>
    private bool FindWithPoll()
    {
      try
      {
        BacnetAddress RemoteAddress = new BacnetAddress(BacnetAddressTypes.IP, InputDevice.RouterIpAddress + ":" + InputDevice.Port.ToString(), 0);
        if (InputDevice.Network > 0)
        {
          // MAC is expected as "a.b.c.d:port"; both checks throw into the catch below, which logs
          // the error and returns false.
          string[] MAC = InputDevice.MAC.Split(':');
          if (MAC.Length != 2) throw new Exception("incorect MAC. Not found port");

          string[] IP = MAC[0].Split('.');
          if (IP.Length != 4) throw new Exception("incorect MAC. Few byte");

          // The six bytes are four IP bytes then the port high and low bytes; port 47808 gives
          // 47808 >> 8 = 186 and 47808 & 0xFF = 192.
          int port = int.Parse(MAC[1]);
          int port1 = port >> 8;
          int port2 = port & 0xFF;

          byte[] byte_mac = new byte[6];

          for (int i = 0; i < IP.Length; i++)
          {
            byte_mac[i] = byte.Parse(IP[i]);
          }
          byte_mac[4] = (byte)port1;
          byte_mac[5] = (byte)port2;

          BacnetAddress routedSource = new BacnetAddress(BacnetAddressTypes.None, (ushort)InputDevice.Network, byte_mac);
          RemoteAddress.RoutedSource = routedSource;
        }

        CommonParameters.GetNetworks(out List<NetworkProperty> Networks);

        // When the router's network is known, only that network is tried and its result is
        // returned even if it fails.
        if (CommonParameters.FindNetwork(InputDevice.RouterIpAddress, out IPAddress RouterAddr))
        {
          return AppendAnswer(RouterAddr, RemoteAddress);
        }

        foreach (NetworkProperty network in Networks)
        {
          Logger.SendMessage("Attempt poll device " + InputDevice.RouterIpAddress + " in Net " + network.IP.ToString(), TypeMessage.Info, true);
          if (AppendAnswer(network.IP, RemoteAddress))
          {
            return true;
          }
        }

        return false;
      }
      catch (Exception err)
      {
        Logger.SendMessage("FindWithPoll error " + err.Message, TypeMessage.Error, false);
        return false;
      }
    }


    /// <summary>
    /// Tries three searches in order and stops at the first one that sets Device: direct poll,
    /// remote Who-Is with a match check, then local Who-Is on every network with a match check.
    /// When all fail it tells the user.
    /// </summary>
    private void FindDevice()
    {
      var connectionProfile = IPGlobalProperties.GetIPGlobalProperties();
      var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
      var hostInfo = Dns.GetHostEntry("localhost");

      Device = null;
      // DevicesList is static and filled by every client's I-Am handler, so it is cleared to keep
      // answers from an earlier search out of the match check.
      DevicesList.Clear();
      try
      {
        // Its result is not used; success shows as Device having been set inside AppendAnswer.
        FindWithPoll();
        if (Device != null)
        {
          return;
        }

        // Its result is not used; CheckFindedDevice decides from what DevicesList now holds.
        FindByAddress();

        if (CheckFindedDevice()) { return; }

        CommonParameters.GetNetworks(out List<NetworkProperty> Networks);

        foreach (NetworkProperty network in Networks)
        {
          if (StopToken != null && StopToken.IsCancellationRequested)
          {
            Logger.SendMessage("Aborted", TypeMessage.Info, true);
            Device = null;
            return;
          }

          WhoIsRequest(network.IP.ToString(), false);

        }

        if (CheckFindedDevice()) { return; }
      }
      catch (Exception err)
      {
        Logger.SendMessage(err.Message, TypeMessage.Error, true);
      }
      finally
      {
        Logger.SendMessage("End finding device", TypeMessage.Info, true);
      }

      // Reached after a search that was aborted, failed or found nothing, since every found case
      // has already returned.
      if (Device == null)
      {
        Logger.SendMessage("No device found", TypeMessage.Info, true);
        MessageBox.Show(Properties.Resources.MessageDeviceNotFound, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }
    }

    /// <summary>
    /// A listed device matches when its address text contains the router IP, its id equals the
    /// wanted id and its network text equals the wanted network number; the first match becomes
    /// Device.
    /// </summary>
    bool CheckFindedDevice()
    {
      foreach (BacNode bacNode in DevicesList)
      {
        if (bacNode.adr.ToString().IndexOf(InputDevice.RouterIpAddress) != -1 && InputDevice.DeviceId == bacNode.device_id &&
            InputDevice.Network.ToString().Equals(CommonParameters.GetNetwork(bacNode.adr)))
        {
          Device = bacNode;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Reads the current value of every checked tag that has an object on the device, finding the
    /// device first if needed, and stores each value in the tag's CurrentValue.
    /// </summary>
    private Task ReadDeviceTagsAsync()
    {
      // The checks and values live on the list behind the shown tree, which after a filter holds
      // clones of AllTags. The token is this read's own, so a later read does not replace it.
      List<BacnetTag> Tags = (_tree.Model as RegistryModel)?.Tags ?? AllTags;
      CancellationTokenSource stopToken = StopToken;
      return Task.Run(() =>
      {
        try
        {
          List<BacnetTag> CheckedTags = new List<BacnetTag>();

          // StateRead is incremented on the worker thread here; the walk collects checked leaves
          // whose Object is not empty.
          GetCheckedTags(ref Tags, StateRead++, ref CheckedTags);

          if (CheckedTags.Count == 0) return;

          if (Device == null)
          {
            FindDevice();
            if (Device == null) return;
          }

          int countTags = CheckedTags.Count;
          int indTags = 0;

          foreach (BacnetTag tag in CheckedTags)
          {
            if (stopToken != null && stopToken.IsCancellationRequested)
            {
              Logger.SendMessage("Aborted", TypeMessage.Info, true);
              return;
            }

            indTags++;

            BacnetObjectTypes TypeObject;
            BacnetPropertyIds Property;
            uint Number;
            try
            {
              // Tag names are turned back into enums: "AnalogInput" becomes OBJECT_ANALOG_INPUT
              // and "PresentValue" becomes PROP_PRESENT_VALUE; a name that does not parse, or a
              // Number that is not a uint, skips only this tag.
              StringToBacnetObject(tag.Object, out TypeObject);
              StringToBacnetProperty(tag.Property, out Property);
              Number = uint.Parse(tag.Number);
            }
            catch (Exception err)
            {
              Logger.SendMessage("Error bacnet convert " + err.Message, TypeMessage.Error, false);
              continue;
            }

            BacnetObjectId BacObj = new BacnetObjectId(TypeObject, Number);

            Logger.SendMessage(string.Format("Read {2} of {3}. {0} property {1}", BacObj, Property, indTags, countTags), TypeMessage.Info, true);
            try
            {
              // A failed read keeps the tag's old value; GetValue has already logged the reason.
              if (!GetValue(Device, Property, BacObj, out string Val, out string DataType))
              {

                continue;
              }

              tag.CurrentValue = Val;
            }
            catch (Exception err)
            {
              Logger.SendMessage(err.Message, TypeMessage.Error, false);
            }
          }
        }
        catch (Exception err)
        {
          Logger.SendMessage(err.Message, TypeMessage.Error, true);
        }
      });
    }

    /// <summary>
    /// Async void handler: buttons are disabled for the read and enabled again when it finishes,
    /// and the new token lets StopRead_Click cancel it.
    /// </summary>
    private async void ReadDeviceTags()
    {
      if (!InputDevice.InitOk)
      {
        MessageBox.Show(Properties.Resources.MessageNotInit, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      WindowComponents.ButtonIsEnable = false;
      StopToken = new CancellationTokenSource();
      Logger.SendMessage("Start reading checked tags", TypeMessage.Info, true);
      await ReadDeviceTagsAsync();
      Logger.SendMessage("Read tags complete", TypeMessage.Info, true);
      WindowComponents.ButtonIsEnable = true;
    }

    /// <summary>
    /// Finds the device if needed, reads its object list, and for each supported object reads the
    /// properties named in the embedded XML template, building a new tag tree. It returns null when
    /// no device is found, the address does not match, the list read fails or the read is
    /// cancelled, so the caller keeps the old tree.
    /// </summary>
    private Task<List<BacnetTag>> GetDeviceTagsAsync()
    {
      // The token is this read's own, so a later read does not replace it.
      CancellationTokenSource stopToken = StopToken;
      return Task.Run(() =>
      {
        if (Device == null)
        {
          FindDevice();
          if (Device == null) return null;
        }

        if (Device.getAddr((uint)InputDevice.DeviceId) == null)
        {
          Logger.SendMessage("Incorrect address", TypeMessage.Info, true);
          MessageBox.Show(Properties.Resources.MessageAddressDoesNotMatch, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
          return null;
        }

        Logger.SendMessage("Get items from device", TypeMessage.Info, true);

        List<BacnetValue> ObjectList = null;
        bool TryWithoutSegm = false;
        // Runs once more at most: the first failure while segmentation is in use sets
        // TryWithoutSegm and loops; a second failure, or a failure without segmentation, returns
        // null.
        while (true)
        {
          try
          {
            ObjectList = new List<BacnetValue>();
            BacnetObjectId DeviceCalc = new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, Device.device_id);

            try
            {
              Task<IList<BacnetValue>> ResultTaskSeg = Device.Client.ReadPropertyAsync(Device.adr, DeviceCalc, BacnetPropertyIds.PROP_MAX_SEGMENTS_ACCEPTED, 0);
              ResultTaskSeg.Wait();
              // The device's accepted segment count picks the client's limit: 0 gives MAX_SEG64, 3
              // gives MAX_SEG4, 100 gives MAX_SEG65; any failure here turns segmentation off.
              uint Segm = (uint)ResultTaskSeg.Result[0].Value;
              Logger.SendMessage("Get max segmentes= " + Segm,TypeMessage.Info, false );
              BacnetMaxSegments SegmReq = 0;
              if (Segm == 0) SegmReq = BacnetMaxSegments.MAX_SEG64;
              else
              if (Segm > 0 && Segm <= 2) SegmReq = BacnetMaxSegments.MAX_SEG2;
              else
              if (Segm > 2 && Segm <= 4) SegmReq = BacnetMaxSegments.MAX_SEG4;
              else
              if (Segm > 4 && Segm <= 8) SegmReq = BacnetMaxSegments.MAX_SEG8;
              else
              if (Segm > 8 && Segm <= 16) SegmReq = BacnetMaxSegments.MAX_SEG16;
              else
              if (Segm > 16 && Segm <= 32) SegmReq = BacnetMaxSegments.MAX_SEG32;
              else
              if (Segm > 32 && Segm <= 64) SegmReq = BacnetMaxSegments.MAX_SEG64;
              else
                SegmReq = BacnetMaxSegments.MAX_SEG65;
              Device.Client.MaxSegments = SegmReq;
            }
            catch
            {
              Device.Client.MaxSegments = BacnetMaxSegments.MAX_SEG0;
            }

            if(TryWithoutSegm) Device.Client.MaxSegments = BacnetMaxSegments.MAX_SEG0;

            // Without segmentation the list is read one element at a time: index 0 holds the
            // count, so a count of 3 makes c = 4 and indices 1 to 3 are read. If index 0 is not an
            // unsigned integer, it is kept as an element and c stays 1, ending the loop.
            if (TryWithoutSegm || Device.Client.MaxSegments == BacnetMaxSegments.MAX_SEG0)
            {
              // Не работает чтение самого списка с сегментацией. Работает только с несколькими ReadProperty

              uint c = 1;
              for (uint i = 0; i < c; i++)
              {
                if (stopToken != null && stopToken.IsCancellationRequested)
                {
                  Logger.SendMessage("Aborted", TypeMessage.Info, true);
                  return null;
                }

                Logger.SendMessage("Read object list. Index array " + i, TypeMessage.Info, true);
                Task<IList<BacnetValue>> ResultTask = Device.Client.ReadPropertyAsync(Device.adr, DeviceCalc, BacnetPropertyIds.PROP_OBJECT_LIST, 0, i);
                ResultTask.Wait();
                if (i == 0 && ResultTask.Result[0].Tag == BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT)
                {
                  c = (uint)ResultTask.Result[0].Value + 1;
                }
                else
                {
                  ObjectList.Add(ResultTask.Result[0]);
                }
              }
              break;
            }

            // With segmentation the whole list comes in one read; an error here reaches the catch
            // and triggers the retry without segmentation.
            Task<IList<BacnetValue>> ResultTask1 = Device.Client.ReadPropertyAsync(Device.adr, DeviceCalc, BacnetPropertyIds.PROP_OBJECT_LIST, 0);
            ResultTask1.Wait();
            ObjectList = ResultTask1.Result.ToList();
          }
          catch (Exception err)
          {
            if (Device.Client.MaxSegments != BacnetMaxSegments.MAX_SEG0 && !TryWithoutSegm)
            {
              TryWithoutSegm = true;
              Logger.SendMessage("Get ID list with segmentaton error. " + err.Message + ". New retry", TypeMessage.Info, true);
              continue;
            }
            else
            {
              Logger.SendMessage("Get ID list error. " + err.Message + ". Aborted", TypeMessage.Info, true);
              return null;
            }

          }
          break;

        }

        // The template is an embedded resource; GetPropertyObject looks in it for the property
        // list of each object type.
        XDocument LoadDoc = XDocument.Load(new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("BacnetImport.ImportTags.ReadSinglePropDescrDefault.xml")));

        List<BacnetTag> Tags = new List<BacnetTag>();

        int countList = ObjectList.Count;
        int indList = 0;

        List<string> NameIndex = new List<string>();

        foreach (BacnetValue bacobjVal in ObjectList)
        {
          try
          {
            if (stopToken != null && stopToken.IsCancellationRequested)
            {
              Logger.SendMessage("Aborted", TypeMessage.Info, true);
              return null;
            }

            indList++;

            BacnetObjectId ObjId = (BacnetObjectId)bacobjVal.Value;
            BacnetObjectTypes ObjType = ObjId.type;
            string StrObjType = ObjType.ToString();
            // The prefix becomes OBJECTS_, so OBJECT_ANALOG_INPUT yields the top tree level
            // "OBJECTS_ANALOG_INPUT".
            StrObjType = StrObjType.Replace("OBJECT", "OBJECTS");

            Logger.SendMessage(string.Format("Get {1} of {2}. {0}", ObjId.ToString(), indList, countList), TypeMessage.Info, true);

            // Get object description
            GetValue(Device, BacnetPropertyIds.PROP_DESCRIPTION, ObjId, out string objName, out string propDataType);

            List<ObjectProperty> Properties = new List<ObjectProperty>();
            if (!GetPropertyObject(ObjType, ref LoadDoc, ref Properties))
            {
              Logger.SendMessage("Object " + ObjId.ToString() + "not property founded", TypeMessage.Error, false);
              continue;
            }

            string PresentObjName, propDataType2;

            string CurrentObjName = "";

            // Получили объект
            if (GetValue(Device, BacnetPropertyIds.PROP_OBJECT_NAME, ObjId, out PresentObjName, out propDataType2) && PresentObjName != string.Empty)
            {
              // Dots in the device's name would add tree levels when AddElementToTable splits on
              // '.', so they become underscores.
              PresentObjName = PresentObjName.Replace('.', '_');
              string NameI = string.Format("{0}.{1}", StrObjType, PresentObjName);
              string Format = "{0}.{1}";
              // A name already used gets the instance added: a second "Room" analog input with
              // instance 7 becomes "OBJECTS_ANALOG_INPUT.Room:Object 7", which has no dot and so
              // stays a single level.
              if(NameIndex.IndexOf(NameI) >= 0)
              {
                Format = "{0}.{1}:Object {2}";
              }
              CurrentObjName = string.Format(Format, StrObjType, PresentObjName, ObjId.instance );
            }
            // Если не задано имя, то забьем по умолчанию
            else
              CurrentObjName = string.Format("{0}.Object {1}", StrObjType, ObjId.instance);
 
            // The name is recorded even when it has the suffix; later duplicates still match the
            // first, unsuffixed entry.
            NameIndex.Add(CurrentObjName);

            foreach (ObjectProperty TypeID in Properties)
            {
              ObjectProperty CurrentTypeID = TypeID;

              // Properties the device does not return are left out of the tree.
              if (GetValue(Device, CurrentTypeID.Property, ObjId, out string Val, out string DataType))
              {
                if (CurrentTypeID.Property == BacnetPropertyIds.PROP_UNITS)
                {
                  // Units come back as a number, so they are cast to the enum name and shortened;
                  // UNITS_DEGREES_CELSIUS becomes "DegreesCelsius".
                  Val = ((BacnetUnitsId)int.Parse(Val)).ToString();  // PROP_units не работает, возвращает число
                  Val = DeleteAndFirstUpper(Val, "UNITS_");
                }

                string CurrentPropName = DeleteAndFirstUpper(CurrentTypeID.Property.ToString(), "PROP_");

                // Three-level name such as "OBJECTS_ANALOG_INPUT.Room.PresentValue";
                // AddElementToTable turns each dotted part into a tree level.
                string FullDescr = string.Format("{0}.{1}", CurrentObjName, CurrentPropName);

                string Descr = "";
                if (objName == "") Descr = CurrentTypeID.Comment;
                else Descr = string.Format("{0}.{1}", objName, CurrentTypeID.Comment);

                AddElementToTable(FullDescr, ref Tags, DeleteAndFirstUpper(ObjType.ToString(), "OBJECT_"), ObjId.instance.ToString(), CurrentPropName,
                  DataType, CurrentTypeID.Access.ToString(), Descr, Val);

              }
            }
          }
          catch (Exception err)
          {
            Logger.SendMessage(err.Message, TypeMessage.Error, false);
          }
        }

        return Tags;
      }
      );
    }

    /// <summary>
    /// Async void handler: on success it replaces AllTags with the new tree and shows it as a fresh
    /// model; on null the old tree stays.
    /// </summary>
    private async void GetDeviceTags()
    {
      if (!InputDevice.InitOk)
      {
        MessageBox.Show(Properties.Resources.MessageNotInit, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      Logger.SendMessage("Start reading from device", TypeMessage.Info, true);

      StopToken = new CancellationTokenSource();

      // Builds the filter lists if they do not exist yet, so the filter dialog has entries for the
      // new tags.
      InitFilterSettings();

      WindowComponents.ButtonIsEnable = false;
      List<BacnetTag> ResTags = await GetDeviceTagsAsync();
      WindowComponents.ButtonIsEnable = true;

      if (ResTags == null) { return; }

      // AllTags is cleared only after a read that succeeded. If the read fails or is stopped, the
      // tree and AllTags keep the old model.
      AllTags.Clear();
      foreach (BacnetTag Tag in ResTags)
      {
        AllTags.Add(Tag);
      }

      Reg1 = new RegistryModel();
      Reg1.Tags = AllTags;
      this._tree.Model = Reg1;

      Logger.SendMessage("Getting tags complete", TypeMessage.Info, true);
    }

    /// <summary>
    /// Static so the static I-Am handler can add to it; it is locked there while checking and
    /// adding.
    /// </summary>
    static List<BacNode> DevicesList = new List<BacNode>();

    private void StringToBacnetObject(string Name, out BacnetObjectTypes Type)
    {
      Type = BacnetObjectTypes.OBJECT_DEVICE;
      // InsertUnderLine returns "" for a name that does not start with a capital, so the parse of
      // "OBJECT_" throws and the caller skips the tag.
      string TypeFull = "OBJECT_" + InsertUnderLine(Name);

      Type = (BacnetObjectTypes)Enum.Parse(typeof(BacnetObjectTypes), TypeFull, true);
    }

    private void StringToBacnetProperty(string Name, out BacnetPropertyIds Type)
    {
      Type = BacnetPropertyIds.PROP_ACCESS_EVENT;
      string TypeFull = "PROP_" + InsertUnderLine(Name);

      Type = (BacnetPropertyIds)Enum.Parse(typeof(BacnetPropertyIds), TypeFull, true);
    }

    /// <summary>
    /// Reverses DeleteAndFirstUpper: "PresentValue" becomes "Present_Value" and then
    /// "PRESENT_VALUE". A name of one character or starting with a lowercase letter gives "", and
    /// an empty name throws on str[0].
    /// </summary>
    private string InsertUnderLine(string str)
    {
      if (!Char.IsUpper(str[0]) || str.Length < 2) return "";

      for (int i = 1; i < str.Length; i++)
      {
        if (Char.IsUpper(str[i]))
        {
          str = str.Insert(i, "_");
          // Skips the capital that has just moved one place right, so it is not given a second
          // underscore.
          i++;
        }
      }
      str = str.ToUpper();
      return str;
    }

    /// <summary>
    /// Removes every occurrence of DeleteStr, then joins the underscore-separated words with each
    /// capitalised: "PROP_PRESENT_VALUE" with "PROP_" gives "PresentValue"; one-letter words are
    /// just uppercased.
    /// </summary>
    public static string DeleteAndFirstUpper(string str, string DeleteStr = "")
    {
      if (DeleteStr != "") str = str.Replace(DeleteStr, "");

      string[] words = str.Split(new char[] { '_' });
      for (int i = 0; i < words.Length; i++)
      {
        if (words[i].Length > 1)
          words[i] = words[i].Substring(0, 1).ToUpper() + words[i].Substring(1, words[i].Length - 1).ToLower();
        else
          words[i] = words[i].ToUpper();
      }

      return String.Join("", words);
    }

    /// <summary>
    /// Reads one property and returns its first value as text with the mapped data type name; on
    /// any error it logs, sets Val to "Error" and DataType to "", and returns false.
    /// </summary>
    private bool GetValue(BacNode Device, BacnetPropertyIds TypeID, BacnetObjectId ObjId, out string Val, out string DataType)
    {
      try
      {
        Task<IList<BacnetValue>> ResultTask = Device.Client.ReadPropertyAsync(Device.adr, ObjId, TypeID, 0);
        ResultTask.Wait();
        IList<BacnetValue> k = ResultTask.Result;
        Val = k[0].Value.ToString();
        DataType = ConvertBacnetTypeToString(k[0].Tag);
        return true;
      }
      catch (Exception err)
      {
        Logger.SendMessage("Not founded " + err.Message, TypeMessage.Error, false);
      }
      DataType = "";
      Val = "Error";

      return false;
    }

    /// <summary>
    /// Fills Properties from the first template element whose typeId equals the enum name, such as
    /// "OBJECT_ANALOG_INPUT". Each propsId entry is a property name, optionally with ":ReadWrite"
    /// for write access, and anything else is read-only. It returns false for unsupported types or
    /// when no element matches.
    /// </summary>
    bool GetPropertyObject(BacnetObjectTypes ObjType, ref XDocument Doc, ref List<ObjectProperty> Properties)
    {
      if (Array.IndexOf(SupportTypesBacnetObject, ObjType) == -1) return false;

      IEnumerable<XElement> Types = Doc.Root.Elements();

      string StrObjType = ObjType.ToString();

      foreach (XElement Type in Types)
      {
        XElement typeId = Type.Element("typeId");
        if (typeId == null) continue;

        if (typeId.Value != StrObjType) continue;

        foreach (XElement StrProp in Type.Element("propsId").Elements())
        {
          string val = StrProp.Value;
          TypeAccess type = TypeAccess.ReadOnly;
          string[] Props = val.Split(':');
          if (Props.Length == 2)
          {
            if (Props[1] == "ReadWrite") type = TypeAccess.ReadWrite;
            val = Props[0];
          }
          Properties.Add(new ObjectProperty(val, type));
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Empty Excel cells come back as null, and this turns them into "".
    /// </summary>
    public string GetCellValue(object Cell)
    {
      if (Cell == null) return "";
      return Cell.ToString();
    }

    public void SetCellValue(ref object Cell, string Val)
    {
      if (Cell == null) return;
      Cell = Val;
    }

    /// <summary>
    /// Writes the tags to the first sheet of a new hidden Excel workbook: a header row, then one
    /// row per tag, filled with a single array assignment. OnlyCheck limits the rows to checked
    /// tags; false writes every leaf that has an object. Excel is quit in finally even when saving
    /// fails.
    /// </summary>
    public void WriteXlsx(string fileName, bool OnlyCheck)
    {
      Microsoft.Office.Interop.Excel.Application excelApp = new
          Microsoft.Office.Interop.Excel.Application();

      excelApp.Visible = false;

      try
      {
        Workbook workBook = excelApp.Workbooks.Add(1); //create worbook

        Worksheet workSheet = (Worksheet)workBook.Sheets[1];

        // Put Checked Tags into accessTags
        List<BacnetTag> CheckedTags = new List<BacnetTag>();
        List<BacnetTag> Node = ((RegistryModel)_tree.Model).Tags;

        GetCheckedTags(ref Node, StateRead++, ref CheckedTags, OnlyCheck);

        int pos = 1;

        workSheet.Cells[1, pos++] = "Name";
        workSheet.Cells[1, pos++] = "BacnetObject";
        workSheet.Cells[1, pos++] = "Number";
        workSheet.Cells[1, pos++] = "Property";
        workSheet.Cells[1, pos++] = "DataType";
        workSheet.Cells[1, pos++] = "Access";
        workSheet.Cells[1, pos++] = "Description";
        workSheet.Cells[1, pos++] = "Value";

        // all tags
        object[,] arr = new object[CheckedTags.Count, pos - 1];
        for (int i = 0; i < CheckedTags.Count; i++)
        {
          int x = 0;
          arr[i, x++] = CheckedTags[i].FullName;
          arr[i, x++] = CheckedTags[i].Object;
          arr[i, x++] = CheckedTags[i].Number;
          arr[i, x++] = CheckedTags[i].Property;
          arr[i, x++] = CheckedTags[i].DataType;
          arr[i, x++] = CheckedTags[i].RWValue;
          arr[i, x++] = CheckedTags[i].Description;
          arr[i, x++] = CheckedTags[i].CurrentValue;
        }

        // The data block starts at row 2 under the header and spans Count rows and eight columns.
        workSheet.Range[workSheet.Cells[2, 1], workSheet.Cells[CheckedTags.Count + 1, pos - 1]].Value2 = arr;

        workBook.SaveAs(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
      }
      catch (Exception err)
      {
        MessageBox.Show(err.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      finally
      {
        excelApp.Quit();
      }
    }

    /// <summary>
    /// Collects leaves depth first. A parent is descended only when its StateRead differs from this
    /// pass's number and is then marked; leaves are marked too. Leaves with an empty Object are
    /// always skipped, and unchecked leaves are skipped when OnlyChecked is true.
    /// </summary>
    private void GetCheckedTags(ref List<BacnetTag> Tags, int StateRead, ref List<BacnetTag> CheckedTags, bool OnlyChecked = true)
    {
      for (int i = 0; i < Tags.Count; i++)
      {
        if (Tags[i].Child.Count > 0 && Tags[i].StateRead != StateRead)
        {
          GetCheckedTags(ref Tags[i].Child, StateRead, ref CheckedTags, OnlyChecked);

          Tags[i].StateRead = StateRead;
        }
        else
        {
          BacnetTag Tag = Tags[i];
          Tag.StateRead = StateRead;

          if (Tag.Check == false && OnlyChecked == true) continue;
          if (Tag.Object == "") continue;

          CheckedTags.Add(Tag);
        }
      }

      return;
    }

    /// <summary>
    /// Follows the dotted path from the root through every part except the last, matching by Name,
    /// and returns the deepest node found. Index is the number of parts matched: for an existing
    /// A→B and path "A.B.C" it returns B with Index 2; if the first part is missing it returns null
    /// with Index 0.
    /// </summary>
    public BacnetTag Find(ref List<BacnetTag> Tags, string[] Substring, out int Index)
    {
      Index = 0;
      BacnetTag parent = null;

      List<BacnetTag> ArrTemp = Tags;

      for (int i = 0; i < Substring.Length - 1; i++)
      {
        BacnetTag res = ArrTemp.Find(x => x.Name == Substring[i]);
        if (res == null) break;

        parent = res;
        ArrTemp = parent.Child;
        Index = i;
      }

      if (parent != null) Index = Index + 1;
      return parent;
    }

    /// <summary>
    /// Adds one leaf under the path given by its dotted FullName, reusing existing levels and
    /// creating the missing ones; a name without dots becomes a root leaf.
    /// </summary>
    private void AddElementToTable(string FullName, ref List<BacnetTag> Tags, string Object, string Number, string Property, string DataType,
        string Access, string Comment, string Value = "")
    {
      string[] Substring = FullName.Split('.');

      if (Substring.Length > 1)
      {
        int pos;
        BacnetTag Node = Find(ref Tags, Substring, out pos);
        // Continues from the first unmatched part. For a new "X.Y.Z": i = 0 creates root X, i = 1
        // adds Y under X, i = 2 adds the leaf Z under Y. For an existing A→B and "A.B.C" the loop
        // starts at 2 and adds C under B.
        for (int i = pos; i < Substring.Length; i++)
        {
          if (Node == null)
          {
            // Only reached at i = 0, since Find returns null only when no part matched, so the
            // first part becomes a new root.
            Node = new BacnetTag(Substring[0]);
            Tags.Add(Node);
          }
          else
          {
            if (i == Substring.Length - 1)
            {
              if (Node != null)
              {
                BacnetTag Item = new BacnetTag(Substring[i], FullName, Object, Number, Property, DataType, Access, Comment, Value, ref Node);
                Node.Child.Add(Item);
                break;
              }
            }

            // Intermediate levels are created with an empty second argument, unlike leaves, which
            // carry the full name and BACnet fields.
            BacnetTag Item1 = new BacnetTag(Substring[i], "", ref Node);
            Node.Child.Add(Item1);
            Node = Item1;
          }
        }
      }
      else
      {
        BacnetTag Item = new BacnetTag(FullName, FullName, Object, Number, Property, DataType,
            Access, Comment, Value);
        Tags.Add(Item);
      }
    }

    /// <summary>
    /// Stops any running read, clears the tree and AllTags before parsing, then shows the parsed
    /// tags as a new model. Only .xlsx is parsed; if parsing fails or another type is chosen, the
    /// tree stays empty.
    /// </summary>
    private void Open_Click(object sender, RoutedEventArgs e)
    {
      if (StopToken != null)
      {
        StopToken.Cancel();
      }

      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      openFileDialog.Filter = "Bacnet Export File (*.xlsx)|*xlsx|Service (*.xml)|*xml";
      openFileDialog.Multiselect = false;
      openFileDialog.CheckFileExists = true;
      if (openFileDialog.ShowDialog() == true)
      {
        RegistryModel RegTemp = new RegistryModel();
        this._tree.Model = RegTemp;

        AllTags.Clear();

        InitFilterSettings();

        if (Path.GetExtension(openFileDialog.FileName).ToLower() == ".xlsx")
        {
          if (!ParceXlsx(openFileDialog.FileName))
            return;
        }
        else
        {
          MessageBox.Show(Properties.Resources.MessageUnsupportedFile, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        Reg1 = new RegistryModel();

        Reg1.Tags = AllTags;

        this._tree.Model = Reg1;
      }
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
      if (StopToken != null)
      {
        StopToken.Cancel();
      }

      if (this._tree.Model == null)
      {
        MessageBox.Show(Properties.Resources.MessageNoTags, Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      // Tags come from the shown model, so after a filter only the filtered clones are saved.
      List<BacnetTag> ExternalTags = ((RegistryModel)this._tree.Model).Tags;

      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      saveFileDialog.Filter = "Bacnet Export File (*.xlsx)|*xlsx";
      saveFileDialog.CheckFileExists = false;

      if (saveFileDialog.ShowDialog() == true)
      {
        bool Result = false;

        // Put Checked Tags into checkTags
        List<BacnetTag> CheckedTags = new List<BacnetTag>();
        GetCheckedTags(ref ExternalTags, StateRead++, ref CheckedTags);

        // With checked tags, answering No saves only checked tags and Yes saves all; without any
        // checked tags Result stays false and all tags are saved.
        if (CheckedTags.Count > 0)
          Result = (System.Windows.Forms.MessageBox.Show(Properties.Resources.DialogSavingMessage, Properties.Resources.DialogSavingHeader,
              System.Windows.Forms.MessageBoxButtons.YesNo,
              System.Windows.Forms.MessageBoxIcon.Information,
              System.Windows.Forms.MessageBoxDefaultButton.Button1,
              System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly) == System.Windows.Forms.DialogResult.No);

        WriteXlsx(saveFileDialog.FileName, Result);
      }
    }

    /// <summary>
    /// Builds the object filter from the supported types, for example "AnalogInput", and the
    /// property filter from the resource key names, for example "PresentValue", sorted by name.
    /// Each list is built only when it is null or when Reset is true.
    /// </summary>
    private void InitFilterSettings(bool Reset = false)
    {
      if (FilterObj == null | Reset == true)
      {
        FilterObj = new List<TableProperty>();
        foreach (BacnetObjectTypes type in SupportTypesBacnetObject)
        {
          string typeName = DeleteAndFirstUpper(type.ToString(), "OBJECT_");
          FilterObj.Add(new TableProperty(typeName));
        }
      }


      if (FilterProp == null | Reset == true)
      {
        FilterProp = new List<TableProperty>();

        foreach (DictionaryEntry entry in Properties.BacnetPropertyNames.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true))
        {
          string property = DeleteAndFirstUpper(entry.Key.ToString(), "PROP_");
          FilterProp.Add(new TableProperty(property));
        }

        FilterProp = FilterProp.OrderBy(x => x.Name).ToList();
      }
    }

    private void FilterButton_Click(object sender, RoutedEventArgs e)
    {
      InitFilterSettings();

      FilterWindow filterWindow = new FilterWindow();

      // The dialog edits clones, so cancelling it leaves the current filter settings as they were.
      filterWindow.FilterObj = FilterObj.Select(x => Clone(x)).ToList();
      filterWindow.FilterProp = FilterProp.Select(x => Clone(x)).ToList();

      filterWindow.Init();

      if ((bool)!filterWindow.ShowDialog()) return;

      FilterObj = filterWindow.FilterObj;
      FilterProp = filterWindow.FilterProp;

      // Settings are still saved with no tags loaded; they apply to the next filtering.
      if (AllTags.Count == 0) return;

      // Filtering works on a deep copy of AllTags. AllTags keeps every tag, and each filter starts again
      // from the full list.
      List<BacnetTag> TagsArr = AllTags.Select(x => Clone(x)).ToList();

      List<String> SelectedProperties = new List<string>();
      foreach (TableProperty item in FilterProp)
      {
        if (item.Check)
          SelectedProperties.Add(item.Name);

      }

      List<String> SelectedObjects = new List<string>();
      foreach (TableProperty item in FilterObj)
      {
        if (item.Check)
          SelectedObjects.Add(item.Name);

      }

      // Names match because tags and filter entries both come from DeleteAndFirstUpper: Object
      // "AnalogInput" and Property "PresentValue".
      DeleteTags(ref TagsArr, ref SelectedProperties, ref SelectedObjects);

      Reg1 = new RegistryModel();
      Reg1.Tags = TagsArr;
      this._tree.Model = Reg1;
    }

    /// <summary>
    /// Keeps a leaf only when both its Property and its Object are among the selected names. A
    /// parent left with no children is removed as well, and each removal steps i back so the
    /// shifted next item is not skipped.
    /// </summary>
    private void DeleteTags(ref List<BacnetTag> Tags, ref List<string> NameSelectedProperties, ref List<string> NameSelectedObject)
    {
      for (int i = 0; i < Tags.Count; i++)
      {
        if (Tags[i].Child.Count > 0)
        {
          DeleteTags(ref Tags[i].Child, ref NameSelectedProperties, ref NameSelectedObject);
          if (Tags[i].Child.Count == 0)
          {
            Tags.Remove(Tags[i]);
            i--;
          }
        }
        else
        {
          BacnetTag Tag = Tags[i];

          int PropInd = NameSelectedProperties.FindIndex(x => x == Tag.Property);

          int ObjInd = NameSelectedObject.FindIndex(x => x == Tag.Object);

          if (PropInd == -1 || ObjInd == -1)
          {
            Tags.Remove(Tag);
            i--;
          }
        }
      }
    }

    /// <summary>
    /// Deep copy by binary serialization, so clones share no nodes with the source; the type must
    /// be marked serializable, and that check runs before the null check.
    /// </summary>
    private static T Clone<T>(T source)
    {
      if (!typeof(T).IsSerializable)
      {
        throw new ArgumentException("The type must be serializable.", "source");
      }

      // Don't serialize a null object, simply return the default for that object
      if (Object.ReferenceEquals(source, null))
      {
        return default(T);
      }

      IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      Stream stream = new MemoryStream();
      using (stream)
      {
        formatter.Serialize(stream, source);
        stream.Seek(0, SeekOrigin.Begin);
        return (T)formatter.Deserialize(stream);
      }
    }


    /// <summary>
    /// Static I-Am handler shared by all clients: it locks DevicesList and adds a node built with
    /// the answering client, unless a listed node returns a non-null address from getAddr for this
    /// device id.
    /// </summary>
    private static void handler_OnIam(BacnetClient sender, BacnetAddress adr, uint device_id,
    uint max_apdu, BacnetSegmentations segmentation, ushort vendor_id)
    {

      lock (DevicesList)
      {
        foreach (BacNode node in DevicesList)
        {
          if (node.getAddr(device_id) != null)
          {
            return;
          }
        }

        DevicesList.Add(new BacNode(sender, adr, device_id));
      }

    }

    /// <summary>
    /// Routes Logger messages to Message, starts a fresh log file that other processes may read,
    /// adds a trace listener on it and creates the device input model.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      Logger.OnMessage += new Logger.Message(Message);
      try
      {
        string LogPath = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVERLOGS\\BacnetTagImport.log";
        // Deleting first means each run's log starts empty; FileMode.Create would also truncate
        // the file.
        File.Delete(LogPath);
        myFile = new StreamWriter(File.Open(LogPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default);
        TextWriterTraceListener myTextListener = new TextWriterTraceListener(myFile);
        Trace.Listeners.Add(myTextListener);
      }
      catch (Exception err)
      {
        MessageBox.Show(Properties.Resources.MessageErrorGetLog + "\n" + err.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
      }

      finally
      {
        // Log is set in finally so Message can log even when the log file could not be opened.
        Log = LogManager.GetLogger("ImportTags");
      }

      InputDevice = new InputBacnetDevice();
      this.Activate();
      // Set Z-order to top
      this.Topmost = true;
      // Allow window to drop to background
      // in Z-order, but remain active
      this.Topmost = false;
      this.Focus();
    }

    /// <summary>
    /// Handles every Logger message: flushes the log file, optionally shows the text in the status
    /// bar, then logs at the matching level; any other type only flushes and updates the status.
    /// </summary>
    private void Message(string Message, TypeMessage Type, bool ToStatus)
    {
      myFile?.Flush();
      if (ToStatus) this.WindowComponents.StatusValue = Message;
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
        default: break;
      }
    }

    private void Window_Closed(object sender, EventArgs e)
    {
      // Removing a new delegate works because delegates with the same target and method compare
      // equal.
      Logger.OnMessage -= new Logger.Message(Message);
      myFile?.Flush();
      myFile?.Close();
      // Clears every trace listener, not only the one added in Window_Loaded.
      Trace.Listeners.Clear();
    }

    /// <summary>
    /// Buttons come back at once, while the worker only stops at its next cancellation check.
    /// </summary>
    private void StopRead_Click(object sender, RoutedEventArgs e)
    {
      if (StopToken != null)
      {
        StopToken.Cancel();
      }
      WindowComponents.ButtonIsEnable = true;
    }

    /// <summary>
    /// Only enabled tags can be checked; UnSelect_Click clears the check whatever the Enable state.
    /// </summary>
    private void Select1_Click(object sender, RoutedEventArgs e)
    {
      foreach (var item in _tree.SelectedItems)
      {
        // The tree's selected items are its node wrappers, and the BacnetTag sits in each node's
        // Tag.
        var Node = item as TreeNode;

        if (Node.Tag is BacnetTag Tag)
        {
          if (Tag.Enable == true)
          { Tag.Check = true; }
        }
      }
    }

    private void UnSelect_Click(object sender, RoutedEventArgs e)
    {
      foreach (var item in _tree.SelectedItems)
      {
        var Node = item as TreeNode;

        if (Node.Tag is BacnetTag Tag)
        {
          Tag.Check = false;
        }
      }
    }

    private void ReadDeviceButton_Click(object sender, RoutedEventArgs e)
    {
      // Cancels any read still running; GetDeviceTags then creates the token for the new read.
      if (StopToken != null)
      {
        StopToken.Cancel();
      }
      GetDeviceTags();
    }

    private void ReadTagsButton_Click(object sender, RoutedEventArgs e)
    {
      if (StopToken != null)
      {
        StopToken.Cancel();
      }
      ReadDeviceTags();
    }

    private void Import1_Click(object sender, RoutedEventArgs e)
    {
      ImportTag();
    }

    private void HelpButton_Click(object sender, RoutedEventArgs e)
    {
      CommonParameters.ShowHelp("intefejs_okna_importa_tegov.html");
    }

    /// <summary>
    /// Reads the first sheet of a workbook opened read-only in hidden Excel. The first eight header
    /// cells locate the eight named columns, in any order, and each data row then goes through
    /// AddElementToTable into AllTags. It returns false on a missing column or any error, and Excel
    /// is quit in finally.
    /// </summary>
    public bool ParceXlsx(string fileName)
    {
      Microsoft.Office.Interop.Excel.Application excelApp = null;
      try
      {
        excelApp = new Microsoft.Office.Interop.Excel.Application();
        excelApp.Visible = false;

        Workbook workBook = excelApp.Workbooks.Open(fileName, Type.Missing, true);
        Worksheet workSheet = (Worksheet)workBook.Sheets[1];


        List<string> cel = new List<string>();

        int numColumns = 8;
        for (int i = 1; i <= numColumns; i++)
        {
          Microsoft.Office.Interop.Excel.Range cell = workSheet.Cells[1, i] as Microsoft.Office.Interop.Excel.Range;
          // An empty header cell has a null Value2, so this throws and the catch reports the file
          // as incorrect.
          cel.Add(cell.Value2.ToString());
        }

        // IndexOf returns -1 for a missing header, so each index is a 1-based column number and 0
        // means missing; the check below rejects the sheet in that case.
        int i_Name = cel.IndexOf("Name") + 1;
        int i_BacnetObject = cel.IndexOf("BacnetObject") + 1;
        int i_Number = cel.IndexOf("Number") + 1;
        int i_Property = cel.IndexOf("Property") + 1;
        int i_DataType = cel.IndexOf("DataType") + 1;
        int i_Access = cel.IndexOf("Access") + 1;
        int i_Description = cel.IndexOf("Description") + 1;
        int i_Value = cel.IndexOf("Value") + 1;

        if (i_Name == 0 || i_BacnetObject == 0 || i_Number == 0 || i_Property == 0 || i_DataType == 0 || i_Access == 0 || i_Description == 0 || i_Value == 0)
        {
          MessageBox.Show(Properties.Resources.MessageIncorrentColumn, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
          return false;
        }

        Microsoft.Office.Interop.Excel.Range first = workSheet.Cells[2, 1] as Microsoft.Office.Interop.Excel.Range;

        // The last used row of the sheet bounds the block, which starts at row 2 under the
        // headers.
        Range last = workSheet.Cells[workSheet.Cells.SpecialCells(XlCellType.xlCellTypeLastCell).Row, numColumns] as Range;



        Microsoft.Office.Interop.Excel.Range cells = workSheet.Range[first, last];
        // Value2 of a range is a 1-based two-dimensional array, which is why rows are read as i +
        // 1 and the column numbers above are 1-based.
        object[,] allValues = cells.Value2;

        int numVal = allValues.GetUpperBound(0);

        List<BacnetTag> Tags = new List<BacnetTag>();
        for (int i = 0; i < numVal; i++)
        {
          string Name = GetCellValue(allValues[i + 1, i_Name]);
          string BacnetObject = GetCellValue(allValues[i + 1, i_BacnetObject]);
          string Number = GetCellValue(allValues[i + 1, i_Number]);
          string Property = GetCellValue(allValues[i + 1, i_Property]);
          string DataType = GetCellValue(allValues[i + 1, i_DataType]);
          string Access = GetCellValue(allValues[i + 1, i_Access]);
          string Description = GetCellValue(allValues[i + 1, i_Description]);
          string Value = GetCellValue(allValues[i + 1, i_Value]);

          // Rows are added to a local list first, and AllTags gets them only after every row has
          // parsed.
          AddElementToTable(Name, ref Tags, BacnetObject, Number, Property, DataType, Access, Description, Value);
        }

        foreach (BacnetTag acc in Tags)
        {
          AllTags.Add(acc);
        }

        // Closes without saving, so the source file is left as it was.
        workBook.Close(false);


        return true;
      }
      catch (Exception err)
      {
        MessageBox.Show(Properties.Resources.MessageIncorrectExcelFile + err.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
      }
      finally
      {
        if (excelApp != null)
          excelApp.Quit();
      }

    }
  }
}
