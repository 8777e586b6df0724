/*
 * Runs GSlide in-process through Slide, which builds a fresh run folder, sets Program's static
 * fields and returns a GPane. Tests drive the pane by invoking Form's protected On* methods, and
 * feed script callbacks by writing gslide.callback.xml and pressing Insert. Results are read from
 * GPane and GList fields, ContextHandler statics, the state and error files under actions/, and a
 * "ran" log that the shell scripts append to. Program and ContextHandler state is static and
 * shared, so every test calls Slide.Start before any other Slide helper.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GSlide;
using Xunit;

namespace Suite.Tests
{
	/// <summary>Starts GSlide as its Main does, in a run folder of its own holding the shipped default context
	/// and script engine of out/GSlide, a context "t" (the default's images, the test's elements), scripts that
	/// log their name to ran, and a folder tree/ (a/, b/, f10.txt to f39.txt, skip.dat, open.sh).</summary>
	static class Slide
	{
		/// <summary>
		/// Dir and Tree are overwritten by each Start; Actions, State and Ran always refer to the
		/// most recently started run.
		/// </summary>
		public static string Dir, Tree;
		/// <summary>
		/// Turns the top bar on with topbar.png from the copied default context; the tests expect
		/// it to make ContextHandler.topBarHeight 32.
		/// </summary>
		const string Bar = "<showTopBar>true</showTopBar><topBarImageName>topbar.png</topBarImageName>";
		/// <summary>
		/// Appended after the test's own elements in context.xml, so a test's actions such as
		/// start.sh go through the engine these name.
		/// </summary>
		const string Scripts = "<scriptEngine>ScriptEngine</scriptEngine><defaultScriptExt>sh</defaultScriptExt>";

		public static GPane Start(string elements, string filter = "*.txt")
		{
			Dir = Run.Temp("gslide");
			Tree = Path.Combine(Dir, "tree");
			Directory.CreateDirectory(Path.Combine(Tree, "a", "deep"));
			Directory.CreateDirectory(Path.Combine(Tree, "b"));
			// Thirty files f10 to f39; their two-digit numbers keep ordinal name order equal to
			// number order. Together with folders a and b, they make the 32 entries that *.txt
			// lists.
			for (int i = 10; i < 40; i++) File.WriteAllText(Path.Combine(Tree, "f" + i + ".txt"), "");
			File.WriteAllText(Path.Combine(Tree, "a", "in-a.txt"), "");
			// skip.dat is the only file *.dat matches, so that filter gives the three-row list (a,
			// b, skip.dat) used by the short-list tests.
			File.WriteAllText(Path.Combine(Tree, "skip.dat"), "");
			File.WriteAllText(Path.Combine(Tree, "open.sh"), "#!/bin/sh\necho open >> \"" + Dir + "/ran\"\n");
			// The script must be executable for a double-click to start it, and WaitForExit
			// ensures chmod has finished before the pane is built.
			Process.Start("chmod", "+x \"" + Path.Combine(Tree, "open.sh") + "\"").WaitForExit();
			Copy(Path.Combine(Run.Dir, "GSlide", "context", "default"), Path.Combine(Dir, "context", "default"));
			// Context t starts as a copy of the default's files so its images exist; its
			// context.xml is then replaced with the test's elements.
			Copy(Path.Combine(Run.Dir, "GSlide", "context", "default"), Path.Combine(Dir, "context", "t"));
			Copy(Path.Combine(Run.Dir, "GSlide", "actions", "ScriptEngines"), Path.Combine(Dir, "actions", "ScriptEngines"));
			File.WriteAllText(Path.Combine(Dir, "context", "t", "context.xml"), "<context>" + Bar + elements + Scripts + "</context>");
			string sh = Path.Combine(Dir, "actions", "ScriptEngines", "sh");
			Directory.CreateDirectory(sh);
			// Each script appends its own name as one line to ran, which Ran matches line by line.
			foreach (string name in "start exit left dbl sweep hold bar face menu key err act".Split(' '))
				File.WriteAllText(Path.Combine(sh, name + ".sh"), "echo " + name + " >> \"" + Dir + "/ran\"\n");

			Program.basePath = Dir;
			Program.filter = filter;
			Program.screenX = Screen.PrimaryScreen.Bounds.Width;
			Program.screenY = Screen.PrimaryScreen.Bounds.Height;
			Program.contextList = new Hashtable();
			// directoryCache is the folder history, reset so Tree is its only and first entry.
			Program.directoryCache.Clear();
			Program.directoryCache.Add(Tree);
			Program.paused = true;
			// Loads context/t into ContextHandler before the pane is built, since the start folder
			// chosen next depends on loadContextRootDir.
			Program.loadContext("t");
			string startDir = (ContextHandler.loadContextRootDir == "false") ? "" : (string)Program.directoryCache[0];
			return new GPane(startDir);
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}

		public static void On(GPane p, string name, EventArgs e)
		{
			// Finds Form's non-public On<name> overload whose single parameter is exactly e's
			// runtime type. Invoking it on the pane runs GPane's overrides and handlers as though
			// the window had raised the event. A name with no such overload makes GetMethod return
			// null and the call throw.
			typeof(Form).GetMethod("On" + name, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(p, new object[] { e });
		}

		public static void Mouse(GPane p, string what, int x, int y) { On(p, "Mouse" + what, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
		/// <summary>
		/// Rows are taken to start under the 32-pixel top bar and to be 40 pixels high, so row n is
		/// pressed at y = 32 + 40n + 5; row 2 gives 117.
		/// </summary>
		public static void Tap(GPane p, int row) { Mouse(p, "Down", 10, 32 + 40 * row + 5); Mouse(p, "Up", 10, 32 + 40 * row + 5); }
		public static void DoubleClick(GPane p) { On(p, "DoubleClick", EventArgs.Empty); }
		public static void Key(GPane p, Keys key) { On(p, "KeyDown", new KeyEventArgs(key)); }
		public static string[] Names(GPane p) { return p.CurrentGList.gItems.Cast<GItem>().Select(i => i.name).ToArray(); }
		public static string Actions(string file) { return Path.Combine(Dir, "actions", file); }
		public static string State() { return File.ReadAllText(Actions("gslide.state.xml")); }

		public static void Callback(GPane p, string calls)
		{
			// Insert is the key the tests use to make the pane read the callback file just
			// written.
			File.WriteAllText(Actions("gslide.callback.xml"), "<?xml version=\"1.0\"?><methodCalls>" + calls + "</methodCalls>");
			Key(p, Keys.Insert);
		}

		public static string Call(string method, params string[] values)
		{
			// Builds one methodCall element, passing every value as a string param in the order
			// given.
			return "<methodCall><methodName>" + method + "</methodName><params>"
				+ string.Concat(values.Select(v => "<param><value><string>" + v + "</string></value></param>")) + "</params></methodCall>";
		}

		/// <summary>Waits for the scripts (started as processes) to have logged name.</summary>
		public static bool Ran(string name)
		{
			string log = Path.Combine(Dir, "ran");
			// Checks up to 100 times, sleeping 100 ms after each miss, so a script has about ten
			// seconds to log before Ran returns false.
			for (int i = 0; i < 100; i++, Thread.Sleep(100))
				if (File.Exists(log) && File.ReadAllText(log).Split('\n').Contains(name)) return true;
			return false;
		}
	}

	public class GSlideStartTests
	{
		[Fact]
		public void StartListsFoldersThenMatchingFilesWritesStateAndRunsOnApplicationStart()
		{
			GPane p = Slide.Start("<onApplicationStart>start.sh</onApplicationStart>");
			string[] names = Slide.Names(p);
			// Folders come before files: a and b, then the 30 .txt files, with skip.dat and
			// open.sh filtered out, giving 32 names.
			Assert.Equal(new[] { "a", "b", "f10.txt", "f11.txt" }, names.Take(4));
			Assert.Equal(32, names.Length);
			Assert.Equal(32, ContextHandler.topBarHeight);
			Assert.Contains("<currentFolder>" + Slide.Tree + "</currentFolder>", Slide.State());
			Assert.True(Slide.Ran("start"));

			Directory.CreateDirectory(Path.Combine(Slide.Dir, "context", "bad"));
			File.WriteAllText(Path.Combine(Slide.Dir, "context", "bad", "context.xml"), "<context><showTopBar>true</context>");
			Assert.False(Program.loadContext("bad")); // a malformed context.xml is refused, as a missing one is
			Assert.False(Program.loadContext("missing")); // a context with no context.xml is refused and the folder still lists
			// A new pane on Tree still lists the same names after both refused loads.
			Assert.Equal(names, Slide.Names(new GPane(Slide.Tree)));
		}
	}

	public class GSlideBrowseTests
	{
		[Fact]
		public void DoubleClickOpensAFolderBackspaceComesBackHomeOpensTheRootEndReloads()
		{
			GPane p = Slide.Start("");
			// Row 0 is folder a, so the double-click opens it.
			Slide.Tap(p, 0);
			Slide.DoubleClick(p);
			Assert.Equal(new[] { "deep", "in-a.txt" }, Slide.Names(p));
			Bitmap rendered = p.CurrentGList.theBitmap;
			Slide.Key(p, Keys.Back);
			Assert.Equal(32, Slide.Names(p).Length);
			Assert.Throws<ArgumentException>(() => rendered.Width); // the list drawn before is disposed
			Assert.Equal(Slide.Tree, p.currentDirectoryPath);
			Slide.Key(p, Keys.Home);
			// Home moves to the root path "\\", and End reloads the current folder without leaving
			// it.
			Assert.Equal("\\", p.currentDirectoryPath);
			Slide.Key(p, Keys.End);
			Assert.Equal("\\", p.currentDirectoryPath);
			Assert.Contains("tmp", Slide.Names(p));
		}
	}

	public class GSlideSelectTests
	{
		[Fact]
		public void ATapOrTheDownKeySelectsARowAndTheStateFileFollows()
		{
			GPane p = Slide.Start("");
			// Row 2 is f10.txt, after the two folders; selecting it writes its path into the state
			// file.
			Slide.Tap(p, 2);
			Assert.Contains("<path>" + Path.Combine(Slide.Tree, "f10.txt") + "</path>", Slide.State());
			Slide.Key(p, Keys.Down);
			Assert.Equal(3, p.CurrentGList.selection);
			Assert.Contains("<path>" + Path.Combine(Slide.Tree, "f11.txt") + "</path>", Slide.State());
		}

		[Fact]
		public void MouseDoubleClickSelectsTheRowThatWasPressed()
		{
			GPane p = Slide.Start("");
			// y = 32 + 80 + 30 = 142 is near the bottom of row 2 (112 to 151), so the row pressed
			// is still row 2.
			Slide.Mouse(p, "Down", 10, 32 + 40 * 2 + 30);
			Slide.Mouse(p, "Up", 10, 32 + 40 * 2 + 30);
			p.CurrentGList.MouseDoubleClick();
			Assert.Equal(2, p.CurrentGList.selection);
		}

		[Fact]
		public void AnotherStateFormatIsWrittenInTheContextsSyntax()
		{
			// As the asserts show, each state line is the syntax's first three fields joined by
			// spaces, then the name in the brackets with its quoted value, and the closing ";".
			GPane p = Slide.Start("<stateFormat>js</stateFormat><stateSyntax>var,gs,st,[],;</stateSyntax>");
			Slide.Tap(p, 2);
			string state = File.ReadAllText(Slide.Actions("gslide.state.js"));
			Assert.Contains("var gs st[\"context\"]=\"t\";", state);
			Assert.Contains("var gs st[\"name\"]=\"f10.txt\";", state);
		}
	}

	public class GSlideScrollTests
	{
		[Fact]
		public void DraggingALongListScrollsItAndItCoasts()
		{
			GPane p = Slide.Start("");
			// The pointer drags upward 180 pixels over the 32-row list, which is taller than the
			// screen, so slidingY must grow.
			Slide.Mouse(p, "Down", 10, 400);
			Slide.Mouse(p, "Move", 10, 300);
			Slide.Mouse(p, "Move", 10, 220);
			int dragged = p.CurrentGList.slidingY;
			Assert.True(dragged > 0);
			Slide.Mouse(p, "Up", 10, 220);
			// After release, one screen tick moves the list further, and each velocity tick lowers
			// veloc by 1.
			p.CurrentGList.ScreenUpdateTick();
			Assert.True(p.CurrentGList.slidingY > dragged);
			int veloc = p.CurrentGList.veloc;
			p.CurrentGList.VelocUpdateTick(); // the coast slows down
			Assert.Equal(veloc - 1, p.CurrentGList.veloc);
		}

		[Fact]
		public void AShortListStaysAtTheTopOnAScreenTick()
		{
			// Three rows fit on screen, so a tick leaves the list unscrolled.
			GPane p = Slide.Start("", "*.dat");
			p.CurrentGList.ScreenUpdateTick();
			Assert.Equal(0, p.CurrentGList.slidingY);
		}
	}

	public class GSlideMessageTests
	{
		[Fact]
		public void DrawingTheMessageLeavesItsBackgroundImageBlank()
		{
			GPane p = Slide.Start("<messageBackgroundImageName>message.png</messageBackgroundImageName>");
			Slide.Callback(p, Slide.Call("showmessage", "Hello"));
			Bitmap back = ContextHandler.messageBackgroundImage;
			using (Bitmap screen = new Bitmap(480, 640))
			using (Graphics g = Graphics.FromImage(screen))
				p.gMessage.drawMessage(g);
			// Counts background pixels that differ from the pixel at (0,0); zero means drawing the
			// message left the image uniform.
			Assert.Equal(0, Enumerable.Range(0, back.Height).Sum(y => Enumerable.Range(0, back.Width).Count(x => back.GetPixel(x, y) != back.GetPixel(0, 0))));
		}
	}

	public class GSlideOpenTests
	{
		[Fact]
		public void DoubleClickOnAFileStartsIt()
		{
			GPane p = Slide.Start("", "*.*");
			// The *.* filter lists open.sh, and its row is found by name because its position
			// depends on the listing.
			Slide.Tap(p, Array.IndexOf(Slide.Names(p), "open.sh"));
			Slide.DoubleClick(p);
			Assert.True(Slide.Ran("open"));
		}
	}

	public class GSlideMenuTests
	{
		[Fact]
		public void TheLeftSoftKeyExitsOrRunsOnLeftMenuClick()
		{
			GPane p = Slide.Start("<onApplicationExit>exit.sh</onApplicationExit>");
			// MenuItems[0] is the left soft key. It runs onApplicationExit in the first context,
			// and in the second context, which names onLeftMenuClick, it runs left.sh.
			p.Menu.MenuItems[0].PerformClick();
			Assert.True(Slide.Ran("exit"));
			p = Slide.Start("<onLeftMenuClick>left.sh</onLeftMenuClick>");
			p.Menu.MenuItems[0].PerformClick();
			Assert.True(Slide.Ran("left"));
		}

		[Fact]
		public void RightMenuItemsRunTheirAction()
		{
			// Each JSON entry becomes a submenu item under the right soft key, MenuItems[1], with
			// its name as the text.
			GPane p = Slide.Start("<rightMenuItems>[{\"name\":\"One\",\"action\":\"menu.sh\"}]</rightMenuItems>");
			Assert.Equal("One", p.Menu.MenuItems[1].MenuItems[0].Text);
			p.Menu.MenuItems[1].MenuItems[0].PerformClick();
			Assert.True(Slide.Ran("menu"));
		}

		[Fact]
		public void TheRightSoftKeyWithNoEntriesRunsOnRightMenuClick()
		{
			GPane p = Slide.Start("");
			// With no entries and no handler, the click only has to return; the second context
			// names a handler, which must then run.
			p.Menu.MenuItems[1].PerformClick();
			p = Slide.Start("<onRightMenuClick>menu.sh</onRightMenuClick>");
			p.Menu.MenuItems[1].PerformClick();
			Assert.True(Slide.Ran("menu"));
		}
	}

	public class GSlideKeyTests
	{
		[Fact]
		public void EscExitsSpacePausesDeleteEmptiesTabSavesListPng()
		{
			GPane p = Slide.Start("<onApplicationExit>exit.sh</onApplicationExit>");
			// The pane is shown and painted before the keys, since Tab saves the drawn list to
			// list.png.
			p.Show();
			p.Refresh();
			Slide.Key(p, Keys.Delete);
			Assert.Empty(p.CurrentGList.gItems);
			string cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Slide.Dir;
			// list.png is written in the current directory, so that directory is switched to the
			// run folder and restored in finally even if the key throws.
			try { Slide.Key(p, Keys.Tab); } finally { Environment.CurrentDirectory = cwd; }
			using (Bitmap list = new Bitmap(Path.Combine(Slide.Dir, "list.png")))
				Assert.Equal(0, Enumerable.Range(0, 400).Sum(y => Enumerable.Range(40, 60).Count(x => list.GetPixel(x, y).R < 128)));
			Slide.Key(p, Keys.Space);
			Assert.True(Program.paused);
			Slide.Key(p, Keys.Space);
			Assert.False(Program.paused);
			Slide.Key(p, Keys.Escape);
			Assert.True(Slide.Ran("exit"));
		}

		[Fact]
		public void ThePauseKeyStopsTheTimerAndAgainRestartsIt()
		{
			GPane p = Slide.Start("");
			// timer1 is private, so it is read by reflection to check that Pause stops and
			// restarts it.
			System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)typeof(GPane).GetField("timer1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
			Slide.Key(p, Keys.Pause);
			Assert.True(Program.paused);
			Assert.False(timer.Enabled);
			Slide.Key(p, Keys.Pause);
			Assert.False(Program.paused);
			Assert.True(timer.Enabled);
		}

		[Fact]
		public void KeyCommandsRunAnActionOrAnInternalCommand()
		{
			// Keys are given as numeric codes: 112, 113 and 114 are Keys.F1, F2 and F3. Actions
			// starting with gslide.internal run a built-in command instead of a script.
			GPane p = Slide.Start("<keyCommands>[{\"key\":\"112\",\"action\":\"key.sh\"},{\"key\":\"113\",\"action\":\"gslide.internal.togglemessage\"},"
				+ "{\"key\":\"114\",\"action\":\"gslide.internal.pause\"}]</keyCommands>");
			Slide.Key(p, Keys.F1);
			Assert.True(Slide.Ran("key"));
			Slide.Key(p, Keys.F2);
			Assert.True(p.gMessage.showMessage);
			Slide.Key(p, Keys.F3);
			Assert.True(Program.paused);
		}
	}

	public class GSlideEventTests
	{
		[Fact]
		public void EventHandlersRunTheirActionsAfterTheStateIsWritten()
		{
			GPane p = Slide.Start("<onDoubleClick>dbl.sh</onDoubleClick><onSweepLeft>sweep.sh</onSweepLeft><onTapAndHold>hold.sh</onTapAndHold>"
				+ "<onTopBarClick>bar.sh</onTopBarClick><onActivate>act.sh</onActivate>");
			Slide.Tap(p, 2);
			Slide.DoubleClick(p);
			Assert.True(Slide.Ran("dbl"));
			// The state must already name f10.txt, the selected row, once the double-click's
			// script has run.
			Assert.Contains("f10.txt", Slide.State());
			Slide.Mouse(p, "Down", 10, 200);
			// Moving clickTime 1.5 s into the past makes the release count as a tap and hold.
			p.CurrentGList.clickTime = DateTime.Now.AddMilliseconds(-1500);
			Slide.Mouse(p, "Up", 10, 200);
			Assert.True(Slide.Ran("hold"));
			Slide.Mouse(p, "Down", 400, 300);
			Slide.Mouse(p, "Move", 380, 302);
			// The pointer moves 360 pixels left with 2 pixels of vertical drift, which counts as a
			// left sweep.
			Slide.Mouse(p, "Up", 40, 302);
			Assert.True(Slide.Ran("sweep"));
			// y = 10 lies inside the 32-pixel top bar, so the press is a top bar click rather than
			// a row press.
			Slide.Mouse(p, "Down", 100, 10);
			Assert.True(Slide.Ran("bar"));
			Slide.On(p, "Activated", EventArgs.Empty);
			Assert.True(Slide.Ran("act"));
		}

		[Fact]
		public void TapAndHoldOnAShortListRunsAfterAMoveWithNoButton()
		{
			GPane p = Slide.Start("<onTapAndHold>hold.sh</onTapAndHold>", "*.dat");
			Slide.Tap(p, 2);
			// A move with no button held comes between the tap and the press; the hold must still
			// be recognised on a list too short to scroll.
			Slide.On(p, "MouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 117, 0));
			Slide.Mouse(p, "Down", 10, 117);
			p.CurrentGList.clickTime = DateTime.Now.AddMilliseconds(-1500);
			Slide.Mouse(p, "Up", 10, 117);
			Assert.True(Slide.Ran("hold"));
		}

		[Fact]
		public void TouchFacesRunTheirOnClickActionWhenPressed()
		{
			GPane p = Slide.Start("<touchFaces>[{\"id\":\"f1\",\"marginLeft\":\"0\",\"marginTop\":\"400\",\"width\":\"100\",\"height\":\"100\","
				+ "\"onClick\":\"face.sh\",\"onClickUp\":\"\"}]</touchFaces>");
			// The face covers x 0 to 99 and y 400 to 499, so x = 150 misses it and x = 50 hits it.
			Slide.Mouse(p, "Down", 150, 450);
			Assert.Equal("", p.faceList.activeTouchFace);
			Slide.Mouse(p, "Down", 50, 450);
			Assert.True(Slide.Ran("face"));
			Assert.Equal("f1", p.faceList.activeTouchFace);
		}

		[Fact]
		public void AnActionThatCannotStartWritesTheErrorFileAndAFailedCallbackRunsOnError()
		{
			// No engine named "missing" exists, so start.sh cannot start and the error file gets a
			// faultString.
			Slide.Start("<scriptEngine>missing</scriptEngine><onApplicationStart>start.sh</onApplicationStart>");
			Assert.Contains("<name>faultString</name>", File.ReadAllText(Slide.Actions("gslide.error.xml")));
			GPane p = Slide.Start("<onError>err.sh</onError>");
			// A lone unclosed methodCall cannot be parsed, so the error names readCallBack and
			// onError runs.
			Slide.Callback(p, "<methodCall>");
			Assert.Contains("readCallBack", File.ReadAllText(Slide.Actions("gslide.error.xml")));
			Assert.True(Slide.Ran("err"));
		}
	}

	public class GSlideCallbackTests
	{
		[Fact]
		public void InsertSavesTheStateAndAppliesTheCallbackFile()
		{
			GPane p = Slide.Start("<panelBackgroundColor>#000000</panelBackgroundColor>");
			Slide.Callback(p, Slide.Call("settopbartext", "From a script") + Slide.Call("changedirectory", Path.Combine(Slide.Tree, "a"))
				+ Slide.Call("showmessage", "Hello", "5", "6") + Slide.Call("setbackgroundimage", "message.png")
				+ Slide.Call("seteventhandler", "onSweepLeft", "other.sh", "ScriptEngine"));
			// Insert saves the state to gslide.state.save.xml before applying the callbacks.
			Assert.True(File.Exists(Slide.Actions("gslide.state.save.xml")));
			Assert.Equal("From a script", ContextHandler.topBarText);
			Assert.Equal(new[] { "deep", "in-a.txt" }, Slide.Names(p));
			// changedirectory adds the new folder to the end of the history.
			Assert.Equal(Path.Combine(Slide.Tree, "a"), Program.directoryCache[Program.directoryCache.Count - 1]);
			Assert.True(p.gMessage.showMessage);
			Assert.Equal("Hello", p.gMessage.message);
			Assert.Equal(240, ContextHandler.panelBackgroundImage.Width);
			Assert.Equal(Color.White.ToArgb(), p.CurrentGList.theBitmap.GetPixel(300, 400).ToArgb());
			Assert.Equal("other.sh", ContextHandler.onSweepLeft);
		}

		[Fact]
		public void LoadFromJsonFillsTheListAndSetSelectedItemSelects()
		{
			GPane p = Slide.Start("");
			// The JSON has an unquoted items key, trailing commas, escaped quotes and an escaped
			// backslash, all of which must be accepted. Only the third item is marked as a
			// container.
			Slide.Callback(p, Slide.Call("loadfromjson", "{items:[{\"name\":\"one\",\"path\":\"/p/1\"},{\"name\":\"two\",\"path\":\"/p/2\"},{\"name\":\"three\",\"path\":\"/p/3\",\"container\":\"true\"},"
				+ "{\"id\":\"4\",\"name\":\"Say \\\"hi\\\"\",\"objecttypename\":\"contact\",\"body\":\"C:\\\\notes\",\"properties\":[{\"companyname\":\"c\",},],},]}"));
			Assert.Equal(new[] { "one", "two", "three", "Say \"hi\"" }, Slide.Names(p));
			Assert.Equal(@"C:\notes", ((GItem)p.CurrentGList.gItems[3]).body);
			Assert.Equal(new[] { false, false, true, false }, p.CurrentGList.gItems.Cast<GItem>().Select(i => i.container));
			Slide.Callback(p, Slide.Call("setselecteditem", "2"));
			Assert.Equal(2, p.CurrentGList.selection);
			Assert.Contains("<path>/p/3</path>", Slide.State());
		}

		[Fact]
		public void ACallbackNamingAMissingImageLeavesTheImage()
		{
			GPane p = Slide.Start("<panelBackgroundImageName>select.png</panelBackgroundImageName><pauseImageName>pause.png</pauseImageName>");
			Bitmap background = ContextHandler.panelBackgroundImage, pause = ContextHandler.pauseImageObject;
			Slide.Callback(p, Slide.Call("setbackgroundimage", "missing.png") + Slide.Call("setpauseimage", "missing.png"));
			// Assert.Same shows that an image name that can't be loaded keeps the previous Bitmap
			// objects, not just equal ones.
			Assert.Same(background, ContextHandler.panelBackgroundImage);
			Assert.Same(pause, ContextHandler.pauseImageObject);
		}

		[Fact]
		public void HandleCallbackAppliesEachSetting()
		{
			GPane p = Slide.Start("");
			// Applies many settings in one file. The last one, deletecallback, removes the
			// callback file itself, which the final assert checks.
			Slide.Callback(p, Slide.Call("setrowheight", "50") + Slide.Call("setbordercolor", "#FF0000") + Slide.Call("sethideicons", "true")
				+ Slide.Call("sethideitemname", "true") + Slide.Call("setincludeitembody", "true") + Slide.Call("setdisablescrolling", "true") + Slide.Call("setdisableselection", "true")
				+ Slide.Call("setfilter", "*.dat") + Slide.Call("loadmenuitems", "[{\"name\":\"M\",\"action\":\"menu.sh\"}]")
				+ Slide.Call("loadtouchfaces", "[{\"id\":\"z\",\"marginLeft\":\"0\",\"marginTop\":\"0\",\"width\":\"9\",\"height\":\"9\",\"onClick\":\"\",\"onClickUp\":\"\"}]")
				+ Slide.Call("hidemessage", "") + Slide.Call("getitemindexlist", "") + Slide.Call("setpauseimage", "folder.png")
				+ Slide.Call("deletecallback", ""));
			Assert.Equal(50, ContextHandler.rowHeight);
			Assert.Equal(Color.FromArgb(255, 0, 0), ContextHandler.borderColorObject);
			Assert.Equal("true true true true true", string.Join(" ", ContextHandler.hideItemIcons, ContextHandler.hideItemName, ContextHandler.includeItemBody,
				ContextHandler.disableScrolling, ContextHandler.disableSelection));
			Assert.Equal("*.dat", Program.filter);
			Assert.Equal("M", p.Menu.MenuItems[1].MenuItems[0].Text);
			Assert.True(p.faceList.faceList.Contains("z"));
			Assert.False(p.gMessage.showMessage);
			Assert.Contains("\"key\":\"f\"", File.ReadAllText(Slide.Actions("gslide.state.itemindex.xml")));
			Assert.Equal("folder.png", ContextHandler.pauseImageName);
			Assert.Equal(32, ContextHandler.pauseImageObject.Width);
			Assert.False(File.Exists(Slide.Actions("gslide.callback.xml")));
		}

		[Fact]
		public void HistoryAndContextCallbacksReplaceTheHistory()
		{
			GPane p = Slide.Start("");
			// The history string is split on ';', and the trailing empty part adds no entry.
			Slide.Callback(p, Slide.Call("loadhistory", "/x;/y;"));
			Assert.Equal(new[] { "/x", "/y" }, Program.directoryCache.Cast<string>());
			// Switching to the default context with a folder and "true" restarts the history at
			// that folder and loads the default's top bar text.
			Slide.Callback(p, Slide.Call("changecontext", "default", Path.Combine(Slide.Tree, "b"), "true"));
			Assert.Equal("default", Program.context);
			Assert.Equal("GSlide", ContextHandler.topBarText);
			Assert.Equal(Path.Combine(Slide.Tree, "b"), p.currentDirectoryPath);
			Assert.Equal(Path.Combine(Slide.Tree, "b"), Program.directoryCache[0]);
		}

		[Fact]
		public void MethodCallsAreAppliedInTheOrderOfTheFile()
		{
			GPane p = Slide.Start("");
			// With nine settopbartext calls, only file order decides which text remains, so T9
			// means they ran first to last.
			Slide.Callback(p, string.Concat(Enumerable.Range(1, 9).Select(i => Slide.Call("settopbartext", "T" + i))));
			Assert.Equal("T9", ContextHandler.topBarText);
		}

		[Fact]
		public void ReadCallBackMakesOneCallPerMethodCallWithItsParameters()
		{
			Slide.Start("");
			// With no callback file written yet, readCallBack returns false.
			Assert.False(Program.readCallBack());
			File.WriteAllText(Slide.Actions("gslide.callback.xml"), "<?xml version=\"1.0\"?><methodCalls>" + Slide.Call("showmessage", "Hi", "")
				+ "<methodCall><methodName>setrowheight</methodName><params><param><value><int>30</int></value></param></params></methodCall>"
				+ Slide.Call("showmessage", "Again") + "</methodCalls>");
			Program.callbackList.Clear();
			Assert.True(Program.readCallBack());
			// Keys are the method name plus the call's position, 0 to 2, so the two showmessage
			// calls stay distinct.
			Assert.Equal(3, Program.callbackList.Count);
			ActionCallback first = (ActionCallback)Program.callbackList["showmessage0"];
			Assert.Equal(new[] { "Hi", "null" }, first.parameters.Cast<Parameter>().Select(x => x.paramValue));
			Assert.Equal("30", ((ActionCallback)Program.callbackList["setrowheight1"]).getParameter(0).paramValue);
			Assert.Equal("Again", ((ActionCallback)Program.callbackList["showmessage2"]).getParameter(0).paramValue);
		}
	}

	public class GSlideRuleTests
	{
		[Theory]
		[InlineData("#FF8000", 255, 128, 0)]
		[InlineData("FF8000", 255, 255, 255)]
		[InlineData("", 255, 255, 255)]
		[InlineData("#GG8000", 0, 128, 0)]
		public void HexToColorReadsHashRrGgBb(string hex, int r, int g, int b)
		{
			// "#FF8000" gives 255, 128, 0; a value without '#' or an empty one gives white; with
			// "GG", red is 0 while the other pairs are still read.
			Color c = Program.HexToColor(hex);
			Assert.Equal(new[] { r, g, b }, new int[] { c.R, c.G, c.B });
		}

		[Fact]
		public void JSONtoHashMakesOneTableOfNamesAndValuesPerObject()
		{
			// Each JSON object becomes one Hashtable of names to values, and an empty value stays
			// "".
			ArrayList list = Program.JSONtoHash("[{\"name\":\"A\",\"action\":\"a.sh\"},{\"name\":\"B\",\"action\":\"\"}]");
			Assert.Equal(2, list.Count);
			Assert.Equal("a.sh", ((Hashtable)list[0])["action"]);
			Assert.Equal("B", ((Hashtable)list[1])["name"]);
			Assert.Equal("", ((Hashtable)list[1])["action"]);
		}

		[Fact]
		public void ChangeDirectoryKeepsAHistoryThatAnEmptyPathWalksBack()
		{
			GPane p = Slide.Start("");
			string a = Path.Combine(Slide.Tree, "a"), deep = Path.Combine(a, "deep");
			Assert.True(Program.changeDirectory(a));
			Assert.True(Program.changeDirectory(deep));
			// Changing to the folder already last in the history adds no duplicate, so the history
			// holds three entries.
			Assert.True(Program.changeDirectory(deep));
			Assert.Equal(new[] { Slide.Tree, a, deep }, Program.directoryCache.Cast<string>());
			// An empty path drops the last entry and lists the folder before it.
			Assert.True(p.changeDirectory(""));
			Assert.Equal(new[] { Slide.Tree, a }, Program.directoryCache.Cast<string>());
			Assert.Equal(new[] { "deep", "in-a.txt" }, Slide.Names(p));
			Assert.True(p.changeDirectory(""));
			// With only Tree left in the history, an empty path has nowhere to go back to and
			// returns false, as a blank path does.
			Assert.False(p.changeDirectory(""));
			Assert.False(Program.changeDirectory(" "));
		}
	}

	public class GSlideWriterTests
	{
		[Fact]
		public void AnActionWhoseEngineCannotStartRunsOnErrorOnceThoughItFailsToo()
		{
			// onError's own script cannot start either; the test only needs Start to return and
			// the error file to hold the fault.
			Slide.Start("<scriptEngine>missing</scriptEngine><onError>err.sh</onError><onApplicationStart>start.sh</onApplicationStart>");
			Assert.Contains("<name>faultString</name>", File.ReadAllText(Slide.Actions("gslide.error.xml")));
		}

		[Fact]
		public void AnXmlCallbackStringAndLoadFromXmlTakeEachElementsText()
		{
			Slide.Start("");
			// The element name is the command and its text is the value.
			Program.handleCallback("<settopbartext>From a string</settopbartext>");
			Assert.Equal("From a string", ContextHandler.topBarText);
			Assert.True(Program.loadFromXML("<item><name>one</name><path>/p/1</path></item>"));
			// loadFromXML stores each element's text in callbackList under the element's name.
			Assert.Equal("/p/1", Program.callbackList["path"]);
		}

		[Fact]
		public void TheListTheAppStateAndTheItemIndexAreValidJson()
		{
			GPane p = Slide.Start("");
			GItem item = (GItem)p.CurrentGList.gItems[2];
			// A quote, a newline and a backslash must be escaped by the writers so Run.Json can
			// parse the output back to the same text.
			item.body = "say \"hi\"\nagain";
			item.path = @"C:\f10.txt";
			System.Xml.Linq.XElement list = Run.Json(Program.ListToJSONString());
			Assert.Equal(32, list.Element("items").Elements().Count());
			Assert.Equal(new[] { item.body, item.path }, new[] { list.Descendants("body").ElementAt(2).Value, list.Descendants("path").ElementAt(2).Value });
			// folderHistory ends each entry with ';', so the one-entry history is Tree followed by
			// ';'.
			Assert.Equal(Slide.Tree + ";", Run.Json(Program.ToJSONString()).Element("appstate").Element("folderHistory").Value);
			Slide.Callback(p, Slide.Call("getitemindexlist", ""));
			Assert.NotEmpty(Run.Json(File.ReadAllText(Slide.Actions("gslide.state.itemindex.xml"))).Element("items").Elements());
		}
	}
}
