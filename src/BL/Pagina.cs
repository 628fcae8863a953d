/*
 * Content page stored through SQLite and linked to a menu by MenuId, which RestSharp fills from
 * "pagina_rubriek_id". Html merges the fields into an embedded page template. The URL properties
 * turn stored file names into full addresses under one fixed upload base.
 */
using System;
using System.Web;
using SQLite;
using SybeDex.BL.Contracts;
using SybeDex.DAL;
using RestSharp.Deserializers;

namespace SybeDex.BL
{
    public class Pagina : BusinessEntityBase
    {
        [Indexed]
        public string Id { get; set; }
        [DeserializeAs(Name = "pagina_rubriek_id")]
        public string MenuId { get; set; }
        public string Naam { get; set; }
        public string Tekst { get; set; }
        public string Afbeelding { get; set; }
        public string Icoon { get; set; }
        public int Volgorde { get; set; }

        public int Screentype { get; set; }

        /// <summary>
        /// An empty Icoon gives "", so callers can test for a missing icon.
        /// </summary>
        public string IcoonUrl {
            get 
            {
                if (!string.IsNullOrEmpty(Icoon))
                    return "http://content.example/upload/" + Icoon;
                return "";
            }
        }

        public string AfbeeldingUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(Afbeelding))
                    return "http://content.example/upload/" + Afbeelding;
                return "";
            }
        }

        /// <summary>
        /// Each placeholder is replaced only when its value is present. Naam and Tekst go in
        /// unencoded, so Tekst can carry HTML, while the image address is HTML-encoded inside an
        /// img tag. Utils.HtmlReplaceOS and then Utils.CleanTags run afterwards. An empty or null
        /// template is returned as it is.
        /// </summary>
        public string Html
        {
            get
            {
                string s = Utils.GetEmbeddedResource("Html", "Template_Pagina.html");
                if (!string.IsNullOrEmpty(s))
                {
                    if (!string.IsNullOrEmpty(Naam))
                        s = s.Replace("[#TITLE#]", Naam);
                    if (!string.IsNullOrEmpty(Tekst))
                        s = s.Replace("[#CONTENT#]", Tekst);
                    if (!string.IsNullOrEmpty(AfbeeldingUrl))
                    {
                        var imgs = "<img src='" + HttpUtility.HtmlEncode(AfbeeldingUrl) + "' width='100%' />";

                        s = s.Replace("[#IMAGE#]", imgs);
                    }
                    s = Utils.HtmlReplaceOS(s);
                    s = Utils.CleanTags(s);
                }

                return s;
            }
        }

        /// <summary>
        /// Undefined stored values fall back to HTMLPAGINA.
        /// </summary>
        public ScreenType Type
        {
            get
            {
                if (!Enum.IsDefined(typeof(ScreenType), Screentype))
                    return ScreenType.HTMLPAGINA;

                return (ScreenType)Screentype;
            }
        }
    }
}
