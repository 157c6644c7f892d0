/*
 * Holds process-wide configuration and shared state as static fields. These cover the image style
 * enum and its short folder keys, version text read from the executing assembly, per-user storage
 * paths, remote source templates, and the one Settings object the rest of the program reads and
 * writes. Static fields initialize in declaration order, so AppDataFolder must follow the
 * attribute fields it reads, and SettingsFile must follow AppDataFolder. State is nested inside
 * Settings, so one Settings object carries both the options and the window and selection state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;

namespace HurricaneView
{
    public class Globals
    {
        /// <summary>
        /// Each member's integer value indexes ImageStyleKeys, so the order here and the order of
        /// that array must stay in step; for example Dvorak is 5 and maps to "bd".
        /// </summary>
        public enum ImageStyle
        {
            Visible,    // GeoColor Visible
            Shortwave,  // G8 Shortwave 3.9u
            WaterVapor, // G11 Water Vapor 6.2 u
            Infrared,   // G13 Infrared 10.4 u
            Aviation,   // Aviation
            Dvorak,     // Dvorak
            JSL,        // JSL Rainbow IR
            RGB,        // Natural Color
            Funktop,    // Funktops
            Rainbow     // Rainbow
        }

        /// <summary>
        /// Parallel to ImageStyle by position, ten keys for ten members; ImageFolder casts a style
        /// to int to pick its key, so a new style needs a key at the same index or the lookup goes
        /// out of range.
        /// </summary>
        public static string[] ImageStyleKeys = { "vis", "ir2", "wv", "ir4", "avn", "bd", "jsl", "rgb", "ft", "rb" };
        
        // Default to the following styles when images are downloaded.
        public static ImageStyle[] DownloadStyles = { ImageStyle.RGB, ImageStyle.Rainbow };

        public enum LoopStyle
        {
            Loop,
            Rock
        }

        /// <summary>
        /// For example, Rainbow (index 9) yields AppDataFolder followed by "rb" and a separator.
        /// </summary>
        internal static string ImageFolder(ImageStyle style)
        {
            // One folder per style, with a trailing separator so file names can be appended.
            return AppDataFolder + ImageStyleKeys[(int)style] + Path.DirectorySeparatorChar;
        }

        public static string[] FakeStormTags = { "volcano", "eruption", "(test)", "not active", "storm floater" }; 

        public static bool DEBUG = false;

        public static string ProgramBuild = "Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor + " [Build " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build + "]";
        public static string ProgramRevision = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "." + 
            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + 
            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build + "." + 
            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
        /// <summary>
        /// The revision is offset by 2000000 and then multiplied by 10 in int arithmetic before the
        /// cast, so revision 45 gives 20000450. Settings passes this value to the CH constructor.
        /// </summary>
        public static UInt64 ProgramVersionStamp = (UInt64)((2000000 + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision) * 10);


        /// <summary>
        /// Relies on ProgramBuild being declared above it; moved below, ProgramBuild would still be
        /// null here and the title would lose its version text.
        /// </summary>
        public static string WindowTitle = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " " + ProgramBuild;

        public static Assembly CurrentAssembly;
        public static Hurricanes MainForm;

        public static bool Startup = true;
        public static bool StartMinimized = false;

        public static AssemblyCopyrightAttribute _Copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
        public static AssemblyCompanyAttribute _Company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
        public static AssemblyProductAttribute _ProgramName = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));

        /// <summary>
        /// Ends with a separator, so callers append names directly. Depends on the assembly
        /// carrying Company and Product attributes. Without them, type initialization of Globals
        /// throws.
        /// </summary>
        public static string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + _Company.Company + Path.DirectorySeparatorChar + _ProgramName.Product + Path.DirectorySeparatorChar;
    
        public static string SettingsFile = AppDataFolder + @"\Settings.xml";

        public static string _UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 1.0.3705)";

        public static string ImageryPage = "http://www.ssd.noaa.gov/PS/TROP/trop-atl.html";
        public static string ImageryFolderE = @"http://www.ssd.noaa.gov/goes/east/{0}/";
        public static string ImageryFolderW = @"http://www.ssd.noaa.gov/goes/west/{0}/";
        public static string ImageryFolderT = @"http://www.ssd.noaa.gov/goes/flt/t{0}/";
        public static string BasinFeed_Atlantic = "http://www.nhc.noaa.gov/index-at.xml";

        public static Settings Settings = new Settings();

        /// <summary>
        /// Starts as null; nothing here creates a Status form, so callers must assign one before
        /// use.
        /// </summary>
        public static Status StatusWindow = null;

        public static string StatusStringNetwork1 = string.Empty;
        public static string StatusStringNetwork2 = string.Empty;
        public static string StatusStringNetwork3 = string.Empty;
        public static double ActualFPS = 0;

        /// <summary>
        /// ArmElements is split once during type initialization, giving five "-" entries; later
        /// assignments to ArmStatus do not update it.
        /// </summary>
        public static string ArmStatus = "-|-|-|-|-";
        public static string[] ArmElements = ArmStatus.Split('|');

    }

    public class Settings
    {   
        // Duration
        public Globals.LoopStyle LoopStyle = Globals.LoopStyle.Loop;
        /// <summary>
        /// ImageHandler passes this as the number of files to keep per basin tag when trimming old
        /// images, so it caps both the loop length and the files left on disk.
        /// </summary>
        public int LoopSize = 96;   // Number of intervals shown in the loop

        public bool Preload = true; // Load all images before starting loop
        public bool ManageBuffer = true;
        public int ManagedMemoryLoadStart = 60; // Percent of memory
        public int ManagedMemoryLoadStop = 80; // Percent of memory

        public int LoopPause = 1000;    // Milliseconds to delay between polls
        public int LoopSpeed = 8;       // FPS rate for automatic updates

        // Tile
        public bool DownloadTrackers = true;
        public bool DeleteOldTrackers = true;
        public bool ShowTile = true;
        public int TileOpacity = 70; // 70 percent
        public bool TileTopMost = true; // Tile is always on top

        // Misc
        public bool ShowStatus = true; // Show status window for certain operations only
        public bool MinimizeToTray = true;
        public bool StartMinimized = false;

        public bool ScrapeImages = false; // Get images from local storage

        public Globals.ImageStyle ImageStyle = Globals.ImageStyle.RGB;
        public bool DownloadAllStyles = true;

        public State State = new State();

        public bool AutoStartup = false;
        /// <summary>
        /// Constructed from Globals.ProgramVersionStamp, which must already be initialized when a
        /// Settings is built; Globals.Settings is declared after that stamp, which keeps the order
        /// right.
        /// </summary>
        public ETCH.CH CH = new ETCH.CH(Globals.ProgramVersionStamp);
    }

    /// <summary>
    /// WindowState and TileAutomatic have no initializer, so they start as FormWindowState.Normal
    /// and false.
    /// </summary>
    public class State // MainForm state, to recall after restart
    {
        public System.Windows.Forms.FormWindowState WindowState;

        public System.Drawing.Point WindowPosition = Point.Empty;
        public System.Drawing.Size WindowSize = Size.Empty;

        public System.Drawing.Point TilePosition = Point.Empty;
        public System.Drawing.Size TileSize = Size.Empty;

        public bool Paused = false;
        public bool Looping = true;
        public bool TileAutomatic; // Tasks automatically control the tile?

        public bool NoConfirmClose = false;
        public bool NoConfirmDelete = false;
        public bool NoConfirmReset = false;

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them without a null
        /// check.
        /// </summary>
        public List<string> EnabledList = new List<string>();
        public List<string> StormTrackers = new List<string>(); 

        public string SelectedItemTag = string.Empty;
        public string ActiveStorm = string.Empty;
        public string SelectedImageFilenameTag = string.Empty;

        public bool FirstRun = true;
    }
}
