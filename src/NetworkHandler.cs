/*
 * Asks a native library for the connection state, a result string and three network status texts,
 * then shows the outcome on the main form's status strip and copies the texts into shared globals.
 * CheckNetworkStatus hands the native call preallocated byte buffers for it to fill. An
 * ArithmeticException in the try block is treated as an expired trial, and any other exception as
 * a connection problem. Whatever the outcome, the buffers are then decoded into Globals, and a
 * malformed result string is replaced with a five-field placeholder. InstallKey passes its
 * arguments straight to a second native entry point.
 */
using System;
using System.Runtime.InteropServices;

namespace HurricaneView
{
    class NetworkHandler
    {
        /// <summary>
        /// The byte arrays are passed as pointers to their first element for the native side to
        /// fill, and CheckNetworkStatus fixes their sizes.
        /// </summary>
        [DllImport("netsupport.dll", EntryPoint="checkNetworkStatus")]
        public static extern bool checkNetworkStatus([MarshalAs( UnmanagedType.LPArray )] byte[] strResult,
                                                     [MarshalAs( UnmanagedType.LPArray )] byte[] statusNetwork1,
                                                     [MarshalAs( UnmanagedType.LPArray )] byte[] statusNetwork2,
                                                     [MarshalAs( UnmanagedType.LPArray )] byte[] statusNetwork3,
                                                     ref bool statusChange);                             

        [DllImport("netsupport.dll", EntryPoint="InstallKeyCall")]
        private static extern int InstallKeyCall([MarshalAs( UnmanagedType.LPArray )] char[] name, [MarshalAs( UnmanagedType.LPArray )] char[] code, [MarshalAs( UnmanagedType.LPArray )] char[] result);

        /// <summary>
        /// Set right after the native call returns; if that call throws, it keeps its previous
        /// value.
        /// </summary>
        private static bool _connected            = false;  // network connection
        private static string LastEx              = string.Empty;     // last exception

        public static bool CheckNetworkStatus()
        {
            // Bytes the native side does not write stay zero, and the trimming below relies on
            // this to strip the unused tail of each network buffer.
            byte[] strResult = new byte [256];
            byte[] statusNetwork1   = new byte [4096];
            byte[] statusNetwork2   = new byte [4096];
            byte[] statusNetwork3   = new byte [4096];

            bool statusChange        = false;
            bool status              = false;
            
            // check network status
            try
            {
                status = checkNetworkStatus( strResult, statusNetwork1, statusNetwork2, statusNetwork3, ref statusChange );
                _connected = status;
                // IndexOfKey returns -1 for a missing key, which makes the indexer throw; the
                // general catch below then handles it.
                Globals.MainForm.toolStripStatusLabel_network.Image = ( status == true ? 
                      Globals.MainForm.imageList_network.Images[Globals.MainForm.imageList_network.Images.IndexOfKey("network_ok")]          
                    : Globals.MainForm.imageList_network.Images[Globals.MainForm.imageList_network.Images.IndexOfKey("network_unavailable")] );
                Globals.MainForm.toolStripStatusLabel_network.Text  = status == true ? "Connected" : "Not connected";
            }
            catch (ArithmeticException)
            {
                // An arithmetic error anywhere in the try block is reported as an expired trial,
                // shown in a blocking message box.
                status = false;
                Globals.MainForm.toolStripStatusLabel_network.Image    = Globals.MainForm.imageList_network.Images[Globals.MainForm.imageList_network.Images.IndexOfKey("network_warning")];
                Globals.MainForm.toolStripStatusLabel_network.Text     = "Expired";
                Globals.MainForm.toolStripStatusLabel_network.ToolTipText = "This program has expired";
                System.Windows.Forms.MessageBox.Show("HurricaneView trial period has expired!\r\nTo use this program any further, you will need to purchase a license", "HurricaneView trial period has expired!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                Globals.MainForm.toolStripStatusLabel_network.Image    = Globals.MainForm.imageList_network.Images[Globals.MainForm.imageList_network.Images.IndexOfKey("network_warning")];
                Globals.MainForm.toolStripStatusLabel_network.Text     = "Connection problems";
                Globals.MainForm.toolStripStatusLabel_network.ToolTipText = "Cannot download images (0x02 MS)";
                status = false;
            }

            // validate the arm result fields
            Globals.ArmStatus    = System.Text.Encoding.ASCII.GetString( strResult );
            // ArmStatus is decoded from all 256 bytes without trimming, so trailing zero
            // characters stay in its last field. A string with fewer than five '|'-separated
            // fields is replaced by five dashes, for example "a|b|c" or a buffer left all zero
            // after an exception.
            String[] tmp         = Globals.ArmStatus.Split('|');
            
            if (tmp.Length < 5)
            {
                Globals.ArmStatus = "-|-|-|-|-";
            }
            
            // ASCII decoding turns bytes above 127 into '?'. Only zero characters are trimmed, and
            // they are trimmed from both ends.
            Globals.StatusStringNetwork1            = System.Text.Encoding.ASCII.GetString( statusNetwork1 ).Trim(new Char[]{(char)0});
            Globals.StatusStringNetwork2            = System.Text.Encoding.ASCII.GetString( statusNetwork2 ).Trim(new Char[]{(char)0});
            Globals.StatusStringNetwork3            = System.Text.Encoding.ASCII.GetString( statusNetwork3 ).Trim(new Char[]{(char)0});

            return status;
        }

        /// <summary>
        /// Public pass-through to the private native InstallKeyCall; the arguments and the return
        /// code are not changed.
        /// </summary>
        public static int InstallKey([MarshalAs( UnmanagedType.LPArray )] char[] name, [MarshalAs( UnmanagedType.LPArray )] char[] code, [MarshalAs( UnmanagedType.LPArray )] char[] result)
        {
            return InstallKeyCall(name, code, result);            
        }

        public void testbit()
        {
            System.Collections.Specialized.StringDictionary d = new System.Collections.Specialized.StringDictionary();
        }
    }
}
