/*
 * Builds a list of SNMP variables for import. snmptranslate output for the chosen MIB modules is
 * parsed into MainTree, and snmpwalk fills WalkResult with OID/value pairs from the device.
 * Checked tree nodes and picked table cells become rows of dataSet1, snmpget refreshes those rows
 * in portions, and the rows are finally written as a semicolon-separated file. Each tool runs as a
 * child process with redirected streams read on pool threads; a per-run counter hits zero at the
 * second end-of-stream, and the matching On...Ended method, guarded by a lock and a null check on
 * the process field, finishes the run once. Node kind is carried in ImageIndex: ParseNewString
 * sets it, and the check, count, compact and removal logic reads it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.Drawing;

using System.Data;

namespace snmp_import
{
    public class MainForm : RibbonForm
    {
        /// <summary>
        /// Splits a tree line after its indent has been cut off. A folder line such as "system(1)"
        /// yields two tokens (name, number). A leaf line such as " -R-- Integer32 sysUpTime(3)"
        /// yields four (access, type, name, number). ParseNewString chooses the node kind by this
        /// token count.
        /// </summary>
        static readonly string[] NameSeparators = new []{"(", ")", " "};
        /// <summary>
        /// Splits the list after "Index: " on commas and spaces, so "ifIndex, ifType" gives two
        /// index names.
        /// </summary>
        static readonly string[] IndexSeparators = new []{",", " "};
        /// <summary>
        /// Makes the first device read, or a start with an empty address, run one MIB rescan; it is
        /// cleared right after that rescan, so later reads do not repeat it.
        /// </summary>
        bool RunRescanAfterReadFromDevice = true;
        /// <summary>
        /// Null when no argument was given; every tool call then falls back to community "public"
        /// and -v1.
        /// </summary>
        ConfigImport Config;
        string DataPath;
        string ExecPath;
        /// <summary>
        /// Fill for Value cells that have no value and no recorded error; built from the grid's
        /// default style so only the back colour differs.
        /// </summary>
        readonly DataGridViewCellStyle GrayStyle;
        string MibPath;
        /// <summary>
        /// Fill for Value cells of OIDs that snmpget reported as failed; CellFormatting shows the
        /// stored reason text in them.
        /// </summary>
        readonly DataGridViewCellStyle RedStyle;
        /// <summary>
        /// Module name passed to snmptranslate with -m; "ALL" at start, replaced by the module
        /// picked in the combo box or by the one just added.
        /// </summary>
        string SelectedMib = "ALL";
        string StandardMibPath;
        /// <summary>
        /// Counts parsed translate lines for the progress bar, starting at 10; the bar's Maximum
        /// grows in steps of 100 when the count passes it.
        /// </summary>
        int ParseProgress;
        /// <summary>
        /// Non-null only while a translate run is active; OnSnmpTranslateEnded sets it to null, and
        /// the stop handler uses it to tell whether there is something to kill.
        /// </summary>
        Process snmptranslate;
        /// <summary>
        /// Lets only the first caller of OnSnmpTranslateEnded finish the tree, whether that caller
        /// is the second stream end or the stop handler.
        /// </summary>
        readonly object locker = new object();
        /// <summary>
        /// Maps a table node's text to the index column names read from its "Index:" line.
        /// ParseNewString uses it to give index columns image 4 and other columns image 6. Entries
        /// are keyed by text, so two tables with the same name share one list.
        /// </summary>
        readonly Dictionary<string, List<string>> Keys = new Dictionary<string, List<string>>();
        /// <summary>
        /// Full path of the MIB copied last; AddMibModuleName selects that module when the rescan
        /// lists it again.
        /// </summary>
        string LastAddedMib = "";
        /// <summary>
        /// Maps an indent level to the node collection that receives the next line at that level.
        /// After each added node, level + 1 is pointed at that node's children, so a deeper line
        /// lands under the most recent node one level up.
        /// </summary>
        Dictionary<int, TreeNodeCollection> NodesForLevel;
        /// <summary>
        /// Most recent node made from a two-token line; an "Index:" line turns this node into a
        /// table row (image 3) and its parent into a table (image 2).
        /// </summary>
        TreeNode LastNode;
        /// <summary>
        /// Set while code selects an item in SelectMibCB, so the click handler does not start
        /// another translate run.
        /// </summary>
        bool SelectMibCBBlocked;
        /// <summary>
        /// One-second UI timer that ends a walk when no output line has arrived for WalkTimeout
        /// seconds.
        /// </summary>
        readonly Timer walkWatchdog = new Timer();
        /// <summary>
        /// Node whose AfterCheck started the current check cascade; null between cascades. Only
        /// that outermost call restores the grid binding and the tree state at its end.
        /// </summary>
        TreeNode firstNode;
        /// <summary>
        /// Maps an OID without its leading dot to its value text. Written by walk and get output,
        /// read by tree colouring, the table dialog and ProcessNode. Cleared only when a new walk
        /// starts, so snmpget values add to it.
        /// </summary>
        readonly Dictionary<string, string> WalkResult = new Dictionary<string, string>();
        /// <summary>
        /// Makes MainTree_BeforeCheck return at once, so code-driven unchecking neither opens the
        /// table dialog nor shows the size warning.
        /// </summary>
        bool BlockTableSelect;
        /// <summary>
        /// Makes MainTree_AfterCheck return at once, so a code change to a parent's or node's check
        /// box does not cascade to its children or touch the grid rows.
        /// </summary>
        bool AfterCheckBlocked;
        /// <summary>
        /// Set during the right-click bulk toggle, which disables and re-enables the tree itself;
        /// it keeps each per-node AfterCheck from doing the same mid-loop.
        /// </summary>
        bool AfterCheckMainTreeDisableBlocked;
        Process snmpwalk;
        /// <summary>
        /// Lets only the first of the stream ends, the watchdog or the stop handler finish a walk.
        /// </summary>
        readonly object walkLocker = new object();
        /// <summary>
        /// True from walk start to OnWalkEnded; SetReadEnable keeps the read button disabled
        /// meanwhile.
        /// </summary>
        bool WalkInProgress;
        int WalkProgress;
        /// <summary>
        /// Set by a "Timeout" line on stderr or by the watchdog; the walk's UI completion shows
        /// TimeoutWarning when it is set.
        /// </summary>
        bool TimeoutDetected;
        /// <summary>
        /// Time of the last walk output line on either stream; the watchdog measures silence from
        /// here.
        /// </summary>
        DateTime LastWalkDataArrivedDT;
        /// <summary>
        /// Number of OIDs passed to one snmpget call; chosen from NumElementsCMS and starting at 1.
        /// </summary>
        int PortionSize = 1;
        /// <summary>
        /// Seconds without walk output before the watchdog kills snmpwalk.
        /// </summary>
        const int WalkTimeout = 10;
        Process snmpget;
        readonly object lockerGet = new object();
        /// <summary>
        /// Text inside the parentheses of the last "Reason: (" line, kept until the following
        /// "Failed object: " line assigns it to an OID.
        /// </summary>
        string Reason = "";
        /// <summary>
        /// Set by a "Timeout:" line or a failed snmpget start; DoWork stops after the current
        /// portion when it is set, and resets it before each portion.
        /// </summary>
        bool TimeoutGet;
        /// <summary>
        /// Maps a failed OID to its reason; cleared at the start of each table read, so red cells
        /// only show errors from the latest read.
        /// </summary>
        readonly Dictionary<string, string> ErrorReasons = new Dictionary<string, string>();
        /// <summary>
        /// Two-step state across snmpget stderr lines: "Error in packet" arms WaitReason, a
        /// matching reason line arms WaitOid, and the next line is checked for the failed OID.
        /// </summary>
        bool WaitReason, WaitOid;
        /// <summary>
        /// Matches of the current search text in depth-first tree order; LookupNodesIndex points at
        /// the selected one.
        /// </summary>
        readonly List<TreeNode> LookupNodesList = new List<TreeNode>();
        int LookupNodesFound;
        int LookupNodesIndex;
        /// <summary>
        /// Tool output and argument lines of the current session, shown by LogForm and scanned for
        /// translate errors; every access takes lock(Log) because stream threads append to it.
        /// </summary>
        readonly List<string> Log = new List<string>();
        /// <summary>
        /// Set by the stop handler. Translate callbacks and the tree passes check it and return
        /// early, and RefreshButton_Click resets it before a new run.
        /// </summary>
        bool BreakTranslate;
        /// <summary>
        /// Output streams of each tool run still open; the run ends when both have ended.
        /// </summary>
        int TranslateStreams, WalkStreams, GetStreams;

        /// <summary>
        /// InitializeComponent must come first, since CorrectTreeImages reads the image list and
        /// the styles copy MainDGV's default style that it creates.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            CorrectTreeImages();
            Ribbon.Minimized = false;

            RedStyle = new DataGridViewCellStyle(MainDGV.DefaultCellStyle);
            RedStyle.BackColor = Color.Salmon;

            GrayStyle = new DataGridViewCellStyle(MainDGV.DefaultCellStyle);
            GrayStyle.BackColor = Color.Gray;
        }

        /// <summary>
        /// Replaces the tree's image list with 22x16 copies of each image, drawn 6 pixels from the
        /// left edge. The copies are added under the same keys, in the order
        /// MainTreeImageList.Images.Keys enumerates them.
        /// </summary>
        void CorrectTreeImages()
        {
            var o = new Point(6, 0);
            var sz = new Size(22, 16);
            MainTree.ImageList = new ImageList();
            MainTree.ImageList.ImageSize = sz;
            foreach (string key in MainTreeImageList.Images.Keys)
            {
                var bmp = new Bitmap(sz.Width, sz.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.DrawImage(MainTreeImageList.Images[key], o);
                g.Dispose();
                MainTree.ImageList.Images.Add(key, bmp);
            }
        }

        /// <summary>
        /// Arguments are parsed before the device read because the walk reads Config and the
        /// address box. With an empty address, ReadFromDeviceRB_Click rescans the MIBs instead.
        /// </summary>
        void MainForm_Load(object sender, EventArgs e)
        {
            Theme.ColorTable = new InstRibbonTheme();
            ParseProgramArgs();
            SetColumnNames();
            ReadFromDeviceRB_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Lets the name column fill the leftover width when all columns fit, and size to its
        /// content otherwise. Example: widths 100+60+40+150+80 = 430 in a 500-pixel grid gives
        /// Fill; in a 400-pixel grid it gives AllCells and the grid scrolls.
        /// </summary>
        void CorrectFirstColumnWidth()
        {
            int w = 0;
            foreach (DataGridViewColumn col in MainDGV.Columns)
            {
                w += col.Width;
            }
            if (w<MainDGV.Width)
            {
                MainDGV.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            else
            {
                MainDGV.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            MainDGV.ClearSelection();
            MainDGV.Invalidate();
        }

        void MainDGV_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Column 4 is the Value column. A DBNull there means no value has arrived: a recorded
            // error reason is shown in red, otherwise a gray placeholder text. The OID used for
            // the lookup is read from column 3 of the same row.
            if (e.ColumnIndex == 4)
            {
                if (e.Value == DBNull.Value)
                {
                    string oid = MainDGV.Rows[e.RowIndex].Cells[3].Value.ToString();
                    if (ErrorReasons.ContainsKey(oid))
                    {
                        e.Value = ErrorReasons[oid];
                        e.CellStyle = RedStyle;
                    }
                    else
                    {
                        e.Value = Properties.Resources.NoValue;
                        e.CellStyle = GrayStyle;
                    }
                }
                else
                {
                    e.CellStyle = MainDGV.DefaultCellStyle;
                }
            }
        }

        /// <summary>
        /// A right click on a child node sets it and every later sibling to the opposite of the
        /// clicked node's current check state. Example: siblings A, B, C, D with B unchecked,
        /// right-click on B, and B, C, D become checked while A is untouched. Table-kind images 2,
        /// 3, 4 and 6 are skipped. Each assignment raises AfterCheck, which adds or removes the
        /// grid rows.
        /// </summary>
        void MainTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode p = e.Node.Parent;
                if (p != null)
                {
                    bool check = e.Node.Checked;
                    AfterCheckMainTreeDisableBlocked = true;
                    MainTree.Enabled = false;
                    for (int i = p.Nodes.IndexOf(e.Node); i < p.Nodes.Count; i++)
                    {
                        var n = p.Nodes[i];
                        if (n.ImageIndex != 2 && n.ImageIndex != 3 && n.ImageIndex != 4 && n.ImageIndex != 6)
                        {
                            n.Checked = !check;
                        }
                    }
                    AfterCheckMainTreeDisableBlocked = false;
                    MainTree.Enabled = true;
                    MainDGV.Invalidate();
                }
            }
        }

        /// <summary>
        /// Both MIB folders must exist, otherwise the program exits with code 1. The paths reach
        /// the Net-SNMP tools with forward slashes, joined by the path separator in the -M
        /// argument. The first program argument names a JSON device configuration. If it cannot be
        /// parsed, Config stays null and the tools run with community "public" and -v1.
        /// </summary>
        void ParseProgramArgs()
        {
            ExecPath = Path.GetDirectoryName(Application.ExecutablePath);
            // All tool runs use this folder as working directory; the two MIB folders lie under
            // it.
            DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AlvaVio\Multi-Protocol MasterOPC Server\SERVERIMPORT\SNMP");
            MibPath = Path.Combine(DataPath, "mibs");
            if (!Directory.Exists(MibPath))
            {
                MessageBox.Show("Mib Files Path : " + MibPath + "\nNot Found !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(1);
            }
            StandardMibPath = Path.Combine(MibPath, "standard");
            if (!Directory.Exists(StandardMibPath))
            {
                MessageBox.Show("Standard Mib Files Path : " + StandardMibPath + "\nNot Found !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(1);
            }
            // Forward slashes are used in the -M argument of every tool; the existence checks
            // above already ran on the backslash form.
            MibPath = MibPath.Replace("\\", "/");
            StandardMibPath = StandardMibPath.Replace("\\", "/");
            if (Program.Args.Length > 0)
            {
                try
                {
                    // The whole file is read as text and parsed from a rewound memory stream.
                    var ms = StringToStream(ReadStringFromFile(Program.Args[0]));
                    var deser = new DataContractJsonSerializer(typeof(ConfigImport));
                    Config = (ConfigImport)deser.ReadObject(ms);
                    // Set after deserialization, so the configuration records the path it was
                    // loaded from.
                    Config.DeviceConfigPath = Program.Args[0];
                    // The host name from the configuration fills the address box that every walk
                    // and get uses.
                    IpRTP.TextBoxText = Config.Properties.hostname;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ParseProgramArgs");
                }
            }
            // The label shows the starting portion size before any menu choice.
            PortionSizeLabel.Text = PortionSize.ToString();
        }

        /// <summary>
        /// StreamWriter writes UTF-8 by default; the position is reset to 0 so the serializer reads
        /// from the start. The writer is left undisposed because disposing it would also close the
        /// returned stream.
        /// </summary>
        static MemoryStream StringToStream(string jsonString)
        {
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms);
            sw.Write(jsonString);
            sw.Flush();
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// The using block closes the file after the reader has read it all; the encoding is
        /// whatever StreamReader detects, UTF-8 by default.
        /// </summary>
        static string ReadStringFromFile(string configPath)
        {
            using (FileStream fstream = File.Open(configPath, FileMode.Open))
            {
                return new StreamReader(fstream).ReadToEnd();
            }
        }

        /// <summary>
        /// Quotes one value so the child process's command-line parser reads it back unchanged.
        /// Backslashes stay literal unless they come before a quote or the closing quote: then they
        /// are doubled, and a quote gets one more. Example: a\"b becomes "a\\\"b", and C:\dir\
        /// becomes "C:\dir\\". A null value converts to "" and becomes "".
        /// </summary>
        static string QuoteArgument(object value)
        {
            string v = Convert.ToString(value);
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in v)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before an embedded quote are doubled, plus one that escapes the
                    // quote itself.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes not followed by a quote pass through as they are.
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled, so the last one cannot escape the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Masks the community and both SNMPv3 passwords in an argument string before it is logged.
        /// The match uses QuoteArgument, exactly as the arguments were built, so a secret is found
        /// only in its quoted form. Empty or null secrets are skipped.
        /// </summary>
        string HideSecrets(string args)
        {
            if (Config != null)
            {
                foreach (object o in new object[] {Config.Properties.community, Config.Properties.pswaut, Config.Properties.pswshifr})
                {
                    string secret = Convert.ToString(o);
                    if (secret != "")
                    {
                        args = args.Replace(QuoteArgument(secret), "\"***\"");
                    }
                }
            }
            return args;
        }

        void SetColumnNames()
        {
            // Column 3 (OID) is not renamed and keeps its designer header.
            MainDGV.Columns[0].HeaderText = Properties.Resources.Column0;
            MainDGV.Columns[1].HeaderText = Properties.Resources.Column1;
            MainDGV.Columns[2].HeaderText = Properties.Resources.Column2;
            MainDGV.Columns[4].HeaderText = Properties.Resources.Column3;
        }

        /// <summary>
        /// Rebuilds the module list: "ALL" with an empty file name first, then each file directly
        /// in MibPath whose text declares a module. EnumerateFiles does not descend into
        /// subfolders, so the standard folder's files are not listed. A stop request leaves the
        /// list half built.
        /// </summary>
        void ScanMibs()
        {
            SelectMibCB.DropDownItems.Clear();
            AddMibModuleName("ALL", "");
            foreach (string fname in Directory.EnumerateFiles(MibPath))
            {
                if (BreakTranslate)
                {
                    return;
                }
                string mname = GetMibModuleName(fname);
                if (mname != "")
                {
                    AddMibModuleName(mname, fname);
                }
            }
        }

        /// <summary>
        /// The first item added sets the combo box text. A later item whose path equals
        /// LastAddedMib is selected and becomes SelectedMib, with SelectMibCBBlocked set so this
        /// selection starts no translate run.
        /// </summary>
        void AddMibModuleName(string mname, string fname)
        {
            var l = new RibbonLabel {Text = mname, Tag = fname};
            SelectMibCB.DropDownItems.Add(l);
            if (SelectMibCB.DropDownItems.Count == 1)
            {
                SelectMibCB.TextBoxText = SelectMibCB.DropDownItems[0].Text;
            }
            else
            {
                if (fname == LastAddedMib)
                {
                    SelectMibCBBlocked = true;
                    SelectMibCB.SelectedItem = l;
                    SelectedMib = mname;
                    SelectMibCBBlocked = false;
                }
            }
        }

        /// <summary>
        /// Returns the first token of the first line whose space-separated tokens are NAME,
        /// DEFINITIONS, ::=, BEGIN, or "" when no line matches; such files are left out of the
        /// list. Runs of spaces are allowed because empty tokens are removed.
        /// </summary>
        string GetMibModuleName(string fname)
        {
            foreach (string line in File.ReadAllLines(fname))
            {
                //MIB-2-INFO-MIB-100012365 DEFINITIONS ::= BEGIN
                if (line.Contains("DEFINITIONS") && line.Contains("::=") && line.Contains("BEGIN"))
                {
                    var pp = line.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    if (pp.Length >= 4 &&
                        pp[1] == "DEFINITIONS" &&
                        pp[2] == "::=" &&
                        pp[3] == "BEGIN")
                    {
                        return pp[0];
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Re-translates only when the grid is empty or the user agrees to clear it. BeginUpdate
        /// here pairs with the EndUpdate in OnSnmpTranslateEnded, so the tree does not redraw for
        /// every parsed line.
        /// </summary>
        void RefreshButton_Click(object sender, EventArgs e)
        {
            if (ClearMainDGV())
            {
                MainTree.Enabled = false;
                BreakTranslate = false;
                ReadFromDeviceTSSL.Text = Properties.Resources.ParseMibs;
                ProcessTSPB.Visible = true;
                ParseProgress = 10;
                ProcessTSPB.Value = ParseProgress;
                MainTree.BeginUpdate();
                StartSnmptranslate();
            }
        }

        /// <summary>
        /// Returns true when there are no rows or the user confirms that the rows may be dropped;
        /// false leaves the rows and tells the caller to abort.
        /// </summary>
        bool ClearMainDGV()
        {
            if (MainDGV.Rows.Count == 0)
            {
                return true;
            }
            var res = MessageBox.Show(Properties.Resources.ClearMainDGVText, Properties.Resources.ClearMainDGVCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == DialogResult.Yes)
            {
                dataSet1.Tables[0].Rows.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts snmptranslate over both MIB folders, joined by the path separator in -M, for the
        /// selected module. -Tp prints the indented tree that ParseNewString reads line by line.
        /// The old tree and the level map are reset first, so the new lines build from the roots.
        /// </summary>
        void StartSnmptranslate()
        {
            MainTree.Nodes.Clear();
            InitNodesForLevel();
            snmptranslate = new Process();
            snmptranslate.StartInfo.FileName = Path.Combine(ExecPath, "snmptranslate.exe");
            snmptranslate.StartInfo.Arguments = " -M \"" + MibPath + "\"" + Path.PathSeparator + "\"" + StandardMibPath + "\" -m " + QuoteArgument(SelectedMib) + " -Pu -Tp -Td";
            snmptranslate.StartInfo.WorkingDirectory = DataPath;
            snmptranslate.StartInfo.UseShellExecute = false;
            snmptranslate.StartInfo.RedirectStandardOutput = true;
            snmptranslate.StartInfo.RedirectStandardError = true;
            snmptranslate.StartInfo.CreateNoWindow = true;
            snmptranslate.EnableRaisingEvents = true;
            snmptranslate.OutputDataReceived += Snmptranslate_OutputDataReceived;
            snmptranslate.ErrorDataReceived += Snmptranslate_ErrorDataReceived;
            try
            {
                if (snmptranslate.Start())
                {
                    // Set before the reads begin, because the end-of-stream callbacks that
                    // decrement it can only fire after BeginOutputReadLine and BeginErrorReadLine.
                    TranslateStreams = 2;
                    AddToLog("------------------ snmptranslate -----------------------");
                    AddToLog(snmptranslate.StartInfo.Arguments);
                    snmptranslate.BeginOutputReadLine();
                    snmptranslate.BeginErrorReadLine();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Properties.Resources.TranslateRunError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null line is the end of stderr. The parse finishes when both streams have ended, and
        /// OnSnmpTranslateEnded does its work only once.
        /// </summary>
        void Snmptranslate_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (BreakTranslate)
            {
                return;
            }
            if (e.Data != null)
            {
                // Stderr lines go only to the log, where AnalyseLogForTranslateError later
                // searches for error prefixes.
                AddToLog(e.Data);
            }
            else if (System.Threading.Interlocked.Decrement(ref TranslateStreams) == 0)
            {
                OnSnmpTranslateEnded();
            }
        }

        #region Ribbon

        /// <summary>
        /// Repeats passes until one removes nothing, because removing an empty folder can leave its
        /// parent empty. Example: root a whose only child b has no children. Pass 1 removes b, pass
        /// 2 removes the now empty a, and pass 3 finds nothing.
        /// </summary>
        void RemoveEmptyFolders()
        {
            bool repeat = true;
            while (repeat)
            {
                repeat = RemoveEmptyFolders(MainTree.Nodes);
            }
        }

        /// <summary>
        /// Walks the whole tree, setting each tagged node's tooltip to its OID, plus type and
        /// access when the type is known. It marks nodes with walked values green through
        /// CheckValuePresents, and switches a writable node still showing image 1 to image 7.
        /// </summary>
        void SetTooltipsInTree(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (BreakTranslate)
                {
                    return;
                }
                if (n.Tag != null)
                {
                    var tag = n.Tag as TreeNodeTag;
                    if (tag != null)
                    {
                        n.ToolTipText = tag.Oid;
                        CheckValuePresents(n, tag);
                        if (tag.Type != "")
                        {
                            n.ToolTipText += " ("+tag.Type+", "+(tag.Writable?"RW":"R")+")";
                            if (tag.Writable && n.ImageIndex == 1)
                            {
                                n.ImageIndex = n.SelectedImageIndex = 7;
                            }
                        }
                    }
                }
                SetTooltipsInTree(n.Nodes);
            }
        }

        /// <summary>
        /// Scans every WalkResult key for the node's OID followed by a dot. The dot keeps
        /// 1.3.6.1.2.1.1 from matching 1.3.6.1.2.1.10.x. The cost grows with tree size times walk
        /// size.
        /// </summary>
        void CheckValuePresents(TreeNode n, TreeNodeTag nt)
        {
            string oid = nt.Oid + ".";
            foreach (var w in WalkResult)
            {
                if (w.Key.StartsWith(oid))
                {
                    NodeHasValue(n);
                    return;
                }
            }
        }

        /// <summary>
        /// Colours the node and each of its ancestors, so a folder shows green when anything below
        /// it has a value.
        /// </summary>
        static void NodeHasValue(TreeNode n)
        {
            n.ForeColor = Color.Green;
            if (n.Parent != null)
            {
                NodeHasValue(n.Parent);
            }
        }

        void Snmptranslate_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (BreakTranslate)
            {
                return;
            }
            if (e.Data != null)
            {
                string s = e.Data;
                // Parsing runs on the UI thread because it adds tree nodes; Invoke blocks this
                // reader thread until the line is handled, so lines are parsed in output order.
                Invoke(new MethodInvoker(
                                  () =>
                                  {
                                      ParseNewString(s);
                                      ParseProgress++;
                                      if (ParseProgress > ProcessTSPB.Maximum)
                                      {
                                          ProcessTSPB.Maximum += 100;
                                      }
                                      ProcessTSPB.Value = ParseProgress;
                                  }));
            }
            else if (System.Threading.Interlocked.Decrement(ref TranslateStreams) == 0)
            {
                OnSnmpTranslateEnded();
            }
        }

        /// <summary>
        /// Unhooks the handlers and clears the process field under the lock, so a second caller
        /// finds null and does nothing. Empty folders are removed before compaction, and tooltips
        /// are set after it, so they show the OIDs of merged nodes. When called from the stop
        /// handler on the UI thread, Invoke runs these steps at once.
        /// </summary>
        void OnSnmpTranslateEnded()
        {
            lock (locker)
            {
                if (snmptranslate != null)
                {
                    snmptranslate.OutputDataReceived -= Snmptranslate_OutputDataReceived;
                    snmptranslate.ErrorDataReceived -= Snmptranslate_ErrorDataReceived;
                    snmptranslate = null;
                    Invoke(new MethodInvoker(
                                       () =>
                                       {
                                           RemoveEmptyFolders();
                                           if (CompactTreeCB.Checked)
                                           {
                                               CompactTree();
                                           }
                                           foreach (TreeNode n in MainTree.Nodes)
                                           {
                                               n.Expand();
                                           }
                                           SetTooltipsInTree(MainTree.Nodes);
                                           MainTree.EndUpdate();
                                           MainTree.Enabled = true;
                                           MainTree.Refresh();
                                           ProcessTSPB.Visible = false;
                                           // The log is checked only after the tree is visible, so
                                           // the user sees the result next to the warning.
                                           AnalyseLogForTranslateError();
                                       }));
                }
            }
        }

        /// <summary>
        /// Any log line starting with one of the four prefixes counts as a translate error. With an
        /// empty tree it is shown as an error, otherwise as a warning. Answering Yes opens the log
        /// window.
        /// </summary>
        void AnalyseLogForTranslateError()
        {
            bool translateError = false;
            lock (Log)
            {
                foreach (string line in Log)
                {
                    if (line.StartsWith("Cannot adopt OID") ||
                        line.StartsWith("Undefined identifier") ||
                        line.StartsWith("Unlinked OID") ||
                        line.StartsWith("Did not find"))
                    {
                        translateError = true;
                        break;
                    }
                }
            }
            if (translateError)
            {
                if (MainTree.Nodes.Count == 0)
                {
                    // Literal backslash-n sequences in the resource text become line breaks.
                    if (MessageBox.Show(Properties.Resources.TranslateErrorText.Replace("\\n", "\n"), Properties.Resources.TranslateErrorCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        WalkLogRB_Click(null, EventArgs.Empty);
                    }
                }
                else if (MessageBox.Show(Properties.Resources.TranslateWarningText.Replace("\\n", "\n"), Properties.Resources.TranslateWarningCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    WalkLogRB_Click(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Level 1 always means the root collection. Keys is cleared so index names from an earlier
        /// run cannot mark columns of the new tree.
        /// </summary>
        void InitNodesForLevel()
        {
            NodesForLevel = new Dictionary<int, TreeNodeCollection>();
            NodesForLevel[1] = MainTree.Nodes;
            Keys.Clear();
        }

        /// <summary>
        /// Turns one snmptranslate line into a node. Example: "   +--system(1)" has level 2 and
        /// tokens "system", "1", so a folder node is added to NodesForLevel[2] with OID parent +
        /// ".1". "|  |  +-- -RW- INTEGER ifAdminStatus(7)" has level 3 and four tokens, so a
        /// writable leaf "ifAdminStatus" with type INTEGER is added to NodesForLevel[3]. Lines with
        /// other token counts add nothing.
        /// </summary>
        void ParseNewString(string s)
        {
            if (s.Contains("+--"))
            {
                int lev = CountLevel(s);
                // Each indent group is three characters wide, so lev * 3 skips the indent, "+--"
                // included.
                string[] varr = s.Substring(lev * 3).Split(NameSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (varr.Length == 2)
                {
                    // Requires NodesForLevel[lev] to exist: a line may be at most one level deeper
                    // than the node before it.
                    LastNode = NodesForLevel[lev].Add(varr[0]);
                    LastNode.Tag = new TreeNodeTag("", FormOID(LastNode, varr[1]), false);
                    if (LastNode.Parent != null)
                    {
                        // A folder-style node under a scalar inherits the parent's image 1 or 7;
                        // under anything else it starts as folder image 0.
                        if (LastNode.Parent.ImageIndex == 1)
                        {
                            LastNode.SelectedImageIndex = LastNode.ImageIndex = 1;
                        }
                        else if (LastNode.Parent.ImageIndex == 7)
                        {
                            LastNode.SelectedImageIndex = LastNode.ImageIndex = 7;
                        }
                        else
                        {
                            LastNode.SelectedImageIndex = LastNode.ImageIndex = 0;
                        }
                    }
                    else
                    {
                        LastNode.SelectedImageIndex = LastNode.ImageIndex = 0;
                    }
                    NodesForLevel[lev + 1] = LastNode.Nodes;
                }
                else if (varr.Length == 4)
                {
                    // Tokens are access, type, name and number; the node is writable when the
                    // access token contains "W".
                    var scalar = NodesForLevel[lev].Add(varr[2]);
                    scalar.Tag = new TreeNodeTag(varr[1], FormOID(scalar, varr[3]), varr[0].Contains("W"));
                    // A leaf whose grandparent was marked as a table by an "Index:" line becomes a
                    // table column: image 4 when its name is one of that table's index names,
                    // image 6 otherwise. Any other leaf is a plain scalar with image 1.
                    if (scalar.Parent != null && scalar.Parent.Parent != null && Keys.ContainsKey(scalar.Parent.Parent.Text))
                    {
                        if (Keys[scalar.Parent.Parent.Text].Contains(varr[2]))
                        {
                            scalar.SelectedImageIndex = scalar.ImageIndex = 4;
                        }
                        else
                        {
                            scalar.SelectedImageIndex = scalar.ImageIndex = 6;
                        }
                    }
                    else
                    {
                        scalar.SelectedImageIndex = scalar.ImageIndex = 1;
                    }
                    NodesForLevel[lev + 1] = scalar.Nodes;
                }
            }
            else if (s.Contains("Index: "))
            {
                if (LastNode != null)
                {
                    LastNode.SelectedImageIndex = LastNode.ImageIndex = 3;
                    var p = LastNode.Parent;
                    if (p != null)
                    {
                        p.SelectedImageIndex = p.ImageIndex = 2;
                        string[] varr = s.Substring(s.IndexOf("Index: ") + 7).Split(IndexSeparators, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < varr.Length; i++)
                        {
                            string index = varr[i];
                            if (!Keys.ContainsKey(p.Text))
                            {
                                Keys[p.Text] = new List<string>();
                            }
                            if (!Keys[p.Text].Contains(index))
                            {
                                Keys[p.Text].Add(index);
                            }
                        }
                    }
                }
            }
        }

        string FormOID(TreeNode n, string v)
        {
            if (n.Parent != null && n.Parent.Tag != null)
            {
                var tag = n.Parent.Tag as TreeNodeTag;
                if (tag != null)
                {
                    return tag.Oid + "." + v;
                }
            }
            return v;
        }

        /// <summary>
        /// Counts leading three-character groups that are "   ", "+--" or "|  ". Example: "|
        /// +--sysDescr" gives 2, and "+-- -R-- Integer32 x(3)" gives 1, because " -R" matches no
        /// group.
        /// </summary>
        int CountLevel(string s)
        {
            int tabCount = 0;
            int c = 0;
            while (true)
            {
                string s1 = s.Substring(c);
                if (s1.StartsWith("   ") ||
                    s1.StartsWith("+--") ||
                    s1.StartsWith("|  "))
                {
                    tabCount++;
                    c += 3;
                    continue;
                }
                break;
            }
            return tabCount;
        }

        /// <summary>
        /// Handles folders (0) and unknown nodes (5) that have no children. While HideUnknownCB is
        /// unchecked they stay, grayed as image 5. Otherwise they are removed, and true is returned
        /// so the caller runs another pass. The index steps back after RemoveAt so the next sibling
        /// is not skipped.
        /// </summary>
        bool RemoveEmptyFolders(TreeNodeCollection nodes)
        {
            bool r = false;
            for (int i = 0; i < nodes.Count; i++)
            {
                if (BreakTranslate)
                {
                    break;
                }
                if (nodes[i].ImageIndex == 0 || nodes[i].ImageIndex == 5)
                {
                    if (nodes[i].Nodes.Count == 0)
                    {
                        if (nodes[i].Nodes.Count == 0 && !(HideUnknownCB.Checked))
                        {
                            nodes[i].ImageIndex = nodes[i].SelectedImageIndex = 5;
                            nodes[i].ForeColor = Color.Silver;
                            continue;
                        }
                        nodes.RemoveAt(i);
                        i--;
                        r = true;
                        continue;
                    }
                }
                r |= RemoveEmptyFolders(nodes[i].Nodes);
            }
            return r;
        }

        /// <summary>
        /// Collapses chains of single-child folders, starting from each root.
        /// </summary>
        void CompactTree()
        {
            foreach (TreeNode n in MainTree.Nodes)
            {
                CompactTree(n);
            }
        }

        /// <summary>
        /// A folder (image 0) that is its parent's only child is merged into the parent. The
        /// parent's text gains "." plus the child's name, the parent takes the child's OID, and the
        /// child's children move up to the parent. Recursing into the moved children merges longer
        /// chains too: iso, org, dod, internet with one child each become "iso.org.dod.internet".
        /// Root nodes have no parent and are never merged away.
        /// </summary>
        void CompactTree(TreeNode n)
        {
            if (n.Parent != null && n.ImageIndex == 0)
            {
                if (n.Parent.Nodes.Count == 1)
                {
                    n.Parent.Text += "." + n.Text;
                    (n.Parent.Tag as TreeNodeTag).Oid = (n.Tag as TreeNodeTag).Oid;
                    var p = n.Parent;
                    n.Parent.Nodes.Clear();
                    foreach (TreeNode k in n.Nodes)
                    {
                        p.Nodes.Add(k);
                    }
                    foreach (TreeNode k in p.Nodes)
                    {
                        if (BreakTranslate)
                        {
                            return;
                        }
                        CompactTree(k);
                    }
                }
                else
                {
                    foreach (TreeNode t in n.Nodes)
                    {
                        if (BreakTranslate)
                        {
                            return;
                        }
                        CompactTree(t);
                    }
                }
            }
            else
            {
                foreach (TreeNode t in n.Nodes)
                {
                    if (BreakTranslate)
                    {
                        return;
                    }
                    CompactTree(t);
                }
            }
        }

        /// <summary>
        /// Hiding can be applied to the current tree, but showing needs a full re-translate,
        /// because removed nodes no longer exist.
        /// </summary>
        void ShowUnknownCB_CheckedChanged(object sender, EventArgs e)
        {
            if (HideUnknownCB.Checked)
            {
                RemoveEmptyFolders();
            }
            else
            {
                RefreshButton_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compaction is applied in place. Undoing it needs a re-translate, because merged nodes
        /// have lost their separate names and OIDs.
        /// </summary>
        void CompactTreeCB_CheckedChanged(object sender, EventArgs e)
        {
            if (CompactTreeCB.Checked)
            {
                CompactTree();
            }
            else
            {
                RefreshButton_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// MainTree.Enabled serves as the busy flag for the whole form: every change is copied to
        /// the ribbon controls, and Import is enabled only while rows exist.
        /// </summary>
        void MainTree_EnabledChanged(object sender, EventArgs e)
        {
            DeviceRP.Enabled = MainTree.Enabled;
            ReadTableRibbonButton.Enabled = ReadTableButton.Enabled;
            RescanMibsRB.Enabled = MainTree.Enabled;
            HideUnknownCB.Enabled = MainTree.Enabled;
            CompactTreeCB.Enabled = MainTree.Enabled;
            SelectMibCB.Enabled = MainTree.Enabled;
            AddMibRB.Enabled = MainTree.Enabled;
            RemoveMibRB.Enabled = MainTree.Enabled;
            ImportRB.Enabled = MainDGV.Rows.Count > 0;
            SetReadEnable();
            Ribbon.Invalidate();
        }

        /// <summary>
        /// Picking a module clears the log and re-translates with only that module; ignored while
        /// code itself is selecting an item.
        /// </summary>
        void SelectMibCB_DropDownItemClicked(object sender, RibbonItemEventArgs e)
        {
            if (SelectMibCBBlocked)
            {
                return;
            }
            ClearLog();
            SelectedMib = e.Item.Text;
            RefreshButton_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Copies each chosen file into MibPath under its own name; File.Copy refuses an existing
        /// name, and that error is shown per file. LastAddedMib is set before the copy, so it names
        /// the last file tried. The rescan runs only when at least one copy succeeded.
        /// </summary>
        void AddMibRB_Click(object sender, EventArgs e)
        {
            bool imported = false;
            var dialog = new OpenFileDialog
            {
                    Title = Properties.Resources.SelectMib,
                    Filter = "mib files(*.mib)|*.mib|text files(*.txt)|*.txt|all files(*.*)|*.*",
                    CheckFileExists = true,
                    CheckPathExists = true
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ClearLog();
                foreach (string s in dialog.FileNames)
                {
                    try
                    {
                        LastAddedMib = Path.Combine(MibPath, Path.GetFileName(s));
                        File.Copy(s, LastAddedMib);
                        imported = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Properties.Resources.CantCopy, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            if (imported)
            {
                RescanMibsRB_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Deletes the files of the modules chosen in the dialog, reporting each failure, then
        /// rescans the MIBs with the module reset.
        /// </summary>
        void RemoveMibRB_Click(object sender, EventArgs e)
        {
            var form = new SelectMibForm(SelectMibCB.DropDownItems);
            if (form.ShowDialog() == DialogResult.OK)
            {
                ClearLog();
                foreach (MibListItem mli in form.listBox1.SelectedItems)
                {
                    try
                    {
                        File.Delete(mli.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Properties.Resources.CantDelete, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                SelectedMib = "All";
                RescanMibsRB_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the module list and then re-translates. The second ClearMainDGV inside
        /// RefreshButton_Click finds the grid already empty and does not ask again.
        /// </summary>
        void RescanMibsRB_Click(object sender, EventArgs e)
        {
            if (ClearMainDGV())
            {
                TimeoutWarning.Visible = false;
                MainTree.Enabled = false;
                ReadFromDeviceTSSL.Text = Properties.Resources.ParseMibs;
                ScanMibs();
                RefreshButton_Click(sender, EventArgs.Empty);
                SetRightButtonsEnable();
            }
        }

        #endregion

        #region MainTree

        void MainTree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (BlockTableSelect)
            {
                return;
            }
            // Cancelling the check stops the cascade; the warning counts leaf scalars and unknown
            // nodes below the node.
            TreeNode n = e.Node;
            // n.Checked==false - важно. Если отмена, нагружать систему не нужно
            if (firstNode == null && !n.Checked)
            {
                int total = CountAllChilds(0, n);
                if (total > 1000)
                {
                    if (MessageBox.Show(string.Format(Properties.Resources.TooManyChildsWarning, total) + "\n\n" + Properties.Resources.continue_q, Properties.Resources.ClearMainDGVCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // Table-kind nodes are never checked; clicking one opens the table dialog instead. For
            // a column (4 or 6) the table is the grandparent, the columns are its siblings, and
            // the table OID drops two arcs: T.1.c becomes T. A row (3) drops one arc, T.1 becomes
            // T. A table (2) takes the columns under its first child.
            if (n.ImageIndex == 4 || n.ImageIndex == 6) //scalars
            {
                e.Cancel = true;
                if (n.Tag != null)
                {
                    var tag = n.Tag as TreeNodeTag;
                    if (tag != null)
                    {
                        SelectCellFromTable(n.Parent.Parent.Text, n.Parent.Nodes, GetParentOid(tag.Oid, 2));
                    }
                }
            }
            else if (n.ImageIndex == 3) //table-rows
            {
                e.Cancel = true;
                if (n.Tag != null)
                {
                    var tag = n.Tag as TreeNodeTag;
                    if (tag != null)
                    {
                        SelectCellFromTable(n.Parent.Text, n.Nodes, GetParentOid(tag.Oid, 1));
                    }
                }
            }
            else if (n.ImageIndex == 2) //table-cells
            {
                e.Cancel = true;
                if (n.Tag != null)
                {
                    var tag = n.Tag as TreeNodeTag;
                    if (tag != null)
                    {
                        SelectCellFromTable(n.Text, n.Nodes[0].Nodes, tag.Oid);
                    }
                }
            }
        }

        void SelectCellFromTable(string tableName, TreeNodeCollection nodes, string tableOid)
        {
            //find indexes from mibtable
            var indexList = new Dictionary<string, List<TableCell>>();
            string toid = tableOid + ".";
            foreach (var w in WalkResult)
            {
                if (w.Key.StartsWith(toid))
                {
                    string index = GetIndex(toid, w.Key);
                    if (!indexList.ContainsKey(index))
                    {
                        indexList[index] = new List<TableCell>();
                    }
                    TreeNodeTag tntag;
                    // Cutting the index and its dot leaves the column OID, here 1.3.6.1.4, which
                    // is looked up among the column nodes.
                    string name = FindNode(nodes, GetNodeOidWithoutIndex(w.Key, index), out tntag);
                    if (tntag != null)
                    {
                        indexList[index].Add(new TableCell(name, index, w.Key, w.Value, tntag.Type, tntag.Writable));
                    }
                    else
                    {
                        indexList[index].Add(new TableCell(name, index, w.Key, w.Value, "", false));
                    }
                }
            }
            // Without walked data the dialog still offers one row, index "0", built from the
            // column nodes with "?" as value; each column node must carry a TreeNodeTag here.
            if (indexList.Count == 0)
            {
                indexList["0"] = new List<TableCell>();
                foreach (TreeNode n in nodes)
                {
                    var tag = n.Tag as TreeNodeTag;
                    indexList["0"].Add(new TableCell(n.Text, "0", tag.Oid + ".0", "?", tag.Type, tag.Writable));
                }
            }
            var form = new TableForm(tableName, indexList);
            if (form.ShowDialog() == DialogResult.OK)
            {
                foreach (var w in form.SelectedCells)
                {
                    bool contain = false;
                    // Locked because walk and get output threads update the same table.
                    lock (dataSet1)
                    {
                        for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                        {
                            if (dataSet1.Tables[0].Rows[i].Field<string>(3) == w.Oid)
                            {
                                contain = true;
                                break;
                            }
                        }
                        if (!contain)
                        {
                            dataSet1.Tables[0].Rows.Add(tableName+"."+w.Name+"_"+w.Index.Replace(".", "_"), w.Type, w.Writable?"RW":"R", w.Oid, w.Value);
                        }
                    }
                }
                ShowSelectedCount();
            }
        }

        /// <summary>
        /// Looks only at the given collection, not deeper, for an exact OID match. Returns "?" and
        /// a null tag when none matches, which gives the cell an empty type and read-only access.
        /// </summary>
        string FindNode(TreeNodeCollection nodes, string key, out TreeNodeTag tag)
        {
            tag = null;
            foreach (TreeNode n in nodes)
            {
                var nt = n.Tag as TreeNodeTag;
                if (nt.Oid == key)
                {
                    tag = nt;
                    return n.Text;
                }
            }
            return "?";
        }

        /// <summary>
        /// Depth-first search for the node whose OID plus ".0" equals the row OID, so only scalar
        /// rows find a node; every visited node must carry a TreeNodeTag.
        /// </summary>
        bool SelectNodeInMainTree(TreeNodeCollection nodes, string oid)
        {
            foreach (TreeNode n in nodes)
            {
                if ((n.Tag as TreeNodeTag).Oid + ".0" == oid)
                {
                    MainTree.SelectedNode = n;
                    return true;
                }
                if (SelectNodeInMainTree(n.Nodes, oid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// col1 has the table's arc count. Starting two further skips the entry and column arcs,
        /// and the rest is joined with dots. An OID with no arcs past the column gives "".
        /// </summary>
        string GetIndex(string toid, string oid)
        {
            string[] col1 = toid.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries);
            string[] col2 = oid.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries);
            string index = "";
            for (int i = col1.Length+2; i < col2.Length; i++)
            {
                if (index != "")
                {
                    index += ".";
                }
                index += col2[i];
            }
            return index;
        }

        string GetParentOid(string oid, int v)
        {
            string[] toids = oid.Split('.');
            string toid = "";
            for (int i = 0; i < toids.Length - v; i++)
            {
                if (toid != "")
                {
                    toid += ".";
                }
                toid += toids[i];
            }
            return toid;
        }

        /// <summary>
        /// Removes the index text from the end and then the dot before it, e.g. "1.3.6.1.4.10" with
        /// index "10" gives "1.3.6.1.4".
        /// </summary>
        string GetNodeOidWithoutIndex(string oid, string index)
        {
            return oid.Substring(0, oid.Length - index.Length).TrimEnd('.');
        }

        void MainTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (AfterCheckBlocked)
            {
                return;
            }
            TreeNode n = e.Node;
            // A table-kind node never stays checked; setting it false here raises this handler
            // again for that node.
            if (n.ImageIndex == 2 || n.ImageIndex == 3 || n.ImageIndex == 4 || n.ImageIndex == 6)
            {
                if (n.Checked)
                {
                    n.Checked = false;
                }
            }
            // The first call of a cascade detaches the grid and starts bulk loading, so rows added
            // by the nested calls do not redraw the grid one by one.
            if (firstNode == null)
            {
                firstNode = n;
                dataSet1.Tables[0].BeginLoadData();
                MainDGV.DataMember = null;
                if (!AfterCheckMainTreeDisableBlocked)
                {
                    MainTree.Enabled = false;
                }
            }

            //recursive process all nodes in branch
            ProcessNode(n);
            foreach (TreeNode child in n.Nodes)
            {
                // An unchecked node passes its state to every child, even ones already unchecked,
                // so the recursion reaches the whole branch and deletes its rows. A checked node
                // passes its state only to children that differ.
                if (child.Checked != n.Checked || !n.Checked)
                {
                    if (n.Checked)
                    {
                        if (!(child.ImageIndex == 0 ||
                            child.ImageIndex == 1 ||
                            child.ImageIndex == 7 ||
                            child.ImageIndex == 4 ||
                            child.ImageIndex == 5))
                        {
                            continue; // только scalars, folders и unknown пропускаем. Таблицы оставляем.
                        }
                    }
                    // Unchecking sets BlockTableSelect, so BeforeCheck on table-kind children
                    // neither cancels the change nor opens the dialog.
                    if (!n.Checked)
                    {
                        BlockTableSelect = true;
                    }
                    // This assignment raises AfterCheck for the child, so the branch is handled
                    // depth first before this loop moves on.
                    child.Checked = n.Checked;
                    BlockTableSelect = false;
                }
            }

            if (firstNode != null)
            {
                // Only the call that started the cascade rebinds the grid, re-enables the tree,
                // updates the parents' check boxes and clears firstNode.
                if (firstNode == n)
                {
                    dataSet1.Tables[0].EndLoadData();
                    MainDGV.DataMember = "Table1";
                    ShowSelectedCount();
                    if (!AfterCheckMainTreeDisableBlocked)
                    {
                        MainTree.Enabled = true;
                    }
                    SetReadEnable();
                    CorrectFirstColumnWidth();
                    SetRightButtonsEnable();
                    UncheckParentIfNeeded(n);
                    TimeoutWarning.Visible = false;
                    firstNode = null;
                }
            }
        }

        /// <summary>
        /// Counts leaf kinds 1, 5 and 7 without looking under them, and descends into every other
        /// kind. Example: a folder holding two scalars and a subfolder with three unknown nodes
        /// gives 5.
        /// </summary>
        int CountAllChilds(int current, TreeNode n)
        {
            foreach (TreeNode k in n.Nodes)
            {
                if (k.ImageIndex == 1 || k.ImageIndex == 5 || k.ImageIndex == 7)
                {
                    current++;
                }
                else
                {
                    current = CountAllChilds(current, k);
                }
            }
            return current;
        }

        /// <summary>
        /// Checks the parent when every non-table sibling is checked, unchecks it when none is, and
        /// leaves it when they are mixed, then repeats one level up until the root. A scalar under
        /// a scalar stops at once. AfterCheckBlocked keeps the parent's change from cascading back
        /// to its children.
        /// </summary>
        void UncheckParentIfNeeded(TreeNode n)
        {
            if (n.Parent != null)
            {
                if (n.ImageIndex == 1 || n.ImageIndex == 7)
                {
                    if (n.Parent.ImageIndex == 1 || n.Parent.ImageIndex == 7)
                    {
                        return;
                    }
                }
                bool allChild = true;
                bool someChild = false;
                foreach (TreeNode node in n.Parent.Nodes)
                {
                    if (node.ImageIndex != 2 && node.ImageIndex != 3 && node.ImageIndex != 4 && node.ImageIndex != 6)
                    {
                        if (node.Checked)
                        {
                            someChild = true;
                        }
                        else
                        {
                            allChild = false;
                        }
                    }
                }
                AfterCheckBlocked = true;
                if (allChild)
                {
                    n.Parent.Checked = true;
                }
                else if (!someChild)
                {
                    n.Parent.Checked = false;
                }
                UncheckParentIfNeeded(n.Parent);
                AfterCheckBlocked = false;
            }
        }

        /// <summary>
        /// The status label shows the row count, or nothing when the table is empty.
        /// </summary>
        void ShowSelectedCount()
        {
            if (dataSet1.Tables[0].Rows.Count > 0)
            {
                SelectedCountSL.Text = Properties.Resources.Selected + dataSet1.Tables[0].Rows.Count;
            }
            else
            {
                SelectedCountSL.Text = "";
            }
        }

        /// <summary>
        /// A checked scalar or unknown node adds a row for OID + ".0", the scalar instance, with
        /// the walked value when there is one, and no row is added twice. A node with no walked
        /// value gets a null Value, which the grid shows through CellFormatting. Unchecking any
        /// tagged node deletes the row with that OID + ".0", if there is one.
        /// </summary>
        void ProcessNode(TreeNode n)
        {
            if (n.Checked)
            {
                if ((n.ImageIndex == 1 || n.ImageIndex == 7 || n.ImageIndex == 5) && n.Tag != null)
                {
                    var nt = n.Tag as TreeNodeTag;
                    if (nt != null)
                    {
                        string indexOid = nt.Oid + ".0";
                        if (!DataSetContain(indexOid))
                        {
                            string val = null;
                            if (WalkResult.ContainsKey(indexOid))
                            {
                                val = WalkResult[indexOid];
                            }
                            lock (dataSet1)
                            {
                                dataSet1.Tables[0].Rows.Add(n.Text, nt.Type, nt.Writable?"RW":"R", indexOid, val);
                            }
                        }
                    }
                }
            }
            else
            {
                if (n.Tag != null)
                {
                    var nt = n.Tag as TreeNodeTag;
                    if (nt != null)
                    {
                        string indexOid = nt.Oid + ".0";
                        DeleteFromDataSet(indexOid);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every row with this OID; the index steps back after RemoveAt so the row that
        /// moved into the slot is checked too.
        /// </summary>
        void DeleteFromDataSet(string tOid0)
        {
            lock (dataSet1)
            {
                for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                {
                    if (dataSet1.Tables[0].Rows[i].Field<string>(3) == tOid0)
                    {
                        dataSet1.Tables[0].Rows.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of the OID column under the table lock.
        /// </summary>
        bool DataSetContain(string tOid0)
        {
            lock (dataSet1)
            {
                for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                {
                    if (dataSet1.Tables[0].Rows[i].Field<string>(3) == tOid0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region snmpwalk

        void SetReadEnable()
        {
            // Reading needs an idle tree and no walk already running.
            ReadFromDeviceRB.Enabled = !WalkInProgress && MainTree.Enabled;
        }

        void ReadFromDeviceRB_Click(object sender, EventArgs e)
        {
            WalkOnDevice();
        }

        /// <summary>
        /// Subscribes Tick on each start; StopWalkWatchdog unsubscribes, so every start must be
        /// paired with a stop or the handler would run several times per tick.
        /// </summary>
        void StartWalkWatchdog()
        {
            LastWalkDataArrivedDT = DateTime.Now;
            walkWatchdog.Interval = 1000;
            walkWatchdog.Tick += WalkWatchdog_Tick;
            walkWatchdog.Enabled = true;
        }

        void StopWalkWatchdog()
        {
            walkWatchdog.Tick -= WalkWatchdog_Tick;
            walkWatchdog.Enabled = false;
        }

        /// <summary>
        /// Runs on the UI thread. After more than WalkTimeout seconds of silence it marks a
        /// timeout, kills snmpwalk (a process that has already exited makes Kill throw, which is
        /// ignored) and finishes the walk.
        /// </summary>
        void WalkWatchdog_Tick(object sender, EventArgs e)
        {
            if ((DateTime.Now-LastWalkDataArrivedDT).TotalSeconds > WalkTimeout)
            {
                TimeoutDetected = true;
                if (snmpwalk != null)
                {
                    try
                    {
                        snmpwalk.Kill();
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
                OnWalkEnded();
            }
        }

        /// <summary>
        /// With an empty address no walk runs; on the first such call the MIBs are rescanned
        /// instead. Version "V_02" maps to -v2c, "V_03" to -v3, and anything else to -v1. For v3,
        /// auth options are added for authNoPriv and authPriv, privacy options only for authPriv.
        /// -On asks for numeric OIDs, so the output keys match the numeric OIDs built for tree
        /// nodes.
        /// </summary>
        void WalkOnDevice()
        {
            if (!string.IsNullOrEmpty(IpRTP.TextBoxText))
            {
                string community = "public";
                if (Config != null)
                {
                    if (!string.IsNullOrEmpty(Config.Properties.community))
                    {
                        community = Config.Properties.community;
                    }
                }
                MainTree.Enabled = false;
                TimeoutWarning.Visible = false;
                WalkProgress = 10;
                ProcessTSPB.Value = WalkProgress;
                ReadFromDeviceTSSL.Text = Properties.Resources.ReadFromDevice;
                ProcessTSPB.Visible = true;
                WalkInProgress = true;
                TimeoutDetected = false;
                TimeoutWarning.Visible = false;
                // Values from an earlier walk are dropped, so the tree is coloured only by what
                // this device returns.
                WalkResult.Clear();
                ClearLog();
                snmpwalk = new Process();
                snmpwalk.StartInfo.FileName = Path.Combine(ExecPath, "snmpwalk.exe");
                string cversion = "-v1";
                if (Config != null && Config.Properties.version == "V_02")
                {
                    cversion = "-v2c";
                }
                if (Config != null && Config.Properties.version == "V_03")
                {
                    cversion = "-v3";
                }
                string par = cversion+" -M \"" + MibPath + "\"" + Path.PathSeparator + "\"" + StandardMibPath + "\" -c " + QuoteArgument(community);
                if (cversion == "-v3")
                {
                    par += " -l " + QuoteArgument(Config.Properties.securityLevel) + " -u " + QuoteArgument(Config.Properties.securityName);
                    if (Config.Properties.securityLevel == "authPriv" || Config.Properties.securityLevel == "authNoPriv")
                    {
                        par += " -a " + QuoteArgument(Config.Properties.algaut) + " -A " + QuoteArgument(Config.Properties.pswaut);
                    }
                    if (Config.Properties.securityLevel == "authPriv")
                    {
                        par += " -x " + QuoteArgument(Config.Properties.algshifr) + " -X " + QuoteArgument(Config.Properties.pswshifr);
                    }
                    par += " -n " + QuoteArgument(Config.Properties.contextName);
                }
                snmpwalk.StartInfo.Arguments = par + " -On " + QuoteArgument(IpRTP.TextBoxText);
                snmpwalk.StartInfo.WorkingDirectory = DataPath;
                snmpwalk.StartInfo.UseShellExecute = false;
                snmpwalk.StartInfo.RedirectStandardOutput = true;
                snmpwalk.StartInfo.RedirectStandardError = true;
                snmpwalk.StartInfo.CreateNoWindow = true;
                snmpwalk.EnableRaisingEvents = true;
                snmpwalk.OutputDataReceived += Snmpwalk_OutputDataReceived;
                snmpwalk.ErrorDataReceived += Snmpwalk_ErrorDataReceived;
                try
                {
                    if (snmpwalk.Start())
                    {
                        // Set before the reads begin, so neither end-of-stream can find the
                        // counter unset.
                        WalkStreams = 2;
                        StartWalkWatchdog();
                        AddToLog("------------------ snmpwalk -----------------------", true);
                        AddToLog(HideSecrets(snmpwalk.StartInfo.Arguments), true);
                        snmpwalk.BeginOutputReadLine();
                        snmpwalk.BeginErrorReadLine();
                    }
                    else
                    {
                        OnWalkEnded();
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, Properties.Resources.WalkRunError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    OnWalkEnded();
                }
            }
            else
            {
                if (RunRescanAfterReadFromDevice)
                {
                    RescanMibsRB_Click(null, EventArgs.Empty);
                    RunRescanAfterReadFromDevice = false;
                }
            }
        }

        /// <summary>
        /// Every stderr line resets the watchdog. A "Timeout" line only sets the flag; the walk
        /// still ends through the process's stream ends or the watchdog.
        /// </summary>
        void Snmpwalk_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LastWalkDataArrivedDT = DateTime.Now;
                string line = e.Data;
                AddToLog(line, true);
                if (line.StartsWith("Timeout"))
                {
                    TimeoutDetected = true;
                    return;
                }
            }
            else if (System.Threading.Interlocked.Decrement(ref WalkStreams) == 0)
            {
                OnWalkEnded();
            }
        }

        /// <summary>
        /// Parses "OID = TYPE: value" lines. Splitting on spaces and "=" gives the OID, the type
        /// token and the value words, and the words from index 2 on are joined with single spaces.
        /// Example: ".1.3.6.1.2.1.1.5.0 = STRING: my  host" gives key 1.3.6.1.2.1.1.5.0 and value
        /// "my host"; runs of spaces and any "=" inside the value are lost. Lines with one token
        /// are skipped.
        /// </summary>
        void Snmpwalk_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            var sep = new[] {" ", "="};
            if (e.Data != null)
            {
                LastWalkDataArrivedDT = DateTime.Now;
                string line = e.Data;
                AddToLog(line, true);
                string[] vs = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                if (vs.Length>1)
                {
                    string oid = vs[0];
                    if (oid.StartsWith("."))
                    {
                        oid = oid.Substring(1);
                    }
                    string value = null;
                    if (vs.Length>2)
                    {
                        value = vs[2];
                        for (int i = 3; i < vs.Length; i++)
                        {
                            value += " " + vs[i];
                        }
                    }
                    else if (vs.Length > 1)
                    {
                        value = "";
                    }
                    // A later line for the same OID overwrites the earlier value.
                    WalkResult[oid] = value;
                    // Rows already in the table for this OID get the new value at once.
                    lock (dataSet1)
                    {
                        for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                        {
                            if (dataSet1.Tables[0].Rows[i].Field<string>(3) == oid)
                            {
                                dataSet1.Tables[0].Rows[i].SetField(4, value);
                            }
                        }
                    }
                    Invoke(new MethodInvoker(
                                  () =>
                                  {
                                      WalkProgress++;
                                      if (WalkProgress > ProcessTSPB.Maximum)
                                      {
                                          ProcessTSPB.Maximum += 100;
                                      }
                                      ProcessTSPB.Value = WalkProgress;
                                  }));
                }
            }
            else if (System.Threading.Interlocked.Decrement(ref WalkStreams) == 0)
            {
                OnWalkEnded();
            }
        }

        /// <summary>
        /// Reached from the end of both output streams, from the watchdog and from the stop
        /// button. The lock and the null check let only the first caller finish the walk. The UI
        /// part is posted with BeginInvoke, so a stream thread holding the lock never waits for the
        /// UI thread. BeginInvoke throws InvalidOperationException when the form's handle no longer
        /// exists, e.g. while closing, and that case is ignored.
        /// </summary>
        void OnWalkEnded()
        {
            lock (walkLocker)
            {
                if (snmpwalk != null)
                {
                    StopWalkWatchdog();
                    snmpwalk.OutputDataReceived -= Snmpwalk_OutputDataReceived;
                    snmpwalk.ErrorDataReceived -= Snmpwalk_ErrorDataReceived;
                    snmpwalk = null;
                    WalkInProgress = false;
                    try
                    {
                        BeginInvoke(new MethodInvoker(
                                           () =>
                                           {
                                               SetTooltipsInTree(MainTree.Nodes);
                                               MainTree.Enabled = true;
                                               SetReadEnable();
                                               ProcessTSPB.Visible = false;
                                               // The first walk run from Load triggers the one-time
                                               // rescan here, once WalkResult is filled, so the
                                               // translate run's tooltip pass can colour the new
                                               // tree.
                                               if (RunRescanAfterReadFromDevice)
                                               {
                                                   RescanMibsRB_Click(null, EventArgs.Empty);
                                                   RunRescanAfterReadFromDevice = false;
                                               }
                                               CorrectFirstColumnWidth();
                                               if (TimeoutDetected)
                                               {
                                                   TimeoutWarning.Visible = true;
                                               }
                                               else
                                               {
                                                   TimeoutWarning.Visible = false;
                                               }
                                           }));
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The status text and the stop label are visible only while the progress bar is.
        /// </summary>
        void ProcessTSPB_VisibleChanged(object sender, EventArgs e)
        {
            ReadFromDeviceTSSL.Visible = ProcessTSPB.Visible;
            StopTSSL.Visible = ProcessTSPB.Visible;
        }

        #endregion

        void MainDGV_SelectionChanged(object sender, EventArgs e)
        {
            SetRightButtonsEnable();
        }

        /// <summary>
        /// Read is enabled only with rows present and no table read in progress; Remove needs a
        /// selected row.
        /// </summary>
        void SetRightButtonsEnable()
        {
            if (MainDGV.Rows.Count > 0)
            {
                RemoveAllFromTableButton.Enabled = true;
                ReadTableButton.Enabled = !GetBackgroundWorker.IsBusy;
            }
            else
            {
                RemoveAllFromTableButton.Enabled = false;
                ReadTableButton.Enabled = false;
            }
            if (MainDGV.SelectedRows.Count > 0)
            {
                RemoveFromTableButton.Enabled = true;
            }
            else
            {
                RemoveFromTableButton.Enabled = false;
            }

        }

        /// <summary>
        /// Collects each selected row's OID and that OID one arc shorter: a scalar row X.0 gives X,
        /// its node's OID. Matching checked nodes are unchecked with AfterCheckBlocked set, so no
        /// cascade runs. The rows are then deleted directly. A table cell row gives an OID that
        /// usually matches no node, so only its row goes.
        /// </summary>
        void RemoveFromTableButton_Click(object sender, EventArgs e)
        {
            var affectedParentOid = new List<string>();
            var oids = new List<string>();
            foreach (DataGridViewRow r in MainDGV.SelectedRows)
            {
                if (r.Cells[3].Value != null)
                {
                    var oid = r.Cells[3].Value.ToString();
                    oids.Add(oid);
                    affectedParentOid.Add(GetParentOid(oid, 1));
                }
            }
            MainDGV.ClearSelection();
            BlockTableSelect = true;
            AfterCheckBlocked = true;
            foreach (string toid in affectedParentOid)
            {
                UncheckInMainTree(MainTree.Nodes, toid);
            }
            AfterCheckBlocked = false;
            foreach (string oid in oids)
            {
                DeleteFromDataSet(oid);
            }
            BlockTableSelect = false;
            SetRightButtonsEnable();
        }

        /// <summary>
        /// Depth-first. The return only ends the search in the current collection, so outer levels
        /// keep looking for further nodes with the same OID. On the way back, a checked folder
        /// (image 0) with no checked child is unchecked.
        /// </summary>
        void UncheckInMainTree(TreeNodeCollection nodes, string oid)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Tag != null)
                {
                    var tag = n.Tag as TreeNodeTag;
                    if (tag != null && tag.Oid == oid && n.Checked)
                    {
                        n.Checked = false;
                        return;
                    }
                }
                UncheckInMainTree(n.Nodes, oid);
                if (n.Nodes.Count > 0 && n.ImageIndex == 0)
                {
                    bool oneFound = false;
                    foreach (TreeNode nd in n.Nodes)
                    {
                        if (nd.Checked)
                        {
                            oneFound = true;
                            break;
                        }
                    }
                    if (!oneFound && n.Checked)
                    {
                        n.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all rows first, then unchecks each root with BlockTableSelect set. AfterCheck is
        /// not blocked, so each root cascades down its branch, and its row deletions find nothing.
        /// </summary>
        void RemoveAllFromTableButton_Click(object sender, EventArgs e)
        {
            lock (dataSet1)
            {
                dataSet1.Tables[0].Rows.Clear();
            }
            BlockTableSelect = true;
            foreach (TreeNode n in MainTree.Nodes)
            {
                n.Checked = false;
            }
            BlockTableSelect = false;
            SetRightButtonsEnable();
        }

        /// <summary>
        /// Writes the tag table as UTF-16 to the file named in the configuration, or to
        /// "mpsimport.csv" in the working directory without one, then closes the form.
        /// </summary>
        void ImportRB_Click(object sender, EventArgs e)
        {
            string tags = GetTagsTable();
            using (FileStream fstream = File.Open(Config?.Command?.Parameters?.CSVFile ?? "mpsimport.csv", FileMode.Create))
            {
                // Encoding.Unicode is UTF-16 little-endian. The writer is flushed before the using
                // block closes the stream and is not disposed itself.
                var sw = new StreamWriter(fstream, Encoding.Unicode);
                sw.Write(tags);
                sw.Flush();
            }
            Close();
        }

        /// <summary>
        /// Writes a header and one line per row: name, mapped type, mapped access and "." plus the
        /// OID. The value column is not exported. Example: ("sysName", "OCTET STRING", "RW",
        /// "1.3.6.1.2.1.1.5.0") gives "sysName;string;ReadWrite;.1.3.6.1.2.1.1.5.0".
        /// </summary>
        string GetTagsTable()
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"Name;DataType;Access;OID");
            foreach (DataRow r in dataSet1.Tables[0].Rows)
            {
                string line = r.Field<string>(0)+";"+
                              ConvertDataType(r.Field<string>(1))+";"+
                              ConvertAccess(r.Field<string>(2))+";"+
                              "."+r.Field<string>(3);
                sb.AppendLine(line);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any access text other than "RW", including an empty one, becomes ReadOnly.
        /// </summary>
        string ConvertAccess(string v)
        {
            if (v == "RW")
            {
                return "ReadWrite";
            }
            return "ReadOnly";
        }

        /// <summary>
        /// Types not listed, for example OCTET STRING or an empty type, become "string".
        /// </summary>
        string ConvertDataType(string v)
        {
            switch (v)
            {
                case "Integer32":
                case "INTEGER":
                    return "int32";
                case "Uinteger32":
                case "Unsigned32":
                case "Unsigned":
                case "Counter":
                case "Counter32":
                case "Gauge":
                case "Gauge32":
                case "TimeTicks":
                    return "uint32";
                default:
                    return "string";
            }
        }

        /// <summary>
        /// Runs on the worker thread. For each portion it starts snmpget and polls every 100 ms
        /// until OnSnmpGetEnded sets snmpget to null. Progress is reported before the portion's
        /// advance: with 10 rows and portion 3 it reports 0, 30, 60 and 90. A cancel or a
        /// TimeoutGet ends the loop after the current portion; with no rows the loop does not run.
        /// </summary>
        void GetBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int total = dataSet1.Tables[0].Rows.Count;
            for (int i = 0; i < total; i += PortionSize)
            {
                TimeoutGet = false;
                GetFromDevice(i, PortionSize);
                while (snmpget != null)
                {
                    System.Threading.Thread.Sleep(100);
                }
                GetBackgroundWorker.ReportProgress((int)((float)i/total*100));
                if (GetBackgroundWorker.CancellationPending || TimeoutGet)
                {
                    return;
                }
            }
        }

        void GetBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamped because the bar's Maximum is 100.
            ProcessTSPB.Value = e.ProgressPercentage>100?100:e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread once the read loop has ended, normally or by cancel.
        /// </summary>
        void GetBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProcessTSPB.Visible = false;
            CorrectFirstColumnWidth();
            SetRightButtonsEnable();
            MainTree.Enabled = true;
        }

        /// <summary>
        /// The log and the previous error reasons are cleared so they describe only this read; the
        /// buttons stay disabled until the worker completes.
        /// </summary>
        void ReadTableButton_Click(object sender, EventArgs e)
        {
            MainTree.Enabled = false;
            TimeoutWarning.Visible = false;
            ClearLog();
            ReadFromDeviceTSSL.Text = Properties.Resources.ReadFromDevice;
            ProcessTSPB.Maximum = 100;
            ProcessTSPB.Value = 0;
            ProcessTSPB.Visible = true;
            ReadTableButton.Enabled = false;
            RemoveFromTableButton.Enabled = false;
            RemoveAllFromTableButton.Enabled = false;
            ErrorReasons.Clear();
            GetBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Builds one snmpget call for rows start to start + portion - 1 that exist, skipping empty
        /// OIDs. Example: start 4, portion 3, 5 rows gives OIDs of rows 4 only. -t 5 -r 0 waits 5
        /// seconds and never retries, so a dead device costs one timeout per portion. Version and
        /// v3 options follow the same rules as the walk.
        /// </summary>
        void GetFromDevice(int start, int portion)
        {
            if (!string.IsNullOrEmpty(IpRTP.TextBoxText))
            {
                string community = "public";
                if (Config != null)
                {
                    if (!string.IsNullOrEmpty(Config.Properties.community))
                    {
                        community = Config.Properties.community;
                    }
                }
                snmpget = new Process();
                snmpget.StartInfo.FileName = Path.Combine(ExecPath, "snmpget.exe");
                string cversion = "-v1";
                if (Config != null && Config.Properties.version == "V_02")
                {
                    cversion = "-v2c";
                }
                if (Config != null && Config.Properties.version == "V_03")
                {
                    cversion = "-v3";
                }
                string par = cversion+" -t 5 -r 0 -M \"" + MibPath + "\"" + Path.PathSeparator + "\"" + StandardMibPath + "\" -c " + QuoteArgument(community);
                if (cversion == "-v3")
                {
                    par += " -l " + QuoteArgument(Config.Properties.securityLevel) + " -u " + QuoteArgument(Config.Properties.securityName);
                    if (Config.Properties.securityLevel == "authPriv" || Config.Properties.securityLevel == "authNoPriv")
                    {
                        par += " -a " + QuoteArgument(Config.Properties.algaut) + " -A " + QuoteArgument(Config.Properties.pswaut);
                    }
                    if (Config.Properties.securityLevel == "authPriv")
                    {
                        par += " -x " + QuoteArgument(Config.Properties.algshifr) + " -X " + QuoteArgument(Config.Properties.pswshifr);
                    }
                    par += " -n " + QuoteArgument(Config.Properties.contextName);
                }
                snmpget.StartInfo.Arguments = par + " -On " + QuoteArgument(IpRTP.TextBoxText);
                for (int i = start; i < start + portion; i++)
                {
                    if (i < dataSet1.Tables[0].Rows.Count)
                    {
                        string oid = dataSet1.Tables[0].Rows[i].Field<string>(3);
                        if (oid != "")
                        {
                            snmpget.StartInfo.Arguments += " " + QuoteArgument(oid);
                        }
                    }
                }
                snmpget.StartInfo.WorkingDirectory = DataPath;
                snmpget.StartInfo.UseShellExecute = false;
                snmpget.StartInfo.RedirectStandardOutput = true;
                snmpget.StartInfo.RedirectStandardError = true;
                snmpget.StartInfo.CreateNoWindow = true;
                snmpget.EnableRaisingEvents = true;
                snmpget.OutputDataReceived += Snmpget_OutputDataReceived;
                snmpget.ErrorDataReceived += Snmpget_ErrorDataReceived;
                try
                {
                    if (snmpget.Start())
                    {
                        // Set before the reads begin, so both end-of-stream callbacks are counted.
                        GetStreams = 2;
                        AddToLog("------------------ snmpget -----------------------", true);
                        AddToLog(HideSecrets(snmpget.StartInfo.Arguments), true);
                        snmpget.BeginOutputReadLine();
                        snmpget.BeginErrorReadLine();
                    }
                    else
                    {
                        OnSnmpGetEnded();
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, Properties.Resources.GetRunError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Ends this portion and, as a timeout does, the read loop.
                    TimeoutGet = true;
                    OnSnmpGetEnded();
                }
            }
            else
            {
                if (RunRescanAfterReadFromDevice)
                {
                    RescanMibsRB_Click(null, EventArgs.Empty);
                    RunRescanAfterReadFromDevice = false;
                }
            }
        }

        /// <summary>
        /// Follows the three-line error report: "Error in packet", then "Reason: (name) text", then
        /// "Failed object: .OID". Example: "Reason: (noSuchName) ..." splits on parentheses into
        /// the prefix, "noSuchName" and the rest, so Reason = "noSuchName". Substring(16) drops
        /// "Failed object: " and the leading dot, giving the dotless key used elsewhere. If the
        /// expected line does not follow, the state resets.
        /// </summary>
        void Snmpget_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                string s = e.Data;
                AddToLog(s, true);
                if (WaitOid)
                {
                    if (s.StartsWith("Failed object: "))
                    {
                        string oid = s.Substring(16);
                        ErrorReasons[oid] = Reason;
                        // The value becomes null, so CellFormatting shows the stored reason in red
                        // for this OID.
                        SetValueToDataset(oid, null);
                    }
                    WaitOid = false;
                }
                else if (WaitReason)
                {
                    if (s.StartsWith("Reason: ("))
                    {
                        string[] vs = s.Split('(', ')');
                        Reason = vs[1];
                        WaitOid = true;
                    }
                    WaitReason = false;
                }
                else if (s == "Error in packet")
                {
                    WaitReason = true;
                }
                if (s.StartsWith("Timeout:"))
                {
                    TimeoutGet = true;
                }
            }
            else if (System.Threading.Interlocked.Decrement(ref GetStreams) == 0)
            {
                OnSnmpGetEnded();
            }
        }

        /// <summary>
        /// Clearing snmpget is what lets DoWork's wait loop go on; the lock and null check let only
        /// the first of the callers do it.
        /// </summary>
        void OnSnmpGetEnded()
        {
            lock (lockerGet)
            {
                if (snmpget != null)
                {
                    snmpget.OutputDataReceived -= Snmpget_OutputDataReceived;
                    snmpget.ErrorDataReceived -= Snmpget_ErrorDataReceived;
                    snmpget = null;
                }
            }
        }

        /// <summary>
        /// Parses each line like the walk output does. Results also go into WalkResult, so the tree
        /// colouring and the table dialog see them.
        /// </summary>
        void Snmpget_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            var sep = new[] {" ", "="};
            if (e.Data != null)
            {
                string line = e.Data;
                AddToLog(line, true);
                string[] vs = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                if (vs.Length > 1)
                {
                    string oid = vs[0];
                    if (oid.StartsWith("."))
                    {
                        oid = oid.Substring(1);
                    }
                    string value = null;
                    if (vs.Length > 2)
                    {
                        value = vs[2];
                        for (int i = 3; i < vs.Length; i++)
                        {
                            value += " " + vs[i];
                        }
                    }
                    else if (vs.Length > 1)
                    {
                        value = "";
                    }
                    WalkResult[oid] = value;
                    SetValueToDataset(oid, value);
                }
            }
            else if (System.Threading.Interlocked.Decrement(ref GetStreams) == 0)
            {
                OnSnmpGetEnded();
            }
        }

        /// <summary>
        /// Runs on the UI thread because the table is bound to the grid. Every row with this OID
        /// gets the value; a null value shows as missing or as an error.
        /// </summary>
        void SetValueToDataset(string oid, string val)
        {
            Invoke(new MethodInvoker(
                                  () =>
                                  {
                                      lock (dataSet1)
                                      {
                                          for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                                          {
                                              if (dataSet1.Tables[0].Rows[i].Field<string>(3) == oid)
                                              {
                                                  dataSet1.Tables[0].Rows[i].SetField(4, val);
                                              }
                                          }
                                      }
                                      CorrectFirstColumnWidth();
                                  }));
        }

        #region Find

        /// <summary>
        /// Matches every node whose lower-cased text contains the lower-cased search text, in
        /// depth-first order, and selects the first. Next is enabled only with more than one match,
        /// Prev is disabled at the start, and an empty text matches every node.
        /// </summary>
        void SearchTSTB_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LookupNodesFound = 0;
                LookupNodesIndex = 0;
                LookupNodesList.Clear();
                MainTree.SelectedNode = null;
                SearchNodes(MainTree.Nodes, SearchTSTB.Text.ToLower());
                if (LookupNodesFound > 1)
                {
                    MainTree.SelectedNode = LookupNodesList[0];
                    SearchNextTSB.Enabled = true;
                }
                else
                {
                    SearchNextTSB.Enabled = false;
                }
                if (LookupNodesFound > 0)
                {
                    MainTree.SelectedNode = LookupNodesList[0];
                }
                SearchPrevTSB.Enabled = false;
            }
            catch (InvalidOperationException)
            {
            }
        }

        void SearchNodes(TreeNodeCollection nodes, string texttofind)
        {
            foreach (TreeNode child in nodes)
            {
                if (child.Text.ToLower().Contains(texttofind))
                {
                    LookupNodesList.Add(child);
                    LookupNodesFound++;
                }
                SearchNodes(child.Nodes, texttofind);
            }
        }

        /// <summary>
        /// Moves to the next match and enables Prev; Next is disabled once the last match is
        /// selected.
        /// </summary>
        void SearchNextTSB_Click(object sender, EventArgs e)
        {
            if (LookupNodesFound > 0)
            {
                if (LookupNodesIndex < LookupNodesFound - 1)
                {
                    LookupNodesIndex++;
                    SearchPrevTSB.Enabled = true;
                    MainTree.SelectedNode = LookupNodesList[LookupNodesIndex];
                    if (LookupNodesIndex < LookupNodesFound - 1)
                    {
                        SearchNextTSB.Enabled = true;
                    }
                    else
                    {
                        SearchNextTSB.Enabled = false;
                    }
                }
            }
            MainTree.Focus();
        }

        /// <summary>
        /// Moves to the previous match and enables Next; Prev is disabled once the first match is
        /// selected.
        /// </summary>
        void SearchPrevTSB_Click(object sender, EventArgs e)
        {
            if (LookupNodesFound > 0)
            {
                if (LookupNodesIndex > 0)
                {
                    LookupNodesIndex--;
                    SearchNextTSB.Enabled = true;
                    MainTree.SelectedNode = LookupNodesList[LookupNodesIndex];
                    if (LookupNodesIndex > 0)
                    {
                        SearchPrevTSB.Enabled = true;
                    }
                    else
                    {
                        SearchPrevTSB.Enabled = false;
                    }
                }
                MainTree.Focus();
            }
        }
        #endregion

        void ClearLog()
        {
            lock (Log)
            {
                Log.Clear();
            }
        }

        /// <summary>
        /// Drops noise lines. "Cannot find module" lines are dropped when they contain "(none)" or
        /// come from walk or get, "MIB search path:" lines only from walk or get, and
        /// "netsnmp_assert" lines always. &amp;&amp; binds tighter than || here, so each condition
        /// stands on its own.
        /// </summary>
        void AddToLog(string s, bool WalkOrGet = false)
        {
            if (s.StartsWith("Cannot find module") && (s.Contains("(none)") || WalkOrGet) ||
                s.StartsWith("MIB search path:") && WalkOrGet ||
                s.StartsWith("netsnmp_assert"))
            {
                return;
            }
            lock (Log)
            {
                Log.Add(s);
            }
        }

        void WalkLogRB_Click(object sender, EventArgs e)
        {
            // The log list itself is passed to the log window.
            var form = new LogForm(Log);
            form.ShowDialog();
        }

        /// <summary>
        /// Kills a running walk and finishes it, asks the table read to cancel after its current
        /// portion, and kills a running translate. From this UI thread, Invoke in
        /// OnSnmpTranslateEnded runs the finishing tree passes at once, so they are complete before
        /// BreakTranslate is set. The flag then makes later translate callbacks return.
        /// </summary>
        void statusStrip1_Click(object sender, EventArgs e)
        {
            if (snmpwalk != null)
            {
                try
                {
                    snmpwalk.Kill();
                    OnWalkEnded();
                }
                catch (Exception)
                {
                    //ignore
                }
            }
            if (GetBackgroundWorker.IsBusy)
            {
                GetBackgroundWorker.CancelAsync();
            }
            if (snmptranslate != null)
            {
                try
                {
                    snmptranslate.Kill();
                    OnSnmpTranslateEnded();
                }
                catch (Exception)
                {
                    //ignore
                }
                BreakTranslate = true;
            }
        }

        void MainTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var tag = e.Node.Tag as TreeNodeTag;
                if (e.Node.Checked && tag != null)
                {
                    // For a checked scalar or unknown node, selects only the grid row whose OID is
                    // the node's OID plus ".0".
                    if (e.Node.ImageIndex == 1 || e.Node.ImageIndex == 5 || e.Node.ImageIndex == 7) //scalars
                    {
                        foreach (DataGridViewRow k in MainDGV.Rows)
                        {
                            k.Selected = false;
                        }
                        foreach (DataGridViewRow k in MainDGV.Rows)
                        {
                            if (k.Cells[3].Value.ToString() == tag.Oid + ".0")
                            {
                                k.Selected = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the tree node of the double-clicked row; rows of table cells find no node and
        /// change nothing.
        /// </summary>
        void MainDGV_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                string oid = MainDGV.Rows[e.RowIndex].Cells[3].Value.ToString();
                SelectNodeInMainTree(MainTree.Nodes, oid);
                MainTree.Focus();
            }
        }

        /// <summary>
        /// Marks the menu item whose text equals the current portion size before the menu is shown
        /// at the click point.
        /// </summary>
        void PortionSizeLabel_MouseClick(object sender, MouseEventArgs e)
        {
            string p = PortionSize.ToString();
            foreach (ToolStripMenuItem mi in NumElementsCMS.Items)
            {
                if (mi.Text == p)
                {
                    mi.Checked = true;
                }
                else
                {
                    mi.Checked = false;
                }
            }
            NumElementsCMS.Show(PortionSizeLabel.PointToScreen(e.Location));
        }

        /// <summary>
        /// Item text that is not a number is ignored. The old item keeps its check mark until the
        /// label click re-marks the items.
        /// </summary>
        void PortionSizeMIClick(object sender, EventArgs e)
        {
            var mi = sender as ToolStripMenuItem;
            if (mi != null)
            {
                try
                {
                    PortionSize = int.Parse(mi.Text);
                    PortionSizeLabel.Text = PortionSize.ToString();
                    mi.Checked = true;
                }
                catch (FormatException)
                {
                }
            }
        }

        /// <summary>
        /// The portion label and the ribbon read button follow the enabled state of the panel's
        /// read button; the label's colours show when it is disabled.
        /// </summary>
        void ReadTableButton_EnabledChanged(object sender, EventArgs e)
        {
            PortionSizeLabel.Enabled = ReadTableButton.Enabled;
            ReadTableRibbonButton.Enabled = ReadTableButton.Enabled;
            PortionSizeLabel.BackColor = PortionSizeLabel.Enabled?SystemColors.ActiveCaption:Color.DarkGray;
            PortionSizeLabel.ForeColor = PortionSizeLabel.Enabled?SystemColors.ControlText:Color.Gray;
        }

        void HelpRB_Click(object sender, EventArgs e)
        {
            if (!HelpApplication.HELP.ShowHelp("SNMP__Import_tegov__Bwstrwy_start.html"))
            {
                MessageBox.Show(Properties.Resources.HelpNotFoundMessage, Properties.Resources.TranslateErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        void TableHelpButton_Click(object sender, EventArgs e)
        {
            if (!HelpApplication.HELP.ShowHelp("SNMP__Utilita_importa__Tablica_importiruemwh_peremennwh.html"))
            {
                MessageBox.Show(Properties.Resources.HelpNotFoundMessage, Properties.Resources.TranslateErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        IContainer components;
        ImageList MainTreeImageList;
        System.Windows.Forms.Ribbon Ribbon;
        RibbonTab ribbonTab1;
        RibbonCheckBox HideUnknownCB;
        RibbonCheckBox CompactTreeCB;
        RibbonPanel MibRP;
        RibbonComboBox SelectMibCB;
        RibbonLabel ribbonLabel1;
        RibbonButton AddMibRB;
        RibbonButton RemoveMibRB;
        RibbonPanel ImportRP;
        RibbonPanel HelpRP;
        RibbonButton ImportRB;
        RibbonButton HelpRB;
        RibbonButton RescanMibsRB;
        DataSet dataSet1;
        DataTable dataTable1;
        DataColumn dataColumn1;
        DataColumn dataColumn2;
        DataColumn dataColumn3;
        DataColumn dataColumn4;
        StatusStrip statusStrip1;
        ToolStripStatusLabel SelectedCountSL;
        SplitContainer splitContainer1;
        DataGridView MainDGV;
        RibbonPanel DeviceRP;
        RibbonTextBox IpRTP;
        RibbonButton ReadFromDeviceRB;
        DataColumn dataColumn5;
        Panel panel1;
        Button RemoveFromTableButton;
        Panel panel2;
        Button RemoveAllFromTableButton;
        ToolTip toolTip1;
        ToolStripProgressBar ProcessTSPB;
        ToolStripStatusLabel ReadFromDeviceTSSL;
        Button ReadTableButton;
        MyTreeView MainTree;
        DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn typeDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn accessDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn oidDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn;
        RibbonPanel TreeRP;
        Panel panel4;
        Panel panel3;
        Button SearchPrevTSB;
        Button SearchNextTSB;
        TextBox SearchTSTB;
        Label label1;
        RibbonButton WalkLogRB;
        BackgroundWorker GetBackgroundWorker;
        ToolStripStatusLabel TimeoutWarning;
        ToolStripStatusLabel StopTSSL;
        Label PortionSizeLabel;
        ContextMenuStrip NumElementsCMS;
        ToolStripMenuItem toolStripMenuItem2;
        ToolStripMenuItem toolStripMenuItem3;
        ToolStripMenuItem toolStripMenuItem4;
        ToolStripMenuItem toolStripMenuItem5;
        ToolStripMenuItem toolStripMenuItem6;
        ToolStripMenuItem toolStripMenuItem7;
        ToolStripMenuItem toolStripMenuItem8;
        ToolStripMenuItem toolStripMenuItem9;
        Button TableHelpButton;
        RibbonButton ReadTableRibbonButton;

        /// <summary>
        /// The ImageList key order fixes what each ImageIndex used in the tree logic shows. Columns
        /// Name, Type, Access and Oid of the data table are read-only, so after a row is added only
        /// Value can change, through SetField. The grid is bound to "Table1" last, once the data
        /// set is initialised.
        /// </summary>
        void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MainForm));
            splitContainer1 = new SplitContainer();
            panel4 = new Panel();
            MainTree = new MyTreeView();
            MainTreeImageList = new ImageList(components);
            panel3 = new Panel();
            SearchPrevTSB = new Button();
            SearchNextTSB = new Button();
            SearchTSTB = new TextBox();
            label1 = new Label();
            panel2 = new Panel();
            MainDGV = new DataGridView();
            nameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            typeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            accessDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            oidDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            valueDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            dataSet1 = new DataSet();
            dataTable1 = new DataTable();
            dataColumn1 = new DataColumn();
            dataColumn2 = new DataColumn();
            dataColumn3 = new DataColumn();
            dataColumn4 = new DataColumn();
            dataColumn5 = new DataColumn();
            panel1 = new Panel();
            TableHelpButton = new Button();
            PortionSizeLabel = new Label();
            ReadTableButton = new Button();
            RemoveAllFromTableButton = new Button();
            RemoveFromTableButton = new Button();
            ribbonTab1 = new RibbonTab();
            MibRP = new RibbonPanel();
            AddMibRB = new RibbonButton();
            RemoveMibRB = new RibbonButton();
            SelectMibCB = new RibbonComboBox();
            ribbonLabel1 = new RibbonLabel();
            TreeRP = new RibbonPanel();
            RescanMibsRB = new RibbonButton();
            HideUnknownCB = new RibbonCheckBox();
            CompactTreeCB = new RibbonCheckBox();
            DeviceRP = new RibbonPanel();
            ReadFromDeviceRB = new RibbonButton();
            ReadTableRibbonButton = new RibbonButton();
            WalkLogRB = new RibbonButton();
            IpRTP = new RibbonTextBox();
            ImportRP = new RibbonPanel();
            ImportRB = new RibbonButton();
            HelpRP = new RibbonPanel();
            HelpRB = new RibbonButton();
            Ribbon = new System.Windows.Forms.Ribbon();
            statusStrip1 = new StatusStrip();
            SelectedCountSL = new ToolStripStatusLabel();
            ReadFromDeviceTSSL = new ToolStripStatusLabel();
            ProcessTSPB = new ToolStripProgressBar();
            StopTSSL = new ToolStripStatusLabel();
            TimeoutWarning = new ToolStripStatusLabel();
            toolTip1 = new ToolTip(components);
            NumElementsCMS = new ContextMenuStrip(components);
            toolStripMenuItem2 = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripMenuItem();
            toolStripMenuItem5 = new ToolStripMenuItem();
            toolStripMenuItem6 = new ToolStripMenuItem();
            toolStripMenuItem7 = new ToolStripMenuItem();
            toolStripMenuItem8 = new ToolStripMenuItem();
            toolStripMenuItem9 = new ToolStripMenuItem();
            GetBackgroundWorker = new BackgroundWorker();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panel4.SuspendLayout();
            panel3.SuspendLayout();
            panel2.SuspendLayout();
            ((ISupportInitialize)MainDGV).BeginInit();
            ((ISupportInitialize)dataSet1).BeginInit();
            ((ISupportInitialize)dataTable1).BeginInit();
            panel1.SuspendLayout();
            statusStrip1.SuspendLayout();
            NumElementsCMS.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(panel4);
            splitContainer1.Panel1.Controls.Add(panel3);
            splitContainer1.Panel2.Controls.Add(panel2);
            splitContainer1.Panel2.Controls.Add(panel1);
            // 
            // panel4
            // 
            panel4.Controls.Add(MainTree);
            resources.ApplyResources(panel4, "panel4");
            panel4.Name = "panel4";
            // 
            // MainTree
            // 
            MainTree.CheckBoxes = true;
            resources.ApplyResources(MainTree, "MainTree");
            MainTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
            MainTree.HideSelection = false;
            MainTree.ImageList = MainTreeImageList;
            MainTree.Name = "MainTree";
            MainTree.PathSeparator = ".";
            MainTree.ShowNodeToolTips = true;
            MainTree.BeforeCheck += MainTree_BeforeCheck;
            MainTree.AfterCheck += MainTree_AfterCheck;
            MainTree.NodeMouseClick += MainTree_NodeMouseClick;
            MainTree.NodeMouseDoubleClick += MainTree_NodeMouseDoubleClick;
            MainTree.EnabledChanged += MainTree_EnabledChanged;
            // 
            // MainTreeImageList
            // 
            MainTreeImageList.ImageStream = (ImageListStreamer)resources.GetObject("MainTreeImageList.ImageStream");
            MainTreeImageList.TransparentColor = Color.Transparent;
            MainTreeImageList.Images.SetKeyName(0, "folder_horizontal.png");
            MainTreeImageList.Images.SetKeyName(1, "in1.png");
            MainTreeImageList.Images.SetKeyName(2, "table2.png");
            MainTreeImageList.Images.SetKeyName(3, "Table Row1.png");
            MainTreeImageList.Images.SetKeyName(4, "key.png");
            MainTreeImageList.Images.SetKeyName(5, "system_question_alt.png");
            MainTreeImageList.Images.SetKeyName(6, "Table Column1.png");
            MainTreeImageList.Images.SetKeyName(7, "inout1.png");
            // 
            // panel3
            // 
            panel3.Controls.Add(SearchPrevTSB);
            panel3.Controls.Add(SearchNextTSB);
            panel3.Controls.Add(SearchTSTB);
            panel3.Controls.Add(label1);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // SearchPrevTSB
            // 
            resources.ApplyResources(SearchPrevTSB, "SearchPrevTSB");
            SearchPrevTSB.Image = Properties.Resources.up_16;
            SearchPrevTSB.Name = "SearchPrevTSB";
            toolTip1.SetToolTip(SearchPrevTSB, resources.GetString("SearchPrevTSB.ToolTip"));
            SearchPrevTSB.UseVisualStyleBackColor = true;
            SearchPrevTSB.Click += SearchPrevTSB_Click;
            // 
            // SearchNextTSB
            // 
            resources.ApplyResources(SearchNextTSB, "SearchNextTSB");
            SearchNextTSB.Image = Properties.Resources.down_16;
            SearchNextTSB.Name = "SearchNextTSB";
            toolTip1.SetToolTip(SearchNextTSB, resources.GetString("SearchNextTSB.ToolTip"));
            SearchNextTSB.UseVisualStyleBackColor = true;
            SearchNextTSB.Click += SearchNextTSB_Click;
            // 
            // SearchTSTB
            // 
            resources.ApplyResources(SearchTSTB, "SearchTSTB");
            SearchTSTB.Name = "SearchTSTB";
            toolTip1.SetToolTip(SearchTSTB, resources.GetString("SearchTSTB.ToolTip"));
            SearchTSTB.TextChanged += SearchTSTB_TextChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // panel2
            // 
            panel2.Controls.Add(MainDGV);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // MainDGV
            // 
            MainDGV.AllowUserToAddRows = false;
            MainDGV.AllowUserToDeleteRows = false;
            MainDGV.AllowUserToResizeRows = false;
            MainDGV.AutoGenerateColumns = false;
            MainDGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            MainDGV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            MainDGV.Columns.AddRange(new DataGridViewColumn[] {
                    nameDataGridViewTextBoxColumn,
                    typeDataGridViewTextBoxColumn,
                    accessDataGridViewTextBoxColumn,
                    oidDataGridViewTextBoxColumn,
                    valueDataGridViewTextBoxColumn});
            resources.ApplyResources(MainDGV, "MainDGV");
            MainDGV.Name = "MainDGV";
            MainDGV.ReadOnly = true;
            MainDGV.RowHeadersVisible = false;
            MainDGV.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MainDGV.ShowEditingIcon = false;
            MainDGV.ShowRowErrors = false;
            MainDGV.CellFormatting += MainDGV_CellFormatting;
            MainDGV.CellMouseDoubleClick += MainDGV_CellMouseDoubleClick;
            MainDGV.SelectionChanged += MainDGV_SelectionChanged;
            // 
            // nameDataGridViewTextBoxColumn
            // 
            nameDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            resources.ApplyResources(nameDataGridViewTextBoxColumn, "nameDataGridViewTextBoxColumn");
            nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            nameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // typeDataGridViewTextBoxColumn
            // 
            typeDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            typeDataGridViewTextBoxColumn.DataPropertyName = "Type";
            resources.ApplyResources(typeDataGridViewTextBoxColumn, "typeDataGridViewTextBoxColumn");
            typeDataGridViewTextBoxColumn.Name = "typeDataGridViewTextBoxColumn";
            typeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // accessDataGridViewTextBoxColumn
            // 
            accessDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            accessDataGridViewTextBoxColumn.DataPropertyName = "Access";
            resources.ApplyResources(accessDataGridViewTextBoxColumn, "accessDataGridViewTextBoxColumn");
            accessDataGridViewTextBoxColumn.Name = "accessDataGridViewTextBoxColumn";
            accessDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // oidDataGridViewTextBoxColumn
            // 
            oidDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            oidDataGridViewTextBoxColumn.DataPropertyName = "Oid";
            resources.ApplyResources(oidDataGridViewTextBoxColumn, "oidDataGridViewTextBoxColumn");
            oidDataGridViewTextBoxColumn.Name = "oidDataGridViewTextBoxColumn";
            oidDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // valueDataGridViewTextBoxColumn
            // 
            valueDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            valueDataGridViewTextBoxColumn.DataPropertyName = "Value";
            resources.ApplyResources(valueDataGridViewTextBoxColumn, "valueDataGridViewTextBoxColumn");
            valueDataGridViewTextBoxColumn.Name = "valueDataGridViewTextBoxColumn";
            valueDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // dataSet1
            // 
            dataSet1.DataSetName = "NewDataSet";
            dataSet1.Tables.AddRange(new DataTable[] {
                    dataTable1});
            // 
            // dataTable1
            // 
            dataTable1.Columns.AddRange(new DataColumn[] {
                    dataColumn1,
                    dataColumn2,
                    dataColumn3,
                    dataColumn4,
                    dataColumn5});
            dataTable1.TableName = "Table1";
            // 
            // dataColumn1
            // 
            dataColumn1.Caption = "Name";
            dataColumn1.ColumnName = "Name";
            dataColumn1.ReadOnly = true;
            // 
            // dataColumn2
            // 
            dataColumn2.Caption = "Type";
            dataColumn2.ColumnName = "Type";
            dataColumn2.ReadOnly = true;
            // 
            // dataColumn3
            // 
            dataColumn3.Caption = "Access";
            dataColumn3.ColumnName = "Access";
            dataColumn3.ReadOnly = true;
            // 
            // dataColumn4
            // 
            dataColumn4.Caption = "Oid";
            dataColumn4.ColumnName = "Oid";
            dataColumn4.ReadOnly = true;
            // 
            // dataColumn5
            // 
            dataColumn5.ColumnName = "Value";
            // 
            // panel1
            // 
            panel1.Controls.Add(TableHelpButton);
            panel1.Controls.Add(PortionSizeLabel);
            panel1.Controls.Add(ReadTableButton);
            panel1.Controls.Add(RemoveAllFromTableButton);
            panel1.Controls.Add(RemoveFromTableButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // TableHelpButton
            // 
            TableHelpButton.Image = Properties.Resources.help24;
            resources.ApplyResources(TableHelpButton, "TableHelpButton");
            TableHelpButton.Name = "TableHelpButton";
            toolTip1.SetToolTip(TableHelpButton, resources.GetString("TableHelpButton.ToolTip"));
            TableHelpButton.UseVisualStyleBackColor = true;
            TableHelpButton.Click += TableHelpButton_Click;
            // 
            // PortionSizeLabel
            // 
            PortionSizeLabel.BackColor = SystemColors.ActiveCaption;
            resources.ApplyResources(PortionSizeLabel, "PortionSizeLabel");
            PortionSizeLabel.Name = "PortionSizeLabel";
            toolTip1.SetToolTip(PortionSizeLabel, resources.GetString("PortionSizeLabel.ToolTip"));
            PortionSizeLabel.MouseClick += PortionSizeLabel_MouseClick;
            // 
            // ReadTableButton
            // 
            resources.ApplyResources(ReadTableButton, "ReadTableButton");
            ReadTableButton.Image = Properties.Resources.Refresh_Small;
            ReadTableButton.Name = "ReadTableButton";
            toolTip1.SetToolTip(ReadTableButton, resources.GetString("ReadTableButton.ToolTip"));
            ReadTableButton.UseVisualStyleBackColor = true;
            ReadTableButton.EnabledChanged += ReadTableButton_EnabledChanged;
            ReadTableButton.Click += ReadTableButton_Click;
            // 
            // RemoveAllFromTableButton
            // 
            resources.ApplyResources(RemoveAllFromTableButton, "RemoveAllFromTableButton");
            RemoveAllFromTableButton.Image = Properties.Resources.block_24;
            RemoveAllFromTableButton.Name = "RemoveAllFromTableButton";
            toolTip1.SetToolTip(RemoveAllFromTableButton, resources.GetString("RemoveAllFromTableButton.ToolTip"));
            RemoveAllFromTableButton.UseVisualStyleBackColor = true;
            RemoveAllFromTableButton.Click += RemoveAllFromTableButton_Click;
            // 
            // RemoveFromTableButton
            // 
            resources.ApplyResources(RemoveFromTableButton, "RemoveFromTableButton");
            RemoveFromTableButton.Image = Properties.Resources.delete_24;
            RemoveFromTableButton.Name = "RemoveFromTableButton";
            toolTip1.SetToolTip(RemoveFromTableButton, resources.GetString("RemoveFromTableButton.ToolTip"));
            RemoveFromTableButton.UseVisualStyleBackColor = true;
            RemoveFromTableButton.Click += RemoveFromTableButton_Click;
            // 
            // ribbonTab1
            // 
            ribbonTab1.Panels.Add(MibRP);
            ribbonTab1.Panels.Add(TreeRP);
            ribbonTab1.Panels.Add(DeviceRP);
            ribbonTab1.Panels.Add(ImportRP);
            ribbonTab1.Panels.Add(HelpRP);
            resources.ApplyResources(ribbonTab1, "ribbonTab1");
            // 
            // MibRP
            // 
            MibRP.ButtonMoreEnabled = false;
            MibRP.ButtonMoreVisible = false;
            MibRP.Items.Add(AddMibRB);
            MibRP.Items.Add(RemoveMibRB);
            MibRP.Items.Add(SelectMibCB);
            resources.ApplyResources(MibRP, "MibRP");
            // 
            // AddMibRB
            // 
            AddMibRB.Image = Properties.Resources.plus_32;
            AddMibRB.SmallImage = Properties.Resources.plus_32;
            resources.ApplyResources(AddMibRB, "AddMibRB");
            AddMibRB.Click += AddMibRB_Click;
            // 
            // RemoveMibRB
            // 
            RemoveMibRB.Image = Properties.Resources.delete_32;
            RemoveMibRB.SmallImage = Properties.Resources.delete_32;
            resources.ApplyResources(RemoveMibRB, "RemoveMibRB");
            RemoveMibRB.Click += RemoveMibRB_Click;
            // 
            // SelectMibCB
            // 
            SelectMibCB.AllowTextEdit = false;
            SelectMibCB.DrawIconsBar = false;
            SelectMibCB.DropDownItems.Add(ribbonLabel1);
            resources.ApplyResources(SelectMibCB, "SelectMibCB");
            SelectMibCB.TextBoxText = "All";
            SelectMibCB.DropDownItemClicked += new RibbonComboBox.RibbonItemEventHandler(SelectMibCB_DropDownItemClicked);
            // 
            // ribbonLabel1
            // 
            resources.ApplyResources(ribbonLabel1, "ribbonLabel1");
            // 
            // TreeRP
            // 
            TreeRP.ButtonMoreEnabled = false;
            TreeRP.ButtonMoreVisible = false;
            TreeRP.Items.Add(RescanMibsRB);
            TreeRP.Items.Add(HideUnknownCB);
            TreeRP.Items.Add(CompactTreeCB);
            resources.ApplyResources(TreeRP, "TreeRP");
            // 
            // RescanMibsRB
            // 
            RescanMibsRB.Image = Properties.Resources.reload_32;
            RescanMibsRB.SmallImage = Properties.Resources.reload_32;
            resources.ApplyResources(RescanMibsRB, "RescanMibsRB");
            RescanMibsRB.Click += RescanMibsRB_Click;
            // 
            // HideUnknownCB
            // 
            HideUnknownCB.Checked = true;
            resources.ApplyResources(HideUnknownCB, "HideUnknownCB");
            HideUnknownCB.CheckBoxCheckChanged += ShowUnknownCB_CheckedChanged;
            // 
            // CompactTreeCB
            // 
            CompactTreeCB.Checked = true;
            resources.ApplyResources(CompactTreeCB, "CompactTreeCB");
            CompactTreeCB.CheckBoxCheckChanged += CompactTreeCB_CheckedChanged;
            // 
            // DeviceRP
            // 
            DeviceRP.ButtonMoreEnabled = false;
            DeviceRP.ButtonMoreVisible = false;
            DeviceRP.Items.Add(ReadFromDeviceRB);
            DeviceRP.Items.Add(ReadTableRibbonButton);
            DeviceRP.Items.Add(WalkLogRB);
            DeviceRP.Items.Add(IpRTP);
            resources.ApplyResources(DeviceRP, "DeviceRP");
            // 
            // ReadFromDeviceRB
            // 
            ReadFromDeviceRB.Enabled = false;
            ReadFromDeviceRB.Image = Properties.Resources.down_32;
            ReadFromDeviceRB.SmallImage = Properties.Resources.down_32;
            resources.ApplyResources(ReadFromDeviceRB, "ReadFromDeviceRB");
            ReadFromDeviceRB.TextAlignment = RibbonItem.RibbonItemTextAlignment.Center;
            ReadFromDeviceRB.Click += ReadFromDeviceRB_Click;
            // 
            // ReadTableRibbonButton
            // 
            ReadTableRibbonButton.Enabled = false;
            ReadTableRibbonButton.Image = Properties.Resources.down_32;
            ReadTableRibbonButton.SmallImage = Properties.Resources.Refresh_Small;
            resources.ApplyResources(ReadTableRibbonButton, "ReadTableRibbonButton");
            ReadTableRibbonButton.Click += ReadTableButton_Click;
            // 
            // WalkLogRB
            // 
            WalkLogRB.Image = Properties.Resources.log;
            WalkLogRB.SmallImage = Properties.Resources.log;
            resources.ApplyResources(WalkLogRB, "WalkLogRB");
            WalkLogRB.Click += WalkLogRB_Click;
            // 
            // IpRTP
            // 
            resources.ApplyResources(IpRTP, "IpRTP");
            IpRTP.TextBoxText = "";
            IpRTP.ToolTipTitle = "IP-адрес";
            // 
            // ImportRP
            // 
            ImportRP.ButtonMoreEnabled = false;
            ImportRP.ButtonMoreVisible = false;
            ImportRP.Items.Add(ImportRB);
            resources.ApplyResources(ImportRP, "ImportRP");
            // 
            // ImportRB
            // 
            ImportRB.Image = Properties.Resources.import1;
            ImportRB.SmallImage = Properties.Resources.import1;
            resources.ApplyResources(ImportRB, "ImportRB");
            ImportRB.Click += ImportRB_Click;
            // 
            // HelpRP
            // 
            HelpRP.ButtonMoreEnabled = false;
            HelpRP.ButtonMoreVisible = false;
            HelpRP.Items.Add(HelpRB);
            resources.ApplyResources(HelpRP, "HelpRP");
            // 
            // HelpRB
            // 
            HelpRB.Image = Properties.Resources.help;
            HelpRB.SmallImage = Properties.Resources.help;
            resources.ApplyResources(HelpRB, "HelpRB");
            HelpRB.Click += HelpRB_Click;
            // 
            // Ribbon
            // 
            resources.ApplyResources(Ribbon, "Ribbon");
            Ribbon.Minimized = false;
            Ribbon.Name = "Ribbon";
            Ribbon.OrbDropDown.BorderRoundness = 8;
            Ribbon.OrbDropDown.Location = (Point)resources.GetObject("Ribbon.OrbDropDown.Location");
            Ribbon.OrbDropDown.Name = "";
            Ribbon.OrbDropDown.Size = (Size)resources.GetObject("Ribbon.OrbDropDown.Size");
            Ribbon.OrbDropDown.TabIndex = (int)resources.GetObject("Ribbon.OrbDropDown.TabIndex");
            Ribbon.OrbImage = Properties.Resources.delete_32;
            Ribbon.OrbStyle = RibbonOrbStyle.Office_2013;
            Ribbon.OrbVisible = false;
            Ribbon.QuickAcessToolbar.Visible = false;
            Ribbon.RibbonTabFont = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            Ribbon.Tabs.Add(ribbonTab1);
            Ribbon.TabsMargin = new Padding(12, 26, 20, 0);
            Ribbon.ThemeColor = RibbonTheme.Blue;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] {
                    SelectedCountSL,
                    ReadFromDeviceTSSL,
                    ProcessTSPB,
                    StopTSSL,
                    TimeoutWarning});
            resources.ApplyResources(statusStrip1, "statusStrip1");
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Click += statusStrip1_Click;
            // 
            // SelectedCountSL
            // 
            SelectedCountSL.Name = "SelectedCountSL";
            resources.ApplyResources(SelectedCountSL, "SelectedCountSL");
            // 
            // ReadFromDeviceTSSL
            // 
            ReadFromDeviceTSSL.Name = "ReadFromDeviceTSSL";
            resources.ApplyResources(ReadFromDeviceTSSL, "ReadFromDeviceTSSL");
            // 
            // ProcessTSPB
            // 
            ProcessTSPB.Alignment = ToolStripItemAlignment.Right;
            ProcessTSPB.Name = "ProcessTSPB";
            resources.ApplyResources(ProcessTSPB, "ProcessTSPB");
            ProcessTSPB.VisibleChanged += ProcessTSPB_VisibleChanged;
            // 
            // StopTSSL
            // 
            StopTSSL.Image = Properties.Resources.delete_16;
            StopTSSL.Name = "StopTSSL";
            resources.ApplyResources(StopTSSL, "StopTSSL");
            StopTSSL.Click += statusStrip1_Click;
            // 
            // TimeoutWarning
            // 
            TimeoutWarning.ForeColor = Color.Red;
            TimeoutWarning.Name = "TimeoutWarning";
            resources.ApplyResources(TimeoutWarning, "TimeoutWarning");
            // 
            // NumElementsCMS
            // 
            NumElementsCMS.Items.AddRange(new ToolStripItem[] {
                    toolStripMenuItem2,
                    toolStripMenuItem3,
                    toolStripMenuItem4,
                    toolStripMenuItem5,
                    toolStripMenuItem6,
                    toolStripMenuItem7,
                    toolStripMenuItem8,
                    toolStripMenuItem9});
            NumElementsCMS.Name = "NumElementsCMS";
            resources.ApplyResources(NumElementsCMS, "NumElementsCMS");
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            toolStripMenuItem2.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
            toolStripMenuItem3.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(toolStripMenuItem4, "toolStripMenuItem4");
            toolStripMenuItem4.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem5
            // 
            toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(toolStripMenuItem5, "toolStripMenuItem5");
            toolStripMenuItem5.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem6
            // 
            toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(toolStripMenuItem6, "toolStripMenuItem6");
            toolStripMenuItem6.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem7
            // 
            toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(toolStripMenuItem7, "toolStripMenuItem7");
            toolStripMenuItem7.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem8
            // 
            toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(toolStripMenuItem8, "toolStripMenuItem8");
            toolStripMenuItem8.Click += PortionSizeMIClick;
            // 
            // toolStripMenuItem9
            // 
            toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(toolStripMenuItem9, "toolStripMenuItem9");
            toolStripMenuItem9.Click += PortionSizeMIClick;
            // 
            // GetBackgroundWorker
            // 
            GetBackgroundWorker.WorkerReportsProgress = true;
            GetBackgroundWorker.WorkerSupportsCancellation = true;
            GetBackgroundWorker.DoWork += GetBackgroundWorker_DoWork;
            GetBackgroundWorker.ProgressChanged += GetBackgroundWorker_ProgressChanged;
            GetBackgroundWorker.RunWorkerCompleted += GetBackgroundWorker_RunWorkerCompleted;
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(Ribbon);
            Name = "MainForm";
            Load += MainForm_Load;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)MainDGV).EndInit();
            ((ISupportInitialize)dataSet1).EndInit();
            ((ISupportInitialize)dataTable1).EndInit();
            MainDGV.DataMember = "Table1";
            MainDGV.DataSource = dataSet1;
            panel1.ResumeLayout(false);
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            NumElementsCMS.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Oid is writable because CompactTree gives a parent its merged child's OID. Type is ""
        /// for folder lines, and Writable comes from a "W" in the access token.
        /// </summary>
        class TreeNodeTag
        {
            public string Oid;
            public readonly string Type;
            public readonly bool Writable;

            public TreeNodeTag(string type, string oid, bool writable)
            {
                Type = type;
                Oid = oid;
                Writable = writable;
            }
        }

        /// <summary>
        /// One cell offered in the table dialog. Index is the dot-joined index part of its OID, and
        /// Value is the walked text or "?" when nothing was walked.
        /// </summary>
        public class TableCell
        {
            public string Index, Name, Oid, Value, Type;
            public bool Writable;

            public TableCell(string name, string index, string oid, string value, string type, bool writable)
            {
                Name = name;
                Index = index;
                Oid = oid;
                Value = value;
                Type = type;
                Writable = writable;
            }
        }
    }
}
