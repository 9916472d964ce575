/*
 * Lets the user choose which of eight file extensions get a context-menu association. The
 * constructor loads each extension's current state into a checkbox, and OK folds the checked boxes
 * into one combined FileExtCOM value. If the process is an administrator, that value is applied
 * directly. Otherwise the same executable is relaunched elevated with the value on its command
 * line, and this window waits for it to exit before closing.
 */
using System.Windows;


namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// ChangeFileExt.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeFileExt : Window
    {
        public ChangeFileExt()
        {
            InitializeComponent();

            // Each checkbox starts from the state CheckFileExtContextMenu reports for its
            // extension, so the dialog shows the current registration rather than defaults.
            checkBoxFileAssociationSav.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.SAV);
            checkBoxFileAssociationDsv.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.DSV);
            checkBoxFileAssociationDat.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.DAT);
            checkBoxFileAssociation0.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM._0);
            checkBoxFileAssociationPcd.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.PCD);
            checkBoxFileAssociationPgt.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.PGT);
            checkBoxFileAssociationPgf.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.PGF);
            checkBoxFileAssociationPga.IsChecked = Functions.CheckFileExtContextMenu(Functions.FileExtCOM.PGA);
        }


        // Button
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Starts from None and ORs in one flag per checked box. Unchecked or null boxes add
            // None, so all unchecked yields None.
            Functions.FileExtCOM FileExts = Functions.FileExtCOM.None;
            FileExts = FileExts | ((checkBoxFileAssociationSav.IsChecked == true) ? Functions.FileExtCOM.SAV : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationDsv.IsChecked == true) ? Functions.FileExtCOM.DSV : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationDat.IsChecked == true) ? Functions.FileExtCOM.DAT : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociation0.IsChecked == true) ? Functions.FileExtCOM._0 : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationPcd.IsChecked == true) ? Functions.FileExtCOM.PCD : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationPgt.IsChecked == true) ? Functions.FileExtCOM.PGT : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationPgf.IsChecked == true) ? Functions.FileExtCOM.PGF : Functions.FileExtCOM.None);
            FileExts = FileExts | ((checkBoxFileAssociationPga.IsChecked == true) ? Functions.FileExtCOM.PGA : Functions.FileExtCOM.None);


            // Without admin rights, the change is handed to an elevated copy of this program.
            if (Functions.IsAdmin())
            {
                Functions.ChangeFileExtContextMenu(FileExts);
            }
            else
            {

                try
                {
                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                    info.FileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // "runas" asks Windows to start the process elevated; if the user declines the
                    // prompt, Start throws and the catch reports it.
                    info.Verb = "runas";
                    // The flags go as their unsigned numeric value, so the elevated instance gets
                    // the whole combination in one argument.
                    info.Arguments = string.Format("/changeregext {0}", (uint)FileExts);
                    info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo = info;
                    process.Start();
                    // Blocks until the elevated instance finishes, so the dialog closes only after
                    // the change was attempted.
                    process.WaitForExit();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }

            // Set to true even when the elevated launch failed and a warning was shown.
            DialogResult = true;
            Close();
        }


        // Button
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
