using System.Windows;

// Themes/Generic.xaml holds the default style of CloseableTabItem.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
