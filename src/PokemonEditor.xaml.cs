/*
 * A modal dialog that loads one PKM into its controls and writes the edited values back only when
 * OK closes it. The constructor stores the PKM and working copies of both raw name byte arrays.
 * The Initialized handler fills the species, nature, move and held-item lists, then copies the
 * PKM's values into the controls. Name buttons open NameEditor and replace the working byte
 * arrays. Level and experience are kept in step through the PKM's ExpType. Window_Closing writes
 * everything back, adjusting the PID for a newly picked nature and the gender for the chosen
 * species.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for PokemonEditor.xaml
    /// </summary>
    public partial class PokemonEditor : Window
    {
        /// <summary>
        /// Working copies of the raw name bytes; NameEditor replaces them, and they reach pkm only
        /// in Window_Closing after OK.
        /// </summary>
        int[] nicknameBytes;
        int[] otNameBytes;

        public PKM pkm = new PKM();

        /// <summary>
        /// pkm and the name bytes are assigned before InitializeComponent because the Initialized
        /// handler reads pkm.
        /// </summary>
        public PokemonEditor(PKM pkm)
        {
            this.pkm = pkm;
            nicknameBytes = pkm.NicknameBytes;
            otNameBytes = pkm.OTNameBytes;

            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            buttonName.FontFamily = Functions.GetFontFamilyFromResource("Pokemon DPPt");
            buttonName.FontSize = 16;

            buttonOTName.FontFamily = Functions.GetFontFamilyFromResource("Pokemon DPPt");
            buttonOTName.FontSize = 16;

            #region Add items

            // PokéMON
            for (ushort i = 1; i <= 493; i++)
                comboBoxPokemon.Items.Add("#" + i.ToString("000") + ". " + Functions.GetPokemonName(i));
            comboBoxPokemon.SelectedIndex = 0;

            // Natures
            for (int i = 0; i < 25; i++)
                comboBoxNature.Items.Add(((Enums.PokemonNature)i).ToString());
            // The list index is the nature enum value, 0 to 24, so SelectedIndex and pkm.Nature
            // convert directly.
            comboBoxNature.SelectedIndex = 0;

            // Moves
            for (ushort i = 1; i <= 467; i++)
            {
                // The move lists are sorted by name later, so the move number is kept in each
                // item's Tag instead of being taken from its position.
                comboBoxMove1.Items.Add(Functions.CreateComboBoxItemWithTag(Functions.GetMoveName(i), i));
                comboBoxMove2.Items.Add(Functions.CreateComboBoxItemWithTag(Functions.GetMoveName(i), i));
                comboBoxMove3.Items.Add(Functions.CreateComboBoxItemWithTag(Functions.GetMoveName(i), i));
                comboBoxMove4.Items.Add(Functions.CreateComboBoxItemWithTag(Functions.GetMoveName(i), i));
            }

            // Items
            for (ushort i = 1; i <= 536; i++)
            {
                // Numbers with an empty name are skipped, so a stored HeldItem with such a number
                // finds no match below and the box stays on "(none)".
                if (Functions.GetItemName(i) != "")
                {
                    var comboBoxItem = new System.Windows.Controls.ComboBoxItem();
                    comboBoxItem.Content = Functions.GetItemName(i);
                    comboBoxItem.Tag = i;
                    comboBoxHeldItem.Items.Add(comboBoxItem);
                }
            }
            #endregion

            #region Sort combo boxes
            // Sorting runs before "(none)" is inserted, so "(none)" stays first instead of being
            // sorted in with the names.
            Functions.SortItemsInComboBox(this.comboBoxMove1, ListSortDirection.Ascending);
            Functions.SortItemsInComboBox(this.comboBoxMove2, ListSortDirection.Ascending);
            Functions.SortItemsInComboBox(this.comboBoxMove3, ListSortDirection.Ascending);
            Functions.SortItemsInComboBox(this.comboBoxMove4, ListSortDirection.Ascending);
            Functions.SortItemsInComboBox(this.comboBoxHeldItem, ListSortDirection.Ascending);
            #endregion

            #region Insert "(none)" at index 0

            // The species list is not sorted, so after this insert an item's index equals its
            // species number. ID and SelectedIndex are therefore copied into each other directly.
            // "(none)" is a plain string rather than a ComboBoxItem, which is how the "is
            // ComboBoxItem" checks recognise it and store 0.
            comboBoxPokemon.Items.Insert(0, "(none)");
            comboBoxMove1.Items.Insert(0, "(none)");
            comboBoxMove2.Items.Insert(0, "(none)");
            comboBoxMove3.Items.Insert(0, "(none)");
            comboBoxMove4.Items.Insert(0, "(none)");
            comboBoxHeldItem.Items.Insert(0, "(none)");

            comboBoxMove1.SelectedIndex = 0;
            comboBoxMove2.SelectedIndex = 0;
            comboBoxMove3.SelectedIndex = 0;
            comboBoxMove4.SelectedIndex = 0;
            comboBoxHeldItem.SelectedIndex = 0;

            #endregion

            #region Set values of controls to PKM

            if (pkm.ContainsValidPokemon)
            {
                comboBoxPokemon.SelectedIndex = pkm.ID;

                buttonName.Content = pkm.Nickname;
                checkBoxNameNickname.IsChecked = pkm.IsNicknamed;

                Enums.Gender possibleGender = Functions.GetPossibleGenderOfPokemon(pkm.ID);
                radioButtonGenderMale.IsEnabled = (possibleGender & Enums.Gender.Male) == Enums.Gender.Male;
                radioButtonGenderFemale.IsEnabled = (possibleGender & Enums.Gender.Female) == Enums.Gender.Female;
                // A genderless Pokémon shows Male checked so that one button is set;
                // Window_Closing ignores the buttons for species without gender.
                radioButtonGenderMale.IsChecked = (pkm.Gender & Enums.Gender.Male) == Enums.Gender.Male || pkm.Gender == Enums.Gender.Genderless;
                radioButtonGenderFemale.IsChecked = (pkm.Gender & Enums.Gender.Female) == Enums.Gender.Female;

                numericUpDownPersonalityValue.Value = pkm.PID;
                comboBoxNature.SelectedIndex = (int)pkm.Nature;

                numericUpDownFriendship.Value = pkm.Friendship;
                numericUpDownLevel.Value = pkm.Level;
                // Exp is assigned after Level, so any experience the level handler derives is
                // replaced by the stored value, and the level then follows from it.
                numericUpDownExp.Value = pkm.Exp;

                buttonOTName.Content = pkm.OTName;
                radioButtonOTGenderMale.IsChecked = (pkm.OTGender & Enums.Gender.Male) == Enums.Gender.Male;
                radioButtonOTGenderFemale.IsChecked = (pkm.OTGender & Enums.Gender.Female) == Enums.Gender.Female;
                numericUpDownOTID.Value = pkm.OTID;
                numericUpDownOTSID.Value = pkm.OTSID;

                #region Set moves and held item to current Pkm
                // One loop serves all four move boxes because they received the same items in the
                // same order and were sorted the same way. A move number with no match leaves the
                // box on "(none)" at index 0.
                for (int i = 0; i < comboBoxMove1.Items.Count; i++)
                {
                    if (comboBoxMove1.Items[i] is System.Windows.Controls.ComboBoxItem && Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)comboBoxMove1.Items[i]).Tag) == pkm.Move1)
                        comboBoxMove1.SelectedIndex = i;
                    if (comboBoxMove2.Items[i] is System.Windows.Controls.ComboBoxItem && Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)comboBoxMove2.Items[i]).Tag) == pkm.Move2)
                        comboBoxMove2.SelectedIndex = i;
                    if (comboBoxMove3.Items[i] is System.Windows.Controls.ComboBoxItem && Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)comboBoxMove3.Items[i]).Tag) == pkm.Move3)
                        comboBoxMove3.SelectedIndex = i;
                    if (comboBoxMove4.Items[i] is System.Windows.Controls.ComboBoxItem && Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)comboBoxMove4.Items[i]).Tag) == pkm.Move4)
                        comboBoxMove4.SelectedIndex = i;
                }
                for (int i = 0; i < comboBoxHeldItem.Items.Count; i++)
                    if (comboBoxHeldItem.Items[i] is System.Windows.Controls.ComboBoxItem && Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)comboBoxHeldItem.Items[i]).Tag) == pkm.HeldItem)
                        comboBoxHeldItem.SelectedIndex = i;
                #endregion

                numericUpDownMove1PP.Value = pkm.Move1PP;
                numericUpDownMove2PP.Value = pkm.Move2PP;
                numericUpDownMove3PP.Value = pkm.Move3PP;
                numericUpDownMove4PP.Value = pkm.Move4PP;
                numericUpDownMove1PPUp.Value = pkm.Move1PPUp;
                numericUpDownMove2PPUp.Value = pkm.Move2PPUp;
                numericUpDownMove3PPUp.Value = pkm.Move3PPUp;
                numericUpDownMove4PPUp.Value = pkm.Move4PPUp;
            }
            #endregion
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancel and the close button leave pkm as it was.
            if (this.DialogResult != true)
                return;

            // Gender and ID come from the species selected now, not the one that was loaded.
            Enums.Gender possibleGender = Functions.GetPossibleGenderOfPokemon((ushort)comboBoxPokemon.SelectedIndex);
            // The nature is read before the PID is overwritten, so the check below detects a
            // change made in the nature list rather than one caused by typing a new PID.
            int loadedNature = (int)pkm.Nature;

            pkm.ID = (ushort)comboBoxPokemon.SelectedIndex;

            // The "(none)" string fails this test and is stored as 0; otherwise the item number is
            // unboxed from Tag.
            if (comboBoxHeldItem.Items[comboBoxHeldItem.SelectedIndex] is System.Windows.Controls.ComboBoxItem)
                pkm.HeldItem = (ushort)((System.Windows.Controls.ComboBoxItem)comboBoxHeldItem.Items[comboBoxHeldItem.SelectedIndex]).Tag;
            else
                pkm.HeldItem = 0;

            pkm.NicknameBytes = nicknameBytes;
            pkm.IsNicknamed = checkBoxNameNickname.IsChecked == true;

            // Subtracting the current nature and adding the picked one keeps the PID's quotient by
            // 25. For example, a PID of 1003 has nature 3, and picking nature 7 gives 1003 - 3 + 7
            // = 1007, and 1007 % 25 is 7.
            pkm.PID = (uint)numericUpDownPersonalityValue.Value;
            // The nature is PID % 25, so a nature picked in the list moves the PID to it.
            if (comboBoxNature.SelectedIndex != loadedNature)
                pkm.PID = pkm.PID - (uint)pkm.Nature + (uint)comboBoxNature.SelectedIndex;
            // A species without gender stays genderless; otherwise the checked button decides.
            if (possibleGender == Enums.Gender.Genderless)
                pkm.Gender = Enums.Gender.Genderless;
            else
                pkm.Gender = radioButtonGenderFemale.IsChecked == true ? Enums.Gender.Female : Enums.Gender.Male;

            pkm.Friendship = (byte)numericUpDownFriendship.Value;
            pkm.Exp = (int)numericUpDownExp.Value;

            pkm.OTNameBytes = otNameBytes;
            // Any state other than Male checked, including neither button checked, is saved as
            // Female.
            if (radioButtonOTGenderMale.IsChecked == true)
                pkm.OTGender = Enums.Gender.Male;
            else
                pkm.OTGender = Enums.Gender.Female;

            pkm.OTID = (UInt16)numericUpDownOTID.Value;
            pkm.OTSID = (UInt16)numericUpDownOTSID.Value;

            // Each move slot is decoded like the held item: the "(none)" string gives 0, and a
            // ComboBoxItem gives its Tag.
            if (comboBoxMove1.Items[comboBoxMove1.SelectedIndex] is System.Windows.Controls.ComboBoxItem)
                pkm.Move1 = (ushort)((System.Windows.Controls.ComboBoxItem)comboBoxMove1.Items[comboBoxMove1.SelectedIndex]).Tag;
            else
                pkm.Move1 = 0;

            if (comboBoxMove2.Items[comboBoxMove2.SelectedIndex] is System.Windows.Controls.ComboBoxItem)
                pkm.Move2 = (ushort)((System.Windows.Controls.ComboBoxItem)comboBoxMove2.Items[comboBoxMove2.SelectedIndex]).Tag;
            else
                pkm.Move2 = 0;

            if (comboBoxMove3.Items[comboBoxMove3.SelectedIndex] is System.Windows.Controls.ComboBoxItem)
                pkm.Move3 = (ushort)((System.Windows.Controls.ComboBoxItem)comboBoxMove3.Items[comboBoxMove3.SelectedIndex]).Tag;
            else
                pkm.Move3 = 0;

            if (comboBoxMove4.Items[comboBoxMove4.SelectedIndex] is System.Windows.Controls.ComboBoxItem)
                pkm.Move4 = (ushort)((System.Windows.Controls.ComboBoxItem)comboBoxMove4.Items[comboBoxMove4.SelectedIndex]).Tag;
            else
                pkm.Move4 = 0;

            // The numeric controls hold wider values, and each one is narrowed to a byte for the
            // PP and PP Up fields.
            pkm.Move1PP = (byte)numericUpDownMove1PP.Value;
            pkm.Move2PP = (byte)numericUpDownMove2PP.Value;
            pkm.Move3PP = (byte)numericUpDownMove3PP.Value;
            pkm.Move4PP = (byte)numericUpDownMove4PP.Value;
            pkm.Move1PPUp = (byte)numericUpDownMove1PPUp.Value;
            pkm.Move2PPUp = (byte)numericUpDownMove2PPUp.Value;
            pkm.Move3PPUp = (byte)numericUpDownMove3PPUp.Value;
            pkm.Move4PPUp = (byte)numericUpDownMove4PPUp.Value;
        }

        /// <summary>
        /// The list index is the species number, so the gender lookup can use it directly, and
        /// index 0 ("(none)") is looked up too.
        /// </summary>
        private void comboBoxPokemon_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Enums.Gender possibleGender = Functions.GetPossibleGenderOfPokemon((ushort)comboBoxPokemon.SelectedIndex);
            radioButtonGenderMale.IsEnabled = (possibleGender & Enums.Gender.Male) == Enums.Gender.Male;
            radioButtonGenderFemale.IsEnabled = (possibleGender & Enums.Gender.Female) == Enums.Gender.Female;

            // If the checked gender is no longer allowed and the other one is, the check moves to
            // the allowed button. When both are disabled, as for a genderless species, the check
            // stays where it was.
            if (radioButtonGenderMale.IsChecked == true && !radioButtonGenderMale.IsEnabled && radioButtonGenderFemale.IsEnabled)
                radioButtonGenderFemale.IsChecked = true;
            else if (radioButtonGenderFemale.IsChecked == true && !radioButtonGenderFemale.IsEnabled && radioButtonGenderMale.IsEnabled)
                radioButtonGenderMale.IsChecked = true;
        }

        /// <summary>
        /// The working bytes and the button text change only when NameEditor closes with a true
        /// result; pkm is not touched until OK.
        /// </summary>
        private void buttonName_Click(object sender, RoutedEventArgs e)
        {
            var window = new NameEditor(nicknameBytes);
            window.Owner = this;

            if (window.ShowDialog() == true)
            {
                nicknameBytes = window.textBytes;
                buttonName.Content = window.text;
            }
        }

        /// <summary>
        /// Experience is rewritten only when it does not already give the shown level. When the exp
        /// handler sets the level from typed experience, this check then matches and leaves the
        /// typed value alone instead of resetting it to the start of that level.
        /// </summary>
        private void numericUpDownLevel_ValueChanged(object sender, EventArgs e)
        {
            if (Functions.GetLevelFromExp(pkm.ExpType, (int)numericUpDownExp.Value) != (int)numericUpDownLevel.Value)
                numericUpDownExp.Value = Functions.GetExpFromLevel(pkm.ExpType, (int)numericUpDownLevel.Value);
        }

        /// <summary>
        /// Changing the level here raises the level handler, which finds the two values consistent
        /// and changes nothing.
        /// </summary>
        private void numericUpDownExp_ValueChanged(object sender, EventArgs e)
        {
            numericUpDownLevel.Value = Functions.GetLevelFromExp(pkm.ExpType, (int)numericUpDownExp.Value);
        }

        /// <summary>
        /// Works like buttonName_Click, but for the original trainer's name bytes.
        /// </summary>
        private void buttonOTName_Click(object sender, RoutedEventArgs e)
        {
            var window = new NameEditor(otNameBytes);
            window.Owner = this;

            if (window.ShowDialog() == true)
            {
                otNameBytes = window.textBytes;
                buttonOTName.Content = window.text;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Closing raises Window_Closing, which is where the control values are copied into
            // pkm. Cancel closes without copying them.
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // With DialogResult false, Window_Closing returns at once, so pkm keeps its loaded
            // values.
            this.DialogResult = false;
            this.Close();
        }
    }
}
