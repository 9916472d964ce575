/*
 * Hosts the editor's main window, which opens gift files and save files into closable tabs, saves
 * them back, and keeps a few preferences between runs. Files arrive by four routes: command-line
 * arguments in Window_Loaded, drag and drop, the Open dialog, and the New dialog. All routes
 * except New pass through the LoadNew* methods, which pick a loader by lower-case file extension,
 * parse the bytes into a model object and build a tab. Each tab keeps its model in Tag and its
 * editor as the first child of a Grid inside a ScrollViewer; SaveFile, SaveFileAs, the AR export
 * and the selection handler all reach the current file through that layout. Settings are read in
 * Window_Loaded and written back in Window_Closing unless DontSaveSettings is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using Pokemon_Mystery_Gift_Editor.Properties;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Properties
        public bool IsPortable
        {
            get
            {
                return isPortable;
            }
            // Setting the value also updates two named buttons, so it is only valid after
            // InitializeComponent has created them; Window_Loaded sets it first thing, before
            // settings or files are loaded.
            set
            {
                isPortable = value;

                // Portable mode disables the file-association button and hides the readme button.
                // Leaving portable mode enables and shows both again, so the two controls always
                // match the last value assigned.
                if (value)
                {
                    buttonFileExt.IsEnabled = false;
                    buttonReadme.Visibility = Visibility.Hidden;
                }
                else
                {
                    buttonFileExt.IsEnabled = true;
                    buttonReadme.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// When true, Window_Closing writes nothing. The constructor sets it for the /changeregext
        /// run, so that helper mode leaves the stored preferences as they were.
        /// </summary>
        public bool DontSaveSettings { get; set; }

        // Private variables
        private bool isPortable;

        // Constructor
        public MainWindow()
        {
            // The named controls exist only after InitializeComponent. The command-line check
            // below runs before Window_Loaded, so no settings have been read at that point.
            this.InitializeComponent();

            // Check for change file extension command
            string[] args = Environment.GetCommandLineArgs();
            // A first argument of /changeregext turns this launch into a helper that does one job
            // and exits. The second argument is read as an unsigned number and cast to
            // Functions.FileExtCOM; for example, the arguments "/changeregext 1" turn "1" into 1
            // and pass that enum value to Functions.ChangeFileExtContextMenu.
            if ((args.Length >= 2) && (args[1] == "/changeregext"))
            {
                // Hiding keeps the window out of sight while the helper work runs and the
                // application shuts down.
                this.Hide();
                Functions.FileExtCOM type = (Functions.FileExtCOM)Convert.ToUInt32(args[2]);
                Functions.ChangeFileExtContextMenu(type);
                // Set before Shutdown so that closing the window does not write the unloaded
                // default checkbox states over the user's saved settings, which this run never
                // read.
                this.DontSaveSettings = true;
                Application.Current.Shutdown();
            }
        }

        // Window events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the window to the foreground once its content has loaded.
            this.Activate();

            // All start-up steps share the one catch at the end. A failure in registry access,
            // settings parsing or version lookup stops every later step, including loading
            // command-line files, and only the message is shown.
            try
            {
                // The relative path is resolved against the current working directory. Installed
                // mode needs this file there and an App Paths entry whose default value equals
                // this executable's full path; any other case, including a missing key, leaves the
                // app in portable mode.
                if (File.Exists("PmgeShellExt.dll"))
                {
                    RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\Pokemon Mystery Gift Editor.exe");
                    // GetValue(null, null) reads the key's default value and yields null when it
                    // is absent, so the comparison is false and the app is treated as portable.
                    if ((rKey != null) && ((String)rKey.GetValue(null, null) == Assembly.GetExecutingAssembly().Location))
                        this.IsPortable = false;
                    else
                        this.IsPortable = true;
                    // OpenSubKey returns null for a missing key, so the key is closed only when it
                    // was actually opened.
                    if (rKey != null)
                        rKey.Close();
                }
                else
                    this.IsPortable = true;

                // Each flag is compared with the exact string "1", so any other stored value, such
                // as "0" or "yes", leaves the box unchecked. Each call passes a default string
                // along with the key name.
                Settings.LoadSettings();
                this.checkBoxBackupOldSaveFile.IsChecked = Settings.GetSetting("BackupSave", "1").Value == "1";
                this.checkBoxEnableStyles.IsChecked = Settings.GetSetting("CustomStyles", "1").Value == "1";
                this.checkBoxEnableAdvancedEditing.IsChecked = Settings.GetSetting("AdvancedEditing", "1").Value == "1";
                // Only the exact string "1" maximizes the window; the saved width and height below
                // are still applied either way.
                if (Settings.GetSetting("WindowMaximized", "0").Value == "1")
                    this.WindowState = WindowState.Maximized;
                this.Width = Convert.ToDouble(Settings.GetSetting("WindowWidth", this.Width.ToString()).Value);
                this.Height = Convert.ToDouble(Settings.GetSetting("WindowHeight", this.Height.ToString()).Value);

                // The conditions short-circuit left to right, so the warning box appears only on
                // OS major version 5 or lower and only while SuppressOSWarning is "0". Answering
                // Yes stores "1", and Window_Closing later calls WriteSettings to persist it.
                if ((Environment.OSVersion.Version.Major <= 5) && (Settings.GetSetting("SuppressOSWarning", "0").Value == "0") && (MessageBox.Show(this, "You're using Windows XP or 2003, these operating systems are outdated.\r\nPlease keep in mind that this application has been designed for Windows Vista or higher.\r\n\r\nThe program can be executed, but some display errors may occur.\r\nPlease don't report these errors; if, however, there's a huge error somewhere which prevents the application from working, don't hesitate to report such error.\r\nI cannot guarantee that I'm able to fix it, so please consider updating to the newest Windows version or try to disable the custom styles.\r\n\r\nDo you want to suppress this warning at next start-up?", "Operating System Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes))
                    Settings.SetSetting("SuppressOSWarning", new Settings.Setting("1"));

                // The title shows only Major.Minor of the assembly version, while the version text
                // shows all four parts of the file version plus a date taken from the assembly
                // build number.
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                DateTime baseDateTime = new DateTime(2000, 1, 1);
                // The build number is counted as days after the fixed base date; a build number of
                // 10, for example, gives the base date plus ten days. The date is printed in the
                // current culture's long date format.
                DateTime buildDate = baseDateTime.AddDays(Assembly.GetExecutingAssembly().GetName().Version.Build);
                // The suffix is appended to the title that XAML set, so it is added once per load.
                this.Title += String.Format(" (v{0}.{1})", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor);
                this.textBlockVersionInfo.Text = String.Format("Version {0}.{1}.{2}.{3} - built on {4}", fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart, buildDate.ToLongDateString());
                
                // Load file given via the command-line.
                string[] args = Environment.GetCommandLineArgs();
                // Index 0 of the argument array is the executable path, so files start at index 1.
                // Each existing file is loaded in order and becomes its own tab, while missing
                // paths and unrecognized extensions are skipped without a message.
                if (args.Length >= 2)
                {
                    for (int i = 1; i < args.Length; i++)
                    {
                        // Check if the file exists
                        if (File.Exists(args[i]))
                        {
                            // FileInfo supplies the dot-prefixed extension and the full path that
                            // the loaders store as the model's FileName.
                            FileInfo fileInfo = new FileInfo(args[i]);

                            // Lower-casing makes the match case-insensitive, so FILE.SAV and
                            // file.sav both hit ".sav". The four save-file extensions share one
                            // case, and LoadNewSAV then picks the editor by the parsed GameType.
                            switch (fileInfo.Extension.ToLower())
                            {
                                // SaveFile
                                case ".sav":
                                case ".dsv":
                                case ".dat":
                                case ".0":
                                    {
                                        // Each LoadNew* method catches its own exceptions and
                                        // shows a message, so one bad file does not stop the loop;
                                        // the next argument is still loaded.
                                        this.LoadNewSAV(fileInfo.FullName);

                                        break;
                                    }
                                // PCD
                                case ".pcd":
                                    {
                                        LoadNewPCD(fileInfo.FullName);

                                        break;
                                    }
                                // PGT
                                case ".pgt":
                                    {
                                        LoadNewPGT(fileInfo.FullName);

                                        break;
                                    }
                                // PGF
                                case ".pgf":
                                    {
                                        LoadNewPGF(fileInfo.FullName);

                                        break;
                                    }
                                // PGA
                                case ".pga":
                                    {
                                        LoadNewPGA(fileInfo.FullName);

                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Only the message is shown here, without the stack trace that the load and save
                // paths add.
                MessageBox.Show(this, error.Message, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// This handler never sets e.Cancel, so the window closes even when writing the settings
        /// fails. The user only gets a message box about it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Save settings
            if (!this.DontSaveSettings)
            {
                try
                {
                    // IsChecked is a nullable bool. Comparing it with true maps both false and
                    // null (indeterminate) to "0".
                    Settings.SetSetting("BackupSave", new Settings.Setting(this.checkBoxBackupOldSaveFile.IsChecked == true ? "1" : "0"));
                    Settings.SetSetting("CustomStyles", new Settings.Setting(this.checkBoxEnableStyles.IsChecked == true ? "1" : "0"));
                    Settings.SetSetting("AdvancedEditing", new Settings.Setting(this.checkBoxEnableAdvancedEditing.IsChecked == true ? "1" : "0"));
                    Settings.SetSetting("WindowMaximized", new Settings.Setting((this.WindowState == WindowState.Maximized ? "1" : "0")));
                    // Sizes are stored as whole numbers. Convert.ToInt32 rounds half to even, so
                    // 812.5 becomes "812" and 813.5 becomes "814".
                    Settings.SetSetting("WindowWidth", new Settings.Setting(Convert.ToInt32(this.Width).ToString()));
                    Settings.SetSetting("WindowHeight", new Settings.Setting(Convert.ToInt32(this.Height).ToString()));
                    // SetSetting is called for every key before the single WriteSettings call. An
                    // exception in WriteSettings therefore affects the whole set of values,
                    // including any SuppressOSWarning value set at start-up.
                    Settings.WriteSettings();
                }
                catch (UnauthorizedAccessException)
                {
                    // UnauthorizedAccessException is caught before the general handler so the user
                    // gets a hint about a locked or read-only settings.ini instead of a stack
                    // trace.
                    MessageBox.Show(this, "Settings couldn't be saved. Check if settings.ini is in use or read-only.", "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception error)
                {
                    MessageBox.Show(this, "Settings couldn't be saved. " + error.Message + "\r\n\r\nTrace:\r\n" + error.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Only the drag cursor is decided here. If the data is not a file list, e.Effects is left
        /// as it was. One supported file is enough to show the Move cursor even when the rest are
        /// unsupported; Window_Drop then ignores those.
        /// </summary>
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            // Check if the file needs to be dragged or dropped
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Check if the supported files are dragged
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                // This extension list must stay in step with the cases in Window_Drop. Otherwise a
                // file could be accepted by the cursor but ignored on drop, or rejected by the
                // cursor though the drop would load it.
                foreach (String file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    switch (fileInfo.Extension.ToLower())
                    {
                        case ".pcd":
                        case ".pgt":
                        case ".pgf":
                        case ".pga":
                        case ".sav":
                        case ".dsv":
                        case ".dat":
                        case ".0":
                            {
                                // Returning at the first match skips the other files and the None
                                // assignment below.
                                e.Effects = DragDropEffects.Move;
                                return;
                            }
                    }
                }
                // Reached only when no dragged file has a supported extension, for instance a drag
                // of two .txt files.
                e.Effects = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Each dropped file with a supported extension opens in its own tab, in the order given by
        /// the drop data; files with other extensions drop through the switch with no message.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            // Handle dropped files
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                foreach (String file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    // Same dispatch as the command-line path in Window_Loaded, but existence is
                    // not checked here; a failed read is reported by the loader's own catch.
                    switch (fileInfo.Extension.ToLower())
                    {
                        // PCD
                        case ".pcd":
                            {
                                LoadNewPCD(fileInfo.FullName);

                                break;
                            }
                        // PGT
                        case ".pgt":
                            {
                                LoadNewPGT(fileInfo.FullName);

                                break;
                            }
                        // PGF
                        case ".pgf":
                            {
                                LoadNewPGF(fileInfo.FullName);

                                break;
                            }
                        // PGA
                        case ".pga":
                            {
                                LoadNewPGA(fileInfo.FullName);

                                break;
                            }
                        // SaveFile
                        case ".sav":
                        case ".dsv":
                        case ".0":
                        case ".dat":
                            {
                                LoadNewSAV(fileInfo.FullName);

                                break;
                            }
                    }
                }
            }
        }

        // Requested navigation events
        private void HandleRequestNavigate(object sender, RoutedEventArgs e)
        {
            // Hyperlinks in the window route here. The link's target URI is passed to
            // Process.Start, and marking the event handled stops it from travelling further up the
            // element tree.
            if (sender is Hyperlink)
            {
                Hyperlink link = (Hyperlink)sender;
                Process.Start(new ProcessStartInfo(link.NavigateUri.ToString()));
                e.Handled = true;
            }
        }

        // Open/New/Save button handles
        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // Opens any number of files chosen in the dialog; each selected name goes through the
            // same extension dispatch as a drop, and cancelling the dialog opens nothing.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Open Mystery Gifts and/or Save Files";
            // Filters are label|pattern pairs joined by |, with patterns inside a pair joined by
            // ;. This gives three entries: all supported files, gift files only, and save files
            // only, with the first entry shown initially.
            ofd.Filter = "All Supported Files (*.pcd, *.pgt, *.pgf, *.pga, *.sav, *.dsv, *.0, *.dat)|*.pcd;*.pgt;*.pgf;*.pga;*.sav;*.dsv;*.0;*.dat" +
                         "|Mystery Gift Files (*.pcd, *.pgt, *.pgf, *.pga)|*.pcd;*.pgt;*.pgf;*.pga" +
                         "|Save Files (*.sav, *.dsv, *.0, *.dat)|*.sav;*.dsv;*.0;*.dat";
            // Multiselect is what makes FileNames hold more than one path below.
            ofd.Multiselect = true;
            if (ofd.ShowDialog(this) == true)
                foreach (string fileName in ofd.FileNames)
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    // A name typed into the dialog can carry any extension, so unknown ones still
                    // reach this switch and are ignored.
                    switch (fileInfo.Extension.ToLower())
                    {
                        // PCD
                        case ".pcd":
                            {
                                this.LoadNewPCD(fileName);

                                break;
                            }
                        // PGT
                        case ".pgt":
                            {
                                this.LoadNewPGT(fileName);

                                break;
                            }
                        // PGF
                        case ".pgf":
                            {
                                this.LoadNewPGF(fileName);

                                break;
                            }
                        // PGA
                        case ".pga":
                            {
                                this.LoadNewPGA(fileName);

                                break;
                            }
                        // SaveFile
                        case ".sav":
                        case ".dsv":
                        case ".0":
                        case ".dat":
                            {
                                this.LoadNewSAV(fileName);

                                break;
                            }
                    }
                }
        }
        /// <summary>
        /// Asks the NewFile dialog for a type and opens an empty model of that type in a new tab.
        /// Unlike the PGF, PGA and SAV loaders, these tabs close on the close button or a middle
        /// click without any unsaved-changes prompt.
        /// </summary>
        private void buttonNew_Click(object sender, RoutedEventArgs e)
        {
            CloseableTabItem ti = new CloseableTabItem();
            // Closing removes the tab from the TabControl found through its Parent; a tab that is
            // no longer in a TabControl is left alone.
            ti.CloseTab += delegate(object sender_del, RoutedEventArgs e_del)
            {
                if (e_del.Source is TabItem)
                {
                    TabControl tabControlParent = (e_del.Source as TabItem).Parent as TabControl;
                    if (tabControlParent != null)
                        tabControlParent.Items.Remove(e_del.Source);
                }
            };
            // MouseDown is raised for every button, so only the middle button closes the tab and
            // other clicks behave as usual.
            ti.MouseDown += delegate(object sender_del, MouseButtonEventArgs e_del)
            {
                if (e_del.ChangedButton == MouseButton.Middle)
                {
                    if (e_del.Source is TabItem)
                    {
                        TabControl tabControlParent = (e_del.Source as TabItem).Parent as TabControl;
                        if (tabControlParent != null)
                            tabControlParent.Items.Remove(e_del.Source);
                    }
                }
            };
            // control starts as a bare UIElement and is replaced by the editor for the chosen
            // type; the None case returns before anything is added to the window.
            UIElement control = new UIElement();
            Grid grid = new Grid();
            ScrollViewer sv = new ScrollViewer();
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.CanContentScroll = true;

            // This ShowDialog returns a NewFile.NewFileType value, and the dialog is owned by this
            // window so it stays in front of it.
            NewFile dialogNewFile = new NewFile();
            dialogNewFile.Owner = this;
            switch (dialogNewFile.ShowDialog())
            {
                case NewFile.NewFileType.PCD:
                    {
                        ti.Header = "New PCD";
                        // Tag and the editor's Pcd property are given the same PCD reference;
                        // SaveFile and SaveFileAs later read the model from Tag.
                        ti.Tag = new PCD();
                        control = new PCDControl();
                        (control as PCDControl).Pcd = (PCD)ti.Tag;

                        break;
                    }
                case NewFile.NewFileType.PGT:
                    {
                        ti.Header = "New PGT";
                        ti.Tag = new PGT();
                        control = new PGTControl();
                        (control as PGTControl).Pgt = (PGT)ti.Tag;

                        break;
                    }
                case NewFile.NewFileType.PGF:
                    {
                        ti.Header = "New PGF";
                        ti.Tag = new PGF();
                        control = new PGFControl();
                        (control as PGFControl).Pgf = (PGF)ti.Tag;

                        break;
                    }
                case NewFile.NewFileType.None:
                    {
                        return;
                    }
            }

            // The editor goes in as the grid's first child inside the ScrollViewer. SaveFile and
            // SaveFileAs assume exactly this nesting when they look up the editor to reload it.
            grid.Children.Add(control);
            sv.Content = grid;
            ti.Content = sv;
            this.tabControlMysteryGifts.Items.Add(ti);
            ti.Focus();
        }
        /// <summary>
        /// Save, Save As and AR export availability follows the selected tab's Tag. Index 0 never
        /// enables them, whatever its Tag holds. When nothing is selected, the buttons keep their
        /// previous state.
        /// </summary>
        private void tabControlMysteryGifts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((this.tabControlMysteryGifts.SelectedItem as TabItem) != null)
            {
                object file = (this.tabControlMysteryGifts.SelectedItem as TabItem).Tag;
                if ((this.tabControlMysteryGifts.SelectedIndex >= 1) && ((file is PCD) || (file is PGT) || (file is SAV)))
                {
                    this.buttonSave.IsEnabled = true;
                    this.buttonSaveAs.IsEnabled = true;
                    // True for PCD and PGT, and for SAV unless its GameType is BlackWhite. For
                    // example, a BlackWhite save enables Save and Save As but not AR export, while
                    // a PCD enables all three.
                    this.buttonARExport.IsEnabled = !(file is SAV) || ((file as SAV).GameType != Enums.GameType.BlackWhite);
                }
                else if ((this.tabControlMysteryGifts.SelectedIndex >= 1) && ((file is PGF) || (file is PGA)))
                {
                    // PGF and PGA tabs can be saved but never exported, so buttonARExport_Click
                    // never sees those types.
                    this.buttonSave.IsEnabled = true;
                    this.buttonSaveAs.IsEnabled = true;
                    this.buttonARExport.IsEnabled = false;
                }
                else
                {
                    // Covers the first tab and any tab whose Tag holds none of the five model
                    // types, such as a save whose GameType had no editor.
                    this.buttonSave.IsEnabled = false;
                    this.buttonSaveAs.IsEnabled = false;
                    this.buttonARExport.IsEnabled = false;
                }
            }
        }

        // Functions to load all different types
        public void LoadNewPCD(String fileName)
        {
            // Reads the whole file, parses it into a PCD and shows it in a new tab headed by the
            // file name without its folder. The tab is added only after parsing succeeds, so a
            // rejected file leaves no empty tab behind.
            try
            {
                byte[] rawData = File.ReadAllBytes(fileName);
                PCD file = new PCD(rawData, false);
                // FileName holds the full path; SaveFile writes back to it and copies it for
                // backups.
                file.FileName = fileName;

                FileInfo fileInfo = new FileInfo(fileName);

                CloseableTabItem tab = new CloseableTabItem();
                tab.Header = fileInfo.Name;
                // PCD tabs close on the close button or a middle click without checking for
                // unsaved changes, unlike the PGF, PGA and SAV tabs.
                tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                {
                    if (e.Source is TabItem)
                    {
                        TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                        if (tabControlParent != null)
                            tabControlParent.Items.Remove(e.Source);
                    }
                };
                tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    if (e.ChangedButton == MouseButton.Middle)
                    {
                        if (e.Source is TabItem)
                        {
                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    }
                };
                // The editor sits in a Grid inside an auto-scrolling ScrollViewer, the nesting
                // SaveFile and SaveFileAs rely on when they look up the active editor.
                PCDControl pcdControl = new PCDControl();
                pcdControl.Pcd = file;
                Grid grid = new Grid();
                grid.Children.Add(pcdControl);
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.CanContentScroll = true;
                sv.Content = grid;

                tab.Content = sv;
                // Tag is how SaveFile, SaveFileAs, the AR export and the selection handler find
                // this tab's model.
                tab.Tag = file;
                this.tabControlMysteryGifts.Items.Add(tab);
                tab.Focus();
            }
            catch (Exception exception)
            {
                // FileSizeMismatchException is tested first, so its case shows both the actual and
                // the expected size. Other FileMismatchException cases show only the message, and
                // anything else adds the stack trace. The method then returns normally, so callers
                // looping over several files go on to the next one.
                if (exception is FileSizeMismatchException)
                    MessageBox.Show(this, exception.Message + "\r\n\r\nInput file size: " + (exception as FileSizeMismatchException).FileSize_Formatted + "\r\nCorrect file size: " + (exception as FileSizeMismatchException).CorrectFileSize_Formatted, "Incorrect File Size", MessageBoxButton.OK, MessageBoxImage.Warning);
                else if (exception is FileMismatchException)
                    MessageBox.Show(this, exception.Message, "Incorrect File", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Follows the same path as LoadNewPCD with a PGT model and editor: read the bytes, parse,
        /// build the nested layout, add the tab and focus it.
        /// </summary>
        public void LoadNewPGT(String fileName)
        {
            try
            {
                byte[] rawData = File.ReadAllBytes(fileName);
                PGT file = new PGT(rawData, false);
                file.FileName = fileName;

                FileInfo fileInfo = new FileInfo(fileName);

                CloseableTabItem tab = new CloseableTabItem();
                tab.Header = fileInfo.Name;
                // As with PCD tabs, closing removes the tab at once, with no check for unsaved
                // edits.
                tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                {
                    if (e.Source is TabItem)
                    {
                        TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                        if (tabControlParent != null)
                            tabControlParent.Items.Remove(e.Source);
                    }
                };
                tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    if (e.ChangedButton == MouseButton.Middle)
                    {
                        if (e.Source is TabItem)
                        {
                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    }
                };
                PGTControl pgtControl = new PGTControl();
                pgtControl.Pgt = file;
                Grid grid = new Grid();
                grid.Children.Add(pgtControl);
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.CanContentScroll = true;
                sv.Content = grid;

                tab.Content = sv;
                tab.Tag = file;
                this.tabControlMysteryGifts.Items.Add(tab);
                tab.Focus();
            }
            catch (Exception exception)
            {
                // Same three-level error report as the PCD loader, so a wrong file gives a warning
                // and other failures give an error with the trace.
                if (exception is FileSizeMismatchException)
                    MessageBox.Show(this, exception.Message + "\r\n\r\nInput file size: " + (exception as FileSizeMismatchException).FileSize_Formatted + "\r\nCorrect file size: " + (exception as FileSizeMismatchException).CorrectFileSize_Formatted, "Incorrect File Size", MessageBoxButton.OK, MessageBoxImage.Warning);
                else if (exception is FileMismatchException)
                    MessageBox.Show(this, exception.Message, "Incorrect File", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Follows the same path as LoadNewPCD, except the editor receives the current
        /// advanced-editing choice and both close paths guard unsaved changes.
        /// </summary>
        public void LoadNewPGF(string fileName)
        {
            try
            {
                byte[] rawData = File.ReadAllBytes(fileName);
                // PGF is built from the bytes alone, without the second flag that the PCD, PGT and
                // PGA loaders pass.
                PGF file = new PGF(rawData);
                file.FileName = fileName;

                FileInfo fileInfo = new FileInfo(fileName);

                PGFControl pgfControl = new PGFControl();
                pgfControl.Pgf = file;
                // Advanced editing is copied from the checkbox once, when the tab is created.
                // Nothing in this window sends later changes of the checkbox to editors that are
                // already open.
                pgfControl.AdvancedEditing = this.checkBoxEnableAdvancedEditing.IsChecked == true;
                Grid grid = new Grid();
                grid.Children.Add(pgfControl);
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.CanContentScroll = true;
                sv.Content = grid;

                CloseableTabItem tab = new CloseableTabItem();
                tab.Header = fileInfo.Name;
                tab.Content = sv;
                tab.Tag = file;
                // HasChanged is read through the captured editor when the tab is closed, so edits
                // made after loading count. For a changed file, Yes runs SaveFile and keeps the
                // tab open if that returns false, Cancel keeps it open, and No closes it without
                // saving.
                tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                {
                    if (e.Source is TabItem)
                    {
                        if (pgfControl.Pgf.HasChanged)
                        {
                            MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // SaveFile works on the tab currently selected in
                                // tabControlMysteryGifts, reading the model from that tab's Tag.
                                if (!SaveFile())
                                    return;
                            }
                            else if (result == MessageBoxResult.Cancel)
                                return;
                        }

                        TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                        if (tabControlParent != null)
                            tabControlParent.Items.Remove(e.Source);
                    }
                };
                // The middle-click path repeats the close-button prompt, so both ways of closing
                // protect unsaved edits in the same way.
                tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    if (e.ChangedButton == MouseButton.Middle)
                    {
                        if (e.Source is TabItem)
                        {
                            if (pgfControl.Pgf.HasChanged)
                            {
                                MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    if (!SaveFile())
                                        return;
                                }
                                else if (result == MessageBoxResult.Cancel)
                                    return;
                            }

                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    }
                };
                this.tabControlMysteryGifts.Items.Add(tab);
                tab.Focus();
            }
            catch (Exception exception)
            {
                if (exception is FileSizeMismatchException)
                    MessageBox.Show(this, exception.Message + "\r\n\r\nInput file size: " + (exception as FileSizeMismatchException).FileSize_Formatted + "\r\nCorrect file size: " + (exception as FileSizeMismatchException).CorrectFileSize_Formatted, "Incorrect File Size", MessageBoxButton.OK, MessageBoxImage.Warning);
                else if (exception is FileMismatchException)
                    MessageBox.Show(this, exception.Message, "Incorrect File", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Mirrors LoadNewPGF with a PGA model and editor, including the advanced-editing flag and
        /// the unsaved-changes prompt on both close paths.
        /// </summary>
        public void LoadNewPGA(string fileName)
        {
            try
            {
                byte[] rawData = File.ReadAllBytes(fileName);
                PGA file = new PGA(rawData, false);
                file.FileName = fileName;

                FileInfo fileInfo = new FileInfo(fileName);

                PGAControl pgaControl = new PGAControl();
                pgaControl.Pga = file;
                pgaControl.AdvancedEditing = this.checkBoxEnableAdvancedEditing.IsChecked == true;
                Grid grid = new Grid();
                grid.Children.Add(pgaControl);
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.CanContentScroll = true;
                sv.Content = grid;

                CloseableTabItem tab = new CloseableTabItem();
                tab.Header = fileInfo.Name;
                tab.Content = sv;
                tab.Tag = file;
                tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                {
                    if (e.Source is TabItem)
                    {
                        // Same Yes/No/Cancel prompt as for PGF tabs, based on the PGA model's
                        // HasChanged at close time.
                        if (pgaControl.Pga.HasChanged)
                        {
                            MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                if (!SaveFile())
                                    return;
                            }
                            else if (result == MessageBoxResult.Cancel)
                                return;
                        }

                        TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                        if (tabControlParent != null)
                            tabControlParent.Items.Remove(e.Source);
                    }
                };
                tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    if (e.ChangedButton == MouseButton.Middle)
                    {
                        if (e.Source is TabItem)
                        {
                            if (pgaControl.Pga.HasChanged)
                            {
                                MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    if (!SaveFile())
                                        return;
                                }
                                else if (result == MessageBoxResult.Cancel)
                                    return;
                            }

                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    }
                };
                this.tabControlMysteryGifts.Items.Add(tab);
                tab.Focus();
            }
            catch (Exception exception)
            {
                if (exception is FileSizeMismatchException)
                    MessageBox.Show(this, exception.Message + "\r\n\r\nInput file size: " + (exception as FileSizeMismatchException).FileSize_Formatted + "\r\nCorrect file size: " + (exception as FileSizeMismatchException).CorrectFileSize_Formatted, "Incorrect File Size", MessageBoxButton.OK, MessageBoxImage.Warning);
                else if (exception is FileMismatchException)
                    MessageBox.Show(this, exception.Message, "Incorrect File", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Parses a save file and picks the editor by the GameType the SAV object reports:
        /// SAVControl for DiamondPearl, Platinum and HeartGoldSoulSilver, and SAVBWControl for
        /// BlackWhite.
        /// </summary>
        public void LoadNewSAV(string fileName)
        {
            try
            {
                byte[] rawData = File.ReadAllBytes(fileName);
                SAV file = new SAV(rawData);
                file.FileName = fileName;

                FileInfo fileInfo = new FileInfo(fileName);

                Grid grid = new Grid();
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.CanContentScroll = true;
                sv.Content = grid;

                CloseableTabItem tab = new CloseableTabItem();
                tab.Header = fileInfo.Name;
                tab.Content = sv;
                // Other GameType values get neither an editor nor a Tag, so the selection handler
                // keeps Save and Save As disabled for such a tab.
                if ((file.GameType == Enums.GameType.DiamondPearl) || (file.GameType == Enums.GameType.Platinum) || (file.GameType == Enums.GameType.HeartGoldSoulSilver))
                {
                    SAVControl savControl = new SAVControl();
                    savControl.Sav = file;
                    grid.Children.Add(savControl);

                    tab.Tag = file;
                    // HasChanged is read from the editor's Sav at close time, with the same
                    // Yes/No/Cancel prompt and the same rule that a failed SaveFile keeps the tab
                    // open.
                    tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                    {
                        if (e.Source is TabItem)
                        {
                            if (savControl.Sav.HasChanged)
                            {
                                MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    if (!SaveFile())
                                        return;
                                }
                                else if (result == MessageBoxResult.Cancel)
                                    return;
                            }

                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    };
                    tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                    {
                        if (e.ChangedButton == MouseButton.Middle)
                        {
                            if (e.Source is TabItem)
                            {
                                if (savControl.Sav.HasChanged)
                                {
                                    MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        if (!SaveFile())
                                            return;
                                    }
                                    else if (result == MessageBoxResult.Cancel)
                                        return;
                                }

                                TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                                if (tabControlParent != null)
                                    tabControlParent.Items.Remove(e.Source);
                            }
                        }
                    };
                }
                else if (file.GameType == Enums.GameType.BlackWhite)
                {
                    // BlackWhite saves get their own editor type. SaveFile and SaveFileAs tell the
                    // two editors apart by type when they call ReloadGUI.
                    SAVBWControl savBWControl = new SAVBWControl();
                    savBWControl.Sav = file;
                    grid.Children.Add(savBWControl);

                    tab.Tag = file;
                    tab.CloseTab += delegate(object sender, RoutedEventArgs e)
                    {
                        if (e.Source is TabItem)
                        {
                            if (savBWControl.Sav.HasChanged)
                            {
                                MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    if (!SaveFile())
                                        return;
                                }
                                else if (result == MessageBoxResult.Cancel)
                                    return;
                            }

                            TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                            if (tabControlParent != null)
                                tabControlParent.Items.Remove(e.Source);
                        }
                    };
                    tab.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                    {
                        if (e.ChangedButton == MouseButton.Middle)
                        {
                            if (e.Source is TabItem)
                            {
                                if (savBWControl.Sav.HasChanged)
                                {
                                    MessageBoxResult result = MessageBox.Show(this, "The contents of this file have been changed.\r\nWould you like to save it before closing?", "Close File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        if (!SaveFile())
                                            return;
                                    }
                                    else if (result == MessageBoxResult.Cancel)
                                        return;
                                }

                                TabControl tabControlParent = (e.Source as TabItem).Parent as TabControl;
                                if (tabControlParent != null)
                                    tabControlParent.Items.Remove(e.Source);
                            }
                        }
                    };
                }

                // Reached after either branch. An exception anywhere above skips the add, so a
                // save that fails to parse leaves no tab.
                this.tabControlMysteryGifts.Items.Add(tab);
                tab.Focus();
            }
            catch (Exception exception)
            {
                if (exception is FileSizeMismatchException)
                    MessageBox.Show(this, exception.Message + "\r\n\r\nInput file size: " + (exception as FileSizeMismatchException).FileSize_Formatted + "\r\nCorrect file size: " + (exception as FileSizeMismatchException).CorrectFileSize_Formatted, "Incorrect File Size", MessageBoxButton.OK, MessageBoxImage.Warning);
                else if (exception is FileMismatchException)
                    MessageBox.Show(this, exception.Message, "Incorrect File", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // CheckBox handles
        private void checkBoxEnableStyles_Checked(object sender, RoutedEventArgs e)
        {
            // Styles are switched by replacing the Source of the first merged resource dictionary.
            // The count check skips the swap when the application has no merged dictionaries, so
            // indexing never fails.
            if (Application.Current.Resources.MergedDictionaries.Count >= 1)
                Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Themes/Grovyle.xaml", UriKind.Relative);
        }
        private void checkBoxEnableStyles_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking points the same first dictionary back at Themes/Generic.xaml.
            if (Application.Current.Resources.MergedDictionaries.Count >= 1)
                Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Themes/Generic.xaml", UriKind.Relative);
        }

        private void checkBoxEnableAdvancedEditing_CheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        // Save Button
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // The result is discarded here; only the close handlers use it to decide whether a tab
            // may close.
            this.SaveFile();
        }
        /// <summary>
        /// Writes the selected tab's model back to its own file and returns true only when a write
        /// completed. For each type the order is: validate if the model has CheckSave, back up the
        /// old file if the backup box is checked, write, confirm, then clear the changed flag and
        /// reload the editor if asked. Any exception leaves the result false, which the close
        /// handlers treat as a reason to keep the tab open.
        /// </summary>
        private bool SaveFile()
        {
            bool ret = false;
            
            try
            {
                // The model comes from the selected tab's Tag. If it is none of the five types,
                // nothing is written and false is returned.
                object file = (this.tabControlMysteryGifts.SelectedItem as CloseableTabItem).Tag;
                if (file is SAV)
                {
                    SAV sav = file as SAV;
                    bool reload = false;
                    // CheckSave decides whether saving may go ahead and, through reload, whether
                    // the editor must refresh afterwards. When it returns false, nothing is
                    // written and the result stays false.
                    if (sav.CheckSave(out reload))
                    {
                        if (this.checkBoxBackupOldSaveFile.IsChecked == true)
                        {
                            // Backups never overwrite one another. The first goes to name.bak, and
                            // later ones take the first free name.bak0, name.bak1 and so on; with
                            // game.sav.bak and game.sav.bak0 present, the old file is copied to
                            // game.sav.bak1.
                            if (File.Exists(sav.FileName + ".bak"))
                            {
                                // The loop has no upper bound and stops at the first numbered name
                                // that does not exist yet.
                                for (int i = 0; ; i++)
                                {
                                    if (!File.Exists(sav.FileName + ".bak" + i))
                                    {
                                        File.Copy(sav.FileName, sav.FileName + ".bak" + i);
                                        break;
                                    }
                                }
                            }
                            else
                                File.Copy(sav.FileName, sav.FileName + ".bak", false);
                        }

                        // FixChecksum runs after CheckSave and the backup, right before RawData is
                        // written, so the written bytes are the ones it produced.
                        sav.FixChecksum();
                        File.WriteAllBytes(sav.FileName, sav.RawData);

                        MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                        // Clearing the changed flag only after a successful write stops the close
                        // prompt from asking again for this file.
                        sav.ResetChanged();
                        ret = true;
                        
                        if (reload)
                        {
                            // The editor is found through the ScrollViewer, Grid and first-child
                            // nesting the loaders build. A BlackWhite save holds SAVBWControl, and
                            // the other supported saves hold SAVControl.
                            UIElement savControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0];
                            if (savControl is SAVBWControl) (savControl as SAVBWControl).ReloadGUI(); else (savControl as SAVControl).ReloadGUI();
                        }
                    }
                }
                else if (file is PCD)
                {
                    PCD pcd = file as PCD;
                    // A PCD without a file name, such as one made with New, goes through
                    // SaveFileAs instead, and that method's result is returned.
                    if (String.IsNullOrEmpty(pcd.FileName))
                        return SaveFileAs();

                    // Same numbered-backup scheme as for saves. PCD and PGT have no CheckSave step
                    // and no changed flag reset in this method.
                    if (this.checkBoxBackupOldSaveFile.IsChecked == true)
                    {
                        if (File.Exists(pcd.FileName + ".bak"))
                        {
                            for (int i = 0; ; i++)
                            {
                                if (!File.Exists(pcd.FileName + ".bak" + i))
                                {
                                    File.Copy(pcd.FileName, pcd.FileName + ".bak" + i);
                                    break;
                                }
                            }
                        }
                        else
                            File.Copy(pcd.FileName, pcd.FileName + ".bak", false);
                    }

                    // The raw bytes are written as they are, with no checksum step for this type.
                    File.WriteAllBytes(pcd.FileName, pcd.RawData);

                    MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                    ret = true;
                }
                else if (file is PGT)
                {
                    PGT pgt = file as PGT;
                    if (String.IsNullOrEmpty(pgt.FileName))
                        return SaveFileAs();

                    if (this.checkBoxBackupOldSaveFile.IsChecked == true)
                    {
                        if (File.Exists(pgt.FileName + ".bak"))
                        {
                            for (int i = 0; ; i++)
                            {
                                if (!File.Exists(pgt.FileName + ".bak" + i))
                                {
                                    File.Copy(pgt.FileName, pgt.FileName + ".bak" + i);
                                    break;
                                }
                            }
                        }
                        else
                            File.Copy(pgt.FileName, pgt.FileName + ".bak", false);
                    }

                    // As for PCD, a successful write sets the result without touching any changed
                    // flag or reloading the editor.
                    File.WriteAllBytes(pgt.FileName, pgt.RawData);

                    MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                    ret = true;
                }
                else if (file is PGF)
                {
                    PGF pgf = file as PGF;
                    if (String.IsNullOrEmpty(pgf.FileName))
                        return SaveFileAs();

                    bool reload = false;
                    // PGF and PGA go through CheckSave like saves, but without a FixChecksum call
                    // before writing.
                    if (pgf.CheckSave(out reload))
                    {
                        if (this.checkBoxBackupOldSaveFile.IsChecked == true)
                        {
                            if (File.Exists(pgf.FileName + ".bak"))
                            {
                                for (int i = 0; ; i++)
                                {
                                    if (!File.Exists(pgf.FileName + ".bak" + i))
                                    {
                                        File.Copy(pgf.FileName, pgf.FileName + ".bak" + i);
                                        break;
                                    }
                                }
                            }
                            else
                                File.Copy(pgf.FileName, pgf.FileName + ".bak", false);
                        }

                        // PGF writes RawData, whereas the PGA branch below writes
                        // RawDataDecrypted.
                        File.WriteAllBytes(pgf.FileName, pgf.RawData);

                        MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                        pgf.ResetChanged();
                        ret = true;

                        if (reload)
                        {
                            // The PGF editor is taken from the grid's first child, matching the
                            // layout LoadNewPGF builds.
                            PGFControl pgfControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0] as PGFControl;
                            pgfControl.ReloadGUI();
                        }
                    }
                }
                else if (file is PGA)
                {
                    PGA pga = file as PGA;
                    if (String.IsNullOrEmpty(pga.FileName))
                        return SaveFileAs();

                    bool reload = false;
                    if (pga.CheckSave(out reload))
                    {
                        if (this.checkBoxBackupOldSaveFile.IsChecked == true)
                        {
                            if (File.Exists(pga.FileName + ".bak"))
                            {
                                for (int i = 0; ; i++)
                                {
                                    if (!File.Exists(pga.FileName + ".bak" + i))
                                    {
                                        File.Copy(pga.FileName, pga.FileName + ".bak" + i);
                                        break;
                                    }
                                }
                            }
                            else
                                File.Copy(pga.FileName, pga.FileName + ".bak", false);
                        }

                        // PGA is written from RawDataDecrypted rather than RawData, here and in
                        // SaveFileAs.
                        File.WriteAllBytes(pga.FileName, pga.RawDataDecrypted);

                        MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                        pga.ResetChanged();
                        ret = true;

                        if (reload)
                        {
                            PGAControl pgaControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0] as PGAControl;
                            pgaControl.ReloadGUI();
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // A read-only or locked file shows up as UnauthorizedAccessException, which gets a
                // short hint instead of the trace.
                MessageBox.Show(this, "Saving failed. Check if it's in use or read-only.", "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, "Saving failed. " + exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // ret turns true only after the write and the confirmation. Because the backup copy
            // comes first, an exception while copying means the file itself is not written either.
            return ret;
        }

        // Save as Button
        private void buttonSaveAs_Click(object sender, RoutedEventArgs e)
        {
            this.SaveFileAs();
        }
        /// <summary>
        /// Asks for a target path and writes the selected tab's model there, returning true only
        /// when a write completed; no backup copy is made. SAV, PGF and PGA still pass CheckSave
        /// after the dialog and reload the editor when asked. Cancelling the dialog returns false.
        /// </summary>
        private bool SaveFileAs()
        {
            bool ret = false;

            try
            {
                object file = (this.tabControlMysteryGifts.SelectedItem as CloseableTabItem).Tag;
                if (file is SAV)
                {
                    SAV sav = file as SAV;
                    SaveFileDialog sfd = new SaveFileDialog();
                    // Each branch's filter lists only the extensions of its own type.
                    sfd.Filter = "Pokémon Save File (*.sav, *.dsv, *.0, *.dat)|*.sav;*.dsv;*.0;*.dat";
                    if (sfd.ShowDialog() == true)
                    {
                        bool reload = false;
                        if (sav.CheckSave(out reload))
                        {
                            // As in SaveFile, the checksum is fixed right before the bytes are
                            // written.
                            sav.FixChecksum();
                            File.WriteAllBytes(sfd.FileName, sav.RawData);

                            MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                            ret = true;

                            if (reload)
                            {
                                // Same editor lookup and type test as in SaveFile, relying on the
                                // loaders' ScrollViewer and Grid nesting.
                                UIElement savControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0];
                                if (savControl is SAVBWControl) (savControl as SAVBWControl).ReloadGUI(); else (savControl as SAVControl).ReloadGUI();
                            }
                        }
                    }
                }
                else if (file is PCD)
                {
                    PCD pcd = file as PCD;
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Pokémon Wonder Card File (*.pcd)|*.pcd";
                    if (sfd.ShowDialog() == true)
                    {
                        // PCD and PGT are written as they are, with no CheckSave step.
                        File.WriteAllBytes(sfd.FileName, pcd.RawData);
                            
                        MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                        ret = true;
                    }
                }
                else if (file is PGT)
                {
                    PGT pgt = file as PGT;
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Pokémon Gift File (*.pgt)|*.pgt";
                    if (sfd.ShowDialog() == true)
                    {
                        File.WriteAllBytes(sfd.FileName, pgt.RawData);
                            
                        MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                        ret = true;
                    }
                }
                // Save PGF
                else if (file is PGF)
                {
                    PGF pgf = file as PGF;
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Pokémon Mystery Gift File for Black/White (*.pgf)|*.pgf";
                    if (sfd.ShowDialog() == true)
                    {
                        bool reload = false;
                        if (pgf.CheckSave(out reload))
                        {
                            // PGF is written from RawData once CheckSave allows it.
                            File.WriteAllBytes(sfd.FileName, pgf.RawData);
                            
                            MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                            ret = true;

                            if (reload)
                            {
                                PGFControl pgfControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0] as PGFControl;
                                pgfControl.ReloadGUI();
                            }
                        }
                    }
                }
                // Save PGA
                else if (file is PGA)
                {
                    PGA pga = file as PGA;
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Pokémon Mystery Gift Album for Black/White (*.pga)|*.pga";
                    if (sfd.ShowDialog() == true)
                    {
                        bool reload = false;
                        if (pga.CheckSave(out reload))
                        {
                            // PGA again uses RawDataDecrypted, matching SaveFile.
                            File.WriteAllBytes(sfd.FileName, pga.RawDataDecrypted);
                            
                            MessageBox.Show(this, "The file has been saved.", "File saved", MessageBoxButton.OK, MessageBoxImage.Information);

                            ret = true;

                            if (reload)
                            {
                                PGAControl pgaControl = ((this.tabControlMysteryGifts.SelectedContent as ScrollViewer).Content as Grid).Children[0] as PGAControl;
                                pgaControl.ReloadGUI();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Unlike SaveFile, every failure here, access errors included, shows the message
                // together with its stack trace.
                MessageBox.Show(this, exception.Message + "\r\n\r\nTrace:\r\n" + exception.StackTrace, "Error encountered!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
            return ret;
        }

        // AR Export Button
        private void buttonARExport_Click(object sender, RoutedEventArgs e)
        {
            // Builds the ARDSExport dialog from the selected model. The first argument takes PGTs
            // and the second PCDs, so a single PCD goes second with null first and a single PGT
            // goes the other way round. Single gifts pass Unknown for game type and country. PGF
            // and PGA never reach a branch because the selection handler keeps this button
            // disabled for them.
            object file = (this.tabControlMysteryGifts.SelectedItem as CloseableTabItem).Tag;
            if (file is PCD)
            {
                PCD pcd = (file as PCD);
                ARDSExport dialogARExport = new ARDSExport(null, new PCD[] { pcd }, Enums.GameType.Unknown, Enums.GameCountry.Unknown);
                dialogARExport.Owner = this;
                dialogARExport.ShowDialog();
            }
            else if (file is PGT)
            {
                PGT pgt = (file as PGT);
                ARDSExport dialogARExport = new ARDSExport(new PGT[] { pgt }, null, Enums.GameType.Unknown, Enums.GameCountry.Unknown);
                dialogARExport.Owner = this;
                dialogARExport.ShowDialog();
            }
            else if (file is SAV)
            {
                SAV sav = (file as SAV);
                // A save passes the PGTs and PCDs returned by GetPGTs and GetPCDs, together with
                // its own game type and country of origin.
                ARDSExport dialogARExport = new ARDSExport(sav.GetPGTs(), sav.GetPCDs(), sav.GameType, sav.CountryOrigin);
                dialogARExport.Owner = this;
                dialogARExport.ShowDialog();
            }
        }

        // File associations button
        private void buttonFileExt_Click(object sender, RoutedEventArgs e)
        {
            // The association dialog is modal and owned by this window. IsPortable disables this
            // button in portable mode, so only an installed copy opens it.
            ChangeFileExt dialogCFE = new ChangeFileExt();
            dialogCFE.Owner = this;
            dialogCFE.ShowDialog();
        }

        // Readme button
        private void buttonReadme_Click(object sender, RoutedEventArgs e)
        {
            // Readme.txt is looked up in the executable's folder, not the working directory, and
            // the path is handed to Process.Start. IsPortable hides this button in portable mode.
            ProcessStartInfo procInfo = new ProcessStartInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Readme.txt");

            Process proc = new Process();
            proc.StartInfo = procInfo;
            proc.Start();
        }
    }
}
