/*
 * Tests the folder browser by setting Program's statics as its Main would, building a
 * ScrollingPane and calling its mouse, key, paint and menu handlers directly. Base makes a run
 * folder holding a tree of folders and files, a copy of the shared default context and script
 * engine, a context t made from the test's elements, and a shell script for each action that
 * appends its own name to a file called ran. Context and program state are static, so Start resets
 * them before each load. Tests then read the listed names, ContextHandler's statics, the state
 * files under actions and the ran log.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Scroller;
using Xunit;

namespace Suite.Tests
{
	/// <summary>Starts Scroller as its Main does, in a run folder of its own holding the shared default
	/// context and script engine of out/GSlide, a context "t" of the test's elements and a folder tree/.</summary>
	static class Scroll
	{
		/// <summary>
		/// The tree holds folder a (with deep and in-a.txt), folder b and files f10.txt to f39.txt,
		/// 32 entries in all, which the browsing tests count on.
		/// </summary>
		public static string Base(string elements)
		{
			string dir = Run.Temp("scroller"), tree = Path.Combine(dir, "tree");
			Directory.CreateDirectory(Path.Combine(tree, "a", "deep"));
			Directory.CreateDirectory(Path.Combine(tree, "b"));
			for (int i = 10; i < 40; i++) File.WriteAllText(Path.Combine(tree, "f" + i + ".txt"), "");
			File.WriteAllText(Path.Combine(tree, "a", "in-a.txt"), "");
			Copy(Path.Combine(Run.Dir, "GSlide", "context", "default"), Path.Combine(dir, "context", "default"));
			Copy(Path.Combine(Run.Dir, "GSlide", "actions", "ScriptEngines"), Path.Combine(dir, "actions", "ScriptEngines"));
			Directory.CreateDirectory(Path.Combine(dir, "context", "t"));
			// The script settings are appended to every context t, so its actions resolve to the
			// sh scripts written below.
			File.WriteAllText(Path.Combine(dir, "context", "t", "context.xml"), "<context>" + elements + Scripts + "</context>");
			Directory.CreateDirectory(Path.Combine(dir, "actions", "ScriptEngines", "sh"));
			// Each script appends its name to ran, so the order of lines shows the order in which
			// the actions ran. The name hello_there matches the registered action "hello there".
			foreach (string name in "start exit open sweep hold bar hello_there".Split(' '))
				File.WriteAllText(Path.Combine(dir, "actions", "ScriptEngines", "sh", name + ".sh"), "echo " + name + " >> \"" + dir + "/ran\"\n");
			return dir;
		}

		/// <summary>
		/// Copies only the top-level files of a folder, not its subfolders.
		/// </summary>
		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}

		/// <summary>
		/// Resets every static that earlier tests could have changed, because all tests share one
		/// process. The screen size comes from the primary screen, the directory cache holds only
		/// the tree, pausing is off and messages are hidden before loadContext reads the context.
		/// </summary>
		public static ScrollingPane Start(string dir, string context)
		{
			Program.basePath = dir;
			Program.filter = "*.*";
			Program.screenX = Screen.PrimaryScreen.Bounds.Width;
			Program.screenY = Screen.PrimaryScreen.Bounds.Height;
			Program.contextList = new Hashtable();
			Program.directoryCache.Clear();
			Program.directoryCache.Add(Path.Combine(dir, "tree"));
			Program.paused = false;
			GMessage.showMessage = false;
			Program.loadContext(context);
			// The pane is built on the first cache entry, which is the tree.
			return new ScrollingPane((string)Program.directoryCache[0]);
		}

		public static void Call(ScrollingPane pane, string handler, EventArgs e)
		{
			// The handler may be private or public and gets the pane as sender.
			typeof(ScrollingPane).GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(pane, new object[] { pane, e });
		}

		public static MouseEventArgs At(int x, int y) { return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0); }

		/// <summary>The window's y of a list row, under the top bar.</summary>
		public static int Row(int row) { return ContextHandler.topBarImage.Height + row * ContextHandler.itemHeight + ContextHandler.itemHeight / 2; }

		/// <summary>
		/// A press and a release at the same point, with no move between them, make a tap on that
		/// row.
		/// </summary>
		public static void Tap(ScrollingPane pane, int row)
		{
			Call(pane, "ScrollingPane_MouseDown", At(20, Row(row)));
			Call(pane, "ScrollingPane_MouseUp", At(20, Row(row)));
		}

		/// <summary>
		/// The public key handler is called directly, so the pane does not need focus or even to be
		/// shown.
		/// </summary>
		public static void Key(ScrollingPane pane, Keys key) { pane.ScrollingPane_OnKeyPress(pane, new KeyEventArgs(key)); }

		public static string[] Names(ScrollingPane pane) { return pane.CurrentKList.kitems.Cast<KItem>().Select(i => i.name).ToArray(); }

		/// <summary>
		/// Defaults to the XML state; tests of JSON output pass GSlideState.js instead.
		/// </summary>
		public static string State(string dir, string file = "GSlideState.xml") { return File.ReadAllText(Path.Combine(dir, "actions", file)); }

		/// <summary>The scripts that ran (each writes its name), once `expected` of them have.</summary>
		public static string Ran(string dir, int expected)
		{
			string file = Path.Combine(dir, "ran");
			// The scripts run in their own processes, so the test waits up to about five seconds
			// for the number of lines to reach expected. The lines are then joined by spaces, so
			// "start bar" means start ran before bar.
			for (int i = 0; i < 50 && (!File.Exists(file) || File.ReadAllLines(file).Length < expected); i++) Thread.Sleep(100);
			return File.Exists(file) ? File.ReadAllText(file).Replace("\n", " ").Trim() : "";
		}

		const string Scripts = "<scriptEngine>ScriptEngine</scriptEngine><defaultScriptExt>sh</defaultScriptExt>";
	}

	public class ScrollerStartTests
	{
		[Fact]
		public void WithTheSharedDefaultContextListsFoldersThenFilesUnderTheTopBar()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "default");

			// Folders come before files, and the state file written at start already holds the
			// path of the first row, a.
			Assert.Equal(new[] { "a", "b", "f10.txt", "f11.txt" }, Scroll.Names(pane).Take(4));
			Assert.True(ContextHandler.topBarImage.Height > 1 && ContextHandler.itemSelectImage != null);
			Assert.Contains("<path>" + Path.Combine(dir, "tree", "a") + "</path>", Scroll.State(dir));
		}

		[Fact]
		public void AMissingContextStartsWithTheDefaultsAndListsTheFolder()
		{
			// Context t sets rows to 50 before the missing context is loaded, so getting 40 shows
			// that the defaults are put back rather than kept from t.
			string dir = Scroll.Base("<rowHeight>50</rowHeight>");
			Scroll.Start(dir, "t");
			ScrollingPane pane = Scroll.Start(dir, "nosuch");

			Assert.Equal(40, ContextHandler.itemHeight);
			Assert.Equal(new[] { "a", "b", "f10.txt" }, Scroll.Names(pane).Take(3));
		}
	}

	public class ScrollerBrowseTests
	{
		[Fact]
		public void DoubleClickOpensAFolderBackspaceGoesBackEndReloadsHomeOpensTheRoot()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// Tapping row 0 selects folder a, and the double-click opens it.
			Scroll.Tap(pane, 0);
			Scroll.Call(pane, "ScrollingPane_DoubleClick", EventArgs.Empty);
			Assert.Equal(new[] { "deep", "in-a.txt" }, Scroll.Names(pane));
			System.Drawing.Image rendered = pane.CurrentKList.theBitmap;
			Scroll.Key(pane, Keys.Back);
			Assert.Equal(Path.Combine(dir, "tree"), pane.currentDirectoryPath);
			// Going back disposes the bitmap drawn for a, so reading its Width throws. The tree
			// then lists a, b and its 30 files again.
			Assert.Throws<ArgumentException>(() => rendered.Width); // the list drawn before is disposed
			Assert.Equal(32, Scroll.Names(pane).Length);
			File.WriteAllText(Path.Combine(dir, "tree", "new.txt"), "");
			// End lists the folder again, so a file made after the first listing shows up.
			Scroll.Key(pane, Keys.End);
			Assert.Contains("new.txt", Scroll.Names(pane));
			Scroll.Key(pane, Keys.Home);
			// Home sets the path to a single backslash and lists the file-system root, which is
			// expected to hold tmp.
			Assert.Equal("\\", pane.currentDirectoryPath);
			Assert.Contains("tmp", Scroll.Names(pane));
		}
	}

	public class ScrollerSelectTests
	{
		[Theory]
		[InlineData("true", "GSlideState.xml", "<name>b</name>")]
		[InlineData("false", "GSlideState.js", "\"path\":\"")]
		public void ATapWritesTheItemAndTheStateInTheOutputFormat(string outputAsXML, string file, string expected)
		{
			string dir = Scroll.Base("<outputAsXML>" + outputAsXML + "</outputAsXML>");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// Row 1 is b. outputAsXML chooses which state file is written, and in either format
			// the path is checked with any backslash doubled.
			Scroll.Tap(pane, 1);
			Assert.Equal(1, pane.CurrentKList.selection);
			Assert.Contains(expected, Scroll.State(dir, file));
			Assert.Contains(Path.Combine(dir, "tree", "b").Replace("\\", "\\\\"), Scroll.State(dir, file));
			Assert.DoesNotContain("\";", Scroll.State(dir, file));
		}
	}

	public class ScrollerScrollTests
	{
		[Fact]
		public void DraggingALongListUpScrollsItAndItCoasts()
		{
			ScrollingPane pane = Scroll.Start(Scroll.Base(""), "t");
			KList list = pane.CurrentKList;

			// Pressing at y 400 and moving up in steps of 30 to y 200 drags the list by more than
			// 100.
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(100, 400));
			for (int y = 380; y >= 200; y -= 30) Scroll.Call(pane, "ScrollingPane_MouseMove", Scroll.At(100, y));
			int dragged = list.slidingY;
			Scroll.Call(pane, "ScrollingPane_MouseUp", Scroll.At(100, 200));
			Assert.True(dragged > 100);
			// After release, one screen tick moves the list further, so the drag left a speed
			// behind, and each velocity tick lowers that speed by exactly one.
			Assert.True(list.ScreenUpdateTick());
			Assert.True(list.slidingY > dragged);
			int coasting = list.veloc;
			list.VelocUpdateTick();
			Assert.Equal(coasting - 1, list.veloc);
		}

		[Fact]
		public void AListShorterThanTheScreenStaysAtTheTopWhileTheTimerTicks()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// Folder a has only two rows, so a screen tick leaves the offset at 0.
			pane.changeDirectory(Path.Combine(dir, "tree", "a"));
			pane.CurrentKList.ScreenUpdateTick();
			Assert.Equal(0, pane.CurrentKList.slidingY);
		}
	}

	public class ScrollerOpenTests
	{
		[Fact]
		public void DoubleClickOnAFileRunsOnDoubleClick()
		{
			string dir = Scroll.Base("<onDoubleClick>open.sh</onDoubleClick>");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// Row 2 is f10.txt, the first file. A double-click on a file runs onDoubleClick and
			// writes the state for that file.
			Scroll.Tap(pane, 2);
			Scroll.Call(pane, "ScrollingPane_DoubleClick", EventArgs.Empty);
			Assert.Equal("open", Scroll.Ran(dir, 1));
			Assert.Contains("<name>f10.txt</name>", Scroll.State(dir));
		}
	}

	public class ScrollerEventTests
	{
		[Fact]
		public void StartTopBarClickSweepAndTapAndHoldRunTheirActionsThroughTheScriptEngine()
		{
			string dir = Scroll.Base("<onApplicationStart>start.sh</onApplicationStart><onTopBarClick>bar.sh</onTopBarClick>"
				+ "<onSweepLeft>sweep.sh</onSweepLeft><onTapAndHold>hold.sh</onTapAndHold>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// onApplicationStart has already run by the time Start returns, before any input.
			Assert.Equal("start", Scroll.Ran(dir, 1));

			// A press at y 0 falls on the top bar.
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(100, 0));
			Assert.Equal("start bar", Scroll.Ran(dir, 2));
			// Moving 300 pixels to the left along one row counts as a sweep left rather than a
			// tap.
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(400, Scroll.Row(3)));
			Scroll.Call(pane, "ScrollingPane_MouseMove", Scroll.At(250, Scroll.Row(3)));
			Scroll.Call(pane, "ScrollingPane_MouseUp", Scroll.At(100, Scroll.Row(3)));
			Assert.Equal("start bar sweep", Scroll.Ran(dir, 3));
			// These calls go to the KList directly. A move of 2 by 3 pixels is expected to keep
			// the press a hold, and clickTime is set 1.5 seconds back so that the release counts
			// as tap-and-hold.
			pane.CurrentKList.MouseDown(Scroll.At(100, Scroll.Row(4)));
			pane.CurrentKList.MouseMove(Scroll.At(102, Scroll.Row(4) + 3));
			pane.CurrentKList.clickTime = DateTime.Now.AddSeconds(-1.5);
			pane.CurrentKList.MouseUp(Scroll.At(100, Scroll.Row(4)));
			Assert.Equal("start bar sweep hold", Scroll.Ran(dir, 4));
		}

		[Fact]
		public void DeactivateAndActivateRunTheirActions()
		{
			string dir = Scroll.Base("<onDeactivate>exit.sh</onDeactivate><onActivate>open.sh</onActivate>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// OnDeactivate and OnActivated are protected members of Form, invoked by reflection so
			// that no real window focus is needed.
			typeof(Form).GetMethod("OnDeactivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane, new object[] { EventArgs.Empty });
			Assert.Equal("exit", Scroll.Ran(dir, 1));
			typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane, new object[] { EventArgs.Empty });
			Assert.Equal("exit open", Scroll.Ran(dir, 2));
		}

		[Fact]
		public void OnAShortListAMoveWithNoButtonLeavesAMessageClickAndTapAndHoldAlone()
		{
			string dir = Scroll.Base("<onTapAndHold>hold.sh</onTapAndHold><onSweepRight>sweep.sh</onSweepRight>"
				+ "<onMessageClick>open.sh</onMessageClick><messageBackgroundImageName>../default/message.png</messageBackgroundImageName>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// Pressing Insert applies this callback file, which shows the message "Hi".
			File.WriteAllText(Path.Combine(dir, "actions", "ActionsCallback.xml"), "<methodCalls>" + ScrollerCallbackTests.Call("showmessage", "Hi", "100", "200") + "</methodCalls>");
			Scroll.Key(pane, Keys.Insert);
			// Folder a is short, so moves cannot scroll it. The test expects a move with no
			// button, followed by a press and a release at one point, to still count as a message
			// click, and the same on row 1 with the press dated 1.5 seconds back to count as
			// tap-and-hold rather than a sweep.
			pane.changeDirectory(Path.Combine(dir, "tree", "a"));
			Scroll.Tap(pane, 0);

			Scroll.Call(pane, "ScrollingPane_MouseMove", new MouseEventArgs(MouseButtons.None, 0, 300, 240, 0));
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(300, 240));
			Scroll.Call(pane, "ScrollingPane_MouseUp", Scroll.At(300, 240));
			Assert.Equal("open", Scroll.Ran(dir, 1));
			Scroll.Call(pane, "ScrollingPane_MouseMove", new MouseEventArgs(MouseButtons.None, 0, 20, Scroll.Row(1), 0));
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(20, Scroll.Row(1)));
			pane.CurrentKList.clickTime = DateTime.Now.AddSeconds(-1.5);
			Scroll.Call(pane, "ScrollingPane_MouseUp", Scroll.At(20, Scroll.Row(1)));
			Assert.Equal("open hold", Scroll.Ran(dir, 2));
		}
	}

	public class ScrollerCallbackTests
	{
		[Fact]
		public void InsertSavesTheStateAndAppliesActionsCallback()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");
			Scroll.Key(pane, Keys.Insert);
			// With no callback file present, Insert still saves the state.
			Assert.True(File.Exists(Path.Combine(dir, "actions", "GSlideState_Save.xml")));
			File.WriteAllText(Path.Combine(dir, "actions", "ActionsCallback.xml"), "<methodCalls>"
				+ Call("settopbartext", "New title") + Call("changedirectory", Path.Combine(dir, "tree", "a")) + "</methodCalls>");

			Scroll.Key(pane, Keys.Insert);
			Assert.Equal("New title", ContextHandler.topBarText);
			Assert.Equal(new[] { "deep", "in-a.txt" }, Scroll.Names(pane));
			// The saved state names tree, the folder before changedirectory, so the state is saved
			// before the calls in the file are applied. Both calls take effect, in file order.
			Assert.Contains("<currentFolder>" + Path.Combine(dir, "tree") + "</currentFolder>", Scroll.State(dir, "GSlideState_Save.xml"));
		}

		/// <summary>
		/// Each value becomes one string param, inserted as it is, so values must not contain XML
		/// markup characters.
		/// </summary>
		public static string Call(string method, params string[] values)
		{
			return "<methodCall><methodName>" + method + "</methodName><params>"
				+ string.Concat(values.Select(v => "<param><value><string>" + v + "</string></value></param>")) + "</params></methodCall>";
		}
	}

	public class ScrollerMenuTests
	{
		[Fact]
		public void TheRightMenuHoldsTheRegisteredActionsAndRunsThemTheLeftSoftKeyExits()
		{
			string dir = Scroll.Base("<registeredActions>hello there</registeredActions><onApplicationExit>exit.sh</onApplicationExit>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// The registered action is expected as the first entry of the second top-level menu.
			MenuItem item = pane.Menu.MenuItems[1].MenuItems[0];

			Assert.Equal("hello there", item.Text);
			pane.menuItem2_Click(item, EventArgs.Empty);
			// The action's text, with its space turned into an underscore, names the script that
			// runs; menuItem1 runs onApplicationExit.
			Assert.Equal("hello_there", Scroll.Ran(dir, 1));
			Scroll.Call(pane, "menuItem1_Click", EventArgs.Empty);
			Assert.Equal("hello_there exit", Scroll.Ran(dir, 2));
		}
	}

	public class ScrollerKeyTests
	{
		[Fact]
		public void EscHidesTheWindowSpaceAndPausePauseAndResume()
		{
			ScrollingPane pane = Scroll.Start(Scroll.Base(""), "t");
			// The pane is shown first so that Esc has a visible window to hide.
			pane.Show();

			Scroll.Key(pane, Keys.Space);
			Assert.True(Program.paused);
			Scroll.Key(pane, Keys.Pause);
			Assert.False(Program.paused);
			Scroll.Key(pane, Keys.Escape);
			Assert.False(pane.Visible);
		}
	}

	public class ScrollerActionRuleTests
	{
		[Fact]
		public void AContainerDoubleClickRunsOnContainerDoubleClickWhenItNamesAScript()
		{
			string dir = Scroll.Base("<onContainerDoubleClick>open.sh</onContainerDoubleClick>");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// When onContainerDoubleClick names a script, a double-click on folder a runs that
			// script and the pane stays in tree instead of opening a.
			Scroll.Tap(pane, 0);
			Scroll.Call(pane, "ScrollingPane_DoubleClick", EventArgs.Empty);
			Assert.Equal("open", Scroll.Ran(dir, 1));
			Assert.Equal(Path.Combine(dir, "tree"), pane.currentDirectoryPath);
		}

		[Fact]
		public void WithAScriptPathTheScriptIsTakenFromThatFolderUnderTheBasePath()
		{
			// The script path uses a backslash separator and is still expected to resolve to the
			// scripts folder under the run folder.
			string dir = Scroll.Base("<scriptPath>scripts\\</scriptPath><onApplicationStart>mine.sh</onApplicationStart>");
			Directory.CreateDirectory(Path.Combine(dir, "scripts"));
			File.WriteAllText(Path.Combine(dir, "scripts", "mine.sh"), "echo mine >> \"" + dir + "/ran\"\n");

			Scroll.Start(dir, "t");
			Assert.Equal("mine", Scroll.Ran(dir, 1));
		}
	}

	public class ScrollerCallbackRuleTests
	{
		/// <summary>
		/// Pressing Insert makes the pane apply the callback file just written.
		/// </summary>
		static void Apply(string dir, ScrollingPane pane, string calls)
		{
			File.WriteAllText(Path.Combine(dir, "actions", "ActionsCallback.xml"), "<methodCalls>" + calls + "</methodCalls>");
			Scroll.Key(pane, Keys.Insert);
		}

		[Fact]
		public void MethodCallsAreAppliedInTheOrderOfTheFile()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// Nine calls set T1 to T9, and only the last one applied survives, so T9 shows the
			// calls run in file order.
			Apply(dir, pane, string.Concat(Enumerable.Range(1, 9).Select(i => ScrollerCallbackTests.Call("settopbartext", "T" + i))));
			Assert.Equal("T9", ContextHandler.topBarText);
		}

		[Fact]
		public void ImagesAreLoadedFromTheContextFolderAndAMissingOneLeavesTheFormer()
		{
			string dir = Scroll.Base("<defaultItemIconName>../default/item.png</defaultItemIconName>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// bar.png exists only in context t's own folder, so finding it shows that image names
			// are resolved from the context folder. The missing item image leaves the name set by
			// the context.
			File.Copy(Path.Combine(dir, "context", "default", "topbar.png"), Path.Combine(dir, "context", "t", "bar.png"));

			Apply(dir, pane, ScrollerCallbackTests.Call("settopbarimage", "bar.png") + ScrollerCallbackTests.Call("setdefaultitemimage", "missing.png"));
			Assert.Equal(32, ContextHandler.topBarImage.Height);
			Assert.Equal("../default/item.png", ContextHandler.defaultImageName);
		}

		[Fact]
		public void JsonItemsRowHeightBorderHandlersAndMessagesTakeEffectAndDeleteCallbackRemovesTheFile()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");

			// One file carries several calls. setrowheight passes an int param rather than a
			// string, seteventhandler takes a handler name, a script and an empty third value, and
			// deletecallback removes the file afterwards.
			Apply(dir, pane, ScrollerCallbackTests.Call("loadfromjson", "{items:[{\"name\":\"one\",\"body\":\"1\"},{\"name\":\"two\",\"path\":\"/t\",\"container\":\"true\"}]}")
				+ "<methodCall><methodName>setrowheight</methodName><params><param><value><int>60</int></value></param></params></methodCall>"
				+ ScrollerCallbackTests.Call("seteventhandler", "onSweepLeft", "left.sh", "") + ScrollerCallbackTests.Call("showmessage", "Hello")
				+ ScrollerCallbackTests.Call("setbordercolor", "#00FF00") + ScrollerCallbackTests.Call("deletecallback"));
			Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0), ContextHandler.borderColorObject);
			Assert.Equal(new[] { "one", "two" }, Scroll.Names(pane));
			Assert.Equal("/t", ((KItem)pane.CurrentKList.kitems[1]).path);
			Assert.True(((KItem)pane.CurrentKList.kitems[1]).container);
			Assert.Equal(60, ContextHandler.itemHeight);
			Assert.Equal("left.sh", ContextHandler.onSweepLeft);
			Assert.True(GMessage.showMessage && GMessage.message == "Hello");
			Assert.False(File.Exists(Path.Combine(dir, "actions", "ActionsCallback.xml")));
		}
	}

	public class ScrollerDrawTests
	{
		static byte[] Bytes(System.Drawing.Bitmap b) { var m = new MemoryStream(); b.Save(m, System.Drawing.Imaging.ImageFormat.Bmp); return m.ToArray(); }

		[Fact]
		public void WithTheTopBarHiddenTheListIsDrawnFromTheTopTapsSelectTheRowUnderThePointerAndDragsScroll()
		{
			ScrollingPane pane = Scroll.Start(Scroll.Base("<showTopBar>false</showTopBar><topBarImageName>../default/topbar.png</topBarImageName>"), "t");
			var screen = new System.Drawing.Bitmap(Program.screenX, Program.screenY);
			using (var g = System.Drawing.Graphics.FromImage(screen))
			{
				g.Clear(System.Drawing.Color.Magenta);
				typeof(ScrollingPane).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane, new object[] { new PaintEventArgs(g, new System.Drawing.Rectangle(0, 0, screen.Width, screen.Height)) });
			}
			// With the top bar hidden, a pixel 5 from the top is painted over, and y itemHeight +
			// 5 falls on row 1, so rows start at y 0.
			Assert.NotEqual(System.Drawing.Color.Magenta.ToArgb(), screen.GetPixel(300, 5).ToArgb());

			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(20, ContextHandler.itemHeight + 5));
			Scroll.Call(pane, "ScrollingPane_MouseUp", Scroll.At(20, ContextHandler.itemHeight + 5));
			Assert.Equal(1, pane.CurrentKList.selection);
			Scroll.Call(pane, "ScrollingPane_MouseDown", Scroll.At(100, 400));
			for (int y = 380; y >= 200; y -= 30) Scroll.Call(pane, "ScrollingPane_MouseMove", Scroll.At(100, y));
			Assert.True(pane.CurrentKList.slidingY > 100);
		}

		[Fact]
		public void ANewMessageTextReplacesTheOldOneAndAnImageIsDrawnWholeWithItsKeyColourLeftOut()
		{
			ScrollingPane pane = Scroll.Start(Scroll.Base("<messageBackgroundImageName>../default/message.png</messageBackgroundImageName>"), "t");
			var once = new System.Drawing.Bitmap(Program.screenX, Program.screenY);
			var twice = new System.Drawing.Bitmap(Program.screenX, Program.screenY);
			// once gets only "Bye", while twice gets "Hello" and then "Bye". Equal bitmaps show
			// that a new message fully covers the old one.
			foreach (var step in new[] { Tuple.Create("Bye", once), Tuple.Create("Hello", twice), Tuple.Create("Bye", twice) })
			{
				GMessage.message = step.Item1;
				using (var g = System.Drawing.Graphics.FromImage(step.Item2)) GMessage.drawMessage(g);
			}
			Assert.Equal(Bytes(once), Bytes(twice));

			// A red 4x4 image with a white top-left pixel is drawn at 10,10. The target keeps blue
			// where the white pixel lands and shows red at 13,13, which shows that the white pixel
			// is treated as the key colour.
			var image = new System.Drawing.Bitmap(4, 4);
			using (var g = System.Drawing.Graphics.FromImage(image)) g.Clear(System.Drawing.Color.Red);
			image.SetPixel(0, 0, System.Drawing.Color.White);
			var target = new System.Drawing.Bitmap(20, 20);
			using (var g = System.Drawing.Graphics.FromImage(target)) { g.Clear(System.Drawing.Color.Blue); pane.drawTransImage(g, image, 10, 10, 255); }
			Assert.Equal(System.Drawing.Color.Blue.ToArgb(), target.GetPixel(10, 10).ToArgb());
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), target.GetPixel(13, 13).ToArgb());
		}

		[Fact]
		public void ADoubleClickBelowTheLastRowOfAShortListIsIgnored()
		{
			string dir = Scroll.Base("");
			ScrollingPane pane = Scroll.Start(dir, "t");
			// Folder a has two rows, so row 5 lies below the list, and a double-click there must
			// not throw.
			pane.changeDirectory(Path.Combine(dir, "tree", "a"));
			pane.CurrentKList.MouseDown(Scroll.At(20, Scroll.Row(5)));
			Assert.Null(Record.Exception(() => pane.CurrentKList.MouseDoubleClick()));
		}
	}

	public class ScrollerStateAndCallbackFormatTests
	{
		/// <summary>
		/// The same two calls are given in both formats; in the JSON form the row height is a
		/// string.
		/// </summary>
		[Theory]
		[InlineData("true", "<methodCalls><methodCall><methodName>settopbartext</methodName><params><param><value><string>by string</string></value></param></params></methodCall>"
			+ "<methodCall><methodName>setrowheight</methodName><params><param><value><int>60</int></value></param></params></methodCall></methodCalls>")]
		[InlineData("false", "{methodCalls:[{\"settopbartext\":\"by string\",\"setrowheight\":\"60\"}]}")]
		public void ACallbackStringRunsItsMethodCallsInTheOutputFormat(string outputAsXML, string callback)
		{
			Scroll.Start(Scroll.Base("<outputAsXML>" + outputAsXML + "</outputAsXML>"), "t");
			Program.handleCallback(callback);
			Assert.Equal("by string", ContextHandler.topBarText);
			Assert.Equal(60, ContextHandler.itemHeight);
		}

		[Fact]
		public void AMalformedContextStartsWithTheDefaultsAndAMalformedCallbackFileAppliesNothing()
		{
			string dir = Scroll.Base("<rowHeight>50</rowHeight>");
			Directory.CreateDirectory(Path.Combine(dir, "context", "bad"));
			// The context has no closing tag. Loading it leaves the default 40, not its own 60.
			File.WriteAllText(Path.Combine(dir, "context", "bad", "context.xml"), "<context><rowHeight>60</rowHeight>");
			ScrollingPane pane = Scroll.Start(dir, "bad");
			Assert.Equal(40, ContextHandler.itemHeight);

			string title = ContextHandler.topBarText;
			// The callback file is also cut short. Insert applies none of it, yet still saves the
			// state.
			File.WriteAllText(Path.Combine(dir, "actions", "ActionsCallback.xml"), "<methodCalls>" + ScrollerCallbackTests.Call("settopbartext", "Half"));
			Scroll.Key(pane, Keys.Insert);
			Assert.Equal(title, ContextHandler.topBarText);
			Assert.True(File.Exists(Path.Combine(dir, "actions", "GSlideState_Save.xml")));
		}

		[Fact]
		public void TheXmlStateEscapesNamesAndKeepsAJsonItemsIdAndIdRef()
		{
			// A folder name with & and a file name with < must be escaped for the state to parse
			// as XML once it is wrapped in a root element.
			string dir = Scroll.Base(""), folder = Path.Combine(dir, "tree", "a&b");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "x<y.txt"), "");
			ScrollingPane pane = Scroll.Start(dir, "t");
			pane.changeDirectory(folder);
			Scroll.Tap(pane, 0);
			System.Xml.XmlDocument state = new System.Xml.XmlDocument();
			state.LoadXml("<s>" + Scroll.State(dir) + "</s>");
			Assert.Equal("x<y.txt", state.SelectSingleNode("/s/item/name").InnerText);
			Assert.Equal(folder, state.SelectSingleNode("/s/appState/currentFolder").InnerText);

			// Items loaded from JSON keep their id and idref, which the state writes as id and
			// idRef, with empty body and parentId.
			Program.handleCallback("<methodCalls>" + ScrollerCallbackTests.Call("loadfromjson", "{items:[{\"name\":\"one\",\"id\":\"7\",\"idref\":\"3\"}]}") + "</methodCalls>");
			Scroll.Tap(pane, 0);
			Assert.Contains("<id>7</id><name>one</name><body></body><parentId></parentId><idRef>3</idRef>", Scroll.State(dir));
		}

		[Fact]
		public void TheJsonStateIsTheItemAndTheAppStateAsTwoJsonObjects()
		{
			string dir = Scroll.Base("<outputAsXML>false</outputAsXML>");
			ScrollingPane pane = Scroll.Start(dir, "t");
			Scroll.Tap(pane, 1);
			string state = Scroll.State(dir, "GSlideState.js").Trim();
			// The file holds two JSON objects back to back. Index of "}}{" plus 2 is the "{" that
			// opens the second object, so the first part is the item and the rest is appstate.
			int split = state.IndexOf("}}{") + 2;
			Assert.Equal(Path.Combine(dir, "tree", "b"), Run.Json(state.Substring(0, split)).Element("item").Element("path").Value);
			Assert.Equal(Path.Combine(dir, "tree"), Run.Json(state.Substring(split)).Element("appstate").Element("currentFolder").Value);
		}
	}
}
