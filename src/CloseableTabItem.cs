using System.Windows;
using System.Windows.Controls;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// A tab whose template part named PART_Close raises a bubbling CloseTab event from the tab
    /// itself.
    /// </summary>
    public class CloseableTabItem : TabItem
    {
        public static readonly RoutedEvent CloseTabEvent = 
            EventManager.RegisterRoutedEvent( "CloseTab", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), 
            typeof( CloseableTabItem ) );

        public event RoutedEventHandler CloseTab
        {
            add { this.AddHandler( CloseTabEvent, value ); }
            remove { this.RemoveHandler( CloseTabEvent, value ); }
        }

        #region Close Button Stuff

        static CloseableTabItem()
        {
            // Points the default style lookup at this type, so a style keyed by CloseableTabItem
            // must exist in the theme resources for the template to apply.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( CloseableTabItem ),
                new FrameworkPropertyMetadata(typeof( CloseableTabItem ) ) );
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without a PART_Close button simply has no close behaviour.
            if( GetTemplateChild( "PART_Close" ) is Button closeButton )
            {
                closeButton.Click += closeButton_Click;
            }
        }

        private void closeButton_Click( object sender, RoutedEventArgs e )
        {
            // The tab is given as source so handlers higher in the tree know which tab to remove;
            // the tab does not remove itself.
            this.RaiseEvent( new RoutedEventArgs( CloseTabEvent, this ) );
        }

        #endregion
    }
}
