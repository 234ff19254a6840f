/*
 * Loads a symbol list from a .cxr file or a tab-separated text file, turns each line into Symbol
 * objects, and shows one grid row per symbol with the Symbol stored in the row's Tag. The user
 * then checks rows and sets read/write access through the grid and the ribbon, and
 * CheckImportEnable keeps the Import button in step after each change. Import writes the checked
 * rows as semicolon-separated lines to OutFilePath and closes the form. OutFilePath starts as
 * mpsimport.csv and can be replaced by a command file passed as the first program argument, which
 * is read at Load.
 */
using omron_fins_import.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace omron_fins_import
{
  public partial class MainForm : System.Windows.Forms.RibbonForm
  {
    /// <summary>
    /// Holds every parsed symbol in file order, and each one is also the Tag of its grid row, so
    /// both parse methods clear the list and the grid together before refilling them.
    /// </summary>
    private List<Symbol> Symbols = new List<Symbol>();
    /// <summary>
    /// A relative path, so it resolves against the working directory; ReadCommandFile may replace
    /// it.
    /// </summary>
    private string OutFilePath = "mpsimport.csv";
    /// <summary>
    /// Rows that were selected when a multi-row checkbox toggle happened; RestoreSelection selects
    /// them again after the grid has finished handling the click.
    /// </summary>
    private List<DataGridViewRow> SavedSelection = new List<DataGridViewRow>();
    /// <summary>
    /// Set while code assigns AccessRCB.SelectedItem itself, so the text-changed handler does not
    /// write that value back to every selected symbol.
    /// </summary>
    private bool AccessRCB_TextBoxTextChangedBlocked;

    public MainForm()
    {
      InitializeComponent();
      // The designer leaves the ribbon minimized, and this shows it expanded once the form is
      // built.
      Ribbon.Minimized = false;
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      System.Windows.Forms.Theme.ColorTable = new InstRibbonTheme();
      if (Program.Args.Length > 0)
      {
        // Only the first argument is used, as the path of a command file.
        ReadCommandFile(Program.Args[0]);
      }
    }

    /// <summary>
    /// Reads the file in code page 1251 and, on each line holding the quoted key "CSVFile", takes
    /// the text between the next pair of double quotes as OutFilePath; the last such line wins.
    /// Example: for "CSVFile"="out.csv", i first points at the key's opening quote, i+9 skips the
    /// 9-character key, the next quote opens the value and j closes it, giving out.csv. A line with
    /// no closing quote leaves the path unchanged.
    /// </summary>
    private void ReadCommandFile(string fileName)
    {
      using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(1251)))
      {
        while (true)
        {
          string s = sr.ReadLine();
          if (s == null)
          {
            break;
          }
          if (s.Contains("\"CSVFile\""))
          {
            int i = s.IndexOf("\"CSVFile\"");
            if (i >= 0)
            {
              i = s.IndexOf("\"", i + 9);
              if (i > 0)
              {
                int j = s.IndexOf("\"", i + 1);
                if (j > 0)
                {
                  OutFilePath = s.Substring(i + 1, j - i - 1) ;
                }
              }
            }
          }
        }
      }
    }

    private void HelpRB_Click(object sender, EventArgs e)
    {
      // F1 also reaches this handler through MainForm_KeyDown.
      if (HelpApplication.HELP.ShowHelp("import_tegov_omron.html") == false)
      {
        MessageBox.Show(Properties.Resources.HelpNotFoundMessage,
                        Properties.Resources.TranslateErrorCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void FileOpenRB_Click(object sender, EventArgs e)
    {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = Properties.Resources.FileType;
      ofd.Multiselect = false;
      ofd.CheckFileExists = true;
      if (ofd.ShowDialog() == DialogResult.OK)
      {
        // The extension is lowercased before the check, so .CXR also counts, and every other
        // extension goes to the text parser.
        if (Path.GetExtension(ofd.FileName).ToLower() == ".cxr")
        {
          ParseSymbols(ofd.FileName);
        }
        else
        {
          ParceSymbolsTxt(ofd.FileName);
        }
      }
    }

    /// <summary>
    /// Skips the first line, trims leading tabs from each following line, stops at the first line
    /// that is empty after trimming, and hands each remaining line to ParseSymbolLine. It then adds
    /// a grid row per symbol, or shows the EmptyFile message if nothing was parsed.
    /// </summary>
    private void ParceSymbolsTxt(string fileName)
    {
      MainDGV.Rows.Clear();
      Symbols.Clear();
      bool firstLine = true;
      using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(1251)))
      {
        while (true)
        {
          string s = sr.ReadLine();
          if (s == null)
          {
            break;
          }
          if (firstLine)
          {
            firstLine = false;
          }
          else
          {
            s = s.TrimStart('\t');
            if (s.Length == 0)
            {
              // This is break rather than continue, so every line after the first blank one is
              // ignored.
              break;
            }
            ParseSymbolLine(s);
          }
        }
      }

      if (Symbols.Count > 0)
      {
        foreach (Symbol symbol in Symbols)
        {
          int r = MainDGV.Rows.Add(symbol.GetDGVRow());
          MainDGV.Rows[r].Tag = symbol;
          if (symbol.Supported == false)
          {
            // Unsupported symbols stay visible but are red and read-only, and every checking
            // handler also skips them through Supported.
            MainDGV.Rows[r].ReadOnly = true;
            MainDGV.Rows[r].DefaultCellStyle.ForeColor = Color.Red;
            MainDGV.Rows[r].DefaultCellStyle.SelectionForeColor = Color.Red;
          }
        }
      }
      else
      {
        MessageBox.Show(Properties.Resources.EmptyFile, Properties.Resources.TranslateErrorCaption);
      }
    }

    /// <summary>
    /// Parses only the lines between a line containing &lt;SYMBOL&gt; and the next line containing
    /// &lt;/SYMBOL&gt;; the marker lines themselves are not parsed, and reading stops at the
    /// closing marker. The grid is filled the same way as in ParceSymbolsTxt.
    /// </summary>
    private void ParseSymbols(string fileName)
    {
      MainDGV.Rows.Clear();
      Symbols.Clear();
      bool symbolSection = false;
      using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(1251)))
      {
        while (true)
        {
          string l = sr.ReadLine();
          if (l == null)
          {
            break;
          }
          if (l.Contains("<SYMBOL>"))
          {
            symbolSection = true;
          }
          else if (l.Contains("</SYMBOL>"))
          {
            symbolSection = false;
            break;
          }
          else
          {
            if (symbolSection)
            {
              ParseSymbolLine(l);
            }
          }
        }
      }

      if (Symbols.Count > 0)
      {
        foreach (Symbol symbol in Symbols)
        {
          int r = MainDGV.Rows.Add(symbol.GetDGVRow());
          MainDGV.Rows[r].Tag = symbol;
          if (symbol.Supported == false)
          {
            MainDGV.Rows[r].ReadOnly = true;
            MainDGV.Rows[r].DefaultCellStyle.ForeColor = Color.Red;
            MainDGV.Rows[r].DefaultCellStyle.SelectionForeColor = Color.Red;
          }
        }
      }
      else
      {
        MessageBox.Show(Properties.Resources.EmptyFile, Properties.Resources.TranslateErrorCaption);
      }
    }

    /// <summary>
    /// Splits the line on tabs after trimming leading spaces: field 0 is the name, field 1 the
    /// type, field 2 the address, and field 3 is passed as the last Symbol argument. Lines with
    /// fewer than four fields or an empty name are ignored.
    /// </summary>
    private void ParseSymbolLine(string l)
    {
      string[] fields = l.TrimStart(' ').Split('\t');
      if ((fields.Length > 3) && (fields[0] != ""))
      {
        if (fields[2] == "")
        {
          // Arguments are evaluated left to right, so ConvertType has already rewritten COUNTER or
          // TIMER to BOOL in fields[1] before fields[1] is read for the next argument.
          Symbols.Add(new Symbol(fields[0], ConvertType(ref fields[1]), fields[1], "", "", "", "", "", fields[3]));
        }
        else
        {
          string memAddress = "";
          string memArea = "";
          string bitNum = "";
          string comment = "";
          string arrayLength = "";
          bool isArray = false;
          // A type such as INT[10] splits into {"INT","10",""}, leaving the base type in fields[1]
          // and 10 in arrayLength. For STRING the bracket value is kept as the length and the
          // symbol is not expanded into elements.
          if (fields[1].Contains('['))
          {
            string[] p = fields[1].Split('[', ']');
            fields[1] = p[0];
            arrayLength = p[1];
            if (fields[1] != "STRING")
            {
              isArray = true;
            }
          }
          // The dataType output of ParseAddress ("Bit", "Word" or "Completion Flag") lands in
          // comment.
          ParseAddress(fields[2], ref comment, ref memArea, ref memAddress, ref bitNum);

          if ((memAddress != "") && (memArea != ""))
          {
            if (isArray)
            {
              // Int32.Parse throws if the length or address is not numeric. Example: Arr of length
              // 3 at D100 yields Arr[0] at 100, Arr[1] at 101 and Arr[2] at 102. arrayLength is
              // cleared so the elements carry no length, and these names are not checked for
              // duplicates.
              int len = Int32.Parse(arrayLength);
              int offset = Int32.Parse(memAddress);
              arrayLength = "";
              string type = ConvertType(ref fields[1]);
              for (int i = 0; i < len; i++)
              {
                Symbols.Add(new Symbol(fields[0] + "[" + i.ToString() + "]", type, fields[1], comment, memArea, (offset + i).ToString(), bitNum, arrayLength, fields[3] + "[" + i.ToString() + "]"));
              }
            }
            else
            {
              // This is a copy, because ConvertType rewrites COUNTER and TIMER to BOOL. The
              // comparisons below still need the original fields[1].
              string t = fields[1];
              string type = ConvertType(ref t);
              // A counter or timer yields two Bool symbols, name_CF and name_PV, at the same
              // address, and the area is fixed here regardless of what ParseAddress returned.
              if (fields[1] == "COUNTER")
              {
                Symbols.Add(new Symbol(fields[0] + "_CF", type, t, "Completion Flag", "Counter Area (CNT)", memAddress, bitNum, arrayLength, fields[3]));
                Symbols.Add(new Symbol(fields[0] + "_PV", type, t, "PV", "Counter Area (CNT)", memAddress, bitNum, arrayLength, fields[3]));
              }
              else if (fields[1] == "TIMER")
              {
                Symbols.Add(new Symbol(fields[0] + "_CF", type, t, "Completion Flag", "Timer Area (TIM)", memAddress, bitNum, arrayLength, fields[3]));
                Symbols.Add(new Symbol(fields[0] + "_PV", type, t, "PV", "Timer Area (TIM)", memAddress, bitNum, arrayLength, fields[3]));
              }
              else
              {
                Symbol symbol = new Symbol(fields[0], type, t, comment, memArea, memAddress, bitNum, arrayLength, fields[3]);
                // Only this branch checks names: AddIndex is called until no symbol already in the
                // list has the same Name.
                while (Symbols.Exists(x => x.Name == symbol.Name))
                {
                  symbol.AddIndex();
                }
                Symbols.Add(symbol);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps a type name to an output type name. COUNTER and TIMER also rewrite the caller's
    /// variable to BOOL, and unknown names return "?" followed by the name, so TIME gives ?TIME.
    /// </summary>
    private string ConvertType(ref string v)
    {
      switch (v)
      {
        case "BOOL":
          return "Bool";

        case "COUNTER":
          v = "BOOL";
          return "Bool";

        case "TIMER":
          v = "BOOL";
          return "Bool";

        case "INT":
          return "Int16";

        case "UINT":
          return "UInt16";

        case "UINT_BCD":
          return "UInt16";

        case "WORD":
          return "UInt16";

        case "LWORD":
          return "UInt64";

        case "DWORD":
          return "UInt32";

        case "DINT":
          return "Int32";

        case "UDINT":
          return "UInt32";

        case "UDINT_BCD":
          return "UInt32";

        case "REAL":
          return "Float";

        case "LREAL":
          return "Double";

        case "STRING":
          return "String";

        case "LINT":
          return "Int64";

        case "ULINT":
          return "UInt64";

        case "ULINT_BCD":
          return "UInt64";

        case "BYTE":
          return "UInt16";

        case "USINT":
          return "UInt16";

        case "SINT":
          return "Int16";

        default:
          return "?" + v;
      }
    }

    /// <summary>
    /// Removes every '%', treats any '.' as marking a bit address, and picks the area from the
    /// first character. Example: %D100.5 becomes D100.5, giving DM Area, dataType Bit, address 100
    /// and bit 5.
    /// </summary>
    private void ParseAddress(string v, ref string dataType, ref string memArea, ref string memAddress, ref string bitNum)
    {
      v = v.Replace("%", "");
      bool bit = v.Contains('.');
      memArea = ExtractMemArea(v[0], bit, ref dataType);
      if (memArea != "")
      {
        ExtractAddress(v, bit, ref memAddress, ref bitNum);
      }
    }

    private void ExtractAddress(string v, bool bit, ref string memAddress, ref string bitNum)
    {
      // Only one leading letter is dropped, and CIO addresses that start with a digit are kept
      // whole.
      if (Char.IsLetter(v[0]))
      {
        v = v.Substring(1);
      }
      if (bit)
      {
        // With the text 12.03 this gives address 12 and bit 03, and any part after a second dot is
        // ignored.
        string[] p = v.Split('.');
        memAddress = p[0];
        bitNum = p[1];
      }
      else
      {
        memAddress = v;
      }
    }

    private string ExtractMemArea(char v, bool bit, ref string dataType)
    {
      // For T and C the dataType is Completion Flag whether or not a bit was given. An unknown
      // first letter X returns "? (X)" and leaves dataType unchanged.
      if (Char.IsDigit(v))
      {
        dataType = bit ? "Bit" : "Word";
        return "CIO Area (CIO)";
      }
      switch (v)
      {
        case 'A':
          dataType = bit ? "Bit" : "Word";
          return "Auxiliary Bit Area (AR)";

        case 'D':
          dataType = bit ? "Bit" : "Word";
          return "DM Area (DM)";

        case 'H':
          dataType = bit ? "Bit" : "Word";
          return "Holding Bit Area (HR)";

        case 'W':
          dataType = bit ? "Bit" : "Word";
          return "Work Area (WR)";

        case 'T':
          dataType = "Completion Flag";
          return "Timer Area (TIM)";

        case 'C':
          dataType = "Completion Flag";
          return "Counter Area (CNT)";

        default:
          return "? (" + v.ToString() + ")";
      }
    }

    private void ImportRB_Click(object sender, EventArgs e)
    {
      // FileMode.Create overwrites any existing file, and Encoding.Unicode writes UTF-16 with a
      // byte-order mark. The form closes right after writing.
      using (FileStream fs = File.Open(OutFilePath, FileMode.Create))
      {
        using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode))
        {
          string table = GetTagsTable();
          sw.Write(table);
          sw.Flush();
        }
      }
      Close();
    }

    private string GetTagsTable()
    {
      StringBuilder sb = new StringBuilder();
      // The header has nine fields, and each data line below writes nine values in the same order.
      sb.AppendLine("Name;DataType;Access;Comment;MemoryArea;InterpretAs;MemoryAddress;BitAddress;Len");
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        // Only checked rows are written, and rows whose cell 2 starts with "?" are skipped; this
        // is the same test CheckImportEnable uses.
        if ((bool)r.Cells[0].Value)
        {
          if (r.Cells[2].Value.ToString().StartsWith("?") == false)
          {
            string addr = r.Cells[6].Value.ToString();
            // An empty address is written as 0 and an empty bit address as 1.
            if (addr == "") addr = "0";
            string bitAddr = r.Cells[7].Value.ToString();
            if (bitAddr == "") bitAddr = "1";

            Symbol symbol = r.Tag as Symbol;
            // Access comes from symbol.RW rather than from cell 8, and the fifth field joins cell
            // 4 and symbol.DataType with a hyphen.
            string s = r.Cells[1].Value?.ToString() + ";" +
                       symbol.TypeInOPC.ToLower() + ";" +
                       (symbol.RW ? "ReadWrite" : "ReadOnly") + ";" +
                       r.Cells[9].Value?.ToString() + ";" +
                       r.Cells[4].Value?.ToString() + "-" + symbol.DataType + ";" +
                       r.Cells[2].Value?.ToString() + ";" +
                       r.Cells[5].Value?.ToString() + ";" +
                       addr + ";" +
                       bitAddr;
            sb.AppendLine(s);
          }
        }
      }
      return sb.ToString();
    }

    private void MainDGV_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        if (e.RowIndex < 0)
        {
          return;
        }
        // A right-click sets the clicked row and every row below it to the inverse of the clicked
        // row's state, skipping unsupported rows. Example: right-clicking unchecked row 2 of 5
        // checks rows 2, 3 and 4.
        bool state = (bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
        for (int i = e.RowIndex; i < MainDGV.Rows.Count; i++)
        {
          if ((MainDGV.Rows[i].Tag as Symbol).Supported == true)
          {
            MainDGV.Rows[i].Cells[0].Value = !state;
          }
        }
      }
      else
      {
        if (e.RowIndex < 0)
        {
          return;
        }
        int selectedRowsCount = MainDGV.SelectedRows.Count;
        if (e.ColumnIndex == 0)
        {
          // Every selected supported row gets the inverse of the clicked row's state. The
          // selection is then saved because the click itself will change it, and
          // MainDGV_CellContentClick restores it.
          if (selectedRowsCount > 1)
          {
            bool state = (bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
            foreach (DataGridViewRow r in MainDGV.SelectedRows)
            {
              if ((r.Tag as Symbol).Supported == true)
              {
                r.Cells[0].Value = !state;
              }
            }
            SaveSelection();
          }
          else if (selectedRowsCount > 0)
          {
            // Both branches toggle a single row, either the clicked row when it is not the
            // selected one or the selected row itself.
            if (e.RowIndex != MainDGV.SelectedRows[0].Cells[0].RowIndex)
            {
              if ((MainDGV.Rows[e.RowIndex].Tag as Symbol).Supported == true)
              {
                MainDGV.Rows[e.RowIndex].Cells[0].Value = !(bool)MainDGV.Rows[e.RowIndex].Cells[0].Value;
              }
            }
            else
            {
              if ((MainDGV.SelectedRows[0].Tag as Symbol).Supported == true)
              {
                MainDGV.SelectedRows[0].Cells[0].Value = !(bool)MainDGV.SelectedRows[0].Cells[0].Value;
              }
            }
          }
        }
        else if (e.ColumnIndex == 8)
        {
          // A click in column 8 toggles RW on the Symbol and keeps the cell text matching it.
          Symbol symbol = MainDGV.Rows[e.RowIndex].Tag as Symbol;
          if (symbol.Supported)
          {
            if (symbol.RW)
            {
              symbol.RW = false;
              MainDGV.Rows[e.RowIndex].Cells[8].Value = "ReadOnly";
            }
            else
            {
              symbol.RW = true;
              MainDGV.Rows[e.RowIndex].Cells[8].Value = "ReadWrite";
            }
          }
        }
        else
        {
          // Clicks in other columns forget the saved selection, so a later content click does not
          // select those rows again.
          SavedSelection.Clear();
        }
      }
      CheckImportEnable();
    }

    /// <summary>
    /// Enables Import as soon as a checked row passes the same "?" filter GetTagsTable uses, so
    /// Import is enabled exactly when the export would contain at least one data line.
    /// </summary>
    private void CheckImportEnable()
    {
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        if ((bool)r.Cells[0].Value && (r.Cells[2].Value.ToString().StartsWith("?") == false))
        {
          ImportRB.Enabled = true;
          return;
        }
      }
      ImportRB.Enabled = false;
    }

    private void SaveSelection()
    {
      SavedSelection.Clear();
      foreach (DataGridViewRow r in MainDGV.SelectedRows)
      {
        SavedSelection.Add(r);
      }
    }

    private void RestoreSelection()
    {
      // A single saved row is not restored, because a one-row selection needs no restoring.
      if (SavedSelection.Count > 1)
      {
        foreach (DataGridViewRow r in MainDGV.Rows)
        {
          r.Selected = false;
        }
        foreach (DataGridViewRow r in SavedSelection)
        {
          r.Selected = true;
        }
      }
    }

    private void MainDGV_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      RestoreSelection();
      CheckImportEnable();
    }

    private void CheckRB_Click(object sender, EventArgs e)
    {
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        if (r.Selected && ((r.Tag as Symbol).Supported == true))
        {
          r.Cells[0].Value = true;
        }
      }
      CheckImportEnable();
    }

    private void UncheckRB_Click(object sender, EventArgs e)
    {
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        // Unsupported rows are unchecked too, which is harmless since no handler checks them.
        if (r.Selected)
        {
          r.Cells[0].Value = false;
        }
      }
      CheckImportEnable();
    }

    private void CheckAllRB_Click(object sender, EventArgs e)
    {
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        if ((r.Tag as Symbol).Supported == true)
        {
          r.Cells[0].Value = true;
        }
      }
      CheckImportEnable();
    }

    private void CheckNoneRB_Click(object sender, EventArgs e)
    {
      foreach (DataGridViewRow r in MainDGV.Rows)
      {
        r.Cells[0].Value = false;
      }
      CheckImportEnable();
    }

    private void MainDGV_SelectionChanged(object sender, EventArgs e)
    {
      // The combo shows ribbonLabel1 when every selected symbol is read-write and ribbonLabel2
      // when every one is read-only. With a mix it keeps its previous item.
      if (MainDGV.SelectedRows.Count > 0)
      {
        AccessRCB.Enabled = true;
        bool hasReadOnly = false, hasReadWrite = false;

        foreach (DataGridViewRow r in MainDGV.SelectedRows)
        {
          if (r.Tag != null)
          {
            if ((r.Tag as Symbol).RW)
            {
              hasReadWrite = true;
            }
            else
            {
              hasReadOnly = true;
            }
          }
        }
        if (hasReadWrite && (hasReadOnly == false))
        {
          AccessRCB_TextBoxTextChangedBlocked = true;
          AccessRCB.SelectedItem = ribbonLabel1;
          AccessRCB_TextBoxTextChangedBlocked = false;
        }
        else if (hasReadOnly && (hasReadWrite == false))
        {
          AccessRCB_TextBoxTextChangedBlocked = true;
          AccessRCB.SelectedItem = ribbonLabel2;
          AccessRCB_TextBoxTextChangedBlocked = false;
        }
      }
      else
      {
        AccessRCB.Enabled = false;
      }
    }

    private void AccessRCB_TextBoxTextChanged(object sender, EventArgs e)
    {
      if (AccessRCB_TextBoxTextChangedBlocked == true)
      {
        return;
      }

      // Only ribbonLabel1 means read-write. The choice is written to every selected row that has a
      // Symbol, and cell 8 is updated to match.
      bool rw = AccessRCB.SelectedItem == ribbonLabel1;

      foreach (DataGridViewRow r in MainDGV.SelectedRows)
      {
        if (r.Tag != null)
        {
          (r.Tag as Symbol).RW = rw;
          r.Cells[8].Value = rw ? "ReadWrite" : "ReadOnly";
        }
      }
    }

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
      // Because the designer sets KeyPreview, F1 reaches this handler whichever control has focus.
      if (e.KeyCode == Keys.F1)
      {
        HelpRB_Click(sender, EventArgs.Empty);
      }
    }
  }
}
