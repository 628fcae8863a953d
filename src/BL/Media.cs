/*
 * Represents one uploaded photo, video or report and derives its date, week number, kind and
 * thumbnail address from the raw strings. MediaType is the central switch: NewsType and UrlThumb
 * both branch on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;

namespace SybeDex.BL
{
    public class Media
    {
        private string _titel;

        public string Type { get; set; }
        public string MatchId { get; set; }
        public string Url { get; set; }

        public string Titel
        {
            get { return _titel; }
            set { _titel = HttpUtility.HtmlDecode(value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string UploadTime { get; set; }
        public List<string> Teams { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Parses UploadTime with the current culture; a missing or unparseable value gives
        /// DateTime.MinValue, which Weeknummer passes on to Utils.GetWeek.
        /// </summary>
        public DateTime Date
        {
            get
            {
                DateTime date;
                if (!DateTime.TryParse(UploadTime, out date))
                    return DateTime.MinValue;
                return date;
            }
        }

        public int Weeknummer
        {
            get
            {
                return Utils.GetWeek(Date);
            }
        }

        /// <summary>
        /// Compares Type case-insensitively with the enum names, so "VIDEO" and "video" both match.
        /// Every other value falls back to Verslag.
        /// </summary>
        public MediaType MediaType
        {
            get
            {
                if (Type.ToLower() == MediaType.Afbeelding.ToString().ToLower())
                    return MediaType.Afbeelding;
                if (Type.ToLower() == MediaType.Video.ToString().ToLower())
                    return MediaType.Video;

                return MediaType.Verslag;
            }
        }

        /// <summary>
        /// Verslag has no news type of its own and maps to Unknown.
        /// </summary>
        public NewsItemType NewsType
        {
            get
            {
                if (MediaType == MediaType.Afbeelding)
                    return NewsItemType.MediaPhoto;
                if (MediaType == MediaType.Video)
                    return NewsItemType.MediaVideo;
                return NewsItemType.Unknown;
            }
        }

        /// <summary>
        /// Photos swap the "520x250" size segment for "105x80". Videos build a thumbnail address
        /// from the YoutubeVideoRegex match, with "/v/" changed to "/vi/". A report, an empty Url
        /// or a video Url without a match gives an empty string.
        /// </summary>
        public string UrlThumb
        {
            get {
                var url_thumb = "";

                if (!string.IsNullOrEmpty(Url))
                {
                    if (MediaType == MediaType.Afbeelding)
                    {
                        return Url.Replace("520x250", "105x80");
                    }
                    else if (MediaType == MediaType.Video)
                    {
                        System.Text.RegularExpressions.Match match = Utils.YoutubeVideoRegex.Match(Url);
                        if (match.Length > 0)
                        {
                            url_thumb = "http://img." + match.Value.Replace("/v/", "/vi/") + "/1.jpg";
                        }
                    }
                }
                return url_thumb;
            }
        }
    }
}
