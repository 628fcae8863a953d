/*
 * Wraps a match, a photo or video, a media list, a feed entry or a tweet as one news entry with
 * common Type, Date, Title and SubTitle. The constructor inspects the runtime type once and fills
 * these. The typed accessors cast the stored object back only when Type matches, and return null
 * otherwise.
 */
using System;
using System.Collections.Generic;

namespace SybeDex.BL
{
    public class NewsItem
    {
        private readonly object _item;

        /// <summary>
        /// Defaults come first, so an unrecognised object or an empty media list ends up Unknown,
        /// with DateTime.MinValue and empty titles. Info is set only for matches.
        /// </summary>
        public NewsItem(object item)
        {
            _item = item;  
            Type = NewsItemType.Unknown;
            Date = DateTime.MinValue;
            Title = "";
            SubTitle = "";

            if (_item is MatchBase)
            {
                Type = NewsItemType.Match;
                Date = Match.Date;
                Title = Match.Title;
                // A found competition supplies its display name; a null from Competitie falls back
                // to the translated competition type.
                if (Match.Competitie != null)
                    SubTitle = Match.Competitie.DisplayName;
                else
                    SubTitle = Match.DisplayCompetitieType;
                Info = Match.StateText;
            }
            else if (_item is Media)
            {
                SetMediaType((Media)_item);
            }
            else if (_item is List<Media>)
            {
                var lmedia = (List<Media>)item;
                if (lmedia != null && lmedia.Count > 0)
                {
                    // The first element decides the type and date for the whole list.
                    SetMediaType(lmedia[0]);
                    return;
                }
            }
            else if (_item is RSSEntry)
            {
                Type = NewsItemType.Rss;
                Date = RSSEntry.Published;
                Title = "NIEUWS";
                SubTitle = RSSEntry.Title;
            }
            else if (_item is Tweet)
            {
                Type = NewsItemType.Twitter;
                Date = Tweet.Published;
                Title = Tweet.FormattedAuthor;
                SubTitle = Tweet.Title;
            }
        }

        public NewsItemType Type { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Info { get; set; }
            
        public MatchBase Match
        {
            get { 
                return Type == NewsItemType.Match
                    ? (MatchBase)_item
                    : null;
            }
        }

        public RSSEntry RSSEntry
        {
            get
            {
                return Type == NewsItemType.Rss
                    ? (RSSEntry)_item
                    : null;
            }
        }

        public Tweet Tweet
        {
            get
            {
                return Type == NewsItemType.Twitter
                    ? (Tweet)_item
                    : null;
            }
        }

        /// <summary>
        /// A single Media is wrapped in a one-element list, so callers always get a list. A report
        /// leaves Type Unknown and yields null here.
        /// </summary>
        public List<Media> Media
        {
            get
            {
                if (Type == NewsItemType.MediaPhoto || Type == NewsItemType.MediaVideo)
                {
                    if (_item is Media)
                        return new List<Media>() { (Media)_item };
                    return (List<Media>)_item;
                }
                return null;
            }
        }

        /// <summary>
        /// Only photos and videos change Type. For a report, Type keeps its earlier value while
        /// Date is still copied.
        /// </summary>
        private void SetMediaType(Media item) 
        {
            if (item.MediaType == MediaType.Afbeelding)
            {
                Type = NewsItemType.MediaPhoto;
            }
            else if (item.MediaType == MediaType.Video)
            {
                Type = NewsItemType.MediaVideo;
            }
            Date = item.Date;
        }
    }
}
