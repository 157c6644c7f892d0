using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Net;
using System.Security.Cryptography; 

namespace HurricaneView
{
    class ImageHandler
    {
        public Image BaseImage = null;
        public List<string> ImagePaths = new List<string>();

        public bool ImageLoadFailed = false;
        public string ImagePath;
        public string LastImagePath = string.Empty;
        public string PrevImagePath = string.Empty;

        string ImageTooltip;
        
        /// <summary>
        /// Returns null on any failure, including timeout, HTTP error or data that is not an image.
        /// Callers treat null as "no frame".
        /// </summary>
        public Image GetImage(string imagepath)
        {
            Image image = null;

            HttpWebRequest wreq;

            try
            {
                // Put the site into a stream object
                wreq = (HttpWebRequest)WebRequest.Create(imagepath);
                // Limits the wait for GetResponse to 10 seconds.
                wreq.Timeout = 10000; // ms
                // Disposing the response frees the connection for the next request, also when the
                // data is not an image.
                using (HttpWebResponse hresp = (HttpWebResponse)wreq.GetResponse())
                {
                    Stream stream = hresp.GetResponseStream();

                    // Create the image with the stream
                    image = Image.FromStream(stream);
                }
            }
            catch (WebException webex)
            {
                if (webex.Response != null)
                {
                    string errorresponse = ((HttpWebResponse) webex.Response).StatusDescription;
                    webex.Response.Close();
                }
                else
                {
                    string errorresponse = webex.Status.ToString();
                }
            }
            catch (Exception exc)
            {
                string errorresponse = exc.Message;
            }

            return image;
        }

        /// <summary>
        /// Keeps the aspect ratio. Without stretch, an image smaller than both bounds comes back as
        /// the same instance. A size equal to a bound is still resized.
        /// </summary>
        public Image ScaleImage(Image source, int MaxWidth, int MaxHeight, bool stretch)
        {
            if (source == null)
                return null;

            // Check if image scaling is enabled
            if (stretch == false)
            {
                // Check if the image is smaller than the maximum allowed size
                if ((source.Width < MaxWidth) && (source.Height < MaxHeight))
                {
                    // Return completely uscaled image
                    return source;
                }
            }

            // Resize the image so it fits inside the maximum size specified
            if ((MaxHeight * source.Width) > (MaxWidth * source.Height))
            {
                // Width is the limiting side. For example, 800x600 into 400x400 gives 400*600/800
                // = 300, so the result is 400x300.
                MaxHeight = (MaxWidth * source.Height) / source.Width;
            }
            else
            {
                MaxWidth = (MaxHeight * source.Width) / source.Height;
            }

            // Integer division can round a side to 0. For example, 1000x1 into 100x100 gives
            // height 0, and the method returns null.
            if ((MaxWidth > 0) && (MaxHeight > 0))
            {
                Bitmap output = new Bitmap(source, new Size(MaxWidth, MaxHeight));
                return output;
            }
            else
            {
                return null;
            }
        }

        public void GetWxImage_single(Globals.ImageStyle style)
        {
            string basintag = Utilities.DecodeAreaTag(ImagePath);
            // ImagePath is overwritten with the decoded URL. A second call therefore hands the
            // URL, not the original value, to both decoders.
            ImagePath = Utilities.DecodeAreaUrl(ImagePath);

            Image img = GetImage(ImagePath);

            if (img != null)
            {
                BaseImage = img;

                DateTime dtstamp = System.DateTime.Now.ToUniversalTime();
                // The name is the tag, then the UTC year, the three-digit day of year, and
                // two-digit hour and minute. For example, day 5 at 07:03 gives "...005" + "07" +
                // "03". Two downloads in the same minute write to the same path.
                LastImagePath = Globals.ImageFolder(style) + basintag + "_" + dtstamp.Year.ToString() + dtstamp.DayOfYear.ToString("000") + dtstamp.Hour.ToString("00") + dtstamp.Minute.ToString("00") + ".jpg";
                // Read before the new frame is saved, so the file just written cannot be returned
                // as the previous one.
                PrevImagePath = GetLastImageFile(basintag, style);
                
                // The frame is saved first because the duplicate check hashes files on disk. A
                // frame that matches any other file for the tag is deleted again and still counts
                // as a successful load.
                SaveImageAs(img, LastImagePath);

                if (ImageExistsInCollection(basintag, LastImagePath, style))
                {
                    File.Delete(LastImagePath);
                    ImageLoadFailed = false;
                    return;
                }
                else
                {
                    ImageTooltip = string.Format("Last image downloaded at {0}", DateTime.Now.ToString("MM/dd/yyyy hh:mm"));
                }

                // Trimming runs only when a new, distinct frame was kept.
                CleanupOldImages(basintag, Globals.Settings.LoopSize);
            }
            else
                ImageLoadFailed = true;
        }

