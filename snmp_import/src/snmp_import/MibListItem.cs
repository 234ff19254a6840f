/*
 * Wraps a ribbon item as a list entry that displays its text.
 */
using System.Windows.Forms;

namespace snmp_import
{
    public class MibListItem
    {
        public string Text;
        public string FileName;

        public MibListItem(RibbonItem it)
        {
            this.Text = it.Text;
            // Stays null when the tag isn't a string.
            this.FileName = it.Tag as string;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
