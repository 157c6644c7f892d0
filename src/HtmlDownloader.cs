/*
 * Downloads the text of the page at the address given to the constructor, sending the shared user
 * agent and the default proxy. Web and IO failures are caught and their message is kept in the
 * status field, so the caller gets whatever text was read before the failure, possibly an empty
 * string.
 */
using System.IO;
using System.Net;

namespace HurricaneView
{
    class HtmlDownloader
    {
        private string HtmlPath = string.Empty;
        private string status   = string.Empty;

        public HtmlDownloader(string path)
        {
            HtmlPath = path;
        }

        internal string GetPage()
        {
            string htmlCode   = string.Empty;
            string url        = HtmlPath;
            
            WebResponse response = null;
            Stream      stream   = null;
            StreamReader reader  = null;

            try
            {
                string line;
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create( url );
                request.UserAgent      = Globals._UserAgent;
                request.Proxy          = WebRequest.DefaultWebProxy;
                response               = request.GetResponse();
                stream                 = response.GetResponseStream();

                // Lets the form process pending messages once, after the response has arrived and
                // before the body is read.
                System.Windows.Forms.Application.DoEvents();
                reader                 = new StreamReader( stream );
                // Every line gets CRLF appended, so line endings are normalised and a trailing
                // CRLF is added: "a\nb" becomes "a\r\nb\r\n".
                while ((line = reader.ReadLine()) != null)
                    htmlCode += line + "\r\n";
            }
            catch (WebException ex)
            {
                status = string.Format( "URL Error: {0}", ex.Message );
            }
            catch (IOException ex)
            {
                status = string.Format( "IO Error: {0}", ex.Message );
            }
            finally
            {
                if (reader   != null) reader.Close();
                if (stream   != null) stream.Close();
                if (response != null) response.Close();
            }

            return htmlCode;
        }
    }
}
