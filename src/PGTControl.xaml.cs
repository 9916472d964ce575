/*
 * Shows one PGT gift record in editable controls and writes the user's edits back into it.
 * Assigning Pgt or calling ReloadGiftGUI copies the record's fields into the controls with
 * isLoading set, so the change handlers that fire during that copy only redraw and neither store
 * values nor raise ContentsChanged. After loading, each edit is stored on the same pgt object and
 * then ContentsChanged is raised. The gift type number in the numeric box decides, through
 * UpdateGiftTypeGUI, which detail controls appear, and the type combo box and numeric box keep
 * each other in step. Pokémon gifts can also be edited in a dialog, imported or exported.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for PGTControl.xaml
    /// </summary>
    public partial class PGTControl : UserControl
    {
        /// <summary>
        /// True only while ReloadGiftGUI is filling the controls; handlers check it so that
        /// programmatic changes are not treated as user edits.
        /// </summary>
        private bool isLoading;
        private PGT pgt = new PGT();
        public PGT Pgt
        {
            get { return pgt; }
            set
            {
                // Replacing the record redraws every control from it, and later edits go to the
                // new object.
                pgt = value;
                ReloadGiftGUI();
            }
        }
        /// <summary>
        /// Only ever shows the Active box; setting any other game leaves its visibility as it was.
        /// </summary>
        public Enums.GameType Game
        {
            set
            {
                if (value == Enums.GameType.DiamondPearl)
                    checkBoxGiftActive.Visibility = Visibility.Visible;
            }
        }
        public PGTControl()
        {
            InitializeComponent();
        }
        public void ReloadGiftGUI()
        {
            isLoading = true;

            // A type number past the end of the list selects the last entry, while the numeric box
            // below still receives the real number.
            if ((int)Pgt.GiftType >= comboBoxGiftType.Items.Count)
                comboBoxGiftType.SelectedIndex = comboBoxGiftType.Items.Count - 1;
            else
                comboBoxGiftType.SelectedIndex = (int)Pgt.GiftType;

            // Set after the combo box because the combo's SelectionChanged can overwrite this box
            // with the list index; writing the real type last keeps a type past the list rather
            // than the last index.
            numericUpDownGiftType.Value = (int)Pgt.GiftType;
            numericUpDownGiftCardNumber.Value = Pgt.WonderCardNumber;
            checkBoxGiftActive.IsChecked = pgt.Active;

            // Setting the box here fires checkBoxGiftDetails_CheckedChanged, which may force the
            // number to 1 or 0. So the Value line below must come after it: a Value of 5 first becomes
            // 1, then is restored to 5.
            if (Pgt.Value >= 1)
                checkBoxGiftDetails.IsChecked = true;
            else
                checkBoxGiftDetails.IsChecked = false;
            numericUpDownGiftDetails.Value = Pgt.Value;

            // Runs while isLoading is still true, so it only redraws and leaves Pgt.GiftType
            // untouched.
            UpdateGiftTypeGUI();

            if (Pgt.GiftType == Enums.GiftType.Pokémon || Pgt.GiftType == Enums.GiftType.PokémonEgg)
            {
                if (Pgt.Pkm.ContainsValidPokemon)
                    labelGiftDetails.Content = "Pokémon: " + Pgt.Pkm.Nickname + " (" + Pgt.Pkm.NameSpecies + ")";
                else
                    labelGiftDetails.Content = "Pokémon: (none)";
            }

            // From here on, handler calls come from the user and write into Pgt.
            isLoading = false;
        }
        /// <summary>
        /// Reads the type from the numeric box rather than from Pgt, chooses which detail controls
        /// to show, and stores the type only outside loading.
        /// </summary>
        private void UpdateGiftTypeGUI()
        {
            //Pokémon and Pokémon Egg stuff:
            buttonGiftPokemonEdit.Visibility = (numericUpDownGiftType.Value >= 1 && numericUpDownGiftType.Value <= 2) ?
                Visibility.Visible : Visibility.Hidden;
            buttonGiftPokemonExport.Visibility = buttonGiftPokemonEdit.Visibility;
            buttonGiftPokemonImport.Visibility = buttonGiftPokemonEdit.Visibility;

            //Etc.
            if (numericUpDownGiftType.Value > comboBoxGiftType.Items.Count-1)
            {
                //Unknown
                comboBoxGiftType.SelectedIndex = comboBoxGiftType.Items.Count - 1;
                checkBoxGiftDetails.Content = "Value";
                checkBoxGiftDetails.Visibility = Visibility.Visible;
                labelGiftDetails.Content = "Value";
                labelGiftDetails.Visibility = Visibility.Visible;
                labelGiftDetailsHexInfo.Visibility = Visibility.Visible;
                numericUpDownGiftDetails.Visibility = Visibility.Visible;
            }
            else
            {
                // The resulting SelectionChanged writes this same number back into the type box.
                comboBoxGiftType.SelectedIndex = (int)numericUpDownGiftType.Value;

                // Types 0, 7–10 and 12 have no editable detail, so all four detail controls
                // collapse.
                if (numericUpDownGiftType.Value == 0 ||
                    (numericUpDownGiftType.Value >= 7 && numericUpDownGiftType.Value <= 10) ||
                    numericUpDownGiftType.Value == 12)
                {
                    //Read only
                    checkBoxGiftDetails.Visibility = Visibility.Collapsed;
                    labelGiftDetails.Visibility = Visibility.Collapsed;
                    labelGiftDetailsHexInfo.Visibility = Visibility.Collapsed;
                    numericUpDownGiftDetails.Visibility = Visibility.Collapsed;
                }
                else if (numericUpDownGiftType.Value >= 1 && numericUpDownGiftType.Value <= 2)
                {
                    //Pokémon
                    checkBoxGiftDetails.Content = "Recipient is NOT the Original Trainer";
                    checkBoxGiftDetails.Visibility = Visibility.Visible;
                    if (Pgt.Pkm.ContainsValidPokemon)
                        labelGiftDetails.Content = "Pokémon: " + Pgt.Pkm.Nickname + " (" + Pgt.Pkm.NameSpecies + ")";
                    else
                        labelGiftDetails.Content = "Pokémon: (none)";
                    labelGiftDetails.Visibility = Visibility.Visible;
                    labelGiftDetailsHexInfo.Visibility = Visibility.Collapsed;
                    numericUpDownGiftDetails.Visibility = Visibility.Collapsed;
                }
                else if (numericUpDownGiftType.Value == 13 || numericUpDownGiftType.Value >= 15)
                {
                    //Unknown
                    checkBoxGiftDetails.Content = "Value";
                    checkBoxGiftDetails.Visibility = Visibility.Visible;
                    labelGiftDetails.Content = "Value";
                    labelGiftDetails.Visibility = Visibility.Visible;
                    labelGiftDetailsHexInfo.Visibility = Visibility.Visible;
                    numericUpDownGiftDetails.Visibility = Visibility.Visible;
                }
                else
                {
                    // Remaining types 3–6, 11 and 14 edit the value box directly, labelled with
                    // the selected list item's text.
                    checkBoxGiftDetails.Visibility = Visibility.Collapsed;
                    labelGiftDetails.Content = ((ComboBoxItem)comboBoxGiftType.SelectedItem).Content;
                    labelGiftDetails.Visibility = Visibility.Visible;
                    labelGiftDetailsHexInfo.Visibility = Visibility.Visible;
                    numericUpDownGiftDetails.Visibility = Visibility.Visible;
                }
            }

            // Only user edits reach the record.
            if (!isLoading)
                Pgt.GiftType = (Enums.GiftType)numericUpDownGiftType.Value;
        }

        /// <summary>
        /// The list index is the gift type number. A type past the list selects the last entry and
        /// is kept.
        /// </summary>
        private void comboBoxGiftType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the update only when the last entry is selected while the box already holds a
            // number past the list; for a list of N entries holding N+5, UpdateGiftTypeGUI selects
            // index N-1 and the box keeps N+5 instead of dropping to N-1.
            if (comboBoxGiftType.SelectedIndex < comboBoxGiftType.Items.Count - 1 || numericUpDownGiftType.Value < comboBoxGiftType.Items.Count)
                numericUpDownGiftType.Value = comboBoxGiftType.SelectedIndex;
        }
        private void numericUpDownGiftType_ValueChanged(object sender, EventArgs e)
        {
            // The redraw also runs during loading; only the change notification waits for a user
            // edit.
            UpdateGiftTypeGUI();
            if (!isLoading) ContentsHaveChanged(sender, new RoutedEventArgs());
        }
        private void numericUpDownGiftCardNumber_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgt.WonderCardNumber = (int)numericUpDownGiftCardNumber.Value;
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        private void checkBoxGiftActive_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                Pgt.Active = checkBoxGiftActive.IsChecked == true;
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// No isLoading check is needed here: a forced value is stored through
        /// numericUpDownGiftDetails_ValueChanged, which checks the flag itself.
        /// </summary>
        private void checkBoxGiftDetails_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Only a click makes the box and the value disagree; a typed value that ticked the box is kept.
            if ((checkBoxGiftDetails.IsChecked == true) != (numericUpDownGiftDetails.Value >= 1))
                numericUpDownGiftDetails.Value = checkBoxGiftDetails.IsChecked == true ? 1 : 0;
        }
        private void numericUpDownGiftDetails_ValueChanged(object sender, EventArgs e)
        {
            // Any value of 1 or more ticks the box; the CheckedChanged that follows finds both
            // agree, so a typed 5 stays 5.
            checkBoxGiftDetails.IsChecked = numericUpDownGiftDetails.Value >= 1;

            if (!isLoading)
            {
                Pgt.Value = (int)numericUpDownGiftDetails.Value;
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void buttonGiftPokemonEdit_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens on the record's current Pokémon, owned by this control's window.
            var editor = new PokemonEditor(Pgt.Pkm) { Owner = Window.GetWindow(this) };
            if (editor.ShowDialog() == true)
            {
                // Only a dialog result of true applies the edit; the record gets a PKM built from
                // the editor's RawData, and the redraw shows the new nickname and species.
                Pgt.Pkm = new PKM(editor.pkm.RawData);
                ContentsHaveChanged(sender, new RoutedEventArgs());
                ReloadGiftGUI();
            }
        }
        private void buttonGiftPokemonImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
            d.Title = "Import Pokémon File";
            d.Filter = "Pokémon Data File (*.pkm)|*.pkm|Encrypted Pokémon Data File (*.bin)|*.bin";
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // FilterIndex counts from 1: .pkm passes false with the bytes, .bin uses the
                    // one-argument constructor, matching export, which writes RawDataDecrypted for
                    // .pkm and RawData for .bin.
                    switch (d.FilterIndex)
                    {
                        case 1: Pgt.Pkm = new PKM(System.IO.File.ReadAllBytes(d.FileName), false); break;
                        case 2: Pgt.Pkm = new PKM(System.IO.File.ReadAllBytes(d.FileName)); break;
                    }
                    // Reached only if the PKM constructor succeeded; a throw leaves Pgt.Pkm
                    // unchanged and jumps to the message box.
                    ContentsHaveChanged(sender, new RoutedEventArgs());
                    ReloadGiftGUI();
                }
                catch (Exception x)
                {
                    // A size mismatch gets a message with both sizes; any other error shows its
                    // message and stack trace.
                    if (x is FileSizeMismatchException)
                        System.Windows.Forms.MessageBox.Show(x.Message + "\r\n\r\n" +
                            "Input file size: " + ((FileSizeMismatchException)x).FileSize_Formatted + "\r\n" +
                            "Correct file size: " + ((FileSizeMismatchException)x).CorrectFileSize_Formatted + "\r\n" +
                            "Please keep in mind that Mystery Gift only supports Party Pokémon and not Boxed Pokémon.", 
                            "File size not correct!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    else
                        System.Windows.Forms.MessageBox.Show(x.Message + "\r\n\r\nTrace:\r\n" + x.StackTrace,
                            "Error encountered!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
        private void buttonGiftPokemonExport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog d = new System.Windows.Forms.SaveFileDialog();
            d.Title = "Export Pokémon File";
            d.Filter = "Pokémon Data File (*.pkm)|*.pkm|Encrypted Pokémon Data File (*.bin)|*.bin";
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The record is not changed by export, so ContentsChanged is not raised.
                switch (d.FilterIndex)
                {
                    case 1: System.IO.File.WriteAllBytes(d.FileName, Pgt.Pkm.RawDataDecrypted); break;
                    case 2: System.IO.File.WriteAllBytes(d.FileName, Pgt.Pkm.RawData); break;
                }
            }
        }

        public event RoutedEventHandler ContentsChanged;
        /// <summary>
        /// Forwards the sender of the control that changed but always passes fresh event arguments.
        /// </summary>
        protected void ContentsHaveChanged(object sender, RoutedEventArgs e)
        {
            // With no subscribers nothing happens.
            if (ContentsChanged != null) ContentsChanged(sender, new RoutedEventArgs());
        }
    }
}
