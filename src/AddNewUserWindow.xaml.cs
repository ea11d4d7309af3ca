/*
 * Lets the user enter a new user name and device lines and adds them to the main window's user
 * lists. The save handler rejects an empty name or one that already exists, compared
 * case-insensitively with square brackets trimmed. It then clears the main window's search,
 * restores its unfiltered lists, appends the new entry, rebuilds the whole-file entry at index 0
 * and selects the new user. All state lives on the main window, reached through mainWindowRef, and
 * every visible text passes through GetLanguageString.
 */
namespace USBSecure_V1._0 {
	using System;
	using System.Collections.ObjectModel;
	using System.Text;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.IO;
	
	
	using Microsoft.Win32;
	/// <summary>
	/// Interaktionslogik für AddNewUserWindow.xaml
	/// </summary>
	public partial class AddNewUserWindow : Window
	{
		public FileStream fs;
		StreamWriter sw;
		
		/// <summary>
		/// Read from Application.Current.MainWindow when this window is created; every change made
		/// by ButtonUserJetztSpeichern goes through this reference.
		/// </summary>
		public MainWindow mainWindowRef = Application.Current.MainWindow as MainWindow;
		
		public AddNewUserWindow()
		{
			InitializeComponent();
			
			Title = GetLanguageString("Benutzer anlegen");
			LabelName.Content = GetLanguageString("Name des neuen Benutzers:");
			ButtonUserSpeichern.Content = GetLanguageString("Speichern");
			ButtonClose.Content = GetLanguageString("Schließen");
			ExpanderGeraete.Header = GetLanguageString("Geräte hinzufügen");
			LabelText.Content = GetLanguageString("Geräte des neuen Benutzers:");
			ButtonLoeschen.Content = GetLanguageString("Löschen");
			
			// The close button is both cancel and default, so Esc and Enter both close the window
			// rather than saving.
			ButtonClose.IsCancel = true;
			ButtonClose.IsDefault = true;
			
			Owner = Application.Current.MainWindow;
			
			TextBoxUserName.Focus();
		}
		
		private void ButtonUserSpeichern_Click(object sender, RoutedEventArgs e)
		{
			ButtonUserJetztSpeichern();
		}
		
