/*
 * Shows the subfolders and matching files of a directory as a scrolling list in a borderless
 * Windows Forms window. The list is drawn into an off-screen bitmap and copied to the screen.
 * Mouse, keyboard, timer and focus events go either to the KList or to configured script actions.
 * The constructor builds the list, loads the start directory through ProcessDirectory, fills the
 * right-hand menu and then starts the timer. Navigation goes through changeDirectory, which builds
 * a fresh KList for a new path or steps back through Program.directoryCache. Program.paused, set
 * by focus, activation and the Pause and Space keys, makes the mouse and timer handlers do
 * nothing, and OnPaint then draws the pause image.
 */
namespace Scroller
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ScrollingPane : System.Windows.Forms.Form
	{
		/// <summary>
		/// Counts timer ticks. timer1_Tick resets it to zero on every tenth tick, so velocity
		/// updates run at a tenth of the tick rate.
		/// </summary>
		private volatile Int32 timerCount = 0;
		public KList CurrentKList;
		/// <summary>
		/// Position of the last mouse press taken while not paused. MouseMove and DoubleClick use
		/// it to tell whether the press landed on the top bar or the message.
		/// </summary>
		int currentX = 0;
		int currentY = 0;
		public string currentDirectoryPath;
		/// <summary>
		/// Sized to Program.screenX by Program.screenY. The list, message and pause image are drawn
		/// here, and OnPaint copies the result to the window in one DrawImage call.
		/// </summary>
		Bitmap backBufferBitmap;
		Graphics backBuffer;
		/// <summary>
		/// Set on activation and on focus changes. OnPaint draws the top bar once and then clears
		/// the flag, so the bar is not redrawn on every repaint.
		/// </summary>
		public bool reDrawTopBar = true;
		public bool reDrawDialogMessage = true;

		/// <summary>
		/// Start and end of a press. MouseUp compares the horizontal distance against a fraction of
		/// the screen width to detect a top-bar sweep.
		/// </summary>
		private int sweepXEnd = 0;
		private int sweepXStart = 0;
		private int sweepYEnd = 0;
		private int sweepYStart = 0;

		private int sweepXAmount = 0;

		public ArrayList filterList;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Panel bottomPanel;
		private System.Windows.Forms.MenuItem menuItem2;


		public Image messageBackground;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// An empty or nonexistent path becomes "", so no directory is loaded but the list is still
		/// prerendered. InitializeComponent must run first, because it creates the timer and the
		/// menu used below.
		/// </summary>
		public ScrollingPane(string initialPath)
		{
			if(initialPath == "" ||
				!System.IO.Directory.Exists(initialPath))
			{
				initialPath = "";
			}
			InitializeComponent();
			
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			
			if(ContextHandler.fullScreen == "true")
			{
				this.WindowState = FormWindowState.Maximized;
			}
			else
			{
				this.WindowState = FormWindowState.Normal;
			}
			this.Text ="GSlide";
			// The back buffer must exist before any paint, since OnPaint renders into it
			// unconditionally.
			backBufferBitmap = new Bitmap(Program.screenX,Program.screenY);
			backBuffer = Graphics.FromImage(backBufferBitmap);

			KeyDown += new KeyEventHandler(ScrollingPane_OnKeyPress);
			// The list covers the whole screen. It is published through Program.listObject and
			// Program.currentScrollingPane so that other code can reach the current list and
			// window.
			CurrentKList = new KList(0,0,Program.screenX,Program.screenY,this.Text);
			Program.listObject = CurrentKList;
			CurrentKList.parentContainer = this;
			Program.currentScrollingPane = this;

			if(initialPath != "")
			{
				ProcessDirectory(initialPath,Program.filter,false);
			}

			// Prerendered only after the items have been added.
			CurrentKList.PreRender();
			try
			{
				// Menu entries come from registeredActions when that key is present, otherwise
				// from associatedApplications, as a comma-separated list. Any exception while
				// reading the setting or building the menu is swallowed, leaving the menu as it
				// stood.
				if(Program.contextList.Contains("registeredActions"))
				{
					string actionsList = Program.contextList["registeredActions"].ToString().Trim();
					char [] splitter = {','};
					fillFileMenu(actionsList.Split(splitter));
				}
				else
				{
					string actionsList = Program.contextList["associatedApplications"].ToString().Trim();
					char [] splitter = {','};
					fillFileMenu(actionsList.Split(splitter));
					
				}
				
				
			}
			catch
			{
			}
							
			// Enabled only after the list and menu are built, so the first tick finds a populated
			// CurrentKList.
			timer1.Enabled = true;
			this.Refresh();
			// The start-up action runs last, after the first Refresh.
			if(ContextHandler.onApplicationStart != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onApplicationStart);
			}
		}

		/// <summary>
		/// Appends entries to the second top-level menu, the one labelled with rightMenuLabel. Each
		/// non-empty entry adds a clickable item labelled with the file-name part of the path, so
		/// "tools\view.exe" shows as "view.exe". Each clickable item is followed by a disabled
		/// item. Empty entries, such as the one a trailing comma produces, are skipped. Every click
		/// is handled by menuItem2_Click, which works from the item's Text.
		/// </summary>
		public  void fillFileMenu(System.Array list)
		{
			int index = 0;
			string menuText = "";
			string menuAction = "";

			

			MenuItem menu = this.mainMenu1.MenuItems[1];
			while(index < list.Length)
			{
				menuAction = list.GetValue(index).ToString();
				if(menuAction != "")
				{
					menu.MenuItems.Add(new System.Windows.Forms.MenuItem());
					menuText =  System.IO.Path.GetFileName(menuAction);                           
					
					menu.MenuItems[menu.MenuItems.Count-1].Text = menuText;
					menu.MenuItems[menu.MenuItems.Count-1].Click += new System.EventHandler(this.menuItem2_Click);

					menu.MenuItems.Add(new System.Windows.Forms.MenuItem());
					menu.MenuItems[menu.MenuItems.Count-1].Enabled = false;
				}
				index++;
			}
		}


		/// <summary>
		/// Left empty so the window background is not erased before each paint; OnPaint draws the
		/// back buffer over the window instead.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		/// <summary>
		/// Appends to the current list without clearing it, so callers empty or replace
		/// CurrentKList first. The onDirectoryLoad action runs before any listing. Sorted
		/// subdirectories are added first as containers. Files matching Program.filter follow, also
		/// sorted. A failing subfolder or a failing file listing is skipped. A failure to list the
		/// subdirectories of targetDirectory itself returns false.
		/// </summary>
		public bool ProcessDirectory(string targetDirectory, string filterTypes, bool deep)
		{
			if(targetDirectory.Trim() =="")
			{
				return false;
			}

			if(ContextHandler.onDirectoryLoad != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDirectoryLoad);
			}

			try
			{
				//reset the list of files and directories
				ArrayList dirList = new ArrayList();
				// Process the list of files found in the directory.
				string [] targetString;
			
				string [] subdirectoryEntries = System.IO.Directory.GetDirectories(targetDirectory);
				// Assigned only after GetDirectories succeeds, so an unreadable path leaves the
				// previous value in place.
				currentDirectoryPath = targetDirectory;
				string directoryString;

				foreach(string dir in subdirectoryEntries)
				{
					directoryString = dir;
					dirList.Add(directoryString);
				}

				//sort the arrayList so that it shows up alphabetically
				dirList.Sort();

				foreach(string subdir in dirList)
				{
					try
					{
						ProcessFile(subdir,true);
					}
					catch
					{
					}
				}
			
				try
				{
					// Add to the list and sort.
					dirList.Clear();
					targetString = System.IO.Directory.GetFiles(targetDirectory,Program.filter);
					foreach(string file in targetString)
					{
						directoryString = file;
						
						dirList.Add(directoryString);
					}

					//sort the arrayList so that it shows up alphabetically
					dirList.Sort();

					foreach(string subdir in dirList)
					{
						ProcessFile(subdir,false);
					}

				}
				catch
				{}
				// Recurse into subdirectories of this directory.
				if(deep)
				{
					// Recurses only one level, because the nested calls pass false. Their items
					// are appended after this directory's own items.
					string [] subdirectoryEntries2 = System.IO.Directory.GetDirectories(targetDirectory);
					try
					{
						foreach(string subdir in subdirectoryEntries2)
							this.ProcessDirectory(subdir, Program.filter, false);
					}
					catch(Exception e)
					{
						Console.Out.Write(e.Message);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}

		}
		/// <summary>
		/// Builds one KItem and adds it to CurrentKList. The extension is stored without its dot,
		/// so "photo.jpg" gives "jpg". A name with no extension makes Substring(1) throw on the
		/// empty string, and the catch stores "" instead.
		/// </summary>
		public void ProcessFile(string path, bool container)
		{
			KItem newItem = new KItem(System.IO.Path.GetFileName(path),path);
			try
			{
				string extension = System.IO.Path.GetExtension(path).Substring(1);
				newItem.extension = extension;	
				newItem.objectTypeName = extension;	
			}
			catch
			{
				newItem.extension = "";
				newItem.objectTypeName = "";
			}

			if(container)
			{
				newItem.container = true;
			}
			
			CurrentKList.kitems.Add(newItem);
		}

		public void ProcessNode(System.Xml.XmlElement node)
		{
			//create a new KItem that is specified by the node.
			KItem newItem = new KItem("","");
		}

		/// <summary>
		/// Uses the same colour as the low and high colour key, so only pixels exactly matching
		/// Program.GetTransparentColor(image) are left undrawn. The image is drawn at its own size
		/// at (x, y).
		/// </summary>
		public void drawTransImage(Graphics g, Bitmap image, int x, int y, int alpha)
		{
						
			ImageAttributes imageAttr = new ImageAttributes();
			Color transparentColor = Program.GetTransparentColor(image);
			imageAttr.SetColorKey(transparentColor,transparentColor);
			g.DrawImage(image,new Rectangle(x,y,image.Width,image.Height), 0,0, image.Width,image.Height, GraphicsUnit.Pixel, imageAttr);
			imageAttr.Dispose();
		}

		/// <summary>
		/// Draws into the back buffer with the same colour-key transparency, centred horizontally
		/// and one image height above the vertical centre. With a client height of 480 and an image
		/// 40 high, y = (480 - 40) / 2 - 40 = 180.
		/// </summary>
		public void drawPauseImage()
		{
			ImageAttributes imageAttr = new ImageAttributes();
			Color transparentColor = Program.GetTransparentColor(ContextHandler.pauseImageObject);
			imageAttr.SetColorKey(transparentColor,transparentColor);
			Graphics g = Graphics.FromImage(backBufferBitmap);
			g.DrawImage(ContextHandler.pauseImageObject,new Rectangle((this.ClientSize.Width-ContextHandler.pauseImageObject.Width)/2,(this.ClientSize.Height-ContextHandler.pauseImageObject.Height)/2-ContextHandler.pauseImageObject.Height,ContextHandler.pauseImageObject.Width,ContextHandler.pauseImageObject.Height),
				0,0,ContextHandler.pauseImageObject.Width,ContextHandler.pauseImageObject.Height,GraphicsUnit.Pixel,imageAttr);
			g.Dispose();
			imageAttr.Dispose();
		}


		/// <summary>
		/// Records the press for later sweep and double-click checks, then dispatches by priority:
		/// a visible message under the point, then the top-bar strip, then the list. Message and
		/// top-bar presses save the application state. The list only triggers a repaint when
		/// KList.MouseDown returns true.
		/// </summary>
		private void ScrollingPane_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(Program.paused)
			{
			}
			else
			{
				currentY = e.Y;
				currentX = e.X;
				
				Program.cursorPosX = e.X;
				Program.cursorPosY = e.Y;
				sweepYStart = e.Y;
				sweepXStart = e.X;

				if(GMessage.showMessage && GMessage.clientOnMessage(currentX,currentY))
				{
					if(ContextHandler.onMessageClick != "")
					{
						Program.writeAppState("",Program.ToXMLString());
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onMessageClick);
					}
					else
					{
						//there is no action required for this message
						//because it adds no value.
						Program.writeAppState("",Program.ToXMLString());
					}

				}
				else if(ContextHandler.showTopBar == "true" && e.Y < ContextHandler.topBarImage.Height)
				{
					if(ContextHandler.onTopBarClick != "")
					{
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTopBarClick);
				
					}
					Program.writeAppState("",Program.ToXMLString());
				}
				else
				{
					if(CurrentKList.MouseDown(e))
					this.Refresh();
				}
			}
		}
		
		/// <summary>
		/// Tests the press position in currentY, not the pointer's current position, so a drag that
		/// began in the list keeps scrolling even when it moves over the top bar. The drag is only
		/// followed while a button is held.
		/// </summary>
		private void ScrollingPane_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(Program.paused)
			{
			}
			else if((ContextHandler.showTopBar != "true" || currentY > ContextHandler.topBarImage.Height) && e.Button != MouseButtons.None)
			{
				CurrentKList.MouseMove(e);
				this.Refresh();
			}
			else
			{
			}
		}
		
		/// <summary>
		/// Here the release position decides the area. For a top-bar sweep the horizontal distance
		/// must reach Program.screenX * minSweepX. For example, with screenX 640 and minSweepX 0.25
		/// the threshold is 160, and a drag from 500 to 300 (distance 200, end left of start) runs
		/// onTopBarSweepLeft. The sweep fields are reset afterwards.
		/// </summary>
		private void ScrollingPane_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(Program.paused)
			{
			}
			else
			{
				Program.cursorPosX = e.X;
				Program.cursorPosY = e.Y;

				if(ContextHandler.showTopBar == "true" && e.Y < ContextHandler.topBarImage.Height)
				{
					sweepXEnd = e.X;
					sweepYEnd= e.Y;
					
					sweepXAmount = sweepXStart - sweepXEnd;
					sweepXAmount = ((sweepXAmount < 0)? -sweepXAmount : sweepXAmount);
					double minSweepAmnt = Program.screenX*ContextHandler.minSweepX;
					if(sweepXAmount >= minSweepAmnt)
					{
						if(sweepXEnd < sweepXStart)
						{
							if(ContextHandler.onTopBarSweepLeft != "")
							{
								Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTopBarSweepLeft);
							}

						}
						else
						{
							if(ContextHandler.onTopBarSweepRight != "")
							{
								Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTopBarSweepRight);
							}
						}
					}
				

					sweepXEnd = 0;
					sweepXStart = 0;
					sweepXAmount = 0;
				}
				else
				{
					CurrentKList.MouseUp(e);
				}
				this.Refresh();
			}
		}

		/// <summary>
		/// Runs every 10 ms, as set in InitializeComponent. ScreenUpdateTick runs on every tick and
		/// VelocUpdateTick on every tenth. The window is repainted only when ScreenUpdateTick
		/// reports a change.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if(Program.paused)
			{
			}
			else
			{
				bool screenUpdate = false;
				screenUpdate = CurrentKList.ScreenUpdateTick();
				timerCount++;
				if(timerCount % 10 == 0)
				{
					timerCount = 0;
					CurrentKList.VelocUpdateTick();
				}
				if(screenUpdate)
					this.Refresh();

			}
		}
		/// <summary>
		/// Renders the list into the back buffer on every paint. The pause image and the message
		/// are then drawn over it. The top bar is drawn straight to the screen, and only when
		/// reDrawTopBar is set.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			
			CurrentKList.Render(backBuffer);
			
			
			if(ContextHandler.showTopBar == "true")
			{
				if(reDrawTopBar)
				{
					TopBar.drawTopBar(e.Graphics);
				}
				reDrawTopBar = false;
			}
			if(Program.paused)
			{
				drawPauseImage();
			}

			if(GMessage.showMessage)
			{
				GMessage.drawMessage(backBuffer);
			}

			// When a top-bar image is named and shown, the buffer is drawn that many pixels lower
			// so the list starts below the bar.
			if(ContextHandler.topBarImageName == "" || ContextHandler.showTopBar != "true")
			{
				
				e.Graphics.DrawImage(backBufferBitmap,0,0);
			}
			else
			{
				if(ContextHandler.showTopBar == "true")
					e.Graphics.DrawImage(backBufferBitmap,0,ContextHandler.topBarImage.Height);
			}
				
		}

		/// <summary>
		/// Relies on the position stored by the preceding MouseDown. Any failure to convert the
		/// selection or index the item, such as no selection, ends the handler silently.
		/// </summary>
		private void ScrollingPane_DoubleClick(object sender, System.EventArgs e)
		{
			if(Program.paused)
			{
			}
			else if(GMessage.showMessage && GMessage.clientOnMessage(currentX,currentY))
			{
				if(ContextHandler.onMessageDoubleClick != "")
				{
					Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onMessageDoubleClick);
				}
				else
				{
				}
			}
			else if(ContextHandler.showTopBar == "true" && currentY < ContextHandler.topBarImage.Height)
			{
				//do not refresh the list underneath the bar.
				if(ContextHandler.onTopBarDoubleClick != "")
				{
					Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTopBarDoubleClick);
				}
				else
				{
				}
			}
			else
			{
				KItem item;
				try
				{
					item = (KItem)CurrentKList.kitems[Convert.ToInt32(CurrentKList.selection)];
				}
				catch
				{
					return;
				}

				// For a file with no onDoubleClick action, the user is asked to confirm, and OK
				// opens the path as an external process.
				if(item.container == false)
				{
					if(ContextHandler.onDoubleClick == "")
					{
						//ask the user if they would like to perform an action on the selected file.
						DialogResult result = MessageBox.Show("Do you want to open this file?","Open File",MessageBoxButtons.OKCancel,
							MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
					
				
						switch(result)
						{
							case DialogResult.OK:
							{
								Program.startExternalProcess(item.path);
								break;
							}
							case DialogResult.Cancel:
							{
							
								break;
							}
						}
					}
					else
					{
						//run the action code specified.
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDoubleClick);
					}
										
				}
				else
				{
					//decied an action is specified by expression (dbl click on a folder)
					if(ContextHandler.onContainerDoubleClick.IndexOf(ContextHandler.defaultScriptExt) < 0 &&
						ContextHandler.onContainerDoubleClick.IndexOf(@"\") < 0)
					{
						//ok so do the default thing which is to change directory.
						changeDirectory(item.path);
					}
					else
					{
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onContainerDoubleClick);
					}
				}
			}
			
		}

		/// <summary>
		/// The left menu item exits the application.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			Program.ExitApplication();
		}

		/// <summary>
		/// Text with no dot is taken as a script name. The default extension is appended (with a
		/// dot added if missing) and spaces become underscores, so "Send Mail" with extension "js"
		/// runs "Send_Mail.js" through the script engine. Text containing a dot is passed to the
		/// single-argument runActionProcess as it is.
		/// </summary>
		public void menuItem2_Click(object sender, System.EventArgs e)
		{
			bool assumed = false;
			string action = "";
			string scriptExt = ContextHandler.defaultScriptExt;

			MenuItem sentItem = (MenuItem)sender;

			if(sentItem.Text.IndexOf(".") < 0) 
			{
				//we don't have an extension - so we must assume the extension.
				assumed = true;
			}

			if(scriptExt.IndexOf(".") < 0)
			{
				scriptExt = "." + scriptExt;
			}
			
			sentItem.Text.ToLower();
			if(assumed)
			{
				//we have to assume the default script extension
				action = sentItem.Text + scriptExt;

				//the actual filename won't have spaces - so replace with underscores.
				action = action.Replace(" ","_");
				Program.runActionProcess(ContextHandler.scriptEngine,action);
			}
			else
			{				
				Program.runActionProcess(sentItem.Text);
			}

							
							
		}

		private void ScrollingPane_Load(object sender, System.EventArgs e)
		{
		}

		private void ScrollingPane_Closed(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Runs the deactivate action and then pauses. OnActivate unpauses first and asks for a
		/// top-bar redraw before running its action.
		/// </summary>
		private void OnDeactivate(object sender, System.EventArgs e)
		{
			if(ContextHandler.onDeactivate != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDeactivate);
			}
			Program.paused = true;
		}

		private void OnActivate(object sender, System.EventArgs e)
		{
			Program.paused = false;
			reDrawTopBar = true;
			if(ContextHandler.onActivate != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onActivate);
			}

		}

		/// <summary>
		/// Losing or gaining focus toggles the pause and forces the top bar to be redrawn on the
		/// next paint.
		/// </summary>
		private void ScrollingPane_OnLostFocus(object sender, System.EventArgs e)
		{
			Program.paused = true;
			reDrawTopBar = true;
		}

		private void ScrollingPane_OnGotFocus(object sender, System.EventArgs e)
		{
			Program.paused = false;
			reDrawTopBar = true;
		}

		/// <summary>
		/// An empty path means going back. The second-last cache entry is reloaded into the same
		/// KList after the last entry is removed. For a cache [A, B, C], B is loaded and the cache
		/// becomes [A, B]. With fewer than two entries it returns false.
		/// </summary>
		public bool changeDirectory(string path)
		{

			if(path == "")
			{
				int lastDirectoryIndex = Program.directoryCache.Count - 2;
				if(lastDirectoryIndex >= 0)
				{
					string currentWorkingDirectory = (string)Program.directoryCache[lastDirectoryIndex];	
			
					backBuffer.Clear(Color.Transparent);
					Program.directoryCache.RemoveRange(lastDirectoryIndex+1,1);
					Program.directoryCache.TrimToSize();
					CurrentKList.EmptyList();
					try
					{
						ProcessDirectory(currentWorkingDirectory,Program.filter,false);
						CurrentKList.PreRender();
						this.Refresh();
						return true;
					}
					catch
					{ 
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				//reinitialize the scrolling pane based on a new kList.
				CurrentKList.EmptyList();
				CurrentKList.theBitmap.Dispose();
				CurrentKList = null;

				CurrentKList = new KList(0,0,Program.screenX,Program.screenY,path);
				CurrentKList.parentContainer = this;
				Program.currentScrollingPane = this;
				Program.listObject = CurrentKList;
				// The path is recorded only when it differs from the current directory, so
				// reloading the current folder with End adds no duplicate.
				if(path  != currentDirectoryPath)
				{
					Program.directoryCache.Add(path);
				}
				Program.directoryCache.TrimToSize();
				try
				{
					ProcessDirectory(path,Program.filter,false);
					CurrentKList.PreRender();
					this.Refresh();
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Subscribed to KeyDown in the constructor, which is why the cast to KeyEventArgs holds.
		/// Home opens "\", End reloads the current directory, and Escape only hides the window.
		/// </summary>
		public void ScrollingPane_OnKeyPress(object sender, System.EventArgs e)
		{	
			string prevDirectory;

			KeyEventArgs keyArgs = (KeyEventArgs)e;
			switch(keyArgs.KeyValue)
			{
				case (int)Keys.End:
					changeDirectory(currentDirectoryPath);
					break;
				case (int)Keys.Home:
					changeDirectory(@"\");
					break;
				// Going back removes the top two cache entries, and changeDirectory re-adds the
				// previous one because it differs from the current path. For [A, B, C] shown at C
				// this loads B and leaves [A, B]. With fewer than two entries the index throws and
				// the last entry is reloaded instead; with none, a message box is shown.
				case (int)Keys.Back:
					//go back one directory
					Program.currentScrollingPane.SuspendLayout();
					try
					{
						//try going back a directory.
						prevDirectory = (string)Program.directoryCache[Program.directoryCache.Count -2];
						try
						{
							//remove the top element
							Program.directoryCache.RemoveAt(Program.directoryCache.Count-1);
							Program.directoryCache.TrimToSize();
							//remove the second from top element (it will be readded in changedirectory anyway
							Program.directoryCache.RemoveAt(Program.directoryCache.Count -1);
							Program.directoryCache.TrimToSize();
						}
						catch{}
						changeDirectory(prevDirectory);
					}
					catch
					{
						//there are not at least two directories in the cache so use the last directory one last time.
						try
						{
							//just try setting the directory to what it is.
							prevDirectory = (string)Program.directoryCache[Program.directoryCache.Count -1];
							changeDirectory(prevDirectory);
						}
						catch
						{
							MessageBox.Show("Unable to change directory.");
						}
					}
					Program.currentScrollingPane.ResumeLayout();
					break;
				// Saves the selected item's XML (empty when there is no selection) followed by the
				// application state XML, then runs the callback.
				case (int)Keys.Insert:
					//save the selected item together with the application state
					string kIXML = "";
					try
					{
						kIXML = Program.currentScrollingPane.CurrentKList.currentSelectionObject.ToXMLString();
					}
					catch
					{
						kIXML = "";
					}

					string kLXML =  Program.ToXMLString();
					Program.writeAppState("GSlideState_Save.xml",kIXML + kLXML);
					Program.handleCallback("");
					break;
				case (int)Keys.Escape:
					//handle escape key functionality.
					Program.currentScrollingPane.Hide();
					break;
				// Pause toggles the flag without repainting. Space also repaints, so the pause
				// image appears or disappears at once.
				case (int)Keys.Pause:
					if(Program.paused == true)
					{
						Program.paused = false;
						
					}
					else
					{
						Program.paused = true;
					}
					break;
				case (int)Keys.Space:
					//handle spacebar key state according.
					if(Program.paused == true)
					{
						Program.paused = false;
						this.Refresh();
					}
					else
					{
						Program.paused = true;
						this.Refresh();
					}
					break;
				
				default:
					break;


			}
			
		}

		/// <summary>
		/// Besides the designer components, this releases the back buffer's Graphics, its bitmap
		/// and the message background image.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				backBuffer.Dispose();
				backBufferBitmap.Dispose();
				messageBackground.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			if(ContextHandler.showBottomPanel == "true" || ContextHandler.showBottomPanel.Trim() == "")
			{
				this.bottomPanel = new System.Windows.Forms.Panel();
				this.mainMenu1 = new System.Windows.Forms.MainMenu();
				this.menuItem1 = new System.Windows.Forms.MenuItem();
				this.menuItem2 = new System.Windows.Forms.MenuItem();

				bottomPanel.Location = new System.Drawing.Point(0, 0);
				bottomPanel.Name = "bottomPanel";
				bottomPanel.Size = new System.Drawing.Size(200, 455);
			
			
			
				this.mainMenu1.MenuItems.Add(this.menuItem1);
				this.mainMenu1.MenuItems.Add(this.menuItem2);
			
				// 
				// menuItem1
				// 
				this.menuItem1.Text = "&" + ContextHandler.leftMenuLabel;
				this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
				// 
				// menuItem2
				// 
				this.menuItem2.Text = "&" + ContextHandler.rightMenuLabel;
				this.Menu = this.mainMenu1;

			}

			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.messageBackground = new Bitmap(ContextHandler.messageBackgroundImage);
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 512);
			this.Name = "GSlide";
			this.Text = "GSlide";
			this.Load += new System.EventHandler(this.ScrollingPane_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ScrollingPane_MouseUp);
			this.Closed += new System.EventHandler(this.ScrollingPane_Closed);
			this.DoubleClick += new System.EventHandler(this.ScrollingPane_DoubleClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ScrollingPane_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ScrollingPane_MouseMove);
			this.LostFocus +=new EventHandler(this.ScrollingPane_OnLostFocus);
			this.GotFocus +=new EventHandler(this.ScrollingPane_OnGotFocus);
			this.Activated +=new EventHandler(this.OnActivate);
			this.Deactivate +=new EventHandler(this.OnDeactivate);
			this.ResumeLayout(false);

		}
		#endregion
	
	}
}
