/*
 * Implements a touch-style scrolling list, with a holder for shell32's file-icon call and a
 * clipboard class whose methods return true. GList keeps its items in gItems and draws them all,
 * top to bottom, into one tall bitmap in PreRender. Render then copies a window of that bitmap,
 * offset by slidingY, onto the target Graphics and overlays the selected row drawn by
 * RenderSelection. MouseDown, MouseMove and MouseUp share slidingY, veloc, the drag flags,
 * selection and clickTime; they pick rows, scroll, fire tap-and-hold and sweep scripts, and set a
 * fling speed that the caller's ScreenUpdateTick and VelocUpdateTick calls apply and decay.
 * parentContainer must be set, and PreRender must have run, before rendering, ticking or selecting
 * by index.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Media;
using System.Runtime.InteropServices;
using Scroller;
 
namespace GSlide
{
	public class ClipbookManager
	{
		public static System.Collections.Hashtable clipbook = new System.Collections.Hashtable();
		public bool doClip(string sourcePath)
		{
			return true;
		}
		
		public bool doCopy(string sourcePath)
		{
			return true;
		}
		public bool doPaste(string sourcePath,string destinationPath)
		{
			return true;
		}
		public bool commit()
		{
			return true;
		}
		public bool emptyClipbook()
		{
			return true;
		}
	}
	
	/// <summary>
	/// Declares the shell32 SHGetFileInfo entry point together with flag values for its uFlags
	/// argument.
	/// </summary>
	class Win32 
	{
		/// <summary>
		/// SHGFI_LARGEICON is zero, so OR-ing it into the flags changes nothing; a large icon is
		/// what the call returns when SHGFI_SMALLICON is absent.
		/// </summary>
		public const uint SHGFI_ICON = 0x000000100;     // get icon
		public const uint SHGFI_LARGEICON = 0x000000000;    // get large icon
		public const uint SHGFI_SMALLICON = 0x000000001;    // get small icon
 
		/// <summary>
		/// psfi is filled in place through the ref parameter; per the Win32 API, cbSizeFileInfo
		/// must be the marshalled size of that structure.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
		public static extern IntPtr SHGetFileInfo(
		    string pszPath,
		    uint dwFileAttributes,
		    ref SHFILEINFO psfi,
		    uint cbSizeFileInfo,
		    uint uFlags
		);
	};
	
	/// <summary>
	/// A vertically scrolling list of GItem rows with kinetic scrolling, row selection,
	/// tap-and-hold and horizontal sweep gestures.
	/// </summary>
	public class GList
	{
	 
		/// <summary>
		/// MouseDown sets the start X, MouseUp sets the end X and the absolute distance between
		/// them, then resets all three to zero.
		/// </summary>
		public int sweepXStart = 0;
		public int sweepXEnd = 0;
		public int sweepXAmount = 0;
		
		private int width = 0;
		private int height = 0;
		private int x = 0;
		private int y = 0;
		/// <summary>
		/// Last pointer position. MouseMove refreshes it after each step so the next move measures
		/// only its own delta; MouseDoubleClick hit-tests with oldY.
		/// </summary>
		private int oldX = 0;
		private int oldY = 0;
		/// <summary>
		/// Selection before the latest MouseDown; Render(Graphics,int,int) redraws the selection
		/// bitmap only when selection differs from it.
		/// </summary>
		private int oldSelection = 0;
		/// <summary>
		/// Vertical scroll offset in pixels into theBitmap; each handler that changes it clamps it
		/// to zero or above.
		/// </summary>
		public int slidingY = 0;
		public int selection = 0;
		/// <summary>
		/// Fling speed in pixels per ScreenUpdateTick; positive values raise slidingY, moving the
		/// content up.
		/// </summary>
		public int veloc = 0;
		public bool drag = false;
		public bool dragX = false;
		public Bitmap theBitmap;
		public Bitmap iconBitmap;
		public Bitmap selectionBitmap;
		public GItem currentSelectionObject = null;
		/// <summary>
		/// Screen height below the top bar; when it exceeds totalItemHeight every row fits, and
		/// MouseMove and MouseUp pin slidingY to 0.
		/// </summary>
		public int ValidYArea = 0;
		/// <summary>
		/// Set by PreRender to rowCount * itemHeight and zero before the first PreRender, which
		/// makes the scroll clamps treat the list as empty.
		/// </summary>
		private int totalItemHeight;
		public int tapAndHoldTime = ContextHandler.tapAndHoldTime;
		/// <summary>
		/// Lower-cased item name to its index in gItems; only the first index for a name is kept.
		/// </summary>
		public System.Collections.Hashtable itemTypeIndex = new System.Collections.Hashtable();
		
		
		private int listMaxSpeed;
		private int listMinReleaseSpeed;
		/// <summary>
		/// Negative twin of listMinReleaseSpeed: x - 2x = -x, so a speed of 4 gives -4.
		/// </summary>
		private int listMinReleaseSpeedInv;
 
public int screenX;
public int screenY;
public double minSweepX;
public double minSweepY;
public double sweepXMin;
		public bool sweeping;

		/// <summary>
		/// Starts as the configured row height; PreRender may raise it so the item body text fits.
		/// </summary>
		private int itemHeight;
		/// <summary>
		/// Row index from MouseDown without the top bar or list y offset; Render only checks that
		/// it is not negative.
		/// </summary>
		public int select;
		public ArrayList gItems;
		public int rightClickArea;
		public int dragArea;
		/// <summary>
		/// Supplies ChromeHeight, layout suspension, Refresh and directory changes; must be
		/// assigned before PreRender, ScreenUpdateTick, tap-and-hold, selectItem or Refresh run.
		/// </summary>
		public GPane parentContainer;
		public int oldPosY;
		public int oldPosX;
		public bool sweepingX;
		/// <summary>
		/// Time of the last MouseDown, compared in MouseUp to detect tap-and-hold.
		/// </summary>
		public System.DateTime clickTime;
		public int itemBoxTextCapacity;
		public int listItemCount;
		/// <summary>
		/// Whole rows that fit below the top bar; selectItem uses half of it to centre the
		/// selection.
		/// </summary>
		public int itemsInView;

		public GList(int x, int y, int width, int height, string title)
		{
listMinReleaseSpeed = ContextHandler.listMinReleaseSpeed; 
// x - 2x yields -x, the lower threshold used when clamping negative speeds.
listMinReleaseSpeedInv = listMinReleaseSpeed - (listMinReleaseSpeed*2);
listMaxSpeed = ContextHandler.listMaxSpeed; 
minSweepX = ContextHandler.minSweepX; 

			
			
screenX = Program.screenX;
screenY = Program.screenY;
			
			
			itemHeight = ContextHandler.rowHeight;
			gItems = new ArrayList();
			
			this.width = width;
			this.height = height;
			this.x = x;
			this.y = y;
			
	   		ValidYArea = screenY -ContextHandler.topBarHeight;
		
			
			// right click / drag area
			rightClickArea = (this.width / 100) * ContextHandler.rightRegionWidth;
			// rightClickArea divides before multiplying, so width 250 with rightRegionWidth 10
			// gives 2 * 10 = 20 pixels rather than 25, and dragArea gets the remaining 230.
			dragArea = this.width - rightClickArea;
			
			iconBitmap = new Bitmap(ContextHandler.iconWidth,itemHeight);
			// A small initial bitmap so PreRender always has an existing bitmap to dispose before
			// allocating the full-height one.
			theBitmap = new Bitmap(10,10);
			selectionBitmap = new Bitmap(width,itemHeight);
			
			// min capacity from row height, font size 
			// before truncation must occur with ellipsis.
			itemBoxTextCapacity = 0;
			
			// A rough character count for one row, used by the name and body truncation code.
			itemBoxTextCapacity = boxTextCapacity(ContextHandler.rowHeight,this.width,
											  ContextHandler.itemFontSize);
			
			// Integer division drops a partial row, e.g. (320 - 40) / 40 = 7; Abs keeps the count
			// non-negative if the top bar is taller than the screen.
			itemsInView = (Program.screenY-ContextHandler.topBarHeight) / itemHeight;
			itemsInView = System.Math.Abs(itemsInView);
		}
		public void initKItem(GItem item)
		{
						
			bool isContainer = item.container;
			string pth = item.path;
	
		}
		/// <summary>
		/// ArrayList.Add returns the new index, which is recorded under the item's name; the row is
		/// not drawn until PreRender runs again.
		/// </summary>
		public void addItem(GItem item)
		{
			int i = gItems.Add(item);
			addToItemTypeIndex(item.name,i);
		}
		/// <summary>
		/// Divides the box area by a per-character cost of font size plus margins, e.g. 40 * 240 =
		/// 9600 / (10 + 2 + 1) = 738, truncated by integer division.
		/// </summary>
		public int boxTextCapacity(int height,int width,int fontSize)
		{
			int yMargin = 2;
			int cMargin = 1;
			int gridArea = height * width;
			int capacity = gridArea / (fontSize + yMargin + cMargin);
			return capacity;
		}
		/// <summary>
		/// Lines = characters * (fontSize + 1) / width and height = lines * (fontSize + 2); for 200
		/// characters, width 200 and font 9 that is 2000 / 200 = 10 lines, 10 * 11 = 110 pixels.
		/// </summary>
		public int textBoundingBoxSize(int stringLength,
					   					int width,int fontSize)
		{
			int yMargin = 2;
			int cMargin = 1;
			int capacity = width / (fontSize + cMargin);
			int paragraphs = ((stringLength * (fontSize+cMargin))/width);
			int bbSize = paragraphs*(fontSize+yMargin);
			return bbSize;
		}
		
		/// <summary>
		/// Redraws every item into a new theBitmap sized for all rows, records each item's YPos,
		/// then selects the first row and notifies Program. Exceptions are logged, run the onError
		/// script if one is set, and dump the bitmap to list.png in the working directory.
		/// </summary>
		public void PreRender()
		{
		  	int nameShiftY,nameShiftX,iconShiftY, iconShiftX;
   			
		  	string tempString = "";
		  	string tempString2 = "";
		  	itemHeight = ContextHandler.rowHeight;
		  		
		  	int ny = 0;
		  		
		  	try
		  	{
				try
				{
					
			  	gItems.TrimToSize();
			  	
			  	Brush itemTextBrush, 
			  		panelBackgroundImageBrush, 
			  		itemBackgroundBrush,
			  		itemBodyTextBrush;
        
        		Pen borderPen;
				Font itemNameFont;
					
				Pen dummyPen;
				Font itemBodyFont;
		  	int gcount = this.gItems.Count;
		  			
		  			// A count can't be negative, so this branch only triggers for an empty list,
		  			// where it sets listItemCount to zero.
		  			if (gcount <= 0)
		  			{
		  				gcount = 0;
		  				this.listItemCount = 0;
		  			}
		  		
		  			
					// only do calculations if its required and if itemBody is known
					int maxChars = 0;
					int requiredBoxHeight=0;
					// With item bodies on, rows grow to fit the longest allowed body: a required
					// box of 110 pixels raises a 40-pixel itemHeight to 110 for every row.
					if (ContextHandler.includeItemBody ==
						"true")
					{
						maxChars = 
						ContextHandler.maxItemBodyLength;
						requiredBoxHeight = 
						textBoundingBoxSize(maxChars,
											width - 
											ContextHandler.itemBodyTextMarginLeft - 
											ContextHandler.itemMarginRight,
										   	ContextHandler.itemBodyFontSize
											);
						if (itemHeight < requiredBoxHeight)
						{					
							itemHeight = requiredBoxHeight;
						}	
					}

		  		totalItemHeight = gcount * itemHeight;
		  		// The bitmap is at least the list's own height, so a short list still fills the
		  		// visible area.
		  		int drawingHeight = totalItemHeight + parentContainer.ChromeHeight;
		  		
		  		if (drawingHeight < height)
		  		{
		  			drawingHeight = height;
		  		}
		  		// The new bitmap is assigned before the old one is disposed, so theBitmap never
		  		// refers to a disposed image here.
		  		Bitmap oldBitmap = theBitmap;
		  		theBitmap = new Bitmap(width,drawingHeight);
		  		oldBitmap.Dispose();
		  		
		  		
		  		Graphics g = Graphics.FromImage(theBitmap);
		  		g.Clear(ContextHandler.panelBackgroundColorObject);
		  		
		  		// TextureBrush throws when the panel image is null or unusable; the solid panel
		  		// colour is used then.
		  		try
					{
		  			panelBackgroundImageBrush = new TextureBrush(
	  				ContextHandler.panelBackgroundImage);
		  		}
		  		catch
					{
						panelBackgroundImageBrush = new SolidBrush(ContextHandler.panelBackgroundColorObject);
						
		  		}
				// The fill starts at slidingY, not 0, so the rows above the current scroll offset
				// keep only the cleared background colour.
				g.FillRectangle(panelBackgroundImageBrush,
                0,
		  						slidingY,
                width,drawingHeight);
				panelBackgroundImageBrush.Dispose();
		  		// Without a usable item background image the item brush falls back to GhostWhite.
		  		try
		  		{
		  			itemBackgroundBrush = new TextureBrush(
		  				ContextHandler.itemBackgroundImage);
		  		}
		  		catch
		  		{
		  			itemBackgroundBrush = new SolidBrush(Color.GhostWhite);
		  			
		  		}
					borderPen = new Pen(ContextHandler.borderColorObject);
		  		itemTextBrush = new SolidBrush(ContextHandler.itemTextColorObject);
		  		itemNameFont = new Font(ContextHandler.itemFontFamily,
		  		          ContextHandler.itemFontSize, 
		  		          ContextHandler.itemFontWeight);
		  		dummyPen = new Pen(ContextHandler.borderColorObject);
		  		itemBodyTextBrush = new SolidBrush(ContextHandler.itemBodyTextColorObject);
		  		itemBodyFont = new Font(ContextHandler.itemBodyFontFamily,
		  		          ContextHandler.itemBodyFontSize, 
		  		          ContextHandler.itemBodyFontWeightObject);
		  		nameShiftY = ContextHandler.itemNameMarginTop + ny;
		  		nameShiftX = ContextHandler.itemNameMarginLeft;
		  		iconShiftY = ContextHandler.iconMarginTop + ny;
		  		iconShiftX = ContextHandler.iconMarginLeft;
		  		
					// by default draw in the top left corner in
					// unicode format
		  		StringFormat sFormat = new StringFormat(StringFormatFlags.NoClip);
					
					string checkIt;
		  		
					// we be drawing the list here...
					foreach(GItem item in gItems)
					{
						checkIt = "";
						
						nameShiftY = ContextHandler.itemNameMarginTop + ny;
						nameShiftX = ContextHandler.itemNameMarginLeft;
						iconShiftY = ContextHandler.iconMarginTop + ny;
						iconShiftX = ContextHandler.iconMarginLeft;
				
						// YPos is the row's top within theBitmap; selectItem reads it to compute
						// slidingY.
						item.YPos = ny;
						item.XPos = iconShiftX;
						
						if (ContextHandler.hideItemIcons == "true")
						{
							nameShiftX = ContextHandler.itemNameMarginLeft;
							
						}
						
						// item name ellipses
			  		if(item.name.Length >
			  		   ContextHandler.maxItemNameLength  && 
			  		   	ContextHandler.maxItemNameLength > 0)
			  		{
			  			
			  			if (ContextHandler.maxItemNameLength == 0)
			  			{
			  				if (item.name.Length > itemBoxTextCapacity)
			  				{
			  				tempString = item.name.Substring(0,itemBoxTextCapacity)+"...";
			  				}
			  			}
			  			else
			  			{
			  				// Names longer than the limit are cut and suffixed, e.g. a limit of 10
			  				// turns "Documents and Settings" into "Documents ...".
			  				tempString = item.name.Substring(0,ContextHandler.maxItemNameLength)+"...";
			  			}
			  					
			  		}
			  		else
			  		{
			  			tempString = item.name;
			  		}
			  		
			  		
			  		
			  		// item body ellipses						
						if (ContextHandler.includeItemBody == 
							"true")
						{
							// The same truncation is applied to the body, with maxItemBodyLength
							// as the limit.
							if(item.body.Length >
							   ContextHandler.maxItemBodyLength &&
					ContextHandler.maxItemBodyLength > 0)
			  		{
			  			
			  			if (ContextHandler.maxItemBodyLength == 0)
			  			{
			  				if (item.body.Length > itemBoxTextCapacity)
			  				{
			  				tempString2 = item.body.Substring(0,itemBoxTextCapacity)+"...";
			  				}
			  			}
			  			else
			  			{
			  				tempString2 = item.body.Substring(0,ContextHandler.maxItemBodyLength)+"...";
			  			}
			  					
			  		}
			  		else
			  		{
			  			tempString2 = item.body;
			  		}			  		
							
						}
			  		
			  		// item background
		  		if (ContextHandler.itemBackgroundImage != null)
	  			{
  					// Background and border start at x = -1 so their left edge falls just outside
  					// the bitmap.
  					g.DrawImage(ContextHandler.itemBackgroundImage,-1,ny);
  				}

 					// draw the border where appropriate...
 					if (ContextHandler.rowBorderColor != "")
 					{
						// The border is only drawn when a row border colour is configured.
						g.DrawRectangle(borderPen,new Rectangle(-1,ny,width+1,itemHeight));
				} 					
				
 							// icon
							if (ContextHandler.hideItemIcons == 
								"false")
							{
								// Files are matched first by lower-case name without extension,
								// then by lower-case type name; a missing key yields null from the
								// Hashtable, DrawImage throws, and the default icon is drawn
								// instead.
								try
								{
								if (item.container != true)
								{
									try
									{

										checkIt = item.nameWoExt.ToLower(); 
										
										// check for a file name first(beats extension)
										if (ContextHandler.iconList.Contains(checkIt) == true)
										{
											g.DrawImage((Image)ContextHandler.iconList[checkIt],iconShiftX,iconShiftY);
										}
										else
										{
											// check for an extension next
											g.DrawImage((Image)ContextHandler.iconList[item.objectTypeName.ToLower()],iconShiftX,iconShiftY);
										}
									}
									catch
									{
										// fall back to the default item icon image
										g.DrawImage(ContextHandler.defaultImage,iconShiftX,iconShiftY);
									}
				
								}
								else
								{
										// Folders look up "folder." plus the lower-case name, else
										// use containerImage when a default container icon name is
										// configured.
										checkIt = item.name.ToLower(); 
										
										// check for a folder name first
										if (ContextHandler.iconList.Contains("folder."+checkIt) == true)
										{
											g.DrawImage((Image)ContextHandler.iconList["folder."+checkIt],iconShiftX,iconShiftY);
										}
										else
										{ 
											if (ContextHandler.defaultContainerIconName.Trim() != "")
										{
											// default container icon next
											g.DrawImage(ContextHandler.containerImage,iconShiftX,iconShiftY);
										}
									}
									
									}
								}
								
								catch
								{
									// Any other failure draws the default image, but only when a
									// default item icon name is set.
									if (ContextHandler.defaultItemIconName.Trim() != "")
									{
								
										g.DrawImage(ContextHandler.defaultImage,iconShiftX,iconShiftY);
										
									}
								}
						
							}
				
					// hide an item name			 
			if (ContextHandler.hideItemName != "true")
			{
							// The name box is width minus the right margin wide and one row high,
							// offset by the name margins.
							g.DrawString(tempString,itemNameFont,
                             itemTextBrush,
                             new RectangleF(
                             nameShiftX,
                             nameShiftY,
                             width - ContextHandler.itemMarginRight,
                             itemHeight));
			}				
							// item body
							if (ContextHandler.
								includeItemBody == "true")
							{
								// The body uses its own left and top margins; NoClip lets text
								// that overflows the box still be drawn.
								g.DrawString(
								tempString2,
                                itemBodyFont,
                                itemBodyTextBrush,
							
								new RectangleF(
  								ContextHandler.itemBodyTextMarginLeft,
                                ContextHandler.itemBodyTextMarginTop+ny,
                                width - ContextHandler.itemMarginRight,
                                itemHeight),sFormat);
							} 
							
				// Rows are stacked with no gap, so row i starts at i * itemHeight.
				ny += itemHeight;
			} 
			
				borderPen.Dispose();
		  		itemTextBrush.Dispose();
		  		dummyPen.Dispose();
		  		itemBodyTextBrush.Dispose();
					itemBodyFont.Dispose();
		  		itemNameFont.Dispose();
		  		itemBackgroundBrush.Dispose();
		  		panelBackgroundImageBrush.Dispose();
		  		itemBackgroundBrush.Dispose();
		  		sFormat.Dispose();
		  		g.Dispose();
		  		// Every rebuild resets the selection to the first row; with rows present, the
		  		// selection bitmap is redrawn and Program is notified of item 0.
		  		selection = 0;
		  		
		  		if (gcount > 0)
		  		{
						RenderSelection();
						Program.onListItemSelect((GItem)gItems[selection]);
						currentSelectionObject = (GItem)gItems[selection];
		  		}
				}
				catch (System.Exception e)
				{
					System.GC.Collect();
					Program.writeErrorState("",e,"");
					if (ContextHandler.onError != "")
					{
						Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onError);						
					}
					theBitmap.Save("list.png",System.Drawing.Imaging.ImageFormat.Png);
				}
		  	
			}
		  	catch{
			}
		  // Runs even when drawing failed, so listItemCount follows gItems in every case.
		  listItemCount = gItems.Count;
		}
		
		/// <summary>
		/// Hit-tests oldY: (130 - 40 top bar + 0 scroll - 10 list y) / 40 = row 2. Outside the list
		/// it re-sends the previous currentSelectionObject, which may be null.
		/// </summary>
		public void MouseDoubleClick()
		{
			selection = (oldY - ContextHandler.topBarHeight + slidingY - y)/(itemHeight);
	  		if (selection >= 0 && selection < gItems.Count)
	  		{
	  			currentSelectionObject = (GItem)gItems[selection];
		Program.onListItemSelect(currentSelectionObject);
	  		}
	  		else
	  		{
		  			
	  		Program.onListItemSelect(currentSelectionObject);
    		}
		}
		/// <summary>
		/// Runs the configured sweep-right script when one is set; the event and coordinates are
		/// not passed on.
		/// </summary>
		public void onSweepRight(System.Windows.Forms.MouseEventArgs e, int startX, int endX)
		{
			if (ContextHandler.onSweepRight != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onSweepRight);
			}
		}
		/// <summary>
		/// Runs the configured sweep-left script when one is set; the event and coordinates are not
		/// passed on.
		/// </summary>
		public void onSweepLeft(System.Windows.Forms.MouseEventArgs e, int startX, int endX)
		{
			if (ContextHandler.onSweepLeft != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onSweepLeft);
			}
		}
		/// <summary>
		/// Does nothing when selection lies outside the list; otherwise runs the tap-and-hold
		/// script if one is configured.
		/// </summary>
		public void onTapAndHold(System.Windows.Forms.MouseEventArgs e)
		{
			if (selection >= gItems.Count || selection < 0)
			{
				return;
			}

			if (ContextHandler.onTapAndHold != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine,ContextHandler.onTapAndHold);
			}
			
		}
		
		
		public void onSweepUp(System.Windows.Forms.MouseEventArgs e, int startY, int endY)
		{

		}
		public void onSweepDown(System.Windows.Forms.MouseEventArgs e, int startY, int endY)
		{
		}		
		/// <summary>
		/// Handles release: tap-and-hold when there was no movement, a horizontal sweep when dragX
		/// was set, then drops slow fling speeds and ends the drag.
		/// </summary>
		public bool MouseUp(MouseEventArgs e)
		{
			// tap and hold event.
			// fired if mouse up is not the result of a swipe and if 
			// the down time is exceeded.
 			
			System.TimeSpan diffTime;
			System.DateTime nowTime;
			
			if (sweeping == false && dragX == false && drag == false)
			{
				nowTime = System.DateTime.Now;
				diffTime = nowTime.Subtract(clickTime);
				
				// Seconds is the seconds component of the span, not the total; with tapAndHoldTime
				// 1, a hold of 1.0 to 1.99 s fires and 2 s or more does not.
				if (
					(diffTime.Seconds >= tapAndHoldTime) 
					&& ( diffTime.Seconds < (tapAndHoldTime*2) )
					)
				{
					// Layout is suspended around the script call; a tap-and-hold return skips the
					// sweep and velocity handling below.
					parentContainer.SuspendLayout();
					onTapAndHold(e);
					parentContainer.ResumeLayout();

					return true;
				}
			}
			if (dragX == true)
			{
				sweepXEnd = e.X;
				sweepXAmount = sweepXStart - sweepXEnd;
				// get the absolute value of the amount
				sweepXAmount = (sweepXAmount < 0) ? 
						(-sweepXAmount) : sweepXAmount;
				// A sweep must cover half the screen width: on a 240-pixel screen, moving from 200
				// to 50 covers 150 >= 120 and ends left of its start, so it is a left sweep.
				sweepXMin = screenX * 0.5;
								
				sweeping = false;
				dragX = false;
				
				if (sweepXAmount >= sweepXMin)
				{
					if (sweepXEnd < sweepXStart)
					{
						onSweepLeft(e,sweepXStart,sweepXEnd);
					}
					else
					{
						onSweepRight(e,sweepXStart,sweepXEnd);
					}
				}
				
				// after processing events zero whichever start was initialised...
				sweepXEnd = 0;
				sweepXStart = 0;
				// zero amount
				sweepXAmount = 0;
			}
			// Speeds whose size is below listMinReleaseSpeed stop: with a minimum of 4, 3 becomes
			// 0, -3 > -4 also becomes 0, and -5 is kept.
			if (veloc < 0)
			{
				veloc = veloc > listMinReleaseSpeedInv ? 0 : veloc;
			}
			else
			{
				veloc = veloc < listMinReleaseSpeed ? 0 : veloc;
			}
			// no scrolling when the items fit in view
			if (ValidYArea > totalItemHeight)
			{
				slidingY = 0;
			}
			// Clearing drag lets the next MouseDown select a row again, provided veloc is also 0.
			drag = false;
			
			return true;
		}
		/// <summary>
		/// Records the press position and time; while a fling or drag is in progress the press only
		/// stops the list (veloc = 0) without changing the selection.
		/// </summary>
		public bool MouseDown(MouseEventArgs e)
		{
		 	// get the abs value of the y coordinate
			oldX = e.X;
			oldY = e.Y;
			
			// Absolute start coordinates against which MouseMove measures travel.
			oldPosY = (oldY > 0) ? (oldY) : (-oldY);
			oldPosX = (oldX > 0) ? (oldX) : (-oldX);

			// record the x coordinate for non scroll drags.
			// starting point
			sweepXStart = e.X;

		clickTime = System.DateTime.Now;
			if (!drag && veloc == 0)
	  		{
		  		if (slidingY < 0)
		  		{
		  			slidingY = 0;
		  		}
		  		// Screen-relative row index that ignores the top bar and list y offset; Render
		  		// only checks it is not negative.
		  		select = (e.Y+slidingY) / itemHeight;
			  	oldSelection = selection;
			  	
			  	int adjustedY = 0;
			  	
			  	try
			  	{
			  		adjustedY = e.Y - ContextHandler.topBarHeight;
			  	}
			  	catch
			  	{
			  		adjustedY = e.Y;
			  	}
			  	// Same formula as MouseDoubleClick, e.g. (130 - 40 + 0 - 10) / 40 = row 2.
			  	selection = (adjustedY + slidingY - y) / itemHeight;
			  	
			  	// An index past either end makes ArrayList throw, which leaves
			  	// currentSelectionObject null.
			  	try
			  	{
			  		currentSelectionObject = (GItem)gItems[selection];
			  					  		
			  	}
			  	catch
			  	{
			  						
			  		currentSelectionObject = null;
			  					  		
			  	}
			 	// An index past the end passes this test, but indexing gItems throws and the empty
			 	// catch swallows it, so Program is not notified.
			 	if (selection >= 0 && ContextHandler.disableSelection == "false")
			 	{
				 	try
				 	{
			 			Program.onListItemSelect((GItem)gItems[selection]);

				 	}catch{
				 	}
			 	}
			  	else
			  	{
			  		Program.writeAppState("");
			  	}
			  	
		  	}
		  
		  	// Always cleared, so a press also stops any fling in progress.
		  	veloc = 0;

			return true;
		}
		/// <summary>
		/// Scrolls the list while the left button is held, records speed, and marks horizontal
		/// intent in dragX for MouseUp's sweep check.
		/// </summary>
		public void MouseMove(MouseEventArgs e)
		{
	
			int drgY,velTemp,tempX;
			// to distinguish between up and down
			bool drgYNeg = false;
		  	
			// When everything fits or scrolling is off, any move, pressed or not, sets dragX and
			// pins the list, so MouseUp treats the release as a possible sweep.
			if (
			(ValidYArea > totalItemHeight) || ContextHandler.disableScrolling == "true"
			)
			{
				// prevent all scrolling of any kind...
				dragX = true;
				veloc = 0;
				slidingY = 0;
			}
			
			else if (e.Button == MouseButtons.Left)
			{
				// Until sweeping is set, moves under one row of vertical travel scroll nothing
				// while rows are shorter than half the list's height; over 5 pixels of horizontal
				// travel sets dragX.
				if (sweeping == false)
				{
				// NB: abs X position
				tempX = (e.X > 0) ? e.X : (-e.X);
				
				// abs
				drgY = (e.Y > 0) ? e.Y : (-e.Y);
				
				// NB: abs, solves "attempt to negate an unsigned operation" error 
				int drgYAmount = (oldPosY - drgY) > 0 ? (oldPosY - drgY) : (-(oldPosY - drgY));
		drgYNeg = ((oldPosY - drgY) > 0) ? false : true ;

				int xTempAbsAmount = oldPosX - tempX > 0 ? oldPosX - tempX : -(oldPosX - tempX);
				
				if (drgYAmount < itemHeight &&  itemHeight < (height/2) )
				{
					if (xTempAbsAmount > 5)
	  			{
	  				// prevent overly sensive 'drags'
	  				dragX = true;
	  			}
	  			
					veloc = 0;
					sweeping = false;
					return;
	  		}
	  		
	  		else
	  		{
	  			if (xTempAbsAmount > 5)
	  			{
	  				// prevent overly sensive 'drags'
	  				dragX = true;
	  				
	  			}
	  		
	  		}	 
				
				if (drgYNeg == true)
   {
   	 	drgY -= drgYAmount;
   }
   else
   {
   	 	drgY += drgYAmount;
    
   }
	  		
					// Once vertical travel reaches a row, the gesture counts as a scroll and later
					// moves skip the threshold check.
					sweeping = true;
				}
				  		
				// Dividing by 2 then multiplying by 2 rounds odd deltas toward zero: a 7-pixel
				// move scrolls 6.
				velTemp = (oldY - e.Y) / 2;

				slidingY += velTemp*2;
				
	  		if (slidingY < 0) slidingY = 0;
	  		// The upper limit leaves three extra rows: 20 rows of 40 in a 300-pixel list give 800
	  		// + 120 - 300 = 620.
	  		if (slidingY > (totalItemHeight+(itemHeight*3)) - height) slidingY = (totalItemHeight+(itemHeight*3)) - height;
	  		
	  		// reset for veloc calcs
	  		oldX = e.X;
	  		oldY = e.Y;
	  		
	  		// Speed is capped, then speeds below the release minimum are zeroed so small jitters
	  		// don't start a fling.
	  		veloc = CapVeloc(velTemp);
	  		if (veloc < 0)
	  		{
	  			veloc = veloc > listMinReleaseSpeedInv ? 0 : veloc;
	  		}
	  		else
	  		{
	  			veloc = veloc < listMinReleaseSpeed ? 0 : veloc;
	  		}
	  		drag = true;
	  	}
		}
		/// <summary>
		/// Values beyond ±15 jump to ±listMaxSpeed; x - x - x gives -x, so with a maximum of 20,
		/// -16 becomes -20 while 15 and -15 pass through unchanged.
		/// </summary>
		public int CapVeloc(int v)
		{
			if (v < -15) return (listMaxSpeed-listMaxSpeed-listMaxSpeed);
			else if (v > 15) return listMaxSpeed;
			return v;
		}
		/// <summary>
		/// Applies one frame of fling movement and returns true while the list is still moving so
		/// the caller can redraw.
		/// </summary>
		public bool ScreenUpdateTick()
		{

			slidingY += veloc;
			// The upper clamp runs before the lower one, so when rows plus chrome are shorter than
			// the list the negative bound is overridden and slidingY ends at 0.
			if (slidingY > totalItemHeight+parentContainer.ChromeHeight - height) slidingY = totalItemHeight+parentContainer.ChromeHeight - height;
			if (slidingY < 0) slidingY = 0;
			if (veloc != 0) return true;
			return false;
		}
		/// <summary>
		/// Moves veloc one step toward zero per call, so a speed of 5 stops after 5 calls; the
		/// return value is false in every case.
		/// </summary>
		public bool VelocUpdateTick()
		{
			if (veloc == 0)
			{
			
				return false;
			}
			else
			{
				if (veloc < 0) veloc++;
				if (veloc > 0) veloc--;
				return false;
			}
		}
		
		/// <summary>
		/// Draws the selected row into selectionBitmap using the selected text colour; it does
		/// nothing when selection is disabled or no selection image name is configured.
		/// </summary>
		public void RenderSelection()
		{
			if ( ContextHandler.disableSelection == "true" || ContextHandler.itemSelectImageName.Trim() == "")
			{
				return;
			}

			Font itemNameFont,itemBodyFont;
			
			SolidBrush itemNameBrush,itemBodyTextBrush;
			Pen borderPen = new Pen(ContextHandler.borderColorObject);

			itemBodyTextBrush = new SolidBrush(ContextHandler.itemBodyTextColorObject);

			itemBodyFont = new Font(ContextHandler.itemBodyFontFamily,
		  		     		 ContextHandler.itemBodyFontSize, 
					         ContextHandler.itemBodyFontWeightObject);
			
			
          	StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
          	
          		string tempString = "";
				string tempString2 = "";
				// An empty item is kept when the bounds test below fails, leaving the name text
				// empty.
				GItem selectedItem =(new GItem("",""));
				Graphics g = Graphics.FromImage(selectionBitmap);
				g.Clear(ContextHandler.panelBackgroundColorObject);
				int gcount = this.gItems.Count;
				
				// don't do it if the sel is out of bounds
				if ((selection < 0 || (selection-1) > gcount) &&
					ContextHandler.hideBackItem != "true")
				{
				}
	  			else
				{
					try
		  			{
					// If selection can't be indexed, item 1 is tried; if that fails too, the
					// resources are disposed and the cleared bitmap is kept.
					selectedItem = (GItem)(this.gItems[selection]);
		  					}
		  					catch
		  						{
		  							try
		  							{
		  					selectedItem = (GItem)(this.gItems[1]);
		  							}
		  							catch
		  							{
		  								borderPen.Dispose();
		  								itemBodyTextBrush.Dispose();
		  								itemBodyFont.Dispose();
		  								sf.Dispose();
		  								g.Dispose();
		  								return;
		  							}
		  							
		  						}
		  					// item name ellipses
				  		if(selectedItem.name.Length >
				  		   ContextHandler.maxItemNameLength  && 
				  		   	ContextHandler.maxItemNameLength > 0)
				  		{
				  			
				  			if (ContextHandler.maxItemNameLength == 0)
				  			{
				  				if (selectedItem.name.Length > itemBoxTextCapacity)
				  				{
				  				tempString = selectedItem.name.Substring(0,itemBoxTextCapacity)+"...";
				  				}
				  			}
				  			else
				  			{
				  				tempString = selectedItem.name.Substring(0,ContextHandler.maxItemNameLength)+"...";
				  			}
				  					
				  		}
				  		else
				  		{
				  			tempString = selectedItem.name;
				  		}
				}
				  		
				  		
				  		
				  		// item body ellipses						
							if (ContextHandler.includeItemBody == 
								"true")
							{
								if(selectedItem.body.Length >
								   ContextHandler.maxItemBodyLength  && 
						ContextHandler.maxItemBodyLength > 0)
				  		{
				  			
				  			if (ContextHandler.maxItemBodyLength == 0)
				  			{
				  				if (selectedItem.name.Length > itemBoxTextCapacity)
				  				{
				  				tempString2 = selectedItem.body.Substring(0,itemBoxTextCapacity)+"...";
				  				}
				  			}
				  			else
				  			{
				  				tempString2 = selectedItem.body.Substring(0,ContextHandler.maxItemBodyLength)+"...";
				  			}
				  					
				  		}
				  		else
				  		{
				  			tempString2 = selectedItem.body;
				  		}			  		
								
							}


// draw the middle layer system image...
		if (ContextHandler.itemSelectImage != null)
	  			{
		
 					// The selection image is drawn at the bitmap's origin, beneath the text.
 					g.DrawImage(ContextHandler.itemSelectImage,0,0);
  				}
				
				  itemNameFont = new Font(ContextHandler.itemFontFamily,
				  		          ContextHandler.itemFontSize, 
				  		          ContextHandler.itemFontWeight);

			  		itemNameBrush = new SolidBrush(ContextHandler.itemSelectedTextColorObject);
			  		// Text boxes are as wide as the screen, not the list.
			  		int sXImg = Program.screenX;
						
							 // hide an item name		 
			if (ContextHandler.hideItemName != "true")
			{
								g.DrawString(tempString,itemNameFont,
                             itemNameBrush,
                             new RectangleF(
                             ContextHandler.itemNameMarginLeft,
                             ContextHandler.itemNameMarginTop,
                             sXImg,
                             itemHeight));
			}				
							// item body
							if (ContextHandler.
								includeItemBody == "true")
							{
								g.DrawString(
								tempString2,
                                itemBodyFont,
                                itemBodyTextBrush,
							
								new RectangleF(
  								ContextHandler.itemBodyTextMarginLeft,
                                ContextHandler.itemBodyTextMarginTop,
                                sXImg,
                                itemHeight),sf);
							} 
							
				itemNameFont.Dispose();
				itemNameBrush.Dispose();
				borderPen.Dispose();
				itemBodyTextBrush.Dispose();
				itemBodyFont.Dispose();
				sf.Dispose();
				
				g.Dispose();
		}
				
				
		/// <summary>
		/// Selects by index, scrolls to keep it near the middle, notifies Program and repaints;
		/// indices equal to the current selection or outside the list are ignored.
		/// </summary>
		public void selectItem(int itemIndex)
		{
			if (itemIndex == selection || itemIndex < 0 ||
			itemIndex >= gItems.Count)
			{
				return;
			}
			// public interface to select item, overloadable
			int oldSel= this.selection;
			int oldPosY = itemHeight * selection;
			int newPosY = itemHeight * itemIndex;
			// With 7 rows in view, 3 rows on each side of the middle are kept.
			int centeredItemsCount = itemsInView / 2;
			// abs value
			centeredItemsCount = System.Math.Abs(centeredItemsCount);
			
			GItem selectedItem = (GItem)gItems[itemIndex];
			
		 	// if we are checking a position between             
		 	// the top (off screen) and the center position                  
		 	// we want to keep it non centered
		 	// we create bounds here.
		 	bool negativeBound = ( itemIndex <= (centeredItemsCount - 1) );
		 	// Items within centeredItemsCount of either end don't centre: the top ones reset
		 	// slidingY to 0, the bottom ones leave it unchanged.
		 	bool positiveBound = ( itemIndex >= (listItemCount - centeredItemsCount) );
		 	bool insideBounds = (!negativeBound && !positiveBound);
		 	
			selection = itemIndex;
						// For 3 centred rows of 40 pixels this is 80, so item 5 at YPos 200 gives
						// slidingY 120 and sits 80 pixels below the top; YPos comes from the last
						// PreRender.
						int yShrinkOffsetOffset = (centeredItemsCount * itemHeight) - itemHeight;
			
							
			// compare old selection to new selection
			if  (itemIndex > oldSel)
			{
				// we are probably moving 1 down.
				if (insideBounds)
				{
					slidingY =  selectedItem.YPos - yShrinkOffsetOffset;
				}
			}
			else
			{
				// moving one up 
				if (insideBounds)
				{
					slidingY =  selectedItem.YPos - yShrinkOffsetOffset;
				}
			}
			
			if (negativeBound)
			{
				slidingY = 0;
			}
			
			// update ui
			currentSelectionObject = selectedItem;
			// call scripts 
			Program.onListItemSelect(selectedItem);
						
			
			// render it 
			parentContainer.Refresh();
		}
		/// <summary>
		/// At the first row this asks for -1, which selectItem ignores.
		/// </summary>
		public void selectPreviousItem()
		{
			selectItem(selection-1);
		}
		/// <summary>
		/// At the last row this asks for Count, which selectItem ignores.
		/// </summary>
		public void selectNextItem()
		{
			selectItem(selection+1);
		}
		
		/// <summary>
		/// Copies the visible slice of theBitmap into the list's rectangle, then redraws and
		/// alpha-blends the selection row at its scrolled position.
		/// </summary>
		public void Render(Graphics g)
		{
			int selPosY = 0;
			  				// no scroll
 			int tempSlidingY = slidingY;
			  				
			  // When all rows fit, the copy starts at the top of the bitmap whatever slidingY
			  // holds.
			  if (totalItemHeight < height)
			  {
			  	tempSlidingY = 0;	
			  } 
			  g.Clear(ContextHandler.panelBackgroundColorObject);
				g.Clip = new Region(new Rectangle(x,y, width, height));
				
	  			g.DrawImage(theBitmap, 
  				new Rectangle(x, y, width, height), // dest 
  				new Rectangle(0, tempSlidingY, width, height), // src 
  				GraphicsUnit.Pixel);
				// Row top on screen: list y 10, row 3 of 40 pixels, scrolled 60 gives 10 + 120 -
				// 60 = 70; this uses slidingY, not tempSlidingY.
				selPosY = y + ((itemHeight * (selection)) - slidingY);
  			
  			RenderSelection();
  			if (select >= 0 && selPosY <= height && 
  				selection < gItems.Count &&
  				ContextHandler.disableSelection != "true"
  				)
  			{
	  			Program.DrawAlpha(g, selectionBitmap,ContextHandler.selectImageAlphaLevel, 0, selPosY);	  			
  			}
		}
		/// <summary>
		/// Draws the selection only when selection changed since the last press, placed one row
		/// plus one pixel below selPosY and scaled to itemHeight - 1 pixels high.
		/// </summary>
		public void Render(Graphics g,int xpos,int ypos)
		{
			// deprecated method, arguments are ignored
		  	int selPosY = 0;
		  	g.Clear(ContextHandler.panelBackgroundColorObject);
				g.Clip = new Region(new Rectangle(x,y, width, height));
				
	  			// only render what we need...
	  			g.DrawImage(theBitmap, new Rectangle(x, y, width, height), // dest
  				new Rectangle(0, slidingY, width, height), // src
  				GraphicsUnit.Pixel);
  				
	  			selPosY = y +((itemHeight*(selection))-slidingY);

	  			if (selection != oldSelection && selection < gItems.Count)
	  			{
	  				// make sure its not drawing with an outside item selected
	  				RenderSelection();	  			
	  			}
	  			
	  			if (select >= 0 && selPosY <= height && selection < gItems.Count)
	  			{

	  				g.DrawImage(selectionBitmap, new Rectangle(0, selPosY+(itemHeight+1), width, itemHeight-1), 
  					new Rectangle(0, 0, width, itemHeight), GraphicsUnit.Pixel);
	  			}
		}
		
		 /// <summary>
		 /// Lower-cases the key and keeps the first position for it: "Readme" at 2 then "README" at
		 /// 5 leaves 2; empty keys and negative positions are skipped.
		 /// </summary>
		 public void addToItemTypeIndex(string key,int pos)
		 {
		 	
		 	// don't add empty keys
		 	
		 	if (key == "" || pos < 0)
		 	{
		 		return;
		 	}
		 	
		 	key = key.ToLower();
		 	
			if (!this.itemTypeIndex.Contains(key))
			{
				this.itemTypeIndex.Add(key,pos);

			}

			return;

		 }
		 
		 /// <summary>
		 /// Delegates to the parent pane, which loads the new directory.
		 /// </summary>
		 public void changeDirectory(string path)
		 {
		 
		 	this.parentContainer.changeDirectory(path);
		 }
		 
		 /** 
		  * Removes the items physically from the list.
		  */
		 public bool EmptyList()
		 {
		 	// Selection, slidingY and theBitmap are left as they are until PreRender runs again.
		 	this.gItems.Clear();
		 	this.gItems.TrimToSize();
		 	this.currentSelectionObject = null;
		 	return true;
		 }
		/// <summary>
		/// Reloads the parent's current directory; any exception is caught and reported as false.
		/// </summary>
		public bool Refresh()
		{
			try
			{
			 
			 	this.parentContainer.changeDirectory(this.parentContainer.currentDirectoryPath);
			 	return true;
			}
			catch
			{
				return false;
			}
		}
		 public void DrawOnList()
		 {
		 }
		 
		 
	}
	
}
