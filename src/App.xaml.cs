using System.Windows;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
