/*
 * Clipboard operations whose methods all return true without acting on their arguments; the static
 * clipbook Hashtable is shared by every instance and is not touched here.
 */
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Drawing2D;


namespace Scroller
{
	public class ClipbookManager
	{
		public bool doClip(string sourcePath)
		{
			return true;
		}

		public bool doCopy(string sourcePath)
		{
			return true;
		}

		public bool doPaste(string sourcePath, string destinationPath)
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

		public static Hashtable clipbook = new Hashtable();
	}
}
