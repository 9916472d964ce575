/*
 * Shows a rendered wonder card in a draggable window whose menu and keyboard shortcuts set the
 * card's language, received state and layout, and saves the rendered bitmap to an image file. The
 * menu handlers are the single path for changing state. The constructors and the key handler call
 * them with a chosen MenuItem as sender and a null event argument, so the check marks and the
 * wonderCard properties stay in step. Each handler unchecks its whole group and then checks the
 * item chosen by the sender's Tag.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Drawing;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaktionslogik für WonderCardPreviewer.xaml
    /// </summary>
    public partial class WonderCardPreviewer : Window
    {
        public WonderCardPreviewer()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets the starting language through the same handler the menu uses, so the matching menu
        /// item is checked as well as the card's language.
        /// </summary>
        public WonderCardPreviewer(WonderCard.UILanguage lang)
        {
            InitializeComponent();
            
            switch (lang)
            {
                case WonderCard.UILanguage.Japanese:
                    menuItemLanguage_Click(menuItemLanguageJ, null);
                    break;
                case WonderCard.UILanguage.English:
                    menuItemLanguage_Click(menuItemLanguageE, null);
                    break;
                case WonderCard.UILanguage.German:
                    menuItemLanguage_Click(menuItemLanguageG, null);
                    break;
                case WonderCard.UILanguage.French:
                    menuItemLanguage_Click(menuItemLanguageF, null);
                    break;
                case WonderCard.UILanguage.Italian:
                    menuItemLanguage_Click(menuItemLanguageI, null);
                    break;
                case WonderCard.UILanguage.Spanish:
                    menuItemLanguage_Click(menuItemLanguageS, null);
                    break;
                case WonderCard.UILanguage.Korean:
                    menuItemLanguage_Click(menuItemLanguageK, null);
                    break;
                case WonderCard.UILanguage.Dutch:
                    menuItemLanguage_Click(menuItemLanguageD, null);
                    break;
            }
        }
        /// <summary>
        /// Maps a game country to a menu language. Only seven countries are listed here and Dutch
        /// has no case, so any other country value leaves the menu and the card's language as
        /// InitializeComponent left them.
        /// </summary>
        public WonderCardPreviewer(Enums.GameCountry country)
        {
            InitializeComponent();

            switch (country)
            {
                case Enums.GameCountry.JP:
                    menuItemLanguage_Click(menuItemLanguageJ, null);
                    break;
                case Enums.GameCountry.NAUKAU:
                    menuItemLanguage_Click(menuItemLanguageE, null);
                    break;
                case Enums.GameCountry.DE:
                    menuItemLanguage_Click(menuItemLanguageG, null);
                    break;
                case Enums.GameCountry.FR:
                    menuItemLanguage_Click(menuItemLanguageF, null);
                    break;
                case Enums.GameCountry.IT:
                    menuItemLanguage_Click(menuItemLanguageI, null);
                    break;
                case Enums.GameCountry.ES:
                    menuItemLanguage_Click(menuItemLanguageS, null);
                    break;
                case Enums.GameCountry.KO:
                    menuItemLanguage_Click(menuItemLanguageK, null);
                    break;
            }
        }
        /// <summary>
        /// DragMove is valid only while the left button is down, so the check guards the call and
        /// lets a click anywhere on the window move it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// The handler reads only sender and never uses e, which is why callers in code can pass
        /// null. The sender's Tag selects the language, so the Tag string must be one of the
        /// letters below.
        /// </summary>
        private void menuItemLanguage_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = (MenuItem)sender;

            // All eight items are cleared first so that exactly one stays checked after a matching
            // Tag. With an unmatched Tag, the switch below finds no case and every item is left
            // unchecked.
            menuItemLanguageJ.IsChecked = false;
            menuItemLanguageE.IsChecked = false;
            menuItemLanguageG.IsChecked = false;
            menuItemLanguageF.IsChecked = false;
            menuItemLanguageI.IsChecked = false;
            menuItemLanguageS.IsChecked = false;
            menuItemLanguageK.IsChecked = false;
            menuItemLanguageD.IsChecked = false;

            switch (source.Tag.ToString())
            {
                case "J":
                    menuItemLanguageJ.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.Japanese;
                    return;
                case "E":
                    menuItemLanguageE.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.English;
                    return;
                case "G":
                    menuItemLanguageG.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.German;
                    return;
                case "F":
                    menuItemLanguageF.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.French;
                    return;
                case "I":
                    menuItemLanguageI.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.Italian;
                    return;
                case "S":
                    menuItemLanguageS.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.Spanish;
                    return;
                case "K":
                    menuItemLanguageK.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.Korean;
                    return;
                case "D":
                    menuItemLanguageD.IsChecked = true;
                    wonderCard.CardLanguage = WonderCard.UILanguage.Dutch;
                    return;
            }
        }

        /// <summary>
        /// Works like the language handler: Tag "Y" marks the card as received and Tag "N" as not
        /// received, with the two menu items acting as a radio pair.
        /// </summary>
        private void menuItemGiftPickedUp_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = (MenuItem)sender;

            menuItemGiftPickedUpYes.IsChecked = false;
            menuItemGiftPickedUpNo.IsChecked = false;
            
            switch (source.Tag.ToString())
            {
                case "Y":
                    menuItemGiftPickedUpYes.IsChecked = true;
                    wonderCard.IsReceived = true;
                    return;
                case "N":
                    menuItemGiftPickedUpNo.IsChecked = true;
                    wonderCard.IsReceived = false;
                    return;
            }
        }

        /// <summary>
        /// Unlike the other handlers, the switch ends with break instead of return, so the resize
        /// below runs for every Tag, including an unmatched one.
        /// </summary>
        private void menuItemMode_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = (MenuItem)sender;

            menuItemModeHorizontal.IsChecked = false;
            menuItemModeVertical.IsChecked = false;

            switch (source.Tag.ToString())
            {
                case "H":
                    menuItemModeHorizontal.IsChecked = true;
                    wonderCard.RenderHorizontal = true;
                    break;
                case "V":
                    menuItemModeVertical.IsChecked = true;
                    wonderCard.RenderHorizontal = false;
                    break;
            }
            // The window size is copied from the card after the layout flag changes, so switching
            // between horizontal and vertical resizes the window to fit the card.
            Width = wonderCard.Width;
            Height = wonderCard.Height;
        }

        private void menuItemSaveAs_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Title = "Save Image";
				dialog.Filter = "Bitmap (*.bmp)|*.bmp|Enhanced Metafile (*.emf)|*.emf|Exchangeble Image File (*.exif)|*.exif|Graphics Interchange Format (*.gif)|*.gif|Joint Photographic Experts Group (*.jpg, *.jpeg, *.jpe)|*.jpg;*.jpeg;*.jpe|Portable Network Graphics (*.png)|*.png|Tagged Image File Format (*.tiff, *.tif)|*.tiff;*.tif|Windows Metafile (*.wmf)|*.wmf";
			
			// FilterIndex is one-based in the WinForms dialog, so 6 selects the sixth Filter pair,
			// PNG, as the initial choice. After the dialog closes it holds the user's pick. For
			// example, choosing the JPEG entry gives 5 and the Jpeg case below.
			dialog.FilterIndex = 6; // PNG
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                switch (dialog.FilterIndex)
                {
                    case 1: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    case 2: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Emf); break;
                    case 3: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Exif); break;
                    case 4: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Gif); break;
                    case 5: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                    // PNG is saved to memory first instead of straight to the file, so the encoded
                    // bytes can be changed before they are written.
                    case 6:
                        #region Remove unnecessary PNG chunks
                            System.IO.MemoryStream pngStream = new System.IO.MemoryStream();
                            wonderCard.WonderCardBitmap.Save(pngStream, System.Drawing.Imaging.ImageFormat.Png);
                            // The buffer is sized to the stream's length. The position is reset to
                            // 0 because Save leaves it at the end, and a read from there would
                            // return no bytes.
                            byte[] pngData = new byte[pngStream.Length];
                            pngStream.Position = 0;
                            pngStream.Read(pngData, 0, (int)pngStream.Length);

                            // Each call's returned array replaces pngData and feeds the next call,
                            // so the chunk types listed here are handled in turn on a single byte
                            // array.
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "bKGD");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "cHRM");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "gAMA");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "hIST");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "iCCP");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "iTXt");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "pHYs");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "sBIT");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "sPLT");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "sRGB");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "tEXt");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "tIME");
                            pngData = Functions.RemoveChunkFromPngImage(pngData, "zTXt");

                            // FileMode.Create truncates an existing file; the file is closed even
                            // if Write throws.
                            using (System.IO.Stream imageFile = System.IO.File.Open(dialog.FileName, System.IO.FileMode.Create))
                                imageFile.Write(pngData, 0, pngData.Length);
                            // The memory stream is closed only after its bytes have been copied
                            // out and written to the file.
                            pngStream.Close();
                            break;
                        #endregion
                    case 7: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Tiff); break;
                    case 8: wonderCard.WonderCardBitmap.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Wmf); break;
                }
            }
        }

        private void menuItemClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Exact equality with Keyboard.Modifiers means a shortcut fires only when no other
        /// modifier is held. For example, Shift+J matches none of the three branches.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            #region Language
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    // Plain letter keys select the language and reuse the menu handler with the
                    // matching item as sender, so the check marks update as if the item had been
                    // clicked.
                    if (e.Key == Key.J) menuItemLanguage_Click(menuItemLanguageJ, null);
                    else if (e.Key == Key.E) menuItemLanguage_Click(menuItemLanguageE, null);
                    else if (e.Key == Key.G) menuItemLanguage_Click(menuItemLanguageG, null);
                    else if (e.Key == Key.F) menuItemLanguage_Click(menuItemLanguageF, null);
                    else if (e.Key == Key.I) menuItemLanguage_Click(menuItemLanguageI, null);
                    else if (e.Key == Key.S) menuItemLanguage_Click(menuItemLanguageS, null);
                    else if (e.Key == Key.K) menuItemLanguage_Click(menuItemLanguageK, null);
                    else if (e.Key == Key.D) menuItemLanguage_Click(menuItemLanguageD, null);
                }
            #endregion
            #region Alt
                else if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    // While Alt is held, WPF reports Key as System and puts the real key in
                    // SystemKey, which is why this branch tests SystemKey.
                    if (e.SystemKey == Key.D) menuItemGiftPickedUp_Click(menuItemGiftPickedUpYes, null);
                    else if (e.SystemKey == Key.S) menuItemGiftPickedUp_Click(menuItemGiftPickedUpNo, null);
                    else if (e.SystemKey == Key.F4) menuItemClose_Click(menuItemClose, null);
                }
            #endregion
            #region Control
                else if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // With Control held, H and V switch the layout and S opens the save dialog.
                    // The S key's meaning depends on the modifier: Alt+S marks the card not
                    // received, and plain S selects Spanish.
                    if (e.Key == Key.H) menuItemMode_Click(menuItemModeHorizontal, null);
                    else if (e.Key == Key.V) menuItemMode_Click(menuItemModeVertical, null);
                    else if (e.Key == Key.S) menuItemSaveAs_Click(menuItemSaveAs, null);
                }
            #endregion
            // Every key press is marked handled, whether or not it matched a shortcut. This stops
            // the key from reaching the window's default handling, including the normal menu key
            // and Alt+F4 processing, so those keys act only through the branches above.
            e.Handled = true;
        }
    }
}
