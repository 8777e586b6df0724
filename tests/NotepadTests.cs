/*
 * Drives Notepad's main form through its non-public menu and button handlers and checks the text,
 * the title, the files and the dialogs that appear. Pad builds and shows the form, reaches fields
 * and handlers by reflection, and answers modal dialogs from a timer while a handler is blocked on
 * them. NotepadJobs puts the font and zoom registry values back after each test.
 * NotepadServicesRules calls the static NotepadServices directly, on a bare text box that it
 * registers with Initialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Notepad;
using Xunit;

namespace Suite.Tests
{
	/// <summary>Builds Notepad's form as Main does, runs its handlers and answers the dialogs they raise.</summary>
	static class Pad
	{
		/// <summary>
		/// Covers private and public instance members, so a single lookup finds designer fields and
		/// handlers whatever their access.
		/// </summary>
		const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		/// <summary>
		/// Pumps pending messages once after showing the form, so that the work queued by showing
		/// it has run before the test looks at the controls.
		/// </summary>
		public static Notepad.Form1 Open(params string[] args)
		{
			Notepad.Form1 form = new Notepad.Form1(args);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Looks the field up on Form1's type. A name that is not a field of Form1 makes GetField
		/// return null, and the call then throws.
		/// </summary>
		public static T Get<T>(Form form, string field) { return (T)typeof(Notepad.Form1).GetField(field, Any).GetValue(form); }

		public static TextBox Text(Form form) { return Get<TextBox>(form, "textBox1"); }

		/// <summary>
		/// Stands in for a menu click by passing the form as sender and empty event args, so the
		/// named handler must take exactly an object and an EventArgs.
		/// </summary>
		public static void Click(Form form, string handler)
		{
			typeof(Notepad.Form1).GetMethod(handler, Any).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		/// <summary>
		/// Runs act while a timer answers each dialog that opens, in turn: a message box by the button with the
		/// given text, a file dialog ("file:path") by typing the path into its focused box and accepting.
		/// Returns "caption: text" of each dialog seen; a dialog beyond the answers is cancelled and shown as such.
		/// </summary>
		public static List<string> Answer(Action act, params string[] answers)
		{
			List<string> seen = new List<string>();
			Queue<string> queue = new Queue<string>(answers);
			// A Windows Forms timer ticks on this thread's message loop, so it fires only while
			// act sits inside a modal dialog's loop. That is how answers reach dialogs that block
			// act.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// With no visible modal form open, the tick does nothing and the next tick looks
				// again.
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				string answer = (queue.Count > 0) ? queue.Dequeue() : "Cancel";
				// Only dialogs that have a msgbox_text field add its value; any other dialog is
				// recorded as its caption followed by an empty text.
				FieldInfo text = dialog.GetType().GetField("msgbox_text", Any);
				seen.Add(dialog.Text + ": " + ((text != null) ? text.GetValue(dialog) : ""));
				// A file dialog is answered by setting the text of whichever control has focus and
				// pressing its accept button, so the path box must be focused when the dialog
				// opens.
				if (answer.StartsWith("file:"))
				{
					dialog.ActiveControl.Text = answer.Substring(5);
					((Button)dialog.AcceptButton).PerformClick();
					return;
				}
				// The match must be exact, so "Yes", "OK" and "Cancel" have to equal the labels.
				// Buttons nested inside panels are found too.
				foreach (Button button in All(dialog).OfType<Button>())
					if (button.Text == answer)
					{
						button.PerformClick();
						return;
					}
				// Closing the dialog ends its modal loop, so act can go on instead of hanging on a
				// dialog whose buttons the answer does not fit.
				dialog.Close();
			};
			// An Application.Exit of another test leaves quit messages posted to Mono's hidden parent window; DoEvents
			// stops at them, and the next dialog would end at once. They are taken off this thread's queue first.
			Application.DoEvents();
			// Reaches the X11 driver by reflection to get this thread's event queue. On any other
			// backend GetType returns null and the next line throws.
			Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			object events = x11.GetMethod("ThreadQueue", Any).Invoke(x11.GetMethod("GetInstance").Invoke(null, null), new object[] { System.Threading.Thread.CurrentThread });
			while ((int)events.GetType().GetProperty("Count", Any).GetValue(events) > 0)
			{
				object head = events.GetType().GetMethod("Peek", Any).Invoke(events, null);
				object message = head.GetType().GetField("ClientMessageEvent", Any).GetValue(head);
				// Only posted messages whose ptr2 is 0x12 are removed. The loop stops at the first
				// other event and leaves it and everything after it queued.
				if (!message.GetType().GetField("message_type", Any).GetValue(message).Equals(x11.GetField("PostAtom", Any | BindingFlags.Static).GetValue(null))
					|| (IntPtr)message.GetType().GetField("ptr2", Any).GetValue(message) != (IntPtr)0x12)
					break;
				events.GetType().GetMethod("Dequeue", Any).Invoke(events, null);
				Application.DoEvents();
			}
			timer.Start();
			// The timer is disposed even when act throws, so it cannot answer dialogs of a later
			// test.
			try { act(); }
			finally { timer.Dispose(); }
			// Answers left in the queue mean that fewer dialogs appeared than the test expected;
			// the message lists the dialogs that did appear.
			Assert.True(queue.Count == 0, "unanswered: " + string.Join(", ", seen));
			return seen;
		}

		/// <summary>
		/// Walks the control tree depth first, yielding a parent before its children.
		/// </summary>
		static IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in All(c))
					yield return child;
			}
		}

		/// <summary>
		/// Each call writes into a fresh temp folder, so tests never share a note file.
		/// </summary>
		public static string File(string text)
		{
			string path = Path.Combine(Run.Temp("notepad"), "note.txt");
			System.IO.File.WriteAllText(path, text);
			return path;
		}
	}

	/// <summary>Closing the form stores the font and zoom in the user's registry: each test puts them back.</summary>
	public class NotepadJobs : IDisposable
	{
		const string Settings = "Software\\Notepad\\Settings";
		/// <summary>
		/// xUnit builds a new instance for each test, so each test captures the values it started
		/// with. CreateSubKey also creates the key when it is missing.
		/// </summary>
		readonly object font = Registry.CurrentUser.CreateSubKey(Settings).GetValue("Font");
		readonly object zoom = Registry.CurrentUser.CreateSubKey(Settings).GetValue("Zoom");

		public void Dispose()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(Settings);
			foreach (var pair in new[] { Tuple.Create("Font", font), Tuple.Create("Zoom", zoom) })
				if (pair.Item2 == null) key.DeleteValue(pair.Item1, false); else key.SetValue(pair.Item1, pair.Item2);
			key.Close();
		}

		[Fact]
		public void OpensTheFileNamedOnTheCommandLine()
		{
			string path = Pad.File("Hello world");
			using (Notepad.Form1 form = Pad.Open(path))
			{
				Assert.Equal("Hello world", Pad.Text(form).Text);
				Assert.Equal("note.txt", form.Text);
				// After loading, the caret is expected at the start with nothing selected.
				Assert.Equal(new[] { 0, 0 }, new[] { Pad.Text(form).SelectionStart, Pad.Text(form).SelectionLength });
			}
		}

		[Fact]
		public void SaveAsWritesANewFileAndChangesAreAskedAboutBeforeNewAndClosing()
		{
			string path = Pad.File("first");
			string other = Path.Combine(Path.GetDirectoryName(path), "other.txt");
			Notepad.Form1 form = Pad.Open(path);
			TextBox text = Pad.Text(form);
			text.AppendText(" second");
			// Save As raises one file dialog, which is answered with the new path. The original
			// file keeps "first", as the last assertion checks.
			Pad.Answer(() => Pad.Click(form, "menuItemSaveAs_Click"), "file:" + other);
			Assert.Equal("first second", File.ReadAllText(other));
			Assert.Equal("other.txt", form.Text);

			text.AppendText(" third");
			// New on changed text asks once. Cancel keeps the text, and the question names
			// other.txt, which shows that Save As moved the title.
			List<string> seen = Pad.Answer(() => Pad.Click(form, "menuItemNew_Click"), "Cancel");
			Assert.Equal(new[] { "Unsaved changes: You have unsaved changes on other.txt. Do you want to save your changes?" }, seen);
			Assert.Equal("first second third", text.Text);
			Pad.Answer(() => Pad.Click(form, "menuItemExit_Click"), "Cancel");
			Assert.True(form.Visible);

			// The form is not in a using block because Close disposes it here. Answering Yes saves
			// into other.txt, the current file, before the form is disposed.
			Pad.Answer(() => form.Close(), "Yes");
			Assert.True(form.IsDisposed);
			Assert.Equal("first second third", File.ReadAllText(other));
			Assert.Equal("first", File.ReadAllText(path));
		}

		[Fact]
		public void CutPasteAndInsertDateChangeTheText()
		{
			using (Notepad.Form1 form = Pad.Open(Pad.File("Hello world")))
			{
				TextBox text = Pad.Text(form);
				// Cutting the first 6 characters of "Hello world" leaves "world", and pasting at
				// 5, its end, gives "worldHello ". The Edit popup handler runs first, as opening
				// the menu would, and Cut is expected to be enabled for the selection.
				text.Select(0, 6);
				Pad.Click(form, "menuItemEdit_Popup");
				Assert.True(Pad.Get<MenuItem>(form, "menuItemCut").Enabled);
				Pad.Click(form, "menuItemCut_Click");
				Assert.Equal("world", text.Text);
				text.Select(5, 0);
				Pad.Click(form, "menuItemEditPaste_Click");
				Assert.Equal("worldHello ", text.Text);
				Pad.Click(form, "menuItemInsertDate_Click");
				// The date goes in at the caret, after the 11 characters of "worldHello ", so the
				// rest of the text must parse as a time within two minutes of now.
				DateTime date = DateTime.Parse(text.Text.Substring(11));
				Assert.True(Math.Abs((DateTime.Now - date).TotalMinutes) < 2);
			}
		}

		[Fact]
		public void FindHonoursMatchCaseRefusesAnEmptyTermAndReplaceAllAsksFirst()
		{
			using (Notepad.Form1 form = Pad.Open(Pad.File("The cat, the CAT.")))
			{
				TextBox text = Pad.Text(form), find = Pad.Get<TextBox>(form, "textBoxFind");
				Pad.Click(form, "menuItemFind_Click");
				text.Select(0, 0);
				find.Text = "CAT";
				// Ignoring case, "CAT" first matches the "cat" at 4 of "The cat, the CAT."; with
				// Match Case set, the only exact match is at 13.
				Pad.Click(form, "buttonFind_Click");
				Assert.Equal(4, text.SelectionStart);
				Pad.Get<CheckBox>(form, "checkBoxCase").Checked = true;
				text.Select(0, 0);
				Pad.Click(form, "buttonFind_Click");
				Assert.Equal(13, text.SelectionStart);

				find.Text = "";
				Assert.Equal(new[] { "Notepad: Nothing to search for'" }, Pad.Answer(() => Pad.Click(form, "buttonFind_Click"), "OK"));

				find.Text = "the";
				Pad.Get<TextBox>(form, "textBoxReplace").Text = "a";
				Pad.Get<CheckBox>(form, "checkBoxCase").Checked = false;
				Pad.Get<CheckBox>(form, "checkBoxReplaceAll").Checked = true;
				// With Replace All checked, a confirmation comes first. Cancel leaves the text
				// unchanged, so the second run needs two OKs: one for the confirmation and one for
				// the report, which is seen[1].
				Pad.Answer(() => Pad.Click(form, "buttonReplace_Click"), "Cancel");
				Assert.Equal("The cat, the CAT.", text.Text);
				List<string> seen = Pad.Answer(() => Pad.Click(form, "buttonReplace_Click"), "OK", "OK");
				Assert.Equal("Replace All: 'the' replaced with 'a'", seen[1]);
				// Ignoring case, "the" matches both "The" and "the", so both become "a".
				Assert.Equal("a cat, a CAT.", text.Text);
			}
		}

		[Fact]
		public void FixedFontAndZoomAreBackAfterARestart()
		{
			Notepad.Form1 form = Pad.Open();
			Pad.Click(form, "menuItemFontFixed_Click");
			Pad.Click(form, "menuItemMag2x_Click");
			// The first form is closed outside a using block and a second one is opened with no
			// file, so the font and zoom it shows must be read back from what the first form
			// stored when it closed.
			form.Close();
			using (form = Pad.Open())
			{
				Font shown = Pad.Text(form).Font;
				Assert.Equal(new object[] { "Courier New", 14F, FontStyle.Bold }, new object[] { shown.OriginalFontName, shown.Size, shown.Style });
				Assert.True(Pad.Get<MenuItem>(form, "menuItemMag2x").Checked && Pad.Get<MenuItem>(form, "menuItemFontFixed").Checked);
				Pad.Click(form, "menuItemWrap_Click");
				Assert.False(Pad.Text(form).WordWrap);
			}
		}

		[Fact]
		public void AboutShowsTheProgram()
		{
			using (Notepad.Form1 form = Pad.Open())
			{
				List<string> seen = Pad.Answer(() => Pad.Click(form, "menuItemAbout_Click"), "OK");
				// The About box's caption and the start of its text are checked, not the version
				// number itself.
				Assert.StartsWith("About Notepad: Notepad\nVersion ", seen[0]);
			}
		}
	}

	public class NotepadServicesRules
	{
		/// <summary>
		/// NotepadServices' static methods act on the box passed to Initialize. The selection is
		/// set afterwards, to place the caret where the row needs it.
		/// </summary>
		static TextBox Box(string text, int start, int length)
		{
			TextBox box = new TextBox { Multiline = true, Text = text };
			NotepadServices.Initialize(box);
			box.Select(start, length);
			return box;
		}

		/// <summary>
		/// Row one: from the caret at 5, case-sensitive "cat" has no later match, so the search
		/// wraps and selects 4, which the message reports one-based as the 5. position. Row two:
		/// the selected "cat" at 2 is the only match. Row four: the whole 15-character text is
		/// selected, so the search wraps to 0.
		/// </summary>
		[Theory]
		[InlineData("The cat, the CAT.", 5, 0, "cat", true, 4, "Search Result: You found 'cat' at the 5. position.")]
		[InlineData("a cat", 2, 3, "cat", false, 2, "Search Result: You only found 'cat' at the 3. position.")]
		[InlineData("a cat", 0, 1, "dog", false, 0, "Search Result: 'dog' not found.")]
		[InlineData("milk\nbread\nmilk", 0, 15, "milk", false, 0, "Search Result: You found 'milk' at the 1. position.")]
		public void FindSelectsTheNextMatchAfterTheCaretAndGoesOnFromTheTop(string text, int start, int length, string term, bool matchCase, int found, string message)
		{
			TextBox box = Box(text, start, length);
			bool result = false;
			List<string> seen = Pad.Answer(() => result = NotepadServices.Find(term, matchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase), message == "" ? new string[0] : new[] { "OK" });
			Assert.Equal(message, string.Join("|", seen));
			// On success the selection length is the term's length. On failure the old selection
			// is kept, as row three shows with its length of 1.
			Assert.Equal(new[] { found, result ? term.Length : length }, new[] { box.SelectionStart, box.SelectionLength });
		}

		[Fact]
		public void ReplaceSwapsOnlyASelectedMatchThenFindsTheNext()
		{
			// With "Cat" at 4 selected, case-sensitive "cat" does not equal the selection, so
			// nothing is replaced and the next match, at 8, is selected. The second call replaces
			// that selected match with "dog" and then wraps around to find the match at 0.
			TextBox box = Box("cat Cat cat", 4, 3);
			NotepadServices.Replace("cat", "dog", StringComparison.CurrentCulture);
			Assert.Equal(new object[] { "cat Cat cat", 8 }, new object[] { box.Text, box.SelectionStart });
			List<string> seen = Pad.Answer(() => NotepadServices.Replace("cat", "dog", StringComparison.CurrentCulture), "OK");
			Assert.Equal(new object[] { "cat Cat dog", 0, "Search Result: You found 'cat' at the 1. position." }, new object[] { box.Text, box.SelectionStart, seen[0] });
		}

		[Theory]
		[InlineData("cat", true, "dog Cat dog", 2, "Replace All: 'cat' replaced with 'dog'")]
		[InlineData("bird", false, "cat Cat cat", 0, "Search Result: 'bird' not found.")]
		public void ReplaceAllReplacesEveryMatchOrSaysNoneWasFound(string term, bool matchCase, string text, int count, string message)
		{
			TextBox box = Box("cat Cat cat", 0, 0);
			int result = -1;
			List<string> seen = Pad.Answer(() => result = NotepadServices.ReplaceAll(term, "dog", matchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase), "OK");
			// Case-sensitive "cat" replaces only the two lower-case matches and returns 2. A term
			// with no match returns 0 and reports "not found" instead of a count.
			Assert.Equal(new object[] { text, count, message }, new object[] { box.Text, result, seen[0] });
		}

		[Fact]
		public void AFileThatCannotBeReadIsRefusedAndTheTextKept()
		{
			TextBox box = Box("draft", 0, 0);
			string path = Path.Combine(Run.Temp("notepad"), "missing.txt");
			bool result = true;
			List<string> seen = Pad.Answer(() => result = NotepadServices.Open(path), "OK");
			// Opening a file that is missing returns false and shows one message; the box text and
			// the "Untitled" title stay as they were.
			Assert.Equal(new object[] { false, "Open: Cannot open file '" + path + "'", "draft", "Untitled" }, new object[] { result, seen[0], box.Text, NotepadServices.FileTitle });
		}

		[Fact]
		public void ChangesThatCannotBeSavedAreKept()
		{
			string path = Pad.File("saved");
			TextBox box = Box("", 0, 0);
			NotepadServices.Open(path);
			// Deleting the folder after opening makes saving the changed text fail. The first
			// dialog asks about saving and is answered Yes, the second reports the Save error, and
			// IsTextDisposible returns false so the text is kept.
			Directory.Delete(Path.GetDirectoryName(path), true);
			box.AppendText(" and changed");
			bool result = true;
			List<string> seen = Pad.Answer(() => result = NotepadServices.IsTextDisposible(), "Yes", "OK");
			Assert.False(result);
			Assert.StartsWith("Save: ", seen[1]);
		}
	}
}
