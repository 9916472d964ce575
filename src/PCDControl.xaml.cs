/*
 * Binds one PCD card object to a WPF editing panel. ReloadCardGUI copies the card's fields into
 * the controls while isLoading is set. Each control's change handler writes its value back into
 * the shared pcd object and raises ContentsChanged, but only when no reload is running. The gift
 * type has two linked inputs, a combo box and a spinner, which UpdateCardTypeGUI keeps in step
 * while choosing the detail controls to show. Title, comment, icons, date and redistribution count
 * also feed an inline preview and an optional pop-out previewer, and the inline preview can be
 * saved as an image file.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for PCDControl.xaml
    /// </summary>
    public partial class PCDControl : UserControl
    {
        /// <summary>
        /// Set while ReloadCardGUI pushes card values into the controls. Handlers test it so that
        /// these programmatic changes neither write back into pcd nor raise ContentsChanged;
        /// clearing it too early would mark a freshly loaded card as edited.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// The card being edited. It starts as a new PCD so handlers and the preview have an object
        /// before the Pcd setter is used, and handlers change it in place rather than replacing it.
        /// </summary>
        private PCD pcd = new PCD();
        /// <summary>
        /// Pop-out previewer window, null until the previewer toggle is first checked;
        /// updateWonderCardPreviewer writes to it only when it is non-null.
        /// </summary>
        private WonderCardPreviewer wcp;

        public PCDControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the Initialized event and gives the title and comment boxes the font loaded from
        /// the embedded resource, at size 16, so both boxes use the same custom typeface.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            textBoxCardTitle.FontFamily = Functions.GetFontFamilyFromResource("Pokemon DPPt");
            textBoxCardTitle.FontSize = 16;
            textBoxCardComment.FontFamily = Functions.GetFontFamilyFromResource("Pokemon DPPt");
            textBoxCardComment.FontSize = 16;
        }

        public PCD Pcd
        {
            get { return this.pcd; }
            // Replacing the card refreshes every control at once. The reload runs under isLoading,
            // so filling the controls does not echo values back into the new card or fire
            // ContentsChanged.
            set
            {
                this.pcd = value;
                this.ReloadCardGUI();
            }
        }

        public Enums.GameType Game
        {
            set
            {
                // Write-only: DiamondPearl makes the Active check box visible, and any other value
                // leaves its visibility as it is.
                if (value == Enums.GameType.DiamondPearl)
                    this.checkBoxCardActive.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills every control from pcd, then applies the type-dependent layout and refreshes both
        /// previews. Callers are the Pcd setter and the Pkm edit and import handlers.
        /// </summary>
        public void ReloadCardGUI()
        {
            // This must be set before any control is touched, because each assignment below can
            // raise that control's change handler.
            this.isLoading = true;

            // Types past the combo list select the last entry, which stands for every unlisted
            // type, while the spinner on the next line holds the exact number. For example, with
            // 16 entries and type 20, index 15 is selected and the spinner shows 20.
            if ((int)this.pcd.GiftType >= comboBoxCardType.Items.Count)
                comboBoxCardType.SelectedIndex = comboBoxCardType.Items.Count - 1;
            else
                comboBoxCardType.SelectedIndex = (int)this.pcd.GiftType;
            numericUpDownCardType.Value = (int)this.pcd.GiftType;
            numericUpDownCardId.Value = this.pcd.WonderCardNumber;
            checkBoxCardActive.IsChecked = this.pcd.Active;
            // The box is checked for any value of 1 or more, so a value of 5 still shows as
            // checked; the spinner below holds the exact value.
            if (this.pcd.Value >= 1)
                checkBoxCardDetails.IsChecked = true;
            else
                checkBoxCardDetails.IsChecked = false;
            numericUpDownCardDetails.Value = this.pcd.Value;
            textBoxCardTitle.Text = this.pcd.CardTitle;
            textBoxCardComment.Text = this.pcd.CardComment;
            numericUpDownCardIcon1.Value = this.pcd.Icon1;
            numericUpDownCardIcon2.Value = this.pcd.Icon2;
            numericUpDownCardIcon3.Value = this.pcd.Icon3;
            // Only nonzero icon numbers are looked up and converted to a WPF image here; an icon
            // of 0 leaves the image source as it is at this point.
            if (this.pcd.Icon1 > 0)
                imageCardIcon1.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon(this.pcd.Icon1));
            if (this.pcd.Icon2 > 0)
                imageCardIcon2.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon(this.pcd.Icon2));
            if (this.pcd.Icon3 > 0)
                imageCardIcon3.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon(this.pcd.Icon3));
            // 255 is the unlimited amount. Setting the box runs its handler, which rewrites the
            // spinner's limit and value, so the real amount must be assigned after it or it would
            // be overwritten with 255 or 0.
            checkBoxCardRedistributionUnlimited.IsChecked = (this.pcd.RedistributionAmount == 255);
            numericUpDownCardRedistributionAmount.Value = this.pcd.RedistributionAmount;
            // Each game box is checked when its flag is present in RedistributionGames. The shared
            // box handler recomputes the combined mask and its hex label.
            checkBoxCardRedistributionD.IsChecked = (this.pcd.RedistributionGames & Enums.RedistributionGame.Diamond) == Enums.RedistributionGame.Diamond;
            checkBoxCardRedistributionP.IsChecked = (this.pcd.RedistributionGames & Enums.RedistributionGame.Pearl) == Enums.RedistributionGame.Pearl;
            checkBoxCardRedistributionPt.IsChecked = (this.pcd.RedistributionGames & Enums.RedistributionGame.Platinum) == Enums.RedistributionGame.Platinum;
            checkBoxCardRedistributionHG.IsChecked = (this.pcd.RedistributionGames & Enums.RedistributionGame.HeartGold) == Enums.RedistributionGame.HeartGold;
            checkBoxCardRedistributionSS.IsChecked = (this.pcd.RedistributionGames & Enums.RedistributionGame.SoulSilver) == Enums.RedistributionGame.SoulSilver;
            // The date handler is gated by isLoading, so it does not build a DateTime from a
            // partly updated set of year, month and day values while these three are assigned.
            numericTextBoxCardDateReceivedYear.Value = this.pcd.ReceivedDate.Year;
            numericTextBoxCardDateReceivedMonth.Value = this.pcd.ReceivedDate.Month;
            numericTextBoxCardDateReceivedDay.Value = this.pcd.ReceivedDate.Day;
            // Type-dependent visibility is applied after the values are in place, and isLoading
            // keeps it from writing GiftType back into the card.
            this.UpdateCardTypeGUI();

            // The Pkm label is set again from the card's GiftType, after UpdateCardTypeGUI has
            // laid out the controls.
            if (this.pcd.GiftType == Enums.GiftType.Pokémon || this.pcd.GiftType == Enums.GiftType.PokémonEgg)
            {
                if (this.pcd.Pkm.ContainsValidPokemon)
                    labelCardDetails.Content = "Pokémon: " + this.pcd.Pkm.Nickname + " (" + this.pcd.Pkm.NameSpecies + ")";
                else
                    labelCardDetails.Content = "Pokémon: (none)";
            }

            // The preview refresh comes last so it shows the complete card. isLoading is cleared
            // only after it, so later user edits write through again.
            this.updateWonderCardPreviewer();
            this.isLoading = false;
        }

        /// <summary>
        /// Chooses which detail controls to show for the type held in the spinner and keeps the
        /// combo box on the matching entry; the spinner, not the combo, is the source of the type.
        /// </summary>
        private void UpdateCardTypeGUI()
        {
            // Edit, export and import appear only for types 1 and 2, the same range whose branch
            // below shows the Pkm payload in the label.
            buttonCardPokemonEdit.Visibility = (numericUpDownCardType.Value >= 1 && numericUpDownCardType.Value <= 2) ? Visibility.Visible : Visibility.Hidden;
            buttonCardPokemonExport.Visibility = buttonCardPokemonEdit.Visibility;
            buttonCardPokemonImport.Visibility = buttonCardPokemonEdit.Visibility;
            // A type past the list selects the last combo entry and shows the generic Value
            // editor. For example, with 16 entries, types 16 and up land here.
            if (numericUpDownCardType.Value > comboBoxCardType.Items.Count - 1)
            {
                comboBoxCardType.SelectedIndex = comboBoxCardType.Items.Count - 1;
                checkBoxCardDetails.Content = "Value";
                checkBoxCardDetails.Visibility = Visibility.Visible;
                labelCardDetails.Content = "Value";
                labelCardDetails.Visibility = Visibility.Visible;
                labelCardDetailsHexInfo.Visibility = Visibility.Visible;
                numericUpDownCardDetails.Visibility = Visibility.Visible;
            }
            else
            {
                // The spinner value is cast straight to an index, which is in range because the
                // branch above handles every type past the list.
                comboBoxCardType.SelectedIndex = (int)numericUpDownCardType.Value;
                // Types 0, 7 to 10 and 12 have no detail field, so the check box, label, hex hint
                // and value spinner are all hidden.
                if ((numericUpDownCardType.Value == 0) ||
                    (numericUpDownCardType.Value >= 7 && numericUpDownCardType.Value <= 10) ||
                    (numericUpDownCardType.Value == 12))
                {
                    checkBoxCardDetails.Visibility = Visibility.Hidden;
                    labelCardDetails.Visibility = Visibility.Hidden;
                    labelCardDetailsHexInfo.Visibility = Visibility.Hidden;
                    numericUpDownCardDetails.Visibility = Visibility.Hidden;
                }
                else if (numericUpDownCardType.Value >= 1 && numericUpDownCardType.Value <= 2)
                {
                    // pokemon

                    checkBoxCardDetails.Content = "Recipient is NOT the Original Trainer";
                    checkBoxCardDetails.Visibility = Visibility.Visible;
                    // The label names the payload's nickname and species, or shows (none) when the
                    // stored Pkm does not hold a valid entry.
                    if (pcd.Pkm.ContainsValidPokemon)
                        labelCardDetails.Content = "Pokémon: " + pcd.Pkm.Nickname + " (" + pcd.Pkm.NameSpecies + ")";
                    else
                        labelCardDetails.Content = "Pokémon: (none)";
                    labelCardDetails.Visibility = Visibility.Visible;
                    labelCardDetailsHexInfo.Visibility = Visibility.Hidden;
                    numericUpDownCardDetails.Visibility = Visibility.Hidden;
                }
                else if (numericUpDownCardType.Value == 13 || numericUpDownCardType.Value >= 15)
                {
                    // Types 13 and 15 up to the end of the list get the same generic Value editor
                    // as unlisted types.
                    checkBoxCardDetails.Content = "Value";
                    checkBoxCardDetails.Visibility = Visibility.Visible;
                    this.labelCardDetails.Content = "Value";
                    labelCardDetails.Visibility = Visibility.Visible;
                    labelCardDetailsHexInfo.Visibility = Visibility.Visible;
                    numericUpDownCardDetails.Visibility = Visibility.Visible;
                }
                else
                {
                    // The remaining listed types (3 to 6, 11 and 14) use the combo entry's own
                    // text as the label, with the check box hidden and the value spinner shown.
                    checkBoxCardDetails.Visibility = Visibility.Hidden;
                    this.labelCardDetails.Content = ((ComboBoxItem)comboBoxCardType.SelectedItem).Content;
                    labelCardDetails.Visibility = Visibility.Visible;
                    labelCardDetailsHexInfo.Visibility = Visibility.Visible;
                    numericUpDownCardDetails.Visibility = Visibility.Visible;
                }
            }

            // GiftType is written only outside a reload, so loading a card never writes back the
            // type it has just read.
            if (!this.isLoading)
                this.pcd.GiftType = (Enums.GiftType)numericUpDownCardType.Value;
        }

        /// <summary>
        /// The combo box and the type spinner drive each other. For a listed type, a new selection
        /// sets the spinner, and its handler sets SelectedIndex back to the same index. WPF raises
        /// no SelectionChanged for an unchanged index, so the round trip stops there. A type past
        /// the list selects the last entry and is kept.
        /// </summary>
        private void comboBoxCardType_SelectionChanged(object sender, SelectionChangedEventArgs e) { if (comboBoxCardType.SelectedIndex < comboBoxCardType.Items.Count - 1 || numericUpDownCardType.Value < comboBoxCardType.Items.Count) numericUpDownCardType.Value = comboBoxCardType.SelectedIndex; }

        /// <summary>
        /// Every spinner change, whether typed or forwarded from the combo box, refreshes the
        /// layout. Only changes made outside a reload count as edits, and UpdateCardTypeGUI stores
        /// the new type.
        /// </summary>
        private void numericUpDownCardType_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateCardTypeGUI();

            if (!this.isLoading)
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
        }

        private void numericUpDownCardId_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isLoading)
            {
                // The spinner's value is truncated to int for WonderCardNumber.
                this.pcd.WonderCardNumber = (int)numericUpDownCardId.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        private void checkBoxCardActive_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!this.isLoading)
            {
                // IsChecked is nullable, so comparing it with true treats an indeterminate box as
                // inactive.
                this.Pcd.Active = checkBoxCardActive.IsChecked == true;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Checking stores 1 and unchecking stores 0, unless the value already agrees with the box
        /// (it was set through the spinner). Values above 1 can be set only through the spinner.
        /// </summary>
        private void checkBoxCardDetails_CheckedChanged(object sender, RoutedEventArgs e) { if ((checkBoxCardDetails.IsChecked == true) != (numericUpDownCardDetails.Value >= 1)) numericUpDownCardDetails.Value = (checkBoxCardDetails.IsChecked == true) ? 1 : 0; }

        private void numericUpDownCardDetails_ValueChanged(object sender, EventArgs e)
        {
            // The check box is kept in step before the isLoading test.
            // checkBoxCardDetails_CheckedChanged then sees that the value already agrees and does
            // not overwrite it; for example, a value of 3 checks the box and stays 3.
            checkBoxCardDetails.IsChecked = (numericUpDownCardDetails.Value >= 1);

            if (!this.isLoading)
            {
                this.pcd.Value = (int)numericUpDownCardDetails.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Commits the title when focus leaves the box. Straight quotes become typographic ones,
        /// then the PCD setter may reject the text with InvalidCharactersException. On rejection
        /// the box switches to the error brushes and a warning lists the characters named by the
        /// exception. ContentsChanged is raised either way.
        /// </summary>
        private void textBoxCardTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.isLoading)
            {
                // Brushes are looked up by key in the first merged dictionary of the application
                // resources.
                ResourceDictionary resource = Application.Current.Resources.MergedDictionaries[0];
                try
                {
                    // The replaced text is written back into the box so the user sees what is
                    // stored; for example, Don't becomes Don’t.
                    textBoxCardTitle.Text = textBoxCardTitle.Text.Replace('\'', '’').Replace('"', '”');
                    this.pcd.CardTitle = textBoxCardTitle.Text;
                    textBoxCardTitle.Foreground = (Brush)resource["Style_TextBoxForegroundColor"];
                    textBoxCardTitle.Background = (Brush)resource["Style_TextBoxBackgroundColor"];
                }
                catch (InvalidCharactersException iche)
                {
                    textBoxCardTitle.Foreground = (Brush)resource["Style_TextBoxForegroundErrorColor"];
                    textBoxCardTitle.Background = (Brush)resource["Style_TextBoxBackgroundErrorColor"];
                    MessageBox.Show("There are some invalid characters in the Card Title.\r\nPlease replace the following characters, otherwise the changes won't be saved: " + iche.ProperInvalidCharacters + ".", "Invalid characters", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Inserts the symbols chosen from the character table at the caret. Only the text box
        /// changes here; the card title itself is written later by the LostFocus handler.
        /// </summary>
        private void buttonCardTitleSymbols_Click(object sender, RoutedEventArgs e)
        {
            Symbols symbols = new Symbols(Characters.CharTable);
            symbols.Owner = Window.GetWindow(this);
            if (symbols.ShowDialog() == true)
            {
                // SelectionStart is the caret position: with text AB, the caret at 1 and symbol X,
                // the result is AXB.
                textBoxCardTitle.Text = textBoxCardTitle.Text.Insert(textBoxCardTitle.SelectionStart, symbols.SelectedSymbols);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// The comment is committed with the same steps as the title: quotes are replaced, the
        /// setter may reject characters, and the box's brushes show the outcome.
        /// </summary>
        private void textBoxCardComment_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ContentsHaveChanged(sender, new RoutedEventArgs());
            if (!this.isLoading)
            {
                ResourceDictionary resource = Application.Current.Resources.MergedDictionaries[0];
                try
                {
                    textBoxCardComment.Text = textBoxCardComment.Text.Replace('\'', '’').Replace('"', '”');
                    this.pcd.CardComment = textBoxCardComment.Text;
                    textBoxCardComment.Foreground = (Brush)resource["Style_TextBoxForegroundColor"];
                    textBoxCardComment.Background = (Brush)resource["Style_TextBoxBackgroundColor"];
                }
                catch (InvalidCharactersException iche)
                {
                    textBoxCardComment.Foreground = (Brush)resource["Style_TextBoxForegroundErrorColor"];
                    textBoxCardComment.Background = (Brush)resource["Style_TextBoxBackgroundErrorColor"];
                    MessageBox.Show("There are some invalid characters in the Card Comment.\r\nPlease replace the following characters, otherwise the changes won't be saved: " + iche.ProperInvalidCharacters + ".", "Invalid characters", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Same as the title symbol picker. The inserted text reaches pcd.CardComment only through
        /// the comment box's LostFocus handler.
        /// </summary>
        private void buttonCardCommentSymbols_Click(object sender, RoutedEventArgs e)
        {
            Symbols symbols = new Symbols(Characters.CharTable);
            symbols.Owner = Window.GetWindow(this);
            if (symbols.ShowDialog() == true)
            {
                textBoxCardComment.Text = textBoxCardComment.Text.Insert(textBoxCardComment.SelectionStart, symbols.SelectedSymbols);
                ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// The image follows the spinner even during a reload: 0 clears it and any other number
        /// loads that icon. Only user edits write Icon1 back and raise ContentsChanged.
        /// </summary>
        private void numericUpDownCardIcon1_ValueChanged(object sender, EventArgs e)
        {
            if (numericUpDownCardIcon1.Value == 0)
                imageCardIcon1.Source = null;
            else
                imageCardIcon1.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon((int)numericUpDownCardIcon1.Value));

            if (!this.isLoading)
            {
                this.pcd.Icon1 = (int)numericUpDownCardIcon1.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Same steps as the first icon, for the second slot.
        /// </summary>
        private void numericUpDownCardIcon2_ValueChanged(object sender, EventArgs e)
        {
            if (numericUpDownCardIcon2.Value == 0)
                imageCardIcon2.Source = null;
            else
                imageCardIcon2.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon((int)numericUpDownCardIcon2.Value));

            if (!this.isLoading)
            {
                this.pcd.Icon2 = (int)numericUpDownCardIcon2.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Same steps as the first icon, for the third slot.
        /// </summary>
        private void numericUpDownCardIcon3_ValueChanged(object sender, EventArgs e)
        {
            if (numericUpDownCardIcon3.Value == 0)
                imageCardIcon3.Source = null;
            else
                imageCardIcon3.Source = Functions.ConvertBitmapToBitmapSource(Functions.GetPokemonIcon((int)numericUpDownCardIcon3.Value));

            if (!this.isLoading)
            {
                this.pcd.Icon3 = (int)numericUpDownCardIcon3.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Also receives the 255 or 0 that the Unlimited box assigns, so toggling that box updates
        /// the card too when no reload is running.
        /// </summary>
        private void numericUpDownCardRedistributionAmount_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isLoading)
            {
                this.pcd.RedistributionAmount = (int)numericUpDownCardRedistributionAmount.Value;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Unlimited stores 255 and disables the spinner. Unchecking caps the spinner at 254 and
        /// resets it to 0, so 255 can be reached only through this box. MaxValue is changed before
        /// Value so that 255 fits the range when it is assigned.
        /// </summary>
        private void checkBoxCardRedistributionUnlimited_CheckedChanged(object sender, RoutedEventArgs e)
        {
            numericUpDownCardRedistributionAmount.IsEnabled = checkBoxCardRedistributionUnlimited.IsChecked == false;
            numericUpDownCardRedistributionAmount.MaxValue = (checkBoxCardRedistributionUnlimited.IsChecked == true) ? 255 : 254;
            numericUpDownCardRedistributionAmount.Value = (checkBoxCardRedistributionUnlimited.IsChecked == true) ? 255 : 0;
        }

        private void checkBoxCardRedistributionDPPtHGSS_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Builds the flag mask by adding the value of each checked game's flag. The sum equals
            // a bitwise OR as long as the flags are separate bits; for example, Diamond and
            // Platinum checked gives Diamond + Platinum.
            Enums.RedistributionGame games = (Enums.RedistributionGame)((checkBoxCardRedistributionD.IsChecked == true ? 1 : 0) * (int)Enums.RedistributionGame.Diamond +
                (checkBoxCardRedistributionP.IsChecked == true ? 1 : 0) * (int)Enums.RedistributionGame.Pearl +
                (checkBoxCardRedistributionPt.IsChecked == true ? 1 : 0) * (int)Enums.RedistributionGame.Platinum +
                (checkBoxCardRedistributionHG.IsChecked == true ? 1 : 0) * (int)Enums.RedistributionGame.HeartGold +
                (checkBoxCardRedistributionSS.IsChecked == true ? 1 : 0) * (int)Enums.RedistributionGame.SoulSilver);

            if (!this.isLoading)
            {
                this.pcd.RedistributionGames = games;
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }

            // Shows the mask as at least four hex digits, so 5 becomes 0x0005. This sits outside
            // the isLoading test, so the label updates during reloads too.
            labelCardRedistributionGames.Content = "0x" + ((int)games).ToString("X").PadLeft(4, '0');
        }

        /// <summary>
        /// Shared by the year, month and day spinners. On user edits it first limits the day
        /// spinner to the month's length, then rebuilds ReceivedDate from all three.
        /// </summary>
        private void numericTextBoxCardDateReceived_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isLoading)
            {
                switch ((int)numericTextBoxCardDateReceivedMonth.Value)
                {
                    case 1: case 3: case 5: case 7: case 8: case 10: case 12:
                        numericTextBoxCardDateReceivedDay.MaxValue = 31;
                        break;
                    case 4: case 6: case 9: case 11:
                        numericTextBoxCardDateReceivedDay.MaxValue = 30;
                        break;
                    case 2:
                        // Any year divisible by 4 gets a 29-day February here, and every other
                        // year gets 28.
                        if ((int)numericTextBoxCardDateReceivedYear.Value % 4 == 0)
                            numericTextBoxCardDateReceivedDay.MaxValue = 29;
                        else
                            numericTextBoxCardDateReceivedDay.MaxValue = 28;
                        break;
                }

                this.pcd.ReceivedDate = new DateTime((int)numericTextBoxCardDateReceivedYear.Value, (int)numericTextBoxCardDateReceivedMonth.Value, (int)numericTextBoxCardDateReceivedDay.Value);
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Opens the editor modally on the current payload. On OK, a new PKM is built from the
        /// editor's RawData, the change is reported, and the whole GUI is reloaded so the label
        /// shows the new name.
        /// </summary>
        private void buttonCardPokemonEdit_Click(object sender, RoutedEventArgs e)
        {
            PokemonEditor p = new PokemonEditor(pcd.Pkm);
            p.Owner = Window.GetWindow(this);
            if (p.ShowDialog() == true)
            {
                pcd.Pkm = new PKM(p.pkm.RawData);
                this.ContentsHaveChanged(sender, new RoutedEventArgs());
                this.ReloadCardGUI();
            }
        }

        /// <summary>
        /// The chosen filter decides how the bytes are read. The first filter passes false to the
        /// PKM constructor and the second uses the single-argument overload; export mirrors this
        /// with RawDataDecrypted and RawData.
        /// </summary>
        private void buttonCardPokemonImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Import Pokémon File";
            ofd.Filter = "Pokémon Data File (*.pkm)|*.pkm|Encrypted Pokémon Data File (*.bin)|*.bin";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    switch (ofd.FilterIndex)
                    {
                        case 1:
                            this.pcd.Pkm = new PKM(File.ReadAllBytes(ofd.FileName), false);
                            break;
                        case 2:
                            this.pcd.Pkm = new PKM(File.ReadAllBytes(ofd.FileName));
                            break;
                    }

                    this.ContentsHaveChanged(sender, new RoutedEventArgs());
                    this.ReloadCardGUI();
                }
                catch (Exception ex)
                {
                    // If reading or constructing throws, the assignment never runs and the card
                    // keeps its old payload. A size mismatch gets a warning showing both sizes,
                    // and any other failure shows its message and stack trace.
                    if (ex is FileSizeMismatchException)
                        MessageBox.Show(ex.Message + "\r\n\r\nInput file size: " + ((FileSizeMismatchException)ex).FileSize_Formatted + "\r\nCorrect file size: " + ((FileSizeMismatchException)ex).CorrectFileSize_Formatted +
                            "\r\nPlease keep in mind that Mystery Gift only supports Party Pokémon and not Boxed Pokémon.", "File size not correct!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        MessageBox.Show(ex.Message + "\r\n\r\nTrace:\r\n" + ex.StackTrace, "Error encountered!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void buttonCardPokemonExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Export Pokémon File";
            sfd.Filter = "Pokémon Data File (*.pkm)|*.pkm|Encrypted Pokémon Data File (*.bin)|*.bin";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // Filter index 1 writes RawDataDecrypted and index 2 writes RawData, matching the
                // two import choices.
                switch (sfd.FilterIndex)
                {
                    case 1:
                        File.WriteAllBytes(sfd.FileName, pcd.Pkm.RawDataDecrypted);
                        break;
                    case 2:
                        File.WriteAllBytes(sfd.FileName, pcd.Pkm.RawData);
                        break;
                }
            }
        }

        ///
        /// <summary>Event is fired when this Control's content changed.</summary>
        ///
        public event RoutedEventHandler ContentsChanged;

        /// <summary>
        /// Event procedure to fire content changed.
        /// </summary>
        ///
        ///
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information. </param>
        protected void ContentsHaveChanged(object sender, RoutedEventArgs e)
        { if (ContentsChanged != null) ContentsChanged(sender, new RoutedEventArgs()); }

        private void toggleButtonCardPreviewer_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Checking opens a modeless previewer owned by this window and hides the inline
            // preview. The window's Closed handler unchecks the toggle and shows the inline
            // preview again, so closing the window by hand also resets the toggle.
            if (toggleButtonCardPreviewer.IsChecked == true)
            {
                this.wcp = new WonderCardPreviewer();
                // The window is filled before Show so it opens with the current card.
                this.updateWonderCardPreviewer();
                this.wcp.Owner = Window.GetWindow(this);
                this.wcp.Show();
                wonderCardPreview.Visibility = Visibility.Hidden;
                this.wcp.Closed += (window, args) =>
                {
                    toggleButtonCardPreviewer.IsChecked = false;
                    wonderCardPreview.Visibility = Visibility.Visible;
                };
            }
            else
            {
                // Closing the window runs its Closed handler, which sets the toggle to false
                // again; it is already false, so no further event follows.
                if (this.wcp != null)
                    this.wcp.Close();
            }
        }

        /// <summary>
        /// Copies the seven displayed fields to the inline preview and, once a pop-out window
        /// exists, to its card as well. It reads Pcd, so it shows what is stored, not text still
        /// waiting in a box for LostFocus.
        /// </summary>
        public void updateWonderCardPreviewer()
        {
            wonderCardPreview.Title = this.Pcd.CardTitle;
            wonderCardPreview.Description = this.Pcd.CardComment;
            wonderCardPreview.Icon1 = this.Pcd.Icon1;
            wonderCardPreview.Icon2 = this.Pcd.Icon2;
            wonderCardPreview.Icon3 = this.Pcd.Icon3;
            wonderCardPreview.DateReceived = this.Pcd.ReceivedDate;
            wonderCardPreview.Distributions = this.Pcd.RedistributionAmount;

            if (wcp != null)
            {
                this.wcp.wonderCard.Title = this.Pcd.CardTitle;
                this.wcp.wonderCard.Description = this.Pcd.CardComment;
                this.wcp.wonderCard.Icon1 = this.Pcd.Icon1;
                this.wcp.wonderCard.Icon2 = this.Pcd.Icon2;
                this.wcp.wonderCard.Icon3 = this.Pcd.Icon3;
                this.wcp.wonderCard.DateReceived = this.Pcd.ReceivedDate;
                this.wcp.wonderCard.Distributions = this.Pcd.RedistributionAmount;
            }
        }

        /// <summary>
        /// Edits made through the controls do not refresh the preview on their own; this button and
        /// ReloadCardGUI do.
        /// </summary>
        private void buttonUpdateCardPreviewer_Click(object sender, RoutedEventArgs e)
        { this.updateWonderCardPreviewer(); }

        private void menuItemLanguage_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            // The menu items act as a radio group: all are unchecked, then the one whose Tag
            // matches is checked and sets the preview language. An unknown tag leaves every item
            // unchecked and the language unchanged. Only the inline preview is affected.
            this.menuItemLanguageJ.IsChecked =
                this.menuItemLanguageE.IsChecked =
                this.menuItemLanguageG.IsChecked =
                this.menuItemLanguageF.IsChecked =
                this.menuItemLanguageI.IsChecked =
                this.menuItemLanguageS.IsChecked =
                this.menuItemLanguageK.IsChecked =
                this.menuItemLanguageD.IsChecked = false;
            switch (mi.Tag.ToString())
            {
                case "J":
                    menuItemLanguageJ.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.Japanese;
                    break;
                case "E":
                    menuItemLanguageE.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.English;
                    break;
                case "G":
                    menuItemLanguageG.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.German;
                    break;
                case "F":
                    menuItemLanguageF.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.French;
                    break;
                case "I":
                    menuItemLanguageI.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.Italian;
                    break;
                case "S":
                    menuItemLanguageS.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.Spanish;
                    break;
                case "K":
                    menuItemLanguageK.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.Korean;
                    break;
                case "D":
                    menuItemLanguageD.IsChecked = true;
                    wonderCardPreview.CardLanguage = WonderCard.UILanguage.Dutch;
                    break;
            }
        }

        private void menuItemGiftPickedUp_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            // The same radio pattern for two items: tag Y marks the inline preview as received and
            // tag N as not received.
            this.menuItemGiftPickedUpYes.IsChecked = this.menuItemGiftPickedUpNo.IsChecked = false;
            switch (mi.Tag.ToString())
            {
                case "Y":
                    menuItemGiftPickedUpYes.IsChecked = true;
                    wonderCardPreview.IsReceived = true;
                    break;
                case "N":
                    menuItemGiftPickedUpNo.IsChecked = true;
                    wonderCardPreview.IsReceived = false;
                    break;
            }
        }

        /// <summary>
        /// Saves the inline preview's bitmap in the format of the chosen filter. The filter index,
        /// not the typed extension, picks the encoder, so a .png name saved under the BMP filter
        /// gets BMP data.
        /// </summary>
        private void menuItemSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Save Image";
            sfd.Filter =
                "Bitmap (*.bmp)|*.bmp" +
                "|Enhanced Metafile (*.emf)|*.emf" +
                "|Exchangeble Image File (*.exif)|*.exif" +
                "|Graphics Interchange Format (*.gif)|*.gif" +
                "|Joint Photographic Experts Group (*.jpg, *.jpeg, *.jpe)|*.jpg;*.jpeg;*.jpe" +
                "|Portable Network Graphics (*.png)|*.png" +
                "|Tagged Image File Format (*.tiff, *.tif)|*.tiff;*.tif" +
                "|Windows Metafile (*.wmf)|*.wmf";
            sfd.FilterIndex = 6; // .png extension is the 6th index in the filter.

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                switch (sfd.FilterIndex)
                {
                    case 1:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Bmp);
                        break;
                    case 2:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Emf);
                        break;
                    case 3:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Exif);
                        break;
                    case 4:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Gif);
                        break;
                    case 5:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Jpeg);
                        break;
                    case 6:
                        // PNG is encoded to memory first so the listed ancillary chunks, such as
                        // colour, gamma, text and time metadata, can be removed before the file is
                        // written.
                        MemoryStream msImage = new MemoryStream();
                        this.wonderCardPreview.WonderCardBitmap.Save(msImage, ImageFormat.Png);

                        byte[] ImageData = new byte[msImage.Length];
                        // Position is reset to 0 because encoding leaves it at the end of the
                        // stream; the whole stream is then read into a buffer of its length.
                        msImage.Position = 0;
                        msImage.Read(ImageData, 0, (int)msImage.Length);

                        // Each call receives the output of the previous one, so all thirteen chunk
                        // types are removed from the same buffer in turn.
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "bKGD");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "cHRM");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "gAMA");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "hIST");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "iCCP");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "iTXt");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "pHYs");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "sBIT");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "sPLT");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "sRGB");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "tEXt");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "tIME");
                        ImageData = Functions.RemoveChunkFromPngImage(ImageData, "zTXt");

                        // FileMode.Create truncates an existing file, so no bytes from a longer
                        // previous file remain after the image.
                        using (Stream stream = File.Open(sfd.FileName, FileMode.Create))
                            stream.Write(ImageData, 0, ImageData.Length);
                        msImage.Close();
                        break;
                    case 7:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Tiff);
                        break;
                    case 8:
                        this.wonderCardPreview.WonderCardBitmap.Save(sfd.FileName, ImageFormat.Wmf);
                        break;
                }
            }
        }
    }
}
