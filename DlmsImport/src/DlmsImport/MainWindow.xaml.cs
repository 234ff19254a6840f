/*
 * Drives a WPF window that discovers the objects of a DLMS/COSEM meter through the Gurux
 * libraries, turns them into a tree of named tags, and lets the user check, read, save and export
 * those tags. When the window loads, ParcePrf builds the client and the serial or TCP media from a
 * JSON settings file; ReadFull then associates with the meter, and AddToTable names each object by
 * looking up its OBIS code in XML and CSV lookup files. Tags can also come from an Excel sheet or
 * a saved object XML file, and the static AllTags tree is what every read, save and export walks.
 * Each pass over the tree is marked with a fresh StateRead stamp, device work runs on worker tasks
 * that share one cancellation source, and the CSV export empties the tree and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

using System.Text;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using Gurux.Common;
using Gurux.Serial;
using Gurux.Net;
using Gurux.DLMS;
using Gurux.DLMS.Enums;
using Gurux.DLMS.Objects;
using Gurux.DLMS.Objects.Enums;
using Gurux.DLMS.Secure;
using Gurux.DLMS.Reader;
using System.Text.Json;
using DlmsImport.Properties;
using System.Xml.Linq;
using System.Linq;
using Aga.Controls.Tree;
using System.IO.Ports;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Excel = Microsoft.Office.Interop.Excel;

namespace DlmsImport
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        /// <summary>
        /// Created by ParcePrf around the client and media; every connect, read and disconnect goes
        /// through it. It stays null if ParcePrf fails.
        /// </summary>
        GXDLMSReader reader;
        /// <summary>
        /// Either a GXSerial or a GXNet, chosen by the node type in the settings file. Read tasks
        /// open and close it once per attempt.
        /// </summary>
        IGXMedia media;
        private Task MyTask;
        /// <summary>
        /// Log file that Window_Loaded deletes and restarts on each launch; Log appends every
        /// Logger.OnLog line to it.
        /// </summary>
        private string path = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVERLOGS\\DlmsImport.log";
        /// <summary>
        /// Folder holding Types.xml, Parameters.xml, Archives.xml and ExtendedCodes.csv, which
        /// AddToTable uses to turn OBIS codes into tag names.
        /// </summary>
        private string PathXML = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\serverimport\\dlms\\";
        /// <summary>
        /// Stamp counter for GetCheckedTags. Callers pass StateRead++, so each pass gets a value
        /// that no earlier pass in this run used.
        /// </summary>
        private int StateRead = 1;
        /// <summary>
        /// Target of ImportTag. It is recreated on every export, so an earlier export is
        /// overwritten.
        /// </summary>
        private string OutFilePath = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVEREXPORT\\mpsimport.csv";
        /// <summary>
        /// Replaced at the start of every device read and cancelled by Open, Save, Import and Stop.
        /// A read in progress is stopped through the token handed to the reader.
        /// </summary>
        private CancellationTokenSource StopToken;
        /// <summary>
        /// View model set as the DataContext. It carries the button enable flag, the device caption
        /// and the status text.
        /// </summary>
        private MainWindowViewModel WindowComponents;
        #endregion

        #region Registry
        /// <summary>
        /// CLR wrapper for the Reg dependency property. Each time the tree is rebuilt, a new
        /// RegistryModel is assigned here and also set as the tree's model.
        /// </summary>
        public RegistryModel Reg1
        {
            get { return (RegistryModel)GetValue(Reg); }
            set { SetValue(Reg, value); }
        }
        /// <summary>
        /// Registered under the name "Reg1", which matches the wrapper property, so bindings and
        /// GetValue/SetValue refer to the same slot.
        /// </summary>
        public static readonly DependencyProperty Reg = DependencyProperty.Register("Reg1", typeof(RegistryModel), typeof(MainWindow));
        #endregion

        /// <summary>
        /// Root list of the tag tree. It is static, so all instances of the window share it; every
        /// load clears it and refills it.
        /// </summary>
        static List<DlmsTag> AllTags = new List<DlmsTag>();

        #region Tag Manipulation
        /// <summary>
        /// Follows the dot-separated path through existing nodes, matching every segment except the
        /// last, and returns the deepest node found. Index comes back as the count of matched
        /// segments. For "A.B.C" with A and A.B present, the loop sets Index to 0 and then 1, the
        /// increment makes it 2, and B is returned. With no match it returns null and Index is 0.
        /// </summary>
        public DlmsTag Find(ref List<DlmsTag> Tags, string[] Substring, out int Index)
        {
            Index = 0;
            DlmsTag res = null;
            List<DlmsTag> temp = Tags;
            // The last segment is the leaf name, so it is never matched. A repeated full name
            // therefore gets a second leaf with the same name.
            for (int i = 0; i < Substring.Length - 1; i++)
            {
                DlmsTag a = temp.Find(delegate (DlmsTag x) { return x.Name == Substring[i]; });
                if (a == null)
                    break;
                else
                {
                    res = a;
                    temp = res.Child;
                    Index = i;
                }
            }
            // Turns the index of the last matched segment into the position of the first segment
            // that still has to be created.
            if (res != null)
                Index++;
            return res;
        }
        /// <summary>
        /// Inserts one tag under its dotted FullName, creating any missing branch nodes. Only the
        /// leaf gets the OBIS, type, scale and value data; the branches carry a name only.
        /// </summary>
        private void AddElementToTable(string FullName, ref List<DlmsTag> Tags, string OBIS, string DataType, string DlmsType,
            string Scale, string Unit, string AttributeIndex, string CaptureObjects, string Comment, string Value = "")
        {
            // A name without dots is stored as a top-level leaf. Otherwise the path is split and
            // grown from where Find stopped.
            string[] fr = FullName.Split('.');
            if (fr.Length > 1)
            {
                // Trace for a fresh tree and "A.B.C": Index is 0, so step 0 adds branch A to the
                // root, step 1 adds branch B under A, and step 2 adds leaf C under B and returns.
                DlmsTag s = Find(ref Tags, fr, out int Index);
                // When Find matched something, the loop starts past the matched segments, so it
                // never creates a duplicate branch.
                for (int i = Index; i < fr.Length; i++)
                {
                    if (s == null)
                    {
                        // This runs only when Find matched nothing and i is 0. The root branch is
                        // created from the first segment.
                        s = new DlmsTag(fr[0]);
                        Tags.Add(s);
                    }
                    else
                    {
                        // On the last segment the leaf is built with the full name and all its
                        // data. It is attached to the current branch and the method returns.
                        if (i == fr.Length - 1 && s != null)
                        {
                            DlmsTag t = new DlmsTag(fr[i], FullName, OBIS, DataType, DlmsType, Scale, Unit, AttributeIndex, CaptureObjects, Comment, Value, ref s);
                            s.Child.Add(t);
                            return;
                        }
                        // This is an intermediate branch with an empty full name; it becomes the
                        // parent for the next segment.
                        DlmsTag d = new DlmsTag(fr[i], "", ref s);
                        s.Child.Add(d);
                        s = d;
                    }
                }
            }
            else
            {
                // A dot-free name is both the short name and the full name of a top-level leaf.
                DlmsTag u = new DlmsTag(FullName, FullName, OBIS, DataType, DlmsType, Scale, Unit, AttributeIndex, CaptureObjects, Comment, Value);
                Tags.Add(u);
            }
        }
        /// <summary>
        /// Collects leaves into CheckedTags depth first. With OnlyChecked false, every leaf counts
        /// regardless of Check. Nodes without a DlmsType are left out, so branches and other
        /// entries with no DLMS type never reach a read or an export.
        /// </summary>
        private void GetCheckedTags(ref List<DlmsTag> Tags, int StateRead, ref List<DlmsTag> CheckedTags, bool OnlyChecked = true)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                // A branch is descended only once per stamp. A branch already carrying this stamp
                // falls to the else path and is judged like a leaf.
                if (Tags[i].Child.Count > 0 && Tags[i].StateRead != StateRead)
                {
                    GetCheckedTags(ref Tags[i].Child, StateRead, ref CheckedTags, OnlyChecked);
                    Tags[i].StateRead = StateRead;
                }
                else
                {
                    DlmsTag t = Tags[i];
                    t.StateRead = StateRead;
                    // Any Check value other than false counts as checked.
                    if (t.Check != false || !OnlyChecked)
                        if (t.DlmsType != "")
                            CheckedTags.Add(t);
                }
            }
        }
        /// <summary>
        /// Writes every checked leaf to the semicolon-separated CSV in UTF-16, then closes the
        /// window and empties AllTags. It runs only from Import1_Click.
        /// </summary>
        private void ImportTag()
        {
            StringBuilder sb = new StringBuilder();
            // Column order must match the field order that AddTag builds for each row.
            sb.AppendLine("Name;DataType;Access;Comment;OBIS;DlmsType;Scale;AttributeIndex;CaptureObjectOBIS;Historizing");
            using (FileStream fs = File.Open(OutFilePath, FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(fs, Encoding.Unicode))
                {
                    // AddTag also removes nodes from AllTags while it writes, so the tree is
                    // consumed by the export.
                    AddTag(ref AllTags, ref sb);
                    writer.Write(sb.ToString());
                    writer.Flush();
                }
            }
            // The window closes right after the file is written, so the export ends the session.
            Close();
            AllTags.Clear();
        }
        /// <summary>
        /// Emits one CSV row per checked leaf in tree order. Branches and written leaves are
        /// removed from the list as they are handled, and i is stepped back so that no item is
        /// skipped.
        /// </summary>
        private void AddTag(ref List<DlmsTag> Tags, ref StringBuilder sb)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Child.Count > 0)
                    AddTag(ref Tags[i].Child, ref sb);
                else
                {
                    DlmsTag t = Tags[i];
                    // An unchecked leaf is skipped before the removal at the end of the loop body,
                    // so it stays in the list. ImportTag clears the list afterwards anyway.
                    if (t.Check == false)
                        continue;
                    try
                    {
                        // Access comes from RW. Scale commas become dots, so "0,01" is written as
                        // "0.01". Historizing is "true" only for profile-generic tags. A row that
                        // throws, for example on a null DataType, is dropped without notice.
                        string Str = t.FullName + ";" + t.DataType.ToLower() + ";"
                            + (t.RW == true ? "ReadWrite" : "ReadOnly") + ";"
                            + t.Comment + ";" + t.OBIS + ";"
                            + t.DlmsType + ";" + t.Scale.Replace(",", ".") + ";"
                            + t.AttributeIndex + ";" + t.CaptureObjectOBIS + ";" + (t.DlmsType == "ProfileGeneric (IC:7)" ? "true" : "false");
                        sb.AppendLine(Str);
                    }
                    catch
                    {

                    }
                }
                // Branches are removed too, after their children are written. Removing and then
                // decrementing i keeps the index on the next unvisited item.
                Tags.Remove(Tags[i]);
                i--;
            }
        }
        #endregion

        #region Creating objects
        /// <summary>
        /// Reads the connection settings file exported by the host server, decoded as code page
        /// 1251 JSON. From it the method configures a secure Gurux client, creates a serial or TCP
        /// medium and wraps both in a GXDLMSReader. Any parse or lookup failure is reported and
        /// leaves the reader unset.
        /// </summary>
        private void ParcePrf()
        {
            try
            {
                string path = "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVEREXPORT\\mpsparameters.prf";
                // The local path shadows the log-file field of the same name inside this method.
                string text = File.ReadAllText(path, Encoding.GetEncoding(1251));
                var Object = JsonSerializer.Deserialize<JsonInput>(text);
                GXDLMSSecureClient client = new GXDLMSSecureClient(true);
                // Invoke-ID auto increment is on when the setting is missing or equals "true"; any
                // other text turns it off.
                client.AutoIncreaseInvokeID = Object.Properties.IncreaseInvokeID == null || Object.Properties.IncreaseInvokeID == "true";
                client.InterfaceType = Object.Properties.InterfaceType == "HDLC" ? InterfaceType.HDLC : InterfaceType.WRAPPER;
                client.UseLogicalNameReferencing = true;
                // The authentication name is matched against the enum ignoring case; an unknown
                // name throws and lands in the catch.
                client.Authentication = (Authentication)Enum.Parse(typeof(Authentication), Object.Properties.Authentication, true);
                client.ClientAddress = int.Parse(Object.Properties.ClientAddress);
                int Server = int.Parse(Object.Properties.ServerAddress);
                int LogicalAddress = int.Parse(Object.Properties.AddressDevice);
                // The device address picks the size argument: an AddressDevice of 999 passes 0,
                // and one of 1000 passes 4.
                client.ServerAddress = GXDLMSClient.GetServerAddress(Server, LogicalAddress, LogicalAddress < 1000 ? 0 : 4);
                // Keys are loaded only for authentication levels ordered after High in the enum.
                // For lower levels the ciphering settings keep their defaults.
                if (client.Authentication > Authentication.High)
                {
                    client.Ciphering.SystemTitle = GXCommon.HexToBytes(Object.Properties.systemTitle);
                    client.Ciphering.AuthenticationKey = GXCommon.HexToBytes(Object.Properties.authenticationKey);
                    client.Ciphering.BlockCipherKey = GXCommon.HexToBytes(Object.Properties.blockCipherKey);
                    client.Ciphering.DedicatedKey = GXCommon.HexToBytes(Object.Properties.dedicatedKey);
                }
                // The password is taken as ASCII bytes. A missing password throws here, before any
                // medium is created.
                client.Password = Encoding.ASCII.GetBytes(Object.Properties.Password);
                client.Priority = Priority.High;
                client.ServiceClass = ServiceClass.Confirmed;
                client.InvokeID = 1;
                // "COM" selects a serial port; any other node type is treated as TCP/IP.
                if (Object.NodeProperties.TypeNode == "COM")
                {
                    media = new GXSerial();
                    GXSerial Gxserial = media as GXSerial;
                    // The settings hold only the port number, so "3" becomes "COM3".
                    Gxserial.PortName = "COM" + Object.NodeProperties.COMPort;
                    Gxserial.BaudRate = int.Parse(Object.NodeProperties.COMSpeed);
                    Gxserial.DataBits = int.Parse(Object.NodeProperties.COMData);
                    Gxserial.Parity = Parity.None;
                    // Parity defaults to None. Only the four listed words switch it to Odd, Even,
                    // Mark or Space.
                    if (Object.NodeProperties.COMParitet == "нечет")
                        Gxserial.Parity = Parity.Odd;
                    else if (Object.NodeProperties.COMParitet == "чет")
                        Gxserial.Parity = Parity.Even;
                    else if (Object.NodeProperties.COMParitet == "марк")
                        Gxserial.Parity = Parity.Mark;
                    else if (Object.NodeProperties.COMParitet == "пробел")
                        Gxserial.Parity = Parity.Space;
                    // Stop bits default to One. Only the exact texts "2" and "1.5" change them.
                    Gxserial.StopBits = StopBits.One;
                    if (Object.NodeProperties.COMStop == "2")
                        Gxserial.StopBits = StopBits.Two;
                    else if (Object.NodeProperties.COMStop == "1.5")
                        Gxserial.StopBits = StopBits.OnePointFive;
                    // Caption shown in the window so the user can see which port and addresses the
                    // reads will use.
                    WindowComponents.DeviceName = string.Format("{0}:{1} \nAddress {2} \nServer {3} Client {4}", Gxserial.PortName, Gxserial.BaudRate, LogicalAddress, Server, client.ClientAddress);
                }
                else
                {
                    media = new GXNet();
                    GXNet GxNet = media as GXNet;
                    GxNet.HostName = Object.NodeProperties.IPAddress;
                    GxNet.Port = int.Parse(Object.NodeProperties.IPPort);
                    WindowComponents.DeviceName = string.Format("IP {0}:{1} \nAddress {2} \nServer {3} Client {4}", GxNet.HostName, GxNet.Port, LogicalAddress, Server, client.ClientAddress);
                }
                TraceLevel trace = TraceLevel.Verbose;
                // The reader takes over the client and media built above; all later reads share
                // this one instance.
                reader = new GXDLMSReader(client, media, trace, "0", false);
                // These retry and wait values apply to each request. WaitTime is also reused by
                // the read tasks, which sleep for twice this value after every attempt.
                reader.RetryCount = 3;
                reader.WaitTime = 2000;
            }
            catch (Exception ex)
            {
                // On failure the caption shows the error text instead of a device, and reader and
                // media may remain null.
                System.Windows.MessageBox.Show(Properties.Resources.MessageBoxErrorInit + ":\n" + ex.Message);
                WindowComponents.DeviceName = Properties.Resources.MessageBoxErrorInit;
            }
        }
        #endregion

        #region Excel
        /// <summary>
        /// Replaces the caller's variable with the text only when it already holds something; a
        /// null reference is left null.
        /// </summary>
        public void SetCellValue(ref object Cell, string Val)
        {
            if (Cell == null) { return; }
            Cell = Val;
        }
        /// <summary>
        /// Saves tags to a new workbook through a hidden Excel instance. The header row is written
        /// cell by cell, and all data rows are written in one range assignment. With OnlyCheck
        /// false, every leaf that has a DLMS type is written.
        /// </summary>
        public void WriteXlsx(string fileName, bool OnlyCheck)
        {
            Excel.Application xlApp = null;
            try
            {
                xlApp = new Excel.Application()
                {
                    Visible = false
                };
                Excel.Workbook wb = xlApp.Workbooks.Add(1);
                Excel.Worksheet ws = (Excel.Worksheet)wb.Sheets[1];
                List<DlmsTag> Tags = new List<DlmsTag>();
                // StateRead++ gives this pass a fresh stamp, so every branch is descended again.
                GetCheckedTags(ref AllTags, StateRead++, ref Tags, OnlyCheck);
                int Column = 1;
                ws.Cells[1, Column++] = "Name";
                ws.Cells[1, Column++] = "DataType";
                ws.Cells[1, Column++] = "Access";
                ws.Cells[1, Column++] = "Comment";
                ws.Cells[1, Column++] = "OBIS";
                ws.Cells[1, Column++] = "DlmsType";
                ws.Cells[1, Column++] = "Scale";
                ws.Cells[1, Column++] = "Unit";
                ws.Cells[1, Column++] = "AttributeIndex";
                ws.Cells[1, Column++] = "CaptureObjectOBIS";
                ws.Cells[1, Column++] = "Value";
                // After the eleven headers, Column is 12, so the array has eleven columns in the
                // same order as the headers.
                object[,] Cell = new object[Tags.Count, Column - 1];
                for (int i = 0; i < Tags.Count; i++)
                {
                    Cell[i, 0] = Tags[i].FullName;
                    Cell[i, 1] = Tags[i].DataType;
                    // Access is written as a fixed value instead of being taken from the tag.
                    Cell[i, 2] =  "ReadOnly" ;
                    Cell[i, 3] = Tags[i].Comment;
                    Cell[i, 4] = Tags[i].OBIS;
                    Cell[i, 5] = Tags[i].DlmsType;
                    Cell[i, 6] = Tags[i].Scale;
                    Cell[i, 7] = Tags[i].Unit;
                    Cell[i, 8] = Tags[i].AttributeIndex;
                    Cell[i, 9] = Tags[i].CaptureObjectOBIS;
                    Cell[i, 10] = Tags[i].CurrentValue;
                }
                // The range runs from row 2 down to row Tags.Count + 1. For 5 tags that is rows 2
                // to 6, which matches the 5 rows of the array.
                var range = ws.Range[ws.Cells[2, 1], ws.Cells[Tags.Count + 1, Column - 1]];
                range.Value = Cell;
                wb.SaveAs(fileName);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Excel is told to quit whether or not the save worked, so no hidden instance is
                // left running.
                if (xlApp != null)
                    xlApp.Quit();
            }
        }
        #endregion

        #region Reading service
        /// <summary>
        /// Turns a collection of device objects into the tag tree. Objects are sorted by OBIS; each
        /// one's name is looked up in the XML and CSV files; one or more tags are created per
        /// attribute of interest; and the whole tree is bound to the view. Objects whose group B is
        /// not 0, and non-profile objects whose lookup fails, are placed under a separate "UNKNOWN
        /// ITEMS" branch.
        /// </summary>
        private void AddToTable(GXDLMSObjectCollection elements)
        {
            List<GXDLMSObject> objects = elements.ToList();
            // Sorting by OBIS fixes the order in which siblings are added to the tree. A pair that
            // fails to parse is logged and compared as equal.
            objects.Sort((first, second) =>
            {
                try
                {
                    OBISitem OBISI1 = new OBISitem(first.Name.ToString());
                    OBISitem OBISI2 = new OBISitem(second.Name.ToString());
                    return OBISI1.CompareTo(OBISI2);
                }
                catch
                {
                    Logger.SendLog("Error sorting");
                    Logger.SendMessage("Error sorting");
                    return 0;
                }
            });
            // Cleared before the lookup files are read, so a failure below leaves only what
            // ListTags has gathered so far.
            AllTags.Clear();
            List<DlmsTag> ListTags = new List<DlmsTag>();
            try
            {
                List<GXDLMSObject> UnknownObjects = new List<GXDLMSObject>();
                // Any of the three XML files being missing throws into the outer catch, and no
                // tags are built.
                XDocument xmlTypes = XDocument.Load(PathXML + "Types.xml");
                XDocument xmlParameters = XDocument.Load(PathXML + "Parameters.xml");
                XDocument xmlArchive = XDocument.Load(PathXML + "Archives.xml");
                // Tidies descriptions that were joined from empty parts: it trims spaces and outer
                // dots, then collapses one level of doubled dots, so ".X..Y." becomes "X.Y".
                Func<string, string> CutLastDot = delegate (string param)
                {
                    param = param.Trim();
                    param = param.Trim('.');
                    param = param.Replace("..", ".");
                    return param;
                };
                List<string> ExtendedCodes = new List<string>();
                try
                {
                    // The extended-code file is optional. If it is absent, only the XML lookups
                    // are used.
                    using (StreamReader r = new StreamReader(PathXML + "ExtendedCodes.csv", Encoding.GetEncoding(1251), false))
                    {
                        // The first line is read and thrown away as a header. Each later line has
                        // the form OBIS;Name;Description.
                        string l = r.ReadLine();
                        while (l != null)
                        {
                            l = r.ReadLine();
                            if (l != null) ExtendedCodes.Add(l);
                        }
                    }
                }
                catch
                {
                    Logger.SendLog("Extended codes files not found");
                }
                // Each object is handled according to its OBIS groups and interface class.
                for (int i = 0; i < objects.Count; i++)
                {
                    GXDLMSObject val = objects[i];
                    OBISitem OBISI = new OBISitem(val.Name.ToString());
                    // Objects with a non-zero group B are not named; they go to the unknown
                    // branch.
                    if (OBISI.B != 0)
                    {
                        UnknownObjects.Add(val);
                        continue;
                    }
                    // Profile-generic objects do not become tags themselves. Each register they
                    // capture becomes an archive tag that refers back to the profile.
                    if (val.ObjectType == ObjectType.ProfileGeneric)
                    {
                        GXDLMSProfileGeneric ProfGen = (GXDLMSProfileGeneric)val;
                        string sDlmsType = "ProfileGeneric (IC:7)";
                        string sDataType = "double";
                        string TypeName;
                        string ParameterName;
                        // A profile with no archive entry is skipped entirely. Unlike other
                        // objects, it is not listed as unknown.
                        if (!GetArchiveFromXml(ref xmlArchive, ref ExtendedCodes, OBISI, out TypeName, out ParameterName))
                            continue;
                        // A profile is used only if it captures something and one of its capture
                        // objects is a clock.
                        if (ProfGen.CaptureObjects.Count == 0)
                            continue;
                        if (ProfGen.CaptureObjects.FindIndex(x => x.Key.ObjectType == ObjectType.Clock) == -1)
                            continue;
                        // Only Register capture objects become tags; the clock and any other class
                        // are passed over.
                        foreach (var item in ProfGen.CaptureObjects)
                        {
                            if (item.Key.ObjectType == ObjectType.Register)
                            {
                                GXDLMSRegister Register = (GXDLMSRegister)item.Key;
                                OBISitem OBISIRegister = new OBISitem(item.Key.Name.ToString());
                                string ArchiveParname;
                                string ArchiveParDesc;
                                if (!GetParametersTagFromXML(ref xmlParameters, ref xmlTypes, ref ExtendedCodes, OBISIRegister, out ArchiveParname, out ArchiveParDesc))
                                    continue;
                                // For example, an archive type X with a parameter name Y and a
                                // register E group of 2 gives "Archive.X.YT2".
                                string FullName = "Archive." + TypeName + "."
                                + ArchiveParname + "T"
                                + OBISIRegister.Es;
                                string FullDescript = ParameterName + "." + ArchiveParDesc;
                                string Scale = Register.Scaler.ToString(CultureInfo.InvariantCulture);
                                string Unit = Register.Unit.ToString();
                                // The data type follows the captured register's value and scaler,
                                // replacing the "double" initial value. The tag keeps the
                                // profile's OBIS, an empty attribute index, and the register's
                                // OBIS as its capture object.
                                sDataType = ConvertDataType(Register.GetDataType(2), Register.Scaler);
                                AddElementToTable(FullName, ref ListTags, OBISI.Name, sDataType, sDlmsType, Scale, Unit, "", OBISIRegister.Name, CutLastDot(FullDescript));
                            }
                        }
                    }
                    else
                    {
                        string FullName;
                        string FullDescript;
                        // Types.xml and Parameters.xml together give the dotted name. Extended C
                        // codes are taken from the CSV instead.
                        if (!GetParametersTagFromXML(ref xmlParameters, ref xmlTypes, ref ExtendedCodes, OBISI, out FullName, out FullDescript))
                        {
                            UnknownObjects.Add(val);
                            continue;
                        }
                        // For A = 1 with a tariff-like E group, the E value is appended. When D is
                        // 7 or 24 and C is in the listed set, the suffix is a harmonic: C = 32, D
                        // = 7, E = 3 gives "Harm3". Otherwise it is a tariff: C = 1, D = 8, E = 2
                        // gives "T2".
                        if (OBISI.A == 1 && OBISI.E > 0 && OBISI.C != 81) //Harmonic/Tarif
                        {
                            // IndexOf returns -1 when C is not in the set, which selects the
                            // tariff wording.
                            int indx = Array.IndexOf(new int[] { 12, 32, 52, 72, 92, 11, 31, 51, 71, 90, 91, 15, 35, 55, 75 }, OBISI.C);
                            string str1 = (OBISI.D == 7 || OBISI.D == 24) && indx >= 0 ? "Harm" : "T";
                            string str2 = (OBISI.D == 7 || OBISI.D == 24) && indx >= 0 ? " Harmonic" : " Tariff";
                            FullName += str1 + OBISI.Es;
                            FullDescript += str2 + OBISI.Es;
                        }
                        // An F group from 101 to 125 adds a period number F - 100, so F = 103
                        // gives "P3" and " Period3".
                        if (OBISI.A == 1 && OBISI.F != 255 && OBISI.F >= 101 && OBISI.F <= 125) //PeriodN
                        {
                            FullName += "P" + (OBISI.F - 100).ToString();
                            FullDescript += " Period" + (OBISI.F - 100).ToString();
                        }
                        string Scale = "";
                        string sDlmsType = "";
                        string sDataType = "";
                        string Unit = "";
                        FullDescript = CutLastDot(FullDescript);
                        // Only Data, Register, ExtendedRegister and DemandRegister objects produce
                        // tags here. Other named classes are dropped without being listed as
                        // unknown.
                        if (val.ObjectType == ObjectType.Data)
                        {
                            sDlmsType = "Data (IC:1)";
                            sDataType = ConvertDataType(val.GetDataType(2));
                            // Data tags get the scale "0", which makes ReadTags skip multiplying
                            // their value.
                            AddElementToTable(FullName, ref ListTags, OBISI.Name, sDataType, sDlmsType, "0", "", "2", "", FullDescript);
                        }
                        else if (val.ObjectType == ObjectType.Register)
                        {
                            GXDLMSRegister register = (GXDLMSRegister)val;
                            sDlmsType = "Register (IC:3)";
                            sDataType = ConvertDataType(val.GetDataType(2), register.Scaler);
                            Scale = register.Scaler.ToString(CultureInfo.InvariantCulture);
                            Unit = register.Unit.ToString();
                            AddElementToTable(FullName, ref ListTags, OBISI.Name, sDataType, sDlmsType, Scale, Unit, "2", "", FullDescript);
                        }
                        else if (val.ObjectType == ObjectType.ExtendedRegister)
                        {
                            // An extended register gives two child tags under its name: the value
                            // in attribute 2 and the capture time in attribute 5.
                            GXDLMSExtendedRegister ExtReg = (GXDLMSExtendedRegister)val;
                            sDlmsType = "ExtendedRegister (IC:4)";
                            Scale = ExtReg.Scaler.ToString(CultureInfo.InvariantCulture);
                            Unit = ExtReg.Unit.ToString();
                            sDataType = ConvertDataType(val.GetDataType(2), ExtReg.Scaler);
                            // Adding ".Value" and ".Time" turns the looked-up name into a branch
                            // with two leaves.
                            AddElementToTable(FullName + ".Value", ref ListTags, OBISI.Name, sDataType, sDlmsType, Scale, Unit, "2", "", FullDescript);
                            AddElementToTable(FullName + ".Time", ref ListTags, OBISI.Name, "datetime", sDlmsType, "", "", "5", "", FullDescript);
                        }
                        else if (val.ObjectType == ObjectType.DemandRegister)
                        {
                            // A demand register gives seven child tags, for attributes 2, 3, 5, 6,
                            // 7, 8 and 9. Only the two average values carry the register scale;
                            // the rest get scale "1".
                            GXDLMSDemandRegister DemReg = (GXDLMSDemandRegister)val;
                            sDlmsType = "DemandRegister (IC:5)";
                            Scale = DemReg.Scaler.ToString(CultureInfo.InvariantCulture);
                            Unit = DemReg.Unit.ToString();
                            sDataType = ConvertDataType(val.GetDataType(2), DemReg.Scaler);
                            AddElementToTable(FullName + ".CurrentAverageValue", ref ListTags, OBISI.Name, sDataType, sDlmsType, Scale, Unit, "2", "", FullDescript);
                            sDataType = ConvertDataType(val.GetDataType(3), DemReg.Scaler);
                            AddElementToTable(FullName + ".LastAverageValue", ref ListTags, OBISI.Name, sDataType, sDlmsType, Scale, Unit, "3", "", FullDescript);
                            sDataType = ConvertDataType(val.GetDataType(5), DemReg.Scaler);
                            // Status and the later attributes take their data types from their own
                            // attribute indexes but use a fixed scale of "1".
                            AddElementToTable(FullName + ".Status", ref ListTags, OBISI.Name, sDataType, sDlmsType, "1", Unit, "5", "", FullDescript);
                            AddElementToTable(FullName + ".CaptureTime", ref ListTags, OBISI.Name, "datetime", sDlmsType, "1", Unit, "6", "", FullDescript);
                            AddElementToTable(FullName + ".StartTimeCurrent", ref ListTags, OBISI.Name, "datetime", sDlmsType, "1", Unit, "7", "", FullDescript);
                            sDataType = ConvertDataType(val.GetDataType(8), DemReg.Scaler);
                            AddElementToTable(FullName + ".Period", ref ListTags, OBISI.Name, sDataType, sDlmsType, "1", Unit, "8", "", FullDescript);
                            sDataType = ConvertDataType(val.GetDataType(9), DemReg.Scaler);
                            AddElementToTable(FullName + ".NumberOfPeriod", ref ListTags, OBISI.Name, sDataType, sDlmsType, "1", Unit, "9", "", FullDescript);
                        }
                    }
                }
                // Unnamed objects are gathered under one branch, built directly instead of through
                // AddElementToTable.
                if (UnknownObjects.Count > 0)
                {
                    DlmsTag UnknownTag = new DlmsTag("UNKNOWN ITEMS");
                    foreach (var item in UnknownObjects)
                    {
                        string fullname = "UNKNOWN ITEMS.";
                        // Dots are replaced with underscores, so the OBIS text stays one path
                        // segment: "1.0.1.8.0.255" becomes "1_0_1_8_0_255".
                        string name = item.Name.ToString().Replace('.', '_');
                        int icnumb = (int)item.ObjectType;
                        string dlmstype = string.Format("{0} (IC:{1})", item.ObjectType.ToString(), icnumb);
                        fullname += name;
                        string datatype = ConvertDataType(item.GetDataType(2));
                        // Unknown tags keep the real OBIS and class, so they can still be read;
                        // the type text takes the form "Register (IC:3)".
                        DlmsTag tag = new DlmsTag(NameIn: name, FullNameIn: fullname, ObisIn: item.Name.ToString(), DataTypeIn: datatype, DlmsTypeIn: dlmstype, ScaleIn: "", UnitIn: "", AttributeIndexIn: "", CaptureObjectOBISIn: "", CommentIn: "", ValueIn: "");
                        UnknownTag.Child.Add(tag);
                    }
                    ListTags.Add(UnknownTag);
                }

            }
            catch (Exception ex)
            {
                Logger.SendMessage(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
            // AllTags is refilled even when the lookup failed part-way, so a partial tree is still
            // shown.
            foreach (var item in ListTags)
            {
                AllTags.Add(item);
            }
            Reg1 = new RegistryModel();
            Reg1.Tags = AllTags;
            this._tree.Model = Reg1;
        }
        /// <summary>
        /// Runs the full association read without blocking the UI thread and fills the tree from
        /// the result. async void is used because it is an event entry point, so all exceptions are
        /// caught here, and the buttons are turned back on in every case.
        /// </summary>
        public async void ReadFull()
        {
            WindowComponents.ButtonIsEnable = false;
            Logger.SendMessage("Start reading from device");
            try
            {
                StopToken = new CancellationTokenSource();
                // After the await, execution resumes on the UI thread, so AddToTable can update
                // the tree directly. A null result means every attempt failed, and the old tree is
                // kept.
                GXDLMSObjectCollection Tags = await ReadFullAsync();
                if (Tags != null)
                    AddToTable(Tags);
                Logger.SendMessage("Reading complete");
            }
            catch (Exception e)
            {
                Logger.SendMessage(e.Message);
            }
            // Buttons are re-enabled after success and after failure alike.
            WindowComponents.ButtonIsEnable = true;
        }
        /// <summary>
        /// Reads the meter's association view on a worker thread, with up to three attempts. A DLMS
        /// rejection other than transient ends the retries, and so does an error whose message is
        /// "Aborted".
        /// </summary>
        private Task<GXDLMSObjectCollection> ReadFullAsync()
        {
            return Task.Run(() =>
            {
                GXDLMSObjectCollection items = null;
                // The finally block runs after every attempt, including the one that succeeds. It
                // disconnects, waits twice WaitTime (4000 ms with the 2000 ms set in ParcePrf) and
                // closes the medium, so each attempt starts from a closed link.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        media.Open();
                        items = reader.GetAssociation(StopToken);
                        break;
                    }
                    catch (GXDLMSException ex)
                    {
                        Logger.SendLog(ex.Message);
                        // Only a transient rejection is worth retrying; any other association
                        // result ends the loop.
                        if (ex.Result != AssociationResult.TransientRejected)
                            break;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Logger.SendMessage(ex.Message);
                        Logger.SendLog(ex.Message);
                        // Other errors are retried unless the message is "Aborted", which is taken
                        // to mean the user cancelled.
                        if (ex.Message == "Aborted")
                            break;
                    }
                    finally
                    {
                        // 1000 ms is the fallback when no reader exists; the sleep is then 2000
                        // ms.
                        int WaitTime = 1000;
                        if (reader != null)
                        {
                            WaitTime = reader.WaitTime;
                            reader.Close();
                            reader.Disconnect();
                        }
                        // The pause before closing the medium gives the meter time before the next
                        // attempt or the next command.
                        System.Threading.Thread.Sleep(WaitTime * 2);
                        media?.Close();
                    }
                }
                return items;
            });
        }
        #endregion

        #region Read tags
        /// <summary>
        /// Refreshes scale and unit on the given tags from the live meter. It reads the association
        /// view first, then reads the scaler-unit attribute of each matching register. Tags whose
        /// OBIS the meter does not list are disabled, so Select1_Click will not check them.
        /// </summary>
        private void ReadTagProperties(ref List<DlmsTag> Tags, GXDLMSReader reader, CancellationTokenSource StopToken)
        {
            // Fills reader.Client.Objects with the objects the meter reports; the OBIS matching
            // below depends on this list.
            reader.GetAssociationView(StopToken);
            List<GXDLMSObject> items = reader.Client.Objects.ToList();
            foreach (DlmsTag tag in Tags)
            {
                string OBIS = tag.OBIS;
                var item = items.Find(x => x.Name.ToString() == OBIS);
                // A disabled tag stays in the tree but can no longer be checked from the ribbon.
                if (item == null || item.ObjectType == ObjectType.None)
                {
                    tag.Enable = false;
                    continue;
                }
                string DataType = tag.DataType;
                string DlmsType = tag.DlmsType;
                // The log line always shows index 3, even for demand registers, which are read at
                // index 4.
                int Attribute = 3;
                string info = string.Format("Read OBIS {0} index {1}", OBIS, Attribute);
                Logger.SendMessage(info);
                Logger.SendLog(info);
                // Register and ExtendedRegister are both read at attribute 3 and then read back
                // through the GXDLMSRegister view to get the scaler and unit.
                if (item.ObjectType == ObjectType.Register || item.ObjectType == ObjectType.ExtendedRegister)
                {
                    Attribute = 3;
                    reader.Read(item, Attribute, string.Empty, StopToken);
                    GXDLMSRegister reg = (GXDLMSRegister)item;
                    tag.Scale = reg.Scaler.ToString(CultureInfo.InvariantCulture);
                    tag.Unit = reg.Unit.ToString();
                }
                else if (item.ObjectType == ObjectType.DemandRegister)
                {
                    // For demand registers the scaler and unit are read at attribute 4.
                    Attribute = 4;
                    reader.Read(item, Attribute, string.Empty, StopToken);
                    GXDLMSDemandRegister reg = (GXDLMSDemandRegister)item;
                    tag.Scale = reg.Scaler.ToString(CultureInfo.InvariantCulture);
                    tag.Unit = reg.Unit.ToString();
                }
            }
        }
        /// <summary>
        /// Entry point for both table reads. With Scale true it refreshes scale and unit on every
        /// typed tag; otherwise it reads the values of the checked tags. Buttons stay disabled
        /// until the task ends.
        /// </summary>
        public async void ReadTagsTable(bool Scale = false)
        {
            StopToken = new CancellationTokenSource();
            WindowComponents.ButtonIsEnable = false;
            // Errors are caught inside the task, so the await returns normally and the buttons
            // come back.
            await ReadTagsTableAsync(Scale);
            WindowComponents.ButtonIsEnable = true;
        }
        /// <summary>
        /// Same three-attempt connect, retry and teardown pattern as ReadFullAsync, with a full
        /// InitializeConnection before the reads.
        /// </summary>
        private Task ReadTagsTableAsync(bool Scale)
        {
            return Task.Run(() =>
            {
                List<DlmsTag> TagsToRead = new List<DlmsTag>();
                // !Scale means a properties read takes all typed tags, while a value read takes
                // only the checked ones.
                GetCheckedTags(ref AllTags, StateRead++, ref TagsToRead, !Scale);
                // When there is nothing to read, the method returns before the medium is opened.
                if (TagsToRead.Count == 0)
                    return;
                if (Scale)
                    Logger.SendMessage("Start reading properties tags in table");
                else
                    Logger.SendMessage("Start reading checked tags");
                // A failure part-way through makes the next attempt reread every tag from the
                // start.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        media.Open();
                        // The association must be set up before any attribute can be read.
                        reader.InitializeConnection();
                        if (Scale)
                            ReadTagProperties(ref TagsToRead, reader, StopToken);
                        else
                            ReadTags(ref TagsToRead, reader, StopToken);
                        Logger.SendMessage("Reading complete");
                        break;
                    }
                    catch (GXDLMSException e1)
                    {
                        Logger.SendLog(e1.Message);
                        if (e1.Result != AssociationResult.TransientRejected)
                            break;
                        continue;
                    }
                    catch (Exception e)
                    {
                        Logger.SendLog(e.Message);
                        Logger.SendMessage(e.Message);
                        if (e.Message == "Aborted")
                            break;
                    }
                    finally
                    {
                        int WaitTime = 1000;
                        if (reader != null)
                        {
                            WaitTime = reader.WaitTime;
                            reader.Close();
                            reader.Disconnect();
                        }
                        System.Threading.Thread.Sleep(WaitTime * 2);
                        media?.Close();
                    }
                }
            });
        }
        /// <summary>
        /// Reads the current value of each tag and stores it as text in CurrentValue. The tag's
        /// DlmsType prefix picks the object class, and the AttributeIndex picks the attribute where
        /// the class needs one. Numeric values are multiplied by the tag's scale.
        /// </summary>
        private void ReadTags(ref List<DlmsTag> Tags, GXDLMSReader reader, CancellationTokenSource StopToken)
        {
            foreach (DlmsTag tag in Tags)
            {
                string OBIS = tag.OBIS;
                string DataType = tag.DataType;
                string DlmsType = tag.DlmsType;
                int att = 2;
                double sc = 0;
                try
                {
                    // A scale that is missing or cannot be parsed counts as 1. For example, "0.01"
                    // gives 0.01, while "" gives 1.
                    sc = double.Parse(tag.Scale, CultureInfo.InvariantCulture);
                }
                catch
                {
                    sc = 1;
                }
                GXDLMSObject obj = new GXDLMSObject();
                // The class is chosen from the start of the type text. "Data (IC:1)" and "Register
                // (IC:3)" are read at attribute 2.
                if (DlmsType.IndexOf("Data") == 0)
                    obj = new GXDLMSData(OBIS);
                else if (DlmsType.IndexOf("Register") == 0)
                    obj = new GXDLMSRegister(OBIS);
                else if (DlmsType.IndexOf("ExtendedRegister") == 0)
                {
                    obj = new GXDLMSExtendedRegister(OBIS);
                    try
                    {
                        // ExtendedRegister and DemandRegister tags have several attributes, so the
                        // stored index is used. A tag with no valid index is skipped.
                        att = int.Parse(tag.AttributeIndex);
                    }
                    catch
                    {
                        // continue here leaves the tag's previous CurrentValue unchanged.
                        continue;
                    }
                }
                else if (DlmsType.IndexOf("DemandRegister") == 0)
                {
                    obj = new GXDLMSDemandRegister(OBIS);
                    try
                    {
                        att = int.Parse(tag.AttributeIndex);
                    }
                    catch
                    {
                        continue;
                    }
                }
                else
                    continue;
                string info = string.Format("Read OBIS {0} index {1}", OBIS, att);
                Logger.SendMessage(info);
                Logger.SendLog(info);
                // A failing read throws out of the loop into the retry logic, so the tags after it
                // are not read in that attempt.
                object val = reader.Read(obj, att, string.Empty, StopToken);
                string res = reader.ShowValue(val, att);
                // Only numeric types are scaled, and a scale of 0 turns scaling off. Raw "12345"
                // with scale "0.01" becomes 123.45.
                if (sc != 0 && DataType != "datetime" && DataType != "bool" && DataType != "string" && DataType != "byte")
                {
                    try
                    {
                        double t = double.Parse(res, CultureInfo.InvariantCulture);
                        t = t * sc;
                        // The scaled number is formatted with the current culture, while the raw
                        // text was parsed with the invariant culture.
                        res = t.ToString();
                    }
                    catch
                    {
                        Logger.SendMessage("Convert error");
                        Logger.SendLog("Convert error");
                    }
                }
                tag.CurrentValue = res;
            }
        }
        /// <summary>
        /// Replaces the contents of AllTags with the given list and rebinds the tree. It marshals
        /// to the UI thread, so it can be called from a worker.
        /// </summary>
        public void Refresh(List<DlmsTag> Tags)
        {
            // Invoke blocks the caller until the tree has been rebuilt.
            this.Dispatcher.Invoke(() =>
            {
                AllTags.Clear();
                foreach (var item in Tags)
                {
                    AllTags.Add(item);
                }
                Reg1 = new RegistryModel();
                Reg1.Tags = AllTags;
                this._tree.Model = Reg1;
            });
        }
        #endregion

        #region Service
        /// <summary>
        /// Finds the type name for an OBIS code in Types.xml: the root child whose ID equals the A
        /// group, then its child whose ID equals the D group.
        /// </summary>
        private bool GetTypeFromXML(ref XDocument doc, OBISitem OBIS, out string Name)
        {
            Name = "";
            // Only the first element with a matching A is searched. The break after it means later
            // duplicates are never looked at.
            foreach (XElement el in doc.Root.Elements())
            {
                if (el.Attribute("ID").Value == OBIS.As)
                {
                    foreach (XElement ts in el.Elements())
                    {
                        // An element without an ID attribute throws a NullReferenceException,
                        // which the caller's catch turns into "not found".
                        if (ts.Attribute("ID").Value == OBIS.Ds)
                        {
                            Name = ts.Attribute("Name").Value;
                            return true;
                        }
                    }
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds the parameter name in Parameters.xml under the A element. Each group element holds
        /// items keyed by C; an item may hold sub-items keyed by E. The name and description are
        /// built from the group, item and sub-item parts.
        /// </summary>
        private bool GetParameterFromXML(ref XDocument doc, OBISitem OBIS, out string Name, out string Description)
        {
            Name = "";
            Description = "";
            foreach (XElement el in doc.Root.Elements())
            {
                if (el.Attribute("ID").Value == OBIS.As)
                {
                    // The first group holding an item with the right C wins, and the lookup
                    // returns from inside these loops.
                    foreach (XElement op in el.Elements())
                    {
                        foreach (XElement ip in op.Elements())
                        {
                            if (ip.Attribute("ID").Value == OBIS.Cs)
                            {
                                string OpName = op.Attribute("Name").Value;
                                string OpDesc = op.Attribute("Description").Value;
                                string IpName = ip.Attribute("Name").Value;
                                string IpDesc = ip.Attribute("Description").Value;
                                // When the item has sub-items and one matches E, the name gains
                                // that sub-item. For example, group P, item Q and sub-item R give
                                // "P.Q.R", or "P.R" when Q's name is empty.
                                if (ip.HasElements)
                                {
                                    foreach (XElement snip in ip.Elements())
                                    {
                                        if (snip.Attribute("ID").Value == OBIS.Es)
                                        {
                                            string SnipName = snip.Attribute("Name").Value;
                                            string SnipDesc = snip.Attribute("Description").Value;
                                            // An empty item name is left out so that the joined
                                            // name has no empty segment.
                                            if (IpName == string.Empty)
                                            {
                                                Name = string.Format("{0}.{1}", OpName, SnipName);
                                                Description = string.Format("{0}.{1}", OpDesc, SnipDesc);
                                            }
                                            else
                                            {
                                                Name = string.Format("{0}.{1}.{2}", OpName, IpName, SnipName);
                                                Description = string.Format("{0}.{1}.{2}", OpDesc, IpDesc, SnipDesc);
                                            }
                                            return true;
                                        }
                                    }
                                }
                                // With no sub-items, or no sub-item matching E, the name is just
                                // "group.item".
                                Name = string.Format("{0}.{1}", OpName, IpName);
                                Description = string.Format("{0}.{1}", OpDesc, IpDesc);
                                return true;
                            }
                        }
                    }
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Looks the full OBIS text up in the extended-code lines, whose fields are
        /// OBIS;Name;Description. The first line that matches wins.
        /// </summary>
        private bool FindInExtended(ref List<string> Codes, OBISitem OBIS, out string Name, out string Description)
        {
            Name = "";
            Description = "";
            foreach (string item in Codes)
            {
                string[] temp = item.Split(';');
                // A matching line with fewer than three fields throws; both callers catch the
                // error and report "not found".
                if (temp[0] == OBIS.Name)
                {
                    Name = temp[1];
                    Description = temp[2];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gives the archive type name and description for a profile OBIS. The extended-code list
        /// is tried first for special C values, and Archives.xml is searched after it; a missing
        /// attribute or any other error returns false.
        /// </summary>
        public bool GetArchiveFromXml(ref XDocument doc, ref List<string> Codes, OBISitem OBIS, out string Name, out string Description)
        {
            try
            {
                Name = "";
                Description = "";
                // C values of 128 and above, and C values 93 and 94, are first looked up in the
                // CSV. If that lookup misses, the XML is still tried.
                if (OBIS.C >= 0x80 || OBIS.C == 0x5D || OBIS.C == 0x5E)
                {
                    if (FindInExtended(ref Codes, OBIS, out Name, out Description))
                        return true;
                }
                foreach (XElement item in doc.Root.Elements())
                {
                    if (item.Attribute("ID").Value == OBIS.As)
                    {
                        foreach (XElement ch in item.Elements())
                        {
                            if (ch.Attribute("ID").Value == OBIS.Cs)
                            {
                                foreach (var elem in ch.Elements())
                                {
                                    // Archives.xml entries are keyed by A and C elements, with D
                                    // and E kept as attributes on the leaf entries.
                                    if (elem.Attribute("Group_D").Value == OBIS.Ds)
                                    {
                                        // An empty Group_E acts as a wildcard, so one entry covers
                                        // every E value for that D.
                                        if (elem.Attribute("Group_E").Value == OBIS.Es || elem.Attribute("Group_E").Value == "")
                                        {
                                            Name = elem.Attribute("Name").Value;
                                            Description = elem.Attribute("Desription").Value;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch
            {
                Name = "";
                Description = "";
                return false;
            }
        }
        /// <summary>
        /// Builds "TypeName.ParameterName" and its description for a non-profile object. Exceptions
        /// from missing XML attributes or short CSV lines are turned into false.
        /// </summary>
        private bool GetParametersTagFromXML(ref XDocument ParameterDoc, ref XDocument TypesDoc, ref List<string> Codes, OBISitem OBIS, out string FullName, out string Description)
        {
            FullName = "";
            Description = "";
            string TypeName = "";
            try
            {
                if (OBIS.C >= 0x80 || OBIS.C == 0x5D || OBIS.C == 0x5E)
                {
                    // For extended C codes, the CSV answer is final: there is no fallback to the
                    // XML files, unlike GetArchiveFromXml.
                    return FindInExtended(ref Codes, OBIS, out FullName, out Description);
                }

                // The type must be found before the parameter; a miss on either returns false, and
                // the object is listed as unknown.
                if (!GetTypeFromXML(ref TypesDoc, OBIS, out TypeName))
                    return false;
                string ParaName;
                if (!GetParameterFromXML(ref ParameterDoc, OBIS, out ParaName, out Description))
                    return false;
                // The description holds only the parameter part, while the name also carries the
                // type prefix.
                FullName = TypeName + "." + ParaName;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Maps a DLMS data type to the type text used in the tag table. Small and signed integers
        /// widen to int32, unsigned ones to uint32, and compound types map to "". Any integer type
        /// with a scale other than 1 becomes "double".
        /// </summary>
        private string ConvertDataType(DataType Type, double Scale = 1)
        {
            string ANS = "";
            switch (Type)
            {
                // Arrays, structures, compact arrays and None give "". These tags keep an empty
                // data type and are never scaled in ReadTags.
                case DataType.Array:
                    ANS = "";
                    break;
                case DataType.BitString:
                    ANS = "string";
                    break;
                case DataType.BCD:
                    ANS = "int32";
                    break;
                case DataType.Boolean:
                    ANS = "bool";
                    break;
                case DataType.CompactArray:
                    ANS = "";
                    break;
                case DataType.DateTime:
                    ANS = "datetime";
                    break;
                case DataType.Date:
                    ANS = "datetime";
                    break;
                case DataType.Enum:
                    ANS = "int32";
                    break;
                case DataType.Float32:
                    ANS = "float";
                    break;
                case DataType.Float64:
                    ANS = "double";
                    break;
                case DataType.Int16:
                    ANS = "int32";
                    break;
                case DataType.Int32:
                    ANS = "int32";
                    break;
                case DataType.Int64:
                    ANS = "int64";
                    break;
                case DataType.Int8:
                    ANS = "int32";
                    break;
                case DataType.None:
                    ANS = "";
                    break;
                case DataType.OctetString:
                    ANS = "string";
                    break;
                case DataType.String:
                    ANS = "string";
                    break;
                case DataType.StringUTF8:
                    ANS = "string";
                    break;
                case DataType.Structure:
                    ANS = "";
                    break;
                case DataType.Time:
                    ANS = "datetime";
                    break;
                case DataType.UInt16:
                    ANS = "uint32";
                    break;
                case DataType.UInt32:
                    ANS = "uint32";
                    break;
                case DataType.UInt64:
                    ANS = "uint64";
                    break;
                case DataType.UInt8:
                    ANS = "uint32";
                    break;
                default:
                    return "";
            }
            // The scale is compared to 1 with a tolerance, so tiny floating-point differences
            // still count as unscaled.
            double eps = 0.0000000001;
            // "uint32" and "uint64" also contain "int". So UInt16 with scale 0.1 gives "double",
            // and with scale 1 it gives "uint32". "float" and "double" are not affected.
            if (ANS.IndexOf("int") >= 0 && Math.Abs(Scale - 1) > eps)
                return "double";
            return ANS;
        }
        #endregion

        /// <summary>
        /// The view model must exist before Window_Loaded runs, because ParcePrf writes the device
        /// caption into it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            WindowComponents = new MainWindowViewModel();
            this.DataContext = WindowComponents;
        }
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #region Ribbon
        /// <summary>
        /// Checks every selected tree node whose tag is still enabled; tags that ReadTagProperties
        /// disabled stay unchecked.
        /// </summary>
        private void Select1_Click(object sender, RoutedEventArgs e)
        {
            var items = this._tree.SelectedItems;
            foreach (var item in items)
            {
                DlmsTag tag = (item as TreeNode).Tag as DlmsTag;
                if (tag != null)
                    if (tag.Enable == true)
                        tag.Check = true;
            }
        }
        /// <summary>
        /// Unchecks the selected nodes whether or not they are enabled.
        /// </summary>
        private void UnSelect_Click(object sender, RoutedEventArgs e)
        {
            var items = this._tree.SelectedItems;
            foreach (var item in items)
            {
                DlmsTag tag = (item as TreeNode).Tag as DlmsTag;
                if (tag != null)
                    tag.Check = false;
            }
        }
        /// <summary>
        /// Handler for Logger.OnLog. It opens, appends to and closes the log file for each message,
        /// in code page 1251.
        /// </summary>
        private void Log(string msg)
        {
            using (StreamWriter sw = new StreamWriter(path, true, Encoding.GetEncoding("Windows-1251")))
            {
                sw.WriteLine(msg);
            }
        }
        /// <summary>
        /// Handler for Logger.OnMessage. It shows the latest message in the status area.
        /// </summary>
        private void Message(string msg)
        {
            WindowComponents.StatusValue = msg;
        }
        /// <summary>
        /// Loads a tag tree from an Excel sheet or a saved object XML file, replacing the current
        /// tree. The file type is chosen by extension; on failure the tree is left empty.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Any running device read is cancelled first, so it cannot touch AllTags while the
            // file loads.
            if (StopToken != null)
                StopToken.Cancel();
            OpenFileDialog dialog = new OpenFileDialog()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Filter = "Dlms Export File (*.xlsx)|*xlsx|Service (*.xml)|*xml",
                Multiselect = false,
                CheckFileExists = true
            };
            if (dialog.ShowDialog() == true)
            {
                // The empty model is bound before AllTags is cleared, so the tree no longer shows
                // nodes that are being removed.
                RegistryModel EmptyModel = new RegistryModel();
                this._tree.Model = EmptyModel;
                AllTags.Clear();
                string extension = System.IO.Path.GetExtension(dialog.FileName);
                // The extension is compared in lower case, so ".XLSX" is also accepted.
                if (extension.ToLower() == ".xlsx")
                {
                    if (!ParceXlsx(dialog.FileName))
                        return;
                }
                else if (extension.ToLower() == ".xml")
                {
                    try
                    {
                        // The XML file is a saved object collection. It goes through the same
                        // naming as a live read, and AddToTable rebinds the tree itself.
                        GXDLMSObjectCollection val = GXDLMSObjectCollection.Load(dialog.FileName);
                        AddToTable(val);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Properties.Resources.MessageUnsupportedFile, Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
                // Rebinding here picks up the rows that ParceXlsx appended; for the XML path it
                // binds the same tree a second time.
                Reg1 = new RegistryModel();
                Reg1.Tags = AllTags;
                this._tree.Model = Reg1;
            }
        }
        /// <summary>
        /// Saves the tree to Excel. If any tags are checked, the user chooses between all tags
        /// (Yes) and only the checked ones (No); otherwise all typed tags are saved.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();
            SaveFileDialog dialog = new SaveFileDialog()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Filter = "Dlms Export File (*.xlsx)|*xlsx",
                CheckFileExists = false
            };
            if (dialog.ShowDialog() == true)
            {
                // Defaults to all tags; it becomes true only when the user answers No.
                bool IsOnlyChecked = false;
                List<DlmsTag> Tags = new List<DlmsTag>();
                // This pass only counts checked tags to decide whether to ask; WriteXlsx collects
                // the list again with its own stamp.
                GetCheckedTags(ref AllTags, StateRead++, ref Tags, true);
                if (Tags.Count > 0)
                {
                    System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
                    System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Asterisk;
                    System.Windows.Forms.MessageBoxDefaultButton defbutton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                    System.Windows.Forms.MessageBoxOptions options = System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly;
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resources.DialogSavingMessage, Properties.Resources.DialogSavingHeader, buttons, icon, defbutton, options);
                    // Yes is the default button and saves every tag; only No limits the save to
                    // checked tags.
                    IsOnlyChecked = result == System.Windows.Forms.DialogResult.No;
                }
                WriteXlsx(dialog.FileName, IsOnlyChecked);
            }
        }
        /// <summary>
        /// Cancels any read, then writes the CSV export, which also empties the tree and closes the
        /// window.
        /// </summary>
        private void Import1_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();
            ImportTag();
        }
        /// <summary>
        /// Opens the help page for this tool and reports when the help cannot be shown.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            if (!HelpApplication.HELP.ShowHelp("dlms_import_tegov.html"))
            {
                System.Windows.MessageBox.Show(Properties.Resources.MessageHelpNotFound);
            }
        }
        /// <summary>
        /// With no tags loaded, the device is read in full. Otherwise the user chooses: Yes reads
        /// in full and replaces the tree, No refreshes scale and unit of the loaded tags, and
        /// Cancel does nothing.
        /// </summary>
        private void ReadDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            if (AllTags.Count > 0)
            {
                System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNoCancel;
                System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Asterisk;
                System.Windows.Forms.MessageBoxDefaultButton defbutton = System.Windows.Forms.MessageBoxDefaultButton.Button3;
                System.Windows.Forms.MessageBoxOptions options = System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly;
                // Cancel is the default button, so pressing Enter makes no change.
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resources.DialogReadingMessage, Properties.Resources.DialogReadingHeader, buttons, icon, defbutton, options);
                if (result == System.Windows.Forms.DialogResult.Cancel)
                    return;
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    // The properties read keeps the loaded tree and only updates scale, unit and
                    // enable flags.
                    ReadTagsTable(true);
                    return;
                }
            }
            // Reached with no tags loaded, or after the user chose Yes.
            ReadFull();
        }
        /// <summary>
        /// Reads the values of the checked tags only.
        /// </summary>
        private void ReadTagsButton_Click(object sender, RoutedEventArgs e)
        {
            ReadTagsTable();
        }
        #endregion

        #region Window behavior
        /// <summary>
        /// Stops status updates and drops the meter session when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Logger.OnMessage -= Message;
            if (reader != null)
            {
                reader.Close();
                reader.Disconnect();
            }
        }
        /// <summary>
        /// Cancels the current read through the shared token; the reader checks it between
        /// requests.
        /// </summary>
        private void StopRead_Click(object sender, RoutedEventArgs e)
        {
            if (StopToken != null)
                StopToken.Cancel();
        }
        /// <summary>
        /// Hooks the logger, starts a fresh log file and builds the device connection from the
        /// settings file. The connection is built after hooking the logger, so its messages reach
        /// the status bar and the log.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.OnMessage += Message;
            Logger.OnLog += Log;
            try
            {
                // The previous log is deleted, so the file only ever holds the current session.
                FileInfo fInfo = new FileInfo(path);
                if (fInfo.Exists)
                    File.Delete(path);
                Log("Started log");
            }
            catch
            {
                System.Windows.MessageBox.Show(Properties.Resources.MessageBoxErrorCreateLog);
            }
            // Failure here is reported by ParcePrf itself; the window stays open with no reader.
            ParcePrf();
        }
        #endregion

        #region Open file

        /// <summary>
        /// Turns an empty Excel cell, which arrives as null, into "".
        /// </summary>
        public string GetCellValue(object Cell)
        {
            if (Cell == null)
                return "";
            return Cell.ToString();
        }

        /// <summary>
        /// Reads tags from the first sheet of a workbook. Columns are found by their header names
        /// in the first eleven cells, all data rows are read as one block, and the tags are
        /// appended to AllTags. It returns false after showing an error.
        /// </summary>
        public bool ParceXlsx(string fileName)
        {
            Excel.Application xlApp = null;
            try
            {
                xlApp = new Excel.Application()
                {
                    Visible = false
                };
                // The workbook is opened read-only, and it is closed without saving below.
                Excel.Workbook wb = xlApp.Workbooks.Open(fileName, ReadOnly: true);
                Excel.Worksheet ws = (Excel.Worksheet)wb.Sheets[1];
                List<string> Headers = new List<string>();
                // Only the first eleven columns are searched for headers and read as data, which
                // matches the layout WriteXlsx produces.
                int MaxColumn = 11;
                for (int i = 1; i <= MaxColumn; i++)
                {
                    Excel.Range cell = (Excel.Range)ws.Cells[1, i];
                    // An empty header cell makes Value2 null; ToString then throws, and the sheet
                    // is rejected through the catch.
                    Headers.Add(cell.Value2.ToString());
                }
                // IndexOf gives a 0-based position, or -1 when the header is missing. Adding 1
                // gives the 1-based column Excel arrays use, with 0 meaning missing.
                int Name = Headers.IndexOf("Name") + 1;
                int DataType = Headers.IndexOf("DataType") + 1;
                int Access = Headers.IndexOf("Access") + 1;
                int Comment = Headers.IndexOf("Comment") + 1;
                int OBIS = Headers.IndexOf("OBIS") + 1;
                int DlmsType = Headers.IndexOf("DlmsType") + 1;
                int Scale = Headers.IndexOf("Scale") + 1;
                int Unit = Headers.IndexOf("Unit") + 1;
                int AttributeIndex = Headers.IndexOf("AttributeIndex") + 1;
                int CaptureObjectOBIS = Headers.IndexOf("CaptureObjectOBIS") + 1;
                int Value = Headers.IndexOf("Value") + 1;
                // All eleven headers must be present; any one missing rejects the file.
                if (Name == 0 || DataType == 0 || Access == 0 || Comment == 0 || OBIS == 0 || DlmsType == 0 || DlmsType == 0
                    || Scale == 0 || AttributeIndex == 0 || CaptureObjectOBIS == 0 || Unit == 0 || Value == 0)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.MessageIncorrentColumn, Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                Excel.Range ColumnCell = (Excel.Range)ws.Cells[2, 1];
                // The last used row of the sheet marks the end of the data block.
                int Row = wb.Sheets[1].Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell).Row;
                Excel.Range RowCell = (Excel.Range)ws.Cells[Row, MaxColumn];
                var Range = ws.Range[ColumnCell, RowCell];
                // Value2 over a multi-cell range returns a 1-based two-dimensional array, so both
                // row and column indexes start at 1.
                object[,] Cells = Range.Value2;
                // The upper bound of a 1-based array equals the row count. Data in rows 2 to 5
                // gives 4, and the loop reads array rows 1 to 4.
                var rowCount = Cells.GetUpperBound(0);

                List<DlmsTag> Tags = new List<DlmsTag>();

                // Each row becomes one tag placed by its dotted name, with the header-derived
                // column numbers indexing the array.
                for (int i = 0; i < rowCount; i++)
                {
                    string name = GetCellValue(Cells[i + 1, Name]);
                    string dataType = GetCellValue(Cells[i + 1, DataType]);
                    string comment = GetCellValue(Cells[i + 1, Comment]);
                    string obis = GetCellValue(Cells[i + 1, OBIS]);
                    string attrIndex = GetCellValue(Cells[i + 1, AttributeIndex]);
                    string dlmsType = GetCellValue(Cells[i + 1, DlmsType]);
                    string scale = GetCellValue(Cells[i + 1, Scale]);
                    string unit = GetCellValue(Cells[i + 1, Unit]);
                    string capture = GetCellValue(Cells[i + 1, CaptureObjectOBIS]);
                    string val = GetCellValue(Cells[i + 1, Value]);
                    // The Access column is located but not carried into the tag.
                    AddElementToTable(name, ref Tags, obis, dataType, dlmsType, scale, unit, attrIndex, capture, comment, val);
                }
                // Tags are added to AllTags, which Open_Click cleared beforehand. The caller binds
                // the tree afterwards.
                foreach (var item in Tags)
                {
                    AllTags.Add(item);
                }
                // The workbook is closed without saving, so the source file is not changed.
                wb.Close(false);
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
            finally
            {
                // Excel is told to quit after both success and failure, so no hidden instance is
                // left running.
                if (xlApp != null)
                    xlApp.Quit();
            }
        }
        #endregion


    }
}
