/*
 * Each test runs GImageExample's Main with a source image, a target height and an output path,
 * then checks the exit code and the written thumbnail. The checks cover its size and colours, its
 * refusal of non-images, and ThumbnailMaker.isCompatible's extension test. Run.Temp gives each
 * test a folder of its own, so the fixed file names don't collide between tests.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GImage;
using Xunit;

namespace Suite.Tests
{
	public class GImageTests
	{
		[Fact]
		public void TheExampleMakesAThumbnailOfTheAskedHeightKeepingTheAspect()
		{
			string dir = Run.Temp("gimage");
			string source = Path.Combine(dir, "wide.png"), thumbnail = Path.Combine(dir, "thumb.png");
			using (Bitmap image = new Bitmap(200, 100))
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.Red);
				// The left half is red and the right half blue, so the thumbnail can be checked
				// for keeping the two halves in place after scaling.
				g.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
				image.Save(source, ImageFormat.Png);
			}

			Assert.Equal(0, GImageExample.Program.Main(new[] { source, "50", thumbnail }));

			using (Bitmap made = new Bitmap(thumbnail))
			{
				// Height 50 from 200x100 keeps the 2:1 aspect: width 200 × 50 / 100 = 100.
				Assert.Equal(new Size(100, 50), made.Size);
				// At the thumbnail's 100-pixel width, x = 25 lies in the red half and x = 75 in
				// the blue half.
				Assert.Equal(Color.Red.ToArgb(), made.GetPixel(25, 25).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), made.GetPixel(75, 25).ToArgb());
			}
		}

		[Fact]
		public void AThumbnailFarSmallerThanATallImageKeepsItsWidth()
		{
			string dir = Run.Temp("gimage");
			string source = Path.Combine(dir, "tall.png"), thumbnail = Path.Combine(dir, "thumb.png");
			using (Bitmap image = new Bitmap(300, 6000))
				image.Save(source, ImageFormat.Png);

			Assert.Equal(0, GImageExample.Program.Main(new[] { source, "50", thumbnail })); // 50 is below 1% of 6000

			// 300 × 50 / 6000 is 2.5, and the thumbnail is expected to be 2 pixels wide rather
			// than collapsing to 0.
			using (Bitmap made = new Bitmap(thumbnail))
				Assert.Equal(new Size(2, 50), made.Size);
		}

		[Fact]
		public void TheExampleRefusesAFileThatIsNotAnImage()
		{
			string dir = Run.Temp("gimage");
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "text");
			// A .txt name fails the extension check, so Main returns 1 and the next line checks
			// that no output file was written.
			Assert.Equal(1, GImageExample.Program.Main(new[] { Path.Combine(dir, "notes.txt"), "50", Path.Combine(dir, "t.png") }));
			Assert.False(File.Exists(Path.Combine(dir, "t.png")));

			// A .png name over text content passes the extension check and only fails when loaded
			// as an image, so Main must still return 1.
			File.WriteAllText(Path.Combine(dir, "fake.png"), "text");
			int code = 0;
			Pad.Answer(() => code = GImageExample.Program.Main(new[] { Path.Combine(dir, "fake.png"), "50", Path.Combine(dir, "t.png") })); // its message box is closed
			Assert.Equal(1, code);
		}

		[Theory]
		[InlineData("photo.JPG", true)]
		[InlineData("photo.tiff", false)]
		[InlineData("photo", false)]
		public void IsCompatibleGoesByTheExtension(string path, bool expected)
		{
			// ".JPG" being accepted shows the check ignores case; ".tiff" and a path with no
			// extension are both refused.
			Assert.Equal(expected, ThumbnailMaker.isCompatible(path));
		}
	}
}
