/*
 * Represents one rectangular touch zone on a pane. Each instance subscribes to the pane's own
 * MouseDown and MouseUp events, so every zone sees every press and filters it with HitTest. A
 * press inside the zone marks it pushed, redraws it, runs its down action through the script
 * engine and records it as the pane's active face. Any release clears pushed and redraws.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GSlide
{
	public class GFace
	{
		public bool IsPressedOneTime {
			get { return pushedOneTime; }
			set { pushedOneTime = value; }
		}
		public Graphics canvas;
		internal Point start;
		internal bool pushed = false;
		public Image image;
		public Image imageDown;
		public string onClickAction = "";
		public string onClickUpAction = "";
		internal Rectangle clientArea;
		internal GPane owner;
		internal bool pushedOneTime = false;
		
		public string id = "";
		public string name = "";


		public GFace(string id, GPane owner, Rectangle faceArea, string onClickAction, string onClickUpAction)
		{
			this.id = id;
			this.owner = owner;
			this.Attach(owner);
			this.clientArea = faceArea;

			this.onClickAction = onClickAction;
            this.onClickUpAction = onClickUpAction;
		}

		public bool setCanvas(Graphics cnvs) {
			try {
				canvas = cnvs;
			} catch {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Rectangle.Contains includes the left and top edges but not the right and bottom: a zone
		/// at 10,10 sized 100x50 accepts x 10 to 109 and y 10 to 59.
		/// </summary>
		public bool HitTest(int x, int y)
		{
			return clientArea.Contains(x, y);
		}


		private void Attach(Form owner)
		{
			owner.MouseDown += new MouseEventHandler(owner_MouseDown);
			owner.MouseUp += new MouseEventHandler(owner_MouseUp);
		}

		public void Deattach()
		{
			owner.MouseDown -= new MouseEventHandler(owner_MouseDown);
			owner.MouseUp -= new MouseEventHandler(owner_MouseUp);
		}

		public virtual void owner_MouseUp(object sender, MouseEventArgs e)
		{
			if (pushed) {
				pushed = false;
				render();
			}

		}


		public virtual void owner_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.HitTest(e.X,e.Y))
			{
				pushed = true;
				this.IsPressedOneTime = true;
				render();
				if (onClickAction != "") {
					Program.runActionProcess(ContextHandler.scriptEngine, onClickAction);
				}
				Program.currentGPane.faceList.activeTouchFace = this.id;
				start = new Point(e.X, e.Y);
			}
		}


		public void render() {
			using (Graphics g = owner.CreateGraphics())
			{
				// Released zones, and zones with no overlay configured, are restored by repainting
				// the top bar and flagging the message box for redraw; pushed zones get the
				// overlay alpha-blended over their rectangle.
				if (!this.pushed || ContextHandler.faceOverlayImageName == "") {
					owner.topBar.drawTopBar(g);
					Program.currentGPane.reDrawGMessage = true;
				} else {
						Program.DrawAlpha(g, ContextHandler.faceOverlayImage, ContextHandler.faceOverlayImageAlphaLevel, this.clientArea.X, this.clientArea.Y, this.clientArea.Width, this.clientArea.Height);
				}
				
			}
		}

		public void Paint() {
		}
	
	}
}
