/*
 * Lets the user write configuration text and put it in place of the main window's open file. The
 * constructor translates the captions and enables applying only for usb.cfg. The apply handler
 * asks for confirmation and checks the main window's in-use flag. It then backs the file up,
 * rewrites it at mainWindowRef.path, and has the main window reload and relabel itself. All state
 * it reads or changes lives on the main window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;


namespace USBSecure_V1._0
{
    public partial class CreateFileWindow : Window
    {
        /// <summary>
        /// Set by the field initializer before the constructor runs; it is null if the
        /// application's main window is not a MainWindow.
        /// </summary>
        public MainWindow mainWindowRef = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// The draft can only replace usb.cfg, so taking it over is enabled only while usb.cfg is
        /// the open file.
        /// </summary>
        public CreateFileWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Title = this.GetLanguageString("cfg-Datei erstellen");
            ButtonUebernehmen.Content = this.GetLanguageString("Übernehmen");
            ButtonSchliessen.Content = this.GetLanguageString("Schließen");

            ButtonUebernehmen.IsEnabled = MainWindow.cfg_file == "usb.cfg";
        }

        /// <summary>
        /// Writes the draft as the new usb.cfg the way a restore writes a backup: a safety copy
        /// first, and nothing while the file is in use.
        /// </summary>
        private void ButtonUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(this.GetLanguageString("Die aktuelle usb.cfg wird überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie den Text wirklich übernehmen?"), this.GetLanguageString("Übernehmen"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Answering No leaves the file untouched and the window open.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            if (mainWindowRef.file_in_use == false)
            {
                // The safety copy is made only when this flag is set, so without write permission
                // the overwrite goes ahead with no backup.
                if (mainWindowRef.serverHasWritePermission)
                {
                    mainWindowRef.FileCopy();
                }
                // sr is null when no usb.cfg existed yet.
                if (mainWindowRef.sr != null)
                {
                    // Closes the main window's reader on the file before the file is truncated and
                    // rewritten below.
                    mainWindowRef.sr.Close();
                }
                // FileMode.Create truncates an existing file or creates a new one. FileShare.Read
                // still lets others read it during the write.
                StreamWriter newSW = new StreamWriter(File.Open(mainWindowRef.path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default);
                // Line breaks are normalised. CR is dropped first, then each LF becomes
                // Environment.NewLine, so "a\r\nb" and "a\nb" are written the same way.
                newSW.Write(TextBoxcfgErstellen.Text.Replace("\r", "").Replace("\n", Environment.NewLine));
                newSW.Close();

                mainWindowRef.enable_buttons = true;
                // Aktualisieren must run before the label is built, because it refreshes
                // anzahl_benutzer, which the label shows.
                mainWindowRef.Aktualisieren();
                mainWindowRef.LabelDateiname.Content = "  " + mainWindowRef.anzahl_benutzer + this.GetLanguageString(" Benutzer   |   ") + mainWindowRef.path;

                MessageBox.Show(this.GetLanguageString("Datei erfolgreich übernommen."));
            }
            else
            {
                MessageBox.Show(this.GetLanguageString("Die Datei konnte nicht überschrieben werden, da sie\nvon einem anderen Benutzer verwendet wird."));
            }
            // Reached from both branches, so the window closes after success and after the in-use
            // message.
            Close();
        }

        /// <summary>
        /// Returns the German text unchanged when the language is german. Otherwise it looks for an
        /// exact match, spaces and line breaks included, and any text without a match is returned
        /// in German.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string sTranslated = ToTranslate;
            if (mainWindowRef.USBSecure_Language == "german")
            {
                return ToTranslate;
            }
            if (ToTranslate == "cfg-Datei erstellen")
            {
                sTranslated = "Create cfg file";
            }
            if (ToTranslate == "Übernehmen")
            {
                sTranslated = "Apply";
            }
            if (ToTranslate == "Schließen")
            {
                sTranslated = "Close";
            }
            if (ToTranslate == "Die aktuelle usb.cfg wird überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie den Text wirklich übernehmen?")
            {
                sTranslated = "The current usb.cfg will be overwritten. A backup will be created.\n\nWould you like to apply this text now?";
            }
            if (ToTranslate == " Benutzer   |   ")
            {
                sTranslated = " user(s)   |   ";
            }
            if (ToTranslate == "Datei erfolgreich übernommen.")
            {
                sTranslated = "File applied successfully.";
            }
            if (ToTranslate == "Die Datei konnte nicht überschrieben werden, da sie\nvon einem anderen Benutzer verwendet wird.")
            {
                sTranslated = "Failed: File is in use and couldn't be overwritten.";
            }
            return (sTranslated);
        }
    }
}
