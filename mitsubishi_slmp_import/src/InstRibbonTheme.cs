using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The import programs' own ribbon colours, set as Theme.ColorTable when a form loads.
/// </summary>
internal sealed class InstRibbonTheme : RibbonProfesionalRendererColorTable
{
    public InstRibbonTheme()
    {
        RibbonBackground = Color.FromArgb(223, 233, 245);
        PanelBackground = Color.FromArgb(240, 245, 251);
        Text = Color.FromArgb(21, 66, 139);
    }
}
