/*
 * Checks that the splash form shows the configured image and that a tap on it starts the
 * configured program. The test sets MainForm's static paths before building the form, reads the
 * picture box back, invokes the private click handler by reflection and then polls for the marker
 * file that the started script creates.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GSplash;
using Xunit;

namespace Suite.Tests
{
	public class GSplashTests
	{
		[Fact]
		public void ShowsTheImageAndATapStartsTheProgram()
		{
			string dir = Run.Temp("gsplash");
			new Bitmap(30, 40).Save(Path.Combine(dir, "splash.png"), ImageFormat.Png);
			File.WriteAllText(Path.Combine(dir, "tap.sh"), "#!/bin/sh\ntouch \"$(dirname \"$0\")/tapped\"\n");
			// The script is started directly rather than through sh, so it needs the execute bit.
			Process.Start("chmod", "+x " + Path.Combine(dir, "tap.sh")).WaitForExit();
			MainForm.basePath = dir;
			MainForm.imageName = "splash.png";
			MainForm.onClick = "tap.sh";

			using (MainForm form = new MainForm())
			{
				PictureBox picture = (PictureBox)form.Controls[0];
				Assert.Equal(new Size(30, 40), picture.Image.Size);
				typeof(MainForm).GetMethod("PictureBox1Click", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] { picture, EventArgs.Empty });
			}
			// The script runs in its own process and may finish after the handler returns, so the
			// test polls up to 50 times at 100 ms each, about five seconds.
			for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "tapped")); i++) Thread.Sleep(100);
			Assert.True(File.Exists(Path.Combine(dir, "tapped")));
		}
	}
}
