/*
 * File, edit and search actions of the editor, on the text box Form1 hands over at start-up. It
 * keeps the open file's name and whether the text changed since it was opened or saved, and asks
 * before changed text is thrown away. Each action that can fail tells the user and returns false,
 * so Form1 changes the title only on success. The messages are those of Properties/Resources.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Notepad.Properties;

namespace Notepad
{
    public static class NotepadServices
    {
        private static TextBox textBox;
        private static String fileName;
        private static Boolean changed;

        public static void Initialize(TextBox TextBox)
        {
            textBox = TextBox;
            fileName = null;
            changed = false;
            textBox.TextChanged += delegate { changed = true; };
        }

        /// <summary>
        /// The open file's name without its folder, or UntitledText before the text has a file.
        /// </summary>
        public static String FileTitle
        {
            get { return (fileName == null) ? Resources.UntitledText : Path.GetFileName(fileName); }
        }

        #region File

        /// <summary>
        /// Unchanged text may go at once. Otherwise the user is asked: Yes saves (and the text may
        /// go only if that worked), No gives the changes up (so Exit, which closes the form, asks
        /// once), Cancel keeps them.
        /// </summary>
        public static Boolean IsTextDisposible()
        {
            if (!changed)
                return true;
            switch (MessageBox.Show(
                String.Format(Resources.DialogConfirmSaveText, FileTitle),
                Resources.DialogConfirmSaveTitle,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1))
            {
                case DialogResult.Yes:
                    return Save();
                case DialogResult.No:
                    changed = false;
                    return true;
                default:
                    return false;
            }
        }

        public static Boolean New()
        {
            if (!IsTextDisposible())
                return false;
            setText(String.Empty, null);
            return true;
        }

        /// <summary>
        /// Asks about unsaved changes, then for a file of the FileFilters kinds.
        /// </summary>
        public static Boolean Open()
        {
            if (!IsTextDisposible())
                return false;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Resources.FileFilters;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                return Open(dialog.FileName);
            }
        }

        /// <summary>
        /// Loads the file at FilePath; a path that is no readable file is refused with a message and
        /// leaves the text as it was.
        /// </summary>
        public static Boolean Open(String FilePath)
        {
            String text;
            try
            {
                text = File.ReadAllText(FilePath);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format(Resources.DialogOpenErrorText, FilePath), Resources.DialogOpenErrorTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            setText(text, Path.GetFullPath(FilePath));
            return true;
        }

        /// <summary>
        /// Writes to the open file, or asks for a name when the text has none yet.
        /// </summary>
        public static Boolean Save()
        {
            if (fileName == null)
                return SaveAs();
            return write(fileName);
        }

        public static Boolean SaveAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Resources.FileFilters;
                if (fileName != null)
                    dialog.FileName = fileName;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                return write(dialog.FileName);
            }
        }

        private static Boolean write(String path)
        {
            try
            {
                File.WriteAllText(path, textBox.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.DialogSaveErrorTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            fileName = Path.GetFullPath(path);
            changed = false;
            return true;
        }

        private static void setText(String text, String path)
        {
            textBox.Text = text;
            // Mono selects the whole text when the box first gets the focus; the device leaves the caret at the start.
            textBox.Select(0, 0);
            fileName = path;
            changed = false;
        }
        #endregion

        #region Edit

        public static void Cut()
        {
            Copy();
            textBox.SelectedText = String.Empty;
        }

        public static void Copy()
        {
            if (textBox.SelectionLength > 0)
                Clipboard.SetDataObject(textBox.SelectedText);
        }

        /// <summary>
        /// Puts the clipboard's text (converted formats count, as for the Edit menu) in place of
        /// the selection.
        /// </summary>
        public static void Paste()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data != null && data.GetDataPresent(DataFormats.StringFormat, true))
                Paste((String)data.GetData(DataFormats.StringFormat, true));
        }

        public static void Paste(String Text)
        {
            textBox.SelectedText = Text;
        }
        #endregion

        #region Search

        /// <summary>
        /// Selects the next match after the caret (after the selection, so Find again moves on).
        /// With none up to the end of the text, the search goes on from the top and says so with
        /// the 1-based position found, " only " when that is the match already selected. No match
        /// anywhere is reported and leaves the selection as it was.
        /// </summary>
        public static Boolean Find(String Term, StringComparison Comparison)
        {
            int start = textBox.SelectionStart + textBox.SelectedText.Length;
            int index = textBox.Text.IndexOf(Term, start, Comparison);
            Boolean wrapped = (index < 0 && start > 0);
            if (wrapped)
                index = textBox.Text.IndexOf(Term, Comparison);
            if (index < 0)
            {
                MessageBox.Show(String.Format(Resources.DialogSearchNotFound, Term), Resources.DialogSearchResultTitle);
                return false;
            }
            Boolean same = (index == textBox.SelectionStart && Term.Length == textBox.SelectedText.Length);
            textBox.Select(index, Term.Length);
            textBox.ScrollToCaret();
            if (wrapped)
                MessageBox.Show(String.Format(Resources.DialogSearchResultText, (same) ? " only " : " ", Term, index + 1),
                    Resources.DialogSearchResultTitle);
            return true;
        }

        /// <summary>
        /// Replaces the selection when it is a match, then finds the next one.
        /// </summary>
        public static Boolean Replace(String Term, String Replacement, StringComparison Comparison)
        {
            if (String.Equals(textBox.SelectedText, Term, Comparison))
                textBox.SelectedText = Replacement;
            return Find(Term, Comparison);
        }

        /// <summary>
        /// Replaces every match in the whole text and returns how many there were; none is
        /// reported as not found and leaves the text untouched.
        /// </summary>
        public static int ReplaceAll(String Term, String Replacement, StringComparison Comparison)
        {
            String text = textBox.Text;
            StringBuilder result = new StringBuilder();
            int count = 0, last = 0, index;
            while ((index = text.IndexOf(Term, last, Comparison)) >= 0)
            {
                result.Append(text, last, index - last).Append(Replacement);
                last = index + Term.Length;
                count++;
            }
            if (count == 0)
            {
                MessageBox.Show(String.Format(Resources.DialogSearchNotFound, Term), Resources.DialogSearchResultTitle);
                return 0;
            }
            textBox.Text = result.Append(text, last, text.Length - last).ToString();
            MessageBox.Show(String.Format(Resources.DialogReplaceAllResultText, Term, Replacement), Resources.DialogReplaceAllTitle);
            return count;
        }
        #endregion
    }
}
