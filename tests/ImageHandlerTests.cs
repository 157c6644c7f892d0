/*
 * Tests ImageHandler cropping, and checks that a failed image read leaves no open handle on the
 * file.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace HurricaneView.Tests
{
    public class ImageHandlerTests
    {
        [Fact]
        public void CropGivesTheRequestedWidthAndHeight()
        {
            using (Bitmap source = new Bitmap(300, 300))
            {
                source.SetResolution(96, 96);
                using (Graphics graphics = Graphics.FromImage(source))
                    graphics.Clear(Color.Red);

                // The source is 300x300 and uniformly red, so a 150x120 crop with
                // AnchorStyles.None must keep red up to its last pixel (149, 119).
                using (Bitmap crop = (Bitmap)new ImageHandler().Crop(source, 150, 120, AnchorStyles.None))
                {
                    Assert.Equal(new Size(150, 120), crop.Size);
                    Assert.Equal(Color.Red.ToArgb(), crop.GetPixel(149, 119).ToArgb());
                }
            }
        }

        [Fact]
        public void AFailedReadLeavesTheFileFree()
        {
            Program.LoadSettings();
            // The name follows the frame pattern of the saved images: a tag, an underscore and
            // digits.
            string broken = Globals.ImageFolder(Globals.ImageStyle.RGB) + "Broken test_20062451315.jpg";
            ImageHandler handler = new ImageHandler();

            File.WriteAllText(broken, "not an image");

            Assert.Null(handler.GetLoopImage(broken));
            // Opening with FileShare.None fails while any handle is still open, so each step
            // proves that the call before it released the file.
            File.Open(broken, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.Null(ImageHandler.LoadImageFile(broken));
            File.Open(broken, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.False(handler.SameImage(broken, broken + ".missing"));
            File.Open(broken, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Delete(broken);
        }
    }
}