		private void ButtonUserJetztSpeichern()
		{
			string benutzername = TextBoxUserName.Text;
			string geraeteText;
			int selectedIndex;
			string gesamtText;
			
			
			// Starts at 1 to skip the whole-file entry; brackets are trimmed and case is ignored,
			// so "[Alice]" and "alice" count as the same user.
			for (int i = 1; i < mainWindowRef.name.Count; i++)
			{
				if (string.Compare(mainWindowRef.name[i].Trim(new Char[] { '[', ']' }).ToUpper(), benutzername.Trim(new Char[] { '[', ']' }).ToUpper()) == 0)
				{
					System.Windows.MessageBox.Show(GetLanguageString("Ein Benutzer '") + TextBoxUserName.Text + GetLanguageString("' existiert bereits."), "Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					TextBoxUserName.Focus();
					TextBoxUserName.SelectAll();
					return;
				}
			}
			
			geraeteText = "";
			
			if (benutzername == "")
			{
				System.Windows.MessageBox.Show(GetLanguageString("Bitte einen Namen eingeben."), "Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			else
			{
				// Brackets are stripped and put back only for usb.cfg, so "[Bob]" or "Bob" becomes
				// "[Bob]" there and "Bob" in other files.
				benutzername = TextBoxUserName.Text.Trim(new Char[] { '[', ']' });
				if (MainWindow.cfg_file == "usb.cfg")
				{
					benutzername = "[" + benutzername + "]";
				}
				// Device text is kept with \n line ends and a trailing blank line; with no
				// devices, the usb.cfg block is just the name line followed by one blank line.
				if (TextBoxUserText.Text == "")
				{
					geraeteText = "\n";
				}
				else
				{
					geraeteText = TextBoxUserText.Text.Replace("\r", "") + "\n\n";
				}
				
				// The search is cleared and name is rebuilt from sortednames, so the new user
				// joins the full list and not a filtered search result.
				mainWindowRef.textbox_sucht = false;
				
				mainWindowRef.TextBoxSuche.Text = "";
				mainWindowRef.name = new ObservableCollection<string>(mainWindowRef.sortednames);
				// The last block must end in a blank line so the appended block stays separated
				// from it in the joined file text.
				if (!mainWindowRef.sortedtextblock[mainWindowRef.sortedtextblock.Count - 1].EndsWith("\n\n"))
				{
					mainWindowRef.sortedtextblock[mainWindowRef.sortedtextblock.Count - 1] += "\n";
				}
				mainWindowRef.textblock = new ObservableCollection<string>(mainWindowRef.sortedtextblock);
				// Dem aktuellen Block den geänderten Text zuordnen
				selectedIndex = mainWindowRef.ListBoxWahl.SelectedIndex;
				// Text edited in the output box is written back into the selected block before the
				// lists are rebuilt, so those edits are kept.
				if (selectedIndex >= 0)
				{
					mainWindowRef.textblock[selectedIndex] = mainWindowRef.TextBoxAusgabe.Text;
				}
				// Daten des neuen Benutzers erweitern
				mainWindowRef.name.Add(benutzername);
				// In usb.cfg the new block carries the device lines; in other files only the name
				// line is added and entry 0 is set to anfang_text.
				if (MainWindow.cfg_file == "usb.cfg") {
					mainWindowRef.textblock.Add(benutzername + "\n" + geraeteText);
				} else
				{
					mainWindowRef.textblock[0] = mainWindowRef.textblock[0].Replace(mainWindowRef.textblock[0], mainWindowRef.anfang_text);
					mainWindowRef.textblock.Add(benutzername + "\n");
				}
				mainWindowRef.SortUsers();
				// After SortUsers, entry 0 is rebuilt as anfang_text followed by each sorted block
				// from index 1, for example header + "[A]\n...\n\n" + "[Bob]\n\n".
				gesamtText = "";
				if (mainWindowRef.anfang_text != "")
				{
					gesamtText = mainWindowRef.anfang_text;
				}
				for (int j = 1; j < mainWindowRef.sortedtextblock.Count; j++)
				{
					gesamtText += mainWindowRef.sortedtextblock[j];
				}
				mainWindowRef.textblock[0] = gesamtText;
				mainWindowRef.file_changed = true;
				mainWindowRef.SortUsers();
				
				mainWindowRef.user_added = true;
				// The list box shows names without brackets, so the lookup uses the trimmed name;
				// if it is not found, the first entry is selected.
				selectedIndex = mainWindowRef.ListBoxWahl.Items.IndexOf(
					benutzername.Trim(new Char[] { '[', ']' })
				);
				if (selectedIndex > -1)
				{
					mainWindowRef.ListBoxWahl.SelectedIndex = selectedIndex;
				}
				else
				{
					mainWindowRef.ListBoxWahl.SelectedIndex = 0;
				}
				if (mainWindowRef.file_changed)
				{
					mainWindowRef.file_changed = false;
				}
				
				// The user count leaves out the whole-file entry, and in usb.cfg the AllUsers
				// entry too. For example, 7 names give 5 users in usb.cfg and 6 in cd.cfg. Below
				// 2 names the old count is kept.
				if (mainWindowRef.name.Count >= 2) {
					mainWindowRef.anzahl_benutzer = mainWindowRef.name.Count - (MainWindow.cfg_file == "usb.cfg" ? 2 : 1);
				}
				// Shows user count and file path, for example "  5 user(s)   |   " followed by the
				// path in English.
				mainWindowRef.LabelDateiname.Content = "  " + mainWindowRef.anzahl_benutzer + GetLanguageString(" Benutzer   |   ") + mainWindowRef.path;
				
				mainWindowRef.added_users_count++;
				
				// Marks the main window's text as unsaved and bolds its save button.
				mainWindowRef.gl_TextHasChanged = true;
				mainWindowRef.ButtonSpeichern.FontWeight = FontWeights.Bold;
				MessageBox.Show(GetLanguageString("Neuen Benutzer hinzugefügt."), "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				
				// The window stays open with the name selected, so further users can be added one
				// after another.
				TextBoxUserName.Focus();
				TextBoxUserName.SelectAll();
			}
		}
		
		void ButtonLoeschen_Click(object sender, RoutedEventArgs e)
		{
			TextBoxUserName.Clear();
			TextBoxUserText.Clear();
		}
		
		void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		
		private void OpenFile()
		{
			fs = new FileStream(
				mainWindowRef.path,
				FileMode.Create,
				FileAccess.Write,
				FileShare.Read
			);
			sw = new StreamWriter(fs, Encoding.Default);
		}
		
		/// <summary>
		/// Returns the text unchanged when the language is "german"; otherwise it maps each known
		/// German text to a fixed English one and returns unknown text as given, for example
		/// "Speichern" becomes "Save" and "Schließen" becomes "Cancel".
		/// </summary>
		public string GetLanguageString(string ToTranslate)
		{
			string ReturnString = ToTranslate;
			
			if (mainWindowRef.USBSecure_Language == "german")
			{
				return ToTranslate;
			}
			
			if (ToTranslate == "Benutzer anlegen")
			{
				ReturnString = "Add user"; return ReturnString;
			}
			
			if (ToTranslate == "Name des neuen Benutzers:")
			{
				ReturnString = "New user:"; return ReturnString;
			}
			
			if (ToTranslate == "Speichern")
			{
				ReturnString = "Save"; return ReturnString;
			}
			
			if (ToTranslate == "Schließen")
			{
				ReturnString = "Cancel"; return ReturnString;
			}
			
			if (ToTranslate == "Geräte hinzufügen")
			{
				ReturnString = "Add devices"; return ReturnString;
			}
			
			if (ToTranslate == "Geräte des neuen Benutzers:")
			{
				ReturnString = "Devices"; return ReturnString;
			}
			
			if (ToTranslate == "Ein Benutzer '")
			{
				ReturnString = "User '"; return ReturnString;
			}
			
			if (ToTranslate == "' existiert bereits.")
			{
				ReturnString = "' already exists."; return ReturnString;
			}
			
			if (ToTranslate == "Bitte einen Namen eingeben.")
			{
				ReturnString = "Please enter a name."; return ReturnString;
			}
			
			if (ToTranslate == " Benutzer   |   ")
			{
				ReturnString = " user(s)   |   "; return ReturnString;
			}
			
			if (ToTranslate == "Neuen Benutzer hinzugefügt.")
			{
				ReturnString = "Added user successfully."; return ReturnString;
			}
			
			if (ToTranslate == "Löschen")
			{
				ReturnString = "Clear"; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			if (ToTranslate == "")
			{
				ReturnString = ""; return ReturnString;
			}
			
			// Do nothing and return string
			return ReturnString;
		}
	}
}
