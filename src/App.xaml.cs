using System.Windows;

using spacedeskConsole;

namespace spacedeskConsole
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
