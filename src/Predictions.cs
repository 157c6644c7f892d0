/*
 * Reads one basin's RSS feed. For each item whose title contains " Graphics", it downloads a
 * forecast map into PredictionMaps, keyed by the storm name before that word. GetFeed runs the
 * channel node and then each item node through ProcessNode. ProcessNode overwrites the shared
 * Title, Link and Time fields and then calls AddPredictionMap. That method scrapes the item's page
 * for a printer-friendly image path and fetches it relative to the feed host. RSSDateParse turns
 * an RSS date with a zone abbreviation into a GMT-adjusted time.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.XPath;

namespace HurricaneView
{
    class Predictions
    {
        public string Title;
        public string Link;
        public string Time;
        public string Lat;
        public string Lon;
        public string TClass;
        public Dictionary<string, Image> PredictionMaps = new Dictionary<string, Image>();

        private string feedUrl = string.Empty;
        private string feedHost = string.Empty;

        private string feedXPath = "/rss/channel/item";
        private string channelXPath = "/rss/channel";
        private string rssTitle = "title";
        private string rssLink = "link";
        private string rssTime = "description";

        public Predictions()
        {
            feedUrl = Globals.BasinFeed_Atlantic;
            feedHost = feedUrl.Substring(0, feedUrl.IndexOf('/', 7));
        }

        public void GetFeed()
        {
            // Any download or parse exception is caught and dropped, so the map may be partly
            // filled and the fields hold whatever was set before the failure.
            try
            {
                // Get the main feed.
                XPathDocument feedDoc = new XPathDocument(feedUrl);

                // Get feed info
                XPathNavigator xPathNavigatorChannel = feedDoc.CreateNavigator();
                // Descendants of the channel include every item's elements, so after this pass the
                // fields hold the last matching values found anywhere in the channel.
                XPathNodeIterator channelNodes = xPathNavigatorChannel.Select(channelXPath);
                while (channelNodes.MoveNext())
                {
                    ProcessNode(channelNodes.Current);
                }

                // Get feed items
                XPathNavigator xPathNavigatorItem = feedDoc.CreateNavigator();
                XPathNodeIterator itemNodes = xPathNavigatorItem.Select(feedXPath);
                while (itemNodes.MoveNext())
                {
                    ProcessNode(itemNodes.Current);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToUpper. When several matching elements appear
        /// under one node, the last one in document order wins.
        /// </summary>
        private void ProcessNode(XPathNavigator lstNav)
        {
            XPathNodeIterator lstNodes = lstNav.SelectDescendants(XPathNodeType.Element, false);

            Lat = string.Empty;

            while (lstNodes.MoveNext())
            {
                string nodeName = lstNodes.Current.Name;

                if (nodeName.ToUpper() == rssTitle.ToUpper())
                {
                    Title = lstNodes.Current.Value;
                }
                if (nodeName.ToUpper() == rssLink.ToUpper())
                {
                    Link = lstNodes.Current.Value;
                }
                if (nodeName.ToUpper() == rssTime.ToUpper())
                {
                    Time = lstNodes.Current.Value;
                }
            }

            // If this is a Graphics Article, add it into the Prediction Maps.
            int graphicsIndex = Title.IndexOf(" Graphics");
            // "Hurricane X Graphics" gives the key "Hurricane X". The link used is whatever Link
            // held after this node's scan.
            if (graphicsIndex != -1)
            {
                AddPredictionMap(Title.Substring(0, graphicsIndex), Link);
            }
        }

        private void AddPredictionMap(string title, string link)
        {
            // Get the linked image for the Prediction Map.
            string imagePath = link.Substring(0, link.IndexOf('?')) + "?5day?large";

            // Scrape the HTML for the Printer Friendly Link
            string largeImageLink = ScrapeImageLink(imagePath);

            // Initialize our ImageHandler object
            ImageHandler imgHandler = new ImageHandler();

            // The scraped path is host-relative, so the feed host is prefixed; an empty scrape
            // leaves just the host URL.
            Image image = imgHandler.GetImage(feedHost + largeImageLink);
            if (image != null)
            {
                // A storm name already present, such as one the channel pass added, gets the newer
                // map.
                PredictionMaps[title] = image;
            }
        }

        private string ScrapeImageLink(string link)
        {
            HtmlDownloader dl = new HtmlDownloader(link);

            string results = dl.GetPage();
            string[] lines = results.Split('\n');
            foreach (string l in lines)
            {
                if (l.IndexOf("Printer Friendly") != -1)
                {
                    // Takes the text between the first and last double quote on the line, so
                    // href="/img/a.gif" yields /img/a.gif. The result is only clean when the line
                    // holds one quoted value.
                    return l.Substring(l.IndexOf('"') + 1, l.LastIndexOf('"') - l.IndexOf('"') - 1);
                }
            }

            // PATH NOT FOUND
            return string.Empty;
        }

        /// <summary>
        /// Returns DateTime.MinValue for an empty string. Otherwise the input must end with a space
        /// and a zone token.
        /// </summary>
        private DateTime RSSDateParse(string s)
        {
            // Test to see if the string is non-blank
            if (s == string.Empty)
            {
                return DateTime.MinValue;
            }

            // Pull out the Time Zone
            string strTimeZone = s.Substring(s.LastIndexOf(' ') + 1);

            // Remove Time Zone, and parse the time
            string strTime = s.Substring(0, s.LastIndexOf(' ')) + " GMT";
            // The zone token is swapped for "GMT" so Parse reads the clock time as GMT, and the
            // real zone is applied afterwards.
            DateTime retTime = DateTime.Parse(strTime);

            double hourOffset = 0;
            switch (strTimeZone)
            {
                case "UT":
                case "GMT":
                    hourOffset = 0;
                    break;
                case "EDT":
                    hourOffset = -4;
                    break;
                case "EST":
                case "CDT":
                    hourOffset = -5;
                    break;
                case "CST":
                case "MDT":
                    hourOffset = -6;
                    break;
                case "MST":
                case "PDT":
                    hourOffset = -7;
                    break;
                case "PST":
                    hourOffset = -8;
                    break;
                default:
                    hourOffset = 0;
                    break;
            }

            // Subtracting the offset moves local time to GMT: "10:00 EDT" has offset -4, so it
            // becomes 14:00. Unlisted zones count as 0.
            return retTime.AddHours(-hourOffset);
        }
    }
}
