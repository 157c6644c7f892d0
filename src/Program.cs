using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace HurricaneView
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            LoadSettings();

            Application.EnableVisualStyles();
            Globals.MainForm = new Hurricanes();

            // While unlicensed, the Register dialog reminds of the evaluation at each start.
            NetworkHandler.CheckNetworkStatus();
            if (Globals.ArmStatus.Split('|')[3] == "DEFAULT")
                new Register().ShowDialog();

            Application.Run(Globals.MainForm);

            SaveSettings();
        }

        /// <summary>
        /// Reads the saved settings, when there are any, and creates the folders the images go to.
        /// </summary>
        internal static void LoadSettings()
        {
            if (File.Exists(Globals.SettingsFile))
            {
                using (FileStream fs = new FileStream(Globals.SettingsFile, FileMode.Open, FileAccess.Read))
                    Globals.Settings = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(fs);
            }

            Directory.CreateDirectory(Globals.AppDataFolder);
            foreach (Globals.ImageStyle style in Enum.GetValues(typeof(Globals.ImageStyle)))
                Directory.CreateDirectory(Globals.ImageFolder(style));
        }

        internal static void SaveSettings()
        {
            using (FileStream fs = new FileStream(Globals.SettingsFile, FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(Settings)).Serialize(fs, Globals.Settings);
        }
    }
}
