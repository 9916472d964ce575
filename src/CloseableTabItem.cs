using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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
            // the tab does not remove itself. It is selected first, so a save prompt saves this tab.
            this.IsSelected = true;
            this.RaiseEvent( new RoutedEventArgs( CloseTabEvent, this ) );
        }
        protected override void OnMouseDown( MouseButtonEventArgs e )
        {
            // A middle click closes the tab (handled by its MouseDown handlers, which run after
            // this): select it first, as for the close button.
            if( e.ChangedButton == MouseButton.Middle )
            {
                this.IsSelected = true;
            }
            base.OnMouseDown( e );
        }

        #endregion
    }
}
