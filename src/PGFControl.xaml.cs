/*
 * Edits a mystery-gift card held as a PGF object through a WPF form. ReloadGUI reads fixed byte
 * offsets of the card into numeric inputs, check boxes and text boxes, and each input's handler
 * writes its value back to the same offsets. Fields with named values pair a combo box with a
 * numeric input: the combo box sets the number, and the number's handler stores the byte and
 * reselects the combo item, with isUpdatingComboBox stopping the selection from feeding back.
 * After each write ContentsHaveChanged copies the raw bytes into the hex editor and raises
 * ContentsChanged for the host, while typing in the hex editor replaces the card's bytes and
 * reloads the whole form.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Lógica de interacción para PGFControl.xaml
    /// </summary>
    [DefaultEvent("ContentsChanged")]
    public partial class PGFControl : UserControl
    {
        #region Properties
        /// <summary>
        /// Set for the whole of ReloadGUI. The write-back handlers check it, so the value-changed
        /// events raised while inputs are filled from the card neither write those same values back
        /// nor raise ContentsChanged.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Set only inside UpdateComboBoxSelectedItem, so a selection made by code is not turned
        /// back into a numeric value by the combo box's SelectionChanged handler.
        /// </summary>
        private bool isUpdatingComboBox;
        /// <summary>
        /// Set only while ContentsHaveChanged pushes RawData into the hex view, so
        /// hexEditor_TextChanged can tell that push apart from an edit typed by the user.
        /// </summary>
        private bool isUpdatingHexEditor;

        /// <summary>
        /// Starts as a new PGF so the form has a card to read and write before a host assigns one.
        /// </summary>
        private PGF pgf = new PGF();
        public PGF Pgf
        {
            get { return pgf; }
            set
            {
                // The new card replaces the old one outright and the form is refilled at once.
                // Assigning null makes the first read in ReloadGUI throw.
                pgf = value;
                ReloadGUI();
            }
        }

        /// <summary>
        /// Write-only switch for the raw hex view and its caption. Hidden, unlike Collapsed, keeps
        /// the space they take in the layout.
        /// </summary>
        public bool AdvancedEditing
        {
            set
            {
                if (value)
                {
                    hexEditor.Visibility = Visibility.Visible;
                    textBlockHexEditor.Visibility = Visibility.Visible;
                }
                else
                {
                    hexEditor.Visibility = Visibility.Hidden;
                    textBlockHexEditor.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Write-only switch for the information icons and label. Hiding them also pulls the grid
        /// upward so it fills the strip they leave.
        /// </summary>
        public bool InformationVisible
        {
            set
            {
                if (value)
                {
                    imageIcon1.Visibility = Visibility.Visible;
                    imageIcon2.Visibility = Visibility.Visible;
                    labelInformation.Visibility = Visibility.Visible;
                    // Showing restores a top margin of 0 and keeps the other three sides as they
                    // are.
                    grid.Margin = new Thickness(grid.Margin.Left, 0, grid.Margin.Right, grid.Margin.Bottom);
                }
                else
                {
                    imageIcon1.Visibility = Visibility.Hidden;
                    imageIcon2.Visibility = Visibility.Hidden;
                    labelInformation.Visibility = Visibility.Hidden;
                    // The negative top margin equals the space above the first icon plus the
                    // icon's height. With a top margin of 8 and a height of 32, the grid moves up
                    // by 40.
                    grid.Margin = new Thickness(grid.Margin.Left, -(imageIcon1.Margin.Top + imageIcon1.Height), grid.Margin.Right, grid.Margin.Bottom);
                }
            }
        }
        #endregion

        #region Constructor
        public PGFControl()
        {
            InitializeComponent();

            // Fills every combo box once. ReloadGUI only changes selections and relies on the
            // items already being there.
            PopulateComboBoxes();
        }
        #endregion

        #region Updating
        // Method for (re)loading the GUI
        public void ReloadGUI()
        {
            isLoading = true;

            // Card Data
            numericUpDownCardType.Value = Pgf.GetRawDataUInt(179, 1);
            // While loading, the numeric handlers skip their work, so each combo box is matched to
            // its number here instead.
            UpdateComboBoxSelectedItem(comboBoxCardType, PGF.CardTypes, (int)numericUpDownCardType.Value);
            // Card fields sit in a packed block after the title: redistribution at 170-171, day at
            // 172, month at 173, year at 174-175, card ID at 176-177, ribbon at 178, card type at
            // 179 and the used flag at 180.
            numericUpDownCardId.Value = Pgf.GetRawDataUInt(176, 2);
            // Only the byte value 3 reads as used. checkBoxGiftUsed_CheckedChanged writes 3 or 1,
            // so any other loaded value shows as unchecked until the first toggle replaces it.
            checkBoxGiftUsed.IsChecked = Pgf.GetRawDataUInt(180, 1) == 3;
            // The title is read from 74 bytes at offset 96, which end exactly where the
            // redistribution field begins at 170.
            textBoxCardTitle.Text = Pgf.GetRawDataString(96, 74);
            numericUpDownRibbon1.Value = Pgf.GetRawDataUInt(178, 1);
            UpdateComboBoxSelectedItem(comboBoxRibbon1, PGF.Ribbons1, (int)numericUpDownRibbon1.Value);
            numericTextBoxCardDateReceivedYear.Value = Pgf.GetRawDataUInt(174, 2);
            numericTextBoxCardDateReceivedMonth.Value = Pgf.GetRawDataUInt(173, 1);
            numericTextBoxCardDateReceivedDay.Value = Pgf.GetRawDataUInt(172, 1);
            numericUpDownRedistribution.Value = pgf.GetRawDataUInt(170, 2);

            // Gift Data
            numericUpDownGiftType.Value = Pgf.GetRawDataUInt(13, 1);
            UpdateComboBoxSelectedItem(comboBoxGiftType, PGF.GiftTypes, (int)numericUpDownGiftType.Value);
            // Item ID, power type and OT ID are all read from the same two bytes at offset 0, so
            // the three inputs show one stored value. Their handlers copy it among themselves.
            numericUpDownItemID.Value = Pgf.GetRawDataUInt(0, 2);
            numericUpDownPowerType.Value = Pgf.GetRawDataUInt(0, 2);
            // Called directly so the item, Pokémon or power section on screen matches the loaded
            // type. With isLoading set only its layout part runs, so the null sender never reaches
            // ContentsHaveChanged.
            numericUpDownGiftType_ValueChanged(null, null);

            // Pokémon fields: species at 26-27, nickname in 22 bytes from 30 up to the nature byte
            // at 52, gender at 53 and ability selection at 54.
            numericUpDownSpecies.Value = Pgf.GetRawDataUInt(26, 2);
            UpdateComboBoxSelectedItem(comboBoxSpecies, PGF.Species, (int)numericUpDownSpecies.Value);
            textBoxNickname.Text = Pgf.GetRawDataString(30, 22);
            numericUpDownGender.Value = Pgf.GetRawDataUInt(53, 1);
            UpdateComboBoxSelectedItem(comboBoxGender, PGF.Genders, (int)numericUpDownGender.Value);
            numericUpDownNature.Value = Pgf.GetRawDataUInt(52, 1);
            UpdateComboBoxSelectedItem(comboBoxNature, PGF.Natures, (int)numericUpDownNature.Value);
            numericUpDownAbilitySelection.Value = Pgf.GetRawDataUInt(54, 1);
            UpdateComboBoxSelectedItem(comboBoxAbilitySelection, PGF.AbilitySelections, (int)numericUpDownAbilitySelection.Value);
            // Level is at 91, PID is a four-byte value at 8, and the OT name takes 16 bytes from
            // 74 up to the OT gender byte at 90.
            numericUpDownGiftLevel.Value = Pgf.GetRawDataUInt(91, 1);
            numericUpDownPID.Value = Pgf.GetRawDataUInt(8, 4);
            numericUpDownOTID.Value = Pgf.GetRawDataUInt(0, 2);
            numericUpDownOTSID.Value = Pgf.GetRawDataUInt(2, 2);
            textBoxOTName.Text = Pgf.GetRawDataString(74, 16);
            numericUpDownOTGender.Value = Pgf.GetRawDataUInt(90, 1);
            UpdateComboBoxSelectedItem(comboBoxOTGender, PGF.OTGenders, (int)numericUpDownOTGender.Value);

            // Ball is at 14 and held item at 16-17, followed by four two-byte moves back to back
            // from 18 to 25.
            numericUpDownBall.Value = Pgf.GetRawDataUInt(14, 1);
            numericUpDownHeldItem.Value = Pgf.GetRawDataUInt(16, 2);
            numericUpDownMove1.Value = Pgf.GetRawDataUInt(18, 2);
            numericUpDownMove2.Value = Pgf.GetRawDataUInt(20, 2);
            numericUpDownMove3.Value = Pgf.GetRawDataUInt(22, 2);
            numericUpDownMove4.Value = Pgf.GetRawDataUInt(24, 2);

            // Met data: egg location at 56-57, met location at 58-59 and met level at 60. Hometown
            // is the single byte at 4 and the language byte is at 29.
            numericUpDownLevelMet.Value = Pgf.GetRawDataUInt(60, 1);
            numericUpDownLocationMet.Value = Pgf.GetRawDataUInt(58, 2);
            UpdateComboBoxSelectedItem(comboBoxLocationMet, PGF.Locations, (int)numericUpDownLocationMet.Value);
            numericUpDownLocationEggMet.Value = Pgf.GetRawDataUInt(56, 2);
            UpdateComboBoxSelectedItem(comboBoxLocationEggMet, PGF.Locations, (int)numericUpDownLocationEggMet.Value);
            numericUpDownHomeTown.Value = Pgf.GetRawDataUInt(4, 1);
            UpdateComboBoxSelectedItem(comboBoxHomeTown, PGF.HomeTowns, (int)numericUpDownHomeTown.Value);
            numericUpDownOriginalLanguage.Value = Pgf.GetRawDataUInt(29, 1);
            UpdateComboBoxSelectedItem(comboBoxOriginalLanguage, PGF.OriginalLanguages, (int)numericUpDownOriginalLanguage.Value);
            // Six one-byte contest values run from 61 to 66, directly before the IV bytes.
            numericUpDownContest1.Value = Pgf.GetRawDataUInt(61, 1);
            numericUpDownContest2.Value = Pgf.GetRawDataUInt(62, 1);
            numericUpDownContest3.Value = Pgf.GetRawDataUInt(63, 1);
            numericUpDownContest4.Value = Pgf.GetRawDataUInt(64, 1);
            numericUpDownContest5.Value = Pgf.GetRawDataUInt(65, 1);
            numericUpDownContest6.Value = Pgf.GetRawDataUInt(66, 1);

            // IVs are six single bytes at 67 to 72.
            int ivHp = (int)Pgf.GetRawDataUInt(67, 1);
            int ivAtk = (int)Pgf.GetRawDataUInt(68, 1);
            int ivDef = (int)Pgf.GetRawDataUInt(69, 1);
            int ivSpA = (int)Pgf.GetRawDataUInt(70, 1);
            int ivSpD = (int)Pgf.GetRawDataUInt(71, 1);
            int ivSpe = (int)Pgf.GetRawDataUInt(72, 1);

            // Six bytes of 255 mean no fixed IVs. A single byte with any other value checks the
            // box and shows all six values as stored, including any 255s.
            if (ivHp == 255 && ivAtk == 255 && ivDef == 255 && ivSpA == 255 && ivSpD == 255 && ivSpe == 255)
            {
                // The six inputs keep whatever they showed before, and checkBoxIVs_CheckedChanged
                // disables them. Checking the box later writes those shown values into the card.
                checkBoxIVs.IsChecked = false;
            }
            else
            {
                checkBoxIVs.IsChecked = true;
                numericUpDownIVHP.Value = ivHp;
                numericUpDownIVAtk.Value = ivAtk;
                numericUpDownIVDef.Value = ivDef;
                numericUpDownIVSpAtk.Value = ivSpA;
                numericUpDownIVSpDef.Value = ivSpD;
                numericUpDownIVSpd.Value = ivSpe;
            }


            // The second ribbon byte is at 12. The Manaphy egg flag is at 92, where only the value
            // 1 reads as set.
            numericUpDownRibbon2.Value = Pgf.GetRawDataUInt(12, 1);
            checkBoxManaphyEgg.IsChecked = Pgf.GetRawDataUInt(92, 1) == 1;

            // Hex Editor
            hexEditor.HexData = Pgf.RawData;

            // Cleared only after the hex view is filled, so hexEditor_TextChanged ignores this
            // refresh as well.
            isLoading = false;
        }

        // Populates the ComboBoxes
        public void PopulateComboBoxes()
        {
            // Each item shows the dictionary text and keeps the integer key in Tag, which the
            // SelectionChanged handlers cast back to int. Items appear in the dictionary's
            // enumeration order.
            ComboBoxItem cbi;
            foreach (KeyValuePair<int, string> kvp in PGF.CardTypes)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxCardType.Items.Add(cbi);
            }
            // Starting on the first entry gives each box a selection before any card is loaded.
            comboBoxCardType.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.Ribbons1)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxRibbon1.Items.Add(cbi);
            }
            comboBoxRibbon1.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.GiftTypes)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxGiftType.Items.Add(cbi);
            }
            comboBoxGiftType.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.Species)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxSpecies.Items.Add(cbi);
            }
            comboBoxSpecies.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.Genders)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxGender.Items.Add(cbi);
            }
            comboBoxGender.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.Natures)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxNature.Items.Add(cbi);
            }
            comboBoxNature.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.AbilitySelections)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxAbilitySelection.Items.Add(cbi);
            }
            comboBoxAbilitySelection.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.OTGenders)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxOTGender.Items.Add(cbi);
            }
            comboBoxOTGender.SelectedIndex = 0;

            // The location table is added twice with fresh ComboBoxItem objects, because a WPF
            // element can have only one parent. The met and egg-met boxes share the table but not
            // the items.
            foreach (KeyValuePair<int, string> kvp in PGF.Locations)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxLocationMet.Items.Add(cbi);
            }
            comboBoxLocationMet.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.Locations)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxLocationEggMet.Items.Add(cbi);
            }
            comboBoxLocationEggMet.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.HomeTowns)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxHomeTown.Items.Add(cbi);
            }
            comboBoxHomeTown.SelectedIndex = 0;

            foreach (KeyValuePair<int, string> kvp in PGF.OriginalLanguages)
            {
                cbi = new ComboBoxItem();
                cbi.Content = kvp.Value;
                cbi.Tag = kvp.Key;
                comboBoxOriginalLanguage.Items.Add(cbi);
            }
            comboBoxOriginalLanguage.SelectedIndex = 0;
        }

        // Updates the selected item of a ComboBox based on the value of an NumericUpDown
        private void UpdateComboBoxSelectedItem(ComboBox comboBox, Dictionary<int, string> dictionary, int id)
        {
            // The flag stays set across both branches, so neither selection, including the
            // fallback to index 0, is written back into the numeric input by the SelectionChanged
            // handler.
            isUpdatingComboBox = true;

            string result;
            // Maps the id to its display text, then Functions.FindFirstIndex locates the item by
            // that text rather than by Tag. An id missing from the table selects the first item
            // while the number keeps its own value: with id 500 and no such key, the box shows
            // entry 0 but the byte stays 500.
            if (dictionary.TryGetValue(id, out result))
            {
                comboBox.SelectedIndex = Functions.FindFirstIndex(comboBox, result);
            }
            else
            {
                comboBox.SelectedIndex = 0;
            }

            isUpdatingComboBox = false;
        }

        /// <summary>
        /// Tells which characters of a text field cannot be stored, so its change is not saved.
        /// </summary>
        private void ShowInvalidCharactersWarning(string field, InvalidCharactersException icEx)
        {
            // ProperInvalidCharacters from the exception supplies the characters named in the
            // message. This is a modal Windows Forms box, so the handler waits here until OK is
            // pressed.
            System.Windows.Forms.MessageBox.Show(string.Format("There are some invalid characters in the {0}.\r\n" +
                                          "Please replace the following characters, otherwise the changes won't be saved: {1}.",
                                          field, icEx.ProperInvalidCharacters), "Invalid characters", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }
        #endregion

        #region Methods (events)
        // COMBOBOXES BEGIN
        private void comboBoxCardType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so the guard keeps the Tag cast away
            // from a null item. Setting the number hands the rest to
            // numericUpDownCardType_ValueChanged, which stores the byte.
            if (comboBoxCardType.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownCardType.Value = (int)(comboBoxCardType.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownCardType_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Stores the byte first, then reselects the combo item, then notifies. The
                // reselection runs under isUpdatingComboBox, so it does not loop back through the
                // combo handler.
                Pgf.SetRawDataInt(179, 1, (int)numericUpDownCardType.Value);
                UpdateComboBoxSelectedItem(comboBoxCardType, PGF.CardTypes, (int)numericUpDownCardType.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // CONTROLS BEGIN
        private void numericUpDownCardId_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Card ID is the two bytes at 176.
                Pgf.SetRawDataInt(176, 2, (int)numericUpDownCardId.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void checkBoxGiftUsed_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                // Checked writes 3 and unchecked writes 1, which matches the test for 3 in
                // ReloadGUI.
                Pgf.SetRawDataUInt(180, 1, (checkBoxGiftUsed.IsChecked == true) ? 0x3u : 0x1u);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // CONTROLS END

        // COMBOBOXES BEGIN
        private void comboBoxRibbon1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as the card type: the chosen Tag becomes the ribbon number, and that
            // number's handler stores it.
            if (comboBoxRibbon1.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownRibbon1.Value = (int)(comboBoxRibbon1.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownRibbon1_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The first ribbon is the single byte at 178.
                Pgf.SetRawDataInt(178, 1, (int)numericUpDownRibbon1.Value);
                UpdateComboBoxSelectedItem(comboBoxRibbon1, PGF.Ribbons1, (int)numericUpDownRibbon1.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // CONTROLS BEGIN
        private void textBoxCardTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                // The application's first merged dictionary must hold the four brush keys used
                // below for the normal and error colours.
                ResourceDictionary resourceDictionary = Application.Current.Resources.MergedDictionaries[0];

                try
                {
                    // Straight single and double quotes are swapped for the typographic ones
                    // before storing, and the box is updated to show the swapped text.
                    textBoxCardTitle.Text = textBoxCardTitle.Text.Replace('\'', '’').Replace('"', '”');
                    // Writes up to 74 bytes from offset 96. An InvalidCharactersException from
                    // here skips the two normal-colour lines and goes straight to the catch.
                    Pgf.SetRawDataString(96, 74, textBoxCardTitle.Text);
                    textBoxCardTitle.Foreground = (Brush)resourceDictionary["Style_TextBoxForegroundColor"];
                    textBoxCardTitle.Background = (Brush)resourceDictionary["Style_TextBoxBackgroundColor"];
                }
                catch (InvalidCharactersException icEx)
                {
                    // The error colours stay until a later successful store on this box sets the
                    // normal ones again.
                    textBoxCardTitle.Foreground = (Brush)resourceDictionary["Style_TextBoxForegroundErrorColor"];
                    textBoxCardTitle.Background = (Brush)resourceDictionary["Style_TextBoxBackgroundErrorColor"];
                    ShowInvalidCharactersWarning("Card Title", icEx);
                }
                // Raised on success and on failure alike, and on every loss of focus even when the
                // text did not change.
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void buttonCardTitleSymbols_Click(object sender, RoutedEventArgs e)
        {
            // The dialog offers symbols built from Characters.CharTable. Setting Owner ties the
            // modal dialog to the window that hosts this control.
            Symbols symbolsWindow = new Symbols(Characters.CharTable);
            symbolsWindow.Owner = Window.GetWindow(this);
            if (symbolsWindow.ShowDialog() == true)
            {
                // The symbols are inserted at the caret. The card changes only when the box later
                // loses focus and textBoxCardTitle_LostFocus stores the text, even though
                // ContentsChanged is raised now.
                textBoxCardTitle.Text = textBoxCardTitle.Text.Insert(textBoxCardTitle.SelectionStart, symbolsWindow.SelectedSymbols);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericTextBoxCardDateReceived_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Sets the largest allowed day from the month before the three date fields are
                // stored.
                switch ((int)numericTextBoxCardDateReceivedMonth.Value)
                {
                    case 1: // January
                    case 3: // March
                    case 5: // May
                    case 7: // July
                    case 8: // August
                    case 10: // October
                    case 12: // December
                        numericTextBoxCardDateReceivedDay.MaxValue = 31;
                        break;
                    case 4: // April
                    case 6: // June
                    case 9: // September
                    case 11: // November
                        numericTextBoxCardDateReceivedDay.MaxValue = 30;
                        break;
                    case 2: // February
                        // A year divisible by 4 gives February 29 days, so 2024 gives 29 and 2023
                        // gives 28. A month outside 1 to 12 matches no case and keeps the previous
                        // limit.
                        if (((int)numericTextBoxCardDateReceivedYear.Value % 4) == 0)
                            numericTextBoxCardDateReceivedDay.MaxValue = 29; // Bissextile year
                        else
                            numericTextBoxCardDateReceivedDay.MaxValue = 28;
                        break;
                }

                // The three date inputs share this handler, so a change to any one of them
                // rewrites all three fields.
                Pgf.SetRawDataInt(172, 1, (int)numericTextBoxCardDateReceivedDay.Value);
                Pgf.SetRawDataInt(173, 1, (int)numericTextBoxCardDateReceivedMonth.Value);
                Pgf.SetRawDataInt(174, 2, (int)numericTextBoxCardDateReceivedYear.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownRedistribution_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Redistribution is the two bytes at 170.
                Pgf.SetRawDataInt(170, 2, (int)numericUpDownRedistribution.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // CONTROLS END

        // COMBOBOXES BEGIN
        private void comboBoxGiftType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxGiftType.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                // Same combo-to-number pattern, here for the gift type.
                numericUpDownGiftType.Value = (int)(comboBoxGiftType.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownGiftType_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The gift type is the single byte at 13.
                Pgf.SetRawDataInt(13, 1, (int)numericUpDownGiftType.Value);
                UpdateComboBoxSelectedItem(comboBoxGiftType, PGF.GiftTypes, (int)numericUpDownGiftType.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }

            // This part runs even while loading, which is what lets ReloadGUI call this method to
            // lay out the gift section.
            gridGiftTypePokemon.Visibility = Visibility.Hidden;
            gridGiftTypeItem.Visibility = Visibility.Hidden;
            gridGiftTypePower.Visibility = Visibility.Hidden;

            switch ((int)numericUpDownGiftType.Value)
            {
                // Types 0 and 1 both show the item section. Any value above 3 hides all three
                // sections and leaves the group box height unchanged.
                case 0:
                    // The group box height is the section's top margin plus its height plus 6. A
                    // section at top 20 with height 100 gives 126.
                    groupBoxGiftData.Height = gridGiftTypeItem.Margin.Top + gridGiftTypeItem.Height + 6;
                    gridGiftTypeItem.Visibility = Visibility.Visible;
                    break;
                case 1:
                    groupBoxGiftData.Height = gridGiftTypeItem.Margin.Top + gridGiftTypeItem.Height + 6;
                    gridGiftTypeItem.Visibility = Visibility.Visible;
                    break;
                case 2:
                    groupBoxGiftData.Height = gridGiftTypePokemon.Margin.Top + gridGiftTypePokemon.Height + 6;
                    gridGiftTypePokemon.Visibility = Visibility.Visible;
                    break;
                case 3:
                    groupBoxGiftData.Height = gridGiftTypePower.Margin.Top + gridGiftTypePower.Height + 6;
                    gridGiftTypePower.Visibility = Visibility.Visible;
                    break;
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxSpecies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxSpecies.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownSpecies.Value = (int)(comboBoxSpecies.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownSpecies_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Species is the two bytes at 26.
                Pgf.SetRawDataInt(26, 2, (int)numericUpDownSpecies.Value);
                UpdateComboBoxSelectedItem(comboBoxSpecies, PGF.Species, (int)numericUpDownSpecies.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // CONTROLS BEGIN
        private void textBoxNickname_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                // The nickname takes up to 22 bytes from offset 30.
                // Text with characters that cannot be stored is refused, as for the card title.
                try
                {
                    Pgf.SetRawDataString(30, 22, textBoxNickname.Text);
                }
                catch (InvalidCharactersException icEx)
                {
                    ShowInvalidCharactersWarning("Nickname", icEx);
                }
                // ContentsChanged is raised whether or not the store failed.
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // CONTROLS END

        // COMBOBOXES BEGIN
        private void comboBoxGender_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxGender.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownGender.Value = (int)(comboBoxGender.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownGender_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Gender is the single byte at 53.
                Pgf.SetRawDataInt(53, 1, (int)numericUpDownGender.Value);
                UpdateComboBoxSelectedItem(comboBoxGender, PGF.Genders, (int)numericUpDownGender.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxNature_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxNature.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownNature.Value = (int)(comboBoxNature.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownNature_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Nature is the single byte at 52.
                Pgf.SetRawDataInt(52, 1, (int)numericUpDownNature.Value);
                UpdateComboBoxSelectedItem(comboBoxNature, PGF.Natures, (int)numericUpDownNature.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxAbilitySelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxAbilitySelection.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownAbilitySelection.Value = (int)(comboBoxAbilitySelection.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownAbilitySelection_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Ability selection is the single byte at 54.
                Pgf.SetRawDataInt(54, 1, (int)numericUpDownAbilitySelection.Value);
                UpdateComboBoxSelectedItem(comboBoxAbilitySelection, PGF.AbilitySelections, (int)numericUpDownAbilitySelection.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownGiftLevel_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The gift level is the single byte at 91.
                Pgf.SetRawDataInt(91, 1, (int)numericUpDownGiftLevel.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownPID_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Stored through the unsigned setter because four bytes can exceed the int range.
                // For example, 0xFFFFFFFF fits only as a uint.
                Pgf.SetRawDataUInt(8, 4, (uint)numericUpDownPID.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownOTID_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // These are the two bytes at 0 that the item ID and power type inputs also show.
                Pgf.SetRawDataInt(0, 2, (int)numericUpDownOTID.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
            // Runs even during loading, so the item ID and power type inputs always follow the OT
            // ID. Editing either of them reaches the stored bytes through this handler.
            numericUpDownItemID.Value = numericUpDownOTID.Value;
            numericUpDownPowerType.Value = numericUpDownOTID.Value;
        }

        private void numericUpDownOTSID_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The OT secret ID is the two bytes at 2.
                Pgf.SetRawDataInt(2, 2, (int)numericUpDownOTSID.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // CONTROLS BEGIN
        private void textBoxOTName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                // The OT name takes up to 16 bytes from offset 74.
                // Text with characters that cannot be stored is refused, as for the card title.
                try
                {
                    Pgf.SetRawDataString(74, 16, textBoxOTName.Text);
                }
                catch (InvalidCharactersException icEx)
                {
                    ShowInvalidCharactersWarning("OT Name", icEx);
                }
                // ContentsChanged is raised whether or not the OT name could be stored.
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // CONTROLS END

        // COMBOBOXES BEGIN
        private void comboBoxOTGender_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxOTGender.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownOTGender.Value = (int)(comboBoxOTGender.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownOTGender_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // OT gender is the single byte at 90, directly after the OT name.
                Pgf.SetRawDataInt(90, 1, (int)numericUpDownOTGender.Value);
                UpdateComboBoxSelectedItem(comboBoxOTGender, PGF.OTGenders, (int)numericUpDownOTGender.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        private void numericUpDownBall_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The ball is the single byte at 14.
                Pgf.SetRawDataInt(14, 1, (int)numericUpDownBall.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownHeldItem_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The held item is the two bytes at 16.
                Pgf.SetRawDataInt(16, 2, (int)numericUpDownHeldItem.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownMove1_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The first move is the two bytes at 18. The other three moves follow every two
                // bytes up to 24.
                Pgf.SetRawDataInt(18, 2, (int)numericUpDownMove1.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownMove2_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The second move is at 20.
                Pgf.SetRawDataInt(20, 2, (int)numericUpDownMove2.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownMove3_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The third move is at 22.
                Pgf.SetRawDataInt(22, 2, (int)numericUpDownMove3.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownMove4_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The fourth move is at 24, the last field before the species at 26.
                Pgf.SetRawDataInt(24, 2, (int)numericUpDownMove4.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownLevelMet_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The met level is the single byte at 60.
                Pgf.SetRawDataInt(60, 1, (int)numericUpDownLevelMet.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        // COMBOBOXES BEGIN
        private void comboBoxLocationMet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxLocationMet.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownLocationMet.Value = (int)(comboBoxLocationMet.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownLocationMet_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The met location is the two bytes at 58.
                Pgf.SetRawDataInt(58, 2, (int)numericUpDownLocationMet.Value);
                UpdateComboBoxSelectedItem(comboBoxLocationMet, PGF.Locations, (int)numericUpDownLocationMet.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxLocationEggMet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxLocationEggMet.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownLocationEggMet.Value = (int)(comboBoxLocationEggMet.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownLocationEggMet_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The egg-met location is the two bytes at 56 and uses the same Locations table as
                // the met location.
                Pgf.SetRawDataInt(56, 2, (int)numericUpDownLocationEggMet.Value);
                UpdateComboBoxSelectedItem(comboBoxLocationEggMet, PGF.Locations, (int)numericUpDownLocationEggMet.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxHomeTown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxHomeTown.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownHomeTown.Value = (int)(comboBoxHomeTown.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownHomeTown_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Hometown is a single byte at 4, so only values up to 255 survive the store.
                Pgf.SetRawDataInt(4, 1, (int)numericUpDownHomeTown.Value);
                UpdateComboBoxSelectedItem(comboBoxHomeTown, PGF.HomeTowns, (int)numericUpDownHomeTown.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // COMBOBOXES BEGIN
        private void comboBoxOriginalLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxOriginalLanguage.SelectedIndex >= 0 && !isUpdatingComboBox)
            {
                numericUpDownOriginalLanguage.Value = (int)(comboBoxOriginalLanguage.SelectedItem as ComboBoxItem).Tag;
            }
        }
        // COMBOBOXES END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownOriginalLanguage_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The original language is the single byte at 29.
                Pgf.SetRawDataInt(29, 1, (int)numericUpDownOriginalLanguage.Value);
                UpdateComboBoxSelectedItem(comboBoxOriginalLanguage, PGF.OriginalLanguages, (int)numericUpDownOriginalLanguage.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest1_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Contest values 1 to 6 each use one byte, at 61 through 66.
                Pgf.SetRawDataInt(61, 1, (int)numericUpDownContest1.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest2_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgf.SetRawDataInt(62, 1, (int)numericUpDownContest2.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest3_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgf.SetRawDataInt(63, 1, (int)numericUpDownContest3.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest4_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgf.SetRawDataInt(64, 1, (int)numericUpDownContest4.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest5_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgf.SetRawDataInt(65, 1, (int)numericUpDownContest5.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownContest6_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                Pgf.SetRawDataInt(66, 1, (int)numericUpDownContest6.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        // CONTROLS BEGIN
        private void checkBoxIVs_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Checking the box writes the six values currently in the inputs. Clearing it disables
            // the inputs and writes 255 to all six bytes, the value ReloadGUI reads as "no IVs".
            // While a card loads, only the inputs follow the box: its bytes already hold its IVs.
            if (checkBoxIVs.IsChecked == true)
            {
                numericUpDownIVHP.IsEnabled = true;
                numericUpDownIVAtk.IsEnabled = true;
                numericUpDownIVDef.IsEnabled = true;
                numericUpDownIVSpAtk.IsEnabled = true;
                numericUpDownIVSpDef.IsEnabled = true;
                numericUpDownIVSpd.IsEnabled = true;
                // During a load only the enabled state follows the box, because the bytes already
                // hold the values the inputs were given.
                if (!isLoading)
                {
                    Pgf.SetRawDataInt(67, 1, (int)numericUpDownIVHP.Value);
                    Pgf.SetRawDataInt(68, 1, (int)numericUpDownIVAtk.Value);
                    Pgf.SetRawDataInt(69, 1, (int)numericUpDownIVDef.Value);
                    Pgf.SetRawDataInt(70, 1, (int)numericUpDownIVSpAtk.Value);
                    Pgf.SetRawDataInt(71, 1, (int)numericUpDownIVSpDef.Value);
                    Pgf.SetRawDataInt(72, 1, (int)numericUpDownIVSpd.Value);
                }
            }
            else
            {
                numericUpDownIVHP.IsEnabled = false;
                numericUpDownIVAtk.IsEnabled = false;
                numericUpDownIVDef.IsEnabled = false;
                numericUpDownIVSpAtk.IsEnabled = false;
                numericUpDownIVSpDef.IsEnabled = false;
                numericUpDownIVSpd.IsEnabled = false;
                if (!isLoading)
                {
                    // 255 in each of the six bytes is the marker ReloadGUI tests for.
                    Pgf.SetRawDataInt(67, 1, 255);
                    Pgf.SetRawDataInt(68, 1, 255);
                    Pgf.SetRawDataInt(69, 1, 255);
                    Pgf.SetRawDataInt(70, 1, 255);
                    Pgf.SetRawDataInt(71, 1, 255);
                    Pgf.SetRawDataInt(72, 1, 255);
                }
            }
            // Notifies only for user toggles, not for the change made by ReloadGUI.
            if (!isLoading)
                ContentsHaveChanged(sender, new RoutedEventArgs());
        }
        // CONTROLS END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownIVHP_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // These inputs are disabled while the box is clear, so a user edit reaches the IV
                // bytes only when fixed IVs are turned on.
                Pgf.SetRawDataInt(67, 1, (int)numericUpDownIVHP.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownIVAtk_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The attack IV is at 68.
                Pgf.SetRawDataInt(68, 1, (int)numericUpDownIVAtk.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownIVDef_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The defense IV is at 69.
                Pgf.SetRawDataInt(69, 1, (int)numericUpDownIVDef.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownIVSpAtk_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The special attack IV is at 70.
                Pgf.SetRawDataInt(70, 1, (int)numericUpDownIVSpAtk.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownIVSpDef_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The special defense IV is at 71.
                Pgf.SetRawDataInt(71, 1, (int)numericUpDownIVSpDef.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void numericUpDownIVSpd_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The speed IV is at 72, the last of the six.
                Pgf.SetRawDataInt(72, 1, (int)numericUpDownIVSpd.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // NUMERICUPDOWNS END

        private void numericUpDownRibbon2_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // The second ribbon is the single byte at 12.
                Pgf.SetRawDataInt(12, 1, (int)numericUpDownRibbon2.Value);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        // CONTROLS BEGIN
        private void checkBoxManaphyEgg_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                // Writes 1 or 0, matching the test for 1 in ReloadGUI.
                Pgf.SetRawDataUInt(92, 1, (checkBoxManaphyEgg.IsChecked == true) ? 0x1u : 0x0u);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        // CONTROLS END

        // NUMERICUPDOWNS BEGIN
        private void numericUpDownItemID_ValueChanged(object sender, EventArgs e)
        {
            // The item ID has no write of its own. It copies into the OT ID, whose handler stores
            // bytes 0-1 and mirrors the value back to the item and power inputs.
            numericUpDownOTID.Value = numericUpDownItemID.Value;
        }

        private void numericUpDownPowerType_ValueChanged(object sender, EventArgs e)
        {
            // Like the item ID, the power type is stored only by way of the OT ID handler.
            numericUpDownOTID.Value = numericUpDownPowerType.Value;
        }
        // NUMERICUPDOWNS END
        #endregion

        #region Events
        public event RoutedEventHandler ContentsChanged;
        /// <summary>
        /// Each write path that reaches here refreshes the hex view first, so a host handling
        /// ContentsChanged finds the form and hex view in step. The incoming e is not passed on; a
        /// new RoutedEventArgs is raised with the original sender.
        /// </summary>
        protected void ContentsHaveChanged(object sender, RoutedEventArgs e)
        {
            // With the flag set, the TextChanged event caused by this push is ignored instead of
            // being parsed back into the card.
            isUpdatingHexEditor = true;
            hexEditor.HexData = Pgf.RawData;
            isUpdatingHexEditor = false;

            // The event is null when no handler is attached, and then nothing is raised.
            if (ContentsChanged != null)
                ContentsChanged(sender, new RoutedEventArgs());
        }
        #endregion

        #region Hex Editor
        private void hexEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This skips changes this control pushes itself from ContentsHaveChanged or ReloadGUI.
            // Only edits typed into the hex view get through.
            if (!isUpdatingHexEditor && !isLoading)
            {
                // SetPGF replaces the card's bytes with the hex text. ReloadGUI then refills every
                // input with isLoading set, and ContentsHaveChanged pushes RawData back under its
                // own flag, so none of these refreshes re-enter this handler.
                pgf.SetPGF(hexEditor.HexData);
                ReloadGUI();
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }
        #endregion
    }
}
