/*
 * Edits per-device permission files (usb.cfg, cd.cfg, floppy.cfg, esata.cfg, firewire.cfg,
 * sdcard.cfg) found on a server share named in an ini file or next to the program. The constructor
 * resolves the path and writes an in-use flag file. Window_ContentRendered then tests whether the
 * file can be written and calls Aktualisieren, which splits the file into per-user blocks held in
 * the parallel collections name and textblock. SortUsers turns these into sortednames and
 * sortedtextblock, which feed the list, and selection changes copy text-box edits back into them.
 * Saving runs ConfigSpeichern, DataChange, TextSpeichern and Aktualisieren in that order.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using System.Text;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace USBSecure_V1._0
{
    public partial class MainWindow : Window
    {
        // formspecific global variables
        string version = "4.0.0.50";


        // object declaration
        private string text;
        /// <summary>
        /// Holds one entry per file line, filled by the first pass in Aktualisieren. anzahlzeilen
        /// is the line count taken from a separate File.ReadAllLines, and it bounds both passes.
        /// </summary>
        private string[] gesamttext;
        private int anzahlzeilen;
        /// <summary>
        /// Full path of the file now open. FindFilecfg overwrites it on each call, including the
        /// calls made from FileCopy and RestoreOldVersion. The relative start value is replaced in
        /// the constructor.
        /// </summary>
        public string path = "usb.cfg";
        /// <summary>
        /// Aktualisieren opens fs and sr on path with FileShare.Read and leaves them open after
        /// loading. TextSpeichern, ConfigSpeichern and the Show*Cfg switches close sr before the
        /// file is written or probed again.
        /// </summary>
        public FileStream fs;
        public StreamReader sr;
        /// <summary>
        /// name[i] is the header that owns textblock[i]. After Aktualisieren, entry 0 is cfg_file
        /// paired with the rebuilt whole-file text, and for usb.cfg entry 1 is expected to be the
        /// AllUsers block.
        /// </summary>
        public ObservableCollection<string> name;
        public ObservableCollection<string> textblock;
        /// <summary>
        /// Filled by SearchUser with the hits of the current search term, in the same order. While
        /// textbox_sucht is true, list indices point into these collections and not into the sorted
        /// ones.
        /// </summary>
        StringCollection searched_textblock;
        StringCollection searched_names;
        /// <summary>
        /// Lines that come before the first name line. They are put back in front of the blocks
        /// whenever the whole text is rebuilt or saved.
        /// </summary>
        public string anfang_text;
        /// <summary>
        /// Built by SortUsers. ListBoxWahl is bound to sortednames, so outside a search a list
        /// index is also an index into sortedtextblock.
        /// </summary>
        public ObservableCollection<string> sortednames;
        public ObservableCollection<string> sortedtextblock;
        /// <summary>
        /// Name of the device file shown. It selects the parsing rules: usb.cfg uses "[name]"
        /// header lines and an AllUsers block at index 1, and the other files treat every non-blank
        /// line that does not start with '#' as a name.
        /// </summary>
        public static string cfg_file = "usb.cfg";
        /// <summary>
        /// Starts as the full path of the entry assembly. The constructor cuts it down to the
        /// folder, which is then the base for local lookups.
        /// </summary>
        public static string exe_path = System.Reflection.Assembly.GetEntryAssembly().Location;
        string leerzeilenende;
        /// <summary>
        /// List index last shown in the text box. The selection handler uses it to write the old
        /// text back, and ConfigSpeichern uses it to reselect after saving.
        /// </summary>
        int altindex;
        /// <summary>
        /// Aktualisieren sets this to false so the first selection after a reload does not write
        /// stale text back. The handler sets it to true again.
        /// </summary>
        bool lstWahl_index_change;
        /// <summary>
        /// Text that was in the text box just before the selection changed, and so the text that
        /// may need writing back.
        /// </summary>
        string TB_alttext = "";
        /// <summary>
        /// Stored text of the search hit being selected. TextSpeichern uses it to find the matching
        /// block when it saves during a search.
        /// </summary>
        string TB_Text_before_Searching = "";
        /// <summary>
        /// True while a non-empty search term filters the list. Aktualisieren resets it, and the
        /// selection handler clears it when the search box is empty.
        /// </summary>
        public bool textbox_sucht;
        /// <summary>
        /// Set on add or delete. Together with the two count fields, it drives the wording of the
        /// save prompts in DataChange and CheckUserChange.
        /// </summary>
        bool user_deleted = false;
        public bool user_added = false;
        public bool file_changed;
        /// <summary>
        /// While true, FindFilecfg checks that the server share is reachable and writable. It is
        /// cleared after the first lookup that has a server.
        /// </summary>
        private bool first_time = true;
        public bool file_in_use;
        /// <summary>
        /// False after a search with no hits. While false, the selection handler writes nothing
        /// back, and ConfigSpeichern clears the search box before saving.
        /// </summary>
        bool benutzer_gefunden = true;
        string gl_domain = "";              // Domain des PC
        int selected_index;
        /// <summary>
        /// Folder of the configuration file. The in-use flag files are created and listed here.
        /// </summary>
        public string cfg_path = "";
        int deleted_users_count;
        public int added_users_count;

        /// <summary>
        /// Server name read from the "server" line of the ini file. An empty value means only local
        /// paths are used.
        /// </summary>
        public string server = "";
        public int anzahl_benutzer;
        /// <summary>
        /// Requested state of the editing controls. It takes effect only when ChangeButtonStatus
        /// runs.
        /// </summary>
        public bool enable_buttons = true;
        /// <summary>
        /// One-shot switch. When set, DataChange returns "noChange" without prompting and clears it
        /// again.
        /// </summary>
        bool saveWithoutAsking;
        bool showUsbFullAccess;
        bool showPowerUser;
        /// <summary>
        /// gl_TextHasChanged is set when the user types and shows as a bold Save button.
        /// gl_TextChangeDontFire stops programmatic reloads from setting it.
        /// </summary>
        public bool gl_TextHasChanged;
        public bool gl_TextChangeDontFire;
        public bool gl_TextHasChangedforSearch;
        /// <summary>
        /// Last answer from DataChange: "yes", "no", "cancel" or "noChange". FindFilecfg also reads
        /// it to decide which file name to resolve.
        /// </summary>
        string changeResult = "";
        private RoutedCommand cmndSettingsCtrlS = new RoutedCommand();
        private RoutedCommand cmndSettingsCtrlF = new RoutedCommand();
        public string USBSecure_Language;
        /// <summary>
        /// Set by the Show*Cfg methods while a file switch is under way. It keeps TextSpeichern
        /// from replacing textblock with sortedtextblock during that save.
        /// </summary>
        bool otherFileSelected;
        /// <summary>
        /// Caret position in the text box, which is public for the search window. It is refreshed
        /// on typing and on mouse clicks.
        /// </summary>
        public int textBoxAusgabeCursorStartPos;
        /// <summary>
        /// Set only while a Ctrl+S save runs, so that the reload does not mark the text as changed.
        /// </summary>
        bool savedWithCtrlS;



        SearchTextWindow searchWindow;
        string wholeText = "";
        /// <summary>
        /// Path of this session's own flag file in cfg_path. The closing handler deletes it.
        /// </summary>
        string fileInUsePath = "";
        /// <summary>
        /// Becomes "yes" once the user chooses local files because the share cannot be reached.
        /// Later FindFilecfg calls then keep resolving locally.
        /// </summary>
        string questionResult = "";
        // eigene GLOBALE Variablen
        private string cfg_file_active = "usb.cfg";
        /// <summary>
        /// Cleared when FindFilecfg fails to create a test folder on the share. While false, no
        /// backups or flag files are written and editing stays disabled.
        /// </summary>
        public bool serverHasWritePermission = true;
        /// <summary>
        /// Share folder that is appended to the server name when building the paths of the
        /// configuration files.
        /// </summary>
        string freigabeOrdner = "Devices$";
        public string own_hostname = "";
        /// <summary>
        /// Name of the user whose block was saved. ConfigSpeichern uses it to reselect that user
        /// after the reload changes the order.
        /// </summary>
        string ausgewählter_benutzer="";
        public string textBoxSearchText="";
        

        /// <summary>
        /// Sets up the window only: it translates the labels, resolves the file path, writes the
        /// flag file and shows a waiting text. The file itself is read later by
        /// Window_ContentRendered.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Standardsprache ermitteln
            GetOsDefaultLanguage();
            
            // Domain des aktiven pc auslesen
            gl_domain = Environment.UserDomainName;
            // Interface übersetzen
            MenuItemFile.Header = GetLanguageString("_Datei");
            MenuItemRestore.Header = GetLanguageString("_Restore einer Vorgängerversion...");
            MenuItemBeenden.Header = GetLanguageString("_Beenden");
            MenuItemEdit.Header = GetLanguageString("_Bearbeiten");
            MenuItemOpenCopy.Header = GetLanguageString("_Kopie im Editor öffnen");
            MenuItemPowerUser.Header = GetLanguageString("_PowerUser auflisten");
            MenuItemFullAccess.Header = GetLanguageString("_Benutzer mit USB-Vollzugriff auflisten");
            MenuItemSearch.Header = GetLanguageString("_Suchen...                    STRG-F");
            MenuItemHelp.Header = GetLanguageString("_Hilfe");
            MenuItemShowHelp.Header = GetLanguageString("_Hilfe anzeigen");
            MenuItemAbout.Header = GetLanguageString("_Über USBSecure Professional...");
            MenuItemEvaluation.Header = GetLanguageString("_Auswertung starten...");
            MenuItemCfgDateiErstellen.Header = GetLanguageString("_cfg-Datei erstellen...");
            ButtonSpeichern.Content = GetLanguageString("Speichern");
            LabelWarning.Content = GetLanguageString("Datei enthält keinen AllUsers-Bereich");
            ImageUSB.ToolTip = GetLanguageString("USB-Berechtigungen anzeigen");
            ImageUSBActive.ToolTip = GetLanguageString("USB-Berechtigungen anzeigen");
            ImageCD.ToolTip= GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageCDActive.ToolTip = GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageFloppy.ToolTip = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageFloppyActive.ToolTip = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageEsata.ToolTip = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageEsataActive.ToolTip = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageFireWire.ToolTip = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageFireWireActive.ToolTip = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageSdCard.ToolTip = GetLanguageString("SD-Card-Berechtigungen anzeigen");
            ImageSdCardActive.ToolTip = GetLanguageString("SD-Card-Berechtigungen anzeigen");
            ImageApply.ToolTip = GetLanguageString("Auf Computer anwenden");
            ImageRestore.ToolTip= GetLanguageString("Eine Vorgängerversion dieser Datei wiederherstellen");
            ImageEditor.ToolTip = GetLanguageString("Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...");
            ImageNewUser.ToolTip = GetLanguageString("Neuer Benutzer");
            ImageDeleteUser.ToolTip = GetLanguageString("Benutzer löschen");
            LabelSearch.Content = GetLanguageString("Suche...");

            enable_buttons = false;
            ChangeButtonStatus();

            // Removes the file name from the assembly path. Example: "C:\Tools\admin.exe" becomes
            // "C:\Tools".
            int find_slash = exe_path.LastIndexOf("\\");
            if (find_slash > -1)
            {
                exe_path = exe_path.Substring(0, find_slash);
            }

            // Konfigurationsdatei suchen
            path = exe_path + "\\" + "usb.cfg";             // Beispielpfad: \\server\Freigabe$\usb.cfg  ...
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "usb.cfg");             // Beispielpfad: \\server\Freigabe$\usb.cfg  ...

            if (path != exe_path)
            {
                int find_slash_last = path.LastIndexOf("\\");
                if (find_slash_last > -1)
                {
                    cfg_path = path.Substring(0, find_slash_last);
                }
            }
            else
            {
                cfg_path = exe_path;
            }
            // Fills the computer-name combo box from the history file written by
            // ImageApply_MouseUp.
            Read_ComboBoxHistory();
            own_hostname = Environment.GetEnvironmentVariable("COMPUTERNAME");

            if (serverHasWritePermission)
            {
                // The name encodes user and host, for example "USBSecure-InUse---<user>
                // (<host>).flag". FileInUse later reads the part after "---" to show who has the
                // file open.
                fileInUsePath = cfg_path + "\\" + "USBSecure-InUse---" + Environment.UserName +" (" +own_hostname+ ").flag";
                // Flagdatei erstellen, um anzuzeigen dass die Konfigurationsdatei editiert wird.            
                try
                {
                    // Opening with append false creates an empty file or empties an existing one.
                    // Any failure is ignored and editing goes on without the flag.
                    StreamWriter fileInUse_flag = new StreamWriter(fileInUsePath, false, Encoding.Default);
                    fileInUse_flag.Close();
                }
                catch (Exception) { }
            }
         

            // Only the USB highlight is left for Aktualisieren to show, because usb.cfg is the
            // file loaded first.
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
            TextBoxAusgabe.Foreground = Brushes.Blue;
            LabelWarning.Visibility = Visibility.Hidden;


            // Mouse input stays blocked until the background load in Window_ContentRendered sets
            // this back to true.
            this.IsHitTestVisible = false;
            LabelDateiname.Content = GetLanguageString("  Ermittle Dateipfad...");
            TextBoxAusgabe.Text = GetLanguageString("\nSuche nach USBSecure Konfigurationsdateien...");
            TextBoxAusgabe.TextAlignment = TextAlignment.Center;

            // Menutastenkombis
            cmndSettingsCtrlS.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
            // Ctrl+S and Ctrl+F are bound as window commands, so they work whichever control has
            // focus.
            CommandBindings.Add(new CommandBinding(cmndSettingsCtrlS, Shortcut_ClickCtrlS));

            cmndSettingsCtrlF.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(cmndSettingsCtrlF, Shortcut_ClickCtrlF));
        }

        /// <summary>
        /// Opens the search window only when the Search menu item is enabled, which follows
        /// enable_buttons through ChangeButtonStatus.
        /// </summary>
        private void Shortcut_ClickCtrlF(object sender, ExecutedRoutedEventArgs e)
        {
            if (MenuItemSearch.IsEnabled)
            {
                OpenSearchWindow();
            }
        }

        /// <summary>
        /// Copies enable_buttons onto the editing controls and makes the text box read-only when it
        /// is false. Callers set enable_buttons first and then call this.
        /// </summary>
        public void ChangeButtonStatus()
        {
            if (enable_buttons)
            {
                ButtonSpeichern.IsEnabled = true;
                ImageNewUser.IsEnabled = true;
                ImageDeleteUser.IsEnabled = true;
                ImageRestore.IsEnabled = true;
                ImageEditor.IsEnabled = true;
                MenuItemOpenCopy.IsEnabled = true;
                MenuItemRestore.IsEnabled = true;
                MenuItemSearch.IsEnabled = true;
                TextBoxAusgabe.IsReadOnly = false;
            }
            else
            {
                ButtonSpeichern.IsEnabled = false;
                ImageNewUser.IsEnabled = false;
                ImageDeleteUser.IsEnabled = false;
                ImageRestore.IsEnabled = false;
                ImageEditor.IsEnabled = false;
                MenuItemOpenCopy.IsEnabled = false;
                MenuItemRestore.IsEnabled = false;
                MenuItemSearch.IsEnabled = false;
                TextBoxAusgabe.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Reloads the file at path and rebuilds name and textblock from scratch. It resets every
        /// edit and search flag, reads the lines, groups them into blocks that each begin at a name
        /// line, and rebuilds the whole text as entry 0. It then sorts, selects entry 0, sets the
        /// AllUsers warning and shows the user count. If the file is missing, FileExist shows the
        /// error text and parsing is skipped. Any exception is shown in a message box.
        /// </summary>
        public void Aktualisieren()
        {
            // globale Variablen neu belegen!
            TextBoxAusgabe.Foreground = Brushes.Black;
            string curLine;
            bool end = false;
            anfang_text = "";
            user_added = false;
            user_deleted = false;
            file_changed = true;
            selected_index = 0;
            anzahl_benutzer = 0;
            added_users_count = 0;
            deleted_users_count = 0;
            showUsbFullAccess = false;
            showPowerUser = false;
            otherFileSelected = false;
            TextBoxSuche.Text = "";
            textbox_sucht = false;

            try
            {
                name = new ObservableCollection<string>();
                textblock = new ObservableCollection<string>();
                if (FileExist())
                {
                    // The reader stays open after this method returns and is closed before any
                    // write. FileShare.Read lets other programs read the file at the same time.
                    fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read); // FileAccess.Read
                    sr = new StreamReader(fs, Encoding.Default);

                    // Textzeile in Array einlesen
                    anzahlzeilen = File.ReadAllLines(path).Length;

                    // wenn Datei anzahlzeilen == 0
                    if (anzahlzeilen == 0)
                    {
                        TextBoxAusgabe.Text = GetLanguageString("Datei enthält keinen Text");
                        enable_buttons = false;
                        ListBoxWahl.ItemsSource = null;

                        ChangeButtonStatus();
                        ImageRestore.IsEnabled = true;
                        LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Benutzer   |   ") + path;
                        return;
                    }

                    // When the share is read-only, editing stays off even though the file loads.
                    if (!serverHasWritePermission)                 // wenn Server read-only ist setze enabled on false (bearbeiten verboten)
                    {
                        enable_buttons = false;
                    }


                    ChangeButtonStatus();

                    // gesamttext[e] ist der gesamte Inhalt der Datei, text (global) speichert den Textblock zwischen 2 Namen, name ist der Eigentümer des Textblocks

                    // gesamtext muss einmal komplett eingelesen werden um das ListBox-Array zu erhalten

                    gesamttext = new string[anzahlzeilen];
                    // wholeText gets the full content, and resetting the stream position lets the
                    // line loop below start again from the top.
                    wholeText = sr.ReadToEnd();
                    sr.BaseStream.Position = 0;

                    for (int x = 0; x < anzahlzeilen; x++)
                    {
                        // Each line is stored in gesamttext and used by the grouping pass that
                        // follows.
                        gesamttext[x] = sr.ReadLine();
                        if (gesamttext[x].Contains('[') && gesamttext[x].Contains(']'))
                        {
                            if (x > 0 && gesamttext[x - 1] != "")
                            {
                                text += "\n";
                            }
                        }
                        text += gesamttext[x] + "\n";
                    }
                    text = "";

                    // Fortsetzen der Bearbeitung des bereits eingelesenen Textes in gesamttext-Array

                    int count = 0;
                    // Example for usb.cfg with the lines "# head", "[AllUsers]", "*", "", "[bob]",
                    // ">poweruser". "# head" goes to anfang_text. "[AllUsers]" starts a block.
                    // When "[bob]" arrives, "[AllUsers]\n*\n\n" is flushed to textblock. The last
                    // line flushes "[bob]\n>poweruser\n". The result is name = {usb.cfg,
                    // [AllUsers], [bob]}.
                    for (int e = 0; e < anzahlzeilen; e++)
                    {
                        curLine = gesamttext[e];                     // hier wird der Name mit eckigen Klammern eingelesen!!!

                        // Blank lines never start a block, and this check also protects the
                        // curLine[0] access below from an empty string.
                        if (!String.IsNullOrWhiteSpace(curLine))
                        {
                            curLine = curLine.Trim(' ', '\t');
                            if (cfg_file != "usb.cfg")
                            {
                                if (curLine[0] != '#')
                                {
                                    end = true;                  // end ist die Gruppe zwischen 2 Namen
                                    name.Add(curLine);
                                    count++;
                                }

                            }
                            else
                            {
                                if (curLine[0] == '[')
                                {
                                    end = true;                  // end ist die Gruppe zwischen 2 Namen
                                    name.Add(curLine);
                                    count++;
                                }
                            }
                        }

                        // A block is flushed only when a second or later header arrives, and this
                        // happens before the new header line is added to text. So each block runs
                        // from its own header up to the next one.
                        if (count > 1 & end)
                        {
                            textblock.Add(text);         // ListBox-Array
                            text = "";
                            end = false;
                        }

                        // Until the first header is seen, lines are only collected as the leading
                        // text.
                        if (count == 0)
                        {
                            // hier Text vom Anfang zwischenschreiben, der vor den Namensblöcken und Kommentaren kommt
                            anfang_text = anfang_text + gesamttext[e] + "\n";
                        }

                        if (count > 0)
                        {
                            text += gesamttext[e] + "\n";
                        }

                        // On the last line, the open block is flushed and entry 0 is rebuilt from
                        // anfang_text plus every block.
                        if (e == anzahlzeilen - 1)
                        {
                            // ListBox-Array voll ausfüllen
                            if (text != "")
                            {
                                textblock.Add(text);
                            }

                            // combine text
                            text = anfang_text;        // anfangstext zwischenspeichern                   

                            foreach (string output in textblock)
                            {
                                // For usb.cfg each block loses its trailing breaks and gets
                                // exactly one blank line after it. Other files keep the blocks
                                // exactly as they were read.
                                if (cfg_file == "usb.cfg")
                                {
                                    text = text + output.TrimEnd('\n', '\r', '\t') + "\n\n";
                                }
                                else
                                {
                                    text += output;
                                }
                            }
                            // text muss um den anfang_text ergänzt

                            if (textblock.Count > 0)
                            {
                                // Entry 0 pairs the file name with the whole text. Selecting it
                                // shows the complete file.
                                name.Insert(0, cfg_file);
                                textblock.Insert(0, text);
                            }
                        }

                    }

                    // Wenn überhaupt kein Inhalt in Datei vorhanden ist
                    if (count == 0)
                    {
                        // With no header at all, text still holds anfang_text from the last-line
                        // step, so the single entry holds the whole file.
                        end = true;
                        name.Add(cfg_file);
                        textblock.Add(text);
                        count++;
                    }
                    text = "";
                    lstWahl_index_change = false;

                    SortUsers();

                    // remove leading and tailing "[" and "]"
                    for (int i = 0; i < sortednames.Count; i++)
                    {
                        // For usb.cfg SortUsers has already left the names without brackets. This
                        // keeps the list free of brackets for every file type.
                        sortednames[i] = sortednames[i].Trim('[', ']');
                    }

                    // Selecting entry 0 fires the selection handler. Because lstWahl_index_change
                    // is false, the handler only shows the whole text and writes nothing back.
                    ListBoxWahl.SelectedIndex = 0;
                    if (cfg_file.ToLower() == "usb.cfg")
                    {
                        ImageUSBActive.Visibility = Visibility.Visible; // USB-aktiv ist der Standard
                    }
                }

                if (cfg_file.ToLower() == "usb.cfg")
                {
                    try
                    {
                        // Shows the warning unless the second name contains "allusers". If there
                        // are fewer than two names, the exception is swallowed and the warning
                        // keeps its last state.
                        if (!name[1].ToLower().Contains("allusers"))     // zeigt AllUsers-Warnung
                        {
                            LabelWarning.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            LabelWarning.Visibility = Visibility.Hidden;
                        }
                    }
                    catch (Exception) { }
                }

                ChangeButtonStatus();

                if (file_changed)
                {
                    file_changed = false;           // vom User in der Anzeige seit dem letzten Öffnen geändert
                }
                // Counts users only when at least one block exists. Example: for another file with
                // name = {cd.cfg, alice, bob}, the count is 3 - 1 = 2.
                if (name.Count >= 2)
                {
                    if (cfg_file.ToLower() == "usb.cfg")
                    {
                        anzahl_benutzer = GetAnzahlUsbBenutzer();
                    }
                    else
                    {
                        anzahl_benutzer = name.Count - 1;
                    }
                }

                LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Benutzer   |   ") + path;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Writes the current edits to path. When entry 0 is selected outside a search, the text
        /// box holds the whole file and is saved as it is. Otherwise the edited block is merged
        /// into textblock, SortUsers runs again, and the file is rebuilt from anfang_text and the
        /// blocks. A backup is copied first when the share allows writing. Errors are shown in a
        /// message box, and the file is left unchanged if the failure happens before the truncating
        /// open.
        /// </summary>
        public void TextSpeichern()
        {
            try
            {
                if (FileExist())
                {
                    // The loading reader must be closed before the file can be opened again for
                    // writing.
                    sr.Close();
                    if (serverHasWritePermission)
                    {
                        // FileCopy calls FindFilecfg, which assigns path again before the write
                        // below uses it.
                        FileCopy();
                    }

                    // With no selection nothing is written. The reader is already closed at this
                    // point.
                    int id = ListBoxWahl.SelectedIndex;
                    if (id < 0)
                    {
                        return;
                    }

                    if (id == 0 && !textbox_sucht)
                    {
                        // The whole text is taken from the box without carriage returns, and
                        // trailing line breaks are dropped from the end of the file.
                        text = TextBoxAusgabe.Text.Replace("\r", "");

                        // doppelte Zeilenumbrüche am Dateiende entfernen
                        text = text.TrimEnd('\n');


                    }
                    else if (ListBoxWahl.SelectedIndex == id)
                    {
                        // Leerzeilen am Ende des Blocks ermitteln
                        string leerzeilenende = "";
                        // The trailing run of empty lines of the stored block is measured here so
                        // that it can be put back after the edit. Example: "[bob]\n*\n\n" splits
                        // to {"[bob]", "*", "", ""}, which gives "\n\n". Any non-empty line resets
                        // the run.
                        string[] texTail;
                        if (textbox_sucht)
                        {
                            texTail = searched_textblock[id].Split('\n');
                        }
                        else
                        {
                            texTail = sortedtextblock[id].Split('\n');
                        }
                        foreach (string strLine in texTail)
                        {
                            if (strLine == "")
                            {

                                leerzeilenende = leerzeilenende + strLine + "\n";
                            }
                            else
                            {
                                leerzeilenende = "";
                            }
                        }

                        if (cfg_file == "usb.cfg")
                        {
                            // The user name is the text between the first character and the last
                            // ']'. Example: "[bob]\n*" gives "bob". ConfigSpeichern uses it to
                            // reselect that user after the reload.
                            int klammerIndex = TextBoxAusgabe.Text.LastIndexOf(']');

                            if (klammerIndex > -1)
                            {
                                ausgewählter_benutzer = TextBoxAusgabe.Text.Substring(1, klammerIndex - 1);
                            }
                        }
                        else
                        {
                            ausgewählter_benutzer = TextBoxAusgabe.Text.Trim();
                        }
                        selected_index = ListBoxWahl.SelectedIndex;
                        if (ListBoxWahl.SelectedItem != null)
                        {
                            ListBoxWahl.ScrollIntoView(ListBoxWahl.SelectedItem);
                        }

                        // Outside a file switch, textblock is replaced by a copy in sorted order,
                        // so the list index below also points into textblock.
                        if (!otherFileSelected)
                        {
                            textblock = new ObservableCollection<string>(sortedtextblock);
                        }
                        if (!textbox_sucht)
                        {
                            // The text box content replaces the block at the list index. The index
                            // is checked against textblock because the list and the collection may
                            // differ in length.
                            if (selected_index >= 0 && selected_index < textblock.Count)
                            {
                                textblock[selected_index] = TextBoxAusgabe.Text;
                            }
                        }
                        else
                        {
                            // During a search, list indices point into the hit list, so the block
                            // is found by its text as it was before editing. Index 0, the whole
                            // file, is skipped. The stored trailing blank lines are added back
                            // after the edit.
                            for (int i = 1; i < textblock.Count; i++)
                            {
                                if (String.Compare(textblock[i].Trim(' ', '\t'), TB_Text_before_Searching) == 0)
                                {
                                    textblock[i] = TextBoxAusgabe.Text.TrimEnd('\n', '\r') + leerzeilenende;
                                    textblock[i] = textblock[i].Replace("\r", ""); // weiterer Zeilenumbruch wird verhindert
                                    break;
                                }
                            }
                        }

                        // SortUsers sorts again from the updated textblock. For usb.cfg entries 0
                        // and 1 are kept in front, so AllUsers stays directly after the header
                        // text.
                        SortUsers();

                        // File layout on save: the header text, then every block from index 1 in
                        // sorted order. Each block is trimmed, then closed with one line break, and
                        // for usb.cfg followed by one blank line.
                        text = anfang_text;

                        // Starts at 1 so that entry 0, the whole text, is not written a second
                        // time.
                        for (int i = 1; i < sortedtextblock.Count; i++)
                        {
                            if (cfg_file.ToLower() == "usb.cfg")
                            {
                                text += sortedtextblock[i].TrimEnd('\n', '\r');
                                text += "\n\n";
                            }
                            else
                            {
                                text += sortedtextblock[i].TrimEnd('\n', '\r');
                                text += "\n";
                            }
                        }
                    }

                    // The file is opened only now that the text is built, and after the backup copy
                    // above, because FileMode.Truncate empties it on open. sr is closed first so the
                    // file can be reopened for writing.
                    fs = File.Open(path, FileMode.Truncate, FileAccess.ReadWrite, FileShare.Read);
                    // The writer is disposed at the end of the block, and that also closes fs.
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        // Every '\n' is written as Environment.NewLine. Carriage returns left by the
                        // text box are dropped first, so "\r\n" is not written as "\r\r\n".
                        sw.Write(text.Replace("\r", "").Replace("\n", Environment.NewLine));
                    }
                    text = "";

                    // After a successful write the add and delete markers are cleared, so the next
                    // prompt does not count those users again.
                    user_deleted = false;
                    user_added = false;
                    SaveDlgBox dlg = new SaveDlgBox("fast");
                    dlg.LabelText.Content = GetLanguageString("Änderungen werden gespeichert");
                    dlg.Title = GetLanguageString("Konfiguration speichern");
                    dlg.ShowDialog();

                    gl_TextHasChanged = false;
                    ButtonSpeichern.FontWeight = FontWeights.Normal;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }

        }

        private void ButtonSpeichern_Click(object sender, RoutedEventArgs e)
        {
            ConfigSpeichern();
        }
        /// <summary>
        /// Saves without a prompt. With saveWithoutAsking set, DataChange answers "noChange", and
        /// that branch saves, reloads and reselects the user just edited. A search term is removed
        /// for the save and put back afterwards.
        /// </summary>
        private void ConfigSpeichern()
        {
            string searchContent = "";
            // After a search with no hits, the text box shows the "not found" message. Emptying
            // the search box first makes TextBoxSuche_TextChanged rebuild the full list, so that
            // message is not saved.
            if (textbox_sucht && !benutzer_gefunden)
            {
                searchContent = TextBoxSuche.Text;
                TextBoxSuche.Text = "";  // sonst speichert er die Konfigdatei mit dem Suchbegriffs-Text
            }
            saveWithoutAsking = true;
            sr.Close();

            // Nothing is saved while no valid list index has been shown. The switch is cleared so
            // that later calls of DataChange still prompt.
            int savingIndex = altindex;
            if (savingIndex < 0 || savingIndex > ListBoxWahl.Items.Count)
            {
                saveWithoutAsking = false;
                return;
            }
           
            changeResult = DataChange();

            // Speichern durchführen
            if (changeResult == "yes")
            {
                // The yes path writes the file and then reads it back in, so the list reflects the
                // saved order.
                TextSpeichern();
                Aktualisieren();
            }
            else if (changeResult == "cancel")
            {
                return;

            }
            else if (changeResult == "no")  // textblock zwischenspeichern
            {
                // On no, the file is reloaded without the edits, and the suppress flag keeps that
                // reload from marking the text as changed again.
                gl_TextChangeDontFire = true;
                Aktualisieren();
                ListBoxWahl.SelectedIndex = 0;
                gl_TextHasChanged = false;

                ButtonSpeichern.FontWeight = FontWeights.Normal;
                gl_TextChangeDontFire = false;
            }
            else if (changeResult == "noChange")
            {
                TextSpeichern();
                Aktualisieren();
                // Reselects the saved user by name, because the sort may have moved that user.
                // Example: after a save, "amy" moves from index 4 to index 2 and index 2 is
                // selected. Without a name, the old index is used.
                if (ausgewählter_benutzer != "")
                {
                    for (int i = 0; i < sortednames.Count; i++)
                    {
                        if (sortednames[i] == ausgewählter_benutzer)
                        {
                            savingIndex = i;
                            break;
                        }
                    }
                    ausgewählter_benutzer = "";
                }
                ListBoxWahl.SelectedIndex = savingIndex;
                if (ListBoxWahl.SelectedItem != null)
                {
                    ListBoxWahl.ScrollIntoView(ListBoxWahl.SelectedItem);
                }
            }

            // Suchbegriff wiederherstellen
            if (searchContent != "")
            {
                // Putting the term back fires TextBoxSuche_TextChanged, which filters the list
                // again.
                TextBoxSuche.Text = searchContent;
            }
        }
        /// <summary>
        /// Text der Listbox geändert
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxWahl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs in two phases: it first writes the text that was shown back into the
            // collections, then shows the block for the new index. The first phase is skipped
            // right after a reload.
            selected_index = ((ListBox)e.OriginalSource).SelectedIndex;

            // Textinhalt der Textbox vor einer Benutzerauswahl sichern
            if (lstWahl_index_change)
            {
                // Remembers the stored text of the newly chosen hit, which TextSpeichern later
                // searches for.
                if (textbox_sucht && searched_textblock.Count > selected_index && selected_index >= 0)
                {
                    TB_Text_before_Searching = searched_textblock[selected_index];
                }
                TB_alttext = TextBoxAusgabe.Text;
                // Finds the first sorted block that begins with the old text box content. Only
                // when the user has typed is altindex moved there, so the write-back targets that
                // block.
                int find_oldText_index = sortedtextblock.ToList<string>().FindIndex(x => x.StartsWith(TB_alttext));
                if (find_oldText_index > -1)
                {
                    if (gl_TextHasChanged)
                    {
                        altindex = find_oldText_index;          // zeigt an, dass der Text gesichert werden muss. Benutzer wird bestätigen müssen
                    }
                }

                if (textbox_sucht)
                {
                    // Choosing entry 0 puts the whole text into TB_alttext. The "!= textblock[0]"
                    // tests below then block every write-back.
                    if (ListBoxWahl.SelectedIndex == 0)
                    {
                        TB_alttext = textblock[0];
                    }
                    bool found = false;
                    // For usb.cfg, the first block that is both a search hit and headed by the
                    // "[name]" at the start of the old text is replaced in both collections.
                    // Example: old text "[bob]\n*" updates the hit whose name is "bob".
                    for (int j = 0; j < searched_textblock.Count; j++)
                    {
                        for (int i = 0; i < sortedtextblock.Count; i++)
                        {
                            if (String.Compare(sortedtextblock[i], searched_textblock[j]) == 0)
                            {
                                if (TB_alttext.StartsWith("[" + sortednames[i] + "]") && TB_alttext != textblock[0])
                                {
                                    sortedtextblock[i] = TB_alttext;
                                    searched_textblock[j] = TB_alttext;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found) break;
                    }
                    // Outside usb.cfg the hit being left is written back at its name's place in
                    // sortedtextblock: only while the text box still holds that hit, since altindex
                    // may stem from the list before the search, and never with the whole file that
                    // choosing hit 0 puts in TB_alttext.
                    if (cfg_file != "usb.cfg" && !first_time && altindex < searched_names.Count
                        && TB_alttext.StartsWith(searched_names[altindex]) && TB_alttext != textblock[0])
                    {
                        sortedtextblock[sortednames.IndexOf(searched_names[altindex])] = TB_alttext;
                        searched_textblock[altindex] = TB_alttext;
                    }
                }
                else
                {
                    // Textinhalt der Speicherung zukommen lassen, falls nicht bereits geschehen
                    if (altindex < sortedtextblock.Count)
                    {
                        // Outside a search, the old text is written back only if it differs, a
                        // search did not end without hits, and no reload is in progress.
                        if (TB_alttext != sortedtextblock[altindex])
                        {
                            if (benutzer_gefunden && !file_changed)
                            {
                                sortedtextblock[altindex] = TB_alttext;
                            }
                        }
                    }
                }
            }
            // From now on selection changes write back, until Aktualisieren clears this again.
            lstWahl_index_change = true;

            int index = ListBoxWahl.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (index > -1)
            {
                // An empty search box ends search mode, so the index below refers to
                // sortedtextblock again.
                if (TextBoxSuche.Text == "")
                {
                    textbox_sucht = false;
                }

                if (textbox_sucht)
                {
                    // If a search found nothing, the text box keeps the "not found" message.
                    if (searched_textblock.Count > 0)
                    {
                        TextBoxAusgabe.Text = searched_textblock[index];
                    }
                }
                else
                {
                    TextBoxAusgabe.Text = sortedtextblock[index];
                }

                // Recorded so that the next selection change, or ConfigSpeichern, knows which
                // block was on screen.
                altindex = index;
            }
        }



        /// <summary>
        /// Returns true only when the file exists but cannot be opened for writing. In that case it
        /// makes sure the own flag file exists, lists the users of all flag files in an information
        /// message, and turns editing off. When the file opens, editing is allowed again. If the
        /// share is not writable, the answer is false and enable_buttons is left alone.
        /// </summary>
        protected virtual bool FileInUse()       // Wichtig: vor Aufruf der Funktion muss stream schon geschlossen sein, da sonst die Inuse-Methode immer true liefert
        {
            if (serverHasWritePermission)
            {
                if (FileExist())
                {
                    try
                    {
                        // Try to open the file. No actual I/O is performed.                   
                        using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Write))
                        {
                            // Opening for Write fails while another process holds the file without
                            // write sharing, or when the account may not write it. Either case
                            // counts as "in use".
                            stream.Close();
                        }
                    }
                    catch (Exception)
                    {
                        if (File.Exists(fileInUsePath) == false)
                        {
                            try
                            {
                                File.Create(fileInUsePath).Close();
                            }
                            catch (Exception)
                            {

                            }
                        }

                        // USBSecure-InUse---*.flag auslesen, welcher Benutzer zugreift
                        string filesInUsePaths = "";
                        string[] inUseFlags; // das Array ist NICHT SORTIERT
                        // Each flag file stands for one session that has the folder open, and this
                        // session's own flag is listed as well.
                        inUseFlags = Directory.GetFiles(cfg_path, "USBSecure-InUse---*.flag");

                        foreach (string inUsePath in inUseFlags)
                        {
                            // Takes the text after the last "---" and drops ".flag". Example:
                            // "USBSecure-InUse---<user> (<host>).flag" gives "<user> (<host>)".
                            int pFrom = inUsePath.LastIndexOf("---");
                            string UserName = "";
                            if (pFrom > -1)
                            {
                                UserName = inUsePath.Substring(pFrom + 3);
                                UserName = UserName.Replace(".flag", "");

                                filesInUsePaths = filesInUsePaths + UserName + "\n";
                            }
                        }

                        string stringMsg = GetLanguageString("Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten.\n\nFolgende Benutzer greifen darauf zu:\n\n") + filesInUsePaths + GetLanguageString("\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.");
                        string Caption = GetLanguageString("Information");

                        MessageBox.Show(stringMsg, Caption, MessageBoxButton.OK, MessageBoxImage.Information);   // promt user

                        // The caller's Aktualisieren runs ChangeButtonStatus, which applies this
                        // read-only state.
                        enable_buttons = false;
                        file_in_use = true;
                        return true;
                    }
                }
                enable_buttons = true;
                file_in_use = false;
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Prüft, ob die jeweilige Datei überhaupt existiert.
        /// </summary>
        /// <returns></returns>
        public bool FileExist()
        {
            // Besides returning the result, a missing file puts the help text into the text box,
            // clears the list and disables editing. So every call used as a guard also has these
            // effects on screen.
            if (!File.Exists(path))
            {
                TextBoxAusgabe.Foreground = Brushes.Blue;
                TextBoxAusgabe.Text = GetLanguageString("Datei nicht gefunden! ") + GetLanguageString("Bitte überprüfen Sie, ob...\n\n")
                    + GetLanguageString("...der angegebene Pfad (") + cfg_path + GetLanguageString(") korrekt ist.\n\n")
                    + GetLanguageString("...die gesuchten .cfg-Dateien im angegebenen Pfad existieren.");
                ListBoxWahl.ItemsSource = null;
                enable_buttons = false;
                ImageRestore.IsEnabled = true;
                return false;
            }
            return true;
        }

        private void ButtonEinfuegen_Click(object sender, RoutedEventArgs e)
        {
            NewUser();
        }

        /// <summary>
        /// Opens the add dialog as a modal window. The device options are turned off for files
        /// other than usb.cfg, and the dialog gets this window to work on.
        /// </summary>
        private void NewUser()
        {
            AddNewUserWindow neu = new AddNewUserWindow();
            if (cfg_file != "usb.cfg")
            {
                neu.ExpanderGeraete.IsEnabled = false;
            }
            neu.mainWindowRef = this;
            neu.ShowDialog();      // Neue Panel öffnen zum Hinzufügen des neuen Benutzers
        }
        /// <summary>
        /// Löscht den ausgewählten Benutzer.
        /// </summary>
        private void DeleteUser()
        {
            // Refuses entry 0, and for usb.cfg entry 1, but only outside a search. It then asks
            // for confirmation, removes the user from copies of the sorted collections, rebuilds
            // the whole text, sorts again and updates the count. The file is written only when the
            // user saves later.
            int index = ListBoxWahl.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (ListBoxWahl.SelectedIndex == 0 && !textbox_sucht)
            {
                string stringMsgOnly;
                string CaptionOnly;

                stringMsgOnly = GetLanguageString("Bitte einen Benutzer wählen, den Sie entfernen möchten.");
                CaptionOnly = GetLanguageString("Information");

                MessageBox.Show(stringMsgOnly, CaptionOnly, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (ListBoxWahl.SelectedIndex == 1 && cfg_file == "usb.cfg" && !textbox_sucht)
            {
                string stringMsgOnly;
                string CaptionOnly;

                stringMsgOnly = name[1] + GetLanguageString(" darf nicht entfernt werden.");
                CaptionOnly = GetLanguageString("Information");

                MessageBox.Show(stringMsgOnly, CaptionOnly, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                if (ListBoxWahl.SelectedIndex == index)
                {
                    if (MessageBox.Show(GetLanguageString("Möchten Sie Benutzer '") + ListBoxWahl.SelectedItems[0] + GetLanguageString("' löschen?"),
                                        GetLanguageString("Benutzer löschen"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                    else
                    {
                        // Copies the sorted collections so that name and textblock follow the list
                        // order while entries are removed.
                        name = new ObservableCollection<string>(sortednames);
                        textblock = new ObservableCollection<string>(sortedtextblock);


                        string toDelUser;
                        if (textbox_sucht)
                        {
                            toDelUser = searched_names[index];
                        }
                        else
                        {
                            toDelUser = sortednames[index];
                        }
                        // The match ignores brackets and starts at 1, so entry 0 is never removed.
                        // Only the first entry with that name is deleted.
                        for (int i = 1; i < name.Count; i++)
                        {
                            if (String.Compare(name[i].Trim('[', ']'), toDelUser) == 0)
                            {
                                name.RemoveAt(i);
                                textblock.RemoveAt(i);
                                break;
                            }
                        }


                        // Entry 0 is rebuilt as the header text followed by every remaining block
                        // as stored, so selecting it shows the file without the deleted user.
                        string txt = "";
                        if (anfang_text != "")
                        {
                            txt = anfang_text;
                        }
                        for (int i = 1; i < textblock.Count; i++)
                        {
                            txt = txt + textblock[i];
                        }
                        textblock[0] = txt;

                        user_deleted = true;
                        file_changed = true;

                        // SortUsers rebuilds the list, and SearchUser with an empty term then
                        // lists every entry, including entry 0.
                        SortUsers();

                        SearchUser();

                        ListBoxWahl.SelectedIndex = 0;
                        if (file_changed)
                        {
                            file_changed = false;
                        }
                        // Used in the "at least N users deleted" wording of the save prompt.
                        deleted_users_count++;

                        anzahl_benutzer = 0;
                        if (name.Count >= 2)
                        {

                            if (cfg_file.ToLower() == "usb.cfg")
                            {
                                anzahl_benutzer = GetAnzahlUsbBenutzer();
                            }
                            else
                            {
                                anzahl_benutzer = name.Count - 1;
                            }
                        }

                        LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Benutzer   |   ") + path;
                        // Marks the unsaved state, so saving or leaving the file asks first.
                        gl_TextHasChanged = true;
                        ButtonSpeichern.FontWeight = FontWeights.Bold;
                    }
                }
            }
        }

        /// <summary>
        /// Sortiert die einzelnen Benutzer in beiden Arrays
        /// </summary>
        public void SortUsers()
        {
            // --- Array sortieren ---
            sortednames = new ObservableCollection<string>();
            // Sorts the user blocks by their full text, which starts with the name, using the
            // default string comparer. For usb.cfg, entries 0 and 1 are left out of the sort and
            // put back in front. Example: {whole, [AllUsers], [zed], [amy]} becomes {whole,
            // [AllUsers], [amy], [zed]}, with names {usb.cfg, AllUsers, amy, zed}.
            sortedtextblock = new ObservableCollection<string>();
            int start;
            if (cfg_file.ToLower() == "usb.cfg")
            {
                start = 2;
            }
            else
            {
                start = 1;
            }
            // Each block loses leading and trailing spaces and tabs. Its line breaks stay.
            for (int i = start; i < textblock.Count; i++)
            {
                sortedtextblock.Add(textblock[i].Trim(' ', '\t'));       // ist NICHT SORTIERT, sondern unsortiert enthält Kommentare auch
            }
            sortedtextblock = new ObservableCollection<string>(sortedtextblock.OrderBy(i => i));    // LINQ Lambda-Funktion sortiert

            int nameEnd=0;
            for (int i = 0; i < sortedtextblock.Count; i++)
            {
                if (cfg_file.ToLower() == "usb.cfg")
                {
                    // For usb.cfg the name is the text before the first ']' with the leading '['
                    // removed. Example: "[bob]\n*" gives "bob".
                    nameEnd = sortedtextblock[i].IndexOf(']');     // [0] führte zu Problem mit Umlauten
                    if (nameEnd >= 0)
                    {
                        sortednames.Add(sortedtextblock[i].Substring(0, nameEnd).TrimStart('[', ']'));
                    }
                }
                else
                {
                    // For other files the name is the first line of the block. Example: "alice\n#
                    // note\n" gives "alice".
                    nameEnd = sortedtextblock[i].IndexOf('\n');     // [0] führte zu Problem mit Umlauten
                    if (nameEnd >= 0)
                    {
                        sortednames.Add(sortedtextblock[i].Substring(0, nameEnd).Trim('\n'));
                    }
                }
            }
            if (cfg_file.ToLower() == "usb.cfg")
            {
                try
                {
                    // If there are user blocks, the two fixed entries go in front. If there are
                    // none, they are appended. An exception, such as missing entries in name, is
                    // swallowed and leaves the lists without them.
                    if (sortednames.Count > 0 && sortedtextblock.Count > 0)
                    {
                        sortednames.Insert(0, name[0].Trim('[', ']'));
                        sortednames.Insert(1, name[1].Trim('[', ']'));
                        sortedtextblock.Insert(0, textblock[0]);
                        sortedtextblock.Insert(1, textblock[1]);
                    }
                    else
                    {
                        sortednames.Add(name[0].Trim('[', ']'));
                        sortedtextblock.Add(textblock[0]);
                        if (name.Count > 1 && textblock.Count > 1)
                        {
                            sortednames.Add(name[1].Trim('[', ']'));
                            sortedtextblock.Add(textblock[1]);
                        }
                    }
                }
                catch (Exception) { }
            }
            else
            {
                try
                {
                    if (sortednames.Count > 0 && sortedtextblock.Count > 0)
                    {
                        sortednames.Insert(0, name[0]);
                        sortedtextblock.Insert(0, textblock[0]);
                    }
                    else
                    {
                        sortednames.Add(name[0]);
                        sortedtextblock.Add(textblock[0]);
                    }
                }
                catch (Exception) { }
            }

            // Rebinding shows the new order, and the list's selection is lost with the old source.
            ListBoxWahl.ItemsSource = sortednames;
            ListBoxWahl.ScrollIntoView(ListBoxWahl.SelectedItem);

        }
        /// <summary>
        /// Kopiert die aktuelle Konfigurationsdatei
        /// </summary>
        public void FileCopy()
        {
            // Backup immer - sonst könnte dies ein Sicherheitsproblem nach sich ziehen
            string user = Environment.UserName.ToLower();
            // FindFilecfg is called only to get the folder of the open file, but it also assigns
            // path and the file label again. If the result has no backslash, Substring throws, and
            // TextSpeichern shows the error without writing.
            string backupPath = FindFilecfg("\\" + freigabeOrdner + "\\" + cfg_file);
            int pos = backupPath.LastIndexOf("\\");
            backupPath = backupPath.Substring(0, pos);
            Directory.CreateDirectory(backupPath + @"\Backup");

            // Backup name example: cfg_file "usb.cfg" saved by account "Admin" gives
            // "usb_admin_<dd-MM-yyyy_HH-mm-ss>.cfg" in the Backup subfolder.
            string current_date = System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");
            // Path.Combine returns path unchanged when it is absolute. Only a relative path is
            // resolved against the current directory.
            string sourcePath = System.IO.Path.Combine(System.Environment.CurrentDirectory, path);

            string cfgFilename = "";
            int pos2 = cfg_file.LastIndexOf(".");
            cfgFilename = cfg_file.Substring(0, pos2);

            backupPath = backupPath + @"\Backup\" + cfgFilename + "_" + user + "_" + current_date + ".cfg";
            // A second save within the same second would reuse the name, so it is skipped. A copy
            // that fails is ignored and the save goes ahead.
            if (!File.Exists(backupPath))
            {
                try
                {
                    System.IO.File.Copy(sourcePath, backupPath);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Resolves the full path of a configuration file and stores it in path. The default is a
        /// local path from ErmittlePfadDerDatei. If the ini file names a server, the share path is
        /// used instead. On the first lookup with a server, reachability and write access are
        /// tested, and the user can fall back to local files or quit.
        /// </summary>
        private string FindFilecfg(string file)
        {
            string fileArt="";
            // During a save that was confirmed while switching files, cfg_file_active already
            // names the new file, but the file being saved is still cfg_file. Using cfg_file here
            // keeps the backup and the write on the old file.
            if (changeResult == "yes")
            {
                fileArt = cfg_file;
            }
            else
            {
                 fileArt = cfg_file_active;
            }


            string s = ErmittlePfadDerDatei(fileArt) + "\\" + fileArt; // exe_path as default                

            // check if config file is on disk
            string line = "";
            string path_cfg= "";
            path_cfg = ErmittlePfadDerDatei("usbsecure.ini");

            // Einlesen
            try
            {
                // A missing or unreadable ini file is ignored, and server then keeps the value it
                // already had.
                using (StreamReader sr = new StreamReader(path_cfg + "\\USBSecure.ini", Encoding.Default))
                {
                    while (sr.Peek() != -1)
                    {
                        line = sr.ReadLine();

                        // Lines are matched on their first six characters after leading blanks, in
                        // any case, and the length test keeps Substring in range. The value after
                        // the first '=' is trimmed, and the last such line wins. Example: "Server
                        // = fs01" gives "fs01".
                        if (line.TrimStart().Length > 5)
                        {
                            if (line.TrimStart().ToLower().Substring(0, 6) == "server")
                            {
                                int findVar = line.IndexOf("=");
                                if (findVar > -1)
                                {
                                    server = line.Substring((findVar + 1)).Trim();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { };

            if (server != "")
            {
                s = @"\\" + server + file;         // zuerst den Serverpfad prüfen, ansonsten den exe_path

                if (first_time)
                {
                    // Netzwerkserver nicht erreichbar ?? -> user in Kenntnis setzen und exe_path zusätzlich überprüfen
                    if (!Directory.Exists(@"\\" + server + @"\" + freigabeOrdner))
                    {
                        // Yes falls back to local files for the rest of the session, No keeps the
                        // share path, and Cancel ends the process with exit code 1.
                        MessageBoxResult result = MessageBox.Show(GetLanguageString("Freigabe ") + server + "\\" + freigabeOrdner + GetLanguageString(" ist nicht erreichbar.\nSollen lokale Konfigurationsdateien eingelesen werden?"), GetLanguageString("USBSecure: Server nicht erreichbar"),
                                                       MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            s = ErmittlePfadDerDatei(fileArt) + "\\" + fileArt;
                            questionResult = "yes";
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            s = @"\\" + server + file;
                        }
                        else if (result == MessageBoxResult.Cancel)
                        {
                            Environment.Exit(1);
                        }
                    }
                    else
                    {
                        // Schreibrechte auf dem Server prüfen
                        try
                        {
                            // Write access is tested by creating and removing a folder named Test
                            // on the share. A failure makes the session read-only.
                            Directory.CreateDirectory(@"\\" + server + @"\" + freigabeOrdner + @"\Test");
                            Directory.Delete(@"\\" + server + @"\" + freigabeOrdner + @"\Test");
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(GetLanguageString("Sie haben keine Schreibrechte auf dem Server.\nDie Dateien werden im Lesemodus geöffnet.\n"));
                            serverHasWritePermission = false;
                            enable_buttons = false;
                        }
                    }

                    // The checks above run once. Later lookups only respect the local fallback
                    // chosen here.
                    first_time = false;
                }
                else
                {
                    if (questionResult == "yes")
                    {
                        s = ErmittlePfadDerDatei(fileArt) + "\\" + fileArt;
                    }
                }
            }
            // nur für Debugzwecke...
            if (s == "\\" + fileArt)
            {
                // When neither a server nor a local file was found, the program folder is used as
                // the last resort.
                s = exe_path + "\\" + fileArt;
            }


            // Callers depend on this side effect as well as on the return value. The constructor,
            // FileCopy and RestoreOldVersion all change path through it.
            path = s;
            LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Benutzer   |   ") + s;

            return s;
        }


              


        /// <summary>
        /// Returns the program folder if the file is there, else the parent folder if the file is
        /// one level up, else "". Example: with exe_path "C:\Tools\admin" and the file only in
        /// "C:\Tools", the result is "C:\Tools".
        /// </summary>
        private string ErmittlePfadDerDatei(string datei)
        {
            if (File.Exists(exe_path + "\\" + datei))                      
            {
                return exe_path;
            }
            else if (File.Exists(exe_path + "\\..\\" + datei))
            {                                                              // BspDebug: Pfad ist im Ordner...\admin\ trotzdem gilt das Verzeichnis zuvor
                int j = exe_path.LastIndexOf("\\");
                if (j > -1)
                {
                    return exe_path.Substring(0, j);
                }
            }

            return "";
        }
        /// <summary>
        /// Compares a write permission for the directory against the permission set granted to the
        /// current application domain.
        /// </summary>
        private bool HasWritePermission(string directoryName)
        {
            PermissionSet permSet = new PermissionSet(PermissionState.None);
            FileIOPermission writePermission = new FileIOPermission(FileIOPermissionAccess.Write, directoryName);
            permSet.AddPermission(writePermission);
            if (permSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void StartbildschirmAnzeigen()
        {
        }

        /// <summary>
        /// Switches to usb.cfg. The target is stored in cfg_file_active before DataChange, so that
        /// a confirmed save still writes the old file, and a cancel restores the previous name.
        /// Only then does cfg_file change, the reader close, the path get resolved, the write test
        /// run and the file reload. The other highlights are hidden at the end. The other Show*Cfg
        /// methods follow the same order.
        /// </summary>
        private void ShowUsbCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "usb.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            if (changeResult == "cancel")
            {
                return;
            }
            TextBoxSuche.Text = "";
            if (FileExist())
            {
                // The reader has to be closed before FileInUse probes the file, otherwise the
                // probe always fails.
                sr.Close();
            }
            cfg_file = "usb.cfg";
            path = exe_path + "\\" + "usb.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "usb.cfg");

            // Both branches reload. In the read-only case the reader is closed again after
            // loading, so the file is not kept open.
            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
            }
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same sequence as ShowUsbCfg, for floppy.cfg.
        /// </summary>
        private void ShowFloppyCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "floppy.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            if (changeResult == "cancel")
            {
                return;
            }
            TextBoxSuche.Text = "";
            if (FileExist())
            {
                sr.Close();
            }

            cfg_file = "floppy.cfg";
            path = exe_path + "\\" + "floppy.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "floppy.cfg");

            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
            }
            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same sequence as ShowUsbCfg, for cd.cfg.
        /// </summary>
        private void ShowCdCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "cd.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            TextBoxSuche.Text = ""; if (FileExist()) { sr.Close(); }
            cfg_file = "cd.cfg";
            path = exe_path + "\\" + "cd.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "cd.cfg");

            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
            }
            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same sequence as ShowUsbCfg, for firewire.cfg.
        /// </summary>
        private void ShowFirewireCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "firewire.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            TextBoxSuche.Text = ""; if (FileExist()) { sr.Close(); }
            cfg_file = "firewire.cfg";
            path = exe_path + "\\" + "firewire.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "firewire.cfg");
            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
            }
            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same sequence as ShowUsbCfg, for esata.cfg.
        /// </summary>
        private void ShowEsataCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "esata.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            TextBoxSuche.Text = ""; if (FileExist()) { sr.Close(); }
            cfg_file = "esata.cfg";
            path = exe_path + "\\" + "esata.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "esata.cfg");
            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
            }
            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same sequence as ShowUsbCfg, for sdcard.cfg.
        /// </summary>
        private void ShowSDCardCfg()
        {
            otherFileSelected = true;
            string buffer = cfg_file_active;
            cfg_file_active = "sdcard.cfg";
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = buffer;
                otherFileSelected = false;
                return;
            }
            TextBoxSuche.Text = ""; if (FileExist()) { sr.Close(); }
            cfg_file = "sdcard.cfg";
            path = exe_path + "\\" + "sdcard.cfg";
            path = FindFilecfg("\\" + freigabeOrdner + "\\" + "sdcard.cfg");
            if (FileInUse())
            {
                Aktualisieren();
                sr.Close();
            }
            else
            {
                    Aktualisieren();
                    
            }
            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Asks about unsaved edits before closing. Yes saves and No closes without saving. In both
        /// cases the own flag file is deleted, so other sessions stop listing this user.
        /// </summary>
        private void Window_Closing_1(object sender, CancelEventArgs e)
        {
            changeResult = DataChange();
            // Speichern durchführen
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                // Cancel keeps the window open, and with it the flag file below.
                e.Cancel = true;
                return;
            }
            try
            {
                if (File.Exists(fileInUsePath)) File.Delete(fileInUsePath);
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Lässt den Benutzer entscheiden, ob das aktuelle Dokument gespeichert werden soll.
        /// </summary>
        /// <returns></returns>
        public string DataChange()
        {
            // Decides whether unsaved edits exist and asks the user what to do. It returns "yes",
            // "no", "cancel" or "noChange". With text edits, a Yes/No/Cancel prompt is shown. The
            // second part compares each block with its stored version and describes added or
            // removed lines, then falls back to CheckUserChange.
            bool change = false;
            string changedFiles = "";

            // Consumed at once, so only the one call after ConfigSpeichern set it skips the
            // prompt.
            if (saveWithoutAsking)
            {
                saveWithoutAsking = false;
                return "noChange";
            }
            if (gl_TextHasChanged)
            {
                changedFiles = changedFiles + GetLanguageString("Die Konfigurationsdatei ") + cfg_file + GetLanguageString(" wurde geändert.\nMöchten Sie speichern?");

                MessageBoxResult result = MessageBox.Show(changedFiles, GetLanguageString("Änderungen speichern"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // No clears the unsaved mark, and the caller then reloads or switches without
                // writing.
                if (result == MessageBoxResult.No)
                {
                    gl_TextHasChanged = false;
                    ButtonSpeichern.FontWeight = FontWeights.Normal;
                    return "no";
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return "cancel";
                }
                else if (result == MessageBoxResult.Yes)
                {
                    // Copies the sorted blocks over textblock element by element, so that
                    // TextSpeichern sees the edited text in list order.
                    for (int i=0;i<textblock.Count;i++)
                    {
                        textblock[i] = sortedtextblock[i];
                    }

                    return "yes";
                }
            }
            else
            {
                return "noChange";
            }

            if (FileExist())
            {
                if (saveWithoutAsking)
                {
                    saveWithoutAsking = false;
                    return "noChange";
                }

                int index = ListBoxWahl.SelectedIndex;
                if (index < 0)
                {
                    return "noChange";
                }

                string[] tempTBArr;
                // During a search the list index belongs to the hit list, so the edited block is
                // placed by matching its header, "[name]" for usb.cfg or the bare name for the
                // other files.
                if (textbox_sucht)
                {
                    string curr_user_name = "";
                    if (cfg_file == "usb.cfg")
                    {
                        curr_user_name = "[" + searched_names[index] + "]";
                    }
                    else
                    {
                        curr_user_name =  searched_names[index];
                    }
                    for (int i = 1; i < sortedtextblock.Count; i++)
                    {

                        if (cfg_file.ToLower() == "usb.cfg")
                        {
                            if (sortedtextblock[i].StartsWith(curr_user_name))
                            {
                                sortedtextblock[i] = TextBoxAusgabe.Text;
                            }
                        }
                        else
                        {
                            int user_index = sortedtextblock.ToList<string>().FindIndex(x => x.Trim(new char[] { '\n', '\r', '\t', ' ' }).Equals(curr_user_name));
                            if (user_index > 0)
                            {
                                sortedtextblock[user_index] = TextBoxAusgabe.Text;
                            }
                         }

                    }
                }
                else
                {
                    sortedtextblock[index] = TextBoxAusgabe.Text;
                }

                
                // Holds the stored blocks without entry 0, sorted like the list so they can be
                // compared position by position. When the whole text contains "[allusers]", the
                // first block stays first and only the rest is sorted.
                tempTBArr = new string[textblock.Count - 1];
                for (int i = 1; i < textblock.Count; i++)// Da textblock[0] den Gesamttext enthält, wird er ignoriert
                {
                    tempTBArr[i - 1] = textblock[i].Trim(' ', '\t');
                }
                if (sortedtextblock[0].ToLower().Contains("[allusers]"))
                {
                    Array.Sort(tempTBArr, 1, tempTBArr.Length - 1);
                }
                else
                {
                    Array.Sort(tempTBArr);
                }
                if (sortedtextblock.Count > 1)
                {
                    if (cfg_file.ToLower()=="usb.cfg")
                    {
                        // Warns when the AllUsers block is shorter than 11 characters after
                        // trimming. "[AllUsers]" alone has 10, so a header with nothing under it
                        // triggers the warning. OK goes on, and Cancel stops the save.
                        if (sortedtextblock[1].Trim().Trim(new char[] { '\n', '\r' }).Length < 11)
                        {
                            if (MessageBox.Show("Der Bereich für alle Benutzer [AllUsers] enthält keinen Text.", "Achtung!", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            {
                                return "cancel";
                            }
                        }
                    }
                }
                    // Stops at the first block that differs. The message counts lines on both
                    // sides. Example: 5 lines stored and 3 now gives "Mindestens 2 Zeile(n) ...
                    // gelöscht".
                    for (int i = 0; i < textblock.Count - 1; i++)
                    {
                        if (String.Compare(tempTBArr[i].Trim(' ', '\t'), sortedtextblock[i + 1]) != 0)
                        {
                            change = true;

                            int zeilenVorher = tempTBArr[i].Split('\n').Length;
                            int zeilenNachher = sortedtextblock[i + 1].Split('\n').Length;
                            string stringMsg = "";
                            if (user_deleted || user_added)
                            {
                                if (user_deleted && user_added)
                                {
                                    stringMsg = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt\nund " + deleted_users_count + " Benutzer gelöscht.\n";
                                }
                                else if (user_added && !user_deleted)
                                {
                                    stringMsg = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt.\n";
                                }
                                else if (user_deleted && !user_added)
                                {
                                    stringMsg = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht.\n";
                                }
                            }
                            if (zeilenVorher > zeilenNachher)
                            {
                                stringMsg = stringMsg + "Mindestens " + (zeilenVorher - zeilenNachher) + " Zeile(n) wurde(n) in der Datei " + cfg_file + " gelöscht.\nMöchten Sie speichern?";
                            }
                            else if (zeilenVorher < zeilenNachher)
                            {
                                stringMsg = stringMsg + "Mindestens " + (zeilenNachher - zeilenVorher) + " Zeile(n) wurde(n) in der Datei " + cfg_file + " hinzugefügt.\nMöchten Sie speichern?";
                            }
                            else
                            {
                                stringMsg = stringMsg + "Die Datei " + cfg_file + " wurde geändert.\nMöchten Sie speichern?";
                            }

                            // Result of PopUp
                            MessageBoxResult result = MessageBox.Show(stringMsg, "Speichern?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.No)
                            {
                            return "no";
                            }
                            else if (result == MessageBoxResult.Cancel)
                            {
                            return "cancel";
                            }
                            else if (result == MessageBoxResult.Yes)
                            {
                                for (int j=0;j<textblock.Count;j++)
                                {
                                    textblock[j] = sortedtextblock[j];
                                }

                                return "yes";
                            }
                            break;
                        }
                    }

                // If no block text differs, only added or deleted users can still count as a
                // change.
                if (!change)
                {
                   return CheckUserChange();
                }

            }

                return "noChange";
        }

        /// <summary>
        /// Prompts only when users were added or deleted, and words the message from the counters.
        /// Yes closes the loading reader, because the caller goes on to write the file. Without
        /// such changes the answer is "noChange" and nothing is shown.
        /// </summary>
        private string CheckUserChange()
        {
            if (user_deleted || user_added)
            {
                string stringMsg = "";
                if (user_deleted && user_added)
                {
                    stringMsg = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt\nund " + deleted_users_count + " Benutzer gelöscht.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }
                else if (user_added && !user_deleted)
                {
                    stringMsg = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }
                else if (user_deleted && !user_added)
                {
                    stringMsg = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }

                MessageBoxResult result = MessageBox.Show(stringMsg, "Speichern?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    return "no";
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return "cancel";
                }
                else if (result == MessageBoxResult.Yes)
                {
                    sr.Close();
                    return "yes";
                }
                // Reached only if the prompt returns none of the three answers. The markers are
                // then cleared.
                user_added = false;
                user_deleted = false;
                return "noChange";
            }
            else
            {
                return "noChange";
            }
        }

        /// <summary>
        /// Sucht nach einem Benutzer in der aktuellen Datei.
        /// </summary>     
        public void SearchUser()
        {
            // Filters the sorted entries by the search term and binds the list to the hits, with
            // brackets removed. A non-empty term starts at index 1, so the whole-file entry is
            // never a hit. An empty term lists every entry, entry 0 included. No hits put a
            // message into the text box.
            string text_to_find = TextBoxSuche.Text.ToLower();

            searched_textblock = new StringCollection();
            searched_names = new StringCollection();

            int start_index = 1;
            if (TextBoxSuche.Text == "")
            {
                start_index = 0;
            }
            List<string> searched_names_minus_brackets = new  List<string>();
            for (int i = start_index; i < sortednames.Count; i++)
            {
                string temp_sortednames_withoutLDAPPrefix ="";
                
                temp_sortednames_withoutLDAPPrefix = sortednames[i].ToLower();
                // The literal text "domain\" or "domain@" is removed before matching. Example:
                // "[domain\bob]" becomes "[bob]", so the term "bo" finds it. If the removal leaves
                // nothing, the suffix forms are tried instead.
                if (temp_sortednames_withoutLDAPPrefix.Contains("\\"))
                {
                    temp_sortednames_withoutLDAPPrefix = sortednames[i].Replace(@"domain\","");
                    if (temp_sortednames_withoutLDAPPrefix == "")
                    {
                        temp_sortednames_withoutLDAPPrefix = sortednames[i].Replace(@"\domain", "");
                    }
                }
                if (temp_sortednames_withoutLDAPPrefix.Contains("@"))
                {
                    temp_sortednames_withoutLDAPPrefix = sortednames[i].Replace("domain@", "");
                    if (temp_sortednames_withoutLDAPPrefix == "")
                    {
                        temp_sortednames_withoutLDAPPrefix = sortednames[i].Replace("@domain", "");
                    }
                }
                // Prefix match only, in lower case. Example: "An" finds "[anna]" but not
                // "[joanna]".
                if (sortednames[i].ToLower().Trim('[', ']').StartsWith(text_to_find) || temp_sortednames_withoutLDAPPrefix.ToLower().Trim('[', ']').StartsWith(text_to_find))
                {
                    searched_textblock.Add(sortedtextblock[i]);
                    searched_names.Add(sortednames[i]);
                    searched_names_minus_brackets.Add(sortednames[i].Trim('[', ']'));
                }
               
            }
            // The list is bound to a plain List of names without brackets, so its indices match
            // searched_textblock and searched_names.
            ListBoxWahl.ItemsSource = searched_names_minus_brackets;
            if (searched_textblock.Count == 0)
            {
                TextBoxAusgabe.Foreground = Brushes.Blue;
                TextBoxAusgabe.Text = GetLanguageString("Keinen Benutzer '") + TextBoxSuche.Text + GetLanguageString("' gefunden");
                benutzer_gefunden = false;
            }
            else
            {
                benutzer_gefunden = true;
                TextBoxAusgabe.Foreground = Brushes.Black;
            }

            // Search mode is only switched on here. The selection handler switches it off once the
            // search box is empty.
            if (text_to_find != "")
            {
                textbox_sucht = true;
            }
        }

        /// <summary>
        /// Setzt den aktiven Index, sobald sich der Text im Suchfeld ändert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxSuche_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke in the search box filters the list again and selects its first item,
            // which fires the selection handler. Errors while filtering are swallowed.
            if (ListBoxWahl.ItemsSource != null)
            {
                ListBoxWahl.SelectedIndex = 0;
            }
            if (FileExist())
            {
                try
                {
                    SearchUser();
                    ListBoxWahl.SelectedIndex = 0;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Beendet das Programm.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Beenden_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through Window_Closing_1, so unsaved edits are asked about first.
            Close();
        }

        /// <summary>
        /// Erstellt eine neue cfg-Datei.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_cfgDateiErstellen_Click(object sender, RoutedEventArgs e)
        {
            // Builds a draft usb.cfg from the *.txt files on the server's DevicesRW$ share. The
            // user is the file-name part before the first '_'. Each user gets one "[user]" block
            // that collects every line containing "service" from that user's files. The draft
            // starts with an empty AllUsers block and is shown in a modal dialog. Applying is
            // disabled when no server is set or nothing is found.
            CreateFileWindow create = new CreateFileWindow();
            create.mainWindowRef = this;
            if (server != "")
            {

                string dir = @"\\" + server + "\\DevicesRW$";
                StringCollection uniqHelper = new StringCollection();
                StringCollection users = new StringCollection();

                string file_txtName = string.Empty;
                string home_user_name = string.Empty;
                
                IEnumerable<string> FilesInDir = null;
                try
                {
                // If the share cannot be listed, an error is shown and the draft stays empty.
                FilesInDir= Directory.EnumerateFiles(dir, "*.txt");
                }
                catch
                {
                    MessageBox.Show(GetLanguageString("Fehler beim lesen der Dateien aus: ") + dir);
                    FilesInDir = new List<string>();
                }
                
                create.TextBoxcfgErstellen.Text = "[AllUsers]\n\n";
                foreach (var single in FilesInDir)
                {
                    file_txtName = System.IO.Path.GetFileName(single);

                    // Example: "bob_PC1.txt" and "bob_PC2.txt" both give "bob", and the second one
                    // is skipped as a duplicate. A name without '_' adds no user.
                    for (int i = 0; i < file_txtName.Length; i++)
                    {
                        if (file_txtName[i] == '_')
                        {
                            home_user_name = file_txtName.Substring(0, i);
                            if (uniqHelper.Contains(home_user_name))       // wenn der Benutzer bereits in der Liste ist - > nächste Datei weitersuchen
                            {
                                break;
                            }
                            else
                            {
                                uniqHelper.Add(home_user_name);         // ansonsten uniqHelper Sammlung mit Benutzernamen füllen
                                users.Add("[" + home_user_name + "]\n");
                                break;
                            }
                        }
                    }

                }


                // service-Einträge der Benutzer einsammeln
                foreach (var single in FilesInDir)
                {
                    file_txtName = System.IO.Path.GetFileName(single);

                    for (int i = 0; i < file_txtName.Length; i++)
                    {
                        if (file_txtName[i] == '_')
                        {
                            home_user_name = file_txtName.Substring(0, i);
                            break;
                        }
                    }
                    // The user names are compared case-sensitively, so "Bob" and "bob" would form
                    // two blocks.
                    for (int j = 0; j < uniqHelper.Count; j++)
                    {
                        if (string.Equals(home_user_name, uniqHelper[j], StringComparison.CurrentCulture))
                        {
                            // Every line containing the lowercase word "service" is appended under
                            // the user's header in the order it was read. Example: "service=x" in
                            // "bob_PC1.txt" gives "[bob]\nservice=x\n".
                            foreach (var line in File.ReadLines(single, Encoding.Default))
                            {
                                if (line.Contains("service"))
                                {
                                    users[j] = users[j] + line + "\n";
                                }
                            }
                            break;
                        }
                    }

                }
                // erstelle Output-String
                for (int i = 0; i < uniqHelper.Count; i++)
                {
                    // Each user block is followed by one blank line. If the text is still only the
                    // AllUsers start, nothing was found.
                    create.TextBoxcfgErstellen.Text = create.TextBoxcfgErstellen.Text+users[i] +"\n";
                }


                if (create.TextBoxcfgErstellen.Text == "[AllUsers]\n\n")
                {
                    create.TextBoxcfgErstellen.Text = GetLanguageString("Keine Dateien zum Einlesen gefunden!");
                    create.ButtonUebernehmen.IsEnabled = false;
                }


            }
            else
            {
                create.TextBoxcfgErstellen.Text = GetLanguageString("Kein Server in der Konfigurationsdatei eingetragen!");
                create.ButtonUebernehmen.IsEnabled = false;
            }
            create.ShowDialog();    
        }

        /// <summary>
        /// Alle Benutzer anzeigen, die uneingeschränkten Zugriff auf die USB-Schnittstellen haben
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_usbFullAccess_Click(object sender, RoutedEventArgs e)
        {
            // Lists the users whose block has a line that is exactly "*", or "*" followed by a
            // comment starting with '#'. The current text box content is committed to the selected
            // block first. Each name is listed once, and the count only includes listed users.
            UserFullAccess ufa = new UserFullAccess();
            ufa.mainWindowRefUFA = this;
            ufa.Title = GetLanguageString("Alle Benutzer mit USB-Vollzugriff");
            ufa.ButtonClose.Content = GetLanguageString("Schließen");
            int index = ListBoxWahl.SelectedIndex;
            if (index >= 0)
            {
                sortedtextblock[index] = TextBoxAusgabe.Text;
            }

            List<string> sortedListhelper = sortedtextblock.ToList();
            bool found = false;
            int userCount = 0;
            for (int i = 1; i < sortedListhelper.Count; i++)
            {
                string[] split = sortedListhelper[i].Split('\n');

                foreach (string rawLine in split)
                {
                    string line = rawLine.Trim(' ', '\t');

                    if (!String.IsNullOrWhiteSpace(rawLine))
                    {
                        // Example: "*" and "* # all" match, but "*abc" does not. The check is made
                        // on the line trimmed of spaces and tabs.
                        if (line.Equals("*") || (line.StartsWith("*") && line.Substring(1).Trim().StartsWith("#")))       // comment is " #" or "*#
                        {
                            if (!ufa.ListBoxUsbUserAccess.Items.Contains(sortednames[i].Trim('[', ']')))        // Duplikate im Array verhindern, falls mehrere "*"-Einträge vorliegen
                            {
                                ufa.ListBoxUsbUserAccess.Items.Add(sortednames[i].Trim('[', ']'));
                                userCount++;
                                found = true;
                            }
                        }
                    }

                }

            }

            if (!found)
            {
                ufa.ListBoxUsbUserAccess.Items.Add(GetLanguageString("Keinen Benutzer mit USB-Vollzugriff gefunden."));
            }

            showUsbFullAccess = true;
            ufa.LabelUserCount.Content = userCount + GetLanguageString(" Benutzer");

            ufa.ShowDialog();
        }

        /// <summary>
        /// Alle PowerUser anzeigen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_usbPowerUser_Click(object sender, RoutedEventArgs e)
        {
            // Same as the full-access list, but it matches a line ">poweruser" in any case,
            // optionally followed by a '#' comment. Substring(10) skips exactly the ten characters
            // of ">poweruser".
            UserFullAccess ufa = new UserFullAccess();
            ufa.mainWindowRefUFA = this;
            ufa.Title = GetLanguageString("Alle PowerUser");
            ufa.ButtonClose.Content = GetLanguageString("Schließen");
            int index = ListBoxWahl.SelectedIndex;
            if (index >= 0)
            {
                sortedtextblock[index] = TextBoxAusgabe.Text;
            }

            bool found = false;
            int userCount = 0;
            for (int i = 1; i < textblock.Count; i++)
            {
                string[] split = sortedtextblock[i].Split('\n');

                foreach (string rawLine in split)
                {
                    string line = rawLine.Trim(' ', '\t');

                    if (!String.IsNullOrWhiteSpace(rawLine))
                    {
                        if (line.ToLower().Equals(">poweruser") || (line.ToLower().StartsWith(">poweruser") && line.ToLower().Substring(10).Trim().StartsWith("#")))       // comment is " #"
                        {
                            if (!ufa.ListBoxUsbUserAccess.Items.Contains(sortednames[i].Trim('[', ']')))        // Duplikate im Array verhindern, falls mehrere Einträge vorliegen
                            {
                                ufa.ListBoxUsbUserAccess.Items.Add(sortednames[i].Trim('[', ']'));
                                userCount++;
                                found = true;
                            }
                        }
                    }

                }

            }


            if (!found)
            {
                ufa.ListBoxUsbUserAccess.Items.Add(GetLanguageString("Keine PowerUser gefunden."));
            }

            showPowerUser = true;
            ufa.LabelUserCount.Content = userCount + GetLanguageString(" Benutzer");

            ufa.ShowDialog();
        }

        /// <summary>
        /// Hover handlers switch to the hand cursor over the clickable images and back to the arrow
        /// when the mouse leaves.
        /// </summary>
        private void ImageNewUser_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageNewUser_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void ImageNewUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
                NewUser();
        }

        /// <summary>
        /// Deleting only works while the search box is empty, so the list indices refer to the
        /// sorted collections. Errors are swallowed.
        /// </summary>
        private void ImageDeleteUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (TextBoxSuche.Text.Length == 0)
                {
                    DeleteUser();
                }
            }
            catch (Exception) { }
        }

        private void ImageUSB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reloading replaces the text box content, so change tracking is paused. After a
            // switch that was not cancelled, the unsaved mark is cleared.
            gl_TextChangeDontFire = true;
            ShowUsbCfg();
            if (changeResult == "cancel")
            {
                ImageUSBActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageUSBActive.Visibility = Visibility.Visible;
                gl_TextHasChanged = false;
                ButtonSpeichern.FontWeight = FontWeights.Normal;

            }
            // The full-access and PowerUser lists scan usb.cfg syntax, so they are offered for the
            // USB file and turned off by the other device buttons.
            MenuItemPowerUser.IsEnabled = true;
            MenuItemFullAccess.IsEnabled = true;
            gl_TextChangeDontFire = false;

        }

        /// <summary>
        /// Shows cd.cfg. The AllUsers warning applies only to usb.cfg, so it is hidden.
        /// </summary>
        private void ImageCD_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowCdCfg();
            if (changeResult == "cancel")
            {
                ImageCDActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageCDActive.Visibility = Visibility.Visible;
                gl_TextHasChanged = false;
                ButtonSpeichern.FontWeight = FontWeights.Normal;
            }
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;
            gl_TextChangeDontFire = false;
        }
        /// <summary>
        /// Shows floppy.cfg with the warning hidden. The highlight is set only if the switch was
        /// not cancelled.
        /// </summary>
        private void ImageFloppy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFloppyCfg();
            if (changeResult == "cancel")
            {
                ImageFloppyActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageFloppyActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            gl_TextChangeDontFire = false;
        }

        private void ImageEsata_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowEsataCfg();
            if (changeResult == "cancel")
            {
                ImageEsataActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageEsataActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            gl_TextChangeDontFire = false;
        }

        private void ImageFireWire_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFirewireCfg();
            if (changeResult == "cancel")
            {
                ImageFireWireActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageFireWireActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            gl_TextChangeDontFire = false;
        }

        private void ImageSdCard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowSDCardCfg();
            if (changeResult == "cancel")
            {
                ImageSdCardActive.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageSdCardActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            gl_TextChangeDontFire = false;
        }

        private void ImageEditor_MouseUp(object sender, MouseButtonEventArgs e)
        {

            OpenWithEditor();

        }

        private void OpenWithEditor()
        {
            string dir = "";
            string filename = "";
            try
            {
                int i = path.LastIndexOf("\\");
                if (i > -1)
                {
                    dir = path.Substring(0, i);
                    filename = path.Substring(i + 1);

                    Directory.CreateDirectory(dir + @"\Backup");
                    File.Copy(path, dir + @"\Backup" + "\\" + filename + ".copy", true);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }

            if (File.Exists(dir + @"\Backup" + "\\" + filename + ".copy"))
            {
                Process.Start("notepad.exe", "\"" + dir + @"\Backup" + "\\" + filename + ".copy" + "\"");
            }
            else
            {
                MessageBox.Show(GetLanguageString("Datei nicht vorhanden."));
            }
        }

        private void ImageRestore_MouseUp(object sender, MouseButtonEventArgs e)
        {

            RestoreOldVersion();

        }

        /// <summary>
        /// Looks up the folder of the open file, which also sets path again, and lets the modal
        /// restore dialog choose from its Backup subfolder.
        /// </summary>
        private void RestoreOldVersion()
        {
            string backupDir = FindFilecfg("\\" + freigabeOrdner + "\\" + cfg_file);
            int pos = backupDir.LastIndexOf("\\");
            backupDir = backupDir.Substring(0, pos);
            RestoreFile rs = new RestoreFile(backupDir + @"\Backup");
            rs.LabelBackupPath.Content = backupDir + @"\Backup";
            rs.mainWindowRef = this;
            rs.ShowDialog();
        }


        /// <summary>
        /// Lets the window draw first and then loads through the dispatcher. The first callback
        /// runs at Normal priority and shows the reading message. The Background callback runs
        /// after it, checks the file, loads it and unlocks mouse input. Both Sleep calls block the
        /// UI thread for one second each.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {

            enable_buttons = false;
            ChangeButtonStatus();

            this.Dispatcher.BeginInvoke(
                              (Action)(() =>
                              {
                                  Thread.Sleep(1000);
                                  this.TextBoxAusgabe.Text = GetLanguageString("\nKonfigurationsdateien werden eingelesen...");
                              }));



            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                Thread.Sleep(1000);
                this.TextBoxAusgabe.TextAlignment = TextAlignment.Left;       //und wieder normal machen


                if (FileInUse())
                {
                    Aktualisieren();
                    sr.Close();
                }
                else
                {
                    Aktualisieren();
                }

                // This re-enables the mouse input that the constructor blocked.
                this.IsHitTestVisible = true;


            }));





        }

        private void ImageRestore_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageRestore_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void ImageEditor_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageEditor_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Asks a computer to apply the rules by creating a flag file named after it on the server
        /// share. It then shows a progress dialog and moves that name to the top of the history
        /// list. The history is saved to a text file under LOCALAPPDATA\temp, and write errors
        /// there are ignored.
        /// </summary>
        private void ImageApply_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ComboBoxApply.Text.Trim() != "")
            {
                // Changing Items can change the combo box text, so the typed name is kept here and
                // restored at the end.
                string backup = ComboBoxApply.Text;
                if (server.Trim() == "")
                {
                    MessageBox.Show(GetLanguageString("Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.") + Environment.NewLine
                        + Environment.NewLine + GetLanguageString("Im Verzeichnis ") + exe_path + GetLanguageString(" wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet."));
                    return;
                }
                try
                {
                    // Applying rules means dropping an empty "<computer>.flag" into the
                    // ServiceRestart folder of the DevicesRW$ share. A write error is shown, and
                    // nothing is reported as applied.
                    StreamWriter serviceRestart_flag = new StreamWriter(@"\\" + server + "\\DevicesRW$\\ServiceRestart\\" + ComboBoxApply.Text + ".flag", false, Encoding.Default);
                    serviceRestart_flag.Close();
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    return;
                }

                SaveDlgBox dlg = new SaveDlgBox("slow");
                dlg.LabelText.Content = GetLanguageString("Konfiguration wird auf '") + ComboBoxApply.Text + GetLanguageString("' angewendet...");
                dlg.Title = GetLanguageString("Konfiguration anwenden");
                dlg.ShowDialog();

                // Matching is case-insensitive, so "PC1" replaces an earlier "pc1" entry before
                // the name goes to the top.
                for (int i = 0; i < ComboBoxApply.Items.Count; i++)
                {
                    if (ComboBoxApply.Items[i].ToString().ToLower() == ComboBoxApply.Text.ToLower())
                    {
                        ComboBoxApply.Items.RemoveAt(i);
                    }
                }
                ComboBoxApply.Items.Insert(0, backup);


                try
                {
                    StreamWriter comboBoxHistoryWriter = new StreamWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\temp\" + "USBSecure_ComboBoxApplyHistory.txt", false, Encoding.Default);

                    for (int i = 0; i < ComboBoxApply.Items.Count; i++)
                    {
                        comboBoxHistoryWriter.WriteLine(ComboBoxApply.Items[i].ToString());
                    }
                    comboBoxHistoryWriter.Close();
                }
                catch (Exception)
                { }

                ComboBoxApply.Text = backup;

            }
            else
            {
                MessageBox.Show(GetLanguageString("Bitte Computernamen eingeben."));
            }
        }

        private void ImageApply_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageApply_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        //Executes a chosen process.
        public void StartProcess(string befehl, string argumente, bool wait)
        {
            // Prepare the process to run
            ProcessStartInfo start = new ProcessStartInfo();
            // Starts a program with the given arguments without a shell and without a console
            // window. When wait is true, it blocks the UI thread until the program exits. Close
            // only releases the Process object and does not stop the program.
            Process cmd = new Process();
            // Enter in the command line arguments, everything you would enter after the executable name itself
            start.Arguments = argumente;
            // Enter the executable to run, including the complete path
            start.FileName = befehl;
            cmd.StartInfo = start;
            start.CreateNoWindow = true;
            start.UseShellExecute = false;
            start.FileName = befehl;
            start.WindowStyle = ProcessWindowStyle.Normal;
            start.Arguments = argumente;

            // Tell code to wait for exit of process if chosen
            cmd.Start();
            if (wait)
            {
                cmd.WaitForExit();
            }
            cmd.Close();
        }


        private void Shortcut_ClickCtrlS(object sender, ExecutedRoutedEventArgs e)
        {
            if (ButtonSpeichern.IsEnabled)
            {
                // Suppresses change tracking while the save reloads the text box, and restores it
                // afterwards.
                savedWithCtrlS = true;
                ConfigSpeichern();
                savedWithCtrlS = false;
            }
        }

        private void Read_ComboBoxHistory()
        {
            try
            {
                // Reads the history written by ImageApply_MouseUp, one computer name per line. A
                // missing file leaves the combo box empty.
                string[] comboBoxHistoryItems = File.ReadLines(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\temp\" + "USBSecure_ComboBoxApplyHistory.txt").ToArray();

                for (int i = 0; i < comboBoxHistoryItems.Length; i++)
                {
                    ComboBoxApply.Items.Add(comboBoxHistoryItems[i]);
                }
            }
            catch (Exception) { };

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            RestoreOldVersion();
        }

        private void MenuItemOpenCopy_Click(object sender, RoutedEventArgs e)
        {
            OpenWithEditor();
        }

        private void MenuItemShowHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens a topic of the compiled help file in the program folder through hh.exe.
            Process.Start("hh.exe", @"mk:@MSITStore:" + exe_path + @"\USBSecure-Admin.chm::/Funktionsweise.htm");
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutDlgBox dlg = new AboutDlgBox();
            dlg.LabelAdminGui.Content = "USBSecure-Admin.exe Version " + version;

            dlg.TextBlockMoreTools.Text = "Weitere Tools...";
            dlg.Title = "Über USBSecure Professional";
            // The about text is English unless the detected language is "german".
            if (USBSecure_Language != "german")
            {
                dlg.TextBlockMoreTools.Text = "More tools...";
                dlg.Title = "About USBSecure Professional";
            }


            if (gl_domain.ToLower() == "zenriro")
            {
                dlg.LabelCopyright.Content = "von Robert Lanrevik 2019";
                dlg.TextBlockMoreTools.Visibility = Visibility.Hidden;
            }

            // Reads the file version of the installed program, first from the 32-bit Program Files
            // folder and then from the 64-bit one. It stays empty when neither exists.
            string USBSecure_Version = "";

            if (File.Exists(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe"))
            {
                FileVersionInfo fv = FileVersionInfo.GetVersionInfo(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe");
                USBSecure_Version = "Version " + fv.FileVersion;
            }
            else if (File.Exists(@"C:\Program Files\USBSecure\bin\USBSecure.exe"))
            {
                FileVersionInfo fv = FileVersionInfo.GetVersionInfo(@"C:\Program Files\USBSecure\bin\USBSecure.exe");
                USBSecure_Version = "Version " + fv.FileVersion;
            }

            dlg.LabelVersion.Content = "USBSecure Professional " + USBSecure_Version;
            dlg.ShowDialog();
        }

        private void MenuItemSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenSearchWindow();

        }

        public void OpenSearchWindow()
        {
            // The window is modeless and a new one is created for each call. The field keeps the
            // latest one for RenewSearchWindow.
            searchWindow = new SearchTextWindow();
            searchWindow.mainWindowRef = this;
            searchWindow.Show();
        }

        private void TextBoxAusgabe_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (savedWithCtrlS)
            {
                return;
            }
            if (gl_TextChangeDontFire)
            {
                return;
            }

            // Only edits made while the text box has focus count. Text set by code while focus is
            // elsewhere does not mark the file as changed.
            if (TextBoxAusgabe.IsFocused)
            {
                gl_TextHasChanged = true;
                gl_TextHasChangedforSearch = gl_TextHasChanged;
                textBoxAusgabeCursorStartPos = TextBoxAusgabe.SelectionStart;
                ButtonSpeichern.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// While the search box has focus, deleting and the two lists are disabled, because list
        /// indices then refer to search hits.
        /// </summary>
        private void TextBoxSuche_GotFocus(object sender, RoutedEventArgs e)
        {
            LabelSearch.Visibility = Visibility.Hidden;
            ImageDeleteUser.IsEnabled = false;
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;
        }

        /// <summary>
        /// The two lists come back only when the search box is empty, and then the placeholder
        /// label shows again.
        /// </summary>
        private void TextBoxSuche_LostFocus(object sender, RoutedEventArgs e)
        {
            ImageDeleteUser.IsEnabled = true;
            if (TextBoxSuche.Text.Length < 1)
            {
                MenuItemPowerUser.IsEnabled = true;
                MenuItemFullAccess.IsEnabled = true;
                LabelSearch.Visibility = Visibility.Visible;
            }
        }

        private int GetAnzahlUsbBenutzer()
        {
            int anzBenutzer = 0;

            // With the AllUsers block at index 1, that block and entry 0 are not users. Example:
            // {usb.cfg, [AllUsers], [a], [b]} gives 4 - 2 = 2. After a delete, names have no
            // brackets, so they are trimmed before the compare. Requires at least two names.
            if (name[1].ToLower().Trim('[', ']') == "allusers")
            {
                anzBenutzer = name.Count - 2;
            }
            else
            {
                anzBenutzer = name.Count - 1;
            }

            return anzBenutzer;
        }


        /// <summary>
        /// The German text is the key. For "german" it is returned unchanged. Otherwise the first
        /// matching branch gives the English text, and unknown keys come back unchanged. Example:
        /// "Speichern" gives "Save", and " Benutzer   |   " gives " user(s)   |   ".
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string GermanTranslate = ToTranslate;
            if (USBSecure_Language != "german")
            {
                // statusbar
                if (ToTranslate == "_Datei")
                {
                    GermanTranslate = "_File";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Restore einer Vorgängerversion...")
                {
                    GermanTranslate = "_Restore...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Beenden")
                {
                    GermanTranslate = "_Exit";
                    return GermanTranslate;
                }


                else if (ToTranslate == "_Bearbeiten")
                {
                    GermanTranslate = "_Edit";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Kopie im Editor öffnen")
                {
                    GermanTranslate = "_Open copy in editor";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_PowerUser auflisten")
                {
                    GermanTranslate = "List _PowerUsers";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Benutzer mit USB-Vollzugriff auflisten")
                {
                    GermanTranslate = "List _users with USB full access";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Suchen / Ersetzen")
                {
                    GermanTranslate = "Search / Replace";
                    return GermanTranslate;
                }

                else if (ToTranslate == "_Hilfe")
                {
                    GermanTranslate = "_Help";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Hilfe anzeigen")
                {
                    GermanTranslate = "_Show help";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Über USBSecure Professional...")
                {
                    GermanTranslate = "_About USBSecure Professional...";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Speichern")
                {
                    GermanTranslate = "Save";
                    return GermanTranslate;
                }
                else if (ToTranslate == " Benutzer   |   ")
                {
                    GermanTranslate = " user(s)   |   ";
                    return GermanTranslate;
                }
                else if (ToTranslate == "  Ermittle Dateipfad...")
                {
                    GermanTranslate = "  Detecting file path...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "\nSuche nach USBSecure Konfigurationsdateien...")
                {
                    GermanTranslate = "\nSearching for USBSecure configuration files...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "\nKonfigurationsdateien werden eingelesen...")
                {
                    GermanTranslate = "\nReading configuration files...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Datei enthält keinen AllUsers-Bereich")
                {
                    GermanTranslate = "No AllUsers section in this file";
                    return GermanTranslate;
                }


                else if (ToTranslate == "USB-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show USB rights";
                    return GermanTranslate;
                }
                else if (ToTranslate == "CD/DVD-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show CD/DVD rights";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Diskettenlaufwerk-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show floppy disk rights";
                    return GermanTranslate;
                }
                else if (ToTranslate == "eSATA-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show eSATA rights";
                    return GermanTranslate;
                }
                else if (ToTranslate == "FireWire-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show FireWire rights";
                    return GermanTranslate;
                }
                else if (ToTranslate == "SD-Card-Berechtigungen anzeigen")
                {
                    GermanTranslate = "Show SD card rights";
                    return GermanTranslate;
                }

                else if (ToTranslate == "Datei enthält keinen Text")
                {
                    GermanTranslate = "No text in this file";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten.\n\nFolgende Benutzer greifen darauf zu:\n\n")
                {
                    GermanTranslate = "File is in use by another user and will be opened in read-only mode. Possibly you have no write access to this file.\n\nThe following users are currently accessing this file:\n\n";
                    return GermanTranslate;
                }
                else if (ToTranslate == "\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.")
                {
                    GermanTranslate = "\nPlease try again later if you would like to make changes.";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Datei nicht gefunden! ")
                {
                    GermanTranslate = "File not found! ";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Bitte überprüfen Sie, ob...\n\n")
                {
                    GermanTranslate = "Please check if...\n\n";
                    return GermanTranslate;
                }
                else if (ToTranslate == "...der angegebene Pfad (")
                {
                    GermanTranslate = "...path (";
                    return GermanTranslate;
                }
                else if (ToTranslate == ") korrekt ist.\n\n")
                {
                    GermanTranslate = ") is correct.\n\n";
                    return GermanTranslate;
                }
                else if (ToTranslate == "...die gesuchten .cfg-Dateien im angegebenen Pfad existieren.")
                {
                    GermanTranslate = "...the .cfg files exist in this path.";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Bitte einen Benutzer wählen, den Sie entfernen möchten.")
                {
                    GermanTranslate = "Please choose a user to delete.";
                    return GermanTranslate;
                }
                else if (ToTranslate == " darf nicht entfernt werden.")
                {
                    GermanTranslate = " can't be removed.";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Möchten Sie Benutzer '")
                {
                    GermanTranslate = "Would you like to remove user '";
                    return GermanTranslate;
                }
                else if (ToTranslate == "' löschen?")
                {
                    GermanTranslate = "'?";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Benutzer löschen")
                {
                    GermanTranslate = "Delete user";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Freigabe ")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == " ist nicht erreichbar.\nSollen lokale Konfigurationsdateien eingelesen werden?")
                {
                    GermanTranslate = " ist not accessible. Would you like to open local configuration files instead?";
                    return GermanTranslate;
                }
                else if (ToTranslate == "USBSecure: Server nicht erreichbar")
                {
                    GermanTranslate = "USBSecure: Server not found";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Sie haben keine Schreibrechte auf dem Server.\nDie Dateien werden im Lesemodus geöffnet.\n")
                {
                    GermanTranslate = "No write access to server.\nFiles will be opened in read-only mode.\n";
                    return GermanTranslate;
                }



                else if (ToTranslate == "Die Konfigurationsdatei ")
                {
                    GermanTranslate = "Configuration file ";
                    return GermanTranslate;
                }
                else if (ToTranslate == " wurde geändert.\nMöchten Sie speichern?")
                {
                    GermanTranslate = " has been modified.\nWould you like to save the changes?";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Änderungen speichern")
                {
                    GermanTranslate = "Save changes";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Keinen Benutzer '")
                {
                    GermanTranslate = "No user found matching '";
                    return GermanTranslate;
                }
                else if (ToTranslate == "' gefunden")
                {
                    GermanTranslate = "'";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Fehler beim lesen der Dateien aus: ")
                {
                    GermanTranslate = "Error reading files from: ";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Keine Dateien zum Einlesen gefunden!")
                {
                    GermanTranslate = "No files found!";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Kein Server in der Konfigurationsdatei eingetragen!")
                {
                    GermanTranslate = "No server entry in configuration file!";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Keinen Benutzer mit USB-Vollzugriff gefunden.")
                {
                    GermanTranslate = "No users with USB full access.";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Keine PowerUser gefunden.")
                {
                    GermanTranslate = "No PowerUsers.";
                    return GermanTranslate;
                }
                else if (ToTranslate == " Benutzer")
                {
                    GermanTranslate = " user(s)";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Datei nicht vorhanden.")
                {
                    GermanTranslate = "File not found";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Konfiguration wird auf '")
                {
                    GermanTranslate = "Applying configuration to '";
                    return GermanTranslate;
                }
                else if (ToTranslate == "' angewendet...")
                {
                    GermanTranslate = "'...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Konfiguration anwenden")
                {
                    GermanTranslate = "Applying configuration";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Bitte Computernamen eingeben.")
                {
                    GermanTranslate = "Please specify a computer name.";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Änderungen werden gespeichert")
                {
                    GermanTranslate = "Saving configuration";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Konfiguration speichern")
                {
                    GermanTranslate = "Saving configuration";
                    return GermanTranslate;
                }


                else if (ToTranslate == "Alle Benutzer mit USB-Vollzugriff")
                {
                    GermanTranslate = "Users with USB full access";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Schließen")
                {
                    GermanTranslate = "Close";
                    return GermanTranslate;
                }

                else if (ToTranslate == "Alle PowerUser")
                {
                    GermanTranslate = "PowerUser(s)";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Auf Computer anwenden")
                {
                    GermanTranslate = "Apply to computer";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Suche...")
                {
                    GermanTranslate = "Search...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Suchen...                    STRG-F")
                {
                    GermanTranslate = "_Find...                    CTRL-F";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.")
                {
                    GermanTranslate = "No access to share \\\\<Server>\\devicesRW$ because the server name is unknown.";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Im Verzeichnis ")
                {
                    GermanTranslate = "Please copy a valid USBSecure.ini with entry \"Server = <Servername>\" into folder ";
                    return GermanTranslate;
                }
                else if (ToTranslate == " wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet.")
                {
                    GermanTranslate = ".";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Eine Vorgängerversion dieser Datei wiederherstellen")
                {
                    GermanTranslate = "Restore a previous version";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...")
                {
                    GermanTranslate = "Open a copy of this file in editor";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Neuer Benutzer")
                {
                    GermanTranslate = "Add user";
                    return GermanTranslate;
                }
                else if (ToTranslate == "Benutzer löschen")
                {
                    GermanTranslate = "Delete user";
                    return GermanTranslate;
                }
                else if (ToTranslate == "_Auswertung starten...")
                {
                    GermanTranslate = "_Create report...";
                    return GermanTranslate;
                }


                else if (ToTranslate == "_cfg-Datei erstellen...")
                {
                    GermanTranslate = "_Create cfg file...";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }
                else if (ToTranslate == "")
                {
                    GermanTranslate = "";
                    return GermanTranslate;
                }


            }
            // Reached for German, and for keys without an English branch, so untranslated texts
            // appear in German.
            return GermanTranslate;
        }

        /// <summary>
        /// The label covers the empty search box, and clicking it hides the label and moves focus
        /// to the box.
        /// </summary>
        private void LabelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LabelSearch.Visibility = Visibility.Hidden;
            TextBoxSuche.Focus();
        }

        private void LabelSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.IBeam;
        }

        private void LabelSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void TextBoxAusgabePreviewMouseDown_Event(object sender, MouseButtonEventArgs e)
        {
            this.RenewSearchWindow();
        }

        /// <summary>
        /// Runs at Background priority so that the click has already moved the caret. It stores the
        /// caret position and resets the search window's static firstTime and newStartIndx fields
        /// to true and 0.
        /// </summary>
        private void RenewSearchWindow()
        {
            if (searchWindow != null)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    this.textBoxAusgabeCursorStartPos = TextBoxAusgabe.SelectionStart;
                    SearchTextWindow.firstTime = true;
                    SearchTextWindow.newStartIndx = 0;
                }));
            }
        }

        private void GetOsDefaultLanguage()
        {
            // The language is set to "german" only when the InstallLanguage value equals the
            // string "0407", and to "english" otherwise.
            RegistryKey languageKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language");

            if (languageKey.GetValue("InstallLanguage").ToString() == "0407")
            {
                USBSecure_Language = "german";
            }
            else
            {
                USBSecure_Language = "english";
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the report dialog as a modeless window and gives it this window to work on.
        /// </summary>
        private void MenuItemEvaluation_Click(object sender, RoutedEventArgs e)
        {
            ReportDlgBox dlg = new ReportDlgBox();
            dlg.mainWindowRef = this;
            dlg.Show();

        }
    }
}
