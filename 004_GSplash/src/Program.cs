/*
 * Shows a full-screen, borderless white window holding an image from the program's own folder, and
 * on a tap starts another program or quits. Main sets the static folder, image and action fields
 * from the command line before building the form, and the constructor reads them, so that order
 * must hold. Losing focus closes the window.
 */
#region using

using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using System.Reflection;

#endregion

namespace GSplash
{
	public class MainForm : System.Windows.Forms.Form
	{
		public static string basePath;
		public static string onClick;
		public static string imageName; 
		public static string appName; 
		
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.IContainer components = null;
		
		public static void Main(string[] args) 
		{
			basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			appName = Path.GetFileName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			
			if (basePath.StartsWith("file:\\")) {
				// If the directory starts with "file:\", everything up to and including the first
				// backslash is dropped, leaving a plain path.
				basePath = basePath.Substring(basePath.IndexOf("\\".ToCharArray()[0])+1);
			} 
			if (basePath.StartsWith("file:")) basePath = basePath.Substring(5);
			
			// Set image name by first command line parameter
			try {
				imageName = args[0];
			} catch {
				// With no first argument, the image is named after the executable up to its first
				// dot, so "GSplash.exe" gives "GSplash.png".
				imageName = appName.Substring(0, appName.IndexOf(".")) + ".png";
			}
			
			// Set click action by second command line parameter
			try {
				onClick = args[1];
			} catch {
				// This relative path is later joined to the base folder with a backslash.
				onClick = @"GSlide\GSlide.exe";
			}
			
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Create Bitmap out of png 
			Bitmap bmpBackGround = new Bitmap(Path.Combine(basePath, imageName));
			
			// Display it in the PictureBox
			pictureBox1.Image = bmpBackGround;
		}

		private void PictureBox1Click(object sender, System.EventArgs e)
		{
			// An empty or whitespace-only action makes a tap simply quit.
			if (onClick.Trim() != "") {
				//Do StartActionProcess
				runActionProcess(basePath + "\\" + onClick, "");
			} else {
				Application.Exit();
			}
		}
		
		public void runActionProcess(string app, string args)
		{
			if (app == "") {
			// nothing
			} else {
				try {
					System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
					// The started process is not waited on; if it takes focus, the LostFocus
					// handler closes this window.
					myProcess = System.Diagnostics.Process.Start(app, args);
				} catch {
					MessageBox.Show(app + " " + args + " could not be loaded.");
					Application.Exit();
				}
			}
		}
		
		public void Exit(object sender, System.EventArgs e)
		{
			// The handler unhooks itself before exiting.
			this.LostFocus -= new System.EventHandler(this.Exit);
			Application.Exit();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			try
			{
				this.pictureBox1 = new System.Windows.Forms.PictureBox();
				this.SuspendLayout();
				//
				// pictureBox1
				//
				this.pictureBox1.Location = new System.Drawing.Point(0, 2);
				this.pictureBox1.Name = "pictureBox1";
				this.pictureBox1.Size = new System.Drawing.Size(240, 400);
				this.pictureBox1.Click += new System.EventHandler(this.PictureBox1Click);
			}
			catch  (Exception exc) { MessageBox.Show("Error " + exc.ToString() + " when creating PictureBox"); }
			try 
			{
				//
				// MainForm
				//
				this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
				this.Controls.Add(this.pictureBox1);
				this.Name = "Splash";
				this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
				this.Text = "";
				this.ControlBox = false;
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
				this.BackColor = Color.White;
				this.LostFocus += new System.EventHandler(this.Exit);
				
				this.ResumeLayout(false);
			}
			catch  (Exception exc) { MessageBox.Show("Error " + exc.ToString() + " when creating MainForm"); }
		}
		#endregion
	}
}
