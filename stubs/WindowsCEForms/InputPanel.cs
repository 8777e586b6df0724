/*
 * Stand-in for the device SDK's Microsoft.WindowsCE.Forms.InputPanel (the soft input panel, SIP).
 * There is no soft keyboard here: the panel is never enabled, and the visible desktop is the
 * screen's working area. Only the members Notepad's Form1 uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return false; }
		}

		public Rectangle VisibleDesktop
		{
			get { return Screen.PrimaryScreen.WorkingArea; }
		}
	}
}
