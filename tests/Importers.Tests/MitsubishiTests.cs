/*
 * Runs the Mitsubishi SLMP importer's form on a sample symbol CSV. It checks that the output path
 * is taken from the command file and that parsing fills 32 grid rows, with the unsupported rows
 * read-only and red. It then checks all rows, changes the access of one selected row, and imports.
 * The test expects semicolon-separated lines in out.csv and a closed form.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Importers.Tests
{
    public class MitsubishiTests
    {
        [Fact]
        public void ExportParsesChecksAndImportsToTheCommandFilesCsv()
        {
            using (var driver = new FormDriver(typeof(mitsubishi_slmp_import.MainForm)))
            {
                Assert.Equal(driver.Out, driver.Get<string>("OutFilePath"));

                driver.Call("ParseSymbols", FormDriver.Data("mitsubishi.csv"));
                var grid = driver.Get<DataGridView>("MainDGV");
                var rows = grid.Rows.Cast<DataGridViewRow>().ToList();
                Assert.Equal(32, rows.Count);
                Assert.True(grid.Columns["Column8"].Visible);
                foreach (var name in new[] { "Raw", "Local" })
                {
                    var red = rows.Single(r => (string) r.Cells[1].Value == name);
                    Assert.True(red.ReadOnly);
                    Assert.Equal(Color.Red, red.DefaultCellStyle.ForeColor);
                }

                driver.Click("CheckAllRB_Click");
                grid.ClearSelection();
                // Only the Link row is selected when the access is switched to the second label's
                // item, and Link must then export as ReadOnly.
                rows.Single(r => (string) r.Cells[1].Value == "Link").Selected = true;
                var access = driver.Get<RibbonComboBox>("AccessRCB");
                access.SelectedItem = driver.Get<RibbonLabel>("ribbonLabel2");
                driver.Click("ImportRB_Click");

                var lines = driver.Exported();
                Assert.Equal("Name;DataType;Access;Comment;MemoryArea;InterpretAs;MemoryAddress;BitAddress;Len", lines[0]);
                Assert.Equal(31, lines.Length);
                Assert.Contains("MotorOn;bool;ReadWrite;Двигатель;Internal relay (M)-Bit;BOOL;100;0;32", lines);
                Assert.Contains("Link;uint16;ReadOnly;link word;Link Register (W)-Word;WORD;26;0;32", lines);
                Assert.Contains("Start;bool;ReadOnly;;Input (X)-Bit;BOOL;10;0;32", lines);
                Assert.Contains("Flag;bool;ReadWrite;bit of D300;Data Register (D)-Word;BOOL;300;3;32", lines);
                // The timer T1 exports as three lines, TS, TC and TN, which share address 5.
                Assert.Equal(new[] { "T1-TS;bool;ReadWrite;timer;Timer (TS)-Bit;BOOL;5;0;32", "T1-TC;bool;ReadWrite;timer;Timer (TC)-Bit;BOOL;5;0;32", "T1-TN;uint16;ReadWrite;timer;Timer (TN)-Word;INT;5;0;32" },
                    lines.Where(l => l.StartsWith("T1-")));
                // Fields 7 and 8 of the Bits[ lines give word and bit. The bits run 14 and 15 in
                // word 900, then go on at bits 0 and 1 of word 901.
                Assert.Equal(new[] { "900;14", "900;15", "901;0", "901;1" }, lines.Where(l => l.StartsWith("Bits[")).Select(l => string.Join(";", l.Split(';').Skip(6).Take(2))));
                Assert.Equal(new[] { "500", "501", "502" }, lines.Where(l => l.StartsWith("Words[")).Select(l => l.Split(';')[6]));
                // The import also disposes the form.
                Assert.True(driver.Form.IsDisposed);
            }
        }
    }
}
