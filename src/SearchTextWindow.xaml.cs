/*
 * A find dialog over the main window's TextBoxAusgabe. Clicking Find next reads the start position
 * from two static fields shared by every instance of the dialog, and from the main window's caret
 * position and text-changed flag. It then selects and scrolls to the next match without regard to
 * case. The last search term is kept on the main window so the dialog reopens with it.
 */
using System;
using System.Windows;


namespace USBSecure_V1._0
{
    public partial class SearchTextWindow : Window
    {
        public MainWindow mainWindowRef = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Static, so these values outlive the dialog and carry over to the next one opened.
        /// </summary>
        public static bool firstTime = true;
        public static int newStartIndx = 0;

        public SearchTextWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Title = this.GetLanguageString("Suchen");
            LabelSuchbegriff.Content = this.GetLanguageString("Suchen nach:");
            ButtonWeitersuchen.Content = this.GetLanguageString("Weitersuchen");
            ButtonSchliessen.Content = this.GetLanguageString("Schließen");

            // Prefills the previous term, selected so that typing replaces it.
            TextBoxSuchbegriff.Text = mainWindowRef.textBoxSearchText;
            TextBoxSuchbegriff.SelectAll();
            TextBoxSuchbegriff.Focus();
        }

        /// <summary>
        /// The first search after opening, after a click into the text or after an edit starts at
        /// the caret. Every later one starts just past the previous hit, and after "not found" at
        /// the top again.
        /// </summary>
        private void ButtonWeitersuchen_Click(object sender, RoutedEventArgs e)
        {
            string suchbegriff = TextBoxSuchbegriff.Text;
            // An empty term does nothing and is not stored.
            if (suchbegriff == "")
            {
                return;
            }
            mainWindowRef.textBoxSearchText = suchbegriff;

            // The main window sets this flag. Clearing it here and forcing firstTime makes the
            // search restart from the caret.
            if (mainWindowRef.gl_TextHasChangedforSearch)
            {
                mainWindowRef.gl_TextHasChangedforSearch = false;
                firstTime = true;
            }
            int startIndx = newStartIndx;
            if (firstTime)
            {
                startIndx = mainWindowRef.textBoxAusgabeCursorStartPos;
                firstTime = false;
            }
            string text = mainWindowRef.TextBoxAusgabe.Text;
            // If the text has shrunk below the saved start, the search wraps to the top. IndexOf
            // throws when startIndex exceeds the length, but a start equal to the length is
            // allowed.
            if (startIndx > text.Length)
            {
                startIndx = 0;
            }

            // An ordinal match that ignores case: "USB" finds "usb".
            int treffer = text.IndexOf(suchbegriff, startIndx, StringComparison.OrdinalIgnoreCase);
            if (treffer > -1)
            {
                // Focus moves to the main text box so the selection made next is visible there.
                mainWindowRef.TextBoxAusgabe.Focus();
                mainWindowRef.TextBoxAusgabe.Select(treffer, suchbegriff.Length);
                mainWindowRef.TextBoxAusgabe.ScrollToLine(mainWindowRef.TextBoxAusgabe.GetLineIndexFromCharacterIndex(treffer));
                // Example: in "usb usb", searching "usb" hits 0, then starts at 3 and hits 4. It
                // then starts at 7, the length, finds nothing, and resets to 0.
                newStartIndx = treffer + suchbegriff.Length;
            }
            else
            {
                MessageBox.Show(this.GetLanguageString("Suchbegriff nicht gefunden: ") + suchbegriff, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                newStartIndx = 0;
            }
        }

        private void ButtonSchliessen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string GetLanguageString(string ToTranslate)
        {
            string sTranslated = ToTranslate;
            if (mainWindowRef.USBSecure_Language == "german")
            {
                return ToTranslate;
            }
            if (ToTranslate == "Suchen")
            {
                sTranslated = "Find";
            }
            if (ToTranslate == "Suchen nach:")
            {
                sTranslated = "Find what:";
            }
            if (ToTranslate == "Weitersuchen")
            {
                sTranslated = "Find next";
            }
            if (ToTranslate == "Schließen")
            {
                sTranslated = "Close";
            }
            if (ToTranslate == "Suchbegriff nicht gefunden: ")
            {
                sTranslated = "Text not found: ";
            }
            return (sTranslated);
        }
    }
}
