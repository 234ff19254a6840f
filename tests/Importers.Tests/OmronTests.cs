/*
 * Runs the Omron FINS importer's form on two sample symbol files. The first test reads the output
 * path from a command file laid out over several lines and from the usual one-line file. It then
 * parses a .cxr file, where the last two grid rows are read-only and red, checks all rows, changes
 * the access of the sixth row, and imports. The second test parses a .txt export. Names reads the
 * second column of every grid row.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Importers.Tests
{
    public class OmronTests
    {
        static string[] Names(FormDriver driver) =>
            driver.Get<DataGridView>("MainDGV").Rows.Cast<DataGridViewRow>().Select(r => (string) r.Cells[1].Value).ToArray();

        [Fact]
        public void CxrSymbolsParseChecksAndImportToTheCommandFilesCsv()
        {
            // The CSVFile key may also start a line of the command file.
            using (var driver = new FormDriver(typeof(omron_fins_import.MainForm), csv => "{\n\"CSVFile\": \"" + csv + "\"\n}"))
                Assert.Equal(driver.Out, driver.Get<string>("OutFilePath"));
            using (var driver = new FormDriver(typeof(omron_fins_import.MainForm)))
            {
                Assert.Equal(driver.Out, driver.Get<string>("OutFilePath"));

                driver.Call("ParseSymbols", FormDriver.Data("omron.cxr"));
                // A repeated name gets the suffixes _1 and _2, the array expands to Table[0]
                // through Table[2], and each timer and counter splits into a completion flag row
                // and a PV row.
                Assert.Equal(new[] { "Start", "Out", "Aux", "Hold", "Work", "Level", "Level_1", "Level_2", "Name", "Table[0]", "Table[1]", "Table[2]", "T1_CF", "T1_PV", "C1_CF", "C1_PV", "Odd", "Free" }, Names(driver));
                var grid = driver.Get<DataGridView>("MainDGV");
                // Skipping 16 rows leaves Odd and Free, the last two of the 18.
                foreach (var row in grid.Rows.Cast<DataGridViewRow>().Skip(16))
                {
                    Assert.True(row.ReadOnly);
                    Assert.Equal(Color.Red, row.DefaultCellStyle.ForeColor);
                }

                driver.Click("CheckAllRB_Click");
                grid.ClearSelection();
                // Rows[5] is Level, which must export as ReadOnly, while Level_2 keeps ReadWrite.
                grid.Rows[5].Selected = true;
                driver.Get<RibbonComboBox>("AccessRCB").SelectedItem = driver.Get<RibbonLabel>("ribbonLabel2");
                driver.Click("ImportRB_Click");

                var lines = driver.Exported();
                Assert.Equal(17, lines.Length);
                // The exported values include Start's bit as 01, the timer and counter addresses
                // with four digits such as 0001, and the string Name with length 10.
                Assert.Contains("Start;bool;ReadOnly;Кнопка пуск;CIO Area (CIO)-Bit;BOOL;0;01;1", lines);
                Assert.Contains("Hold;int32;ReadWrite;percent prefix;Holding Bit Area (HR)-Word;DINT;10;0;1", lines);
                Assert.Contains("Level;int16;ReadOnly;level;DM Area (DM)-Word;INT;100;0;1", lines);
                Assert.Contains("Level_2;int16;ReadWrite;same name again;DM Area (DM)-Word;INT;102;0;1", lines);
                Assert.Contains("Name;string;ReadWrite;text;DM Area (DM)-Word;STRING;200;0;10", lines);
                Assert.Contains("Table[2];int16;ReadWrite;array[2];DM Area (DM)-Word;INT;302;0;1", lines);
                Assert.Contains("T1_PV;bool;ReadOnly;timer;Timer Area (TIM)-PV;BOOL;0001;0;1", lines);
                Assert.Contains("C1_CF;bool;ReadOnly;counter;Counter Area (CNT)-Completion Flag;BOOL;0002;0;1", lines);
                Assert.Contains("C1_PV;bool;ReadOnly;counter;Counter Area (CNT)-PV;BOOL;0002;0;1", lines);
            }
        }

        [Fact]
        public void TxtSymbolsSkipTheHeaderAndStopAtABlankLine()
        {
            using (var driver = new FormDriver(typeof(omron_fins_import.MainForm)))
            {
                // The handler name ParceSymbolsTxt is used as it stands.
                driver.Call("ParceSymbolsTxt", FormDriver.Data("omron.txt"));
                // Only five names come back, with no header line and nothing after the blank line.
                Assert.Equal(new[] { "Speed", "Flags[0]", "Flags[1]", "Count", "Spare" }, Names(driver));
                var row = driver.Get<DataGridView>("MainDGV").Rows[2];
                // Cells 2 to 5 hold data type, size, area and address.
                Assert.Equal(new object[] { "BOOL", "Word", "Holding Bit Area (HR)", "21" }, new[] { row.Cells[2].Value, row.Cells[3].Value, row.Cells[4].Value, row.Cells[5].Value });
            }
        }
    }
}
