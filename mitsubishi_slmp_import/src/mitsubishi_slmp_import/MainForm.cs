/*
 * Reads a tab-separated symbol export, turns each symbol into one or more grid rows, lets the user
 * pick rows and set each to read-only or read-write, then writes the picked rows as a
 * semicolon-separated file and closes the form. ParseSymbols reads the file line by line through
 * ParseSymbolLine, which splits the address with ParseAddress, ExtractMemArea and ExtractAddress,
 * expands arrays and timer or counter entries, and collects Symbol objects; each becomes a grid
 * row whose Tag is that Symbol. The grid is read-only, so the checkbox and access cells change
 * only through the mouse, ribbon and combo handlers, and those that touch checkboxes end with
 * CheckImportEnable. The output path defaults to mpsimport.csv and may be replaced at load time
 * from a command file named by the first program argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using mitsubishi_slmp_import.Properties;

namespace mitsubishi_slmp_import
{
    public partial class MainForm : RibbonForm
    {
        /// <summary>
        /// Rebuilt on every ParseSymbols call; its order is the grid's row order.
        /// </summary>
        List<Symbol> Symbols = new List<Symbol>();
        /// <summary>
        /// Relative path, so by default the file lands in the process's current directory;
        /// ReadCommandFile may replace it.
        /// </summary>
        string OutFilePath = "mpsimport.csv";
        /// <summary>
        /// Set by ParseSymbolLine when any TIMER, COUNTER or RETENTIVETIMER entry is seen;
        /// ParseSymbols then uses it to show or hide Column8.
        /// </summary>
        bool TimeCounter;
        public MainForm()
        {
            InitializeComponent();
            // The designer starts the ribbon minimized; it is expanded once the form exists.
            Ribbon.Minimized = false;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            Theme.ColorTable = new InstRibbonTheme();
            // With no arguments OutFilePath keeps its default.
            if (Program.Args.Length!=0)
            {
                ReadCommandFile(Program.Args[0]);
            }
        }

        /// <summary>
        /// Scans every line for the quoted key "CSVFile" and takes the next quoted text after it as
        /// OutFilePath; if several lines match, the last one wins. Example: the line
        /// "CSVFile"="out.csv" gives out.csv. Lines with fewer than two quotes after the key leave
        /// the path unchanged.
        /// </summary>
        private void ReadCommandFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, Encoding.GetEncoding(1251)))
            {
                while (true)
                {
                    string l = reader.ReadLine();
                    if (l == null) break;
                    if (l.Contains("\"CSVFile\""))
                    {
                        int pos = l.IndexOf("\"CSVFile\"");
                        if (pos >= 0)
                        {
                            // 9 is the length of the quoted key, so the search starts just past
                            // its closing quote.
                            pos = l.IndexOf("\"", pos+9);
                            if (pos > 0)
                            {
                                int p2 = l.IndexOf("\"", pos + 1);
                                if (p2 > 0)
                                    OutFilePath = l.Substring(pos + 1, (p2 - pos-1));
                            }
                        }
                    }
                }
            }
        }

        private void HelpRB_Click(object sender, EventArgs e)
        {
             if (!HelpApplication.HELP.ShowHelp("import_tegov_mitsubishi.html"))
             {
                 MessageBox.Show(Resources.HelpNotFoundMessage, Resources.TranslateErrorCaption,
                     MessageBoxButtons.OK, MessageBoxIcon.Error);
             }
        }

        /// <summary>
        /// Cancelling the dialog leaves the grid and Symbols untouched.
        /// </summary>
        private void FileOpenRB_Click(object sender, EventArgs e)
        {
            var of = new OpenFileDialog();
            of.Filter = "Mitsubishi Export File (*.csv)|*.csv";
            of.Multiselect = false;
            of.CheckFileExists = true;
            if (of.ShowDialog() == DialogResult.OK)
            {
                ParseSymbols(of.FileName);
            }
        }

        /// <summary>
        /// Any exception while reading or splitting lines, including a failed int.Parse inside
        /// ParseSymbolLine, shows the message and returns before any row is added, so the grid
        /// stays empty.
        /// </summary>
        private void ParseSymbols(string fileName)
        {
            MainDGV.Rows.Clear();
            Symbols.Clear();
            TimeCounter = false;
            try
            {
                using (StreamReader SR = new StreamReader(fileName, Encoding.GetEncoding(1251)))
                {
                    while (true)
                    {
                        string l = SR.ReadLine();
                        if (l == null) break;
                        ParseSymbolLine(l);
                    }
                }
                // Column8 is visible only when at least one timer or counter line was parsed.
                MainDGV.Columns["Column8"].Visible = TimeCounter;
                 
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.ErrorOpenFile, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Symbols.Count > 0)
            {

                // Each row's Tag holds its Symbol; the click, ribbon and export code read
                // Supported, SupportedRW, RW and TypeInOPC from it.
                foreach (Symbol s in Symbols)
                {
                    int rn = MainDGV.Rows.Add(s.GetDGVRow());
                    MainDGV.Rows[rn].Tag = s;
                    // Unsupported rows are shown red and are skipped by every handler that checks
                    // a box, so they never reach the export.
                    if (s.Supported == false )
                    {
                        MainDGV.Rows[rn].ReadOnly=true;
                        MainDGV.Rows[rn].DefaultCellStyle.ForeColor=Color.Red;
                        MainDGV.Rows[rn].DefaultCellStyle.SelectionForeColor = Color.Red;
                    }
                }
            }
            else
            { 
            MessageBox.Show(Resources.EmptyFile,Resources.TranslateErrorCaption);
            }
        }

        /// <summary>
        /// Needs at least 8 tab-separated fields: field 1 is the name, 2 the type, 5 the address
        /// and 7 the comment, each stripped of surrounding quotes. Lines with fewer fields, such as
        /// headers, and lines with an empty name or type add nothing.
        /// </summary>
        private void ParseSymbolLine(string l)
        {
            var d = l.Split('\t');
            if (d.Length <= 3) return; //ignore header
            if (d.Length < 8) return;
            string symbol = d[1].Trim('"');
            string type = d[2].Trim('"');
            string address = d[5].Trim('"');
            string comment= d[7].Trim('"');
            if (symbol == "" || type == "") return;
            string dataType="", memArea="", memAddress="", bitNum="", TypeInOPC="";
            // An address of zero or one character gives one symbol with no area or address; this
            // check also makes v[0] and v[1] safe in ParseAddress.
            if (address.Length <= 1)
            {
                Symbols.Add(new Symbol(symbol, ConvertType(ref type), type, "", "", "", "", "",comment));
                return;
            }
            ParseAddress(address, ref dataType, ref memArea, ref memAddress, ref bitNum);

            bool IsArray = false;
            int arraySize = 0;
            if (type.Contains("ARRAY"))
            {
                IsArray = true;
                var mtype = type;
                int pos1 = mtype.IndexOf("[0..");
                int pos2 = mtype.IndexOf(']');
                // Expects the form "ARRAY [0..n] OF T". The n + 1 elements become arraySize and the
                // text after "OF " becomes the element type. Example: "ARRAY [0..9] OF REAL" gives
                // arraySize 10 and type "REAL".
                arraySize = int.Parse(mtype.Substring(pos1 + 4, pos2 - pos1 - 4)) + 1;
                int pos3 = mtype.IndexOf("OF ");
                type = mtype.Substring(pos3 + 3);
            }


                // Symbols whose area is unrecognised (ExtractMemArea returned a "?" text) or whose
                // address has no digits after the prefix are dropped here without a row.
                if (memArea != "" && memAddress != "" && !memArea.Contains("?"))
                {
                    // Every addressed symbol gets "32"; GetTagsTable writes it lowercased as the
                    // second field.
                    TypeInOPC = "32";
                    if (IsArray)
                    {
                        // A non-numeric address makes int.Parse throw, which ParseSymbols reports
                        // as a file error.
                        int start = int.Parse(memAddress);
                        int typeSize = TypeSize(type);
                        // Arrays of a type TypeSize does not know produce no rows at all.
                        if (typeSize == -1)
                        {
                            return;
                        }
                        string ConvertedType = ConvertType(ref type);
                        if (type == "BOOL")
                        {
                            // BOOL arrays in the word registers D and SD are packed as bits: each
                            // element takes the next bit, wrapping to bit 0 of the next word after
                            // bit 15. Example: start 100, bit 14, 4 elements gives 100.14, 100.15,
                            // 101.0, 101.1. The address must carry a bit part, otherwise bitNum is
                            // empty and int.Parse throws.
                            if (memArea == "Special register (SD)-Word" || memArea == "Data Register (D)-Word")
                            {
                                int bitn = int.Parse(bitNum);
                                int adr = start;
                                for (int i=0;i<arraySize;i++)
                                {
                                    Symbols.Add(new Symbol(symbol + "[" + i.ToString() + "]", ConvertedType, type, "", memArea, adr.ToString(), bitn.ToString(), TypeInOPC,comment+"["+i.ToString()+"]"));
                                    bitn++;
                                    if (bitn >= 16) { bitn = 0; adr++; }
                                }
                                return;
                            }
                        }
                        // Other arrays step the address by the element size. Example: REAL at 200
                        // with 3 elements gives addresses 200, 202, 204, all sharing the original
                        // bitNum.
                        for (int i=0;i<arraySize;i++)
                        {
                            Symbols.Add(new Symbol(symbol + "[" + i.ToString() + "]", ConvertedType, type, "", memArea, (start + i*typeSize).ToString(), bitNum, TypeInOPC,comment+"["+i.ToString()+"]"));
                        }
                    }
                    else
                    switch (type)
                    {
                        // Timers and counters become three rows at the same address and bit: two
                        // Bool entries and one UInt16 entry, named with a suffix after the symbol.
                        case "COUNTER":
                            TimeCounter = true;
                            Symbols.Add(new Symbol(symbol + "-CS", "Bool", "BOOL", " (CS)-Bit", memArea, memAddress, bitNum, TypeInOPC,comment));
                            Symbols.Add(new Symbol(symbol + "-CC", "Bool", "BOOL", " (CC)-Bit", memArea, memAddress, bitNum, TypeInOPC,comment));
                            Symbols.Add(new Symbol(symbol + "-CN", "UInt16","INT", " (CN)-Word", memArea, memAddress, bitNum, TypeInOPC,comment));
                            break;
                        case "TIMER":
                            TimeCounter = true;
                            Symbols.Add(new Symbol(symbol + "-TS", "Bool", "BOOL", " (TS)-Bit", memArea, memAddress, bitNum, TypeInOPC, comment));
                            Symbols.Add(new Symbol(symbol + "-TC", "Bool", "BOOL", " (TC)-Bit", memArea, memAddress, bitNum, TypeInOPC, comment));
                            Symbols.Add(new Symbol(symbol + "-TN", "UInt16", "INT", " (TN)-Word", memArea, memAddress, bitNum, TypeInOPC, comment));
                            break;
                        case "RETENTIVETIMER":
                            TimeCounter = true;
                            Symbols.Add(new Symbol(symbol + "-STS", "Bool", "BOOL", " (STS)-Bit", memArea, memAddress, bitNum, TypeInOPC, comment));
                            Symbols.Add(new Symbol(symbol + "-STC", "Bool", "BOOL", " (STC)-Bit", memArea, memAddress, bitNum, TypeInOPC, comment));
                            Symbols.Add(new Symbol(symbol + "-STN", "UInt16", "INT", " (STN)-Word", memArea, memAddress, bitNum, TypeInOPC, comment));
                            break;
                        // Plain scalars keep their name and address; an unmapped type still adds a
                        // row, whose converted type starts with "?".
                        default:
                            string ConvertedType= ConvertType(ref type);
                            Symbols.Add(new Symbol(symbol, ConvertedType, type, "", memArea, memAddress, bitNum, TypeInOPC,comment));
                            break;
                    }
            }
        }

        /// <summary>
        /// Maps PLC type names to the names stored in Symbol. The argument is never changed despite
        /// ref. Any other name, including other string lengths, comes back prefixed with "?", e.g.
        /// "LREAL" gives "?LREAL".
        /// </summary>
        private string ConvertType(ref string v)
        {
            switch (v)
            {
                case "BOOL": return "Bool";
                case "INT": return "Int16";
                case "WORD": return "UInt16";
                case "DWORD": return "UInt32";
                case "DINT": return "Int32";
                case "REAL": return "Float";
                case "STRING[32]": return "String";
                case "TIME": return "UInt32";
                default: return "?"+v;
            }
        }

        /// <summary>
        /// Address steps taken by one array element: 1 for BOOL, INT, WORD and the timer and
        /// counter types, 2 for the 32-bit types, 32 for STRING[32], and -1 for anything else so
        /// the caller can skip the array.
        /// </summary>
        int TypeSize(string DataType)
        {
            switch (DataType)
            {
                case "BOOL": return 1;
                case "INT": return 1;
                case "WORD": return 1;
                case "DWORD": return 2;
                case "DINT": return 2;
                case "REAL": return 2;
                case "STRING[32]": return 32;
                case "TIME": return 2;
                case "COUNTER": return 1;
                case "TIMER": return 1;
                case "RETENTIVETIMER": return 1;
                default: return -1;
            }
        }

        /// <summary>
        /// Needs at least two characters in v. Fills memArea from the prefix and, because
        /// ExtractMemArea never returns an empty string, always goes on to fill memAddress and, for
        /// dotted addresses, bitNum.
        /// </summary>
        void ParseAddress(string v, ref string dataType, ref string memArea, ref string memAddress, ref string bitNum)
        {
            bool ExtractBitNum = v.Contains('.');
            memArea = ExtractMemArea(v[0], v[1], ExtractBitNum, dataType);
            if (memArea != "")
            {
                ExtractAddress(v, ExtractBitNum, ref memAddress, ref bitNum);
            }
        }

        /// <summary>
        /// Drops the one- or two-letter prefix and splits the rest at the dot. Example: "D100.3"
        /// gives address "100" and bit "3"; "SM400" gives "400". A bare two-letter address such as
        /// "SM" leaves memAddress empty.
        /// </summary>
        private void ExtractAddress(string v, bool bit, ref string memAddress, ref string bitNum)
        {
            v = v.Substring(1);
            if (Char.IsLetter(v[0])) v = v.Substring(1);
            if (bit)
            {
                var p = v.Split('.');
                memAddress = p[0];
                bitNum = p[1];
            }
            else
            {
                memAddress = v;
            }
        }

        /// <summary>
        /// The second character joins the prefix only when it is not a digit, so "D100" gives "D",
        /// "SM400" gives "SM" and "ST5" gives "ST". Unknown prefixes return "? (" plus the first
        /// character, and the "?" makes ParseSymbolLine drop the symbol.
        /// </summary>
        string ExtractMemArea(char a1, char a2, bool bit, string dataType)
        {
            string a = Convert.ToString(a1);
            if (!Char.IsDigit(a2)) a += Convert.ToString(a2);
            switch (a)
            {
                case "SM": dataType = "Bit"; return "Special relay (SM)-Bit";
                case "SD": dataType = "Word"; return "Special register (SD)-Word";
                case "X": dataType = "Bit"; return "Input (X)-Bit";
                case "Y": dataType = "Bit"; return "Output (Y)-Bit";
                case "M": dataType = "Bit"; return "Internal relay (M)-Bit";
                case "L": dataType = "Bit"; return "Latch relay (L)-Bit";
                case "D": dataType = "Word"; return "Data Register (D)-Word";
                case "W": dataType = "Word"; return "Link Register (W)-Word";
                case "T": dataType = "Bit"; return "Timer";
                case "ST": dataType = "Bit"; return "Retentive Timer";
                case "C": dataType = "Bit"; return "Counter";
                default: return "? ("+a1.ToString()+")";
            }
        }

        /// <summary>
        /// Overwrites OutFilePath with the table as UTF-16 text, then closes the form. An exception
        /// from opening or writing the file leaves the form open.
        /// </summary>
        private void ImportRB_Click(object sender, EventArgs e)
        {
            using (FileStream outFS = File.Open(OutFilePath, FileMode.Create))
            {
                using (StreamWriter SWOut = new StreamWriter(outFS, Encoding.Unicode))
                {
                    var data = GetTagsTable();
                    SWOut.Write(data);
                    SWOut.Flush();

                }
            }
            Close();
        }

        /// <summary>
        /// Builds one header line and one line per checked row whose third cell does not start with
        /// "?", the same filter CheckImportEnable uses. Fields are joined with ";" in header order
        /// from cells 1, 9, Column3 with the symbol's DataType appended, 2, 5, 6 and 7, plus the
        /// symbol's TypeInOPC and RW.
        /// </summary>
        string GetTagsTable()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Name;DataType;Access;Comment;MemoryArea;InterpretAs;MemoryAddress;BitAddress;Len");
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                if ((bool)r.Cells[0].Value && !r.Cells[2].Value.ToString().StartsWith("?"))
                {
                    // Empty cell 6 is written as 0 and empty cell 7 as 1, so those fields are
                    // never blank.
                    var memaddr = r.Cells[6].Value.ToString();
                    if (memaddr == "") memaddr = "0";
                    var bitaddr = r.Cells[7].Value.ToString();
                    if (bitaddr == "") bitaddr = "1";
                    var symb = r.Tag as Symbol;
                    var s = r.Cells[1].Value?.ToString() + ";" + symb.TypeInOPC.ToLower() + ";" + 
                        (symb.RW? "ReadWrite":"ReadOnly") + ";" + r.Cells[9].Value?.ToString() + ";" + r.Cells["Column3"].Value?.ToString() + symb.DataType +";" + r.Cells[2].Value?.ToString() + ";" + r.Cells[5].Value?.ToString() + ";" + memaddr + ";" + bitaddr;
                    sb.AppendLine(s);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The right button sets every supported row from the clicked one to the end to the
        /// opposite of the clicked row's checkbox. Example: right-clicking a checked row 5 unchecks
        /// rows 5 onwards. The left button toggles checkboxes in column 0 and access in column 8; a
        /// click on any other column clears SavedSelection so no later restore happens. Header
        /// clicks (row -1) are ignored.
        /// </summary>
        private void MainDGV_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (e.RowIndex < 0) return;
                bool state= (bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
                for (int i = e.RowIndex; i < MainDGV.Rows.Count ; i++)
                {
                    if ((MainDGV.Rows[i].Tag as Symbol).Supported)
                        MainDGV.Rows[i].Cells[0].Value = !state;
                }
            }
            else
            {
                if (e.RowIndex < 0) return;
                int selectedRowsCount = MainDGV.SelectedRows.Count;
                if (e.ColumnIndex == 0)
                {
                    // With several rows selected, all selected supported rows take the opposite of
                    // the clicked row's state, and the selection is saved so
                    // MainDGV_CellContentClick can reselect those rows afterwards.
                    if (selectedRowsCount > 1)
                    {
                        bool state = (bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
                        foreach (DataGridViewRow r in MainDGV.SelectedRows)
                        {
                            if ((r.Tag as Symbol).Supported)
                                r.Cells[0].Value = !state;
                        }
                        SaveSelection();
                    }
                    else if (selectedRowsCount > 0)
                    {
                        // With one row selected, the clicked row is toggled whether or not it is
                        // the selected one; both branches skip unsupported rows.
                        if (e.RowIndex != MainDGV.SelectedRows[0].Cells[0].RowIndex)
                        {
                            if ((MainDGV.Rows[e.RowIndex].Tag as Symbol).Supported)
                                MainDGV.Rows[e.RowIndex].Cells[0].Value =!(bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
                        }
                        else if ((MainDGV.SelectedRows[0].Tag as Symbol).Supported)
                            MainDGV.SelectedRows[0].Cells[0].Value = !(bool)MainDGV.SelectedRows[0].Cells[0].Value;
                    }
                }
                else 
                    if (e.ColumnIndex == 8 && e.RowIndex >= 0)
                    {
                        // Column 8 shows the access text; only rows that are both Supported and
                        // SupportedRW can switch between ReadOnly and ReadWrite.
                        var s = MainDGV.Rows[e.RowIndex].Tag as Symbol;
                        if (s.Supported && s.SupportedRW)
                        {
                            if (s.RW)
                            { s.RW = false; MainDGV.Rows[e.RowIndex].Cells[8].Value = "ReadOnly"; }
                            else
                            { s.RW = true; MainDGV.Rows[e.RowIndex].Cells[8].Value = "ReadWrite"; }
                        }
                    }
                    else SavedSelection.Clear();
            }
            // Runs after every mouse button press, including ones that changed nothing.
            CheckImportEnable();
        }

        /// <summary>
        /// Enables Import as soon as one checked row would be exported by GetTagsTable, and
        /// disables it otherwise, including when the grid is empty.
        /// </summary>
        private void CheckImportEnable()
        {
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                if ((bool)r.Cells[0].Value && !r.Cells[2].Value.ToString().StartsWith("?"))
                {
                    ImportRB.Enabled = true;
                    return;
                }
            }
            ImportRB.Enabled = false;
        }

        /// <summary>
        /// Holds row references from the last multi-row checkbox click; RestoreSelection uses them
        /// only while it holds more than one row.
        /// </summary>
        List<DataGridViewRow> SavedSelection = new List<DataGridViewRow>();

        private void SaveSelection()
        {
            SavedSelection.Clear();
            foreach (DataGridViewRow item in MainDGV.SelectedRows)
            {
                SavedSelection.Add(item);
            }
        }

        /// <summary>
        /// Clears the whole selection first so that only the saved rows end up selected; with one
        /// or no saved rows it does nothing.
        /// </summary>
        private void RestoreSelection()
        {
            if (SavedSelection.Count > 1)
            {
                foreach (DataGridViewRow r in MainDGV.Rows)
                {
                    r.Selected = false;
                }
                foreach (DataGridViewRow row in SavedSelection)
                {
                    row.Selected = true;
                }
            }
        }

        /// <summary>
        /// Runs after the cell click, putting a saved multi-row selection back and refreshing the
        /// Import button.
        /// </summary>
        private void MainDGV_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            RestoreSelection();
            CheckImportEnable();
        }

        /// <summary>
        /// Checks selected rows, skipping unsupported ones.
        /// </summary>
        private void CheckRB_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                if (r.Selected && (r.Tag as Symbol).Supported)
                {
                    r.Cells[0].Value = true;
                }
            }
            CheckImportEnable();
        }

        /// <summary>
        /// Unchecks every selected row, unsupported ones included, since unchecking never lets a
        /// row into the export.
        /// </summary>
        private void UncheckRB_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                if (r.Selected)
                {
                    r.Cells[0].Value = false;
                }
            }
            CheckImportEnable();
        }

        /// <summary>
        /// Checks every supported row.
        /// </summary>
        private void CheckAllRB_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                if ((r.Tag as Symbol).Supported)
                {
                    r.Cells[0].Value = true;
                }
            }
            CheckImportEnable();
        }

        /// <summary>
        /// Unchecks every row, which always leaves Import disabled.
        /// </summary>
        private void CheckNoneRB_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in MainDGV.Rows)
            {
                r.Cells[0].Value = false;
            }
            CheckImportEnable();
        }

        /// <summary>
        /// Enables the access combo while rows are selected and shows ReadWrite (ribbonLabel1) when
        /// all selected symbols are read-write, or ReadOnly (ribbonLabel2) when all are read-only.
        /// A mixed selection leaves the combo's previous value shown.
        /// </summary>
        private void MainDGV_SelectionChanged(object sender, EventArgs e)
        {
            if (MainDGV.SelectedRows.Count > 0)
            {
                AccessRCB.Enabled = true;
                bool hasReadOnly = false;
                bool hasReadWrite = false;
                foreach (DataGridViewRow r in MainDGV.SelectedRows)
                {
                    if (r.Tag!=null)
                    {
                        if ((r.Tag as Symbol).RW)
                            hasReadWrite = true;
                        else
                            hasReadOnly = true;
                    }
                }
                if (hasReadWrite && !hasReadOnly)
                {
                    // The flag stops AccessRCB_TextBoxTextChanged from writing this displayed
                    // value back into the selected rows.
                    AccessRCB_TextBoxTextChangedBlocked = true;
                    AccessRCB.SelectedItem = ribbonLabel1;
                    AccessRCB_TextBoxTextChangedBlocked = false;
                }
                else if (hasReadOnly && !hasReadWrite)
                {
                    AccessRCB_TextBoxTextChangedBlocked = true;
                    AccessRCB.SelectedItem = ribbonLabel2;
                    AccessRCB_TextBoxTextChangedBlocked = false;
                }
            } else
            {
                AccessRCB.Enabled = false;
            }
        }

        /// <summary>
        /// True only while MainDGV_SelectionChanged sets the combo from the rows.
        /// </summary>
        bool AccessRCB_TextBoxTextChangedBlocked = false;

        /// <summary>
        /// Applies the combo choice to the selected rows; ribbonLabel1 means ReadWrite and anything
        /// else ReadOnly.
        /// </summary>
        private void AccessRCB_TextBoxTextChanged(object sender, EventArgs e)
        {
            if (AccessRCB_TextBoxTextChangedBlocked) return;
            bool ReadWrite = (AccessRCB.SelectedItem == ribbonLabel1);
            foreach (DataGridViewRow r in MainDGV.SelectedRows)
            {
                if (r.Tag != null)
                {
                    var symb = r.Tag as Symbol;
                    // Rows without SupportedRW keep their access; Supported is not checked here.
                    if (symb.SupportedRW)
                    {
                        symb.RW = ReadWrite;
                        r.Cells[8].Value = ReadWrite ? "ReadWrite" : "ReadOnly";
                    }
                }
            }
        }
    }
}
