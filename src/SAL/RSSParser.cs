/*
 * Downloads one RSS feed and turns each /rss/channel/item into a new T, tagged with the feed's Id
 * and Bronvermelding. Refresh must be called before AllItems holds anything. Items are collected
 * in a local list and assigned at the end, even after an exception has been logged. A failed
 * download therefore gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using SybeDex.BL;
using SybeDex.Common.Net;

namespace SybeDex.SAL
{
    /// <summary>
    /// Reads an RSS 2.0 feed (feed.Bron) into entries: title, description, pubDate, link and an image
    /// enclosure.
    /// </summary>
    public class RSSParser<T> where T : RSSEntry, new()
    {
        private readonly RSSFeed feed;

        public List<T> AllItems { get; private set; } = new List<T>();

        public RSSParser(RSSFeed feed)
        {
            this.feed = feed;
        }

        /// <summary>
        /// Downloads and parses the feed synchronously. When that fails AllItems is left empty.
        /// </summary>
        public void Refresh()
        {
            var items = new List<T>();
            try
            {
                var doc = new XmlDocument();
                using (ApiWebClient wc = new ApiWebClient(30 * 1000))
                {
                    doc.Load(new MemoryStream(wc.DownloadData(feed.Bron)));
                }
                foreach (XmlNode node in doc.SelectNodes("/rss/channel/item"))
                {
                    DateTime published;
                    // TryParse's result is ignored, so an absent or unreadable pubDate leaves
                    // published at DateTime.MinValue.
                    DateTime.TryParse(GetText(node, "pubDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out published);
                    // A missing title, description or link becomes "", but a missing enclosure url
                    // gives a null Image.
                    items.Add(new T
                    {
                        Title = GetText(node, "title"),
                        Content = GetText(node, "description"),
                        Published = published,
                        Url = GetText(node, "link"),
                        Image = node.SelectSingleNode("enclosure/@url")?.Value,
                        FeedId = feed.Id,
                        FeedSource = feed.Bronvermelding
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RSSParser " + feed.Bron + " : " + ex.Message);
            }
            AllItems = items;
        }

        private static string GetText(XmlNode node, string name)
        {
            // The name is a relative XPath, so only the item's own child elements are searched.
            return node.SelectSingleNode(name)?.InnerText ?? "";
        }
    }
}
