/*
 * Shows a modal window in which the user picks one of three new-file kinds, and returns that
 * choice through the ShowDialog method. Each button stores its kind and closes the window, and
 * ShowDialog then returns the stored value.
 */
using System.Windows.Controls;
using System.Windows;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaktionslogik für NewFile.xaml
    /// </summary>
    public partial class NewFile : Window
    {

        /// <summary>
        /// None is the first member, so it is the default value; closing the window without a
        /// button leaves newFileType as None, the same as Cancel.
        /// </summary>
        public enum NewFileType { None, PCD, PGT, PGF }
        public NewFileType newFileType { get; set; }

        public NewFile()
        {
            InitializeComponent();
        }

        private void buttonPCD_Click(object sender, RoutedEventArgs e)
        {
            newFileType = NewFileType.PCD;
            Close();
        }

        private void buttonPGT_Click(object sender, RoutedEventArgs e)
        {
            newFileType = NewFileType.PGT;
            Close();
        }

        private void buttonPGF_Click(object sender, RoutedEventArgs e)
        {
            newFileType = NewFileType.PGF;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            newFileType = NewFileType.None;
            Close();
        }

        /// <summary>
        /// Hides Window.ShowDialog with the new modifier; this version runs only when it is called
        /// through a NewFile reference, since a Window reference calls the base method and gets its
        /// bool? result.
        /// </summary>
        public new NewFileType ShowDialog()
        {
            base.ShowDialog();
            return newFileType;
        }
    }
}
