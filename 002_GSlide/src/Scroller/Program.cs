/*
 * Runs a full-screen scrolling list browser that outside scripts can steer with callback commands.
 * Main finds the install folder and reads the start folder, filter and context from the command
 * line. It then loads that context's settings and opens a ScrollingPane on the first history
 * entry. Selecting an item writes the item plus the app state under actions, in XML or JSON
 * depending on ContextHandler.outputAsXML. Callback commands, read from
 * actions\ActionsCallback.xml or passed in as a string, are parsed into callbackList by
 * handleCallback and then applied in order to settings, the message overlay, the folder history
 * and the list. Shared state is kept in static fields, and many commands need currentScrollingPane
 * to be set first.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using GSlide;

namespace Scroller
{
	internal static class Program
	{
	    /// <summary>
	    /// Folder history. Entry 0 is the virtual root handed to the first ScrollingPane and
	    /// written out as virtualRootPath. The last entry is taken as the current folder when state
	    /// is serialized.
	    /// </summary>
	    public static ArrayList directoryCache = new ArrayList();
	    public static ArrayList ItemTypeFilter = new ArrayList();
	    /// <summary>
	    /// Primary screen size in pixels, read once in Main. It sizes every KList built by the
	    /// loaders and is written into the app state.
	    /// </summary>
	    public static int screenX;
	    public static int screenY;
	    public static string context;
	    public static string basePath = "";
	    public static string contextPath = basePath + "\\context\\" + context + "\\"; 
	    /// <summary>
	    /// Wildcard pattern for listed items. It defaults to *.* and can be replaced by the second
	    /// command-line argument or by a setfilter command.
	    /// </summary>
	    public static string filter;
		/// <summary>
		/// Points at the KList most recently built by loadFromXML or loadDirectoryFromJSON.
		/// </summary>
		public static KList listObject = null;
	    /// <summary>
	    /// Target of most UI commands. It starts null, so calls that reach it before a pane exists
	    /// either throw or are wrapped in try blocks, as in loadContext.
	    /// </summary>
	    public static ScrollingPane currentScrollingPane = null;
	    /// <summary>
	    /// Element name to text value, filled from the context's context.xml by loadContext and
	    /// cleared on each reload.
	    /// </summary>
	    public static Hashtable contextList;
	    /// <summary>
	    /// An OrderedDictionary is used so that parsed commands run in the order they arrived. Keys
	    /// are the method name plus the count at insertion time, for example showmessage0 and
	    /// showmessage1, which lets the same command appear twice.
	    /// </summary>
	    public static IDictionary callbackList = new System.Collections.Specialized.OrderedDictionary();
	    public static string selfFileName;
	 
	    [MTAThread]
		static void Main(string[] args)
		{
		    //parse commands
		    filter = "*.*";
		    context = "default";
		    // Screen size is captured before any form exists and is not updated later.
		    screenX = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
		    screenY = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
		    // CodeBase is a URI-style string, so the directory part still carries a file: prefix
		    // that the two checks below remove.
		    basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            
		    selfFileName = Path.GetFileName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            
            //fix for running compiled .exe under root
            if(basePath.StartsWith(@"file:\"))
            {
                // Cuts everything up to and including the first backslash. For example,
                // "file:\Apps\GSlide" becomes "Apps\GSlide".
                basePath = basePath.Substring(basePath.IndexOf(@"\".ToCharArray()[0]) + 1);
            }
            // Handles the prefix without a backslash. For example, "file:C:\Apps" becomes
            // "C:\Apps".
            if(basePath.StartsWith("file:")) basePath = basePath.Substring(5);
            
		    contextList = new Hashtable();
		    
		    
		    // Positional arguments are root folder, filter and context, in that order. Each one
		    // falls back to "\", "*.*" or "default" when it is absent.
		    if(args.Length < 1)
		        directoryCache.Add(@"\");
		    else
		    {
		        
		        directoryCache.Add(args[0]);
		        
		        if(args.Length > 1)
		            filter = args[1];
		        if(args.Length > 2)
		            context = args[2];
		            
		    }
		    
		    // Runs before Application.Run creates the pane, so loadContext's menu update meets a
		    // null currentScrollingPane here and its try blocks absorb that. A missing context.xml
		    // only makes it return false, and startup continues.
		    loadContext(context);
		    
		    Application.Run(new ScrollingPane((string) Program.directoryCache[0]));
		}
		
		/// <summary>
		/// Runs the context's exit script, if one is set, before telling the message loop to stop.
		/// The script is started as a separate process, and nothing waits for it.
		/// </summary>
		public static void ExitApplication()
		{
		    if(ContextHandler.onApplicationExit != "")
		    {
		        runActionProcess(ContextHandler.scriptEngine, ContextHandler.onApplicationExit);
		    }
		    Application.Exit();
		}
		
		/// <summary>
		/// outDir is a file name relative to basePath\actions. An empty name means GSlideState.xml.
		/// The old file is deleted first, any delete error is ignored, and then the state is
		/// written as a single line.
		/// </summary>
		public static void writeAppState(string outDir, string state)
		{
		    if(outDir == "")
		        outDir = basePath + "\\actions\\GSlideState.xml";
		    else
		        outDir = basePath + "\\actions\\" + outDir;
		    
		    try
		    {
			   File.Delete(outDir);
		    }
		    catch
		    {
		        
		    }
		
		    try
		    {
    			StreamWriter swFromFile = File.CreateText(outDir);
    			swFromFile.WriteLine(state);
    			swFromFile.Close();
		    }
		    catch
		    {
		        // If creating or writing the file fails, any partial file is removed, so readers
		        // find either a complete state or no file.
		        try{File.Delete(outDir);}catch{}
		    }
		}
		
		/// <summary>
		/// Blank or whitespace-only paths are refused without touching the pane. Otherwise the
		/// pane's own result is passed back.
		/// </summary>
		public static bool changeDirectory(string path)
		{
		    if(path.Trim() == "")
		        return false;
		    
		    if(currentScrollingPane.changeDirectory(path) == true)
		       return true;
		    else
		        return false;
		}
		
		public static void refresh()
		{
		    // Rebuilds the current list's rendering so that new images, row height or flags take
		    // effect. Commands that change only the bar or the overlay call the pane's Refresh
		    // instead.
		    currentScrollingPane.CurrentKList.PreRender();
		}
		
		/// <summary>
		/// Parses a batch of commands and then applies them. An empty string means read
		/// actions\ActionsCallback.xml in XML mode, or parse "" in JSON mode. A non-empty string is
		/// parsed as XML or JSON according to outputAsXML. The list is cleared first, so only the
		/// current batch runs.
		/// </summary>
		public static void handleCallback(string callbackstring)
		{
		    
		    callbackList.Clear();
		    
		    if(callbackstring == "")
		        if(ContextHandler.outputAsXML.ToLower() == "true")
		            readCallBack();
		        else
		            readJSONCallBack("");
		    else
		        if(ContextHandler.outputAsXML.ToLower() == "true")
		            readCallBack(callbackstring);
		        else
		            readJSONCallBack(callbackstring);
		    
		    string currentValue = "";
		    string valueString = "";
		    string pathString = "";
		    ActionCallback curAct;
		    bool result;
		    
		    // Method names are compared in lower case. Each command reads its arguments by
		    // position, so a missing parameter throws out of the loop and leaves the remaining
		    // commands unapplied. Unknown names are ignored.
		    foreach(DictionaryEntry dicEntry in callbackList){
		        curAct = (ActionCallback) dicEntry.Value;
		        switch(curAct.methodName.ToLower())
		        {
		            case "setmessagebackgroundimage":
		                valueString = curAct.getParameter(0).paramValue.ToString();
		                // Values of two characters or fewer are ignored. Image files are resolved
		                // under basePath\context\<context>\. If loading fails, the new name is
		                // kept and the old bitmap stays in place.
		                if(valueString.Length > 2)
		                {
		                    ContextHandler.messageBackgroundImageName = valueString;
		                    try
		                    {
		                        ContextHandler.messageBackgroundImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
		                    }
		                    catch{}
		                }
		                currentScrollingPane.Refresh();
		                break;
                    case "showmessage":
                        GMessage.message = curAct.getParameter(0).paramValue.ToString();
                        try{
                            // x and y are optional. If either is missing or not numeric, the
                            // previous position is kept, although xpos may already have been
                            // updated when only ypos fails.
                            GMessage.xpos = Convert.ToInt32(curAct.getParameter(1).paramValue.ToString());
                            GMessage.ypos = Convert.ToInt32(curAct.getParameter(2).paramValue.ToString());
                        }catch{
                        }
                        GMessage.showMessage = true;
                        currentScrollingPane.Refresh();
                        break;
                    case "setmessagetext":
                        GMessage.message = curAct.getParameter(0).paramValue.ToString();
                		GMessage.showMessage = true;
                        currentScrollingPane.Refresh();
                        break;
                        
                    case "hidemessage":
                		GMessage.showMessage = false;
                        currentScrollingPane.Refresh();
                        break;
                        
                    case "changedirectory":
                        pathString = curAct.getParameter(0).paramValue.ToString();
                        currentScrollingPane.SuspendLayout();
                        changeDirectory(pathString);
                        currentScrollingPane.ResumeLayout();
                        break;
                    // Parameters are context name, start path, the hist flag, and an optional
                    // ';'-separated history. The flag "true" resets the history to just the start
                    // path. Otherwise a non-empty list replaces the history, and if neither
                    // applies the history is left empty. Nothing changes if the context fails to
                    // load.
                    case "changecontext":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        pathString = curAct.getParameter(1).paramValue.ToString();
                        string hist = curAct.getParameter(2).paramValue.ToString();
                        string histItems = "";
                        try
                        {
                            histItems = curAct.getParameter(3).paramValue.ToString();
                        }catch{histItems = "";}
                        if(loadContext(valueString)){
                            currentScrollingPane.reDrawTopBar = true;
                            currentScrollingPane.SuspendLayout();
                            directoryCache.Clear();
                    		directoryCache.TrimToSize();
                            if(hist.ToLower() == "true")
                                directoryCache.Add(pathString);
                            else if(histItems != "")
                                loadHistoryFromArray(histItems, ";");
                            
                            if(pathString.Trim() != "")
                                result = changeDirectory(pathString);
                            currentScrollingPane.ResumeLayout();
                        }
                        break;
                        
                    case "minimize":
                        break;
                    case "exit":
                        ExitApplication();
                        break;
                    case "loadhistory":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        // A value of one character, such as "\", is ignored. For example,
                        // "\;\Docs" gives the history ["\", "\Docs"]. If the split throws, the
                        // history is reset to just the root "\".
                        if(valueString.Length > 1)
                        {
                            result = loadHistoryFromArray(valueString, ";");
                            if(result == false)
                            {
                                directoryCache.Clear();
                    		    directoryCache.TrimToSize();
                                directoryCache.Add(@"\");
                            }
                        }
                        break;
                    case "loadfromjson":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        if(valueString.Length > 1)
                        {
                            // Replaces the visible list with items parsed from the JSON text and
                            // clears the history.
                            loadDirectoryFromJSON(valueString);
                        }
                        break;
                    case "setfilter":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        // Values of two characters or fewer are ignored, so "*.*" is accepted but
                        // "*" is not.
                        if(valueString.Length > 2)
                            filter = valueString;
                        break;
                      
                    case "deletecallback":
                        // Removes the callback file so that a later empty-string handleCallback
                        // does not replay the same commands.
                        try{File.Delete(basePath + "\\actions\\ActionsCallback.xml");}catch{}
                        break;
                    case "settopbartext":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        if(valueString.Length > 1)
                        {
                            // Only values longer than one character are applied. reDrawTopBar asks
                            // the pane to repaint the bar on the next Refresh.
                            ContextHandler.topBarText = valueString;
                            currentScrollingPane.reDrawTopBar = true;
                            currentScrollingPane.Refresh();
                        }
                        break;
                    
                    case "settopbarimage":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        if(valueString.Length > 2)
                        {
                            ContextHandler.topBarImageName = valueString;
                            try
                            {
                                ContextHandler.topBarImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
                                // The bar is flagged for redraw only when the bitmap loaded. The
                                // name is updated even if loading fails.
                                currentScrollingPane.reDrawTopBar = true;
                            }
                            catch{}
                            currentScrollingPane.Refresh();
                        }
                        break;
                        
                    case "setbackgroundimage":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        if(valueString.Length > 2)
                        {
                            ContextHandler.panelBackgroundImageName = valueString;
                            try
                            {
                                ContextHandler.panelBackgroundImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
                            }
                            catch{}
                            refresh();
                        }
                        break;
                        
                    case "setdefaultitemimage":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        // The previous name is kept so that it can be restored if the bitmap fails
                        // to load. In that case the name goes back, and the old bitmap is still in
                        // place.
                        currentValue = ContextHandler.defaultImageName;
                        if(valueString.Length > 2)
                        {
                            ContextHandler.defaultImageName = valueString;
                            try
                            {
                                ContextHandler.defaultImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
                            }
                            catch
                            {
                                ContextHandler.defaultImageName = currentValue;
                            }
                            refresh();
                        }
                        break;
                        
                    case "setdefaultcontainerimage":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        // Changes the same folderImage and folderImageName as setfolderimage, with
                        // the same restore-on-failure behavior.
                        currentValue = ContextHandler.folderImageName;
                        if(valueString.Length > 2)
                        {
                            ContextHandler.folderImageName = valueString;
                            try
                            {
                                ContextHandler.folderImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
                            }
                            catch
                            {
                                ContextHandler.folderImageName = currentValue;
                            }
                            refresh();
                        }
                        break;
                        
                    case "setfolderimage":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.folderImageName;
                        if(valueString.Length > 2)
                        {
                            ContextHandler.folderImageName = valueString;
                            try
                            {
                                ContextHandler.folderImage = new Bitmap(Path.Combine(basePath, "context", context, valueString));
                            }
                            catch
                            {
                                ContextHandler.folderImageName = currentValue;
                            }
                            refresh();
                        }
                        break;
                        
                    case "seticonpath":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.iconPath;
                        if(valueString.Length > 2)
                        {
                            // initIcons is called right after the path changes so that icons are
                            // reloaded from the new location before the list is re-rendered.
                            ContextHandler.iconPath = valueString;
                            ContextHandler.initIcons();
                            refresh();
                        }
                        break;
                    
                    case "sethideicons":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.hideIcons;
                        // Needs more than two characters, so "true" or "false" is required.
                        // Anything other than "true" (case-insensitive) sets "false". The same
                        // pattern is used for the three flags that follow.
                        if(valueString.Length > 2)
                        {
                            if(valueString.ToLower() == "true")
                                ContextHandler.hideIcons = "true";
                            else
                                ContextHandler.hideIcons = "false";
                            refresh();
                        }
                        break;
                        
                    case "setincludeitembody":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.includeItemBody;
                        if(valueString.Length > 2)
                        {
                            if(valueString.ToLower() == "true")
                                ContextHandler.includeItemBody = "true";
                            else
                                ContextHandler.includeItemBody = "false";
                            refresh();
                        }
                        break;
                        
                    case "setdisableselection":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.disableSelection;
                        if(valueString.Length > 2)
                        {
                            if(valueString.ToLower() == "true")
                                ContextHandler.disableSelection = "true";
                            else
                                ContextHandler.disableSelection = "false";
        					currentScrollingPane.Refresh();
                        }
                        break;
                    
                    case "setdisablescrolling":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.disableScrolling;
                        if(valueString.Length > 2)
                        {
                            if(valueString.ToLower() == "true")
                                ContextHandler.disableScrolling = "true";
                            else
                                ContextHandler.disableScrolling = "false";
        					currentScrollingPane.Refresh();
                        }
                        break;
                    
                    
                    case "setrowheight":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.itemHeight.ToString();
                        // Two or more characters are needed, so "8" is ignored while "40" sets 40
                        // pixels. A non-numeric value restores the previous height.
                        if(valueString.Length >= 2)
                        {
                            if(valueString != "")
                            {
                                try
                                {ContextHandler.itemHeight = Convert.ToInt32(valueString);}
                                catch{
                                    ContextHandler.itemHeight = Convert.ToInt32(currentValue);
                                }
                            }
                            refresh();
                        }
                        break;
                        
                    case "setbordercolor":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        currentValue = ContextHandler.iconPath;
                        if(valueString.Length > 2)
                        {
                            // The color text is stored as given. Judging by HexToColor, the
                            // "#RRGGBB" form is the one that turns into a real color, and anything
                            // else becomes white.
                            ContextHandler.borderColor = valueString;
                            refresh();
                        }
                        break;
                        
                    // Parameters are event name, script and engine. A non-empty engine replaces
                    // the context's scriptEngine for all events, not just this one. Event names
                    // are matched case-insensitively, and unknown names are ignored.
                    case "seteventhandler":
                        valueString = curAct.getParameter(0).paramValue.ToString();
                        pathString = curAct.getParameter(1).paramValue.ToString();
                        string sengineString = curAct.getParameter(2).paramValue.ToString();
                        if(sengineString != "")
                            ContextHandler.scriptEngine = sengineString;
                        switch(valueString.ToLower())
                        {
                            case "ondoubleclick":
                                ContextHandler.onDoubleClick = pathString;
                                break;
                            case "oncontainerdoubleclick":
                                ContextHandler.onContainerDoubleClick = pathString;
                                break;
                            case "onsweepright":
                                ContextHandler.onSweepRight = pathString;
                                break;
                            case "onsweepleft":
                                ContextHandler.onSweepLeft = pathString;
                                break;
                            case "onapplicationstart":
                                ContextHandler.onApplicationStart = pathString;
                                break;
                            case "onapplicationexit":
                                ContextHandler.onApplicationExit = pathString;
                                break;
                            case "onactivate":
                                ContextHandler.onActivate = pathString;
                                break;
                            case "ondeactivate":
                                ContextHandler.onDeactivate = pathString;
                                break;
                            case "ontopbarclick":
                                ContextHandler.onTopBarClick = pathString;
                                break;
                            case "ontopbardoubleclick":
                                ContextHandler.onTopBarDoubleClick = pathString;
                                break;
                            case "ontopbarsweepright":
                                ContextHandler.onTopBarSweepRight = pathString;
                                break;
                            case "ontopbarsweepleft":
                                ContextHandler.onTopBarSweepLeft = pathString;
                                break;
                            case "ontopbartapandhold":
                                ContextHandler.onTopBarTapAndHold = pathString;
                                break;
                            case "onmessagedoubleclick":
                                ContextHandler.onMessageDoubleClick = pathString;
                                break;
                            case "onmessageclick":
                                ContextHandler.onMessageClick = pathString;
                                break;
                        }
                        break;
                        
                }
            }
		}
			
		
		//handle select commands
		public static bool onListItemSelect(KItem item)
		{
		    // The item and the app state are serialized in the same format and written together as
		    // one file. In XML mode the empty file name leads writeAppState to use
		    // GSlideState.xml, and in JSON mode GSlideState.js is used.
		    string itemStr, appStateStr, defFilename;
		    if(ContextHandler.outputAsXML.ToLower() == "true")
		    {
    		    itemStr = item.ToXMLString();
    		    appStateStr = ToXMLString();
    		    defFilename = "";
    		}
    	    else
    	    {
    	        itemStr = item.ToJSONString();
    		    appStateStr = ToJSONString();
    		    defFilename = "GSlideState.js";
    	    }
    	    
		    writeAppState(defFilename , itemStr + appStateStr);
		    return true;
		}
		
		/// <summary>
		/// args is the file to open, not an argument list. Any start failure is reported to the
		/// user and gives false.
		/// </summary>
		public static bool startExternalProcess(string args)
		{
		    try
		    {
    		    System.Diagnostics.Process process = new System.Diagnostics.Process();
    		    process.StartInfo.FileName = args;
                process.Start();
                return true;
    		}
    		catch
    		{
    		    MessageBox.Show("The file could not be opened.\nIs the file type associated with an installed program?");
    		    return false;
    		}
		}
		
		/// <summary>
		/// The script name is appended to basePath\actions\ or, when ContextHandler.scriptPath is
		/// set, to basePath followed directly by that path. The file is then started on its own.
		/// </summary>
		public static bool runActionProcess(string args)
		{
		    try
		    {
		        string scriptPath = ContextHandler.scriptPath;
    		    System.Diagnostics.Process process = new System.Diagnostics.Process();
    		    if(scriptPath == "")
    		        process.StartInfo.FileName = basePath + "\\actions\\" + args;
    		    else
    		        process.StartInfo.FileName = basePath + ContextHandler.scriptPath + args;
                process.Start();
                return true;
    		}
    		catch
    		{
    		    MessageBox.Show("The action could not be executed.\nCheck so that the action is defined in the root/actions/ folder.");
    		    return false;
    		}
		}
		/// <summary>
		/// Runs a script through an engine executable. Bare names, meaning ones without a slash or
		/// backslash, are resolved under basePath. For example, app "eng.exe" and script "go.x"
		/// with no scriptPath become basePath\actions\ScriptEngines\eng.exe with argument
		/// "basePath\actions\ScriptEngines\&lt;defaultScriptExt&gt;\go.x", quoted. Paths that
		/// already contain a separator are passed through unchanged and unquoted.
		/// </summary>
		public static void runActionProcess(string app, string args)
		{
		    if(app == "")
		    {
    		    MessageBox.Show("No ScriptEngine (to execute the action) is defined in the current context.");
    		    return;
    		}
		    
		    // A name counts as a path only if it contains a separator, so a relative name such as
		    // "eng.exe" is always redirected into the ScriptEngines folder.
		    if(app.IndexOf("\\") < 0 && app.IndexOf("/") < 0)
		        app = basePath + "\\actions\\ScriptEngines\\" + app;
		        
		    if(args.IndexOf("\\") < 0 && args.IndexOf("/") < 0)
		        if(ContextHandler.scriptPath != "")
		            args = "\"" + basePath + "\\" + ContextHandler.scriptPath + args +"\"";
		        else
		            args = "\"" + basePath + "\\actions\\ScriptEngines\\" + ContextHandler.defaultScriptExt + "\\" + args +"\"";
		        
		    try
		    {
		        System.Diagnostics.Process process = new System.Diagnostics.Process();
    		    process = System.Diagnostics.Process.Start(app, args);
    		}
    		catch
    		{
    		    MessageBox.Show("The action " + app + " " + args + " could not be executed.");
    		}
		}
		public static void returnThumbnail(string path)
		{
		    
		}
		
		/// <summary>
		/// Loads basePath\context\&lt;name&gt;\context.xml into contextList and then lets
		/// ContextHandler.Init read the settings from it. The context name is switched before the
		/// file is checked, so it changes even when false is returned. A missing file or malformed
		/// XML also calls Init, and for malformed XML the list is emptied first.
		/// </summary>
		public static bool loadContext(string context)
		{
		    Program.context = context;
		    contextPath = "";
		    contextList.Clear();
            try
            {
                // The second top-level menu is emptied here and refilled from registeredActions at
                // the end. At startup the pane is still null, and the catch absorbs that.
                currentScrollingPane.Menu.MenuItems[1].MenuItems.Clear();
            }
            catch
            {
                
            }
            
		    XmlTextReader textReader;
		    string xmlPath;
		    try
		    {
		        xmlPath = basePath + "\\context\\" + context + "\\context.xml";
			    textReader = new XmlTextReader(File.OpenRead(xmlPath));
			    // A null resolver stops the reader from fetching external DTDs or entities.
			    textReader.XmlResolver = null;
			}
			catch
			{
			    ContextHandler.Init();
			    return false;
			}

			// Read the XML file
			string currentNodeName = "";
			try
			{
			while (textReader.Read())
		    {
				switch (textReader.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
						currentNodeName = textReader.Name;
						try {
                            // Nested elements advance one node to reach their text. The root, at
                            // depth 0, is stored with an empty value. If a name appears twice,
                            // Hashtable.Add throws and the first value is kept.
                            if(textReader.Depth > 0) textReader.Read();
                            string node = textReader.Value != "" ? textReader.Value : "";
						    contextList.Add(currentNodeName, node);
						} catch {}
						break;
				}
		    }
			}
			catch (XmlException)
			{
			    contextList.Clear();
			    ContextHandler.Init();
			    return false;
			}
			finally
			{
			    textReader.Close();
			}
		    
		    ContextHandler.Init();
		    
		    try
		    {
    		    // registeredActions is a comma-separated list of menu entries. If it is absent,
    		    // the indexer yields null, the call throws, and the menu stays empty.
    		    currentScrollingPane.fillFileMenu(contextList["registeredActions"].ToString().Trim().Split(','));
    		}
    		catch{}
    		
		    return true;
		}
		
		/// <summary>
		/// Streams actions\ActionsCallback.xml in the XML-RPC-like shape
		/// methodCall/methodName/params/param/value/&lt;type&gt;. A methodName opens a new
		/// ActionCallback, each param appends an empty Parameter, and string, int or long text
		/// fills the last parameter. Empty text becomes "null". Any exception clears all parsed
		/// commands and returns false.
		/// </summary>
		public static bool readCallBack()
		{
		    XmlTextReader textReader;
		    try
		    {
			    textReader = new XmlTextReader(File.OpenRead(basePath + "\\actions\\ActionsCallback.xml"));
			    textReader.XmlResolver = null;
			}
			catch
			{
			    return false;
			}

			// Read the XML file
			string currentNodeName = "";
			string currentValue = "";
			// A placeholder, so that parameters seen before any methodName attach to a throwaway
			// action instead of a null reference.
			ActionCallback currentAction = new ActionCallback("");
			try
			{
			while (textReader.Read())
		    {
				switch (textReader.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
						currentNodeName = textReader.Name;
						switch(currentNodeName.ToLower())
						{
						    case "methodcall":
						        break;
						    case "methodname":
						        if(textReader.Depth > 0) textReader.Read();
						        currentValue = textReader.Value != "" ? textReader.Value : "null";
						        // Appending the current count keeps keys unique in the
						        // OrderedDictionary. For example, a second showmessage becomes
						        // showmessage1.
						        string callbackKey = currentValue + callbackList.Count;
						        callbackList.Add(callbackKey, new ActionCallback(currentValue));
						        currentAction = (ActionCallback)callbackList[callbackKey];
						        break;
						    case "params":
						        break;
						    case "param":
						        currentAction.addParameter(new Parameter("",""));
						        break;
						    case "value":
						        break;
						    case "string":
						        if(textReader.Depth > 0)
						        {
						            try{
    						            textReader.Read();
    						            currentValue = textReader.Value != "" ? textReader.Value : "null";
						                currentAction.getParameter(currentAction.parameters.Count - 1).paramValue = currentValue;
						            }catch
						            {
						                // If reading a string value throws, "Parse error" is
						                // stored as the value, and parsing of the rest of the file
						                // continues.
						                currentAction.getParameter(currentAction.parameters.Count - 1).paramValue = "Parse error";
						            }
						        }
						        break;
						    case "int":
						        if(textReader.Depth > 0)
						        {
						            textReader.Read();
						            currentValue = textReader.Value != "" ? textReader.Value : "null";
						            currentAction.getParameter(currentAction.parameters.Count - 1).paramValue = currentValue;
						        }
						        break;
						    case "long":
						        if(textReader.Depth > 0)
						        {
						            textReader.Read();
						            currentValue = textReader.Value != "" ? textReader.Value : "null";
						            currentAction.getParameter(currentAction.parameters.Count - 1).paramValue = currentValue;
						        }
						        break;
						}
						break;
				}
		    }
			}
			catch
			{
			    callbackList.Clear();
			    return false;
			}
			finally
			{
			    textReader.Close();
			}
		    
		    return true;
		}
		
		/// <summary>
		/// Parses a complete XML string in memory. For each top-level element, every methodCall at
		/// or below it becomes one ActionCallback, with each params/param's inner text as one
		/// parameter. A call that throws, for example one with no methodName, is skipped alone.
		/// Only text that is not XML returns false.
		/// </summary>
		public static bool readCallBack(string xmlString)
		{
		    XmlDocument xdoc;
		    try
		    {
		        xdoc = new XmlDocument();
		        xdoc.XmlResolver = null;
			    xdoc.LoadXml(xmlString);
			}
			catch
			{
			    return false;
			}

			// Read the XML file
			string currentNodeName = "";
			foreach (XmlNode xn in xdoc.ChildNodes)
		    {
				switch (xn.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
						currentNodeName = xn.Name;
						foreach (XmlNode call in xn.SelectNodes("descendant-or-self::methodCall"))
						{
						    try
						    {
						        string currentValue = call["methodName"].InnerText != "" ? call["methodName"].InnerText : "null";
						        ActionCallback currentAction = new ActionCallback(currentValue);
						        foreach (XmlNode param in call.SelectNodes("params/param"))
						            currentAction.addParameter(new Parameter("", param.InnerText != "" ? param.InnerText : "null"));
						        callbackList.Add(currentValue + callbackList.Count, currentAction);
						    }catch{}
						}
						
						break;
                    default:
                        break;
				}
		    }
		    
		    return true;
		}
		  
	   /// <summary>
	   /// Each key/value pair from JSONtoHash becomes a command with one parameter: the key is the
	   /// method name and the value is its argument. Any exception, including a non-string value or
	   /// a key repeated in a later object, returns false, and commands added before the failure
	   /// remain in callbackList.
	   /// </summary>
	   public static bool readJSONCallBack(string json)
		{
		    try
		    {
		        foreach(DictionaryEntry entry in Program.JSONtoHash(json))
		        {
		            ActionCallback currentAction = new ActionCallback((string)entry.Key);
		            currentAction.addParameter(new Parameter("", (string)entry.Value));
		            callbackList.Add((string)entry.Key + callbackList.Count, currentAction);
		        }
		        return true;
		    }catch{return false;}
		}
		
		//COLORS
		public static Color HexToColor(string hexString)
		{
		 
		  // Only "#RRGGBB" is understood. For example, "#FF8000" gives r 255, g 128, b 0. Empty
		  // strings, three-digit forms and strings without "#" give white.
		  if (hexString.Length <= 0)
		    return Color.White;
		 
		  Color color;
		  int r = 0; int g = 0; int b = 0;
		 
	      if (hexString.StartsWith("#") && hexString.Length == 7)
		  {
		    r = HexToInt(hexString.Substring(1, 2));
		    g = HexToInt(hexString.Substring(3, 2));
		    b = HexToInt(hexString.Substring(5, 2));
		    color = Color.FromArgb(r,g,b);
		  }
		  else
		  {
		    color = Color.White;
		  }
		  return color;
		}
		
	   /// <summary>
	   /// Reads digits from right to left and weights each by 16 to the power of its position. For
	   /// example, "1F" gives F = 15 × 1 plus 1 × 16, which is 31. Lower case is accepted through
	   /// ToUpper. Any non-hex character makes the whole result 0.
	   /// </summary>
	   public static int HexToInt(string hexstr)
		{
		  char[] strAry;
		  hexstr = hexstr.ToUpper();
		  int reval = 0;
		  strAry = hexstr.ToCharArray();
		  for (int i = strAry.Length - 1; i >= 0; i--)
		  {
		    if (strAry[i] >= '0' && strAry[i] <= '9')
		    {
		      reval +=
		      (int)(
		               (strAry[i] - 48) * Math.Pow(16, strAry.Length - 1 - i)
		           );
		    }
		    else
		      if ((int)strAry[i] >= (int)'A' && (int)strAry[i] <= (int)'F')
		    {
		      reval +=
		         (int)(
		                (strAry[i] - 55) * Math.Pow(16, strAry.Length - 1 - i)
		              );
		    }
		    else
		    {
		      reval = 0;
		      break;
		    }
		  }
		  return reval;
		}
		
		public static bool readKeyCommands(string key)
		{
		    return true;
		}
		
		/// <summary>
		/// The delimiter follows every item, the last one included, and an empty delimiter means
		/// ";". For example, ["\", "a"] gives "\;a;". Callers rely on this trailing delimiter when
		/// they take the second-to-last split cell as the current folder.
		/// </summary>
		public static string arrayToString(ArrayList arr, string delimiter)
		{
		    string returnStr = "";
		    
		    if(delimiter == "")
		        delimiter = ";";
		    
		    foreach(string str in arr)
		    {
		        returnStr += str + delimiter;
		    }
		    
		    return returnStr;
		}
		
		/// <summary>
		/// The current list and the history are discarded before the XML is parsed, so invalid XML
		/// leaves the pane with an empty list and no history. Each element directly under the root
		/// element stores its first child's text under its lower-cased name, and a repeated name
		/// keeps the first value.
		/// </summary>
		public static bool loadFromXML(string xmlString)
		{
		    currentScrollingPane.CurrentKList.EmptyList();
            currentScrollingPane.CurrentKList = null;
            currentScrollingPane.CurrentKList = new Scroller.KList(0, 0, screenX, screenY, "");
            currentScrollingPane.CurrentKList.parentContainer = currentScrollingPane;    
            listObject = currentScrollingPane.CurrentKList;
            
            directoryCache.Clear();
            directoryCache.TrimToSize();
            
		    XmlDocument xdoc;
		    try
		    {
		        xdoc = new XmlDocument();
		        xdoc.XmlResolver = null;
			    xdoc.LoadXml(xmlString);
			}
			catch
			{
			    return false;
			}

			// Read the XML file
			string currentNodeName = "";
			foreach (XmlNode xn in xdoc.ChildNodes[0].ChildNodes)
		    {
				switch (xn.NodeType)
				{
					case XmlNodeType.Element: // The node is an element.
						currentNodeName = xn.Name;
						try
						{
						    string currentValue;
						    if(xn.ChildNodes.Count > 0)
						        currentValue = xn.ChildNodes[0].Value != "" ? xn.ChildNodes[0].Value : "null";
						    else
						        currentValue = xn.Value != "" ? xn.Value : "null";
						    
						    callbackList.Add(currentNodeName.ToLower(), currentValue);
						}catch{}
						break;
                    default:
                        break;
				}
		    }
		    
		    return true;
		}
		
		public static bool loadDirectoryFromJSON(string containerString)
		{
		    // The directory-load script is started before the list is rebuilt. It runs as a
		    // separate process, and this method does not wait for it.
		    if(ContextHandler.onDirectoryLoad != "")
            {
                runActionProcess(ContextHandler.scriptEngine, ContextHandler.onDirectoryLoad);
            }
            
		    // The old list is emptied and replaced by a new screen-sized KList bound to the pane,
		    // and the history is cleared, so the JSON fully defines what is shown.
		    currentScrollingPane.CurrentKList.EmptyList();
            currentScrollingPane.CurrentKList = null;
            currentScrollingPane.CurrentKList = new Scroller.KList(0, 0, screenX, screenY, "");
            currentScrollingPane.CurrentKList.parentContainer = currentScrollingPane;
            listObject = currentScrollingPane.CurrentKList;
            
            directoryCache.Clear();
            directoryCache.TrimToSize();
             
            
            
            // Both braces are turned into '^' so that each object becomes one '^'-separated chunk.
            // Only the text between the first '[' and the last ']' is kept. With no '[' or ']',
            // Substring throws out of this method.
            containerString = containerString.Replace("}".ToCharArray()[0], "^".ToCharArray()[0]);
            containerString = containerString.Replace("{".ToCharArray()[0], "^".ToCharArray()[0]);
            
            string delimiter2 = "^";
            string delimiter = "\"";
            Hashtable currentItemProperies = new Hashtable();
            Array propertyCell, items;
            ArrayList propertyList = new ArrayList();
            ArrayList propValList = new ArrayList();
            int apos = containerString.IndexOf("[".ToCharArray()[0], 0);
            int bpos = containerString.LastIndexOf("]".ToCharArray()[0]);
            
            containerString = containerString.Substring(containerString.IndexOf("[".ToCharArray()[0], 0) + 1, containerString.LastIndexOf("]".ToCharArray()[0]) - (containerString.IndexOf("[".ToCharArray()[0],0) + 1)); 
            
            items = containerString.Split(delimiter2.ToCharArray());
            
            foreach(string itemString in items)
            {
                // Chunks of four characters or fewer, such as the "," between objects, are
                // skipped.
                if(itemString.Trim() != "" && itemString.Length > 4)
                {
                    propertyList.Clear();
                    propValList.Clear();
                    int i,j;
        			// Splitting on quotes puts keys and values at odd positions. For example,
        			// "name":"a","path":"b" gives ["", name, :, a, ",", path, :, b, ""]. Key cell
        			// 1 pairs with value cell 3, and the next pair starts at cell 5. Values that
        			// contain a quote shift these positions.
        			propertyCell = itemString.Split(delimiter.ToCharArray());
        			i = 1; j = 1;
        			while(i+2 < propertyCell.Length){
        			    j = i + 2;
        			    currentItemProperies.Add(propertyCell.GetValue(i).ToString().ToLower(),propertyCell.GetValue(j).ToString());
        			    i = j + 2;
        			}
		            // Objects without a name are dropped. path is optional and defaults to "".
		            if(currentItemProperies.ContainsKey("name"))
		            {
            			string path = currentItemProperies.ContainsKey("path") ? (string)currentItemProperies["path"] : "";            		    
            		    ArrayList kl = currentScrollingPane.CurrentKList.kitems;
            		    int kitemIndex = kl.Add(new KItem(currentItemProperies["name"].ToString(), path));
            		    KItem curItem = (KItem)kl[kitemIndex];
            		    
            		    // Missing keys come back as null from the Hashtable indexer and are
            		    // assigned as null. The fallback in each catch applies only when a value
            		    // fails to convert, for example a container value "yes" gives false.
            		    try{curItem.mimeType = (string)currentItemProperies["mimetype"];}catch{curItem.mimeType = "text/plain";}
            		    try{curItem.extension = (string)currentItemProperies["extension"];}catch{curItem.extension = "txt";}
            		    try{curItem.container = Convert.ToBoolean(currentItemProperies["container"]);}catch{curItem.container = false;}
            		    try{curItem.body = currentItemProperies["body"].ToString();}catch{curItem.body = "";}
            		    try{curItem.id = (string)currentItemProperies["id"];}catch{curItem.id = "";}
            		    try{curItem.idRef = (string)currentItemProperies["idref"];}catch{curItem.idRef = "";}
            		    try{curItem.parentId = (string)currentItemProperies["parentid"];}catch{curItem.parentId = "";}
            		    try{curItem.childIdList = (string)currentItemProperies["childidlist"];}catch{curItem.parentId = "";}
            		    try{curItem.objectTypeName = (string)currentItemProperies["objecttypename"];}catch{curItem.objectTypeName = "";}
            		    try{curItem.validUntilDate = (string)currentItemProperies["validuntildate"];}catch{curItem.validUntilDate = "";}
            		    try{curItem.validUntilTime = (string)currentItemProperies["validuntiltime"];}catch{curItem.validUntilTime = "";}
            		}
            		// Cleared per object so that keys from one item do not carry over to the next.
            		currentItemProperies.Clear();
                }
            }
            
            // PreRender lays out the new items and Refresh repaints the pane, so the loaded list
            // becomes visible.
            currentScrollingPane.CurrentKList.PreRender();
            currentScrollingPane.Refresh();
            
		    return true;
		}
		
	   /// <summary>
	   /// Uses the same brace-to-'^' and quote-splitting scheme as loadDirectoryFromJSON, but
	   /// gathers every key/value pair from all objects into one Hashtable. Keys are lower-cased
	   /// and values keep their case. A key that repeats across objects throws ArgumentException to
	   /// the caller.
	   /// </summary>
	   public static Hashtable JSONtoHash(string jsonArray)
		{
		    
            jsonArray = jsonArray.Replace("}".ToCharArray()[0], "^".ToCharArray()[0]);
            jsonArray = jsonArray.Replace("{".ToCharArray()[0], "^".ToCharArray()[0]);
            
            string delimiter2 = "^";
            string delimiter = "\"";
            Hashtable currentItemProperies = new Hashtable();
            Array propertyCell, items;
            ArrayList propertyList = new ArrayList();
            ArrayList propValList = new ArrayList();
            int apos = jsonArray.IndexOf("[".ToCharArray()[0], 0);
            int bpos = jsonArray.LastIndexOf("]".ToCharArray()[0]);
            
            jsonArray = jsonArray.Substring(jsonArray.IndexOf("[".ToCharArray()[0], 0) + 1, jsonArray.LastIndexOf("]".ToCharArray()[0]) - (jsonArray.IndexOf("[".ToCharArray()[0],0) + 1)); 
            
            items = jsonArray.Split(delimiter2.ToCharArray());
            
            foreach(string itemString in items)
            {
                if(itemString.Trim() != "" && itemString.Length > 4)
                {
                    propertyList.Clear();
                    propValList.Clear();
                    int i,j;
        			propertyCell = itemString.Split(delimiter.ToCharArray());
        			i = 1; j = 1;
        			while(i+2 < propertyCell.Length){
        			    j = i + 2;
        			    currentItemProperies.Add(propertyCell.GetValue(i).ToString().ToLower(),propertyCell.GetValue(j).ToString());
        			    i = j + 2;
        			}
            		
            	}
            }
		    
		    return currentItemProperies;
        }
		
		/// <summary>
		/// Replaces the whole history. The string splits on any character of the delimiter, and
		/// blank entries are dropped, so "\;\Docs;;" gives ["\", "\Docs"]. It returns true even
		/// when nothing was added.
		/// </summary>
		public static bool loadHistoryFromArray(string arrayString, string delimiter)
		{
		    if(delimiter == "")
		        delimiter = ";";
		        
		    try
		    {
		        directoryCache.Clear();
                directoryCache.TrimToSize();    
    		    Array history = arrayString.Split(delimiter.ToCharArray());
    		    foreach(string collectionItem in history)
    		    {
    		        if(collectionItem.Trim() != "")
    		            directoryCache.Add(collectionItem);
    		    }
                
                return true;
            }
            catch
            {
                return false;
            }
		}
		
		/// <summary>
		/// Builds an appState XML fragment by string concatenation, with text values escaped by
		/// SecurityElement.Escape. startedAt is always empty. Only this form includes the cursor
		/// position.
		/// </summary>
		public static string ToXMLString()
		{
		    string appStateStr = "";
		    
		    string historyStr = arrayToString(directoryCache, ";");
		    Array dirList = historyStr.Split(";".ToCharArray());
		    
		    string activeDir = "";
            try
            {
                // The trailing delimiter leaves an empty last cell, so Length - 2 is the last real
                // entry. For example, "\;\Docs;" gives "\Docs". With an empty history the index is
                // -1, GetValue throws, and "" is used.
                activeDir = (string)dirList.GetValue(dirList.Length - 2);
            }catch{activeDir = "";}
		    appStateStr += "<appState>";
		    appStateStr += "<startedAt></startedAt>";
		    appStateStr += "<context>" + System.Security.SecurityElement.Escape(context) + "</context>";
		    appStateStr += "<basePath>" + System.Security.SecurityElement.Escape(basePath) + "</basePath>";
            try
            {    appStateStr += "<virtualRootPath>" + System.Security.SecurityElement.Escape((string)directoryCache[0]) + "</virtualRootPath>";}
            catch{appStateStr += "<virtualRootPath>\\</virtualRootPath>";}
            appStateStr += "<fileTypeFilter>" + System.Security.SecurityElement.Escape(filter) + "</fileTypeFilter>";
            try{appStateStr += "<currentFolder>" + System.Security.SecurityElement.Escape(activeDir) + "</currentFolder>";}
            catch{appStateStr += "<currentFolder>\\</currentFolder>";}
            appStateStr += "<folderHistory>" + System.Security.SecurityElement.Escape(historyStr) + "</folderHistory>";
            appStateStr += "<screenX>" + Program.screenX + "</screenX>";
            appStateStr += "<screenY>" + Program.screenY + "</screenY>";
            appStateStr += "<cursorPosX>" + Program.cursorPosX + "</cursorPosX>";
            appStateStr += "<cursorPosY>" + Program.cursorPosY + "</cursorPosY>";
		    appStateStr += "</appState>";
		    
		    return appStateStr;
		}
		
		/// <summary>
		/// The JSON counterpart of ToXMLString, escaped with GItem.EscapeJSON. Every value is a
		/// quoted string, startedAt is "0", and the filter appears under objectTypeFilter rather
		/// than fileTypeFilter. The outer object wraps everything under the key appstate.
		/// </summary>
		public static string ToJSONString()
		{
            string appStateStr = "";
		    
		    string historyStr = arrayToString(directoryCache, ";");
		    Array dirList = historyStr.Split(";".ToCharArray());
		    
		    string activeDir = "";
            try
            {
                activeDir = (string)dirList.GetValue(dirList.Length - 2);
            }catch{activeDir = "";}
		    
		    appStateStr += "{\"appstate\":{";
		    appStateStr += "\"startedAt\":\"0\",";
		    appStateStr += "\"context\":\"" + GItem.EscapeJSON(context) + "\",";
		    appStateStr += "\"basePath\":\"" + GItem.EscapeJSON(basePath) + "\",";
            try
            {    appStateStr += "\"virtualRootPath\":\"" + GItem.EscapeJSON((string)directoryCache[0]) + "\",";}
            catch{appStateStr += "\"virtualRootPath\":\"\\\\\",";}
            appStateStr += "\"objectTypeFilter\":\"" + GItem.EscapeJSON(filter) + "\",";
            try{appStateStr += "\"currentFolder\":\"" + GItem.EscapeJSON(activeDir) + "\",";}
            catch{appStateStr += "\"currentFolder\":\"\\\\\",";}
            appStateStr += "\"folderHistory\":\"" + GItem.EscapeJSON(historyStr) + "\",";
            appStateStr += "\"screenX\":\"" + Program.screenX + "\",";
            appStateStr += "\"screenY\":\"" + Program.screenY + "\"";
		    appStateStr += "}}";
		    return appStateStr;
		}
		
		public static void showActionsMenu()
		{
		    
		}
		
		//async message & pause
		
		public static bool paused = false;
		public static Bitmap pauseBMP;
		public static int cursorPosX;
		public static int cursorPosY;
		
		public static void toggleMessage(string state, string message, string messageId)
		{
		  
		    // Replaces pauseBMP with a new 100 by 100 bitmap filled gray. The graphics object and
		    // brush are disposed once drawing is done.
		    pauseBMP = new Bitmap(100, 100);
            Graphics g = Graphics.FromImage(pauseBMP);
            Brush brush = new SolidBrush(Color.Gray);
            g.FillRectangle(brush, new Rectangle(0,0,100, 100));

            
            g.DrawImage(pauseBMP, 0,0);

            brush.Dispose();
            g.Dispose();

		}
		
		/// <summary>
		/// Treats the top-left pixel as the image's transparent key color. The image needs to be at
		/// least 1 by 1 pixel.
		/// </summary>
		public static Color GetTransparentColor(Bitmap image)
		{
		    return image.GetPixel(0, 0);
		}
		
		
	}
}
