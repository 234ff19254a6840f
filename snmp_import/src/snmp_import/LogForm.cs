/*
 * Shows the given log lines in an 800 by 500 form, centred on its parent, in a read-only text box
 * that scrolls both ways and does not wrap.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace snmp_import
{
    /// <summary>
    /// Shows the log of the last tool run.
    /// </summary>
    public class LogForm : Form
    {
        public LogForm(List<string> log)
        {
            Text = "Log";
            Width = 800;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            var text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            // Copies the list under its own lock, so a writer that also locks it cannot change it
            // mid-copy; later entries do not appear.
            lock (log)
            {
                text.Lines = log.ToArray();
            }
            Controls.Add(text);
        }
    }
}
