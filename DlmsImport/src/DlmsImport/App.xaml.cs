namespace DlmsImport
{
    public partial class App : System.Windows.Application
    {
    }
}
