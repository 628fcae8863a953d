/*
 * Feed article stored through SQLite and rendered to HTML by filling the embedded news template.
 */
using System;
using System.Web;
using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
    public class RSSEntry : BusinessEntityBase
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime Published { get; set; }
        public string Url { get; set; }
        public string Image { get; set; }
        public string FeedId { get; set; }
        public string FeedSource { get; set; }
        public bool Prof { get; set; }

        /// <summary>
        /// Strips table, tr and td tags from Content but keeps their text, and writes the result
        /// back into Content, so the property itself changes on each read. Title, link, image and
        /// source are HTML-encoded; Content is not. A DateTime.MinValue date blanks the date slot.
        /// The "meer" link is added only for a Url outside one fixed news-feed path; otherwise a
        /// non-breaking space fills that slot. Image and source placeholders stay when those values
        /// are empty.
        /// </summary>
        [Ignore]
        public string Html
        {
            get
            {
                string s = Utils.GetEmbeddedResource("Html", "Template_Nieuws.html");
                if (!string.IsNullOrEmpty(s))
                {
                    Content = Content.RemoveHtmlTagButLeaveContent("table", "");
                    Content = Content.RemoveHtmlTagButLeaveContent("tr", "");
                    Content = Content.RemoveHtmlTagButLeaveContent("td", "");

                    s = s.Replace("[#TITLE#]", HttpUtility.HtmlEncode(Title));
                    
                    if (Published == DateTime.MinValue)
                        s = s.Replace("[#DATE#]", "");
                    else
                        s = s.Replace("[#DATE#]", Published.ToString("dd-MM-yyyy"));

                    s = s.Replace("[#CONTENT#]", Content);
                    if (!string.IsNullOrEmpty(Url) && Url.IndexOf("http://newsfeed.example/clubnews/") == -1)
                        s = s.Replace("[#MORE#]", "<a href='" + HttpUtility.HtmlEncode(Url) + "'>meer</a>");
                    else
                        s = s.Replace("[#MORE#]", "&nbsp;");
                    if (!string.IsNullOrEmpty(Image))
                        s = s.Replace("[#IMAGE#]", "<img src='" + HttpUtility.HtmlEncode(Image) + "' width='100%' />");
                    if (!string.IsNullOrEmpty(FeedSource))
                        s = s.Replace("[#BRON#]", "Bron: " + HttpUtility.HtmlEncode(FeedSource));

                    s = Utils.HtmlReplaceOS(s);
                    s = Utils.CleanTags(s);
                }

                return s;
            }
        }
    }
}
