/*
 * Hosts the whole display. A borderless form renders a GList of entries from one directory into an
 * off-screen bitmap and copies it to the window. Mouse, keyboard, menu and timer events go either
 * to script actions configured in ContextHandler or to the GList. The constructor builds the
 * optional menu, touch faces, message and top bar, then loads the starting directory, pre-renders
 * and starts the timer. Program.paused gates painting, input and ticks, while Program.currentGPane
 * and Program.listObject must point at this form and its current list. changeDirectory replaces
 * the list and uses Program.directoryCache as a history stack.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Drawing.Imaging;

namespace GSlide
{
	//<summary>
	//This is the main display class, it encapsulates everything that is drawn. PLEASE
	//ADD *SMALL SELF CONTAINED METHODS*, AND PUT THEM DIRECTLY UNDER A COMMENT MARKED 
	//AS A DEV TAG, SO I DON'T FORGET TO REFACTOR. This is a bad programming practice
	//but it is the only practical way because of multithreading.
	//</summary>
	public class GPane:Form
	{
        //NOTE TO YOU Dev: At startup, many variables are initilized in various of the other
        //classes, they can all be set via the context, so you should use the context to 
        //control things. If you want to add components you should try to 
        //check if there are two locations that can change it.
        public GList 			CurrentGList 			= null;
        /// <summary>
        /// Set by ProcessDirectory to the directory it last read. changeDirectory compares against
        /// it to avoid pushing a reload onto the history, and the End key reloads it.
        /// </summary>
        public string currentDirectoryPath;

        /// <summary>
        /// Off-screen frame sized to Program.screenX by Program.screenY, not to the client area.
        /// The list, message, pause image and drawString/drawImage output all land here, and
        /// OnPaint copies it to the window.
        /// </summary>
        private Bitmap backBufferBitmap = null;
        /// <summary>
        /// Long-lived Graphics on backBufferBitmap, passed to CurrentGList.Render and used by
        /// drawString and drawImage. It is never disposed or recreated, so it must keep targeting
        /// the same bitmap.
        /// </summary>
        private Graphics backBuffer = null;
        public GFaceList		faceList				= null;
		public  TopBar			topBar					= null;
		public  GMessage			gMessage				= null;
        /// <summary>
        /// Height of the top bar plus the bottom panel, or of the top bar alone when the
        /// constructor never created the panel.
        /// </summary>
        public int ChromeHeight = 0;
        public ArrayList filterList = null;
        private MainMenu mainMenu1;
        private Panel bottomPanel;
        private MenuItem menuItem2;
        public Image messageBackground = null;
        private MenuItem menuItem1;
        private Timer timer1;
        /// <summary>
        /// Counts timer ticks so that every tenth tick also runs the velocity update; it is reset
        /// to 0 at that point.
        /// </summary>
        private volatile int timerCount = 0;
        /// <summary>
        /// Position of the last mouse press. DoubleClick hit-tests with it because that event
        /// carries no coordinates, and MouseMove uses currentY to decide whether a drag started
        /// below the top bar.
        /// </summary>
        private int currentX = 0;
        private int currentY = 0;
        /// <summary>
        /// Set by reDraw and cleared by OnPaint after one top-bar draw, so the top bar is repainted
        /// only on paints that follow a reDraw call.
        /// </summary>
        public bool reDrawTopBar = true;
        public bool reDrawGMessage = false;

        public ArrayList renderQueue = new ArrayList();

        /// <summary>
        /// Sweep start points are captured in MouseDown and end points in MouseUp. The two amounts
        /// hold the absolute pixel distance on each axis, compared against screen-scaled
        /// thresholds.
        /// </summary>
        private int sweepXEnd = 0;
        private int sweepXStart = 0;
        private int sweepYEnd = 0;
        private int sweepYStart = 0;

        private int sweepXAmount = 0;
        private int sweepYAmount = 0;

        /// <summary>
        /// Container released in Dispose.
        /// </summary>
        private IContainer components = null;

        //<summary>
        //This method is the constructor for the application, it takes only a path of the initial view. After that, gslide
        // does all the work.
        //</summary>
        public GPane(string initialPath)
		{
            // An empty or nonexistent start path is normalised to "" so that the directory load
            // further down is skipped and the window opens with an empty list.
            if (initialPath == "" || !Directory.Exists(initialPath))
            {
                initialPath = "";
            }

            // InitializeComponent has an empty body, so the container and timer are created here
            // by hand.
            InitializeComponent();
            components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer();
            // Layout is suspended while properties and handlers are set and resumed once event
            // wiring is done.
            this.SuspendLayout();

            // The menu bar exists only when showBottomPanel is "true" or blank. Otherwise
            // bottomPanel, mainMenu1 and both items stay null, which the ChromeHeight fallback
            // below relies on.
            if (ContextHandler.showBottomPanel == "true" || ContextHandler.showBottomPanel.Trim() == "")
            {

                this.bottomPanel = new System.Windows.Forms.Panel();

                mainMenu1 = new System.Windows.Forms.MainMenu();
            
                menuItem1 = new System.Windows.Forms.MenuItem();
                menuItem2 = new System.Windows.Forms.MenuItem();
                bottomPanel.Location = new System.Drawing.Point(0, 0);
                bottomPanel.Name = "bottomPanel";
                
                
                this.mainMenu1.MenuItems.Add(this.menuItem1);
                this.mainMenu1.MenuItems.Add(this.menuItem2);
                // The "&" prefix makes the first character of each configured label the Alt access
                // key.
                this.menuItem1.Text = "&" + ContextHandler.leftMenuLabel;
                // The left item runs the left-menu action or exits. The right item and every child
                // added by loadMenuItems share menuItem2_Click.
                this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
                this.menuItem2.Text = "&" + ContextHandler.rightMenuLabel;
                this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

                this.Menu = mainMenu1;
            
            }
            // A 10 ms interval, so the velocity update every tenth tick runs at a nominal 100 ms.
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// Scaling is measured against a 96 DPI baseline, so the 638x512 client size grows on
			// higher-DPI screens.
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 512);
			this.Name = "GSlide";
			this.Text = "GSlide";
			this.Load += new System.EventHandler(this.GPane_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GPane_MouseUp);
			this.Closed += new System.EventHandler(this.GPane_Closed);
			this.DoubleClick += new System.EventHandler(this.GPane_DoubleClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GPane_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GPane_MouseMove);
            // Focus loss and deactivation both pause the app and stop the timer; focus and
            // activation undo that. Only activation and deactivation run script hooks.
            this.LostFocus += new EventHandler(this.GPane_OnLostFocus);
            this.GotFocus += new EventHandler(this.GPane_OnGotFocus);
            this.Activated += new EventHandler(this.OnActivate);
            this.Deactivate += new EventHandler(this.OnDeactivate);
            this.ResumeLayout(false);
            // Touch faces are read from the touchFaces JSON only when that setting is not blank.
            faceList 				= 	new GFaceList(this);
			gMessage				= 	new GMessage();
			topBar 					=	new TopBar();
			gMessage.showMessage	=	false;
			topBar.topBarImageName	=	ContextHandler.topBarImageName;
			if(ContextHandler.touchFaces.Trim()!=""){
				this.initGFaces();
			}
            // The window has no border or control box. It is maximized unless fullScreen is
            // exactly "false".
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            if(ContextHandler.fullScreen != "false"){
				this.WindowState =  System.Windows.Forms.FormWindowState.Maximized;
			}else{
                this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			}
			
			this.Text = "GSlide";
			backBufferBitmap = new Bitmap(Program.screenX, Program.screenY);
			backBuffer = Graphics.FromImage(backBufferBitmap);
			// KeyDown is routed to GPane_OnKeyPress, which casts its EventArgs back to
			// KeyEventArgs.
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(GPane_OnKeyPress);
            // The first list covers the full screen and is titled with the form text. It is
            // registered in Program and given this form as parent so other code can reach both.
            this.CurrentGList = new GList(0,0,Program.screenX,Program.screenY, this.Text);                                            //This just constructors an empty GList, I'm not sure if I should tokenize events here or not.
            Program.listObject = this.CurrentGList;
            this.CurrentGList.parentContainer = this;
            Program.currentGPane = this;
			//This changes the menu items to the user menu items.
			try{
				loadMenuItems(ContextHandler.rightMenuItems);
			}catch{}
			// Loading is not recursive, and nothing is loaded when the start path was rejected
			// above.
			if(initialPath != ""){
				ProcessDirectory( initialPath, Program.filter, false );					//This loads content that matches the content into our master list.
			}
            //It is advantageous to just render once and then redraw whenever the location of an item changes 
			//because the FPS is usually very low.
			CurrentGList.PreRender();
			// Reading bottomPanel.Height throws when the menu was never built, and the catch then
			// counts only the top bar.
			try{
				ChromeHeight = bottomPanel.Height + ContextHandler.topBarHeight;
			}catch{
				ChromeHeight = ContextHandler.topBarHeight;
			}
            // Refresh paints synchronously before Program.paused is cleared on the next line, so
            // this first frame follows whatever pause state Program held.
            this.timer1.Enabled = true;
            this.Refresh();
			Program.paused = false;
			Program.writeAppState("");
			// The start script runs last, after the list has been loaded, pre-rendered and
			// painted.
			if(ContextHandler.onApplicationStart != ""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onApplicationStart);
			}
        }

		/// <summary>
		/// Removes every touch face. The overload below passes an id string through to
		/// GFaceList.Clear(string).
		/// </summary>
		public void clearGFaces(){
			this.faceList.Clear();
			
		}

        /// <summary>
        /// Flags the top bar for redrawing and repaints synchronously through Refresh. Callers use
        /// it after any change that should appear at once.
        /// </summary>
        public void reDraw()
        {
            reDrawTopBar = true;
            this.Refresh();
        }
        
        public void clearGFaces(string ids){
			this.faceList.Clear(ids);
		}

		

		/// <summary>
		/// Each entry that Program.JSONtoHash returns must hold width, height, marginTop,
		/// marginLeft, id, onClick and onClickUp. A missing key or a value Convert.ToInt32 rejects
		/// (for example "40.5") skips that entry only; the rest are still added. Arguments go to
		/// faceList.Add as left, top, width, height, so marginLeft 10, marginTop 20, width 40,
		/// height 30 gives Add(id, 10, 20, 40, 30, onClick, onClickUp).
		/// </summary>
		public void initGFaces(){
			ArrayList faceArray = Program.JSONtoHash(ContextHandler.touchFaces);
			int tempWidth 		=	0;
			int tempHeight 		=	0;
			int tempTop 		=	0;
			int tempLeft 		= 	0;
			string tempID 		= 	"";
			string tempCommand 	= 	"";
			string tempCommandUp=	"";
			
			foreach(Hashtable tempFace in faceArray){
			
				try{
					
					tempWidth = Convert.ToInt32(tempFace["width"].ToString());
					tempHeight 			= 	Convert.ToInt32(tempFace["height"].ToString());
					tempTop 			= 	Convert.ToInt32(tempFace["marginTop"].ToString());
					tempLeft 			= 	Convert.ToInt32(tempFace["marginLeft"].ToString());
					tempID 				= 	tempFace["id"].ToString();
					tempCommand 		= 	tempFace["onClick"].ToString();
					tempCommandUp 		= 	tempFace["onClickUp"].ToString();
					faceList.Add(tempID,tempLeft,tempTop,tempWidth,tempHeight, tempCommand, tempCommandUp);
				}catch{}
					
			}
		}

		/// <summary>
		/// Appends to CurrentGList without emptying it, so callers that switch directories must
		/// call EmptyList first, as changeDirectory does. Subdirectories are added first as
		/// containers, then files matching Program.filter; each group is sorted with the default
		/// string comparison. It returns false for a blank path or when listing subdirectories
		/// throws, and true otherwise, even if single entries fail.
		/// </summary>
		public bool ProcessDirectory(string targetDirectory, string filterTypes, bool deep) 
		{
            // A blank path returns before the onDirectoryLoad hook runs.
            if (targetDirectory.Trim() == "") { return false; }
            if(ContextHandler.onDirectoryLoad != ""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDirectoryLoad);
			}
			
			try{
				ArrayList fileNames = new ArrayList();
                string filter = filterTypes;
				// currentDirectoryPath is updated only after this listing succeeds, so an
				// unreadable directory leaves the previous value in place.
				string[] fileEntriesDir = Directory.GetDirectories( targetDirectory );
                currentDirectoryPath = targetDirectory;
                // i is the position within its own group and restarts at 0 for files. Directories
                // "Apps" and "Books" register ("A",0) and ("B",1), and a following file "a.jpg"
                // registers ("a",0) with the item type index.
                int i = 0;
				foreach(string fileName in fileEntriesDir){
					fileNames.Add(fileName);
					
				}
				fileNames.Sort();
				foreach(string fileName in fileNames){
					// A failing directory entry is skipped without being added, but i still
					// advances, so later positions keep their sorted slot.
					try{
                        CurrentGList.addToItemTypeIndex(Path.GetFileName(fileName).Substring(0, 1), i);
                        ProcessFile(fileName,true);
					}catch{

					}
                    i++;
				}
				try{
					fileNames.Clear();
					// A failure anywhere in the file pass abandons the remaining files, keeps the
					// directories already added, and the method still returns true.
					string[] fileEntries = Directory.GetFiles( targetDirectory , Program.filter );
                    i = 0;
					foreach(string fileName in fileEntries){
						fileNames.Add(fileName);
						
					}
					fileNames.Sort();
					foreach(string fileName in fileNames){
                        CurrentGList.addToItemTypeIndex(Path.GetFileName(fileName).Substring(0, 1), i);
                        ProcessFile(fileName,false);
                        i++;
					}
				}catch{
					
				}
				// Recursion goes one level only, because each subdirectory is processed with deep
				// set to false. Each call re-runs the onDirectoryLoad hook, overwrites
				// currentDirectoryPath and appends into the same list.
				if ( deep ) 
				{
					string[] subdirectoryEntries = Directory.GetDirectories( targetDirectory );
					try 
					{
						foreach(string subdirectory in subdirectoryEntries) 
						{
							this.ProcessDirectory( subdirectory, Program.filter, false );
						}
					}
					catch(System.Exception f) 
					{
						// The exception is only printed, and the outer call still returns true.
						Console.Out.Write(f.Message);
					}
				}
				return true;
			}catch{
				return false;
			}
			
		}

		//<summary>
		//This method loads content into the gItemList.
		//</summary>
		public void ProcessFile(string path, bool container) {
			// The entry's name is the last path segment and its path is the full path given.
			GItem tmp = new GItem(Path.GetFileName(path), path);
            try
            {
                // The text after the last dot becomes both extension and type name: "photo.jpg"
                // gives "jpg", and a directory "My.Folder" gives "Folder". With no dot,
                // GetExtension returns "" and Substring(1) throws, so both fields become "".
                string ext = Path.GetExtension(path).Substring(1);
                tmp.extension = ext;
                tmp.objectTypeName = ext;
            }
            catch
            {
                tmp.extension = "";
                tmp.objectTypeName = "";
            }
            // Only container entries navigate on double-click; other entries are opened or passed
            // to the double-click script.
            if(container){
				tmp.container = true;
			}
			// Entries are appended in call order, and CurrentGList.selection is later used as an
			// index into this same list.
			CurrentGList.gItems.Add(tmp);
		}
		//<summary> USAGE NOT REQUIRED
		//<Description>
        //ProcessFile's brother, used to do the same for an xml object file.
        //</Description>
        public void ProcessNode(XmlElement node)
        {
            GItem tmp = new GItem("","");
        }

		//<summary>USAGE NOT REQUIRED
        //<DESCRIPTION>
        //Recursively loads menu items from lists, it is the responsibility of the context to add the listeners to each item.
        //will be called for each menu item, so only put stuff to set up the menu items.
        //</DESCRIPTION>
        //</summary>
        public void loadMenuItems(ArrayList list)
		{
			// Runs only when showBottomPanel is exactly "true", so a blank setting builds the menu
			// in the constructor but leaves the right submenu unfilled.
			if(ContextHandler.showBottomPanel != "true"){
				return;
			}
			int i = 0;
			try{
				// Clearing first makes a reload replace the submenu instead of appending to it.
				// When no menu exists this throws and the exception is ignored.
				Menu.MenuItems[1].MenuItems.Clear();
			}catch{
				
			}
			// menuItem2_Click finds a clicked child's action by its position in this submenu, so
			// the list passed here must be ContextHandler.rightMenuItems in the same order.
			foreach(Hashtable item in list){
				try{
					Menu.MenuItems[1].MenuItems.Add(new MenuItem());
					Menu.MenuItems[1].MenuItems[i].Text = item["name"].ToString();
					// Every child shares the right-menu handler, which tells them apart by index.
					Menu.MenuItems[1].MenuItems[i].Click += new System.EventHandler(this.menuItem2_Click);
					i++;
				}catch{
				}
			}
		}
		
		/// <summary>
		/// Skipping the background erase stops the window from flashing its back colour before
		/// OnPaint copies the full back buffer over it.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs e)
		{
		}
		
		/// <summary>
		/// Draws only into the back buffer; OnPaint copies it out. The image is centred
		/// horizontally and raised one image height above vertical centre. For a 638x512 client and
		/// a 100x50 image it lands at x=(638-100)/2=269 and y=(512-50)/2-50=181.
		/// </summary>
		public void drawPauseImage(){
			
			if(ContextHandler.pauseImageName.Trim() != ""){
                ImageAttributes imageAttributes = new ImageAttributes();
                Color tc = Program.GetTransparentColor(ContextHandler.pauseImageObject);
                imageAttributes.SetColorKey(tc, tc);
				Graphics graphics = Graphics.FromImage(backBufferBitmap);
				Program.DrawAlpha(graphics,ContextHandler.pauseImageObject,ContextHandler.pauseImageAlphaLevel,(this.ClientSize.Width-ContextHandler.pauseImageObject.Width)/2,(this.ClientSize.Height - ContextHandler.pauseImageObject.Height)/2 -  ContextHandler.pauseImageObject.Height);
                
				// Only this temporary Graphics is disposed; the shared backBuffer stays usable.
				graphics.Dispose();
                imageAttributes.Dispose();
			}
			
		}
		/// <summary>
		/// When running, the list is rendered into the back buffer, the message is drawn on top of
		/// it, and the top bar goes straight to the window when flagged. When paused, the last
		/// frame is kept and the pause image is drawn over it. The buffer is then copied either to
		/// the origin or below a top-bar strip of topBarHeight pixels.
		/// </summary>
		protected override void OnPaint (PaintEventArgs e)
		{
			if(!Program.paused){
                CurrentGList.Render(backBuffer);
                // A message shows only when it is enabled and a message background image name is
                // configured.
                if (Program.currentGPane.gMessage.showMessage && ContextHandler.messageBackgroundImageName != "")
                {
                    using (Graphics messageGraphics = Graphics.FromImage(this.backBufferBitmap))
                        Program.currentGPane.gMessage.drawMessage(messageGraphics);
                }

                if (ContextHandler.showTopBar == "true")
                {
                    if (reDrawTopBar)
                    {
                        // The top bar is painted on the window surface, not the back buffer, so it
                        // depends on this paint's reDrawTopBar flag.
                        Program.currentGPane.topBar.drawTopBar(e.Graphics);

                    }
                    reDrawTopBar = false;
                }
			}
			if(Program.paused){
				drawPauseImage();
				
			}
			// Without a top bar image name, or with the top bar hidden, the buffer goes to the
			// origin; otherwise it is offset by topBarHeight to leave room for the bar.
			if(ContextHandler.topBarImageName==""||ContextHandler.showTopBar!="true")
            {
                e.Graphics.DrawImage(backBufferBitmap, 0, 0);
            }
            else {
				if(ContextHandler.showTopBar=="true"){
					e.Graphics.DrawImage(backBufferBitmap, 0, ContextHandler.topBarHeight);
				}
			}
		}

		//<summary>
		//This method handles MouseDown events
		//</summary>
		private void GPane_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Nothing is recorded while paused, including the sweep start.
			if(Program.paused){
				return;
			}
			// Saved for DoubleClick and MouseMove, and published to Program.cursorPosX and
			// Program.cursorPosY.
			currentY = e.Y;
			currentX = e.X;
			Program.cursorPosX = e.X;
			Program.cursorPosY = e.Y;
			bool clientProcess = true;
			
			// Start point of a possible sweep, measured in MouseUp.
			sweepYStart = e.Y;
			sweepXStart = e.X;

			// Routing priority: a global onClick script takes every press and nothing else runs.
			// Next comes a press inside a shown message, then the top-bar strip, and only then the
			// list.
			if(ContextHandler.onClick!="")
            {
				Program.writeAppState("");
				
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onClick);
			}else if(gMessage.showMessage && gMessage.clientOnMessage(currentX,currentY)){
				clientProcess = false;
				if(ContextHandler.onMessageClick !=""){
					Program.writeAppState("");
					
					Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onMessageClick);
				}else{
					Program.writeAppState("");
				}
			}else {
				
				//If our entire client emits information do not emit the information from our subsection also
				if(ContextHandler.showTopBar == "true" && e.Y < ContextHandler.topBarImage.Height){
					clientProcess = false;
					if(ContextHandler.onTopBarClick != ""){
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTopBarClick);
					}
					Program.writeAppState("");
				}
				//this is the fall through case, we pas the listener directly to the right place
				//only if our clientHandler didnt handle it(ie the canvas for the gslide)
				if(clientProcess){
                    
                  // GList.MouseDown reports whether anything changed, and only then is the form
                  // repainted.
                  if(CurrentGList.MouseDown(e)) reDraw();
					
				}
			}
			return;
		}

		private void GPane_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            // Drags reach the list only while a button is held and the press began below
            // topBarHeight. Each such move forces a synchronous repaint.
            if (Program.paused)
            {
                return;
            }
			else if(currentY > ContextHandler.topBarHeight && e.Button != MouseButtons.None){
				this.CurrentGList.MouseMove(e);
                this.reDraw();
			}else{
				
			}
		}

		/// <summary>
		/// Thresholds are fractions of the screen size. With screenX 640 and minSweepX 0.2 the
		/// threshold is 128 px, so a drag from x=400 to x=200 measures 200 and counts as a sweep,
		/// while one to x=350 measures 50 and does not.
		/// </summary>
		private void GPane_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(Program.paused){
				return;
			}
			Program.cursorPosX = e.X;
			Program.cursorPosY = e.Y;
			bool clientProcess = true;
			
			sweepXEnd = e.X;
			sweepYEnd = e.Y;
			//this still need to be known for when our sweep is not sufficient
			sweepXAmount = sweepXStart - sweepXEnd;
			sweepXAmount = sweepXAmount < 0 ? -sweepXAmount : sweepXAmount;

			sweepYAmount = sweepYStart - sweepYEnd;
			sweepYAmount = sweepYAmount < 0 ? -sweepYAmount : sweepYAmount;
			double sweepThresholdX = Program.screenX * ContextHandler.minSweepX;
			double sweepThresholdY = Program.screenY * ContextHandler.minSweepY;

			//check if we have waaaay too sweepish of a sweep.
			if(ContextHandler.onClickUp!="" && sweepXAmount < sweepThresholdX && sweepYAmount < sweepThresholdY){
				Program.writeAppState("");
                Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onClickUp);
			}else{
				// The message hit test uses the press position, not the release position.
				if(gMessage.showMessage && gMessage.clientOnMessage(currentX,currentY)){
					clientProcess = false;
				}
				
				//If our entire client emits information do not emit the information from our subsection also
				if(ContextHandler.showTopBar == "true" && e.Y < ContextHandler.topBarImage.Height){
					clientProcess = false;
                    // Only horizontal distance counts here. An end point left of the start is a
                    // left sweep, and anything else at or over the threshold is a right sweep.
                    if (sweepXAmount >= sweepThresholdX)
                    {
                        if (sweepXEnd < sweepXStart)
                        {

                            if (ContextHandler.onTopBarSweepLeft != "")
                            {
                                Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onTopBarSweepLeft);
                            }
                        }
                        else
                        {
                            if (ContextHandler.onTopBarSweepRight != "")
                            {
                                Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onTopBarSweepRight);
                            }
                        }
                    }
                    // Horizontal sweep state is reset only after top-bar handling. On other paths
                    // the next MouseDown overwrites the start anyway.
                    sweepXEnd = 0 ;
                    sweepXStart = 0 ;
                    sweepXAmount = 0;

				}
				//this is the fall through case, we pas the listener directly to the right place
				//only if our clientHandler didnt handle it(ie the canvas for the gslide)
				if(clientProcess){
                    // The list sees the release only when neither the message nor the top bar
                    // claimed it, and it repaints only if the list reports a change.
                    if (CurrentGList.MouseUp(e)) this.reDraw();
				}
			}
			return;
		}

		/// <summary>
		/// Each tick lets the list advance its on-screen motion, and every tenth tick (ticks 10,
		/// 20, ...) also updates velocities. The form repaints only when ScreenUpdateTick reports a
		/// change. Paused ticks return early and do not advance the counter.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if(Program.paused){
				return;
			}
			bool needsUpdate = false;
			needsUpdate = CurrentGList.ScreenUpdateTick();
			timerCount++;
			if(timerCount%10==0){
				timerCount = 0;
				CurrentGList.VelocUpdateTick();
			}
            if (needsUpdate) this.reDraw();
		}

		private void GPane_DoubleClick(object sender, System.EventArgs e)
		{
			if(Program.paused){
				return;
			}
            // The last press position decides the target: message first, then top bar, then the
            // selected list item.
            if (gMessage.showMessage && gMessage.clientOnMessage(currentX, currentY))
            {
                if (ContextHandler.onMessageDoubleClick != "") {
                    Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onMessageDoubleClick);
                }
                else
                {
                    //do nothing because this is messy behavior
                }
            }
            else if (ContextHandler.showTopBar == "true" && currentY < ContextHandler.topBarImage.Height)
            {

                if (ContextHandler.onTopBarDoubleClick != "")
                {
                    Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onTopBarDoubleClick);
                }
                else
                {
                    //do nothing because this is messy behavior
                }
            }
            else
            {
                GItem tmp;
                try
                {
                    // The selection is converted to an index into gItems. A missing, non-numeric
                    // or out-of-range selection throws, and the double-click is ignored.
                    tmp = (GItem)CurrentGList.gItems[Convert.ToInt32(CurrentGList.selection)];
                }
                catch
                {
                    return; //generally im not using return statements this is a special case
                }
                // Files run the onDoubleClick script or, when none is set, open through
                // Program.startExternalProcess with no confirmation. Containers run
                // onContainerDoubleClick or, when none is set, navigate into the directory.
                if (!tmp.container)
                {
                    if (ContextHandler.onDoubleClick == "")
                    {
                        Program.startExternalProcess(tmp.path);
                    }
                    else
                    {
                        Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onDoubleClick);

                    }


                }
                else
                {
                    if (ContextHandler.onContainerDoubleClick.Trim() == "")
                    {
                        this.changeDirectory(tmp.path);
                    }
                    else
                    {
                        Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onContainerDoubleClick);

                    }
                }
			}
		}



		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// The left item runs onLeftMenuClick, or exits the application when no action is
			// configured.
			if(ContextHandler.showBottomPanel != "true"){
				return;
			}
			if(ContextHandler.onLeftMenuClick != ""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onLeftMenuClick);
			}else{
				Program.ExitApplication();
			}
		}

		public void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Serves both the top-level right item and the children built by loadMenuItems. If
			// onRightMenuClick is set and rightMenuItemsString is blank, any click runs that one
			// script. Otherwise only children act: the third child has index 2 and runs
			// rightMenuItems[2]["action"] when non-empty, and clicking menuItem2 itself does
			// nothing.
			if(ContextHandler.showBottomPanel != "true"){
				return;
			}
			//CALL BACK ACTION
			MenuItem tempMenu = (MenuItem) sender;
			int index = tempMenu.Parent.MenuItems.IndexOf(tempMenu);
			if(ContextHandler.onRightMenuClick != "" && ContextHandler.rightMenuItemsString.Trim()==""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onRightMenuClick);
			}else if(tempMenu != menuItem2){
				Hashtable action = (Hashtable) ContextHandler.rightMenuItems[index];
				string sh = action["action"].ToString();
				if(sh!=""){
                    Program.runActionProcess(ContextHandler.scriptEngine,sh);
				}else{
                    
				}
			}
			 
		}

		private void GPane_Load(object sender, System.EventArgs e)
		{

		}

		private void GPane_Closed(object sender, System.EventArgs e)
		{
        }
		
		/// <summary>
		/// The deactivate script runs before the app pauses and the animation timer stops.
		/// </summary>
		private void OnDeactivate(object sender, System.EventArgs e)
		{
			if(ContextHandler.onDeactivate != ""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDeactivate);
			}
			Program.paused = true;
			timer1.Enabled 	= 	false;
		}
		
		/// <summary>
		/// Resumes, repaints and restarts the timer before the activate script runs, so the script
		/// sees a running app.
		/// </summary>
		private void OnActivate(object sender, System.EventArgs e)
		{
			Program.paused = false;
            reDraw();
			timer1.Enabled 	= 	true;
			if(ContextHandler.onActivate != ""){
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onActivate);
			}
		}
		
		/// <summary>
		/// Focus changes pause and resume like activation but run no scripts; gaining focus also
		/// brings the form to the front.
		/// </summary>
		private void GPane_OnLostFocus(object sender, System.EventArgs e)
		{
			Program.paused = true;
			timer1.Enabled 	= 	false;
		}
		
		private void GPane_OnGotFocus(object sender, System.EventArgs e)
		{
			Program.paused = false;
            reDraw();
			this.timer1.Enabled 	= 	true;
			this.BringToFront();
		}
		
		/// <summary>
		/// An empty path means go back: with history [A,B,C] it reloads B into the existing list
		/// and leaves [A,B], and with fewer than two entries it returns false. Any other path
		/// disposes the current list's bitmap and builds a fresh GList, re-registered in Program.
		/// It returns false only when an exception escapes; a false result from ProcessDirectory is
		/// not checked.
		/// </summary>
		public bool changeDirectory(string path){
			if(path == ""){
				int backpath = Program.directoryCache.Count-2;
				if(backpath>=0)
                {
					
					string backpathstring = (string) Program.directoryCache[backpath];
					// The back buffer is cleared so entries from the directory being left do not
					// remain in the next frame.
					backBuffer.Clear(Color.Transparent);
                    Program.directoryCache.RemoveRange(backpath+1,1);
                    Program.directoryCache.TrimToSize();
					CurrentGList.EmptyList();

                    try
                    {
                        ProcessDirectory(backpathstring, Program.filter, false);					//This loads content that matches the content into our master list.
					
					
                        CurrentGList.PreRender();
                        reDraw();
                        return true;
					}catch{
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
                CurrentGList.EmptyList();
                // The old list's bitmap is released before the list is replaced, so nothing may
                // keep using the old GList; Program.listObject is re-pointed below.
                CurrentGList.theBitmap.Dispose();
                CurrentGList = null;
                CurrentGList = new GList(0, 0, Program.screenX, Program.screenY, path);                                            //This just constructors an empty GList, I'm not sure if I should tokenize events here or not.
                this.CurrentGList.parentContainer = this;
                Program.currentGPane = this;
                Program.listObject = this.CurrentGList;

                // Compared before ProcessDirectory updates currentDirectoryPath, so reloading the
                // current directory does not grow the history.
                if (path != currentDirectoryPath)
                {
                    Program.directoryCache.Add(path);
                }
				Program.directoryCache.TrimToSize();
				try{
					ProcessDirectory(path, Program.filter, false);					//This loads content that matches the content into our master list.
					
					
					CurrentGList.PreRender();
                    reDraw();
					return true;
				}catch{
					return false;
				}
				
			}
		}
		
		public void GPane_OnKeyPress(object sender, System.EventArgs e){

            // Keys are matched on the decimal virtual-key value as a string: 46 Delete, 119 F8, 9
            // Tab, 35 End, 36 Home, 8 Backspace, 45 Insert, 27 Escape, 19 Pause, 32 Space, 40 Down
            // and 38 Up.
            KeyEventArgs key = (KeyEventArgs)e;

            if (key.KeyValue.ToString() == "18")
            {
                return; //I added this because alt codes to funky, so we have to wait until
                        //the next one is pressed. It is a small wait but it can cause menus
                        //to close early.
            }


            switch (key.KeyValue.ToString())
            {
                // Delete empties the list in place, re-renders and repaints, without touching
                // history or currentDirectoryPath.
                case "46": 
                    //empty
                    CurrentGList.gItems.Clear();
                    CurrentGList.gItems.TrimToSize();
                    CurrentGList.PreRender();
                    reDraw();
                    break;
                case "119":
                    Program.paused = false;
                    break;
                case "9":
                    //snap
                    Program.currentGPane.backBufferBitmap.Save("list.png", ImageFormat.Png);
                    break;
                case "35":
                    //reload directory
                    changeDirectory(currentDirectoryPath);
                    break;
                case "36":
                    //load root directory
                    changeDirectory("\\");
                    break;
                case "8":
                    //Backup directory
                    Program.currentGPane.SuspendLayout();
                    try
                    {
                        // With history [A,B,C] the target is B. Both C and B are removed, leaving
                        // [A], and changeDirectory(B) pushes B back to give [A,B]. With one entry
                        // the index is -1, and the fallback reloads that single entry.
                        string backpath = (string)Program.directoryCache[Program.directoryCache.Count - 2];
                        try
                        {
                            Program.directoryCache.RemoveAt(Program.directoryCache.Count - 1);
                            Program.directoryCache.TrimToSize();
                            Program.directoryCache.RemoveAt(Program.directoryCache.Count - 1);
                            Program.directoryCache.TrimToSize();
                        }
                        catch
                        {

                        }
                        changeDirectory(backpath);
                    }
                    catch
                    {
                        try
                        {
                            string backpath = (string)Program.directoryCache[Program.directoryCache.Count - 1];

                            changeDirectory(backpath);
                        }
                        catch
                        {


                        }
                    }

                    Program.currentGPane.ResumeLayout();
                    break;
                case "45":
                    //serialize
                    string serializeThis = "";
                    try
                    {
                        serializeThis = Program.currentGPane.CurrentGList.currentSelectionObject.ToXMLString();
                    }
                    catch
                    {
                        serializeThis = "";
                    }
                    string tmpme = Program.ToXMLString();
                    // The state name is built from the configured format, so "xml" gives
                    // "gslide.state.save.xml"; the callback hook follows.
                    Program.writeAppState("gslide.state.save." + ContextHandler.stateFormat);
                    Program.handleCallback("");
                    break;
                case "27":
                    //quit
                    Program.ExitApplication();
                    break;
                case "19":
                    //Pause timer toggle only
                    if (Program.paused)
                    {
                        Program.paused = false;
                        timer1.Enabled = true;
                    }
                    else
                    {
                        Program.paused = true;
                        timer1.Enabled = false;
                    }
                    break;
                case "32":
                    //paused Pause full system
                    if (Program.paused)
                    {
                        Program.paused = false;
                        reDraw();
                    }
                    else
                    {
                        Program.paused = true;
                        reDraw();
                    }
                    break;
                case "40":
                    //DOWN ARROW!
                    CurrentGList.selectNextItem();
                    break;
                case "38":
                    //UPDARROWS!
                    CurrentGList.selectPreviousItem();
                    break;
                default:

                    break;
            }
            try
            {
                // Runs after the built-in switch for every key, so a key can trigger both a
                // built-in action and a configured one. Actions containing "gslide.internal." run
                // in-process and only three names are recognised; anything else goes to the script
                // engine. Toggling the message does not repaint.
                if (ContextHandler.keyCommandList.Contains(key.KeyValue.ToString()))
                {
                    string actionStr = ContextHandler.keyCommandList[key.KeyValue.ToString()].ToString();
                    if (actionStr.IndexOf("gslide.internal.") < 0)
                    {
                        Program.runActionProcess(ContextHandler.scriptEngine, actionStr);
                    }
                    else
                    {
                        switch (actionStr)
                        {
                            case "gslide.internal.togglemessage":
                                gMessage.showMessage = gMessage.showMessage ? false : true;
                                break;
                            case "gslide.internal.pause":
                                Program.paused = true;
                                break;
                            case "gslide.internal.resume":
                                Program.paused = false;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {

            }
		}
		/// <summary>
		/// Same routing as a double-click on a list item, but a file opened without a configured
		/// script first needs OK in a confirmation box.
		/// </summary>
		public void onDoubleClick(){
			
			GItem tmp;
			try{
				tmp = ((GItem)CurrentGList.gItems[Convert.ToInt32(CurrentGList.selection)]);
			}catch{
				return; //generally im not using return statements this is a special case
			}
			if(!tmp.container){
				if(ContextHandler.onDoubleClick == ""){
					if(MessageBox.Show("Do you want to open this file?","Open File",MessageBoxButtons.OKCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1) != DialogResult.Cancel){
						Program.startExternalProcess(tmp.path);
					}
				}else{
					
					Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onDoubleClick);
					
				}
			}else{
				if(ContextHandler.onContainerDoubleClick.Trim()==""){
					changeDirectory(tmp.path);
				}else{
					Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onContainerDoubleClick);
				
				}
			}
		}

		
		//This is a set of methods used to allow access to class members 
		//regardless of scope hiearchy
		public void drawString(string message, int marginLeft, int marginTop){
			
			// An empty message draws nothing.
			if(message==""){
				//do nothing
			}else{
				Graphics g = backBuffer;
				
				try{
					// Margins are offsets from the message background's centred position. Client
					// width 638, background width 300 and marginLeft 10 give (638-300)/2+10=179.
					// If the background is unavailable the catch falls back to the client centre
					// and ignores the offset. The vertical position uses the form Height, not
					// ClientSize.
					marginLeft		=	(Program.currentGPane.ClientSize.Width	-	ContextHandler.messageBackgroundImage.Width)/2+ marginLeft;
				}catch{
					marginLeft 		= 	Program.currentGPane.ClientSize.Width / 2;
				}
				try{
					
					marginTop		=	(Program.currentGPane.Height						-	ContextHandler.messageBackgroundImage.Height)/2+ marginTop;
				}catch{
					
					marginTop 		= 	Program.currentGPane.ClientSize.Height / 2;
					
				}
				
				if(message!=""){
					// Brush and font are created from the item text settings for each call and
					// disposed straight after drawing into the back buffer.
					SolidBrush nameBrush 	= 	new SolidBrush(ContextHandler.itemTextColorObject);
					Font nameFont 			= 	new Font(ContextHandler.itemFontFamily, ContextHandler.itemFontSize,ContextHandler.itemFontWeight);
					g.DrawString(message,nameFont,nameBrush, marginLeft, marginTop);
					nameBrush.Dispose();
					nameFont.Dispose();
				}
			}
			
		}

		/// <summary>
		/// Changing the shared setting affects both the paint offset and click routing;
		/// reDrawTopBar is set so the next paint reflects it.
		/// </summary>
		public void hideTopBar(){
			ContextHandler.showTopBar="false";
			this.reDrawTopBar = true;
			this.reDraw();
		}
		public void showTopBar(){
			ContextHandler.showTopBar="true";
			this.reDrawTopBar = true;
			this.reDraw();
		}
        /// <summary>
        /// The panel exists only when the constructor built the menu bar.
        /// </summary>
        public void hideBottomPanel()
        {
            
            bottomPanel.Hide();
            this.reDraw();
        }
        public void showBottomPanel()
        {
            
            bottomPanel.Show();
            this.reDraw();
        }
		public void drawImage(string imagePath, int marginLeft, int marginTop, byte alpha){
			// The name is appended directly to iconPath, so iconPath must end with a separator. A
			// missing file is ignored.
			imagePath = ContextHandler.iconPath + imagePath;
			if(!File.Exists(imagePath)){
				return;
			}
			Bitmap imageReplacement = new Bitmap(imagePath);

			Graphics g = backBuffer;
			
			
			//This ugly logic prevents constant classCast errors because im not sure what is the cause for sure.
			try{
				// Same centring against the message background as drawString, with the same
				// fallback to the client centre.
				marginLeft		=	(Program.currentGPane.ClientSize.Width	-	ContextHandler.messageBackgroundImage.Width)/2+ marginLeft;
			}catch{
				marginLeft 		= 	Program.currentGPane.ClientSize.Width / 2;
			}
            try
            {
				marginTop		=	(Program.currentGPane.Height						-	ContextHandler.messageBackgroundImage.Height)/2+ marginTop;
			}catch{

                marginTop 		= 	Program.currentGPane.ClientSize.Height / 2;

			}
			// The alpha byte goes to Program.DrawAlpha, and the loaded bitmap is disposed right
			// after drawing into the back buffer.
			Program.DrawAlpha(g,imageReplacement,alpha,marginLeft,marginTop);
			imageReplacement.Dispose();
		}
		/// <summary>
		/// Releases the component container before the base form cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );

        }
        //<summary>
        //This method is required for Windows Forms designer support. Do not change the method contents inside the source code editor. The Forms designer might not be able to load this method if it was changed manually.
        //</summary>
        private void InitializeComponent()
        {
        }
    }


}
