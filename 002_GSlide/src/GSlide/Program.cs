/*
 * Holds the application's shared static state and connects startup, context settings, the folder
 * history and external action scripts. Main reads the screen size, works out the install folder
 * from the assembly code base, and takes the start folder, filter and context from the command
 * line. It then loads that context's context.xml through loadContext and runs a GPane. Scripts
 * under basePath\actions talk to the program through files there. writeAppState writes a state
 * snapshot, writeErrorState writes a fault document, and handleCallback reads callbacks into
 * callbackList and applies them one after another. The rest are hand-written parsers and
 * serializers for a simple JSON-like text, colour helpers, and alpha-blended drawing helpers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Collections;
using AlphaImageFactory;

namespace GSlide
{
	/// <summary>
	/// Every member is static, so all panes and handlers share one copy of this state. Many methods
	/// dereference currentGPane without a check, so they work only once a pane has been stored
	/// there.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Folder history as strings. Index 0 is reported as the virtual root, and Main uses it as
		/// the start folder. The last entry is reported as the current folder. The changecontext,
		/// loadhistory and JSON-loading paths clear and refill it.
		/// </summary>
		public static ArrayList directoryCache = new ArrayList();
		public static ArrayList ItemTypeFilter = new ArrayList();
		public static string basePath = "";
		public static int screenX;
		public static int screenY;
		public static string context;
		public static string filter;
		/// <summary>
		/// Field initializers run in text order during static initialization, before Main sets
		/// basePath and context. At that point basePath is "" and context is null, so this value
		/// holds only the separators. loadContext and switchContext later reset it to "".
		/// </summary>
		public static string contextPath = basePath + "\\context\\" + context + "\\";
		/// <summary>
		/// loadFromXML and loadDirectoryFromJSON point this at the GList they create. The
		/// loadfromjson callback clears its items before the list is rebuilt.
		/// </summary>
		public static GList listObject =  null;
		public static GPane currentGPane = null;
		/// <summary>
		/// Maps each element name in context.xml to its text. Hashtable.Add throws on a repeated
		/// name and the loaders swallow that, so the first occurrence of a name wins.
		/// </summary>
		public static Hashtable contextList;
		/// <summary>
		/// Ordered so that callbacks run in the order they were read. The file reader keys entries
		/// by method name plus the current count, which keeps repeated methods. The string reader
		/// keys by the lower-cased name.
		/// </summary>
		public static System.Collections.Specialized.OrderedDictionary callbackList = new System.Collections.Specialized.OrderedDictionary();
		public static string selfFileName;
		public static bool paused = false;
		public static Bitmap pauseBMP;
		public static int cursorPosX;
		public static int cursorPosY;
		public static string hostOS;
		/// <summary>
		/// Set in Main: true when "CE" occurs in the OS version string at any position after the
		/// first character.
		/// </summary>
		public static bool CE;
	
		[MTAThread]
		static void Main(string[] args)
		{
			filter = "*.*";
			context = "default";
			// Primary-screen bounds. Each new GList created here is sized to these values.
			screenX = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			screenY = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			// CodeBase is URI-style text. GetDirectoryName on it can leave a "file:" prefix, which
			// the next steps remove.
			basePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
			selfFileName = System.IO.Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
			
			hostOS = System.Environment.OSVersion.ToString();
			// IndexOf > 0 ignores a match at index 0. For a version string such as "Microsoft
			// Windows CE 5.0" the index is well above 0, so CE becomes true.
			if (hostOS.IndexOf("CE") > 0)
			{
				CE = true;
			} else {
				CE = false;
			}
			// The literal "file:\\" is "file:" followed by one backslash. Everything up to and
			// including the first backslash is dropped, so "file:\C:\app" becomes "C:\app".
			if (basePath.StartsWith("file:\\"))
			{
				basePath = basePath.Substring(basePath.IndexOf(@"\".ToCharArray()[0]) + 1);
			}
			// Any remaining bare "file:" prefix is dropped: its five characters are removed.
			if (basePath.StartsWith("file:")) basePath = basePath.Substring(5);

			contextList = new Hashtable();
			
			// args[0] is the start folder and becomes the first history entry, args[1] replaces
			// the default "*.*" filter, and args[2] names the context folder. With no arguments
			// the history starts at the root "\".
			if (args.Length < 1)
			{
				directoryCache.Add(@"\");
			} else {
				directoryCache.Add(args[0]);
			
				if (args.Length > 1)
				{
					filter = args[1];
				}

				if (args.Length > 2)
				{
					context = args[2];
				}
			}
			
			// No GPane exists yet when loadContext runs here. Its calls on currentGPane are each
			// wrapped in try blocks that absorb the failure.
			paused = true;
			loadContext(context);
			// loadContext runs ContextHandler.Init after reading the settings, so this flag comes
			// from the chosen context. "false" starts the pane with an empty path; any other value
			// starts it at the first history entry.
			string startDir = (ContextHandler.loadContextRootDir == "false")? "":(string)directoryCache[0];
		
			Application.Run(new GPane(startDir));
		}
		
		/// <summary>
		/// The onApplicationExit script is started before Application.Exit. runActionProcess uses
		/// Process.Start, which does not wait for the script to finish.
		/// </summary>
		public static void ExitApplication()
		{
			if (ContextHandler.onApplicationExit != "") {
				runActionProcess(ContextHandler.scriptEngine,ContextHandler.onApplicationExit);
			}

			Application.Exit();
		}
		
		/// <summary>
		/// Writes app-level state followed by the selected item's state to basePath\actions. The
		/// file is named by fileName, or gslide.state.xml / gslide.state.&lt;stateFormat&gt; when
		/// fileName is blank. Both parts are produced in the same format.
		/// </summary>
		public static void writeAppState(string fileName)
		{
			string filePath;
			string itemState;
			string state;
			GItem currentItem;

			// A null anywhere along this chain leaves currentItem null. The later ToXMLString or
			// ToCustomString call then throws, and the catch turns itemState into "".
			try {
				currentItem = currentGPane.CurrentGList.currentSelectionObject;
			}
			catch {
				currentItem = null;
			}
			
			// This comparison is case-sensitive: only exactly "xml" selects the XML writers. Every
			// other value uses ContextHandler.stateSyntax through ToCustomString.
			if (ContextHandler.stateFormat == "xml") {
				if (fileName.Trim() == "") {
					fileName = @"gslide.state.xml";
				}
				try {
					itemState = currentItem.ToXMLString();
				}
				catch {
					itemState = "";
				}
				state = ToXMLString();
				filePath = basePath + @"\actions\" + fileName;
			} else {		
				if (fileName.Trim() == "") {
					fileName = @"gslide.state." + ContextHandler.stateFormat;
				}
				try {
					itemState = currentItem.ToCustomString();
				}
				catch {
					itemState = "";
				}
				state = ToCustomString();
					
				filePath = basePath + @"\actions\" + fileName;
			}

			// The old file is deleted first. If creating or writing then fails, the catch deletes
			// whatever was created, so the path is left absent rather than holding a partial
			// state.
			try {
				System.IO.File.Delete(filePath);
			} catch {}

			// The app state and the item state are written one after the other on the same line,
			// with no separator.
			try	{
				System.IO.StreamWriter configFile = File.CreateText(filePath);
				configFile.WriteLine(state + itemState);
				configFile.Close();
			} 
			catch {
				try {
					System.IO.File.Delete(filePath);
				} catch {}
			}
		}
		
		/// <summary>
		/// Same file naming and delete-then-write rules as the overload above, but the caller
		/// supplies the whole content. The getitemindexlist callback uses this to write JSON.
		/// </summary>
		public static void writeAppState(string fileName, string state)
		{
			string filePath;

			if (ContextHandler.stateFormat == "xml") {
				if (fileName.Trim() == "") {
					fileName = @"gslide.state.xml";
				}
				filePath = basePath + @"\actions\" + fileName;
			} else {		
				if (fileName.Trim() == "") {
					fileName = @"gslide.state." + ContextHandler.stateFormat;
				}
				filePath = basePath + @"\actions\" + fileName;
			}

			try {
				System.IO.File.Delete(filePath);
			} catch {}

			try	{
				System.IO.StreamWriter configFile = File.CreateText(filePath);
				configFile.WriteLine(state);
				configFile.Close();
			} 
			catch {
				try {
					System.IO.File.Delete(filePath);
				} catch {}
			}
		}
		
		/// <summary>
		/// Wraps the exception in an XML-RPC style methodResponse fault. faultCode carries the full
		/// exception text, and faultString carries the message and the stack trace. Exception text
		/// is inserted as is.
		/// </summary>
		public static void writeErrorState(string fileName, Exception error, string extraInfo)
		{
			string errorXML = "";
			errorXML = "<?xml version=\"1.0\"?>\n";
			errorXML += "<methodResponse>\n";
			errorXML += "<fault>\n";
			errorXML += "<value>\n";
			errorXML += "<struct>\n";
			errorXML += "<member>\n";
			errorXML += "<name>faultCode</name>\n";
			errorXML += "<value><string>\n" + error.ToString() + "\n</string></value>\n";
			errorXML += "</member>\n";
			errorXML += "<member>\n";
			errorXML += "<name>faultString</name>\n";
			errorXML += "<value><string>\nException:\n\n" + error.Message + "\n\nStacktrace:\n\n" + error.StackTrace;
			errorXML += "\n</string></value>\n";
			errorXML += "</member>\n";
			errorXML += "</struct>\n";
			errorXML += "</value>\n";
			errorXML += "</fault>\n";
			errorXML += "</methodResponse>";
			// Defaults to gslide.error.xml in the actions folder. CreateText overwrites an earlier
			// error file, and a failed write deletes the file.
			if (fileName.Trim() == "") {
				fileName = @"gslide.error.xml";
			}
			
			string filePath = basePath + @"\actions\" + fileName;
			try
			{
				System.IO.StreamWriter configFile = File.CreateText(filePath);
				configFile.WriteLine(errorXML);
				configFile.Close();
			} 
			catch {
				try {
					System.IO.File.Delete(filePath);
				} catch {}
			}
		}

		/// <summary>
		/// A blank or whitespace-only path returns false without touching the pane. Otherwise the
		/// result is whatever GPane.changeDirectory reports.
		/// </summary>
		public static bool changeDirectory(string path)
		{
            if (path.Trim() == "") { return(false); }

            if (currentGPane.changeDirectory(path))
			{
				return true;
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// Re-renders the current list. The callbacks call this after changing any setting that
		/// affects how items are drawn.
		/// </summary>
		public static void refresh()
		{
			currentGPane.CurrentGList.PreRender();
		}
		
		/// <summary>
		/// Works in two phases. First, callbacks are parsed into callbackList. An empty argument
		/// reads actions\gslide.callback.xml when stateFormat is "xml" in any letter case; a
		/// non-empty argument is parsed as a string. Second, each entry is applied in order by its
		/// lower-cased method name. reDraw runs at the end in every case.
		/// </summary>
		public static void handleCallback(string callbackstring)
		{
			// Callbacks from the previous call are dropped, so only this call's entries are
			// applied.
			callbackList.Clear();
			
			// A parse error is logged to the error file and may start the onError script. Entries
			// already added before the error are still applied below.
			try {
				if (callbackstring == "") {
					if (ContextHandler.stateFormat.ToLower() == "xml") {
						readCallBack();
					} else {
						readJSONCallBack("");
					}
				} else {
					if (ContextHandler.stateFormat.ToLower() == "xml") {
						readCallBack(callbackstring);
					} else {
						readJSONCallBack(callbackstring);
					}
				}
			} catch (Exception e) {
				writeErrorState("",e,"");
				if (ContextHandler.onError != "") {
					runActionProcess(ContextHandler.scriptEngine,ContextHandler.onError);
				}
			}
			
			string messageBackgroundImageName;
			string callbackValue;
			string path = "";
			string folder = "";
			bool pathIsValid;
			ActionCallback currentCallback = new ActionCallback("null");
			
			int callbackCount = callbackList.Count;
			
			// One exception from any case stops all remaining callbacks in the list. It is logged
			// and may start onError.
			try {
				foreach (DictionaryEntry de in callbackList)
				{
					currentCallback = (ActionCallback)de.Value;

					// Names are compared lower-cased, so "SetTopBarText" and "settopbartext"
					// select the same case.
					switch (currentCallback.methodName.ToLower())
					{
						// Values of two characters or fewer are ignored. The name is stored before
						// the load, so a bitmap that fails to load leaves the new name next to the
						// previous image.
						case "setmessagebackgroundimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();

							if (callbackValue.Length > 2) {
								ContextHandler.messageBackgroundImageName = callbackValue;
								messageBackgroundImageName = "";
								// A value containing a slash or backslash is used as given. A bare
								// file name is looked up in the context folder: "bg.png" in
								// context "default" becomes basePath\context\default\bg.png.
								if (callbackValue.IndexOf("\\") >= 0 || callbackValue.IndexOf("/") >= 0) {
									messageBackgroundImageName = callbackValue;
								} else {
									messageBackgroundImageName = Path.Combine(basePath, "context", context, callbackValue);
								}
								try {
									ContextHandler.messageBackgroundImage = new Bitmap(messageBackgroundImageName);
								} catch {
								}
							}
							break;
						// Parameter 0 is the text, and parameters 1 and 2 are an optional x and y.
						case "showmessage":
							currentGPane.gMessage.message = currentCallback.getParameter(0).paramValue.ToString();

							// If x parses but y is missing or not a number, xpos has already
							// changed while ypos keeps its old value.
							try {
								currentGPane.gMessage.xpos = Convert.ToInt32(currentCallback.getParameter(1).paramValue.ToString());
								currentGPane.gMessage.ypos = Convert.ToInt32(currentCallback.getParameter(2).paramValue.ToString());
							}
							catch { }
							
							currentGPane.reDrawGMessage = true;
							currentGPane.gMessage.showMessage = true;
							break;
						// Changes only the text; the message position stays where it was.
						case "setmessagetext":
							currentGPane.gMessage.message = currentCallback.getParameter(0).paramValue.ToString();
							currentGPane.reDrawGMessage = true;
							currentGPane.gMessage.showMessage = true;
							break;
						// Both flags are cleared, so the message is neither shown nor redrawn.
						case "hidemessage":
							currentGPane.gMessage.showMessage = false;
							currentGPane.reDrawGMessage = false;
							break;
						// Layout is suspended during the change, and the true/false result is
						// discarded.
						case "changedirectory":
							folder = currentCallback.getParameter(0).paramValue.ToString();
							currentGPane.SuspendLayout();
						    changeDirectory(folder);
							currentGPane.ResumeLayout();
							break;
						// Parameters are the context name, a folder, a clear-history flag and an
						// optional saved history (parameter 3, which may be absent).
						case "changecontext":
							string newContext= currentCallback.getParameter(0).paramValue.ToString();
							folder = currentCallback.getParameter(1).paramValue.ToString();
							string shouldClearHistory = currentCallback.getParameter(2).paramValue.ToString();
							string storedHistory = "";
							try {
								storedHistory = currentCallback.getParameter(3).paramValue.ToString();
							}
							catch {
								storedHistory = "";
							}
							// History and right-menu items are emptied before the load. If
							// loadContext fails, they stay empty and no folder change happens.
							directoryCache.Clear();
							directoryCache.TrimToSize();
							ContextHandler.rightMenuItemsString = "";
							ContextHandler.rightMenuItems.Clear();
							ContextHandler.rightMenuItems.TrimToSize();

							// A successful load reloads settings, touch faces and menu items
							// through loadContext, then hides the message and marks the top bar
							// for redraw.
							if (loadContext(newContext)) {
								currentGPane.reDrawTopBar = true;
								currentGPane.gMessage.showMessage = false;
								currentGPane.reDrawGMessage = false;
								
								// With "true", the history becomes only the given folder.
								// Otherwise a non-empty saved history, such as "\;\Docs;",
								// replaces it after being split on ";".
								if (shouldClearHistory.ToLower() == "true") {
									directoryCache.Add(folder);
								} else {
									if (storedHistory != ""){
										loadHistoryFromArray(storedHistory,";");
									}
								}
								
								if (folder.Trim() != "") {
									pathIsValid = changeDirectory(folder);
								}
							}
							break;
						case "minimize":
							break;
						case "exit":
							ExitApplication();
							break;
						// Needs more than one character. A value such as "\;\My Documents;"
						// becomes the history ["\", "\My Documents"]. If the split throws, the
						// history falls back to the single root "\".
						case "loadhistory":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue.Length > 1) {
								pathIsValid = loadHistoryFromArray(callbackValue,";");
								if (! pathIsValid) {
									directoryCache.Clear();
									directoryCache.TrimToSize();
									directoryCache.Add(@"\");
								}
							}
							break;
						// Needs more than one character. loadDirectoryFromJSON then builds a fresh
						// list from the text, and refresh renders it.
						case "loadfromjson":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue.Length > 1) {
								listObject.gItems.Clear();
								listObject.gItems.TrimToSize();

								loadDirectoryFromJSON(callbackValue);
								refresh();
							}
							break;
					
						// Parameter 0 is the touch-face definition string, stored in
						// ContextHandler and then used to rebuild the faces from scratch.
						case "loadtouchfaces":
							string callbackParameter = "";
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							try {
								callbackParameter = currentCallback.getParameter(1).paramValue.ToString();
							} catch {}
							
							switch (callbackParameter.ToLower()) {
								case "message":
									break;
								case "topbar":
									break;
								case "list":
									break;
							}
							if (callbackValue.Length > 1) {
								ContextHandler.touchFaces = callbackValue;
								currentGPane.clearGFaces();
								currentGPane.initGFaces();
							}
							break;
						// A value shorter than two characters removes every face and clears the
						// stored definition. A longer value goes to clearGFaces(value), with
						// errors ignored, and the stored definition is kept.
						case "cleartouchfaces":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue.Length < 2) {
								currentGPane.clearGFaces();
								ContextHandler.touchFaces = "";
							} else {
								try {
									currentGPane.clearGFaces(callbackValue);
								} catch {}
							}
							break;
						
						// Needs more than one character. The stored menu string and list are
						// replaced only if JSONtoHash parses without throwing. A failure in the
						// pane's own menu load is ignored after the new items are already stored.
						case "loadmenuitems":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue.Length > 1) {
								try {
									// Each element of the returned list is a Hashtable holding one
									// menu object's key/value pairs.
									ArrayList newRightMenuItems = JSONtoHash(callbackValue);
									ContextHandler.rightMenuItemsString = "";
									ContextHandler.rightMenuItems.Clear();
									ContextHandler.rightMenuItems.TrimToSize();
									ContextHandler.rightMenuItemsString = callbackValue;
									ContextHandler.rightMenuItems = newRightMenuItems;
									try {
										currentGPane.loadMenuItems(newRightMenuItems);
									} catch {}
								} catch {}
							}
							break;
						
						// The value is a numeric item index. Non-numeric text, or a selectItem
						// failure, is ignored.
						case "setselecteditem":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue != "") {
								try {
									int i = Convert.ToInt32(callbackValue);
									currentGPane.CurrentGList.selectItem(i);
								} catch {}
							}
							break;
						case "selectnextitem":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentGPane.CurrentGList.selectNextItem();
							break;
						case "selectpreviousitem":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentGPane.CurrentGList.selectPreviousItem();
							break;
						
						// Needs more than two characters, so "*.*" is accepted but "*" is not. The
						// list is re-rendered with the new filter.
						case "setfilter":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							if (callbackValue.Length > 2) {
								filter = callbackValue;
								refresh();
							}
							break;
						// Removes the callback file from the actions folder. Any failure is
						// ignored.
						case "deletecallback":
							try {
								System.IO.File.Delete(basePath + @"\actions\gslide.callback.xml");
							} catch {}
							break;
						case "settopbartext":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							
							if (callbackValue.Length > 1) {
								ContextHandler.topBarText = callbackValue;
								currentGPane.reDrawTopBar = true;
							}
							break;
						// Unlike the message background, this path is always taken from the
						// context folder. On success the top bar's buffer is dropped and its
						// height taken from the image. If the load fails, the image and name are
						// cleared and the top bar is switched off.
						case "settopbarimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							
							if (callbackValue.Length > 2) {
								ContextHandler.topBarImageName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.topBarImage = new Bitmap(path);
									// Dropping the buffer bitmap here leads to the top bar being
									// redrawn with the new image.
									currentGPane.topBar.topBarBufferBitmap = null;
									try {
										ContextHandler.topBarHeight = ContextHandler.topBarImage.Height;
									} catch {
										ContextHandler.topBarHeight = 0;
									}
									currentGPane.reDrawTopBar = true;
								} catch {
									ContextHandler.topBarImage = null;
									ContextHandler.topBarImageName = "";
									ContextHandler.showTopBar = "false";
								}

							}
							break;
						// Needs more than two characters. If the load fails the old image stays,
						// but the name already holds the new value, and the list re-renders either
						// way.
						case "setbackgroundimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							
							if (callbackValue.Length > 2) {
								ContextHandler.panelBackgroundImageName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.panelBackgroundImage = new Bitmap(path);
								} catch {}
								refresh();
							}
							break;
						
						// Needs more than two characters. If the bitmap cannot be loaded, the
						// previous name is restored so that the name and the image still match.
						case "setdefaultitemimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							string currentValue = ContextHandler.defaultItemIconName;
							
							if (callbackValue.Length > 2) {
								ContextHandler.defaultItemIconName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.defaultImage = new Bitmap(path);
								} catch {
									ContextHandler.defaultItemIconName = currentValue;
								}
								refresh();
							}
							break;
						// Same rule as the item image: on a failed load the previous container
						// name is restored.
						case "setdefaultcontainerimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.defaultContainerIconName;
							
							if (callbackValue.Length > 2) {
								ContextHandler.defaultContainerIconName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.containerImage = new Bitmap(path);
								} catch {
									ContextHandler.defaultContainerIconName = currentValue;
								}
								refresh();
							}
							break;
						// Behaves exactly like setdefaultcontainerimage and changes the same two
						// settings.
						case "setfolderimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.defaultContainerIconName;
							
							if (callbackValue.Length > 2) {
								ContextHandler.defaultContainerIconName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.containerImage = new Bitmap(path);
								} catch {
									ContextHandler.defaultContainerIconName = currentValue;
								}
								refresh();
							}
							break;
						// Needs more than two characters. A failed load keeps the old pause image,
						// but the new name is already stored. Nothing is re-rendered.
						case "setpauseimage":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							
							if (callbackValue.Length > 2) {
								ContextHandler.pauseImageName = callbackValue;
								path = Path.Combine(basePath, "context", context, callbackValue);
								
								try {
									ContextHandler.pauseImageObject = new Bitmap(path);
								} catch {}
							}
							break;
						// Needs more than two characters. initIcons runs so that icons come from
						// the new path before the list re-renders.
						case "seticonpath":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.iconPath;
							
							if (callbackValue.Length > 2) {
								ContextHandler.iconPath = callbackValue;
								ContextHandler.initIcons();
								refresh();
							}
							break;
						// Needs more than two characters, so "no" is ignored. Among accepted
						// values only "true", in any letter case, hides icons: "yes" or "false"
						// both store "false".
						case "sethideicons":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.hideItemIcons;
							
							if (callbackValue.Length > 2) {
								if (callbackValue.ToLower() == "true") {
									ContextHandler.hideItemIcons = "true";
								} else {
									ContextHandler.hideItemIcons = "false";
								}
								
								refresh();
							}
							break;
						case "setincludeitembody":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.includeItemBody;
							
							if (callbackValue.Length > 2) {
								if (callbackValue.ToLower() == "true") {
									ContextHandler.includeItemBody = "true";
								} else {
									ContextHandler.includeItemBody = "false";
								}
								
								refresh();
							}
							break;
						// Same true/false rule as above, but without a re-render. The flag is
						// stored for later input handling.
						case "setdisableselection":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.disableSelection;
							
							if (callbackValue.Length > 2) {
								if (callbackValue.ToLower() == "true") {
									ContextHandler.disableSelection = "true";
								} else {
									ContextHandler.disableSelection = "false";
								}
							}
							break;
						case "setdisablescrolling":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.disableScrolling;
							
							if (callbackValue.Length > 2) {
								if (callbackValue.ToLower() == "true") {
									ContextHandler.disableScrolling = "true";
								} else {
									ContextHandler.disableScrolling = "false";
								}
							}
							break;
						// Needs more than one character, so a single-digit height such as "8" is
						// ignored. "24" sets 24, and non-numeric text restores the previous value
						// before the re-render.
						case "setrowheight":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.rowHeight.ToString();
							
							if (callbackValue.Length > 1) {
								if (callbackValue != "") {
									try {
										ContextHandler.rowHeight = Convert.ToInt32(callbackValue);
									}
									catch {
										ContextHandler.rowHeight = Convert.ToInt32(currentValue);
									}

									refresh();
								}
							}
							break;
						// Needs more than two characters. The colour text is stored as given and
						// the list is re-rendered.
						case "setbordercolor":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							currentValue = ContextHandler.iconPath;
							
							if (callbackValue.Length > 2) {
								ContextHandler.rowBorderColor = callbackValue;
								refresh();
							}
							break;
						// Serializes the list's item-type index with HashToJSONString and writes
						// it to gslide.state.itemindex.xml. The content is JSON whatever
						// stateFormat is. HashToJSONString always returns at least {"items":[]},
						// so the blank check never skips the write.
						case "getitemindexlist":
							string returnValue = HashToJSONString(currentGPane.CurrentGList.itemTypeIndex);
							
							if (returnValue.Trim() != "") {
								writeAppState(@"gslide.state.itemindex.xml", returnValue);
							}
							break;
							
						// Parameters are the handler name, the action script and an optional
						// script engine. Only the fifteen names below can be set here. Names not
						// listed, including onError, onContextLoad and onDirectoryLoad, are
						// ignored.
						case "seteventhandler":
							string eventHandlerMethodName = currentCallback.getParameter(0).paramValue.ToString();
							string eventHandlerAction = currentCallback.getParameter(1).paramValue.ToString();
							string eventHandlerScriptEngine = currentCallback.getParameter(2).paramValue.ToString();
							
							// A non-blank engine replaces the single shared
							// ContextHandler.scriptEngine. That changes the engine for every
							// handler, not just the one being set.
							if (eventHandlerScriptEngine.Trim() != "") {
								ContextHandler.scriptEngine = eventHandlerScriptEngine;
							}
							
							switch (eventHandlerMethodName.ToLower()) {
								case "ondoubleclick":
									ContextHandler.onDoubleClick = eventHandlerAction;
									break;
								case "oncontainerdoubleclick":
									ContextHandler.onContainerDoubleClick = eventHandlerAction;
									break;
								case "onsweepright":
									ContextHandler.onSweepRight = eventHandlerAction;
									break;
								case "onsweepleft":
									ContextHandler.onSweepLeft = eventHandlerAction;
									break;
								case "onapplicationstart":
									ContextHandler.onApplicationStart = eventHandlerAction;
									break;
								case "onapplicationexit":
									ContextHandler.onApplicationExit = eventHandlerAction;
									break;
								case "onactivate":
									ContextHandler.onActivate = eventHandlerAction;
									break;
								case "ondeactivate":
									ContextHandler.onDeactivate = eventHandlerAction;
									break;
								case "ontopbarclick":
									ContextHandler.onTopBarClick = eventHandlerAction;
									break;
								case "ontopbardoubleclick":
									ContextHandler.onTopBarDoubleClick = eventHandlerAction;
									break;
								case "ontopbarsweepright":
									ContextHandler.onTopBarSweepRight = eventHandlerAction;
									break;
								case "ontopbarsweepleft":
									ContextHandler.onTopBarSweepLeft = eventHandlerAction;
									break;
								case "ontopbartapandhold":
									ContextHandler.onTopBarTapAndHold = eventHandlerAction;
									break;
								case "onmessagedoubleclick":
									ContextHandler.onMessageDoubleClick = eventHandlerAction;
									break;
								case "onmessageclick":
									ContextHandler.onMessageClick = eventHandlerAction;
									break;
								default:
									break;
							}
							break;
							
						// There is no length check: any value other than "true", in any letter
						// case, stores "false".
						case "sethideitemname":
							callbackValue = currentCallback.getParameter(0).paramValue.ToString();
							
							ContextHandler.hideItemName = (callbackValue.ToLower() != "true") ? "false" : "true";
							refresh();
							break;
						case "setitemmarginright":
							try {
								callbackValue = currentCallback.getParameter(0).paramValue.ToString();
								ContextHandler.itemMarginRight = Convert.ToInt32(callbackValue);
								refresh();
							}
							catch{}
							break;
						// Only "false", in any letter case, hides the panel, and the value is
						// stored as written, for example "FALSE". Any other value stores "true"
						// and shows the panel.
						case "setshowbottompanel":
							try {
								callbackValue = currentCallback.getParameter(0).paramValue.ToString();
								if (callbackValue.ToLower() == "false") {
									ContextHandler.showBottomPanel = callbackValue;
									currentGPane.hideBottomPanel();
								} else {
									ContextHandler.showBottomPanel = "true";
									currentGPane.showBottomPanel();
								}
							}
							catch{}
							break;
						default:
							break;
					}
				}
			} catch (Exception e) {
				writeErrorState("",e,"");
				if (ContextHandler.onError != "") {
					runActionProcess(ContextHandler.scriptEngine,ContextHandler.onError);
				}
			}

			// Runs after success or failure alike, so settings applied before an error are still
			// drawn.
			currentGPane.reDraw();
		}
		
		
		/// <summary>
		/// Each selection rewrites the default state file, which includes the newly selected item,
		/// and the result is always true.
		/// </summary>
		public static bool onListItemSelect(GItem item)
		{
			writeAppState("");
			
			return true;
		}
		/// <summary>
		/// The whole string is used as the file to start, with no separate arguments. Returns false
		/// if starting fails.
		/// </summary>
		public static bool startExternalProcess(string args)
		{
			try {
				Process myProcess = new Process();
				myProcess.StartInfo.FileName = args;
				myProcess.Start();       
				return true;
			} catch {
				return false;
			}
		
		}
		/// <summary>
		/// Starts a file from basePath\actions, or from basePath + scriptPath when scriptPath is
		/// set. No separator is inserted in the second case, so scriptPath has to carry its own
		/// backslashes at both ends.
		/// </summary>
		public static bool runActionProcess(string args)
		{
			try {
				string scriptPath = ContextHandler.scriptPath;
				Process myProcess = new Process();
				if (scriptPath == "") {
					myProcess.StartInfo.FileName = basePath + @"\actions\" + args;
				} else {
					// On failure the error file is written and onError is started through the
					// two-argument overload.
					myProcess.StartInfo.FileName = basePath + ContextHandler.scriptPath + args;
				}
				myProcess.Start();       
				return true;
			} catch (Exception e) {
				writeErrorState("",e,"");
				if (ContextHandler.onError != "") {
					runActionProcess(ContextHandler.scriptEngine,ContextHandler.onError);
				}
				return false;
			}
		}

		/// <summary>
		/// Starts the script engine `app` with the script `args`, resolving bare names against the
		/// install folder. For example, app "engine.exe", args "start.js", no scriptPath and
		/// defaultScriptExt "js" give basePath\actions\ScriptEngines\engine.exe with argument
		/// "basePath\actions\ScriptEngines\js\start.js" in quotes.
		/// </summary>
		public static void runActionProcess(string app, string args)
		{
			string action = args;
			// A name without any slash is taken from actions\ScriptEngines, while a value
			// containing a slash is used as given.
			if (app.IndexOf(@"\") < 0 && app.IndexOf(@"/") < 0)
			{
				app = basePath + @"\actions\ScriptEngines\" + app;
			}

			// Only a bare script name is resolved and quoted. This overload inserts a backslash
			// between basePath and scriptPath, which the one-argument overload does not.
			if (args.IndexOf(@"\") < 0 && args.IndexOf(@"/") < 0)
			{
				if (ContextHandler.scriptPath != "")
				{
					args = "\"" +  basePath + @"\" + ContextHandler.scriptPath + args + "\"";
				}
				else
				{
					args = "\"" +  basePath + @"\actions\ScriptEngines\" +ContextHandler.defaultScriptExt + @"\" + args + "\"";
				}
			}

			try
			{
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				p = Process.Start(app, args);
			}
			catch(Exception error)
			{
				writeErrorState("",error,"");
				// The original args value is kept in `action`. If the failing script is the
				// onError handler itself, it is not started again, which avoids endless retries.
				if (ContextHandler.onError != "" && action != ContextHandler.onError) {
					runActionProcess(ContextHandler.scriptEngine,ContextHandler.onError);
				}
			}
		}
		
		public static void returnThumbnail(string path)
		{}
		
		/// <summary>
		/// Reloads context.xml the way loadContext does, then builds a new GPane with the context
		/// name as its argument and stores it in currentGPane. It also hides the message. Unlike
		/// loadContext, it leaves the right-menu items alone and does not run onContextLoad. If the
		/// GPane constructor throws, currentGPane stays null.
		/// </summary>
		public static bool switchContext(string context)
		{
			Program.context = context;
			contextPath = "";
			contextList.Clear();
			currentGPane.gMessage.showMessage = false;
			ContextHandler.touchFaces = "";

			String settingsPath;
			XmlTextReader reader;

			// Returns false, with contextList already cleared, when the file cannot be opened.
			try {
				settingsPath = basePath + @"\context\" + context + @"\context.xml";
				reader = new XmlTextReader (File.OpenRead(settingsPath));
				reader.XmlResolver = null;
			}
			catch { return false;}
			
			string currentNodeName = "";
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
					    currentNodeName = reader.Name;
						try {
							// For any element below the root, the reader moves one node further
							// and takes that node's value. For <topBarText>Files</topBarText> the
							// stored value is "Files". The root element sits at depth 0 and its
							// own Value is "".
							if (reader.Depth > 0)
							{
								reader.Read();
							}
							string nodeValue = (reader.Value != "")? reader.Value:"";
							contextList.Add(currentNodeName,nodeValue);
						}
						catch {}
						break;
				}
			}

			ContextHandler.Init();
			reader.Close();
			
			// The old pane reference is dropped and a collection is forced before the replacement
			// is built.
			try {
				currentGPane = null;
				GC.Collect();
				currentGPane = new GPane(context);
			} catch{}
			
			return true;
		}

		/// <summary>
		/// Makes the named context current. It reads basePath\context\&lt;name&gt;\context.xml into
		/// contextList, applies the settings with ContextHandler.Init, and rebuilds touch faces and
		/// menu items. Finally it starts onContextLoad. It returns false when the file cannot be
		/// opened or is not well-formed XML.
		/// </summary>
		public static bool loadContext(string context)
		{
			Program.context = context;
			contextPath = "";
			contextList.Clear();
			ContextHandler.touchFaces = "";
			ContextHandler.rightMenuItemsString = "";
			
			// The menu list may not exist yet, so a failure here is ignored.
			try {
				ContextHandler.rightMenuItems.Clear();
				ContextHandler.rightMenuItems.TrimToSize();
			}
			catch {}

			String settingsPath;
			XmlTextReader reader;

			try {
				settingsPath = basePath + @"\context\" + context + @"\context.xml";
				reader = new XmlTextReader (File.OpenRead(settingsPath));
				reader.XmlResolver = null;
			}
			catch { return false;}
			
			string currentNodeName = "";
			// Element values are read exactly as in switchContext: for a nested element, the node
			// after the start tag supplies the text.
			try {
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
					    currentNodeName = reader.Name;
						try {
							if (reader.Depth > 0)
							{
								reader.Read();
							}

							string nodeValue = (reader.Value != "")? reader.Value:"";
							contextList.Add(currentNodeName,nodeValue);
						}
						catch {}
						break;
				}//end switch
			}//end while
			} catch (XmlException) {
				return false;
			} finally {
				reader.Close();
			}

			ContextHandler.Init();
			
			// In Main's first call no GPane has been constructed yet, so these pane calls fail and
			// the catches absorb it.
			try {
				currentGPane.clearGFaces();
				currentGPane.initGFaces();
			} catch{}
			
			try {
				currentGPane.loadMenuItems(ContextHandler.rightMenuItems);
			} catch{}

			// The load script is started without waiting, after all settings have been applied.
			if (ContextHandler.onContextLoad != "") {
				runActionProcess(ContextHandler.scriptEngine,ContextHandler.onContextLoad);
			}

			return true;
		}
		
		/// <summary>
		/// Reads actions\gslide.callback.xml, laid out as methodCall / methodName / params / param
		/// / value / string, int or long. It appends one ActionCallback per methodName. A missing
		/// file returns false, and an XML error propagates to handleCallback.
		/// </summary>
		public static bool readCallBack()
		{
			XmlTextReader reader;
			string currentElement = "";
			string currentNodeValue = "";
			ActionCallback currentCallback = new ActionCallback("</>");

			try {
				// Any element not named in the switch is skipped. Several methodCall blocks under
				// one enclosing element therefore each add their own callback.
				reader = new XmlTextReader (File.OpenRead(basePath + @"\actions\gslide.callback.xml"));
				reader.XmlResolver = null;
			} catch {
				return false;
			}

			try {
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
					    currentElement = reader.Name;

						switch (currentElement.ToLower())
						{
							case "methodcall":
								break;
							// Later param elements attach to the callback created here. An empty
							// name becomes "null".
							case "methodname":
								try {
										if (reader.Depth > 0)
										{
											reader.Read();
										}
										currentNodeValue = (reader.Value != "")? reader.Value : "null";
										// The current count is appended so that repeated methods
										// stay separate. Two "showMessage" calls are keyed
										// "showMessage0" and "showMessage1".
										string tmpKey = currentNodeValue + callbackList.Count.ToString();
										callbackList.Add(tmpKey,new ActionCallback(currentNodeValue));
										currentCallback = (ActionCallback)callbackList[tmpKey];
								} catch {}

								reader.ReadToNextSibling("params");
								
								break;
							case "params":
								break;
							// Each param appends an empty parameter. The next typed value fills
							// the most recent one, so parameters keep their order, starting at
							// index 0.
							case "param":
								currentCallback.addParameter(new Parameter("",""));
								break;
							case "value":
								break;
							// The text node after <string> becomes the value; empty text becomes
							// "null". If reading it fails, the parameter holds "Parse error".
							case "string":
								try {
									if (reader.Depth > 0)
									{
										try {
											reader.Read();
											currentNodeValue = (reader.Value != "")? reader.Value : "null";
											currentCallback.getParameter(currentCallback.parameters.Count-1).paramValue = currentNodeValue;
										} catch {
											currentCallback.getParameter(currentCallback.parameters.Count-1).paramValue = "Parse error";
										}
										
									}

								} catch {}
								break;
							case "int":
								try {
									if (reader.Depth > 0)
									{
										reader.Read();
										currentNodeValue = (reader.Value != "")? reader.Value : "null";
										currentCallback.getParameter(currentCallback.parameters.Count-1).paramValue = currentNodeValue;
									}

								} catch {}

								break;
							case "long":
								try {
									if (reader.Depth > 0)
									{
										reader.Read();
										currentNodeValue = (reader.Value != "")? reader.Value : "null";
										currentCallback.getParameter(currentCallback.parameters.Count-1).paramValue = currentNodeValue;
									}
								} catch {}
								break;
							default:
								break;
						}
						break;
					case XmlNodeType.EndElement: 
						switch (currentElement.ToLower())
						{
							case "methodcall":
								break;
							case "methodname":
								break;
						}
						break;
				}//end switch
			}//end while loop
                                            
			} finally {
				reader.Close();
			}
		return true;
		}//end method
		
		/// <summary>
		/// Takes one XML document whose root element is itself a callback.
		/// "&lt;setTopBarText&gt;Inbox&lt;/setTopBarText&gt;" gives method setTopBarText with
		/// "Inbox" as parameter 0. Malformed text returns false.
		/// </summary>
		public static bool readCallBack(string xmlString)
		{
			XmlDocument doc;
			string nodeName = "";
			try {
				doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xmlString);
			} catch {
				return false;
			}
			// Only element nodes at the document level are used, and a well-formed document has
			// exactly one root element, so at most one callback is added.
			foreach(XmlNode xmlNode in doc.ChildNodes)
			{
				switch (xmlNode.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
						nodeName = xmlNode.Name;
						try {
							string tmpValue = (xmlNode.InnerText != "")? xmlNode.InnerText : "null";
							ActionCallback elementCallback = new ActionCallback(nodeName);
							elementCallback.addParameter(new Parameter("",tmpValue));
							// Keyed by the lower-cased name. Adding a key already in the list
							// throws, and the catch drops the second entry.
							callbackList.Add(nodeName.ToLower(), elementCallback);
						} catch {}
						break;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns true without reading json. In the non-XML format callbackList therefore stays
		/// empty, and handleCallback applies nothing.
		/// </summary>
		public static bool readJSONCallBack(string json)
		{
			try {
				return true;
			} catch {
				return false;
			}
		}
		
		/// <summary>
		/// Accepts only "#RRGGBB" of exactly seven characters. Empty or any other shape gives
		/// white. "#FF8000" becomes red 255, green 128, blue 0.
		/// </summary>
		public static System.Drawing.Color HexToColor(string hexString)
		{
			if (hexString.Length == 0) return System.Drawing.Color.White;

			System.Drawing.Color convertedColor;
			int red = 0;
			int green = 0;
			int blue = 0;
			// Each channel is converted separately, so a bad pair such as "ZZ" makes only that
			// channel 0.
			if (hexString.StartsWith("#") && hexString.Length == 7)
			{
				red = HexToInt(hexString.Substring(1,2));
				green = HexToInt(hexString.Substring(3,2));
				blue = HexToInt(hexString.Substring(5,2));
				convertedColor = System.Drawing.Color.FromArgb(red,green,blue);
			} else {
				convertedColor  = System.Drawing.Color.White;
			}
			return convertedColor;
		}

		/// <summary>
		/// Reads the hex digits from right to left, multiplying each by 16 to the power of its
		/// position. Upper and lower case are accepted. "1A" gives 10×1 + 1×16 = 26, and an empty
		/// string gives 0.
		/// </summary>
		public static int HexToInt(string hexstr)
		{
			int i;
			int returnIntegerValue = 0;
			hexstr = hexstr.ToUpper();
			char[] hexChars = hexstr.ToCharArray();
			
			i = hexChars.Length-1;
			while (i >= 0)
			{
				if (hexChars[i] >= '0' && hexChars[i] <= '9') {
					// Subtracting 48 maps '0'..'9' to 0..9, and subtracting 55 maps 'A'..'F' to
					// 10..15.
					returnIntegerValue += (hexChars[i]-48) * (int)Math.Pow(16, hexChars.Length-1-i);
				} else if ( hexChars[i] >= 'A' && hexChars[i] <= 'F') {
					returnIntegerValue += (hexChars[i]-55) * (int)Math.Pow(16, hexChars.Length-1-i);
				} else {
					// Any character outside 0-9 and A-F discards the partial sum and stops. "G1"
					// therefore returns 0.
					returnIntegerValue = 0;
					break;
				}
				--i;
			}

			return returnIntegerValue;
		}

		public static bool readKeyCommands(string key)
		{
			return true;
		}

		/// <summary>
		/// Puts the delimiter after every entry, the last one included. ["\", "\Docs"] gives
		/// "\;\Docs;". An empty delimiter becomes ";", and a non-string element makes the foreach
		/// cast throw.
		/// </summary>
		public static string arrayToString(ArrayList arr, string delimiter)
		{
			string returnString = "";
			if (delimiter == "") {
				delimiter = @";";
			}

			foreach (string dirString in arr) {
				returnString = returnString + dirString + delimiter;
			}

			return returnString;
		}

		/// <summary>
		/// Replaces the pane's list with a new, empty, full-screen GList and clears the history.
		/// Then, for each element under the root of xmlString, it stores the lower-cased name and
		/// its first child's value in callbackList. Malformed XML returns false after the list has
		/// already been replaced. "&lt;r&gt;&lt;a&gt;1&lt;/a&gt;&lt;/r&gt;" adds "a" → "1".
		/// </summary>
		public static bool loadFromXML(string xmlString)
		{
			currentGPane.CurrentGList.EmptyList();
			currentGPane.CurrentGList.theBitmap.Dispose();
			currentGPane.CurrentGList = null;
			currentGPane.CurrentGList = new GList(0,0,screenX,screenY,"");
			currentGPane.CurrentGList.parentContainer = currentGPane;
			listObject = currentGPane.CurrentGList;
			
			// Empty the directory cache
			directoryCache.Clear();
			directoryCache.TrimToSize();

				XmlDocument doc;
				string currentNodeName = "";
				try {
					doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(xmlString);
				} catch {
					return false;
				}
				// ChildNodes[0] is the root element, so only its direct children are read.
				foreach(XmlNode xmlNode in doc.ChildNodes[0].ChildNodes)
				{
					switch (xmlNode.NodeType)
					{
						case XmlNodeType.Element: // The node is an element.
						    currentNodeName = xmlNode.Name;

							try {
								string nodeValue;
								if (xmlNode.ChildNodes.Count > 0) {
									nodeValue = (xmlNode.ChildNodes[0].Value != "")? xmlNode.ChildNodes[0].Value : "null";
								} else {
									nodeValue = (xmlNode.Value != "")? xmlNode.Value : "null";
								}
								// A repeated name makes Add throw, and the catch skips that
								// element.
								callbackList.Add(currentNodeName.ToLower(), nodeValue);
							} catch {}
							break;
					}
				}
				return true;
		}
		
		/// <summary>
		/// Builds list items from text in the form [{"name":"a","path":"b",...},...]. It first
		/// starts onDirectoryLoad, then replaces the list with an empty GList and clears the
		/// history. Each object needs a "name" key to become an item. Every value has to be a
		/// quoted string, because fields are found by splitting on double quotes.
		/// </summary>
		public static bool loadDirectoryFromJSON(string containerString)
		{
			// The directory-load script is only started; parsing continues without waiting for it.
			if (ContextHandler.onDirectoryLoad != "") {
				runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDirectoryLoad);
			}
			currentGPane.CurrentGList.EmptyList();
			currentGPane.CurrentGList.theBitmap.Dispose();
			currentGPane.CurrentGList = null;
			currentGPane.CurrentGList = new GList(0,0,screenX,screenY,"");
			currentGPane.CurrentGList.parentContainer = currentGPane;
			listObject = currentGPane.CurrentGList;
			
			// Empty the directory cache
			directoryCache.Clear();
			directoryCache.TrimToSize();

            int currentPosition; 
            int lastPosition;
			
			// Every brace becomes '^', so each object turns into one row when the text is split on
			// '^' below.
			containerString = containerString.Replace("}".ToCharArray()[0],"^".ToCharArray()[0]);
			containerString = containerString.Replace("{".ToCharArray()[0],"^".ToCharArray()[0]);
			// escaped backslashes and quotes are set aside before the split on quotes and read back in each value
			containerString = containerString.Replace("\\\\","\u0001").Replace("\\\"","\u0002");
			
            String rowDelimiter = @"^";
            String fieldDelimiter = "\"";
            
            Hashtable dictionary = new Hashtable();
            
            Array containerNameArray;
            Array containerArray;
			
			ArrayList containerArrayList = new ArrayList();
			ArrayList containerList = new ArrayList();
			
			// Only the text between the first '[' and the last ']' is kept. Input with no ']'
			// gives a negative length and Substring throws.
			currentPosition = containerString.IndexOf("[".ToCharArray()[0],0);
			lastPosition = containerString.LastIndexOf("]".ToCharArray()[0]);

			containerString = containerString.Substring(currentPosition+1, (lastPosition - currentPosition - 1));
            
            // Splitting yields the object bodies plus the short fragments between them, such as
            // ",".
            containerArray = containerString.Split(rowDelimiter.ToCharArray());
            
            foreach (String container1 in containerArray)
            {
            	// Rows that are blank or four characters or fewer, like the "," between two
            	// objects, are skipped.
            	if (container1.Trim() != "" && container1.Length > 4)
            	{
                    // Splitting on quotes puts keys at odd positions and values two places after
                    // them. "name":"a","path":"b" gives ["", "name", ":", "a", ",", "path", ":",
                    // "b", ""].
                    containerNameArray = container1.Split(fieldDelimiter.ToCharArray());
                    
                    currentPosition = 1;
                    lastPosition = 1;
                    // Tracing the nine-piece row above: position 1 pairs with 3 (name → a), then 5
                    // with 7 (path → b), then 9 + 2 is not below 9 and the loop stops.
                    while (currentPosition + 2 < containerNameArray.Length)
                    {
                    	lastPosition = currentPosition + 2;
                    	// Keys are lower-cased. Literal \r and \n sequences become real line
                    	// breaks, and the escaped quote and backslash set aside earlier are
                    	// restored. A key repeated within one row makes Add throw out of the whole
                    	// method.
                    	dictionary.Add(containerNameArray.GetValue(currentPosition).ToString().ToLower(), containerNameArray.GetValue(lastPosition).ToString().Replace("\\r","\r").Replace("\\n","\n").Replace("\u0002","\"").Replace("\u0001","\\"));
                    	currentPosition = lastPosition + 2;
                    }
                    
                    // Rows without "name" add no item. "path" defaults to "" when absent.
                    if (dictionary.ContainsKey("name"))
                    {
                    	String containerPath;
						if (dictionary.ContainsKey("path"))
						{
							containerPath = (String)dictionary["path"];
						} else {
							containerPath = "";
						}
                        
                        int arrPosition = currentGPane.CurrentGList.gItems.Add(new GItem(dictionary["name"].ToString(),containerPath));

                        GItem addItemObject = (GItem)currentGPane.CurrentGList.gItems[arrPosition];
                        
                        // A missing key reads as null from the Hashtable. The string casts then
                        // succeed and leave the field null rather than taking the catch default.
                        // body still falls to "", because ToString on null throws.
                        try {
                         	addItemObject.mimeType = (String)dictionary["mimetype"];
                        } catch {
                        	addItemObject.mimeType = "text/plain";
                        }
                        
                        try {
                         	addItemObject.extension = (String)dictionary["extension"];
                        } catch {
                        	addItemObject.extension = "txt";
                        }

                        try {
                         	// A missing or null "container" converts to false, and so does any
                         	// text other than "true" in some casing. Text that is not a boolean at
                         	// all, such as "yes", throws and the catch sets false.
                         	addItemObject.container = Convert.ToBoolean(dictionary["container"]);
                        } catch {
                        	addItemObject.container = false;
                        }
                        
                        try {
                         	addItemObject.body = dictionary["body"].ToString();
                        } catch {
                        	addItemObject.body = "";
                        }

                        try {
                         	addItemObject.id = (String)dictionary["id"];
                        } catch {
                        	addItemObject.id = "";
                        }
                        
                        try {
                         	addItemObject.idRef = (String)dictionary["idref"];
                        } catch {
                        	addItemObject.idRef = "";
                        }
                        
                        try {
                         	addItemObject.parentId = (String)dictionary["parentid"];
                        } catch {
                        	addItemObject.parentId = "";
                        }
                        
                        try {
                         	addItemObject.childIdList = (String)dictionary["childidlist"];
                        } catch {
                        	addItemObject.childIdList = "";
                        }
                        
                        try {
                         	addItemObject.objectTypeName = (String)dictionary["objecttypename"];
                        } catch {
                        	addItemObject.objectTypeName = "";
                        }

                        try {
                         	addItemObject.validUntilDate = (String)dictionary["validuntildate"];
                        } catch {
                        	addItemObject.validUntilDate = "";
                        }
                        
                        try {
                         	addItemObject.validUntilTime = (String)dictionary["validuntiltime"];
                        } catch {
                        	addItemObject.validUntilTime = "";
                        }
                        
                        
                    }
                    // Emptied after every row, so keys never carry over from one object to the
                    // next.
                    dictionary.Clear();
                }
			}
            
            return true;
		}
		
		/// <summary>
		/// Parses the same brace/quote layout as loadDirectoryFromJSON. It returns one Hashtable
		/// per object, in input order. Keys keep their case and values are not unescaped. A value
		/// cannot contain a double quote, because every quote splits a field. A key repeated within
		/// an object is dropped by the empty catch, so the first value wins.
		/// </summary>
		public static ArrayList JSONtoHash(string jsonArray)
		{
            int currentPosition; 
            int lastPosition;
			  
            string rowDelimiter = @"^";
            string fieldDelimiter = "\"";
            Array containerNameArray;
            Array containerArray;
			
			ArrayList returnArrayList = new ArrayList();
			Hashtable returnHashtable;
			ArrayList containerList = new ArrayList();
			ArrayList containerArrayList = new ArrayList();

			// Braces become '^' row separators exactly as in loadDirectoryFromJSON.
			jsonArray = jsonArray.Replace("}".ToCharArray()[0],"^".ToCharArray()[0]);
			jsonArray = jsonArray.Replace("{".ToCharArray()[0],"^".ToCharArray()[0]);
			
			currentPosition = jsonArray.IndexOf("[".ToCharArray()[0],0);
			lastPosition = jsonArray.LastIndexOf("]".ToCharArray()[0]);
			jsonArray = jsonArray.Substring(currentPosition+1, (lastPosition - currentPosition - 1));
            
            containerArray = jsonArray.Split(rowDelimiter.ToCharArray());
            
            int containerArrayIndexer = 0;

            foreach (String container1 in containerArray)
            {
            	if (container1.Trim() != "" && container1.Length > 4)
            	{
			        returnArrayList.Add(new Hashtable());
                    returnHashtable = (Hashtable)returnArrayList[containerArrayIndexer];

                	containerNameArray = container1.Split(fieldDelimiter.ToCharArray());
                    
                    currentPosition = 1;
                    lastPosition = 1;
                    // With the nine-piece row ["", "label", ":", "Open", ",", "action", ":",
                    // "open.js", ""] the loop adds label → Open, then action → open.js. It stops
                    // when 7 + 4 exceeds 9.
                    while (lastPosition + 4 <= containerNameArray.Length)
                    {
                    	lastPosition = currentPosition + 2;
                    	// Hashtable.Add throws on a key already present in this object, and the
                    	// catch skips that pair.
                    	try {
                        	returnHashtable.Add(containerNameArray.GetValue(currentPosition).ToString() , containerNameArray.GetValue(lastPosition).ToString());
                    	} catch {}
                    	currentPosition = lastPosition + 2;
                    }
                    containerArrayIndexer++;
                }
			}
            
            return returnArrayList;
		}
		
		/// <summary>
		/// Replaces the history with the non-blank pieces of arrayString. Pieces are not trimmed,
		/// so " \Docs" keeps its space. An empty delimiter becomes ";". Returns false only if an
		/// exception occurs, by which point the history may already be empty.
		/// </summary>
		public static bool loadHistoryFromArray(string arrayString, string delimiter)
		{
			if (delimiter == "") {
				delimiter = @";";
			}

			try
			{
			directoryCache.Clear();
			directoryCache.TrimToSize();

            // Every character of delimiter counts as a separator on its own.
            Array containerNameArray = arrayString.Split(delimiter.ToCharArray());
            
            foreach (String dirString in containerNameArray)
            {
            	// The empty piece after a trailing delimiter, as in "\;\Docs;", is dropped here.
            	if (dirString.Trim() != "")
            	{
					directoryCache.Add(dirString);
				}
			}
			return true;
			} catch {
				return false;
			}
		}
		
		/// <summary>
		/// Builds the appState XML written by writeAppState: context, basePath, root and current
		/// folder, filter, full history, screen size, cursor position and the active touch face.
		/// Only the three path values taken from the history are escaped with
		/// SecurityElement.Escape.
		/// </summary>
		public static string ToXMLString()
		{
			string xmlString = "";
			// arrayToString ends with ";", so splitting leaves an empty last piece and the current
			// folder sits at Length-2. "\;\Docs;" splits into ["\", "\Docs", ""], which gives
			// "\Docs".
			string state = arrayToString(directoryCache, ";");

			string[] stateArray = state.Split(";".ToCharArray());
			string currentDir = "";
			try {
				// With an empty history the split gives [""], index -1 throws, and the current
				// folder becomes "".
				currentDir = (string)stateArray.GetValue(stateArray.Length-2);
			} catch {
				currentDir = "";
			}

			xmlString += "<appState timestamp=\"" + System.DateTime.Now.ToShortTimeString() + "\">";
			xmlString += "<startedAt></startedAt>";

			xmlString += "<context>" + context + "</context>";
			xmlString += "<basePath>" + basePath + "</basePath>";
			try {
				// An empty history makes directoryCache[0] throw, and the root is reported as "\".
				xmlString += "<virtualRootPath>" + System.Security.SecurityElement.Escape((string)directoryCache[0]) + "</virtualRootPath>";
			}
			catch {
				xmlString += "<virtualRootPath>\\</virtualRootPath>";
			}
			xmlString += "<fileTypeFilter>" + filter + "</fileTypeFilter>";
			try {
				xmlString += "<currentFolder>" + System.Security.SecurityElement.Escape(currentDir) + "</currentFolder>";
			}
			catch {
				xmlString += "<currentFolder>\\</currentFolder>";
			}
			xmlString += "<folderHistory>" + System.Security.SecurityElement.Escape(state) + "</folderHistory>";
			
			xmlString += "<screenX>" + screenX + "</screenX>";
			xmlString += "<screenY>" + screenY + "</screenY>";
			xmlString += "<cursorPosX>" + cursorPosX + "</cursorPosX>";
			xmlString += "<cursorPosY>" + cursorPosY + "</cursorPosY>";
			xmlString += "<lastActiveTouchFace>" + currentGPane.faceList.activeTouchFace + "</lastActiveTouchFace>";
			xmlString += "</appState>";
			
			return xmlString;
		}
		
		/// <summary>
		/// Writes the same values as ToXMLString, one per line, in a layout set by
		/// ContextHandler.stateSyntax. stateSyntax is split on "," into a prefix, a root word, a
		/// directory word, a two-character bracket pair and a line terminator. With
		/// "$s,app,dir,[],;" a line reads $s app dir["context"]="default";.
		/// </summary>
		public static string ToCustomString()
		{
			string xmlString = "";
			string state = arrayToString(directoryCache, ";");

			string[] stateArray = state.Split(";".ToCharArray());
			string currentDir = "";
			try {
				currentDir = (string)stateArray.GetValue(stateArray.Length-2);
			} catch {
				currentDir = "";
			}

			string lt = "";
			string gt = "";
			string[] customSyntax;
			string userString;
			string rootString;
			string directoryString;
			string tabularString;
			string closeTag;
			
			// At least five comma-separated parts are required. Fewer make the array indexing
			// throw, and writeAppState does not catch that.
			string customString = ContextHandler.stateSyntax;
			customSyntax = customString.Split(",".ToCharArray()[0]);
			userString = customSyntax[0];
			rootString = customSyntax[1];
			directoryString = customSyntax[2];
			tabularString = customSyntax[3];
			closeTag = customSyntax[4];
			// The first two characters of the fourth part open and close the key. If that part is
			// shorter than two characters, both fall back to "[" and "]".
			try {
				lt = tabularString.Substring(0,1);
				gt = tabularString.Substring(1,1);
			} catch {
				lt = "[";
				gt = "]";
			}
			
			// Each line repeats the same three words before the bracketed key, and values are
			// inserted without any escaping.
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"timestamp\""+gt+"=\""+System.DateTime.Now.ToShortTimeString()+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"context\""+gt+"=\""+context+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"basepath\""+gt+"=\""+basePath+"\""+closeTag+"\n";
			try {
				xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"virtualrootpath\""+gt+"=\""+directoryCache[0]+"\""+closeTag+"\n";
			}
			catch {
				xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"virtualrootpath\""+gt+"=\"\""+closeTag+"\n";
			}
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"filter\""+gt+"=\""+filter+"\""+closeTag+"\n";
			try {
				xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"currentfolder\""+gt+"=\""+currentDir+"\""+closeTag+"\n";
			}
			catch {
				xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"currentfolder\""+gt+"=\"\""+closeTag+"\n";
			}
			
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"folderhistory\""+gt+"=\""+state+"\""+closeTag+"\n";
			
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"screenx\""+gt+"=\""+screenX+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"screenY\""+gt+"=\""+screenY+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"cursorposx\""+gt+"=\""+cursorPosX+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"cursorposy\""+gt+"=\""+cursorPosY+"\""+closeTag+"\n";
			xmlString = xmlString+userString+" "+rootString+" "+directoryString+lt+"\"lastactivetouchface\""+gt+"=\""+currentGPane.faceList.activeTouchFace+"\""+closeTag+"\n";
			
			return xmlString;
		}

		/// <summary>
		/// Builds an appstate JSON object in which every value is a quoted string. The current
		/// folder is found exactly as in ToXMLString.
		/// </summary>
		public static string ToJSONString()
		{
			string jsonString = "";
			string state = arrayToString(directoryCache, ";");

			string[] stateArray = state.Split(";".ToCharArray());
			string currentDir = "";
			try {
				currentDir = (string)stateArray.GetValue(stateArray.Length-2);
			} catch {
				currentDir = "";
			}

			jsonString += "{\"appstate\":{";
			jsonString += "\"startedAt\":\"0\",";

			jsonString += "\"context\":\"" + context + "\",";
			jsonString += "\"basePath\":\"" + basePath + "\",";
			try {
				jsonString += "\"virtualRootPath\":\"" + directoryCache[0] + "\",";
			}
			catch {
				jsonString += "\"virtualRootPath\":\"\\\",";
			}	
			jsonString += "\"objectTypeFilter\":\"" + filter + "\",";
			try {
				jsonString += "\"currentFolder\":\"" + currentDir + "\",";
			}
			catch {
				jsonString += "\"currentFolder\":\"\\\",";
			}
			jsonString += "\"folderHistory\":\"" + state + "\",";
			
			jsonString += "\"screenX\":\"" + screenX + "\",";
			jsonString += "\"screenY\":\"" + screenY + "\"";
			jsonString += "}}";
			
			// Backslashes are doubled after the whole text is assembled, so Windows paths become
			// valid JSON escapes. "\Docs" becomes "\\Docs", and the fallback root "\" ends as
			// "\\".
			jsonString = jsonString.Replace(@"\",@"\\");
			
			return jsonString;
		}
		
		/// <summary>
		/// Joins each item's own JSON with commas inside {"items":[...]}. An empty list gives
		/// {"items":[]}.
		/// </summary>
		public static string ListToJSONString()
		{
			string jsonString = "";
			string state = arrayToString(directoryCache, ";");

			string[] stateArray = state.Split(";".ToCharArray());
			string currentDir = "";
			try {
				currentDir = (string)stateArray.GetValue(stateArray.Length-2);
			} catch {
				currentDir = "";
			}

			jsonString += "{\"items\":[";
			// Each item adds a trailing comma, and TrimEnd removes the last one before the bracket
			// is closed.
			foreach ( GItem item in currentGPane.CurrentGList.gItems ) {
				jsonString += item.ToJSONString() + ",";
			}
			jsonString = jsonString.TrimEnd(',') + "]}";
			
			return jsonString;
		}
		
		/// <summary>
		/// Turns each entry into {"key":"...","value":"..."} inside an items array. Order follows
		/// Hashtable enumeration, which is not insertion order. An entry with a null value throws
		/// from ToString.
		/// </summary>
		public static string HashToJSONString(Hashtable hash)
		{
			string jsonString = "";
			jsonString += "{\"items\":[";
			
			// Keys and values are inserted as text without escaping quotes; only backslashes are
			// doubled afterwards.
			foreach( DictionaryEntry de in hash )
			{
				jsonString += "{\"key\":\"";
				jsonString += de.Key.ToString();
				jsonString += "\",\"value\":\"" + de.Value.ToString();
				jsonString += "\"},";
			}
			
			jsonString = jsonString.TrimEnd(',') + "]}";
			
			// Doubling after assembly turns every path separator in keys and values into a JSON
			// escape.
			jsonString = jsonString.Replace(@"\",@"\\");
			return jsonString;
		}

		public static void showActionsMenu()
		{
		}
		
		/// <summary>
		/// Replaces pauseBMP with a new 100×100 bitmap filled with gray, and disposes the brush and
		/// the Graphics afterwards.
		/// </summary>
		public static void toggleMessage(string state, string message, string messageId)
		{
				pauseBMP = new Bitmap(100,100);
				
				Graphics gx = Graphics.FromImage(pauseBMP);
				Brush gb = new SolidBrush(Color.Gray);
				gx.FillRectangle(gb, new Rectangle(0,0,100,100));
				gx.DrawImage(pauseBMP,0,0);
				gb.Dispose();
				gx.Dispose();
		}

		/// <summary>
		/// The top-left pixel is taken as the colour key that the caller will treat as transparent.
		/// </summary>
		public static Color GetTransparentColor(Bitmap image)
		{
			return image.GetPixel(0,0);
		}
		
		/// <summary>
		/// Blends the image onto gx at (x, y) with one opacity for the whole image. transp runs
		/// from 0 (invisible) to 255 (opaque). The destination box is the full image size, and the
		/// source box is width×height from the image's top-left corner, so a smaller box is
		/// stretched to fill the image size.
		/// </summary>
		public static  void DrawAlpha(System.Drawing.Graphics gx, System.Drawing.Bitmap image, byte transp, int x, int y, int width, int height)
		{
			try {
			using (Graphics g = Graphics.FromImage(image))
			{
				IntPtr dest = gx.GetHdc();
				IntPtr source = g.GetHdc();

				BlendFunction blendFunction = new BlendFunction();

				blendFunction.BlendOp = (byte)BlendOperation.AC_SRC_OVER;
				blendFunction.BlendFlags = (byte)BlendFlags.Zero;
				// AlphaFormat 0 means per-pixel alpha in the bitmap is ignored, and only this
				// constant opacity applies.
				blendFunction.SourceConstantAlpha = transp;
				blendFunction.AlphaFormat = 0;
				
				try {
					// A failed blend is ignored so that both device contexts are still released
					// below.
					PlatformAPIs.AlphaBlend(dest, x, y, image.Width, image.Height, source, 0, 0, width, height, blendFunction);
				}
				catch {}

				// Each GetHdc must be matched by ReleaseHdc before the Graphics objects can be
				// used or disposed again.
				gx.ReleaseHdc(dest);
				g.ReleaseHdc(source); 
			}
			} catch {}
		}
		/// <summary>
		/// Same blend as the overload above, but it always copies the whole image at its own size.
		/// </summary>
		public static  void DrawAlpha(System.Drawing.Graphics gx, System.Drawing.Bitmap image, byte transp, int x, int y)
		{
			try {
				using (Graphics g = Graphics.FromImage(image))
				{
					IntPtr dest = gx.GetHdc();
					IntPtr source = g.GetHdc();
	
					BlendFunction blendFunction = new BlendFunction();
	
					blendFunction.BlendOp = (byte)BlendOperation.AC_SRC_OVER;
					blendFunction.BlendFlags = (byte)BlendFlags.Zero;
					blendFunction.SourceConstantAlpha = transp;
					blendFunction.AlphaFormat = 0;
					
					try {
						PlatformAPIs.AlphaBlend(dest, x, y, image.Width, image.Height, source, 0, 0, image.Width, image.Height, blendFunction);
					}
					catch {}
	
					gx.ReleaseHdc(dest);
					g.ReleaseHdc(source); 
				}
			} catch {}
		}
		
		public static void PlaySound(string filePath)
		{
		}
		
		
		/// <summary>
		/// Passes the font file path to PlatformAPIs.AddFontResource before any text is drawn with
		/// it. The return value is not checked.
		/// </summary>
		public static void PreLoadFont(string fontPath)
		{
			PlatformAPIs.AddFontResource(fontPath);
		}
	}//end class
}//end namespace
