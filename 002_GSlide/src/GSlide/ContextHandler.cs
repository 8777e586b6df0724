/*
 * Holds the settings of the loaded context. Init() turns Program.contextList (element name to text of
 * context/<name>/context.xml) into the fields below, with a default for every element that is absent or
 * empty. The public reading methods take what they read as parameters, so that other programs reading
 * their own context lists in the same way can use them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace GSlide
{
	/// <summary>
	/// Static state shared by the whole program. Init must run after Program.contextList,
	/// Program.basePath and Program.context are set. It replaces every field below, so the field
	/// initializers only hold until then. Switches are kept as text, and the test that sets
	/// topBarHeight compares with "true" exactly: Setting trims but keeps letter case, so "True"
	/// does not count.
	/// </summary>
	public static class ContextHandler
	{
		// state and scripts
		public static string stateFormat = "xml";
		/// <summary>
		/// Stays "" only until Init, which falls back to a non-empty syntax string when the element
		/// is absent or blank.
		/// </summary>
		public static string stateSyntax = "";
		public static string scriptEngine = "";
		public static string scriptPath = "";
		public static string defaultScriptExt = "";
		public static string loadContextRootDir = "true";

		// event handlers: the action (script) each event runs, or "" for none
		public static string onActivate = "";
		public static string onApplicationExit = "";
		public static string onApplicationStart = "";
		public static string onClick = "";
		public static string onClickUp = "";
		public static string onContainerDoubleClick = "";
		public static string onContextLoad = "";
		public static string onDeactivate = "";
		public static string onDirectoryLoad = "";
		public static string onDoubleClick = "";
		public static string onError = "";
		public static string onLeftMenuClick = "";
		public static string onMessageClick = "";
		public static string onMessageDoubleClick = "";
		public static string onRightMenuClick = "";
		public static string onSweepLeft = "";
		public static string onSweepRight = "";
		public static string onTapAndHold = "";
		public static string onTopBarClick = "";
		public static string onTopBarDoubleClick = "";
		public static string onTopBarSweepLeft = "";
		public static string onTopBarSweepRight = "";
		public static string onTopBarTapAndHold = "";

		// window, menus, touch faces and keys
		public static string fullScreen = "true";
		public static string showBottomPanel = "true";
		public static string leftMenuLabel = "Exit";
		public static string rightMenuLabel = "Menu";
		public static string rightMenuItemsString = "";
		/// <summary>
		/// Filled by Init from the JSON text of the rightMenuItems element through
		/// Program.JSONtoHash; an empty list when that element is absent.
		/// </summary>
		public static ArrayList rightMenuItems = new ArrayList();
		public static string touchFaces = "";
		/// <summary>
		/// Key name to action text, rebuilt by Init from the keyCommands element.
		/// </summary>
		public static Hashtable keyCommandList = new Hashtable();
		public static string faceOverlayImageName = "";
		/// <summary>
		/// After Init this holds either the loaded image or a 1x1 blank bitmap, never null. The
		/// same goes for topBarImage, defaultImage, containerImage, messageBackgroundImage and
		/// pauseImageObject, all loaded with placeholder set.
		/// </summary>
		public static Bitmap faceOverlayImage;
		public static byte faceOverlayImageAlphaLevel = 128;
		/// <summary>
		/// Read with the invariant culture, so "0.25" parses the same under any locale.
		/// </summary>
		public static double minSweepX = 0.3;
		public static double minSweepY = 0.3;
		public static int tapAndHoldTime = 1;

		// top bar
		public static string showTopBar = "false";
		public static string topBarText = "";
		public static string topBarImageName = "";
		public static Bitmap topBarImage;
		/// <summary>
		/// Derived in Init from the top bar image, not read from an element of its own.
		/// </summary>
		public static int topBarHeight = 0;
		public static string topBarFontFamily = "Tahoma";
		public static int topBarFontSize = 10;
		public static FontStyle topBarFontWeightObject = FontStyle.Bold;
		public static Color topBarTextColorObject = Color.Black;
		public static int topBarTextMarginLeft = 4;
		public static int topBarTextMarginTop = 4;

		// list
		public static Color panelBackgroundColorObject = Color.White;
		public static string panelBackgroundImageName = "";
		/// <summary>
		/// Loaded without a placeholder, so null when not named or unreadable; itemBackgroundImage
		/// and itemSelectImage behave the same.
		/// </summary>
		public static Bitmap panelBackgroundImage;
		public static Bitmap itemBackgroundImage;
		public static string itemSelectImageName = "";
		public static Bitmap itemSelectImage;
		public static byte selectImageAlphaLevel = 128;
		public static string disableSelection = "false";
		public static string disableScrolling = "false";
		public static int listMaxSpeed = 30;
		public static int listMinReleaseSpeed = 2;
		public static int rightRegionWidth = 20;
		public static int rowHeight = 40;
		public static string rowBorderColor = "";
		/// <summary>
		/// Recomputed from rowBorderColor on every read, so it follows later changes to that
		/// string.
		/// </summary>
		public static Color borderColorObject { get { return Program.HexToColor(rowBorderColor); } }
		public static string hideBackItem = "false";
		public static int itemMarginRight = 4;

		// item name and body
		public static string hideItemName = "false";
		public static string itemFontFamily = "Tahoma";
		public static int itemFontSize = 10;
		public static FontStyle itemFontWeight = FontStyle.Regular;
		public static Color itemTextColorObject = Color.Black;
		public static Color itemSelectedTextColorObject = Color.Black;
		public static int itemNameMarginLeft = 40;
		public static int itemNameMarginTop = 10;
		public static int maxItemNameLength = 0;
		public static string includeItemBody = "false";
		public static string itemBodyFontFamily = "Tahoma";
		public static int itemBodyFontSize = 8;
		public static FontStyle itemBodyFontWeightObject = FontStyle.Regular;
		public static Color itemBodyTextColorObject = Color.Gray;
		public static int itemBodyTextMarginLeft = 40;
		public static int itemBodyTextMarginTop = 24;
		public static int maxItemBodyLength = 0;

		// icons
		public static string hideItemIcons = "false";
		/// <summary>
		/// "" only before Init. Init defaults it to "icons", and initIcons then rewrites it to a
		/// full folder path ending in a separator.
		/// </summary>
		public static string iconPath = "";
		/// <summary>
		/// Lower-case file name without extension mapped to its Bitmap; filled by initIcons.
		/// </summary>
		public static Hashtable iconList = new Hashtable();
		public static int iconWidth = 32;
		public static int iconMarginLeft = 4;
		public static int iconMarginTop = 4;
		public static string defaultItemIconName = "";
		public static Bitmap defaultImage;
		public static string defaultContainerIconName = "";
		public static Bitmap containerImage;

		// message box and pause image
		public static string messageDefaultText = "";
		public static string messageBackgroundImageName = "";
		public static Bitmap messageBackgroundImage;
		public static byte messageImageAlphaLevel = 192;
		public static string messageFontFamily = "Tahoma";
		public static int messageFontSize = 10;
		public static FontStyle messageFontWeightObject = FontStyle.Regular;
		public static Color messageTextColorObject = Color.Black;
		public static int messageTextMarginLeft = 10;
		public static int messageTextMarginTop = 10;
		public static string pauseImageName = "";
		public static Bitmap pauseImageObject;
		public static byte pauseImageAlphaLevel = 128;

		public static void Init()
		{
			// A null list is handled inside Setting, so every field then simply takes its default.
			Hashtable c = Program.contextList;
			string folder = ContextFolder(Program.basePath, Program.context);

			stateFormat = Setting(c, "stateFormat", "xml");
			stateSyntax = Setting(c, "stateSyntax", ",,state,[],;");
			scriptEngine = Setting(c, "scriptEngine", "");
			scriptPath = Setting(c, "scriptPath", "");
			defaultScriptExt = Setting(c, "defaultScriptExt", "");
			loadContextRootDir = Setting(c, "loadContextRootDir", "true");

			onActivate = Setting(c, "onActivate", "");
			onApplicationExit = Setting(c, "onApplicationExit", "");
			onApplicationStart = Setting(c, "onApplicationStart", "");
			onClick = Setting(c, "onClick", "");
			onClickUp = Setting(c, "onClickUp", "");
			onContainerDoubleClick = Setting(c, "onContainerDoubleClick", "");
			onContextLoad = Setting(c, "onContextLoad", "");
			onDeactivate = Setting(c, "onDeactivate", "");
			onDirectoryLoad = Setting(c, "onDirectoryLoad", "");
			onDoubleClick = Setting(c, "onDoubleClick", "");
			onError = Setting(c, "onError", "");
			onLeftMenuClick = Setting(c, "onLeftMenuClick", "");
			onMessageClick = Setting(c, "onMessageClick", "");
			onMessageDoubleClick = Setting(c, "onMessageDoubleClick", "");
			onRightMenuClick = Setting(c, "onRightMenuClick", "");
			onSweepLeft = Setting(c, "onSweepLeft", "");
			onSweepRight = Setting(c, "onSweepRight", "");
			onTapAndHold = Setting(c, "onTapAndHold", "");
			onTopBarClick = Setting(c, "onTopBarClick", "");
			onTopBarDoubleClick = Setting(c, "onTopBarDoubleClick", "");
			onTopBarSweepLeft = Setting(c, "onTopBarSweepLeft", "");
			onTopBarSweepRight = Setting(c, "onTopBarSweepRight", "");
			onTopBarTapAndHold = Setting(c, "onTopBarTapAndHold", "");

			fullScreen = Setting(c, "fullScreen", "true");
			showBottomPanel = Setting(c, "showBottomPanel", "true");
			leftMenuLabel = Setting(c, "leftMenuLabel", "Exit");
			rightMenuLabel = Setting(c, "rightMenuLabel", "Menu");
			rightMenuItemsString = Setting(c, "rightMenuItems", "");
			// An empty element gives a fresh empty list; any other text is handed to
			// Program.JSONtoHash as is.
			rightMenuItems = (rightMenuItemsString == "") ? new ArrayList() : Program.JSONtoHash(rightMenuItemsString);
			touchFaces = Setting(c, "touchFaces", "");
			// Rebuilt from scratch, so a second Init keeps no keys from an earlier context.
			keyCommandList = new Hashtable();
			string keyCommands = Setting(c, "keyCommands", "");
			if (keyCommands != "") {
				foreach (Hashtable command in Program.JSONtoHash(keyCommands)) {
					// Each entry is read as a Hashtable with key and action. A later entry with
					// the same key overwrites an earlier one, and an entry with no key is stored
					// under "".
					keyCommandList[Setting(command, "key", "")] = Setting(command, "action", "");
				}
			}
			faceOverlayImageName = Setting(c, "faceOverlayImageName", "");
			faceOverlayImage = LoadImage(folder, faceOverlayImageName, true);
			faceOverlayImageAlphaLevel = Alpha(c, "faceOverlayImageAlphaLevel", 128);
			minSweepX = Fraction(c, "minSweepX", 0.3);
			minSweepY = Fraction(c, "minSweepY", 0.3);
			tapAndHoldTime = Number(c, "tapAndHoldTime", 1);

			showTopBar = Setting(c, "showTopBar", "false");
			topBarText = Setting(c, "topBarText", "");
			topBarImageName = Setting(c, "topBarImageName", "");
			topBarImage = LoadImage(folder, topBarImageName, true);
			// Height comes from the image only when showTopBar is exactly "true" and an image is
			// named. A named image that fails to load leaves the 1x1 placeholder, giving height 1.
			// Example: "true" with a 24-pixel-high bar image gives 24; "false" gives 0 whatever
			// the image.
			topBarHeight = (showTopBar == "true" && topBarImageName != "") ? topBarImage.Height : 0;
			topBarFontFamily = Setting(c, "topBarFontFamily", "Tahoma");
			topBarFontSize = Number(c, "topBarFontSize", 10);
			topBarFontWeightObject = Weight(c, "topBarFontWeight", FontStyle.Bold);
			// Defaults are hex strings passed through Program.HexToColor just like configured
			// values.
			topBarTextColorObject = Colour(c, "topBarTextColor", "#000000");
			topBarTextMarginLeft = Number(c, "topBarTextMarginLeft", 4);
			topBarTextMarginTop = Number(c, "topBarTextMarginTop", 4);

			panelBackgroundColorObject = Colour(c, "panelBackgroundColor", "#FFFFFF");
			panelBackgroundImageName = Setting(c, "panelBackgroundImageName", "");
			panelBackgroundImage = LoadImage(folder, panelBackgroundImageName, false);
			// Only the bitmap is kept; the item background image's name is not stored in a field.
			itemBackgroundImage = LoadImage(folder, Setting(c, "itemBackgroundImageName", ""), false);
			itemSelectImageName = Setting(c, "itemSelectImageName", "");
			itemSelectImage = LoadImage(folder, itemSelectImageName, false);
			selectImageAlphaLevel = Alpha(c, "selectImageAlphaLevel", 128);
			disableSelection = Setting(c, "disableSelection", "false");
			disableScrolling = Setting(c, "disableScrolling", "false");
			listMaxSpeed = Number(c, "listMaxSpeed", 30);
			listMinReleaseSpeed = Number(c, "listMinReleaseSpeed", 2);
			rightRegionWidth = Number(c, "rightRegionWidth", 20);
			rowHeight = Number(c, "rowHeight", 40);
			rowBorderColor = Setting(c, "rowBorderColor", "");
			hideBackItem = Setting(c, "hideBackItem", "false");
			itemMarginRight = Number(c, "itemMarginRight", 4);

			hideItemName = Setting(c, "hideItemName", "false");
			itemFontFamily = Setting(c, "itemFontFamily", "Tahoma");
			itemFontSize = Number(c, "itemFontSize", 10);
			itemFontWeight = Weight(c, "itemFontWeight", FontStyle.Regular);
			itemTextColorObject = Colour(c, "itemTextColor", "#000000");
			itemSelectedTextColorObject = Colour(c, "itemSelectedTextColor", "#000000");
			itemNameMarginLeft = Number(c, "itemNameMarginLeft", 40);
			itemNameMarginTop = Number(c, "itemNameMarginTop", 10);
			maxItemNameLength = Number(c, "maxItemNameLength", 0);
			includeItemBody = Setting(c, "includeItemBody", "false");
			itemBodyFontFamily = Setting(c, "itemBodyFontFamily", "Tahoma");
			itemBodyFontSize = Number(c, "itemBodyFontSize", 8);
			itemBodyFontWeightObject = Weight(c, "itemBodyFontWeight", FontStyle.Regular);
			itemBodyTextColorObject = Colour(c, "itemBodyTextColor", "#808080");
			itemBodyTextMarginLeft = Number(c, "itemBodyTextMarginLeft", 40);
			itemBodyTextMarginTop = Number(c, "itemBodyTextMarginTop", 24);
			maxItemBodyLength = Number(c, "maxItemBodyLength", 0);

			hideItemIcons = Setting(c, "hideItemIcons", "false");
			// The default here is "icons", not the field's "", so icons come from an icons folder
			// under the context folder unless the context names another.
			iconPath = Setting(c, "iconPath", "icons");
			iconWidth = Number(c, "iconWidth", 32);
			iconMarginLeft = Number(c, "iconMarginLeft", 4);
			iconMarginTop = Number(c, "iconMarginTop", 4);
			defaultItemIconName = Setting(c, "defaultItemIconName", "");
			defaultImage = LoadImage(folder, defaultItemIconName, true);
			defaultContainerIconName = Setting(c, "defaultContainerIconName", "");
			containerImage = LoadImage(folder, defaultContainerIconName, true);
			// Must follow the iconPath assignment above, since initIcons reads and rewrites it.
			initIcons();

			messageDefaultText = Setting(c, "messageDefaultText", "");
			messageBackgroundImageName = Setting(c, "messageBackgroundImageName", "");
			messageBackgroundImage = LoadImage(folder, messageBackgroundImageName, true);
			messageImageAlphaLevel = Alpha(c, "messageImageAlphaLevel", 192);
			messageFontFamily = Setting(c, "messageFontFamily", "Tahoma");
			messageFontSize = Number(c, "messageFontSize", 10);
			messageFontWeightObject = Weight(c, "messageFontWeight", FontStyle.Regular);
			messageTextColorObject = Colour(c, "messageTextColor", "#000000");
			messageTextMarginLeft = Number(c, "messageTextMarginLeft", 10);
			messageTextMarginTop = Number(c, "messageTextMarginTop", 10);
			pauseImageName = Setting(c, "pauseImageName", "");
			pauseImageObject = LoadImage(folder, pauseImageName, true);
			pauseImageAlphaLevel = Alpha(c, "pauseImageAlphaLevel", 128);
		}

		// Fills iconList from the images in iconPath (a folder, absolute or relative to the context's folder).
		public static void initIcons()
		{
			// Backslashes become the platform separator, and Path.Combine returns iconPath
			// unchanged when it is absolute. Trailing separators are trimmed and exactly one
			// added. Example on Windows: basePath C:\g, context "dark" and iconPath "icons\" give
			// C:\g\context\dark\icons\. A second call finds that absolute path and yields the same
			// string.
			iconPath = Path.Combine(ContextFolder(Program.basePath, Program.context), iconPath.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			// Replaces the table, so icons from an earlier folder do not linger.
			iconList = ListIcons(iconPath);
		}

		// The text of element name in list, trimmed, or defaultValue when it is absent or empty.
		public static string Setting(Hashtable list, string name, string defaultValue)
		{
			// A null list, an absent element or one holding only whitespace all give defaultValue.
			// Any other value comes back trimmed, for example "  12 " as "12".
			string text = (list == null || list[name] == null) ? "" : list[name].ToString().Trim();
			return (text == "") ? defaultValue : text;
		}

		public static int Number(Hashtable list, string name, int defaultValue)
		{
			// The default goes in as text, so an absent element converts back to it. Text that is
			// not a whole number within Int32 range, such as "12px" or "3.5", throws and also
			// yields defaultValue.
			try { return Convert.ToInt32(Setting(list, name, defaultValue.ToString())); } catch { return defaultValue; }
		}

		public static double Fraction(Hashtable list, string name, double defaultValue)
		{
			try { return Convert.ToDouble(Setting(list, name, ""), CultureInfo.InvariantCulture); } catch { return defaultValue; }
		}

		public static byte Alpha(Hashtable list, string name, byte defaultValue)
		{
			// Only 0 to 255 fit a byte; "300" or "-1" overflow and give defaultValue.
			try { return Convert.ToByte(Setting(list, name, defaultValue.ToString())); } catch { return defaultValue; }
		}

		// A colour written #RRGGBB, read through Program.HexToColor.
		public static Color Colour(Hashtable list, string name, string defaultHex)
		{
			// Unlike the other readers there is no try here: a value HexToColor cannot read is not
			// replaced by defaultHex.
			return Program.HexToColor(Setting(list, name, defaultHex));
		}

		// A font weight named as a FontStyle (regular, bold, italic, "bold, italic" ...).
		public static FontStyle Weight(Hashtable list, string name, FontStyle defaultValue)
		{
			// Parsing ignores case, so "BOLD" works. A comma list combines flags: "bold, italic"
			// gives Bold | Italic. An unknown name throws and yields defaultValue.
			try { return (FontStyle)Enum.Parse(typeof(FontStyle), Setting(list, name, defaultValue.ToString()), true); } catch { return defaultValue; }
		}

		public static string ContextFolder(string basePath, string context)
		{
			// Gives basePath, then "context", then the context name, joined with the platform
			// separator.
			return Path.Combine(basePath, "context", context);
		}

		// The image fileName (absolute, or relative to folder; \ or / separators); when it is not named or
		// cannot be loaded: a blank 1x1 placeholder if placeholder is set, otherwise null.
		public static Bitmap LoadImage(string folder, string fileName, bool placeholder)
		{
			try {
				// An absolute fileName makes Path.Combine drop folder. An empty one leaves only
				// folder, a directory, so the Bitmap constructor fails and the catch decides the
				// result.
				return new Bitmap(Path.Combine(folder, fileName.Replace('\\', Path.DirectorySeparatorChar)));
			} catch {
				// Each call that finds no image creates its own new 1x1 bitmap.
				return placeholder ? new Bitmap(1, 1) : null;
			}
		}

		// The images of folder, keyed by their file names without extension, lower case: "txt" (an
		// extension or a file name), "folder.music" (a folder's name).
		public static Hashtable ListIcons(string folder)
		{
			Hashtable icons = new Hashtable();
			try {
				// A missing folder throws here, and the outer catch returns the empty table.
				foreach (string file in Directory.GetFiles(folder)) {
					try {
						// Files that are not images are skipped by the inner catch. Names
						// differing only in extension or case share a key, and the file listed
						// last wins.
						icons[Path.GetFileNameWithoutExtension(file).ToLower()] = new Bitmap(file);
					} catch {}
				}
			} catch {}
			return icons;
		}
	}
}
