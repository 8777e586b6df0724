/*
 * Keeps a list of KItem records, draws them all once into a tall offscreen bitmap and shows a
 * scrolling window of it. PreRender must run after items are added and before painting: it sizes
 * that bitmap from the item count, draws each row's background, icon and text, and selects the
 * first item. Render copies the rows visible at slidingY and overlays a single-row selection image
 * built by RenderSelection. MouseDown, MouseMove and MouseUp turn pointer input into a selected
 * row, a vertical drag with a velocity, or a horizontal sweep or tap-and-hold; ScreenUpdateTick
 * then coasts slidingY by that velocity.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using GSlide;

namespace Scroller
{
	/////////////////////////////////////////////////////////////////////
	// KList
	// Contains entries for directory lists and has the ability to 
	// render them and scroll them around and allow for selection
	//
	/////////////////////////////////////////////////////////////////////
	public class KList
	{
		// runtime vars
		private int width = 0;
		private int height = 0;
		private int x = 0;
		private int y = 0;
		/// <summary>
		/// oldX and oldY hold the pointer position from the last MouseDown or MouseMove; MouseMove
		/// derives veloc from the change in y, and MouseDoubleClick maps oldY back to a row.
		/// </summary>
		private int oldX = 0;
		private int oldY = 0;
		/// <summary>
		/// Selection index from before the latest MouseDown; the three-argument Render rebuilds the
		/// selection bitmap only when selection differs from it.
		/// </summary>
		private int oldSelection = 0;
		
		/// <summary>
		/// Offscreen image with every row stacked vertically; PreRender replaces it and Render
		/// copies a height-tall window from it starting at slidingY.
		/// </summary>
		public Bitmap theBitmap;
		private Bitmap iconBitmap;
		/// <summary>
		/// Single-row image redrawn by RenderSelection and drawn over the selected row.
		/// </summary>
		private Bitmap selectionBitmap;

		/// <summary>
		/// Set by PreRender to item count times itemHeight, counting an empty list as one row; it
		/// bounds slidingY and decides whether scrolling is allowed.
		/// </summary>
		private int totalItemHeight = 0; // height of all items added together
		/// <summary>
		/// Magnitude that CapVeloc returns for fast moves.
		/// </summary>
		private int listMaxSpeed = 0;
		/// <summary>
		/// Speeds whose magnitude is below this are zeroed on release; listMinReleaseSpeedInv holds
		/// its negative for the check on negative speeds.
		/// </summary>
		private int listMinReleaseSpeed = 0;
		private int listMinReleaseSpeedInv = 0;
		/// <summary>
		/// sweepXStart is recorded on MouseDown and sweepXEnd on MouseUp; sweepXAmount is their
		/// absolute difference, compared with sweepXMin to decide whether a sweep happened.
		/// </summary>
		public int sweepXStart = 0;
		public int sweepXEnd = 0;
		public int sweepXAmount = 0;
		
		public int screenX = 0;
		public int screenY = 0;
		/// <summary>
		/// Fraction of screenX a horizontal drag must cover; e.g. 0.3 on a 240-pixel-wide screen
		/// gives a sweepXMin of 72.
		/// </summary>
		public double minSweepX = 0;
		public double minSweepY = 0;
		public double sweepXMin = 0; 
		/// <summary>
		/// Set by MouseMove once vertical travel from the press point reaches 30 pixels; while it
		/// is true, MouseUp does not consider tap-and-hold.
		/// </summary>
		public bool sweeping = false;

		/// <summary>
		/// Divisor in every row-from-y calculation, so it must be positive.
		/// </summary>
		private int itemHeight = 0; //sets height of individual items

		// public variables
		public int slidingY = 0; // current top position of. The Top of the rendered list
		/// <summary>
		/// Row under the pointer as computed by MouseDown, without subtracting the top bar or y;
		/// Render only checks that it is non-negative.
		/// </summary>
		public int select = 0; // is the current selection @ this moment
		/// <summary>
		/// Set by MouseDown after adjusting for the top bar and list top; it can be negative or at
		/// or past kitems.Count, so readers range-check it or catch the indexer exception.
		/// </summary>
		public int selection = 0; // index of the currently selected item
		public ArrayList kitems; // contains all itmes
		/// <summary>
		/// Pixels per tick that ScreenUpdateTick adds to slidingY; a positive value moves the view
		/// toward later items.
		/// </summary>
		public int veloc = 0; // the amount being scrolled
		public bool drag = false; // item is being scrolled
		public int rightClickArea = 0; // determines the x coord where right clicking is possible
		public int dragArea = 0; // determines the x coord where dragging is possible
		/// <summary>
		/// Set by MouseMove on more than 5 pixels of horizontal movement, or on any move when
		/// scrolling is off; MouseUp then tests the gesture as a sweep.
		/// </summary>
		public bool dragX = false; // determines if something is being dragged in the x direction
		public ScrollingPane parentContainer; // parent ScrollingPane
		public int oldPosY = 0; // last place the item was moved to
		public int oldPosX = 0;
		public KItem currentSelectionObject = null; //contains currently selected object
		/// <summary>
		/// Screen height minus two rows; when all rows fit inside it, MouseMove does not scroll and
		/// MouseUp snaps slidingY back to 0.
		/// </summary>
		public int ValidYArea = 0;
		public bool sweepingX = false; // test if sweepX has been initiated
		public DateTime clickTime; // fetches the time when you clicked the mousebutton
		/// <summary>
		/// Compared in MouseUp with the whole-seconds part of the press duration.
		/// </summary>
		public int tapAndHoldTime = ContextHandler.tapAndHoldTime; // adjust this to increase the time you can press on an item before it responds to the tap and hold event
		/// <summary>
		/// Rough number of characters that fit in one row, from boxTextCapacity.
		/// </summary>
		public int itemBoxTextCapacity;

		// Constructor - stage 1 in Object creation
		public KList(int x, int y, int width, int height, string title)
		{

			// PocketPC 
			listMinReleaseSpeed = ContextHandler.listMinReleaseSpeed;
			// Negates listMinReleaseSpeed, e.g. 3 - 6 = -3.
			listMinReleaseSpeedInv = listMinReleaseSpeed - listMinReleaseSpeed * 2;
			listMaxSpeed = ContextHandler.listMaxSpeed;
			minSweepX = ContextHandler.minSweepX;

			// get screen properties
			screenX = Program.screenX;
			screenY = Program.screenY;

			itemHeight = ContextHandler.itemHeight;

			// setup arraylist
			kitems = new ArrayList();

			// Set screen sizes of list box
			this.width = width;
			this.height = height;
			this.x = x;
			this.y = y;
			ValidYArea = screenY - itemHeight * 2;

			// rightRegionWidth is a percentage of the width: width 240 and rightRegionWidth 20
			// give 240 * 20 / 100 = 48, leaving a dragArea of 192.
			rightClickArea = this.width * ContextHandler.rightRegionWidth / 100;
			dragArea = this.width - rightClickArea;
			
			// Create Icon canvas
			iconBitmap = new Bitmap(ContextHandler.iconWidth, itemHeight);
			// Create a standard canvas of 10 x 10 , better resize this later
			theBitmap = new Bitmap(10, 10);
			
			// Create a bitmap for the selection, this will reduce workload 
			selectionBitmap = new Bitmap(width, itemHeight);

			// calc box text capacity
			itemBoxTextCapacity = 0;
			itemBoxTextCapacity = boxTextCapacity(ContextHandler.itemHeight, width, ContextHandler.fontSize);
		}

		public void initKItem(KItem item)
		{
			bool isContainer = item.container;
			string itemPath = item.path;
		}

		/// <summary>
		/// Appends without redrawing; PreRender must run afterwards so totalItemHeight and
		/// theBitmap include the new item.
		/// </summary>
		public void addItem(KItem item)
		{
			kitems.Add(item);
		}
		
		/// <summary>
		/// Estimates the characters in a row by dividing its pixel area by fontSize plus 3; e.g.
		/// height 32, width 240 and fontSize 9 give 7680 / 12 = 640.
		/// </summary>
		public int boxTextCapacity(int height, int width, int fontSize)
		{
			int letterWidth = 2;
			int lineHeight = 1;
			int boxArea = height * width;

			int capacity = boxArea / (fontSize + letterWidth + lineHeight);
			return capacity;
		}

		/// <summary>
		/// Returns stringLength / 2 using integer division, e.g. 15 gives 7.
		/// </summary>
		public int textBoundingBoxSize(int stringLength, int width, int fontSize)
		{
			int letterWidth = 2;
			int lineHeight = 1;
			int linesUsed = width / (fontSize + lineHeight);
			int size = stringLength / letterWidth;

			return size;
		}

		/// <summary>
		/// Redraws every item into a fresh theBitmap, then selects the first item, rebuilds its
		/// selection image and reports it through Program.onListItemSelect. With an empty list,
		/// kitems[0] throws after the drawing is done, and the general catch ends the method
		/// without notifying.
		/// </summary>
		public void PreRender()
		{
			// An item contains : iconBitmap Title NameOnFileSystem Date 

			int itemMarginTop = 0;
			int itemMarginLeft = 0;
			int bitmapMarginTop = 0;
			int bitmapMarginLeft = 0;
			string out_name = "";
			string out_body = "";

			// Re-read on each call so a changed row height takes effect on the next redraw.
			itemHeight = ContextHandler.itemHeight;

			// Calc exact position we need to start rendering
			int posY = 0;

			try
			{

				// need to concatinate all the items first to get max height
				kitems.TrimToSize();

				Brush setting_ItemBrush, setting_ItemShadowBrush, setting_BodyBrush;

				Pen setting_ItemBorderPen, setting_ItemShadowPen;
				
				Font setting_ItemShadowFont, setting_BodyFont;
					
				// fetch size of container before creating it
				int totalContCount = kitems.Count;
				// An empty list still reserves one row so the bitmap is never zero-sized.
				if (totalContCount <= 0){ totalContCount = 1; }

				totalItemHeight = totalContCount * itemHeight;

				// Bitmap height is the rows' total but never less than the visible height, so
				// Render's source window starts inside it; e.g. 5 rows of 32 with a height of 280
				// gives 280.
				int drawingHeight = totalItemHeight;
				if (drawingHeight<height){ drawingHeight = height; }

				theBitmap.Dispose();
				theBitmap = new Bitmap(width, drawingHeight);
				Graphics gx2 = Graphics.FromImage(theBitmap);
				
				// background
				try
				{
					// Panel background image as a tiled brush; if the brush cannot be built, for
					// example with no image loaded, the solid panel colour is used.
					setting_ItemShadowBrush = new TextureBrush(ContextHandler.panelBackgroundImage);
				}
				catch
				{
					setting_ItemShadowBrush = new SolidBrush(ContextHandler.panelBackgroundColorObject);
				}
				gx2.FillRectangle(setting_ItemShadowBrush, 0, slidingY, width, drawingHeight);
				setting_ItemShadowBrush.Dispose();
			

				// prepare settings
				try
				{
					setting_ItemBrush = new TextureBrush(ContextHandler.itemBackgroundImage);
				}
				catch
				{
					setting_ItemBrush = new SolidBrush(Color.GhostWhite);
				}
				setting_ItemBorderPen = new Pen(ContextHandler.borderColorObject);
				setting_ItemShadowBrush = new SolidBrush(ContextHandler.itemTextColorObject);
				setting_ItemShadowFont = new Font ( ContextHandler.fontFamily, (float)ContextHandler.fontSize, ContextHandler.fontWeight );
				setting_ItemShadowPen = new Pen(ContextHandler.borderColorObject);
				setting_BodyBrush = new SolidBrush(ContextHandler.itemBodyTextColorObject);
				setting_BodyFont = new Font ( ContextHandler.itemBodyFontFamily, (float)ContextHandler.itemBodyFontSize, ContextHandler.itemBodyFontWeightObject );

				// set settings for single item

				itemMarginTop = posY + ContextHandler.itemMarginTop;
				itemMarginLeft = ContextHandler.itemMarginLeft;
				bitmapMarginTop = posY + ContextHandler.iconMarginTop;
				bitmapMarginLeft = ContextHandler.iconMarginLeft;
				// NoClip lets body text draw past its layout rectangle.
				StringFormat sf = new StringFormat ( StringFormatFlags.NoClip );
				// Rows are stacked at posY, which grows by itemHeight per item, so item i starts
				// at i * itemHeight in the bitmap.
				foreach ( KItem item in kitems )
				{
					out_name = "";
					out_body = "";
					itemMarginTop = posY + ContextHandler.itemMarginTop;
					itemMarginLeft = ContextHandler.itemMarginLeft;
					bitmapMarginTop = posY + ContextHandler.iconMarginTop;
					bitmapMarginLeft = ContextHandler.iconMarginLeft;
					int setting_ItemShadowHeight = itemHeight;

					item.YPos = posY;
					item.XPos = bitmapMarginLeft;

					// override itemMarginLeft if icons are hidden
					if (ContextHandler.hideIcons == "true")
					{
						itemMarginLeft = ContextHandler.itemMarginLeft;
					}

					// When maxItemNameLength is positive, longer names are cut to that many
					// characters plus an ellipsis, e.g. a limit of 10 turns a 14-character name
					// into 10 characters followed by "..."; otherwise the full name is used.
					if (item.name.Length > ContextHandler.maxItemNameLength  && ContextHandler.maxItemNameLength > 0)
					{
						if (ContextHandler.maxItemNameLength == 0)
						{
							if (item.name.Length > itemBoxTextCapacity)
							{
								out_name = item.name.Substring(0, itemBoxTextCapacity) + "...";
							}
						}
						else
						{
							out_name = item.name.Substring(0, ContextHandler.maxItemNameLength) + "...";
						}
					}
					else
					{
						out_name = item.name;
					}
					

					// Body text follows the same truncation rule against maxItemBodyLength; when
					// bodies are not included, out_body stays empty.
					if (ContextHandler.includeItemBody == "true")
					{
						if (item.body.Length > ContextHandler.maxItemBodyLength && ContextHandler.maxItemBodyLength > 0)
						{
							if (ContextHandler.maxItemBodyLength == 0)
							{
								if (item.body.Length > itemBoxTextCapacity)
								{
									out_body = item.body.Substring(0, itemBoxTextCapacity) + "...";
								}
							}
							else
							{
								out_body = item.body.Substring(0, ContextHandler.maxItemBodyLength) + "...";
							}
						}
						else
						{
							out_body = item.body;
						}
					}
						
					// default item background
					if (ContextHandler.itemBackgroundImage != null){ gx2.DrawImage(ContextHandler.itemBackgroundImage, -1, posY); }
					// The rectangle starts at -1 and is width + 1 wide, so both side edges fall
					// outside the bitmap and only the horizontal lines between rows are visible.
					if (ContextHandler.borderColor != ""){ gx2.DrawRectangle(setting_ItemBorderPen, new Rectangle(-1, posY, width + 1, itemHeight)); }

					// A file tries iconList by its lowercase nameWoExt, then by its lowercase
					// objectTypeName; a container tries "folder." plus its lowercase name, then
					// folderImage.
					if (ContextHandler.hideIcons == "false")
					{
						// Is a container or a file
						// if file retrieve itemImage based on file extension, if none found render default
						try
						{
							if (item.container == false)
							{
								try
								{
									string extension = item.nameWoExt.ToLower();
									if (ContextHandler.iconList.Contains(extension))
									{
										gx2.DrawImage((Image)ContextHandler.iconList[extension], bitmapMarginLeft, bitmapMarginTop); 
									}
									else // object type extension 
									{
										// A missing key yields null from the Hashtable, and a null
										// objectTypeName throws on ToLower; both make this throw,
										// so the catch below draws defaultImage instead.
										gx2.DrawImage((Image)ContextHandler.iconList[item.objectTypeName.ToLower()], bitmapMarginLeft, bitmapMarginTop); 	
									}
								}
								catch
								{
									gx2.DrawImage(ContextHandler.defaultImage, bitmapMarginLeft, bitmapMarginTop); 
								}
						
							}
							else
							{
								// tries to find a folder.foldername extension in the iconlist
								// in case it doesn't find one , we enter the else clause
								string extension = item.name.ToLower();
								if (ContextHandler.iconList.Contains("folder."+extension))
								{
									gx2.DrawImage((Image)ContextHandler.iconList["folder."+extension], bitmapMarginLeft, bitmapMarginTop); 
								}
								else
								{
									if (ContextHandler.folderImageName.Trim() != "" )
									{
										gx2.DrawImage(ContextHandler.folderImage, bitmapMarginLeft, bitmapMarginTop); 
									}
								}
							}
						}
						catch
						{
							// Reached if the inner fallback itself throws or the container branch
							// fails; draws defaultImage only when a name for it is configured.
							if (ContextHandler.defaultImageName.Trim() != "")
							{
								gx2.DrawImage(ContextHandler.defaultImage, bitmapMarginLeft, bitmapMarginTop); 
							}
						}
					}
					// Name text is laid out at the item margins in a row-high rectangle 50 pixels
					// narrower than the list.
					gx2.DrawString(out_name, setting_ItemShadowFont, setting_ItemShadowBrush, new RectangleF(itemMarginLeft, itemMarginTop, width - 50, itemHeight));
					if (ContextHandler.includeItemBody == "true")
					{
						gx2.DrawString(out_body, setting_BodyFont, setting_BodyBrush, new RectangleF(ContextHandler.itemBodyTextMarginLeft, posY + ContextHandler.itemBodyTextMarginTop, width - 50, itemHeight), sf);
					}

					// update pos for next container
					posY = posY + itemHeight;
				}

				setting_ItemBorderPen.Dispose();
				setting_ItemShadowBrush.Dispose();
				setting_ItemShadowPen.Dispose();
				setting_BodyBrush.Dispose();
				setting_BodyFont.Dispose();
				setting_ItemShadowFont.Dispose();
				setting_ItemBrush.Dispose();
				setting_ItemShadowBrush.Dispose();
				setting_ItemBrush.Dispose();
				gx2.Dispose();

				// Set to first position
				selection = 0;
				RenderSelection();

				//onListItemSelect
				Program.onListItemSelect((KItem)kitems[this.selection]);
				currentSelectionObject = (KItem)kitems[this.selection];

			}
			catch(System.OutOfMemoryException)
			{
				// Large icons or many rows can make the bitmap allocation fail; the app is shut
				// down rather than left with a partial list.
				MessageBox.Show("We have run out of memory :( \nThis is most likely caused by large icons and/or large directories. Try making smaller icons (around 32 pixels) and set the default row height to (around 32 pixels).");
				Program.ExitApplication();
			}
			catch
			{
				
			}
		}

		/// <summary>
		/// Maps the last pointer y to a row as (oldY + slidingY - y) / itemHeight, e.g. oldY 100,
		/// slidingY 64, y 20 and itemHeight 32 give row 4. C# division truncates toward zero, so a
		/// point up to one row above the list still maps to row 0, and a row outside the list
		/// re-reports currentSelectionObject if there is one (a press outside the list clears it).
		/// </summary>
		public void MouseDoubleClick()
		{
			selection = (oldY + slidingY - y) / itemHeight;
			if ( selection < 0 || selection >= kitems.Count )
			{
				if (currentSelectionObject != null) { Program.onListItemSelect(currentSelectionObject); }
			}
			else
			{
				currentSelectionObject = (KItem)kitems[selection];
				Program.onListItemSelect(currentSelectionObject);
			}
		}

		/// <summary>
		/// Only the configured action string decides what runs, through the configured script
		/// engine; an empty setting does nothing.
		/// </summary>
		public void onSweepRight(MouseEventArgs e, int startX, int endX)
		{
			if (ContextHandler.onSweepRight != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onSweepRight);
			}
		}

		/// <summary>
		/// Mirror of onSweepRight using the onSweepLeft setting.
		/// </summary>
		public void onSweepLeft(MouseEventArgs e, int startX, int endX)
		{
			if (ContextHandler.onSweepLeft != "")
			{
				Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onSweepLeft);
			}	
		}

		/// <summary>
		/// Runs the action only while selection indexes an existing item, so a press below the last
		/// row or above the list starts nothing.
		/// </summary>
		public void onTapAndHold(MouseEventArgs e)
		{
			if (selection >= kitems.Count || selection < 0)
			{
				//nop
			}
			else
			{
				if (ContextHandler.onTapAndHold != "")
				{
					Program.runActionProcess(ContextHandler.scriptEngine, ContextHandler.onTapAndHold);
				}
			}
		}

		public void onSweepUp(MouseEventArgs e, int startY, int endY)
		{	
		}

		public void onSweepDown(MouseEventArgs e, int startY, int endY)
		{	
		}

		/// <summary>
		/// Resolves the gesture in order: a press with no drag or sweep that lasted long enough
		/// becomes tap-and-hold and returns early; otherwise a horizontal drag is tested as a
		/// sweep, then small leftover speed is zeroed and dragging ends.
		/// </summary>
		public void MouseUp(MouseEventArgs e)
		{
			if (!this.sweeping && !this.dragX && !this.drag)
			{
				DateTime clickTimeEndX = DateTime.Now;
				TimeSpan ts = clickTimeEndX.Subtract(this.clickTime);
				// ts.Seconds is the seconds component only, so with tapAndHoldTime 1 a press of
				// 1.0 to 1.99 seconds qualifies, one of 2 seconds or more does not, and minutes
				// are ignored (61 seconds also gives 1).
				if (ts.Seconds >= tapAndHoldTime && ts.Seconds < tapAndHoldTime * 2)
				{
					this.parentContainer.SuspendLayout();
					this.onTapAndHold(e);
					this.parentContainer.ResumeLayout();
					return;
				}
			}

			if (this.dragX)
			{
				this.sweepXEnd = e.X;
				// The distance is made absolute; e.g. a start of 200 and an end of 50 give 150,
				// and because the end is left of the start it counts as a left sweep once 150
				// reaches sweepXMin.
				this.sweepXAmount = this.sweepXStart - this.sweepXEnd;
				this.sweepXAmount = (this.sweepXAmount < 0)? -this.sweepXAmount: this.sweepXAmount;
				this.sweepXMin = this.screenX * this.minSweepX;
				// Gesture flags are cleared before the handlers run and the sweep coordinates are
				// zeroed after them, so the next press starts fresh.
				this.sweeping = false;
				this.dragX = false;
				if (this.sweepXAmount >= this.sweepXMin)
				{

					if (this.sweepXEnd < this.sweepXStart)
					{
						this.onSweepLeft(e, this.sweepXStart, this.sweepXEnd);
					}
					else
					{
						this.onSweepRight(e, this.sweepXStart, this.sweepXEnd);
					}
				}
				this.sweepXEnd = 0;
				this.sweepXStart = 0;
				this.sweepXAmount = 0;
			}

			// Release speeds whose magnitude is under listMinReleaseSpeed stop at once; e.g. with
			// 3, a veloc of 2 or -2 becomes 0, while 5 keeps coasting.
			if (veloc<0){ veloc = (veloc > listMinReleaseSpeedInv)?0:veloc; }
			else { veloc = (veloc < listMinReleaseSpeed)?0:veloc; }
			
			// When everything fits on screen, the list snaps back to the top.
			if (ValidYArea > totalItemHeight)
			{
				slidingY = 0;
			}

			drag = false;
			clickTime.Subtract(new DateTime().AddSeconds(clickTime.Second));
		}


		///////////////////////////////////////////////////////////////////
		// When the mouse button goes down it will gram the listcontrol
		public bool MouseDown ( MouseEventArgs e )
		{
			// only cancel velocity ( X velocity for item drag, Y for scroll )
			oldX = e.X;
			oldY = e.Y;
			// Absolute start x and y; MouseMove measures horizontal and vertical travel from them.
			oldPosY = (oldY>0)?oldY:-oldY;
			oldPosX = (oldX>0)?oldX:-oldX;

			// for sweeping
			this.sweepXStart = e.X;
			// Start of the press for tap-and-hold timing in MouseUp; it is recorded even when the
			// press only stops a fling.
			this.clickTime = DateTime.Now;

			// Selection changes only when the list is at rest; a press during a fling or drag just
			// stops the scroll through veloc = 0 below.
			if (!drag && veloc == 0)
			{
				if ( slidingY < 0){ slidingY = 0; } // have the fmgr drag too

				// someone clicked on an item, we need to select it, but only if we are not dragging
				// to do that we calc what item it is and change the selection variable apropiately

				select = (e.Y + slidingY) / itemHeight;

				// if selection is different from previous selection, we initiate reSelect Event
				oldSelection = selection;

				// decrease the y offset by the height of the top bar
				int yOffset = 0;
				try
				{
					// Rows are counted from below a shown top bar's image; with the top bar hidden,
					// or if that image is not set and the access throws, the raw y is used.
					yOffset = (ContextHandler.showTopBar == "true") ? e.Y - ContextHandler.topBarImage.Height : e.Y;
				}
				catch{ yOffset = e.Y; }

				// E.g. e.Y 150, a top bar 40 high, slidingY 32, y 10 and itemHeight 32 give (110 +
				// 32 - 10) / 32 = 4.
				selection = (yOffset + slidingY - y) / itemHeight;
				
				// update currentSelectionObject, used for double mouseclicks
				try
				{
					// An index outside the list leaves currentSelectionObject null instead of
					// throwing.
					currentSelectionObject = (KItem)kitems[this.selection];
				}
				catch
				{
					currentSelectionObject = null;
				}
				// Process OnListItemSelect event
				if ( this.selection >= 0 && ContextHandler.disableSelection == "false")
				{
					try
					{
						Program.onListItemSelect((KItem)kitems[this.selection]);
					}
					catch
					{
					}
				}
				else
				{
					// empty containers cannot be selected > write empty APPSTATE to disk in order
					// to be able to recall the CURRENT APPSTATE of the WM.
					Program.writeAppState("", Program.ToXMLString());
				}
				
			}

			// Reset scroll velocity
			veloc = 0;
		
			return true;
		}
		
		/// <summary>
		/// When all rows fit or scrolling is disabled, any move counts as horizontal and the list
		/// stays at the top. Otherwise, with the left button down, vertical travel under 30 pixels
		/// from the press point does not scroll and can only set the horizontal flag; past that,
		/// sweeping is set and the list follows the pointer.
		/// </summary>
		public void MouseMove ( MouseEventArgs e )
		{
			// only enable scrolling if bitmap is bigger than visible list space.
			if(ValidYArea > totalItemHeight || ContextHandler.disableScrolling == "true")
			{
				// determine velocity
				this.dragX = true;
				veloc = 0;
				this.slidingY = 0;
			}
			else
			{

				if ( e.Button == MouseButtons.Left )
				{
					// Vertical travel is the difference between oldPosY and the absolute e.Y; e.g.
					// a press at 100 and a move to 140 gives 40, which passes the 30-pixel
					// threshold.
					int drgY = (e.Y > 0)?e.Y:-e.Y;
					int drgYAmount = (oldPosY - drgY > 0)?oldPosY - drgY: -(oldPosY - drgY);
					// Once sweeping is true, later moves skip the threshold check and scroll
					// directly.
					if (!this.sweeping)
					{
						int tempX = (e.X > 0)?e.X:-e.X;
						int xTempAbsAmount = (oldPosX - tempX > 0)?oldPosX - tempX: -(oldPosX - tempX);

						if (drgYAmount < 30)
						{
							if (xTempAbsAmount > 5)
							{
								this.dragX = true;
							}
							veloc = 0;
							this.sweeping = false;
							return;
						}
						else
						{
							// Y 
							if (xTempAbsAmount > 5)
							{
								this.dragX = true;
							}
							this.sweeping = true;
						}
					}



					// determine velocity
					veloc = (oldY - e.Y) / 2;

					// Add to visible region
					slidingY = slidingY + (veloc * 2);
					if (slidingY < 0){ slidingY = 0; }
					// slidingY is kept between 0 and totalItemHeight plus three rows minus the
					// visible height, allowing up to three empty rows below the last item.
					if (slidingY > totalItemHeight + (itemHeight*3) - height){ slidingY = totalItemHeight + (itemHeight*3) - height; }
				
					// Add to old position
					oldX = e.X;
					oldY = e.Y;
				
					// Capping happens after slidingY has moved, so the cap and the release
					// threshold only shape the coasting speed left for ScreenUpdateTick.
					veloc = CapVeloc(veloc);

					if (veloc<0){ veloc = (veloc > listMinReleaseSpeedInv)?0:veloc; }
					else { veloc = (veloc < listMinReleaseSpeed)?0:veloc; }

					// Set dragging
					drag = true;
				}
			}
			
		}
		/// <summary>
		/// Clamps to plus or minus listMaxSpeed when the magnitude exceeds 15; e.g. with
		/// listMaxSpeed 10, 20 gives 10, -20 gives -10 and 12 is returned unchanged.
		/// </summary>
		public int CapVeloc(int v)
		{
			if ( v< -15){ return listMaxSpeed - (listMaxSpeed*2); }
			if ( v> 15){ return listMaxSpeed; }
			else{ return v; }
			
		}


		// Called when Timer Object is released
		// Return True if screen needs to be updated
		public bool ScreenUpdateTick()
		{
			
			//update scrollbar
			slidingY = slidingY + veloc;
			// Same clamp as MouseMove, so coasting stops at either end of the content; veloc
			// itself is unchanged here, so the caller keeps repainting while it is non-zero.
			if (slidingY > totalItemHeight + (itemHeight*3) - height){ slidingY = totalItemHeight + (itemHeight*3) - height; }
			if (slidingY < 0){ slidingY = 0; }

			if (veloc!= 0) {return true;}
			return false;
		}

		// Called when Timer Object is released
		// Return True if screen needs to be updated
		public bool VelocUpdateTick()
		{
			// Friction step: veloc moves one unit toward zero per tick; it returns false in every
			// case.
			if ( veloc < 0 ) veloc++;
			if ( veloc > 0 ) veloc--;

			return false;
		}


		// prepare selection header
		public void RenderSelection()
		{
			// Rebuilds selectionBitmap for the current selection; it does nothing when selection
			// is disabled or no selection image is named.
			if (ContextHandler.disableSelection == "true" || ContextHandler.itemSelectImageName.Trim() == ""){ return; }

			// An item contains : iconBitmap Title NameOnFileSystem Date 

			Font setting_ItemFont, setting_ItemShadowFont, setting_BodyFont;

			SolidBrush setting_ItemBrush, setting_ItemShadowBrush, setting_BodyBrush;

			Pen setting_ItemShadowPen;
			
			setting_BodyBrush = new SolidBrush(ContextHandler.itemBodyTextColorObject);
			setting_BodyFont = new Font ( ContextHandler.itemBodyFontFamily, (float)ContextHandler.itemBodyFontSize, ContextHandler.itemBodyFontWeightObject );
				
			StringFormat sf = new StringFormat ( StringFormatFlags.NoClip );

			string out_name = "";
			string out_body = "";

			Graphics sb = Graphics.FromImage(selectionBitmap);
			// Cleared to the panel colour first so text from the previous selection does not
			// remain.
			sb.Clear(ContextHandler.panelBackgroundColorObject);

			int tn=kitems.Count;
			KItem selectedItem = new KItem("","");
			// When selection is out of range and the back item is not hidden, selectedItem stays a blank
			// KItem and the text is empty. Otherwise a failed lookup falls back to item 1; e.g.
			// with 5 items and selection 5, the range test passes, kitems[5] throws and item 1 is
			// shown.
			if ((selection < 0 || selection -1 > tn) && ContextHandler.hideBackItem != "true")
			{ 
				// can't render
			}
			else
			{
				try
				{
					selectedItem = (KItem)kitems[selection];
				}
				catch
				{
					try
					{
						selectedItem = (KItem)kitems[1];
					}
					catch
					{
						// we got an error opening the object
						sb.Dispose();
						return;
					}
				}

				string itemName = selectedItem.name;
				if (itemName.Length > ContextHandler.maxItemNameLength && ContextHandler.maxItemNameLength > 0)
				{
					if (ContextHandler.maxItemNameLength == 0)
					{
						if (itemName.Length > itemBoxTextCapacity)
						{
							out_name = itemName.Substring(0, itemBoxTextCapacity) + "...";
						}
					}
					else
					{
						out_name = itemName.Substring(0, ContextHandler.maxItemNameLength) + "...";
					}
				}
				else
				{
					out_name = itemName;
				}
			}

			// Body truncation repeats PreRender's rule, applied to selectedItem.
			if (ContextHandler.includeItemBody == "true")
			{
				if (selectedItem.body.Length > ContextHandler.maxItemBodyLength && ContextHandler.maxItemBodyLength > 0)
				{
					if (ContextHandler.maxItemBodyLength == 0)
					{
						if (selectedItem.name.Length > itemBoxTextCapacity)
						{
							out_body = selectedItem.body.Substring(0, itemBoxTextCapacity) + "...";
						}
					}
					else
					{
						out_body = selectedItem.body.Substring(0, ContextHandler.maxItemBodyLength) + "...";
					}
				}
				else
				{
					out_body = selectedItem.body;
				}
			}

			// The selection image is drawn first so the name and body text sit on top of it.
			if (ContextHandler.itemSelectImage!=null){ sb.DrawImage(ContextHandler.itemSelectImage,0,0);	}
		
			// fonts + pen + brushes etc
			setting_ItemFont = new Font ( ContextHandler.fontFamily, (float)ContextHandler.fontSize, ContextHandler.fontWeight );
			setting_ItemBrush = new SolidBrush(ContextHandler.itemSelectedTextColorObject);
			int screenX = Program.screenX;
			// Text is placed relative to the row's own origin, since selectionBitmap holds a
			// single row.
			sb.DrawString(out_name, setting_ItemFont , setting_ItemBrush, new RectangleF (ContextHandler.itemMarginLeft, ContextHandler.itemMarginTop, screenX, itemHeight));
			if (ContextHandler.includeItemBody == "true")
			{
				sb.DrawString(out_body, setting_BodyFont, setting_BodyBrush, new RectangleF( ContextHandler.itemBodyTextMarginLeft, ContextHandler.itemBodyTextMarginTop, screenX, itemHeight), sf);
			}

			setting_ItemFont.Dispose();
			setting_ItemBrush.Dispose();
			setting_BodyFont.Dispose();
			setting_BodyBrush.Dispose();
			sf.Dispose();
			sb.Dispose();
		}

		// Render is called when a repaint is required , we only blit our buffer here
		public void Render ( Graphics g )
		{
			// Full repaint: clears, copies the visible window of theBitmap, rebuilds the selection
			// image and overlays it at the selected row.
			int selectY = 0;

			g.Clear ( ContextHandler.panelBackgroundColorObject );

			// set clipping region
			
			g.Clip = new Region(new Rectangle(this.x, this.y, this.width, this.height));
			// blit the bitmap we created partially atm (is whole image at the moment)
			g.DrawImage ( theBitmap, new Rectangle(this.x,this.y,this.width,this.height), new Rectangle(0,slidingY,this.width,this.height) , GraphicsUnit.Pixel);

			// calc screenpos 
			selectY = y + (itemHeight * this.selection - this.slidingY);

			// Rebuilt on every repaint, unlike the three-argument overload, which rebuilds only
			// when the selection changed.
			RenderSelection();

			// draw selection
			if ( select >= 0 && selectY <= height && selection < kitems.Count && ContextHandler.disableSelection != "true")
			{
				// The selected row's screen y is y + itemHeight * selection - slidingY, e.g. y 20,
				// row 3, itemHeight 32 and slidingY 40 give 76; it is drawn one pixel lower and
				// one pixel shorter, leaving the row's top line uncovered.
				g.DrawImage ( selectionBitmap, new Rectangle(0 , selectY + 1, width, this.itemHeight - 1), new Rectangle(0,0,width,this.itemHeight), GraphicsUnit.Pixel);
			}
		}

		// Render is called when a repaint is required , we only blit our buffer here
		public void Render ( Graphics g , int xpos, int ypos )
		{
			// calc screenpos 
			int selectY =  y + (itemHeight * this.selection  - this.slidingY);
			g.Clear ( ContextHandler.panelBackgroundColorObject );

			// set clipping region
			g.Clip = new Region(new Rectangle(this.x, this.y, this.width, this.height));
			// blit the bitmap we created partially atm (is whole image at the moment)
			g.DrawImage ( theBitmap, new Rectangle(this.x,this.y,this.width,this.height), new Rectangle(0,this.slidingY,this.width,this.height) , GraphicsUnit.Pixel);

			// Rebuilds the selection image only when selection differs from oldSelection and is
			// below kitems.Count.
			if (this.selection != this.oldSelection)
			{
				if (this.selection < this.kitems.Count)
				{
					RenderSelection();
				}
			}


			// draw selection
			if ( select >= 0 && selectY <= height && selection < kitems.Count)
			{
				// This overload places the selection one row plus one pixel below the computed y;
				// e.g. y 20, row 3, itemHeight 32 and slidingY 40 place it at 109.
				g.DrawImage ( selectionBitmap, new Rectangle(0 , selectY + (itemHeight + 1), width, this.itemHeight - 1), new Rectangle(0,0,width,this.itemHeight), GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// Delegates to the parent ScrollingPane, so parentContainer must be set first.
		/// </summary>
		public void changeDirectory( string path )
		{
			parentContainer.changeDirectory(path);
		}

		/// <summary>
		/// Clears the items and the cached selection object but not theBitmap, totalItemHeight or
		/// selection, so PreRender is needed before the screen reflects the empty list; it always
		/// returns true.
		/// </summary>
		public bool EmptyList()
		{
			this.kitems.Clear();
			this.kitems.TrimToSize();
			this.currentSelectionObject = null;

			return true;
		}

		/// <summary>
		/// Reloads the parent's current directory; any exception, including an unset
		/// parentContainer, is reported as false.
		/// </summary>
		public bool Refresh()
		{
			try
			{
				parentContainer.changeDirectory(parentContainer.currentDirectoryPath);

				return true;

			}
			catch
			{
				return false;
			}

		}
		
	}
	// KList Ends
	//////////////////////////////


	/////////////////////////////////////////////////////////////////////
	// KItem
	// Contains information about an item that can be contained inside a KList
	//
	/////////////////////////////////////////////////////////////////////
	public class KItem
	{
		public string parentId;
		public string parentAddress;

		public string idRef;
		public string idRefAddress;
		public string childIdList;

		/// <summary>
		/// Second icon lookup key in PreRender, lowercased; it is not set by the constructor.
		/// </summary>
		public string objectTypeName;

		// Refreshable parameters
		public string validUntilDate;
		public string validUntilTime;
		public string validFromDate;
		public string validFromTime;
		
		// Manipulatable parameters
		public string body;
		// Non manipulatable parameters
		public string id;
		public string path;
		public string name;
		public string extension;
		/// <summary>
		/// First icon lookup key in PreRender for non-container items.
		/// </summary>
		public string nameWoExt;
		public bool container;
		public string description;
		public string dateCreated;
		public string dateLastUpdated;
		public string dateLastUsed;
		public string createdBy;
		public bool executable;
		public string mimeType;
		public string openWith;
		public string cmdLineArguments;
		public int fileSize;
		public int XPos;
		public int YPos;

		/// <summary>
		/// Splits name_in into nameWoExt and a lowercase extension without its leading dot, e.g.
		/// "Report.TXT" gives "Report" and "txt"; if the Path calls throw, as .NET Framework does
		/// on invalid path characters, the whole name is kept and the extension is empty.
		/// </summary>
		public KItem(string name_in, string path_in)
		{
			idRef = "";
			id = "";
			path = path_in;
			name = name_in;
			try
			{
				nameWoExt = Path.GetFileNameWithoutExtension(name_in);
                extension = Path.GetExtension(name_in);
				extension = (extension.Length>1 && extension.IndexOf(".")>=0)?extension.Substring(1):extension; // removes first '.'
				extension = extension.ToLower(); // it aint a good extension if its not low watts , i mean lowcase!
			}
			catch
			{
				nameWoExt = name_in;
				extension = "";
				extension = "";
			}
			// objectTypeName, parentAddress, idRefAddress, dateLastUsed and the valid-from and
			// valid-until fields are not set here and stay null.
			container = false;
			parentId = "";
			childIdList = "";
			body = "";
			description = "";
			dateCreated = "";
			dateLastUpdated = "";
			createdBy = "";
			executable = false;
			mimeType = "";
			openWith = "";
			cmdLineArguments = "";
			fileSize = 0;
		}

		/// <summary>
		/// Concatenates the fields into an item element in a fixed order; null strings become empty
		/// elements and the bool container is written as True or False.
		/// </summary>
		public string ToXMLString()
		{
			string ret = "";
			ret += "<item>";
			ret += "<id>" + System.Security.SecurityElement.Escape(id) + "</id>"; 
			ret += "<name>" + System.Security.SecurityElement.Escape(name) + "</name>"; 
			ret += "<body>" + System.Security.SecurityElement.Escape(body) + "</body>"; 
			ret += "<parentId>" + System.Security.SecurityElement.Escape(parentId) + "</parentId>"; 
			ret += "<idRef>" + System.Security.SecurityElement.Escape(idRef) + "</idRef>"; 
			ret += "<childIdList>" + System.Security.SecurityElement.Escape(childIdList) + "</childIdList>"; 
			ret += "<path>" + System.Security.SecurityElement.Escape(path) + "</path>"; 
			ret += "<container>" + container + "</container>"; 
			ret += "<dateCreated>" + System.Security.SecurityElement.Escape(dateCreated) + "</dateCreated>"; 
			ret += "<dateLastUpdated>" + System.Security.SecurityElement.Escape(dateLastUpdated) + "</dateLastUpdated>";
			ret += "<dateLastUsed>" + System.Security.SecurityElement.Escape(dateLastUsed) + "</dateLastUsed>";
			ret += "<objectTypeName>" + System.Security.SecurityElement.Escape(objectTypeName) + "</objectTypeName>";
			ret += "<validFromDate>" + System.Security.SecurityElement.Escape(validFromDate) + "</validFromDate>";
			ret += "<validFromTime>" + System.Security.SecurityElement.Escape(validFromTime) + "</validFromTime>";
			ret += "<validUntilDate>" + System.Security.SecurityElement.Escape(validUntilDate) + "</validUntilDate>";
			ret += "<validUntilTime>" + System.Security.SecurityElement.Escape(validUntilTime) + "</validUntilTime>";
			ret += "<posX>" + XPos + "</posX>"; 
			ret += "<posY>" + YPos + "</posY>"; 
			ret += "</item>";
			
			return ret;
		}

		/// <summary>
		/// Writes every value as a quoted string, including container and the positions, e.g.
		/// "posX":"0"; keys such as parentAdress and childList are spelled as shown.
		/// </summary>
		public string ToJSONString()
		{
			string ret = "";
			ret += "{\"item\":{";
			ret += "\"id\":\"" + GItem.EscapeJSON(id) + "\",";
			ret += "\"body\":\"" + GItem.EscapeJSON(body) + "\",";
			ret += "\"parentId\":\"" + GItem.EscapeJSON(parentId) + "\",";
			ret += "\"parentAdress\":\"" + GItem.EscapeJSON(parentAddress) + "\",";
			ret += "\"idRef\":\"" + GItem.EscapeJSON(idRef) + "\",";
			ret += "\"childList\":\"" + GItem.EscapeJSON(childIdList) + "\",";
			ret += "\"path\":\"" + GItem.EscapeJSON(path) + "\",";
			ret += "\"container\":\"" + container + "\",";
			ret += "\"dateCreated\":\"" + GItem.EscapeJSON(dateCreated) + "\",";
			ret += "\"dateLastUpdated\":\"" + GItem.EscapeJSON(dateLastUpdated) + "\",";
			ret += "\"createdBy\":\"" + GItem.EscapeJSON(createdBy) + "\",";
			ret += "\"objectTypeName\":\"" + GItem.EscapeJSON(objectTypeName) + "\",";
			ret += "\"validUntilDate\":\"" + GItem.EscapeJSON(validUntilDate) + "\",";
			ret += "\"validUntilTime\":\"" + GItem.EscapeJSON(validUntilTime) + "\",";
			ret += "\"validFromDate\":\"" + GItem.EscapeJSON(validFromDate) + "\",";
			ret += "\"validFromTime\":\"" + GItem.EscapeJSON(validFromTime) + "\",";
			ret += "\"posX\":\"" + XPos + "\",";
			ret += "\"posY\":\"" + YPos + "\"";
			ret += "}}";
			
			return ret;
		}
	}
	// KItem Ends
	//////////////////////////////
}
//namespace Ends
//////////////////////////////
