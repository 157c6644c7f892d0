/*
 * Drives the main window and the thumbnail tile through their own controls, which are found by
 * name. Each test replaces Globals.Settings with defaults, because windows, settings and image
 * folders are all shared state. The tile's private timer handler is invoked through reflection to
 * step the loop one frame at a time without waiting for the timer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HurricaneView.Tests
{
    /// <summary>
    /// Run against the NOAA stand-in (stubs/noaa), which tests/run.sh starts as the HTTP proxy.
    /// </summary>
    public class MainWindowTests
    {
        private static Hurricanes NewMainWindow()
        {
            // LoadSettings creates the image folders; the settings it reads are then replaced by
            // defaults, so any saved file has no effect on the test.
            Program.LoadSettings();
            Globals.Settings = new Settings();
            Globals.MainForm = new Hurricanes();
            return Globals.MainForm;
        }

        private static void Click(Hurricanes form, string button)
        {
            ((ToolStrip)form.Controls["toolStrip"]).Items[button].PerformClick();
        }

        private static Dictionary<string, System.DateTime> SavedFrames()
        {
            // Maps every saved frame path to its last write time. An equal dictionary after a
            // second update means no frame was added or rewritten.
            return Globals.DownloadStyles.SelectMany(style => Directory.GetFiles(Globals.ImageFolder(style))).ToDictionary(f => f, File.GetLastWriteTimeUtc);
        }

        private static void Tick(Thumbnail tile)
        {
            // Runs the tile's tick handler directly, with the null arguments the handler receives.
            typeof(Thumbnail).GetMethod("timer_loop_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tile, new object[] { null, null });
        }

        [Fact]
        public void UpdateListsTheStormsAndSavesOnlyNewFrames()
        {
            using (Hurricanes form = NewMainWindow())
            {
                Click(form, "toolStripButton_update");

                Assert.Equal(new[] { "Hurricane Ernesto", "Tropical Storm Florence" }, ((ListBox)form.Controls["listBox_storms"]).Items.Cast<string>());
                Assert.Equal("Hurricane Ernesto", Globals.Settings.State.ActiveStorm);
                foreach (Globals.ImageStyle style in Globals.DownloadStyles)
                {
                    // Every download style keeps four Ernesto frames and three Florence frames.
                    Assert.Equal(4, Directory.GetFiles(Globals.ImageFolder(style), "Hurricane Ernesto_*").Length);
                    Assert.Equal(3, Directory.GetFiles(Globals.ImageFolder(style), "Tropical Storm Florence_*").Length);
                }
                ProgressBar progress = (ProgressBar)Globals.StatusWindow.Controls["progressBar"];
                // The status window's bar ends full once every area and style has reported.
                Assert.Equal(progress.Maximum, progress.Value);

                Dictionary<string, System.DateTime> saved = SavedFrames();
                Click(form, "toolStripButton_update");
                Assert.Equal(saved, SavedFrames());
            }
        }

        [Fact]
        public void SelectingAStormSetsTheTileTagAndShowsItsMap()
        {
            using (Hurricanes form = NewMainWindow())
            {
                // With ShowStatus off, no status window opens during the update.
                Globals.Settings.ShowStatus = false;
                Click(form, "toolStripButton_update");
                ListBox storms = (ListBox)form.Controls["listBox_storms"];
                PictureBox map = (PictureBox)form.Controls["pictureBox_map"];

                storms.SelectedIndex = 1;
                Assert.Equal("Tropical Storm Florence", Globals.Settings.State.SelectedImageFilenameTag);
                Assert.Equal(Color.LightCyan.ToArgb(), ((Bitmap)map.Image).GetPixel(1, 1).ToArgb());

                // Add returns the new item's index. "Floater 9" has no forecast map, so the
                // picture clears while the tile tag still follows.
                storms.SelectedIndex = storms.Items.Add("Floater 9");
                Assert.Equal("Floater 9", Globals.Settings.State.SelectedImageFilenameTag);
                Assert.Null(map.Image);
            }
        }

        [Theory]
        [InlineData(Globals.LoopStyle.Loop, new[] { 0, 1, 2, 3, 0, 1 }, 3)]
        [InlineData(Globals.LoopStyle.Rock, new[] { 0, 1, 2, 3, 2, 1, 0, 1 }, 0)]
        public void TheTileLoopsTheSelectedFramesAndPausesAtTheLoopEnd(Globals.LoopStyle loop, int[] order, int pauseFrame)
        {
            Program.LoadSettings();
            Globals.Settings = new Settings { LoopStyle = loop, ManageBuffer = false };
            Globals.Settings.State.SelectedImageFilenameTag = "Loop test";
            for (int i = 0; i < 4; i++)
            {
                using (Bitmap frame = new Bitmap(8, 8))
                {
                    // Frame i has a red value of i * 60 (0, 60, 120, 180). The ±8 range at the
                    // check absorbs JPEG loss.
                    Graphics.FromImage(frame).Clear(Color.FromArgb(i * 60, 0, 0));
                    frame.Save(Globals.ImageFolder(Globals.ImageStyle.RGB) + "Loop test_2006245131" + i + ".jpg", ImageFormat.Jpeg);
                }
            }

            using (Thumbnail tile = new Thumbnail())
            {
                PictureBox picture = (PictureBox)tile.Controls["pictureBox"];
                Timer timer = (Timer)typeof(Thumbnail).GetField("timer_loop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tile);
                foreach (int frame in order)
                {
                    Tick(tile);
                    Assert.InRange(((Bitmap)picture.Image).GetPixel(4, 4).R, frame * 60 - 8, frame * 60 + 8);
                    Assert.Equal(frame == pauseFrame ? Globals.Settings.LoopPause : 1000 / Globals.Settings.LoopSpeed, timer.Interval);
                }
            }
        }

        [Fact]
        public void AnUnreadableFrameShowsTheErrorImageInItsPlace()
        {
            Program.LoadSettings();
            Globals.Settings = new Settings { ManageBuffer = false };
            Globals.Settings.State.SelectedImageFilenameTag = "Broken loop";
            string folder = Globals.ImageFolder(Globals.ImageStyle.RGB);
            // The first frame in name order is unreadable text, and frames 1 and 2 are real 8x8
            // images.
            File.WriteAllText(folder + "Broken loop_20062451310.jpg", "not an image");
            for (int i = 1; i < 3; i++)
            {
                using (Bitmap frame = new Bitmap(8, 8))
                    frame.Save(folder + "Broken loop_2006245131" + i + ".jpg", ImageFormat.Jpeg);
            }

            using (Thumbnail tile = new Thumbnail())
            {
                PictureBox picture = (PictureBox)tile.Controls["pictureBox"];
                Tick(tile);
                // The unreadable frame shows the picture box's ErrorImage instead of stopping the
                // loop.
                Assert.Same(picture.ErrorImage, picture.Image);
                Tick(tile);
                Tick(tile);
                Assert.Equal(new Size(8, 8), picture.Image.Size);
            }
        }

        [Fact]
        public void SavedSettingsKeepTheTilePositionAndTheStatusChoice()
        {
            Program.LoadSettings();
            Globals.Settings = new Settings();
            ((CheckBox)new Status().Controls["checkBox_dontshow"]).Checked = true;
            Thumbnail tile = new Thumbnail();
            tile.Show();
            tile.Location = new Point(120, 340);
            // Closing the tile stores its position in State.TilePosition.
            tile.Close();
            Program.SaveSettings();

            // Resets to defaults, so the asserted values can only come from the saved file.
            Globals.Settings = new Settings();
            Program.LoadSettings();
            Assert.Equal(new Point(120, 340), Globals.Settings.State.TilePosition);
            Assert.False(Globals.Settings.ShowStatus);
        }
    }
}
