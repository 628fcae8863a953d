/*
 * Holds one tweet as a SQLite row and derives display values from it. The properties marked Ignore
 * are computed on each read and are not stored: the author link and handle, a short relative age,
 * and Html. Html fills an embedded template with encoded author links, the post text from
 * TextAsHtml and the image, then passes the result through the Utils cleanup steps.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
    public class Tweet : BusinessEntityBase
    {
        private static readonly Regex _parseUrls = new Regex(
            @"\b(([\w-]+://?|www[.])[^\s()<>]+(?:\([\w\d]+\)|([^\p{P}\s]|/)))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _parseMentions = new Regex(
  @"(^|\W)@([A-Za-z0-9_]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public string Author { get; set; }
        public string Screenname { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Url { get; set; }
        public string ImageUrl { get; set; }
        public DateTime Published { get; set; }

        [SQLite.Ignore]
        public string AuthorUrl
        { get { return "http://twitter.com/" + Screenname; } }

        [SQLite.Ignore]
        public string FormattedAuthor
        { get { return "@" + Screenname; } }

        [SQLite.Ignore]
        public string RealName
        { get { return Author; } }

        [SQLite.Ignore]
        public string FormattedTime
        {
            get
            {
                // Published is compared with the local current time. For example, 45 minutes gives
                // "45m", 90 minutes gives "1u" and 5.4 hours gives "5u". Because {0:0} rounds,
                // 59.7 minutes gives "60m". A future Published gives a negative span and takes the
                // first branch.
                TimeSpan t = DateTime.Now - Published;
                if (t.TotalMinutes < 1)
                    return "nu";
                else if (t.TotalMinutes < 2)
                    return "1m";
                else if (t.TotalMinutes < 60)
                    return string.Format("{0:0}m", t.TotalMinutes);
                else if (t.TotalMinutes < 120)
                    return "1u";
                else if (t.TotalHours < 24)
                    return string.Format("{0:0}u", t.TotalHours);
                else if (t.TotalHours < 48)
                    return "1d";
                else
                    return string.Format("{0:0}d", t.TotalDays);
            }
        }

        [SQLite.Ignore]
        public string Html
        {
            get
            {
                // A null or empty template is returned as it is, without any substitutions.
                string html = Utils.GetEmbeddedResource("Html", "Template_Twitter.html");
                if (!string.IsNullOrEmpty(html))
                {
                    string format = "<a href='" + WebUtility.HtmlEncode(AuthorUrl) + "' border=0>{0}</a>";
                    html = html.Replace("[#USERNAME#]", string.Format(format, WebUtility.HtmlEncode(Author)));
                    html = html.Replace("[#TWITTERID#]", string.Format(format, WebUtility.HtmlEncode(FormattedAuthor)));
                    // Not encoded here, because TextAsHtml encodes the content itself.
                    html = html.Replace("[#CONTENT#]", TextAsHtml());
                    html = html.Replace("[#IMAGE#]", string.Format(format, "<img src='" + WebUtility.HtmlEncode(ImageUrl) + "' width='100%' />"));
                    html = Utils.HtmlReplaceOS(html);
                    html = Utils.CleanTags(html);
                }
                return html;
            }
        }

        /// <summary>
        /// Encodes first, then links URLs, then mentions. Each match is wrapped once where it
        /// stands, so a repeated URL or mention, or one that starts another, is linked once. A
        /// mention inside a link just added can still be matched.
        /// </summary>
        public string TextAsHtml()
        {
            string text = Content;

            if (!string.IsNullOrEmpty(text))
            {
                // Encoding before matching keeps raw markup in the post inert. It also turns &
                // into &amp; before the URL pattern runs.
                text = WebUtility.HtmlEncode(text);
                // The link is built from the already encoded match, so an & in a URL appears as
                // &amp; in both the href and the link text.
                text = _parseUrls.Replace(text, match => string.Format("<a href=\"{0}\" target=\"_blank\">{0}</a>", match.Value));

                text = _parseMentions.Replace(text, match =>
                {
                    // valid mention
                    if (match.Groups.Count == 3)
                    {
                        var username = match.Groups[2].Value;
                        var usernameFormatted = "@" + username;

                        // Group 1 is written back so that the space or punctuation consumed before
                        // the @ survives; for example, "hi @bob" keeps "hi " in front of the link.
                        return match.Groups[1].Value + string.Format("<a href=\"http://twitter.com/{0}\" target=\"_blank\">{1}</a>", username, usernameFormatted);
                    }
                    return match.Value;
                });
            }
            return text;
        }
    }
}
