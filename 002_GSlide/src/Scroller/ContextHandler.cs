/*
 * Holds the settings of the loaded context for the Scroller program. Init() turns Program.contextList
 * (element name to text of context/<name>/context.xml) into the fields below, with a default for every
 * element that is absent or empty. A setting that GSlide has too is read from GSlide's element, so that
 * one context.xml serves both programs, through GSlide.ContextHandler's public reading methods.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using G = GSlide.ContextHandler;

namespace Scroller
{
	/// <summary>
	/// Unlike GSlide's handler, these fields have no initializers, so they are null or zero until
	/// Init runs. Some fields take a name different from their element: itemHeight from rowHeight;
	/// fontFamily, fontSize and fontWeight from the itemFont elements; borderColor from
	/// rowBorderColor; hideIcons from hideItemIcons; folderImage from defaultContainerIconName;
	/// messageText from messageDefaultText.
	/// </summary>
	public static class ContextHandler
	{
		// window, menus and the top bar
		public static string fullScreen, showTopBar, showBottomPanel, leftMenuLabel, rightMenuLabel, topBarText, topBarImageName;
		public static Bitmap topBarImage;
		public static string topBarFontFamily;
		public static int topBarFontSize, topBarTextMarginLeft, topBarTextMarginTop;
		public static FontStyle topBarFontWeightObject;
		public static Color topBarTextColorObject;

		// list and items
		public static Color panelBackgroundColorObject, itemTextColorObject, itemSelectedTextColorObject, itemBodyTextColorObject;
		public static string panelBackgroundImageName, itemSelectImageName, borderColor, hideBackItem, includeItemBody, disableSelection, disableScrolling;
		/// <summary>
		/// Recomputed from borderColor on every read; before Init that string is null.
		/// </summary>
		public static Color borderColorObject { get { return Program.HexToColor(borderColor); } }
		public static Bitmap panelBackgroundImage, itemBackgroundImage, itemSelectImage;
		public static string fontFamily, itemBodyFontFamily;
		public static int fontSize, itemBodyFontSize, itemHeight, itemMarginLeft, itemMarginTop, itemBodyTextMarginLeft, itemBodyTextMarginTop;
		public static FontStyle fontWeight, itemBodyFontWeightObject;
		public static int maxItemNameLength, maxItemBodyLength, listMaxSpeed, listMinReleaseSpeed, rightRegionWidth, tapAndHoldTime;
		/// <summary>
		/// Only the horizontal sweep threshold is kept here; minSweepY is read only by GSlide's
		/// handler.
		/// </summary>
		public static double minSweepX;

		// icons
		public static string hideIcons, iconPath, defaultImageName, folderImageName;
		/// <summary>
		/// Starts as an empty table rather than null, so a lookup before Init finds nothing instead
		/// of failing.
		/// </summary>
		public static Hashtable iconList = new Hashtable();
		public static int iconWidth, iconMarginLeft, iconMarginTop;
		public static Bitmap defaultImage, folderImage;

		// message box and pause image
		public static string messageText, messageBackgroundImageName, messageFontFamily;
		public static Bitmap messageBackgroundImage, pauseImageObject;
		public static int messageFontSize, messageTextMarginLeft, messageTextMarginTop;
		public static FontStyle messageFontWeightObject;
		public static Color messageTextColorObject;

		// state, scripts and the actions that events run ("" for none)
		public static string outputAsXML, scriptEngine, scriptPath, defaultScriptExt;
		public static string onApplicationStart, onApplicationExit, onActivate, onDeactivate, onDirectoryLoad;
		public static string onDoubleClick, onContainerDoubleClick, onSweepLeft, onSweepRight, onTapAndHold;
		public static string onTopBarClick, onTopBarDoubleClick, onTopBarSweepLeft, onTopBarSweepRight, onTopBarTapAndHold;
		public static string onMessageClick, onMessageDoubleClick;

		public static void Init()
		{
			Hashtable c = Program.contextList;
			// Every image named below is looked up relative to this folder unless its name is
			// absolute.
			string folder = G.ContextFolder(Program.basePath, Program.context);

			fullScreen = G.Setting(c, "fullScreen", "true");
			// Scroller shows its top bar unless the context says false (GSlide's default hides it)
			showTopBar = G.Setting(c, "showTopBar", "true");
			showBottomPanel = G.Setting(c, "showBottomPanel", "true");
			leftMenuLabel = G.Setting(c, "leftMenuLabel", "Exit");
			rightMenuLabel = G.Setting(c, "rightMenuLabel", "Menu");
			topBarText = G.Setting(c, "topBarText", "");
			topBarImageName = G.Setting(c, "topBarImageName", "");
			// A missing image gives the 1x1 placeholder, and no top bar height is derived from it
			// here.
			topBarImage = G.LoadImage(folder, topBarImageName, true);
			topBarFontFamily = G.Setting(c, "topBarFontFamily", "Tahoma");
			topBarFontSize = G.Number(c, "topBarFontSize", 10);
			topBarFontWeightObject = G.Weight(c, "topBarFontWeight", FontStyle.Bold);
			topBarTextColorObject = G.Colour(c, "topBarTextColor", "#000000");
			topBarTextMarginLeft = G.Number(c, "topBarTextMarginLeft", 4);
			topBarTextMarginTop = G.Number(c, "topBarTextMarginTop", 4);

			panelBackgroundColorObject = G.Colour(c, "panelBackgroundColor", "#FFFFFF");
			panelBackgroundImageName = G.Setting(c, "panelBackgroundImageName", "");
			// Loaded without a placeholder, so null when not named or unreadable, like the item
			// background and select images below.
			panelBackgroundImage = G.LoadImage(folder, panelBackgroundImageName, false);
			itemBackgroundImage = G.LoadImage(folder, G.Setting(c, "itemBackgroundImageName", ""), false);
			itemSelectImageName = G.Setting(c, "itemSelectImageName", "");
			itemSelectImage = G.LoadImage(folder, itemSelectImageName, false);
			borderColor = G.Setting(c, "rowBorderColor", "");
			itemTextColorObject = G.Colour(c, "itemTextColor", "#000000");
			itemSelectedTextColorObject = G.Colour(c, "itemSelectedTextColor", "#000000");
			itemBodyTextColorObject = G.Colour(c, "itemBodyTextColor", "#808080");
			hideBackItem = G.Setting(c, "hideBackItem", "false");
			includeItemBody = G.Setting(c, "includeItemBody", "false");
			disableSelection = G.Setting(c, "disableSelection", "false");
			disableScrolling = G.Setting(c, "disableScrolling", "false");
			fontFamily = G.Setting(c, "itemFontFamily", "Tahoma");
			fontSize = G.Number(c, "itemFontSize", 10);
			fontWeight = G.Weight(c, "itemFontWeight", FontStyle.Regular);
			itemBodyFontFamily = G.Setting(c, "itemBodyFontFamily", "Tahoma");
			itemBodyFontSize = G.Number(c, "itemBodyFontSize", 8);
			itemBodyFontWeightObject = G.Weight(c, "itemBodyFontWeight", FontStyle.Regular);
			// Read from the rowHeight element, default 40.
			itemHeight = G.Number(c, "rowHeight", 40);
			itemMarginLeft = G.Number(c, "itemNameMarginLeft", 40);
			itemMarginTop = G.Number(c, "itemNameMarginTop", 10);
			itemBodyTextMarginLeft = G.Number(c, "itemBodyTextMarginLeft", 40);
			itemBodyTextMarginTop = G.Number(c, "itemBodyTextMarginTop", 24);
			maxItemNameLength = G.Number(c, "maxItemNameLength", 0);
			maxItemBodyLength = G.Number(c, "maxItemBodyLength", 0);
			listMaxSpeed = G.Number(c, "listMaxSpeed", 30);
			listMinReleaseSpeed = G.Number(c, "listMinReleaseSpeed", 2);
			rightRegionWidth = G.Number(c, "rightRegionWidth", 20);
			tapAndHoldTime = G.Number(c, "tapAndHoldTime", 1);
			minSweepX = G.Fraction(c, "minSweepX", 0.3);

			hideIcons = G.Setting(c, "hideItemIcons", "false");
			// Relative to the context folder unless absolute.
			iconPath = G.Setting(c, "iconPath", "icons");
			iconWidth = G.Number(c, "iconWidth", 32);
			iconMarginLeft = G.Number(c, "iconMarginLeft", 4);
			iconMarginTop = G.Number(c, "iconMarginTop", 4);
			defaultImageName = G.Setting(c, "defaultItemIconName", "");
			defaultImage = G.LoadImage(folder, defaultImageName, true);
			folderImageName = G.Setting(c, "defaultContainerIconName", "");
			folderImage = G.LoadImage(folder, folderImageName, true);
			// Needs iconPath from above, so it must stay after that assignment.
			initIcons();

			messageText = G.Setting(c, "messageDefaultText", "");
			messageBackgroundImageName = G.Setting(c, "messageBackgroundImageName", "");
			messageBackgroundImage = G.LoadImage(folder, messageBackgroundImageName, true);
			messageFontFamily = G.Setting(c, "messageFontFamily", "Tahoma");
			messageFontSize = G.Number(c, "messageFontSize", 10);
			messageFontWeightObject = G.Weight(c, "messageFontWeight", FontStyle.Regular);
			messageTextColorObject = G.Colour(c, "messageTextColor", "#000000");
			messageTextMarginLeft = G.Number(c, "messageTextMarginLeft", 10);
			messageTextMarginTop = G.Number(c, "messageTextMarginTop", 10);
			// The pause image's name is not kept, and no pause alpha level is read for Scroller.
			pauseImageObject = G.LoadImage(folder, G.Setting(c, "pauseImageName", ""), true);

			outputAsXML = G.Setting(c, "outputAsXML", "true");
			scriptEngine = G.Setting(c, "scriptEngine", "");
			scriptPath = G.Setting(c, "scriptPath", "");
			defaultScriptExt = G.Setting(c, "defaultScriptExt", "");
			onApplicationStart = G.Setting(c, "onApplicationStart", "");
			onApplicationExit = G.Setting(c, "onApplicationExit", "");
			onActivate = G.Setting(c, "onActivate", "");
			onDeactivate = G.Setting(c, "onDeactivate", "");
			onDirectoryLoad = G.Setting(c, "onDirectoryLoad", "");
			onDoubleClick = G.Setting(c, "onDoubleClick", "");
			onContainerDoubleClick = G.Setting(c, "onContainerDoubleClick", "");
			onSweepLeft = G.Setting(c, "onSweepLeft", "");
			onSweepRight = G.Setting(c, "onSweepRight", "");
			onTapAndHold = G.Setting(c, "onTapAndHold", "");
			onTopBarClick = G.Setting(c, "onTopBarClick", "");
			onTopBarDoubleClick = G.Setting(c, "onTopBarDoubleClick", "");
			onTopBarSweepLeft = G.Setting(c, "onTopBarSweepLeft", "");
			onTopBarSweepRight = G.Setting(c, "onTopBarSweepRight", "");
			onTopBarTapAndHold = G.Setting(c, "onTopBarTapAndHold", "");
			onMessageClick = G.Setting(c, "onMessageClick", "");
			onMessageDoubleClick = G.Setting(c, "onMessageDoubleClick", "");
		}

		// Fills iconList from the images in iconPath (a folder, absolute or relative to the context's folder).
		public static void initIcons()
		{
			// Unlike GSlide's initIcons, iconPath is left as configured with no trailing separator
			// added, so repeated calls read the same folder, and iconList is replaced each time.
			iconList = G.ListIcons(Path.Combine(G.ContextFolder(Program.basePath, Program.context), iconPath.Replace('\\', Path.DirectorySeparatorChar)));
		}
	}
}
