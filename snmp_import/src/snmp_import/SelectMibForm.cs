using System.Windows.Forms;

namespace snmp_import
{
    /// <summary>
    /// Lists the MIB modules of the module box, all but "ALL", for the user to pick those to
    /// remove.
    /// </summary>
    public class SelectMibForm : Form
    {
        public ListBox listBox1 = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };

        public SelectMibForm(RibbonItemCollection items)
        {
            Text = Properties.Resources.SelectMib;
            foreach (RibbonItem item in items)
            {
                if (item.Text != "ALL")
                {
                    listBox1.Items.Add(new MibListItem(item));
                }
            }
            Controls.Add(listBox1);
            Controls.Add(DialogButtons.Create(this));
        }
    }

    /// <summary>
    /// OK and Cancel at the bottom of a dialog.
    /// </summary>
    static class DialogButtons
    {
        public static Control Create(Form form)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            panel.Controls.Add(cancel);
            panel.Controls.Add(ok);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.StartPosition = FormStartPosition.CenterParent;
            return panel;
        }
    }
}