        /// <summary>
        /// Obtains target image from https//www.nhc.noaa.gov
        /// </summary>
        internal void GetWxImage_NOAA(Globals.ImageStyle style)
        {
            // Skips any URL whose stamp already exists on disk for this tag and style, so only new
            // frames are fetched.
            string basintag = Utilities.DecodeAreaTag(ImagePath);

            List<string> existingfiles = GetLoopNames(basintag, style);

            // Get all available images to BaseImage
            ImageLoadFailed = true; // Default to this mode unless a file can be downloaded

            foreach (string ipath in ImagePaths)
            {
                bool match = false;

                // Takes the 12 characters after the last '/' and keeps characters 0-3, 4-6, 8-9
                // and 10-11, dropping index 7. For example, "ABCDEFGHIJKL" becomes "ABCDEFGIJKL".
                // The 11-character result has the same layout as the stamp in locally saved names.
                // A file name shorter than 12 characters throws here.
                string fname1 = ipath.Substring(ipath.LastIndexOf('/') + 1, 12);
                string fname2 = fname1.Substring(0,4) + fname1.Substring(4,3) + fname1.Substring(8,2) + fname1.Substring(10,2);

                foreach(string s in existingfiles)
                {
                    string name = Path.GetFileName(s);
                    // Reads the 11 characters after the first '_' of a local name. This lines up
                    // with fname2 only while the tag itself holds no '_'.
                    string compare = name.Substring(name.IndexOf('_')+1, 11);
                    if(compare == fname2)
                        match = true;
                }

                if (match)
                    continue;

                Image image = GetImage(ipath);

                if (image != null)
                {
                    LastImagePath = Globals.ImageFolder(style) + basintag + "_" + fname2 + ".jpg";
                    SaveImageAs(image, LastImagePath);
                    image.Dispose();

                    ImageLoadFailed = false;
                    ImageTooltip = string.Format("Last image downloaded at {0}", DateTime.Now.ToString("MM/dd/yyyy hh:mm"));

                    // Trims after each saved frame, so the folder never grows past LoopSize per
                    // style during the run.
                    CleanupOldImages(basintag, Globals.Settings.LoopSize);
                }
            }

        }

        /// <summary>
        /// Downloads all images, showing progress in the given label.
        /// </summary>
        /// <param name="label_status"></param>
        internal void GetWxImages_NOAA(Label label_status, Globals.ImageStyle style)
        {
            string statustext = "Downloading images. Please wait ";
            int x = 1;

            string basintag = Utilities.DecodeAreaTag(ImagePath);

            foreach (string ipath in ImagePaths)
            {
                label_status.Visible = true;
                // Adds one dot per URL, so the third URL shows three dots.
                label_status.Text = statustext + new string('.', x++);

                Image image = GetImage(ipath);

                if (image != null)
                {
                    string fname1 = ipath.Substring(ipath.LastIndexOf('/') + 1, 12);
                    string fname2 = fname1.Substring(0, 4) + fname1.Substring(4, 3) + fname1.Substring(8, 2) + fname1.Substring(10, 2);

                    LastImagePath = Globals.ImageFolder(style) + basintag + "_" + fname2 + ".jpg";
                    SaveImageAs(image, LastImagePath);
                    image.Dispose();
                }
            }

            ImageTooltip = string.Format("Last image downloaded at {0}", DateTime.Now.ToString("MM/dd/yyyy hh:mm"));

            CleanupOldImages(basintag, Globals.Settings.LoopSize);
        }




