/*
 * Builds a report of which users are listed for which kind of device. After the window is first
 * rendered it reads each of six configuration files under the main window's cfg_path, skipping
 * those that do not exist. It collects user names into a case-insensitive sorted map and shows one
 * line per user, with a user count in the status label. The captions and status texts pass through
 * GetLanguageString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;


namespace USBSecure_V1._0
{
    public partial class ReportDlgBox : Window
    {
        public MainWindow mainWindowRef = Application.Current.MainWindow as MainWindow;

        public ReportDlgBox()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Title = this.GetLanguageString("Auswertung");
            ButtonSchliessen.Content = this.GetLanguageString("Schließen");
        }

        /// <summary>
        /// Lists every user of the six device files with the kinds of device whose file names
        /// the user. Users are found by the rules of MainWindow.Aktualisieren and matched without
        /// regard to case. Example: "anna: USB, CD/DVD, SD-Card".
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The two arrays are parallel: index i pairs a file with its device label. Their order
            // also sets the order of devices in each user's line.
            string[] dateien = { "usb.cfg", "cd.cfg", "floppy.cfg", "esata.cfg", "firewire.cfg", "sdcard.cfg" };
            string[] geraete = { "USB", "CD/DVD", "Diskette", "eSATA", "FireWire", "SD-Card" };
            // Keys compare without case, so "Anna" and "anna" share one entry, which keeps the
            // spelling seen first. Iteration comes out in sorted order.
            SortedDictionary<string, List<string>> benutzer = new SortedDictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);

            for (int i = 0; i < dateien.Length; i++)
            {
                string datei = mainWindowRef.cfg_path + "\\" + dateien[i];
                // A missing file is skipped without any message.
                if (!File.Exists(datei))
                {
                    continue;
                }
                LabelStatus.Content = this.GetLanguageString("Lese ") + datei;
                LabelStatus.Refresh();

                foreach (string line in File.ReadAllLines(datei, Encoding.Default))
                {
                    // Only spaces and tabs are trimmed from each line.
                    string name = line.Trim(' ', '\t');
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        continue;
                    }
                    if (dateien[i] == "usb.cfg")
                    {
                        // In usb.cfg only section headers count as users. Lines not starting with
                        // '[' are skipped, and so is "[allusers]" in any case.
                        if (name[0] != '[' || name.ToLower() == "[allusers]")
                        {
                            continue;
                        }
                        // Strips every leading and trailing bracket, so "[anna]" becomes "anna".
                        name = name.Trim('[', ']');
                    }
                    else if (name[0] == '#')
                    {
                        continue;
                    }

                    if (!benutzer.ContainsKey(name))
                    {
                        benutzer.Add(name, new List<string>());
                    }
                    // A device is listed once per user, even if the name appears several times or
                    // in other cases in one file.
                    if (!benutzer[name].Contains(geraete[i]))
                    {
                        benutzer[name].Add(geraete[i]);
                    }
                }
            }

            StringBuilder auswertung = new StringBuilder();
            foreach (KeyValuePair<string, List<string>> eintrag in benutzer)
            {
                auswertung.AppendLine(eintrag.Key + ": " + String.Join(", ", eintrag.Value));
            }
            TextBoxAuswertung.Text = auswertung.ToString();
            // Counts distinct names, compared without case.
            LabelStatus.Content = benutzer.Count + this.GetLanguageString(" Benutzer");
        }

        private void ButtonSchliessen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Same pattern as the other windows: German is returned as is, and unmatched text stays
        /// German.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string sTranslated = ToTranslate;
            if (mainWindowRef.USBSecure_Language == "german")
            {
                return ToTranslate;
            }
            if (ToTranslate == "Auswertung")
            {
                sTranslated = "Report";
            }
            if (ToTranslate == "Schließen")
            {
                sTranslated = "Close";
            }
            if (ToTranslate == "Lese ")
            {
                sTranslated = "Reading ";
            }
            if (ToTranslate == " Benutzer")
            {
                sTranslated = " user(s)";
            }
            return (sTranslated);
        }
    }
}
