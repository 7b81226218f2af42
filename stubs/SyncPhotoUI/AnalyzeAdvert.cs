// Stand-in for SyncPhotoUI.Controls.WebBrowseControl.AnalyzeAdvert of the maker's SyncPhotoUI library (not available):
// reads the advert of a trigger from the news XML at AdvertXmlPath
// (newsinfo/software/target/trigger[@name] holding newsid, display and mode/*[@language] with width, height, head, url)
// and counts the times each advert was shown in AdvertConfig.ini beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SyncPhotoUI.Controls.WebBrowseControl
{
    public class AnalyzeAdvert
    {
        private static readonly AnalyzeAdvert _instence = new AnalyzeAdvert();

        public static AnalyzeAdvert CreateInstence()
        {
            return _instence;
        }

        public string AdvertXmlPath { get; set; }

        private string ConfigIniPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(AdvertXmlPath)), "AdvertConfig.ini"); }
        }

        /// <summary>
        /// The advert of the first trigger of that name, or null when there is none or it has been shown its display count.
        /// </summary>
        public AdvertDataModel FindDisplayData(TriggerEnum trigger)
        {
            if (String.IsNullOrEmpty(AdvertXmlPath) || !File.Exists(AdvertXmlPath))
            {
                return null;
            }
            XDocument doc;
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(AdvertXmlPath, settings))
            {
                doc = XDocument.Load(reader);
            }
            XElement node = doc.Descendants("trigger").FirstOrDefault(t => (string)t.Attribute("name") == trigger.ToString());
            if (node == null)
            {
                return null;
            }
            AdvertDataModel model = new AdvertDataModel();
            model.NewsID = (string)node.Element("newsid") ?? "";
            int display;
            if (Int32.TryParse((string)node.Element("display"), out display) && display > 0)
            {
                model.DisplayCount = display - ReadShownCounts().Where(p => p.Key == model.NewsID).Select(p => p.Value).FirstOrDefault();
                if (model.DisplayCount <= 0)
                {
                    return null;
                }
            }
            foreach (XElement text in node.Elements("mode").Elements())
            {
                double width, height;
                Double.TryParse((string)text.Element("width"), out width);
                Double.TryParse((string)text.Element("height"), out height);
                model.AdvertTextList.Add(new AdvertTextModel
                {
                    Language = (string)text.Attribute("language") ?? "",
                    HeadText = (string)text.Element("head"),
                    Url = (string)text.Element("url"),
                    Width = width,
                    Height = height
                });
            }
            return model;
        }

        /// <summary>
        /// Counts one more showing of the advert.
        /// </summary>
        public void UpdateAdvertConfigIniFile(string newsID)
        {
            if (String.IsNullOrEmpty(AdvertXmlPath) || String.IsNullOrEmpty(newsID))
            {
                return;
            }
            Dictionary<string, int> counts = ReadShownCounts();
            int shown;
            counts.TryGetValue(newsID, out shown);
            counts[newsID] = shown + 1;
            File.WriteAllLines(ConfigIniPath, new[] { "[Advert]" }.Concat(counts.Select(p => p.Key + "=" + p.Value)));
        }

        private Dictionary<string, int> ReadShownCounts()
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            if (File.Exists(ConfigIniPath))
            {
                foreach (string line in File.ReadAllLines(ConfigIniPath))
                {
                    string[] parts = line.Split('=');
                    int count;
                    if (parts.Length == 2 && Int32.TryParse(parts[1], out count))
                    {
                        counts[parts[0]] = count;
                    }
                }
            }
            return counts;
        }
    }
}