        /// <summary>
        /// Same as GetWxImages_NOAA without progress output.
        /// </summary>
        public void GetWxImages(Globals.ImageStyle style)
        {
            string basintag = Utilities.DecodeAreaTag(ImagePath);

            // Get all available images to BaseImage
            foreach (string ipath in ImagePaths)
            {
                Image image = GetImage(ipath);

                if (image != null)
                {
                    string fname1 = ipath.Substring(ipath.LastIndexOf('/') + 1, 12);
                    string fname2 = fname1.Substring(0, 4) + fname1.Substring(4, 3) + fname1.Substring(8, 2) + fname1.Substring(10, 2);
                    LastImagePath = Globals.ImageFolder(style) + basintag + "_" + fname2 + ".jpg";
                    SaveImageAs(image, LastImagePath);
                    image.Dispose();
                }
            }

            ImageTooltip = string.Format("Last image downloaded at {0}", DateTime.Now.ToString("MM/dd/yyyy hh:mm"));

            CleanupOldImages(basintag, Globals.Settings.LoopSize);
        }

        /// <summary>
        /// Orders files by name, as Windows lists them; Mono's GetFiles keeps no order.
        /// </summary>
        private static int ByName(FileInfo a, FileInfo b)
        {
            return string.CompareOrdinal(a.Name, b.Name);
        }

        /// <summary>
        /// Trims every style in Globals.DownloadStyles, not one style. Deletes from the front of
        /// the files in name order and keeps the last FilesToLeave entries. With stamp names, name
        /// order is time order. For example, 100 files and a LoopSize of 96 delete the first 4.
        /// With FilesToLeave or fewer files nothing is deleted. The "tag*" pattern also matches any
        /// longer tag that starts with this one.
        /// </summary>
        internal void CleanupOldImages(string ImageFileTag, int FilesToLeave)
        {
            foreach (Globals.ImageStyle imagestyle in Globals.DownloadStyles)
            {
                DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(imagestyle));
                FileInfo[] images = di.GetFiles(ImageFileTag + "*");
                Array.Sort(images, ByName);

                for (int i = 0; i < images.Length - FilesToLeave; i++)
                    File.Delete(images[i].FullName);
            }
        }

        private bool ImageExistsInCollection(string ImageFileTag, string LastImagePath, Globals.ImageStyle style)
        {
            DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(style));
            FileInfo[] images = di.GetFiles(ImageFileTag + "*");

            for (int i = 0; i < images.Length; i++)
            {
                // The file being checked is skipped only when folder plus name equals
                // LastImagePath exactly as a string.
                if (Globals.ImageFolder(style) + images[i].Name != LastImagePath)
                {
                    if (SameImage(Globals.ImageFolder(style) + images[i].Name, LastImagePath))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the last entry in name order, or an empty string when no file matches.
        /// </summary>
        public string GetLastImageFile(string ImageFileTag, Globals.ImageStyle style)
        {
            DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(style));
            FileInfo[] images = di.GetFiles(ImageFileTag + "*");
            Array.Sort(images, ByName);
            
            if(images.Length > 0)
                return Globals.ImageFolder(style) + images[images.Length - 1].Name;

            return string.Empty;
        }

        /// <summary>
        /// Get an image from an image file.
        /// </summary>
        /// <param name="ImageFile"></param>
        /// <returns></returns>
        public Image GetLoopImage(string ImageFile)
        {
            return LoadImageFile(ImageFile);
        }

        /// <summary>
        /// An unreadable file gives a null entry, so the indexes line up with GetLoopNames.
        /// </summary>
        public List<Image> GetLoopImages(string ImageFileTag, Globals.ImageStyle style)
        {
            List<Image> images = new List<Image>();
            DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(style));
            FileInfo[] dirfiles = di.GetFiles(ImageFileTag + "*");
            Array.Sort(dirfiles, ByName);

            for (int i = 0; i < dirfiles.Length; i++)
                images.Add(LoadImageFile(dirfiles[i].FullName));

            return images;
        }

        internal List<string> GetLoopNames(string ImageFileTag, Globals.ImageStyle style)
        {
            List<string> images = new List<string>();
            DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(style));
            FileInfo[] dirfiles = di.GetFiles(ImageFileTag + "*");
            Array.Sort(dirfiles, ByName);

