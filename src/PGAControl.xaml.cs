/*
 * Edits an album of gift cards held in a PGA: a combo box picks a slot, the nested PgfControl
 * edits that slot's card, and a list box manages the album's used card ID list. The pga field is
 * the shared state, and every card read or write goes through GetPGF, SetPGF or ResetPGF, keyed by
 * the combo box's selected index. After a write, UpdateGUI relabels the slots. Importing,
 * deleting, card edits and ID-list edits raise ContentsChanged so a host can store the album;
 * switching slots, exporting and setting Pga do not. ReloadGUI must run after the album is
 * replaced, since it resets the selection and refills both the card editor and the ID list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.IO;
using System.Windows.Threading;

namespace Pokemon_Mystery_Gift_Editor
{
    [DefaultEvent("ContentsChanged")]
    public partial class PGAControl : System.Windows.Controls.UserControl
    {
        #region Fields 

        /// <summary>
        /// Holds a default album before a host assigns Pga, so the handlers always have an object
        /// to read.
        /// </summary>
        private PGA pga = new PGA();

        #endregion Fields 

        #region Constructors 

        public PGAControl()
        {
            InitializeComponent();
            PgfControl.InformationVisible = false;
        }

        #endregion Constructors 

        #region Properties 

        public PGA Pga
        {
            get
            {
                return pga;
            }
            set
            {
                pga = value;
                // Replacing the album redraws everything but raises no ContentsChanged, so a host
                // that sets Pga gets no change reported back to it.
                ReloadGUI();
            }
        }

        /// <summary>
        /// Both accessors use the combo box's selected index as given; with no selection that index
        /// is -1.
        /// </summary>
        public PGF CurrentGift
        {
            get
            {
                return Pga.GetPGF(comboBoxGiftCurrent.SelectedIndex);
            }
            set
            {
                Pga.SetPGF(comboBoxGiftCurrent.SelectedIndex, value);
            }
        }

        public Boolean AdvancedEditing
        {
            set
            {
                PgfControl.AdvancedEditing = value;
            }
        }

        public Boolean InformationVisible
        {
            set
            {
                if (value)
                {
                    imageIcon1.Visibility = Visibility.Visible;
                    imageIcon2.Visibility = Visibility.Visible;
                    labelInformation.Visibility = Visibility.Visible;
                    grid.Margin = new Thickness(grid.Margin.Left, 0, grid.Margin.Right, grid.Margin.Bottom);
                }
                else
                {
                    imageIcon1.Visibility = Visibility.Hidden;
                    imageIcon2.Visibility = Visibility.Hidden;
                    labelInformation.Visibility = Visibility.Hidden;
                    // Hidden, unlike Collapsed, keeps the elements' space in layout, so the grid
                    // is pulled up by the icon's top margin plus its height to take that space
                    // back. For example, a top margin of 5 and a height of 32 give a grid top
                    // margin of -37.
                    grid.Margin = new Thickness(grid.Margin.Left, -(imageIcon1.Margin.Top + imageIcon1.Height), grid.Margin.Right, grid.Margin.Bottom);
                }
            }
        }

        #endregion Properties 

        #region Events 

        // Occurs when the contents of the user control are changed, but not when switching between gifts
        public event RoutedEventHandler ContentsChanged;
        /// <summary>
        /// Passes on the original sender with a fresh RoutedEventArgs; the null check skips raising
        /// when nobody has subscribed.
        /// </summary>
        protected void ContentsHaveChanged(object sender, RoutedEventArgs e)
        {
            if (ContentsChanged != null)
                ContentsChanged(sender, new RoutedEventArgs());
        }

        #endregion Events 

        #region Methods 

        // Public Methods 

        public void ReloadGUI() // Resets the GUI according to the current Mystery Gift values
        {
            // Selecting slot 0 raises no SelectionChanged when it is already selected, so its card
            // is shown here as well.
            comboBoxGiftCurrent.SelectedIndex = 0;
            PgfControl.Pgf = CurrentGift;
            // Refills the ID list in its stored order, without the sort that UpdateGameGUI
            // applies.
            ReloadGameGUI();
            UpdateGUI();
        }

        // Private Methods 

        private void UpdateGUI() // Update GUI to represent changes (e.g. names of the gifts)
        {
            // Only slots with a non-null card are relabeled, and empty slots keep their old text.
            // For example, index 0 holding a card named Gift reads "1. Gift".
            for (int i = 0; i < comboBoxGiftCurrent.Items.Count; i++)
            {
                if (Pga.GetPGF(i) != null)
                {
                    ComboBoxItem current = (ComboBoxItem)comboBoxGiftCurrent.Items[i];
                    current.Content = (i + 1) + ". " + Pga.GetPGF(i).Name;
                }
            }
        }

        private void comboBoxGiftCurrent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can report index -1, and CurrentGift would then pass -1 to the
            // album.
            if (comboBoxGiftCurrent.SelectedIndex < 0)
                return;
            PgfControl.Pgf = CurrentGift;
        }

        // GUI-Related Events //
        private void buttonCardImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog();
            OFD.Title = "Import Pokémon Mystery Gift File for Black/White";
            OFD.Filter = "Pokémon Mystery Gift File for Black/White (*.pgf)|*.pgf";
            if (OFD.ShowDialog() == DialogResult.OK)
            {
                // The whole file becomes the card in the selected slot. The editor is then
                // reloaded from the slot, so it shows the stored card.
                CurrentGift = new PGF(File.ReadAllBytes(OFD.FileName));
                UpdateGUI();
                PgfControl.Pgf = CurrentGift;
                ContentsHaveChanged(sender, e);
            }
        }

        private void buttonCardExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.Title = "Export Pokémon Mystery Gift File for Black/White";
            SFD.Filter = "Pokémon Mystery Gift File for Black/White (*.pgf)|*.pgf";
            if (SFD.ShowDialog() == DialogResult.OK)
            {
                // Writes the selected slot's raw card bytes unchanged.
                File.WriteAllBytes(SFD.FileName, CurrentGift.RawData);
            }
        }

        private void buttonCardDelete_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Are you sure you want to delete this Mystery Gift?\r\nThis cannot be undone!",
                "Delete Mystery Gift", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Clears the slot in place. The editor is reloaded afterwards so it shows the
                // reset slot instead of the deleted card.
                Pga.ResetPGF(comboBoxGiftCurrent.SelectedIndex);
                UpdateGUI();
                PgfControl.Pgf = CurrentGift;
                ContentsHaveChanged(sender, e);
            }
        }

        private void PgfControl_ContentsChanged(object sender, RoutedEventArgs e)
        {
            // Copies the edited card back into the same slot before relabeling, so a name change
            // shows in the combo box at once.
            Pga.SetPGF(comboBoxGiftCurrent.SelectedIndex, PgfControl.Pgf);
            UpdateGUI();
            ContentsHaveChanged(sender, e);
        }

        // Album-Related //
        public void ReloadGameGUI() // Resets the GUI according to the current game values
        {
            listBoxGameUsedCardIds.Items.Clear();
            foreach (UInt16 value in Pga.UsedWonderCardIDs)
            {
                ListBoxItem listItem = new ListBoxItem();
                listItem.Content = value.ToString();
                listBoxGameUsedCardIds.Items.Add(listItem);
            }
            // Add is enabled only for a positive ID that is not already listed, so this button
            // cannot insert a duplicate or a zero. For example, with 3 and 7 stored, the values 7
            // and 0 disable it and 5 enables it.
            buttonGameUsedCardIdsAdd.IsEnabled = (!Pga.UsedWonderCardIDs.Contains((UInt16)numericUpDownGameUsedCardIdsAdd.Value) && numericUpDownGameUsedCardIdsAdd.Value > 0);
        }

        private void UpdateGameGUI()
        {
            // Sorts the stored list in place so that list box rows match list positions one to
            // one, which the delete handler relies on when it removes by row index.
            Pga.UsedWonderCardIDs.Sort();
            listBoxGameUsedCardIds.Items.Clear();
            foreach (UInt16 value in Pga.UsedWonderCardIDs)
            {
                ListBoxItem listItem = new ListBoxItem();
                listItem.Content = value.ToString();
                listBoxGameUsedCardIds.Items.Add(listItem);
            }
            buttonGameUsedCardIdsAdd.IsEnabled = (!Pga.UsedWonderCardIDs.Contains((UInt16)numericUpDownGameUsedCardIdsAdd.Value) && numericUpDownGameUsedCardIdsAdd.Value > 0);
        }

        // GUI-Related Events //
        private void listBoxGameUsedCardIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            buttonGameUsedCardIdsDelete.IsEnabled = (listBoxGameUsedCardIds.SelectedIndex >= 0);
        }

        private void numericUpDownGameUsedCardIdsAdd_ValueChanged(object sender, EventArgs e)
        {
            buttonGameUsedCardIdsAdd.IsEnabled = (!Pga.UsedWonderCardIDs.Contains((UInt16)numericUpDownGameUsedCardIdsAdd.Value) && numericUpDownGameUsedCardIdsAdd.Value > 0);
        }

        private void buttonGameUsedCardIdsAdd_Click(object sender, RoutedEventArgs e)
        {
            // Works on a copy and assigns a new list back through the setter instead of changing
            // the album's list directly.
            List<UInt16> usedCardIds = new List<ushort>(Pga.UsedWonderCardIDs);
            usedCardIds.Add((UInt16)numericUpDownGameUsedCardIdsAdd.Value);
            Pga.UsedWonderCardIDs = new List<ushort>(usedCardIds);

            UpdateGameGUI();
            ContentsHaveChanged(sender, e);
        }

        private void buttonGameUsedCardIdsDelete_Click(object sender, RoutedEventArgs e)
        {
            List<UInt16> usedCardIds = new List<ushort>(Pga.UsedWonderCardIDs);
            int removed = 0;
            // Each removal shifts later items down by one, so the row index is reduced by the
            // number removed so far. For example, selecting rows 1 and 3 of [2,4,6,8] removes
            // index 1, then index 2, leaving [2,6].
            for (int i = 0; i < listBoxGameUsedCardIds.Items.Count; i++)
            {
                if (((ListBoxItem)listBoxGameUsedCardIds.Items[i]).IsSelected)
                {
                    usedCardIds.RemoveAt(i - removed);
                    removed++;
                }
            }
            Pga.UsedWonderCardIDs = new List<ushort>(usedCardIds);

            UpdateGameGUI();
            ContentsHaveChanged(sender, e);
        }

        #endregion Methods 
    }
}
