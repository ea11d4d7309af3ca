/*
 * Lists the timestamped backups of the current configuration file and restores a chosen one over
 * the live file. ReadFiles scans the backup folder newest first and keeps only files whose names
 * start with the configuration name. For each file it takes a date from the name, a user count, a
 * line count and the saving user, and adds a RestoringFiles row that the list view shows.
 * Restoring reads the chosen backup and overwrites the main window's file through mainWindowRef,
 * which must be assigned before the user selects or restores anything. GetLanguageString turns the
 * German UI texts into English when the main window is not set to German.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Text.RegularExpressions;



namespace USBSecure_V1._0
{
    using System.Collections.ObjectModel;

    public partial class RestoreFile : Window
    {
        /// <summary>
        /// Assigned by the caller after construction; the restore, editor and selection handlers
        /// read it without a null check.
        /// </summary>
        public MainWindow mainWindowRef;
        /// <summary>
        /// Backup folder passed to the constructor, kept so that ReadFiles can rescan it when the
        /// checkbox changes.
        /// </summary>
        private string _restorePath = "";
        
        public RestoreFile(string BackupPath)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Every caption goes through GetLanguageString, so the German literals here must match
            // its lookup keys exactly.
            this.Title = this.GetLanguageString("Wiederherstellung einer Vorgängerversion");
            CheckBoxAll.Content = this.GetLanguageString("Alle Backups anzeigen");
            ButtonRestore.Content = this.GetLanguageString("Wiederherstellen...");
            ButtonClose.Content = this.GetLanguageString("Abbrechen");
            ButtonEditor.Content = this.GetLanguageString("Im Editor");
            GridViewColumnName.Header = this.GetLanguageString("Dateiname");
            GridViewColumnDate.Header = this.GetLanguageString("Datum");
            GridViewColumnUser.Header = this.GetLanguageString("Benutzer");
            GridViewColumnLines.Header = this.GetLanguageString("Zeilen");
            GridViewColumnSavedBy.Header = this.GetLanguageString("gespeichert von");
            
            this._restorePath = BackupPath;
            LabelBackupPath.Content = BackupPath;
            
            // The collection must exist before ReadFiles runs, because ReadFiles adds to it and
            // reads its count.
            _FilesToRestore = new ObservableCollection<RestoringFiles>();
            
            ReadFiles(_restorePath);
            if (_FilesToRestore.Count == 0)
            {
                MessageBox.Show(this.GetLanguageString("Keine Dateien zum Wiederherstellen gefunden."));
            }
            // Restore and editor stay disabled until ListViewChoice_SelectionChanged runs, so
            // nothing can act before a row is picked.
            ListViewChoice.ItemsSource = this._FilesToRestore;
            
            
            ButtonRestore.IsEnabled = false;
            ButtonEditor.IsEnabled = false;
        }

        /// <summary>
        /// Fills _FilesToRestore from the .cfg files in path. Unless CheckBoxAll is checked, it
        /// stops once 15 rows are collected. A missing folder gives an empty list and a message.
        /// </summary>
        private void ReadFiles(string path)
        {
            if (Directory.Exists(path))
            {
                // Newest first by creation time, so the 15-row limit keeps the most recent
                // backups.
                foreach (System.IO.FileInfo fi in Directory.GetFiles(path, "*.cfg").Select(fn => new System.IO.FileInfo(fn)).OrderByDescending(f => f.CreationTime))
                {
                    string sFullPath = fi.ToString();

                    
                    string sDate = "";
                    int anzUsers = 0;
                    int anzZeilen = 0;

                    string sFileName = System.IO.Path.GetFileName(sFullPath);
                    // Takes the configuration name without its extension, in lower case, to match
                    // backup names against it. If the name has no dot, or starts with one, the
                    // prefix stays empty, and every .cfg file then passes the StartsWith test.
                    int index = MainWindow.cfg_file.LastIndexOf('.');
                    string sStrippedConfigName = "";
                    if (index > 0)
                    {
                        sStrippedConfigName = MainWindow.cfg_file.Substring(0, index).ToLower();
                    }

                    if (sFileName.ToLower().StartsWith(sStrippedConfigName))
                    {
                        // The timestamp is taken from the file name rather than from the file
                        // system. A name part NN-NN-NNNN_NN-NN-NN is split at '_' into NN.NN.NNNN
                        // and NN:NN:NN. Without a match, the date column stays empty.
                        Regex rgx = new Regex(@"\d{2}-\d{2}-\d{4}_\d{2}-\d{2}-\d{2}");
                        Match m = rgx.Match(sFileName);
                        if (m.Success)
                        {
                            index = m.Value.IndexOf('_');
                            if (index > 0)
                            {
                                string sDatum = m.Value.Substring(0, index).Replace('-', '.');
                                string sUhrzeit = m.Value.Substring(index + 1).Replace('-', ':');
                                sDate = sDatum + " " + sUhrzeit;
                            }
                        }
                    
                        foreach (string line in File.ReadAllLines(sFullPath))
                        {
                            // For usb.cfg, the user count is the number of bracketed section
                            // headers other than [allusers].
                            if (MainWindow.cfg_file.ToLower() == "usb.cfg" &&
                                line.Trim().StartsWith("[") && line.Trim().EndsWith("]") &&
                                !line.Trim().ToLower().Contains("[allusers]"))
                            {
                                anzUsers++;
                            }
                            // A line counts only if it is not blank and not a '#' remark line; a
                            // line with a trailing '#' remark counts.
                            if (!string.IsNullOrWhiteSpace(line)
                                && !line.Trim().StartsWith("#"))
                            {
                                anzZeilen++;
                                // For any other configuration name, each counted line also counts
                                // as a user, so both columns hold the same number.
                                if (MainWindow.cfg_file != "usb.cfg")
                                {
                                    anzUsers++;
                                }
                            }
                        }
                         
                        // Dateiname holds the live configuration name for every row, while
                        // DateinameGanz holds the backup file name that restore and editor open.
                        _FilesToRestore.Add(new RestoringFiles()
                        {
                            Dateiname = MainWindow.cfg_file,
                            DateinameGanz = sFileName,
                            Datum = sDate,
                            AnzBenutzer = anzUsers.ToString(),
                            AnzZeilen = anzZeilen.ToString(),
                            SavedByUser = this.GetSavedUserFromFile(sFullPath)
                        });
                    }
                    // This check runs after every file, even one skipped for its name. Only added
                    // rows count toward the limit of 15.
                    if (_FilesToRestore.Count >= 15 && CheckBoxAll.IsChecked == false)
                    {
                        break;
                    }
                }
            }
            else
            {
                MessageBox.Show(this.GetLanguageString("Kein Backup-Order gefunden."));
            }
        }

        

        /// <summary>
        /// Restores the selected backup over the live configuration after a Yes/No confirmation.
        /// The window closes after a read failure, a success or an in-use refusal, but not after No
        /// or with nothing selected.
        /// </summary>
        private void ButtonRestore_Click(object sender, RoutedEventArgs e)
        {
            RestoringFiles myFile = (RestoringFiles)ListViewChoice.SelectedItem;
            if (myFile == null)
            {
                return;
            }

            MessageBoxResult result = MessageBox.Show(this.GetLanguageString("Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?"), this.GetLanguageString("Wiederherstellen"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                return;
            }
            
            string sDateiname = myFile.DateinameGanz;
            string sContent = "";
            try
            {
                // The backup is read whole into memory with the system default encoding. The same
                // encoding is used when writing, so the bytes keep their meaning.
                using (StreamReader sr = new StreamReader(_restorePath + "\\" + sDateiname, Encoding.Default))
                {
                    sContent = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // A read failure stops here, before the main window's file or reader is touched.
                MessageBox.Show(this.GetLanguageString("Datei konnte nicht gelesen werden:\n") + ex.Message);
                Close();
                return;
            }

            // The live file is only overwritten when the main window does not report it as in use.
            if (mainWindowRef.file_in_use == false)
            {
                // FileCopy is only called when the server has write permission; otherwise the
                // overwrite goes ahead without it.
                if (mainWindowRef.serverHasWritePermission)
                {
                    mainWindowRef.FileCopy();
                }
                string sMainPath = mainWindowRef.path;
                // The main window's reader on the file is closed before the file is opened with
                // FileMode.Create. That mode empties the file and rewrites it with the backup
                // content.
                mainWindowRef.sr.Close();
                StreamWriter newSW = new StreamWriter(File.Open(sMainPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default);
                newSW.Write(sContent);
                newSW.Close();

                mainWindowRef.enable_buttons = true;
                // Aktualisieren reloads the main window from the rewritten file. The label is
                // built afterwards, so anzahl_benutzer reflects the restored content.
                mainWindowRef.Aktualisieren();
                mainWindowRef.LabelDateiname.Content = "  " + mainWindowRef.anzahl_benutzer + this.GetLanguageString(" Benutzer   |   ") + mainWindowRef.path;

                MessageBox.Show(this.GetLanguageString("Datei erfolgreich wiederhergestellt."));
            }
            else
            {
                MessageBox.Show(this.GetLanguageString("Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird."));
            }
            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Any selection change enables restore. The editor button is enabled only when the server
        /// has write permission.
        /// </summary>
        private void ListViewChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ButtonRestore.IsEnabled = true;
            if (mainWindowRef.serverHasWritePermission)
            {
                ButtonEditor.IsEnabled = true;
            }
        }


        /// <summary>
        /// The list view is bound to this collection. CheckBoxChanged clears and refills it in
        /// place.
        /// </summary>
        private ObservableCollection<RestoringFiles> _FilesToRestore;
        
        

        private string GetSavedUserFromFile(string in_file)
        {
            string sUser = "";
            int id = in_file.LastIndexOf("\\");
            if (id > -1)
            {
                sUser = in_file.Substring(id);
                id = sUser.IndexOf("_");
                if (id > -1)
                {
                    sUser = sUser.Substring(id + 1);
                    id = sUser.IndexOf("_");
                    if (id > -1)
                    {
                        sUser = sUser.Substring(0, id);
                    }
                }
            }
            return sUser;
        }
        
        /// <summary>
        /// Opens the selected backup in Notepad, passing the path in quotes so spaces in it
        /// survive.
        /// </summary>
        private void ButtonEditor_Click(object sender, RoutedEventArgs e)
        {
            string sConfigPath = "";
            RestoringFiles myFile = (RestoringFiles)ListViewChoice.SelectedItem;
            if (myFile == null)
            {
                return;
            }

            string sDateiname = myFile.DateinameGanz;
            try
            {
                // The folder is built as the Backup subfolder next to the main window's file, not
                // from _restorePath. If that path has no backslash, the folder prefix stays empty.
                int id = mainWindowRef.path.LastIndexOf("\\");
                if (id > -1)
                {
                    sConfigPath = mainWindowRef.path.Substring(0, id);
                }
            }
            catch (Exception)
            {
            }

            if (File.Exists(sConfigPath + "\\Backup\\" + sDateiname))
            {
                Process.Start("notepad.exe", "\"" + sConfigPath + "\\Backup\\" + sDateiname + "\"");
            }
            else
            {
                MessageBox.Show(this.GetLanguageString("Datei nicht vorhanden."));
            }
        }

        /// <summary>
        /// Returns the text unchanged for the German setting. Otherwise it returns the fixed
        /// English text for an exact match, or the input itself when no entry matches. Keys must
        /// equal the callers' literals character for character, including spaces, '\n' and trailing
        /// dots.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string sTranslated = ToTranslate;
            if (((MainWindow)App.Current.MainWindow).USBSecure_Language == "german")
            {
                return ToTranslate;
            }
            else
            {
                if (ToTranslate == "Alle Backups anzeigen")
                {
                    sTranslated = "Show all backups";
                    return (sTranslated);
                }
                if (ToTranslate == "Wiederherstellung einer Vorgängerversion")
                {
                    sTranslated = "Restore";
                    return (sTranslated);
                }
                if (ToTranslate == "Wiederherstellen...")
                {
                    sTranslated = "Restore now...";
                    return (sTranslated);
                }
                if (ToTranslate == "Abbrechen")
                {
                    sTranslated = "Cancel";
                    return (sTranslated);
                }
                if (ToTranslate == "Im Editor")
                {
                    sTranslated = "With editor";
                    return (sTranslated);
                }
                if (ToTranslate == "Dateiname")
                {
                    sTranslated = "Name";
                    return (sTranslated);
                }
                if (ToTranslate == "Datum")
                {
                    sTranslated = "Date";
                    return (sTranslated);
                }
                if (ToTranslate == "Benutzer")
                {
                    sTranslated = "Users";
                    return (sTranslated);
                }
                if (ToTranslate == "Zeilen")
                {
                    sTranslated = "Lines";
                    return (sTranslated);
                }
                if (ToTranslate == "gespeichert von")
                {
                    sTranslated = "Saved by";
                    return (sTranslated);
                }

                if (ToTranslate == "Keine Dateien zum Wiederherstellen gefunden.")
                {
                    sTranslated = "No files found for restore.";
                    return (sTranslated);
                }
                if (ToTranslate == "Kein Backup-Order gefunden.")
                {
                    sTranslated = "No backup folder found.";
                    return (sTranslated);
                }
                if (ToTranslate == "Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?")
                {
                    sTranslated = "By restoring a previous version the current configuration will be overwritten. A backup will be created.\n\nWould you like to restore this file now?";
                    return (sTranslated);
                }
                if (ToTranslate == "Wiederherstellen")
                {
                    sTranslated = "Restore";
                    return (sTranslated);
                }
                if (ToTranslate == "Datei konnte nicht gelesen werden:\n")
                {
                    sTranslated = "File couldn't be read:\n";
                    return (sTranslated);
                }
                if (ToTranslate == " Benutzer   |   ")
                {
                    sTranslated = " user(s)   |   ";
                    return (sTranslated);
                }
                if (ToTranslate == "Datei erfolgreich wiederhergestellt.")
                {
                    sTranslated = "Restore successful.";
                    return (sTranslated);
                }
                if (ToTranslate == "Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird.")
                {
                    sTranslated = "Failed: File is in use and couldn't be restored.";
                    return (sTranslated);
                }
                if (ToTranslate == "Datei nicht vorhanden.")
                {
                    sTranslated = "File not found.";
                    return (sTranslated);
                }
                
                if (ToTranslate == "")
                {
                    sTranslated = "";
                    return (sTranslated);
                }
                if (ToTranslate == "")
                {
                    sTranslated = "";
                    return (sTranslated);
                }
                if (ToTranslate == "")
                {
                    sTranslated = "";
                    return (sTranslated);
                }
            }
            return (sTranslated);
        }

        /// <summary>
        /// Rescans the folder from scratch, so checking the box lifts the 15-row limit and
        /// unchecking it restores the limit.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            this._FilesToRestore.Clear();
            ReadFiles(_restorePath);
            if (_FilesToRestore.Count == 0)
            {
                MessageBox.Show(this.GetLanguageString("Keine Dateien zum Wiederherstellen gefunden."));
            }
            ListViewChoice.ItemsSource = this._FilesToRestore;
        }
    }

    /// <summary>
    /// One row of the backup list. Every field is a preformatted string for display, so the counts
    /// are not available as numbers.
    /// </summary>
    internal class RestoringFiles
    {
        public string Dateiname { get; set; }
        public string DateinameGanz { get; set; }
        public string Datum { get; set; }
        public string AnzBenutzer { get; set; }
        public string AnzZeilen { get; set; }
        public string SavedByUser { get; set; }
    }
}
