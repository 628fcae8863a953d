/*
 * News page whose Html fills the same embedded page template as Pagina, from Title, Body and File.
 */
using System;
using System.Web;
using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
    public class PaginaDWS
    {
        /// <summary>
        /// Setters HTML-decode incoming text; getters pass the stored value through ToStringSave.
        /// </summary>
        private string _title;

        public string NewsId { get; set; }

        public string Title
        {
            get { return _title.ToStringSave(); }
            set { _title = HttpUtility.HtmlDecode(value); }
        }

        private string _body;
        public string Body
        {
            get { return _body.ToStringSave(); }
            set { _body = HttpUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Used directly as the image src, HTML-encoded, with no base address added.
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// [Ignore] keeps the generated markup out of the table. Body is inserted unencoded, and a
        /// missing value leaves its placeholder to the later Utils calls.
        /// </summary>
        [Ignore]
        public string Html
        {
            get
            {
                string s = Utils.GetEmbeddedResource("Html", "Template_Pagina.html");
                if (!string.IsNullOrEmpty(s))
                {
                    if (!string.IsNullOrEmpty(Title))
                        s = s.Replace("[#TITLE#]", Title);
                    if (!string.IsNullOrEmpty(Body))
                        s = s.Replace("[#CONTENT#]", Body);
                        
                    if (!string.IsNullOrEmpty(File))
                    {
                        var imgs = "<img src='" + HttpUtility.HtmlEncode(File) + "' width='100%' />";
                        s = s.Replace("[#IMAGE#]", imgs);
                    }
                    s = Utils.HtmlReplaceOS(s);
                    s = Utils.CleanTags(s);
                }

                return s;
            }
        }
    }
}
