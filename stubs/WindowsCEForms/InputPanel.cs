/*
 * Stand-in for the device SDK's Microsoft.WindowsCE.Forms.InputPanel (the soft input panel, SIP).
 * There is no soft keyboard here: the panel stays off unless set, and the visible desktop is the
 * screen's working area. Only the members Notepad's Form1 uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled == value)
					return;
				enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle VisibleDesktop
		{
			get { return Screen.PrimaryScreen.WorkingArea; }
		}
	}
}
