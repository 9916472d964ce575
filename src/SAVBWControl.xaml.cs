/*
 * Keeps a save's gift album and the nested PgaControl in step. Setting Sav or importing a .pga
 * file puts the save's album into the editor, and every edit reported by the editor is written
 * back into the save with SetPGA. Export writes the save's album to a file in its decrypted form.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for SAVBWControl.xaml
    /// </summary>
    public partial class SAVBWControl : System.Windows.Controls.UserControl
    {
        private SAV sav = new SAV();

        public SAVBWControl()
        {
            InitializeComponent();
            PgaControl.InformationVisible = false;
        }

        // Properties //
        public SAV Sav
        {
            get
            {
                return sav;
            }
            set
            {
                sav = value;
                ReloadGUI();
            }
        }

        // Function //
        public void ReloadGUI() // Resets the GUI according to the current Mystery Gift values
        {
            PgaControl.Pga = Sav.GetPGA();
        }

        // Events //
        private void buttonImportPGA_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog();
            OFD.Title = "Import Pokémon Mystery Gift Album for Black/White";
            OFD.Filter = "Pokémon Mystery Gift Album for Black/White (*.pga)|*.pga";
            if (OFD.ShowDialog() == DialogResult.OK)
            {
                // The imported album is stored in the save first and then read back through
                // ReloadGUI, so the editor shows the save's copy.
                Sav.SetPGA(new PGA(File.ReadAllBytes(OFD.FileName), false));
                ReloadGUI();
                PgaControl.ReloadGUI();
            }
        }

        private void buttonExportPGA_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.Title = "Export Pokémon Mystery Gift Album for Black/White";
            SFD.Filter = "Pokémon Mystery Gift Album for Black/White (*.pga)|*.pga";
            if (SFD.ShowDialog() == DialogResult.OK)
            {
                // Takes the album fresh from the save and writes its decrypted bytes.
                File.WriteAllBytes(SFD.FileName, Sav.GetPGA().RawDataDecrypted);
            }
        }

        private void PgaControl_ContentsChanged(object sender, RoutedEventArgs e)
        {
            // Pushes each reported album change into the save straight away.
            Sav.SetPGA(PgaControl.Pga);
        }
    }
}
