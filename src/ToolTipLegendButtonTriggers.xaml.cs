/*
 * A window whose code-behind only loads its XAML markup, with no state or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for ToolTipLegendButtonTriggers.xaml
    /// </summary>
    public partial class ToolTipLegendButtonTriggers : Window
    {
        public ToolTipLegendButtonTriggers()
        {
            InitializeComponent();
        }
    }
}
