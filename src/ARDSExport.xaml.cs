/*
 * Drives a WPF dialog that turns the loaded PGT gifts and PCD cards into Action Replay DS code
 * files. The constructor reads saved selections, custom game IDs and a trigger string from
 * Settings. Window_Initialized then builds the custom-ID checkboxes, enables or disables gift and
 * card slots, and sets the game hover texts. TriggerCode converts between the trigger toggle
 * buttons and one or two code lines, which feed both the live preview and the export. The export
 * handler collects the checked options into an ActionReplay object and writes its XML or TXT
 * output. Window_Closing stores everything back into Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Pokemon_Mystery_Gift_Editor.Enums;
using Forms = System.Windows.Forms;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for ARDSExport.xaml
    /// </summary>
    public partial class ARDSExport : Window
    {
        #region Trigger Code Bits
        /// <summary>
        /// Each press mask is all ones except one bit in the upper 16 bits of a 32-bit word, and
        /// ANDing it clears that bit. X/Y share their values with A/B but act on the second code
        /// word instead of the first.
        /// </summary>
        private const uint _ButtonTrigger_L = 0xfdff0000;
        private const uint _ButtonTrigger_R = 0xfeff0000;
        private const uint _ButtonTrigger_Up = 0xffbf0000;
        private const uint _ButtonTrigger_Down = 0xff7f0000;
        private const uint _ButtonTrigger_Left = 0xffdf0000;
        private const uint _ButtonTrigger_Right = 0xffef0000;
        private const uint _ButtonTrigger_X = 0xfffe0000;
        private const uint _ButtonTrigger_Y = 0xfffd0000;
        private const uint _ButtonTrigger_A = 0xfffe0000;
        private const uint _ButtonTrigger_B = 0xfffd0000;
        private const uint _ButtonTrigger_Start = 0xfff70000;
        private const uint _ButtonTrigger_Select = 0xfffb0000;

        /// <summary>
        /// Each _Off value is the bit its press mask clears, shifted down by 16. For example, L
        /// clears 0x02000000 and L_Off is 0x200. TriggerCode ORs these bits in when a button is set
        /// to off.
        /// </summary>
        private const ushort _ButtonTrigger_L_Off = 0x200;
        private const ushort _ButtonTrigger_R_Off = 0x100;
        private const ushort _ButtonTrigger_Up_Off = 0x40;
        private const ushort _ButtonTrigger_Down_Off = 0x80;
        private const ushort _ButtonTrigger_Left_Off = 0x20;
        private const ushort _ButtonTrigger_Right_Off = 0x10;
        private const ushort _ButtonTrigger_X_Off = 0x1;
        private const ushort _ButtonTrigger_Y_Off = 0x2;
        private const ushort _ButtonTrigger_A_Off = 0x1;
        private const ushort _ButtonTrigger_B_Off = 0x2;
        private const ushort _ButtonTrigger_Start_Off = 0x8;
        private const ushort _ButtonTrigger_Select_Off = 0x4;
        #endregion

        /// <summary>
        /// The four custom-game lists run in parallel and in the same order as the checkboxes in
        /// stackPanelCustomIds. Index i in every list describes the i-th checkbox, so adds, changes
        /// and deletes must touch all four lists at the same index.
        /// </summary>
        public List<GameType> customGameType = new List<GameType>();
        public List<string> customGameName = new List<string>();
        public List<GameRegion> customGameRegion = new List<GameRegion>();
        public List<string> customGameId = new List<string>();
        /// <summary>
        /// Replaced in the constructor with the arrays passed in, which may be null.
        /// Window_Initialized may later swap in copied arrays.
        /// </summary>
        public PGT[] PGTs = new PGT[] { null };
        public PCD[] PCDs = new PCD[] { null };
        /// <summary>
        /// Rows 0 to 5 map to the Diamond, Pearl, Platinum, HeartGold, SoulSilver and custom-ID
        /// panels, and each row holds that panel's checkbox states. The array is filled only when
        /// the user exports; otherwise it stays null and is saved as null.
        /// </summary>
        public bool[][] selectedOptions;
        /// <summary>
        /// One entry per child of stackPanelGiftsAndCards. Indexes 0 to 7 are gift slots (PGTs), 8
        /// to 10 are card slots (PCDs), and the last entry is the box read as the "activate" flag.
        /// </summary>
        public bool[] selectedGiftsAndCards;
        public GameType gameType;
        public GameCountry gameCountry;

        /// <summary>
        /// Set while the Change menu item fills the combo boxes, so that the region-availability
        /// check does not react to those programmatic selections.
        /// </summary>
        private bool isUpdating = false;
        /// <summary>
        /// Holds the legend window only while the mouse is over the legend button. Null means no
        /// legend window is open.
        /// </summary>
        private ToolTipLegendButtonTriggers toolTipLegendButtonTriggers;

        /// <summary>
        /// Saved settings are read before InitializeComponent, but anything that touches controls
        /// must wait until after it. TriggerCode is set before the first preview is drawn so the
        /// preview includes the restored triggers.
        /// </summary>
        public ARDSExport(PGT[] pgts, PCD[] pcds, GameType gameType, GameCountry gameCountry)
        {
            // Each setting may come back null. The null checks below treat that as "nothing
            // saved".
            bool[][] selected = Settings.GetSetting("ARSelected", null).BoolArrayArray;
            bool[] selectedGAC = Settings.GetSetting("ARGiftAndCardSelected", null).BoolArray;
            GameType[] customGameType = Settings.GetSetting("ARCustomGameTypes", null).GameTypeArray;
            GameRegion[] customGameRegion = Settings.GetSetting("ARCustomGameRegions", null).GameRegionArray;
            string[] customGameName = Settings.GetSetting("ARCustomGameNames", null).StringArray;
            string[] customGameId = Settings.GetSetting("ARCustomGameIDs", null).StringArray;
            string triggers = (string)Settings.GetSetting("ARTriggers", null).Value;

            // Custom IDs are restored only when all four lists were saved, which keeps the
            // parallel lists the same length.
            if (customGameType != null && customGameRegion != null && customGameName != null && customGameId != null)
            {
                this.customGameType.AddRange(customGameType);
                this.customGameRegion.AddRange(customGameRegion);
                this.customGameName.AddRange(customGameName);
                this.customGameId.AddRange(customGameId);
            }
            // Kept as loaded. Window_Initialized copies it onto the gift/card checkboxes, and
            // Window_Closing saves it back unchanged unless an export rebuilt it.
            selectedGiftsAndCards = selectedGAC;
            this.gameCountry = gameCountry;
            
            this.PGTs = pgts;
            this.PCDs = pcds;

            this.gameType = gameType;
            InitializeComponent();
            TriggerCode = triggers;
            // Called with null arguments because the preview handler reads only control state,
            // never its sender or event data.
            comboBoxARDSPreview_SelectionChanged(null, null);

            // Saved rows are applied by position. Row panelIndex must be no longer than its
            // panel's child count, otherwise Children[boxIndex] is out of range. Rows past index 5
            // are ignored by the default case.
            if (selected != null)
            {
                for (int panelIndex = 0; panelIndex < selected.Length; panelIndex++)
                {
                    for (int boxIndex = 0; boxIndex < selected[panelIndex].Length; boxIndex++)
                    {
                        switch (panelIndex)
                        {
                            case 0: ((CheckBox)stackPanelDiamond.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            case 1: ((CheckBox)stackPanelPearl.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            case 2: ((CheckBox)stackPanelPlatinum.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            case 3: ((CheckBox)stackPanelHeartGold.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            case 4: ((CheckBox)stackPanelSoulSilver.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            case 5: ((CheckBox)stackPanelCustomIds.Children[boxIndex]).IsChecked = selected[panelIndex][boxIndex]; break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs setup that needs the XAML controls to exist: custom-ID checkboxes, restored
        /// gift/card states, slot enabling and duplication, game info tags and default combo
        /// selections.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            #region Check For Previous Entries
            // Each saved custom entry becomes a checked checkbox. Its Tag is a dictionary, and
            // that same dictionary instance is handed to the context menu, which later finds the
            // checkbox by comparing Tag references.
            if (customGameType != null && customGameRegion != null && customGameName != null && customGameId != null)
            {
                for (int customEntryCount = 0; customEntryCount < customGameType.Count; customEntryCount++)
                {
                    // Only DiamondPearl and Platinum get their own short labels; every other game
                    // type is shown as "HGSS".
                    string game = (customGameType[customEntryCount] == GameType.DiamondPearl) ? "DP" 
                        : ((customGameType[customEntryCount] == GameType.Platinum) ? "Pt" : "HGSS");
                    string region = customGameRegion[customEntryCount].ToString();

                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("name", customGameName[customEntryCount]);
                    values.Add("game", "" + (int)customGameType[customEntryCount]);
                    values.Add("region", "" + (int)customGameRegion[customEntryCount]);
                    values.Add("id", customGameId[customEntryCount]);

                    CheckBox checkBox = new CheckBox();
                    checkBox.Tag = values;
                    checkBox.Content = string.Format("{0} - {1}, {2} ({3})", customGameName[customEntryCount], game, region, customGameId[customEntryCount]);
                    checkBox.IsChecked = true;

                    stackPanelCustomIds.Children.Add(checkBox);
                    AddContextMenuToCustomIdsCheckBox(checkBox, values);
                }
            }

            // Indexes the saved array by the panel's child count, so the saved array must have at
            // least as many entries as the panel has checkboxes.
            if (selectedGiftsAndCards != null)
            {
                for (int gacCount = 0; gacCount < stackPanelGiftsAndCards.Children.Count; gacCount++)
                {
                    ((CheckBox)stackPanelGiftsAndCards.Children[gacCount]).IsChecked = selectedGiftsAndCards[gacCount];
                }
            }
            #endregion

            #region Hide Button That Has Default For Japanese Releases If Not Japanese D/P
            // The defaults button is visible only for GameCountry.JP.
            if (this.gameCountry != GameCountry.JP)
            {
                buttonGameDefaults.Visibility = Visibility.Collapsed;
            }
            #endregion

            #region Enable/Disable The Activate Box
            // Slot 11 is the activate box. For games other than DiamondPearl and
            // HeartGoldSoulSilver it is disabled, and the export and preview then treat it as set
            // for every slot that holds a gift.
            if (this.gameType != GameType.DiamondPearl && this.gameType != GameType.HeartGoldSoulSilver)
            {
                stackPanelGiftsAndCards.Children[11].IsEnabled = false;
            }
            #endregion

            #region If Only PGT Used, Create Additional Gifts & Disable Set Eggs For All Gifts and Disable
            // With a single PGT and no PCDs, the gift is copied into all 8 gift slots, each
            // created with the flag true. The card slots (8 to 10) and the activate box are
            // disabled, so the export skips them.
            if (PGTs != null && PGTs.Length == 1 && PCDs == null)
            {
                PGT pgt = PGTs[0];

                // Every copy is built from the same RawData, so slots 0 to 7 all export the same
                // gift.
                PGTs = new PGT[] { new PGT(pgt.RawData, true), new PGT(pgt.RawData, true), new PGT(pgt.RawData, true), new PGT(pgt.RawData, true),
                    new PGT(pgt.RawData, true), new PGT(pgt.RawData, true), new PGT(pgt.RawData, true), new PGT(pgt.RawData, true) };

                stackPanelGiftsAndCards.Children[8].IsEnabled = false;
                stackPanelGiftsAndCards.Children[9].IsEnabled = false;
                stackPanelGiftsAndCards.Children[10].IsEnabled = false;
                stackPanelGiftsAndCards.Children[11].IsEnabled = false;
            }
            #endregion
            #region If Only PCD Used, Create Additional Cards & Disable Download and Egg Gifts For All Cards and Disable
            else if (PCDs != null && PCDs.Length == 1 && PGTs == null)
            {
                // With a single PCD and no PGTs, the card is copied into the 3 card slots. Gift
                // slots 0 to 7 and the activate box are disabled.
                PCD pcd = PCDs[0];

                PCDs = new PCD[] { new PCD(pcd.RawData, true), new PCD(pcd.RawData, true), new PCD(pcd.RawData, true) };

                stackPanelGiftsAndCards.Children[0].IsEnabled = false;
                stackPanelGiftsAndCards.Children[1].IsEnabled = false;
                stackPanelGiftsAndCards.Children[2].IsEnabled = false;
                stackPanelGiftsAndCards.Children[3].IsEnabled = false;
                stackPanelGiftsAndCards.Children[4].IsEnabled = false;
                stackPanelGiftsAndCards.Children[5].IsEnabled = false;
                stackPanelGiftsAndCards.Children[6].IsEnabled = false;
                stackPanelGiftsAndCards.Children[7].IsEnabled = false;
                stackPanelGiftsAndCards.Children[11].IsEnabled = false;
            }
            #endregion

            #region Set Copied Game Info Texts
            // Each game checkbox's Tag gets a two-line text taken from the matching ActionReplay
            // arrays at the same index, which CheckBoxGames_MouseEnter shows on hover. Each panel
            // must not have more children than those arrays have entries.
            for (int copyCounter = 0; copyCounter < stackPanelDiamond.Children.Count; copyCounter++)
            {
                ((CheckBox)stackPanelDiamond.Children[copyCounter]).Tag = ActionReplay._Diamond[copyCounter] + "\r\n" + ActionReplay._Diamond_Id[copyCounter];
            }
            for (int copyCounter = 0; copyCounter < stackPanelPearl.Children.Count; copyCounter++)
            {
                ((CheckBox)stackPanelPearl.Children[copyCounter]).Tag = ActionReplay._Pearl[copyCounter] + "\r\n" + ActionReplay._Pearl_Id[copyCounter];
            }
            for (int copyCounter = 0; copyCounter < stackPanelPlatinum.Children.Count; copyCounter++)
            {
                ((CheckBox)stackPanelPlatinum.Children[copyCounter]).Tag = ActionReplay._Platinum[copyCounter] + "\r\n" + ActionReplay._Platinum_Id[copyCounter];
            }
            for (int copyCounter = 0; copyCounter < stackPanelHeartGold.Children.Count; copyCounter++)
            {
                ((CheckBox)stackPanelHeartGold.Children[copyCounter]).Tag = ActionReplay._HeartGold[copyCounter] + "\r\n" + ActionReplay._HeartGold_Id[copyCounter];
            }
            for (int copyCounter = 0; copyCounter < stackPanelSoulSilver.Children.Count; copyCounter++)
            {
                ((CheckBox)stackPanelSoulSilver.Children[copyCounter]).Tag = ActionReplay._SoulSilver[copyCounter] + "\r\n" + ActionReplay._SoulSilver_Id[copyCounter];
            }
            #endregion

            #region Set Default Combo Box Field Selections
            // Index 0 is assigned explicitly so that later code reading SelectedIndex, such as the
            // +1 enum casts and the region Tag, starts from a known value.
            comboBoxARDSPreviewGame.SelectedIndex = 0;
            comboBoxARDSPreviewRegion.SelectedIndex = 0;
            comboBoxARDSPreviewType.SelectedIndex = 0;
            comboBoxCustomIdsBasedGame.SelectedIndex = 0;
            comboBoxCustomIdsBasedRegion.SelectedIndex = 0;
            #endregion
        }

        /// <summary>
        /// Persists the dialog state whether the window was closed by export, cancel or the title
        /// bar. TriggerCode is read from the toggle buttons at this moment.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Settings.SetSetting("ARSelected", new Settings.Setting(this.selectedOptions, null));
            Settings.SetSetting("ARGiftAndCardSelected", new Settings.Setting(this.selectedGiftsAndCards, null));
            Settings.SetSetting("ARCustomGameTypes", new Settings.Setting(this.customGameType.ToArray(), null));
            Settings.SetSetting("ARCustomGameRegions", new Settings.Setting(this.customGameRegion.ToArray(), null));
            Settings.SetSetting("ARCustomGameNames", new Settings.Setting(this.customGameName.ToArray(), null));
            Settings.SetSetting("ARCustomGameIDs", new Settings.Setting(this.customGameId.ToArray(), null));
            Settings.SetSetting("ARTriggers", new Settings.Setting(this.TriggerCode, null));
        }

        #region TriggerCode
        /// <summary>
        /// The getter encodes the toggle states into code lines and the setter decodes such lines
        /// back into toggle states. The value saved under "ARTriggers" is the getter's output, so
        /// the setter reads the same format.
        /// </summary>
        public string TriggerCode
        {
            get
            {
                // A toggle's IsChecked value has three meanings: null means the button is not
                // used, true means it must be pressed (its mask bit is cleared), and false means
                // it is marked off (mask bit cleared and its _Off bit set). Both words start with
                // every bit set.
                ulong trigger_1 = 0xffffffff;
                ulong trigger_2 = 0xffffffff;

                // Bit masks for the buttons used as triggers
                trigger_1 &= ((toggleButtonTriggerL.IsChecked == null) ? 0xffffffff : _ButtonTrigger_L);
                trigger_1 &= ((toggleButtonTriggerR.IsChecked == null) ? 0xffffffff : _ButtonTrigger_R);
                trigger_1 &= ((toggleButtonTriggerA.IsChecked == null) ? 0xffffffff : _ButtonTrigger_A);
                trigger_1 &= ((toggleButtonTriggerB.IsChecked == null) ? 0xffffffff : _ButtonTrigger_B);
                trigger_1 &= ((toggleButtonTriggerStart.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Start);
                trigger_1 &= ((toggleButtonTriggerSelect.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Select);
                trigger_1 &= ((toggleButtonTriggerUp.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Up);
                trigger_1 &= ((toggleButtonTriggerDown.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Down);
                trigger_1 &= ((toggleButtonTriggerLeft.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Left);
                trigger_1 &= ((toggleButtonTriggerRight.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Right);
                trigger_2 &= ((toggleButtonTriggerX.IsChecked == null) ? 0xffffffff : _ButtonTrigger_X);
                trigger_2 &= ((toggleButtonTriggerY.IsChecked == null) ? 0xffffffff : _ButtonTrigger_Y);

                // Bit values for triggers that are switched off
                trigger_1 |= (toggleButtonTriggerL.IsChecked == false ? _ButtonTrigger_L_Off : 0u);
                trigger_1 |= (toggleButtonTriggerR.IsChecked == false ? _ButtonTrigger_R_Off : 0u);
                trigger_1 |= (toggleButtonTriggerA.IsChecked == false ? _ButtonTrigger_A_Off : 0u);
                trigger_1 |= (toggleButtonTriggerB.IsChecked == false ? _ButtonTrigger_B_Off : 0u);
                trigger_1 |= (toggleButtonTriggerStart.IsChecked == false ? _ButtonTrigger_Start_Off : 0u);
                trigger_1 |= (toggleButtonTriggerSelect.IsChecked == false ? _ButtonTrigger_Select_Off : 0u);
                trigger_1 |= (toggleButtonTriggerUp.IsChecked == false ? _ButtonTrigger_Up_Off : 0u);
                trigger_1 |= (toggleButtonTriggerDown.IsChecked == false ? _ButtonTrigger_Down_Off : 0u);
                trigger_1 |= (toggleButtonTriggerLeft.IsChecked == false ? _ButtonTrigger_Left_Off : 0u);
                trigger_1 |= (toggleButtonTriggerRight.IsChecked == false ? _ButtonTrigger_Right_Off : 0u);
                trigger_2 |= (toggleButtonTriggerX.IsChecked == false ? _ButtonTrigger_X_Off : 0u);
                trigger_2 |= (toggleButtonTriggerY.IsChecked == false ? _ButtonTrigger_Y_Off : 0u);

                // Add base key code values
                trigger_1 += 0x9400013000000000;
                // Both words stay at or below 0xffffffff, so adding a base only fills the upper 32
                // bits, with no carry. Example: L true gives 0xfdff0000 + 0x9400013000000000 =
                // 0x94000130fdff0000.
                trigger_2 += 0x9400013600000000;

                // The result is empty when every toggle is null, because both words then equal
                // their base plus 0xffffffff.
                string code = "";

                // A word is written only when some button changed it. The CRLF is added only when
                // a second line follows, so a lone line has no trailing break.
                if (trigger_1 != 0x94000130ffffffff)
                {
                    // The value always has 16 hex digits because its top nibble is 9, so inserting
                    // a space at position 8 splits it into two 8-digit halves, for example
                    // "94000130 FDFF0000".
                    code += trigger_1.ToString("X").Insert(8, " ") + ((trigger_2 != 0x94000136ffffffff) ? "\r\n" : "");
                }
                if (trigger_2 != 0x94000136ffffffff)
                {
                    code += trigger_2.ToString("X").Insert(8, " ");
                }
                return code;
            }
            set
            {
                // A null value, such as a missing setting, leaves every toggle as it is.
                if (value == null)
                    return;

                // Lines are processed independently, and a toggle whose bits match neither rule
                // below keeps its current state. Convert.ToUInt64 throws FormatException on text
                // that is not hex.
                string[] codes = value.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string code in codes)
                {
                    ulong keyCode = Convert.ToUInt64(code.Replace(" ", ""), 16);

                    // The first-line base ANDed with 0x9400013600000000 gives 0x9400013000000000,
                    // not the full mask. Only second-line codes therefore match here, and
                    // first-line codes fall through to the else branch.
                    if ((keyCode & 0x9400013600000000) == 0x9400013600000000)
                    {
                        // The off bit is tested first. Otherwise, ~mask & 0xffff0000 isolates the
                        // one bit the press mask clears (0x00010000 for X), and if that bit is 0
                        // the button was set to pressed.
                        if ((keyCode & _ButtonTrigger_X_Off) == _ButtonTrigger_X_Off) { toggleButtonTriggerX.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_X & 0xffff0000)) == 0) { toggleButtonTriggerX.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Y_Off) == _ButtonTrigger_Y_Off) { toggleButtonTriggerY.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Y & 0xffff0000)) == 0) { toggleButtonTriggerY.IsChecked = true; }
                    }
                    else if ((keyCode & 0x9400013000000000) == 0x9400013000000000)
                    {
                        // Example: for "94000130 FDFF0000", L's off bit 0x200 is clear and bit
                        // 0x02000000 is 0, so L becomes true. For R, bit 0x01000000 is still set,
                        // so R keeps its state.
                        if ((keyCode & _ButtonTrigger_L_Off) == _ButtonTrigger_L_Off) { toggleButtonTriggerL.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_L & 0xffff0000)) == 0) { toggleButtonTriggerL.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_R_Off) == _ButtonTrigger_R_Off) { toggleButtonTriggerR.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_R & 0xffff0000)) == 0) { toggleButtonTriggerR.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_A_Off) == _ButtonTrigger_A_Off) { toggleButtonTriggerA.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_A & 0xffff0000)) == 0) { toggleButtonTriggerA.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_B_Off) == _ButtonTrigger_B_Off) { toggleButtonTriggerB.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_B & 0xffff0000)) == 0) { toggleButtonTriggerB.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Start_Off) == _ButtonTrigger_Start_Off) { toggleButtonTriggerStart.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Start & 0xffff0000)) == 0) { toggleButtonTriggerStart.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Select_Off) == _ButtonTrigger_Select_Off) { toggleButtonTriggerSelect.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Select & 0xffff0000)) == 0) { toggleButtonTriggerSelect.IsChecked = true; }

                        if ((keyCode & _ButtonTrigger_Up_Off) == _ButtonTrigger_Up_Off) { toggleButtonTriggerUp.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Up & 0xffff0000)) == 0) { toggleButtonTriggerUp.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Down_Off) == _ButtonTrigger_Down_Off) { toggleButtonTriggerDown.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Down & 0xffff0000)) == 0) { toggleButtonTriggerDown.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Left_Off) == _ButtonTrigger_Left_Off) { toggleButtonTriggerLeft.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Left & 0xffff0000)) == 0) { toggleButtonTriggerLeft.IsChecked = true; }
                        if ((keyCode & _ButtonTrigger_Right_Off) == _ButtonTrigger_Right_Off) { toggleButtonTriggerRight.IsChecked = false; } else if ((keyCode & (~_ButtonTrigger_Right & 0xffff0000)) == 0) { toggleButtonTriggerRight.IsChecked = true; }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Opens the legend as an owned window placed directly under the button's top-left corner
        /// in screen coordinates. Focus then returns to this dialog so it keeps receiving mouse and
        /// key input.
        /// </summary>
        private void buttonTriggersLegend_MouseEnter(object sender, MouseEventArgs e)
        {
            if (toolTipLegendButtonTriggers == null)
            {
                toolTipLegendButtonTriggers = new ToolTipLegendButtonTriggers();

                Point locationOnScreen = buttonTriggersLegend.PointToScreen(new Point(0, 0));

                toolTipLegendButtonTriggers.Left = locationOnScreen.X;
                toolTipLegendButtonTriggers.Top = locationOnScreen.Y + buttonTriggersLegend.Height;
                toolTipLegendButtonTriggers.Owner = this;
                toolTipLegendButtonTriggers.Show();
                this.Focus();
            }
        }
        /// <summary>
        /// Closing and nulling the reference lets the next MouseEnter create a fresh legend window.
        /// </summary>
        private void buttonTriggersLegend_MouseLeave(object sender, MouseEventArgs e)
        {
            if (toolTipLegendButtonTriggers != null)
            {
                toolTipLegendButtonTriggers.Close();
                toolTipLegendButtonTriggers = null;
            }
        }

        /// <summary>
        /// Shows the text that Window_Initialized stored in the checkbox's Tag. The Tag must be
        /// non-null or ToString throws.
        /// </summary>
        private void CheckBoxGames_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            textBlockGameInfo.Text = checkBox.Tag.ToString();
        }

        private void CheckBoxGames_MouseLeave(object sender, MouseEventArgs e)
        {
            textBlockGameInfo.Text = null;
        }

        /// <summary>
        /// Clears every checkbox first so that only the defaults remain checked. This leaves the
        /// activate box unchecked.
        /// </summary>
        private void buttonGameDefaults_Click(object sender, RoutedEventArgs e)
        {
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelDiamond.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelDiamond.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelPearl.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelPearl.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelPlatinum.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelPlatinum.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelHeartGold.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelHeartGold.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelSoulSilver.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelSoulSilver.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelCustomIds.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelCustomIds.Children[cheatCheckboxCount]).IsChecked = false; }
            for (int cheatCheckboxCount = 0; cheatCheckboxCount < stackPanelGiftsAndCards.Children.Count; cheatCheckboxCount++) { ((CheckBox)stackPanelGiftsAndCards.Children[cheatCheckboxCount]).IsChecked = false; }

            // Maps the country to game checkbox indexes; NAUKAU checks three entries. Any other
            // country adds nothing, so only the gift and card boxes are reset below.
            List<int> indexesForDefault = new List<int>();
            switch (gameCountry)
            {
                case GameCountry.JP:
                    indexesForDefault.Add(0);
                    break;
                case GameCountry.NAUKAU:
                    indexesForDefault.Add(1);
                    indexesForDefault.Add(2);
                    indexesForDefault.Add(3);
                    break;
                case GameCountry.FR:
                    indexesForDefault.Add(4);
                    break;
                case GameCountry.IT:
                    indexesForDefault.Add(5);
                    break;
                case GameCountry.DE:
                    indexesForDefault.Add(6);
                    break;
                case GameCountry.ES:
                    indexesForDefault.Add(7);
                    break;
                case GameCountry.KO:
                    indexesForDefault.Add(8);
                    break;
            }

            // Disabled entries stay unchecked.
            foreach (int defaultIndex in indexesForDefault)
            {
                if (stackPanelDiamond.Children[defaultIndex].IsEnabled) { ((CheckBox)stackPanelDiamond.Children[defaultIndex]).IsChecked = true; }
                if (stackPanelPearl.Children[defaultIndex].IsEnabled) { ((CheckBox)stackPanelPearl.Children[defaultIndex]).IsChecked = true; }
                if (stackPanelPlatinum.Children[defaultIndex].IsEnabled) { ((CheckBox)stackPanelPlatinum.Children[defaultIndex]).IsChecked = true; }
                if (stackPanelHeartGold.Children[defaultIndex].IsEnabled) { ((CheckBox)stackPanelHeartGold.Children[defaultIndex]).IsChecked = true; }
                if (stackPanelSoulSilver.Children[defaultIndex].IsEnabled) { ((CheckBox)stackPanelSoulSilver.Children[defaultIndex]).IsChecked = true; }
            }

            // Gift slots 0 to 7 and card slots 8 to 10 are checked only when the slot holds a gift
            // other than GiftType.None. Index 11 is left as cleared above.
            for (int gacCount = 0; gacCount < stackPanelGiftsAndCards.Children.Count; gacCount++)
            {
                if (gacCount < 8)
                {
                    ((CheckBox)stackPanelGiftsAndCards.Children[gacCount]).IsChecked = (PGTs != null && PGTs[gacCount].GiftType != GiftType.None);
                }
                else if (gacCount >= 8 && gacCount < 11)
                {
                    ((CheckBox)stackPanelGiftsAndCards.Children[gacCount]).IsChecked = (PCDs != null && PCDs[gacCount - 8].GiftType != GiftType.None);
                }
            }
        }

        /// <summary>
        /// Fills the custom game ID fields from a ROM file.
        /// </summary>
        private void buttonCustomIdsRom_Click(object sender, RoutedEventArgs e)
        {
            Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();
            openFileDialog.Title = "Get ID from a Nintendo DS ROM";
            openFileDialog.Filter = "Nintendo DS ROM (*.nds)|*.nds";

            if (openFileDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                Crc32 crc32 = new Crc32();
                // Reads only the first 0x200 bytes. If the file is shorter, the rest of the buffer
                // stays zero.
                byte[] headerBytes = new byte[0x200];
                using (FileStream fileStream = File.Open(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fileStream.Read(headerBytes, 0, headerBytes.Length);
                }
                // The CRC is computed over the whole 0x200-byte buffer, and its value XORed with
                // 0xffffffff becomes the numeric part of the ID.
                crc32.ComputeHash(headerBytes);

                uint code = crc32.CrcValue ^ 0xffffffff;
                // The four bytes at offset 0xC, decoded as UTF-8, become the text part of the ID.
                string game = Encoding.UTF8.GetString(headerBytes, 0xC, 4);
                textBoxCustomIdsGameId.Text = game;
                numericTextBoxCustomIdsGameId.Value = code;
            }
        }

        /// <summary>
        /// Appends one entry to all four parallel lists and adds a checked checkbox at the end of
        /// the panel, so list index and child index stay equal.
        /// </summary>
        private void buttonCustomIdsAdd_Click(object sender, RoutedEventArgs e)
        {
            // Combo index 0 is "DP", 1 is "Pt" and anything else is "HGSS". The stored GameType is
            // that index + 1, and the Change menu item subtracts 1 again.
            string gameForHeader = (comboBoxCustomIdsBasedGame.SelectedIndex == 0) ? "DP" 
                : ((comboBoxCustomIdsBasedGame.SelectedIndex == 1) ? "Pt" : "HGSS");
            string regionForHeader = ((GameRegion)this.comboBoxCustomIdsBasedRegion.SelectedIndex).ToString();
            // Example: text "ABCD" and value 0x1A2B give "ABCD 00001A2B". The Change item later
            // splits this at the space and parses the second half as hex.
            string entireId = textBoxCustomIdsGameId.Text + " " + ((uint)numericTextBoxCustomIdsGameId.Value).ToString("X").PadLeft(8, '0');

            customGameType.Add((GameType)(comboBoxCustomIdsBasedGame.SelectedIndex + 1));
            customGameName.Add(textBoxCustomIdsName.Text);
            customGameRegion.Add((GameRegion)comboBoxCustomIdsBasedRegion.SelectedIndex);
            customGameId.Add(entireId);

            // This dictionary is both the checkbox's Tag and the object captured by its context
            // menu. The menu finds the checkbox by reference, so the same instance must be used
            // for both.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("name", textBoxCustomIdsName.Text);
            values.Add("game", "" + (comboBoxCustomIdsBasedGame.SelectedIndex + 1));
            values.Add("region", "" + comboBoxCustomIdsBasedRegion.SelectedIndex);
            values.Add("id", entireId);

            CheckBox checkBox = new CheckBox();
            checkBox.Tag = values;
            checkBox.Content = string.Format("{0} - {1}, {2} ({3})", textBoxCustomIdsName.Text, gameForHeader, regionForHeader, entireId);
            checkBox.IsChecked = true;

            stackPanelCustomIds.Children.Add(checkBox);
            AddContextMenuToCustomIdsCheckBox(checkBox, values);
            // Clears the input fields for the next entry.
            ResetCustomIdsValues();
        }

        /// <summary>
        /// Overwrites the entry chosen through the Change menu item. The index comes from
        /// buttonCustomIdsChange.Tag, which that menu item sets together with enabling this button.
        /// </summary>
        private void buttonCustomIdsChange_Click(object sender, RoutedEventArgs e)
        {
            // Unboxing to int fails if Tag is null, which is the state after a change or a cancel.
            int checkBoxIndex = (int)buttonCustomIdsChange.Tag;
            CheckBox checkBox = (CheckBox)stackPanelCustomIds.Children[checkBoxIndex];

            string gameForHeader = (comboBoxCustomIdsBasedGame.SelectedIndex == 0) ? "DP"
                : ((comboBoxCustomIdsBasedGame.SelectedIndex == 1) ? "Pt" : "HGSS");
            string regionForHeader = ((GameRegion)this.comboBoxCustomIdsBasedRegion.SelectedIndex).ToString();
            string entireId = textBoxCustomIdsGameId.Text + " " + ((uint)numericTextBoxCustomIdsGameId.Value).ToString("X").PadLeft(8, '0');
            
            // The same index is written in all four lists, keeping them aligned with the checkbox.
            customGameType[checkBoxIndex] = (GameType)(comboBoxCustomIdsBasedGame.SelectedIndex + 1);
            customGameName[checkBoxIndex] = textBoxCustomIdsName.Text;
            customGameRegion[checkBoxIndex] = (GameRegion)comboBoxCustomIdsBasedRegion.SelectedIndex;
            customGameId[checkBoxIndex] = entireId;

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("name", textBoxCustomIdsName.Text);
            values.Add("game", "" + (comboBoxCustomIdsBasedGame.SelectedIndex + 1));
            values.Add("region", "" + comboBoxCustomIdsBasedRegion.SelectedIndex);
            values.Add("id", entireId);

            // A new dictionary becomes the Tag, so the old context menu closures, which captured
            // the previous dictionary, would no longer find this checkbox.
            checkBox.Tag = values;
            checkBox.Content = string.Format("{0} - {1}, {2} ({3})", textBoxCustomIdsName.Text, gameForHeader, regionForHeader, entireId);
            stackPanelCustomIds.Children[checkBoxIndex] = checkBox;

            // Rebuilds the context menu around the new dictionary so that Change and Delete locate
            // the updated checkbox.
            AddContextMenuToCustomIdsCheckBox(checkBox, values);

            ((Button)sender).Tag = null;
            // Returns the buttons to add mode and clears the stored index.
            buttonCustomIdsAdd.IsEnabled = true;
            buttonCustomIdsChange.IsEnabled = false;
            buttonCustomIdsChangeCancel.IsEnabled = false;
            ResetCustomIdsValues();
        }

        /// <summary>
        /// Leaves change mode without touching the lists or the checkbox.
        /// </summary>
        private void buttonCustomIdsChangeCancel_Click(object sender, RoutedEventArgs e)
        {
            buttonCustomIdsChange.Tag = null;
            buttonCustomIdsAdd.IsEnabled = true;
            buttonCustomIdsChange.IsEnabled = false;
            buttonCustomIdsChangeCancel.IsEnabled = false;
            ResetCustomIdsValues();
        }

        /// <summary>
        /// Exports the checked gifts, cards and game options to a file. If the save dialog is
        /// cancelled, the whole window closes with DialogResult false.
        /// </summary>
        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "XML Action Replay DS Codes (*.xml)|*.xml|Text File (*.txt)|*.txt";

            if (saveFileDialog.ShowDialog() == true)
            {
                #region Add Data To Lists
                List<PGT> exportedGifts = new List<PGT>();
                List<PCD> exportedCards = new List<PCD>();

                // Captures each panel's checked states into selectedOptions. The same array goes
                // to the ActionReplay generator and is later saved by Window_Closing.
                selectedOptions = new bool[6][];
                selectedOptions[0] = new bool[stackPanelDiamond.Children.Count]; for (int i = 0; i < stackPanelDiamond.Children.Count; i++) { selectedOptions[0][i] = ((CheckBox)stackPanelDiamond.Children[i]).IsChecked == true; }
                selectedOptions[1] = new bool[stackPanelPearl.Children.Count]; for (int i = 0; i < stackPanelPearl.Children.Count; i++) { selectedOptions[1][i] = ((CheckBox)stackPanelPearl.Children[i]).IsChecked == true; }
                selectedOptions[2] = new bool[stackPanelPlatinum.Children.Count]; for (int i = 0; i < stackPanelPlatinum.Children.Count; i++) { selectedOptions[2][i] = ((CheckBox)stackPanelPlatinum.Children[i]).IsChecked == true; }
                selectedOptions[3] = new bool[stackPanelHeartGold.Children.Count]; for (int i = 0; i < stackPanelHeartGold.Children.Count; i++) { selectedOptions[3][i] = ((CheckBox)stackPanelHeartGold.Children[i]).IsChecked == true; }
                selectedOptions[4] = new bool[stackPanelSoulSilver.Children.Count]; for (int i = 0; i < stackPanelSoulSilver.Children.Count; i++) { selectedOptions[4][i] = ((CheckBox)stackPanelSoulSilver.Children[i]).IsChecked == true; }
                selectedOptions[5] = new bool[stackPanelCustomIds.Children.Count]; for (int i = 0; i < stackPanelCustomIds.Children.Count; i++) { selectedOptions[5][i] = ((CheckBox)stackPanelCustomIds.Children[i]).IsChecked == true; }

                // A slot counts as selected only when it is both checked and enabled, so disabled
                // slots are never exported even if they were restored as checked.
                this.selectedGiftsAndCards = new bool[stackPanelGiftsAndCards.Children.Count];
                for (int i = 0; i < stackPanelGiftsAndCards.Children.Count; i++) { this.selectedGiftsAndCards[i] = ((((CheckBox)stackPanelGiftsAndCards.Children[i]).IsChecked == true) && stackPanelGiftsAndCards.Children[i].IsEnabled); }

                // Stops before the last entry, which is the activate box and not a gift or card
                // slot.
                for (int i = 0; i < selectedGiftsAndCards.Length - 1; i++)
                {
                    // The PGT or PCD is rebuilt from its RawData with this flag, and the loaded
                    // object's own flag is not used.
                    bool active = false;
                    // The flag is set when the activate box is disabled, when it is checked, or
                    // when the game is neither DiamondPearl nor HeartGoldSoulSilver, as in the
                    // preview. It is set only for slots holding a gift.
                    if (!stackPanelGiftsAndCards.Children[selectedGiftsAndCards.Length - 1].IsEnabled
                        || selectedGiftsAndCards[selectedGiftsAndCards.Length - 1]
                        || (gameType != GameType.DiamondPearl && gameType != GameType.HeartGoldSoulSilver))
                    {
                        if ((i < 8 && PGTs != null && PGTs[i].GiftType != GiftType.None)
                            || (i >= 8 && PCDs != null && PCDs[i - 8].GiftType != GiftType.None))
                        {
                            active = true;
                        }
                    }

                    // Indexes 0 to 7 read PGTs[i] and indexes 8 to 10 read PCDs[i - 8]. Selected
                    // slots keep their relative order in the exported arrays.
                    if (i < 8 && selectedGiftsAndCards[i])
                    {
                        exportedGifts.Add(new PGT(PGTs[i].RawData, active));
                    }
                    else if (i >= 8 && selectedGiftsAndCards[i])
                    {
                        exportedCards.Add(new PCD(PCDs[i - 8].RawData, active));
                    }
                }
                #endregion

                // TriggerCode is read from the toggle states at export time, so the file uses the
                // triggers currently shown.
                ActionReplay ard = new ActionReplay(exportedGifts.ToArray(), exportedCards.ToArray(), selectedOptions, customGameType.ToArray(), customGameRegion.ToArray(), customGameName.ToArray(), customGameId.ToArray(), TriggerCode);
                // FilterIndex is 1-based and follows the filter string order: 1 writes XML and 2
                // writes TXT.
                switch (saveFileDialog.FilterIndex)
                {
                    case 1: File.WriteAllText(saveFileDialog.FileName, ard.GeneratedXML); break;
                    case 2: File.WriteAllText(saveFileDialog.FileName, ard.GeneratedTXT); break;
                }
                // Close raises Window_Closing, which saves the selections just gathered.
                DialogResult = true;
                Close();
            }
            else
            {
                DialogResult = false;
                Close();
            }
        }

        /// <summary>
        /// Closes without exporting. Window_Closing still saves the settings, with selectedOptions
        /// unchanged.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #region Methods
        /// <summary>
        /// Gives a custom-ID checkbox a two-item menu. Both handlers capture values and look the
        /// checkbox up by its Tag reference when clicked, not by a stored index, so deletes of
        /// earlier entries do not make them point at the wrong row.
        /// </summary>
        private void AddContextMenuToCustomIdsCheckBox(CheckBox checkBox, Dictionary<string, string> values)
        {
            ContextMenu contextMenu = new ContextMenu();
            MenuItem[] menuItems = new MenuItem[] { new MenuItem(), new MenuItem() };

            menuItems[0].Header = "Change this entry";
            menuItems[0].Click += new RoutedEventHandler((senderMenuItem1, eMenuItem1) =>
            {
                // The id has the form "TEXT HEXDIGITS" built by the add/change handlers, so index
                // 1 holds the hex part.
                string[] splitId = values["id"].Split(' ');
                int checkBoxIndex = SearchStackPanelChildrenForTag(stackPanelCustomIds, values);

                textBoxCustomIdsName.Text = values["name"];
                // Suppresses the region-availability handler while both combo boxes are set, so an
                // intermediate game/region pair does not trigger a warning or a region reset.
                isUpdating = true;
                comboBoxCustomIdsBasedGame.SelectedIndex = Convert.ToInt32(values["game"]) - 1;
                comboBoxCustomIdsBasedRegion.SelectedIndex = Convert.ToInt32(values["region"]);
                isUpdating = false;
                textBoxCustomIdsGameId.Text = splitId[0];
                // Parses the hex half back into the number that the add handler formatted with X
                // and padded to 8 digits.
                numericTextBoxCustomIdsGameId.Value = Convert.ToUInt32(splitId[1], 16);
                // Stores the row index for buttonCustomIdsChange_Click and switches the buttons
                // into change mode.
                buttonCustomIdsChange.Tag = checkBoxIndex;
                buttonCustomIdsAdd.IsEnabled = false;
                buttonCustomIdsChange.IsEnabled = true;
                buttonCustomIdsChangeCancel.IsEnabled = true;
            });
            menuItems[1].Header = "Delete this entry";
            // Deletes only after a Yes answer. The message shows readable names by converting the
            // stored "game" and "region" strings back to their enums.
            menuItems[1].Click += new RoutedEventHandler((senderMenuItem2, eMenuItem2) =>
            {
                int checkBoxIndex = SearchStackPanelChildrenForTag(stackPanelCustomIds, values);

                if (Forms.MessageBox.Show(string.Format("Are you sure you want to delete this entry?\r\n\r\nName: {0}\r\nGame: {1}\r\nRegion: {2}\r\nID: {3}",
                    values["name"],
                    Functions.GetProperNameOfGameType((GameType)Convert.ToInt32(values["game"])),
                    Functions.GetProperNameOfGameRegion((GameRegion)Convert.ToInt32(values["region"])),
                    values["id"]),
                    "Confirm", Forms.MessageBoxButtons.YesNo, Forms.MessageBoxIcon.Question) == Forms.DialogResult.Yes)
                {
                    // Removes the same index from the four lists and from the panel, so every
                    // later entry shifts down by one in both.
                    customGameType.RemoveAt(checkBoxIndex);
                    customGameName.RemoveAt(checkBoxIndex);
                    customGameRegion.RemoveAt(checkBoxIndex);
                    customGameId.RemoveAt(checkBoxIndex);
                    stackPanelCustomIds.Children.RemoveAt(checkBoxIndex);
                }
            });

            contextMenu.Items.Add(menuItems[0]);
            contextMenu.Items.Add(menuItems[1]);

            // Replacing ContextMenu discards any earlier menu and its closures.
            checkBox.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Restores the input fields to their starting values.
        /// </summary>
        private void ResetCustomIdsValues()
        {
            textBoxCustomIdsName.Text = "";
            comboBoxCustomIdsBasedGame.SelectedIndex = 0;
            comboBoxCustomIdsBasedRegion.SelectedIndex = 0;
            textBoxCustomIdsGameId.Text = "XXXX";
            numericTextBoxCustomIdsGameId.Value = 0;
        }

        /// <summary>
        /// Returns the index of the first child whose Tag is the same object as tag, or -1. Both
        /// operands are typed object, so == compares references and two dictionaries with equal
        /// contents do not match.
        /// </summary>
        private int SearchStackPanelChildrenForTag(StackPanel panel, object tag)
        {
            for (int searchStackPanelCounter = 0; searchStackPanelCounter < panel.Children.Count; searchStackPanelCounter++)
            {
                if (((CheckBox)panel.Children[searchStackPanelCounter]).Tag == tag)
                {
                    return searchStackPanelCounter;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rejects a game/region pair whose memory offset entry is 0 and reverts the region. Region
        /// 0 is never checked. Tag holds the last accepted region index.
        /// </summary>
        private void comboBoxCustomIdsBasedGameAndRegion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while the Change menu item is filling the combo boxes.
            if (isUpdating) { return; }

            string arMessage = "";
            // Game combo index 0, 1 and 2 use the D/P, Pt and HG/SS offset tables. Any other index
            // produces no message.
            switch (comboBoxCustomIdsBasedGame.SelectedIndex)
            {
                case 0:
                    if (comboBoxCustomIdsBasedRegion.SelectedIndex > 0 && ActionReplay._DP_MemOffset[comboBoxCustomIdsBasedRegion.SelectedIndex] == 0)
                    {
                        arMessage = "The Action Replay Codes are not available for the " + ((GameRegion)comboBoxCustomIdsBasedRegion.SelectedIndex).ToString() + " region version of D/P.";
                    }
                    break;
                case 1:
                    if (comboBoxCustomIdsBasedRegion.SelectedIndex > 0 && ActionReplay._Pt_MemOffset[comboBoxCustomIdsBasedRegion.SelectedIndex] == 0)
                    {
                        arMessage = "The Action Replay Codes are not available for the " + ((GameRegion)comboBoxCustomIdsBasedRegion.SelectedIndex).ToString() + " region version of Pt.";
                    }
                    break;
                case 2:
                    if (comboBoxCustomIdsBasedRegion.SelectedIndex > 0 && ActionReplay._HGSS_MemOffset[comboBoxCustomIdsBasedRegion.SelectedIndex] == 0)
                    {
                        arMessage = "The Action Replay Codes are not available for the " + ((GameRegion)comboBoxCustomIdsBasedRegion.SelectedIndex).ToString() + " region version of HG/SS.";
                    }
                    break;
            }

            //
            // If AR not found, this is for if you are turning it back on.
            //
            if (arMessage.Length > 0)
            {
                // Example: with D/P and accepted region 2 in Tag, choosing a region whose offset
                // is 0 differs from Tag, so the selection goes back to 2. Switching the game while
                // region 2 stays selected equals Tag, so the region falls back to 0.
                MessageBox.Show(this, arMessage, "Action Replay not available", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Unboxing Tag requires it to already hold an int. The else branch stores one on
                // every accepted selection.
                if (comboBoxCustomIdsBasedRegion.SelectedIndex == (int)comboBoxCustomIdsBasedRegion.Tag)
                {
                    comboBoxCustomIdsBasedRegion.SelectedIndex = 0;
                }
                else
                {
                    comboBoxCustomIdsBasedRegion.SelectedIndex = (int)comboBoxCustomIdsBasedRegion.Tag;
                }
            }
            else
            {
                // Records the accepted region so that a later rejected choice can return to it.
                comboBoxCustomIdsBasedRegion.Tag = comboBoxCustomIdsBasedRegion.SelectedIndex;
            }
        }

        /// <summary>
        /// Regenerates the raw code preview for the chosen slot, game, region and current triggers.
        /// It reads only control state, so callers may pass null arguments.
        /// </summary>
        private void comboBoxARDSPreview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A type list of 11 items means 8 gift slots and then 3 card slots. A list of 2 items
            // means one gift and then one card.
            if (comboBoxARDSPreviewType.Items.Count == 11)
            {
                if (comboBoxARDSPreviewType.SelectedIndex < 8 && comboBoxARDSPreviewType.SelectedIndex >= 0 && PGTs != null)
                {
                    // Works on a copy, so forcing Active below changes only the preview and never
                    // the loaded gift.
                    PGT pgt = new PGT(PGTs[comboBoxARDSPreviewType.SelectedIndex].RawData, PGTs[comboBoxARDSPreviewType.SelectedIndex].Active);
                    // Forced active when the activate box is checked or disabled and the slot
                    // holds a gift, so the preview follows the same flag the export applies.
                    if (((CheckBox)stackPanelGiftsAndCards.Children[11]).IsChecked == true || !stackPanelGiftsAndCards.Children[11].IsEnabled)
                    {
                        if (pgt.GiftType != GiftType.None)
                        {
                            pgt.Active = true;
                        }
                    }
                    // The game combo index + 1 is cast to Game, and the region index is used
                    // directly as GameRegion.
                    ActionReplay ard = new ActionReplay(pgt, comboBoxARDSPreviewType.SelectedIndex, (Game)(comboBoxARDSPreviewGame.SelectedIndex + 1), (GameRegion)comboBoxARDSPreviewRegion.SelectedIndex, TriggerCode);
                    textBoxARDSPreview.Text = ard.GeneratedRAW;
                }
                else if (comboBoxARDSPreviewType.SelectedIndex >= 8 && PCDs != null)
                {
                    PCD pcd = new PCD(PCDs[comboBoxARDSPreviewType.SelectedIndex - 8].RawData, PCDs[comboBoxARDSPreviewType.SelectedIndex - 8].Active);
                    if (((CheckBox)stackPanelGiftsAndCards.Children[11]).IsChecked == true || !stackPanelGiftsAndCards.Children[11].IsEnabled)
                    {
                        if (pcd.GiftType != GiftType.None)
                        {
                            pcd.Active = true;
                        }
                    }
                    ActionReplay ard = new ActionReplay(pcd, comboBoxARDSPreviewType.SelectedIndex - 8, (Game)(comboBoxARDSPreviewGame.SelectedIndex + 1), (GameRegion)comboBoxARDSPreviewRegion.SelectedIndex, TriggerCode);
                    textBoxARDSPreview.Text = ard.GeneratedRAW;
                }
                else
                {
                    // Shown when no slot is selected or the matching array is null.
                    textBoxARDSPreview.Text = "Not available";
                }
            }
            else if (comboBoxARDSPreviewType.Items.Count == 2)
            {
                // Both entries read element 0: index 0 previews PGTs[0] and index 1 previews
                // PCDs[1 - 1].
                if (comboBoxARDSPreviewType.SelectedIndex == 0)
                {
                    PGT pgt = new PGT(PGTs[comboBoxARDSPreviewType.SelectedIndex].RawData, PGTs[comboBoxARDSPreviewType.SelectedIndex].Active);
                    if (((CheckBox)stackPanelGiftsAndCards.Children[11]).IsChecked == true || !stackPanelGiftsAndCards.Children[11].IsEnabled)
                    {
                        if (pgt.GiftType != GiftType.None)
                        {
                            pgt.Active = true;
                        }
                    }
                    ActionReplay ard = new ActionReplay(pgt, comboBoxARDSPreviewType.SelectedIndex, (Game)(comboBoxARDSPreviewGame.SelectedIndex + 1), (GameRegion)comboBoxARDSPreviewRegion.SelectedIndex, TriggerCode);
                    textBoxARDSPreview.Text = ard.GeneratedRAW;
                }
                else if (comboBoxARDSPreviewType.SelectedIndex == 1)
                {
                    PCD pcd = new PCD(PCDs[comboBoxARDSPreviewType.SelectedIndex - 1].RawData, PCDs[comboBoxARDSPreviewType.SelectedIndex - 1].Active);
                    if (((CheckBox)stackPanelGiftsAndCards.Children[11]).IsChecked == true || !stackPanelGiftsAndCards.Children[11].IsEnabled)
                    {
                        if (pcd.GiftType != GiftType.None)
                        {
                            pcd.Active = true;
                        }
                    }
                    ActionReplay ard = new ActionReplay(pcd, comboBoxARDSPreviewType.SelectedIndex - 1, (Game)(comboBoxARDSPreviewGame.SelectedIndex + 1), (GameRegion)comboBoxARDSPreviewRegion.SelectedIndex, TriggerCode);
                    textBoxARDSPreview.Text = ard.GeneratedRAW;
                }
            }
        }

        /// <summary>
        /// Refreshes the preview because TriggerCode, which the preview includes, changes whenever
        /// a trigger toggle is clicked.
        /// </summary>
        private void toggleButtonTrigger_Clicked(object sender, RoutedEventArgs e)
        {
            comboBoxARDSPreview_SelectionChanged(sender, null);
        }
        #endregion
    }
}