            for (int i = 0; i < dirfiles.Length; i++)
                images.Add(dirfiles[i].FullName);

            return images;
        }

        /// <summary>
        /// Returns null when the file can't be read as an image.
        /// </summary>
        internal static Image LoadImageFile(string filename)
        {
            try
            {
                // GDI+ reads the stream for as long as the image lives, so it gets a copy of the
                // bytes; the file itself is closed at once, also when decoding fails.
                return Image.FromStream(new MemoryStream(File.ReadAllBytes(filename)));
            }
            catch
            {
                return null;
            }
        }

        public int LoopImageCount(string ImageFileTag, Globals.ImageStyle style)
        {
            DirectoryInfo di = new DirectoryInfo(Globals.ImageFolder(style));
            FileInfo[] dirfiles = di.GetFiles(ImageFileTag + "*");
            return dirfiles.Length;
        }

        /// <summary>
        /// Returns false for null paths or any read error, so an unreadable file counts as
        /// different. Files are equal when their MD5 hashes match.
        /// </summary>
        public bool SameImage(string p1, string p2)
        {
            if (p1 == null || p2 == null) return false;

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] fileHash1;
            byte[] fileHash2;

            try
            {
                using (FileStream fs1 = new FileStream(p1, FileMode.Open, FileAccess.Read))
                using (FileStream fs2 = new FileStream(p2, FileMode.Open, FileAccess.Read))
                {
                    // Calculate the hash of the files
                    fileHash1 = md5.ComputeHash(fs1);
                    fileHash2 = md5.ComputeHash(fs2);
                }
            }
            catch 
            {
                return false;
            }
           
            // Compare the hashes of the image files

            int c = fileHash1.Length;
            for (int i = 0; i < c; i ++)
            {
                if (fileHash1[i] != fileHash2[i])
                {
                    // Hashes are clearly different, the files are not the same 
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Save an image to file
        /// </summary>
        /// <param name="image"></param>
        /// <param name="filename"></param>
        public void SaveImageAs(Image image, string filename)
        {
            try
            {
                if (filename.ToLower().EndsWith(".bmp"))
                {
                    image.Save(filename, ImageFormat.Bmp);
                }
                else if (filename.ToLower().EndsWith(".jpg"))
                {
                    image.Save(filename, ImageFormat.Jpeg);
                }
                else if (filename.ToLower().EndsWith(".gif"))
                {
                    image.Save(filename, ImageFormat.Gif);
                }
                else if (filename.ToLower().EndsWith(".tif"))
                {
                    image.Save(filename, ImageFormat.Tiff);
                }
                else if (filename.ToLower().EndsWith(".png"))
                {
                    image.Save(filename, ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                string msg = "Error Occurred : " + ex.Message;
                MessageBox.Show(msg, "Image Viewer - Error");
            }
        }

        /// <summary>
        /// Crop a region out of a bitmap
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Image Crop(Bitmap Source, int x, int y, int width, int height)
        {
            if (Source == null) return null;

            Bitmap bmp = new Bitmap(width, height);
            Graphics gr = Graphics.FromImage(bmp);

            gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            Rectangle recDest = new Rectangle(0, 0, width, height);

            gr.DrawImage(Source, recDest, x, y, width, height, GraphicsUnit.Pixel);
            gr.Dispose();

            return bmp;
        }

        /// <summary>
        /// Function to crop a physical photo to a desired size.
        /// </summary>
        /// <param name="imgPhoto">Image to crop.</param>
        /// <param name="Width">New image width (pixels).</param>
        /// <param name="Height">New image height (pixels).</param>
        /// <param name="Anchor">Unused.</param>
        public System.Drawing.Image Crop(System.Drawing.Image imgPhoto, int Width, int Height, AnchorStyles Anchor)
        {
            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;
            int sourceX = 110; int sourceY = 110;

            int destX = 0; int destY = 0;

            Bitmap bmPhoto = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            Graphics grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto, new Rectangle(destX, destY, Width, Height), new Rectangle(sourceX, sourceY, Width, Height), GraphicsUnit.Pixel);

            grPhoto.Dispose();
            return bmPhoto;
        }

        public void testbit()
        {
            BitArray bits = new BitArray(16);
            bits[2] = true;
        }
    }
}
