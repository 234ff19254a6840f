/*
 * Shows every cell of a table in a check list and returns the ticked ones. The constructor wraps
 * each cell in a CellItem, and SelectedCells unwraps the ticked items, whichever button closed the
 * form.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace snmp_import
{
    /// <summary>
    /// Shows the cells of a table by instance index; the cells the user ticks are SelectedCells
    /// after OK.
    /// </summary>
    public class TableForm : Form
    {
        readonly CheckedListBox CellsCLB = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public TableForm(string tableName, Dictionary<string, List<MainForm.TableCell>> cells)
        {
            Text = tableName;
            Width = 600;
            Height = 400;
            // Cells of all rows go into one flat list; a row key is shown only through each cell's
            // own Index.
            foreach (var row in cells)
            {
                foreach (var cell in row.Value)
                {
                    CellsCLB.Items.Add(new CellItem(cell));
                }
            }
            Controls.Add(CellsCLB);
            Controls.Add(DialogButtons.Create(this));
        }

        public List<MainForm.TableCell> SelectedCells
        {
            get
            {
                var selected = new List<MainForm.TableCell>();
                // CheckedItems holds CellItem wrappers, and each read builds a new list, which is
                // empty when nothing is ticked.
                foreach (CellItem item in CellsCLB.CheckedItems)
                {
                    selected.Add(item.Cell);
                }
                return selected;
            }
        }

        class CellItem
        {
            public readonly MainForm.TableCell Cell;

            public CellItem(MainForm.TableCell cell)
            {
                Cell = cell;
            }

            /// <summary>
            /// The list displays this text. For example, index 2, name ifDescr and value eth0 give
            /// "2  ifDescr = eth0".
            /// </summary>
            public override string ToString()
            {
                return Cell.Index + "  " + Cell.Name + " = " + Cell.Value;
            }
        }
    }
}
