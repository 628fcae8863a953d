/*
 * Plain data classes for a club's setup: club listings, competitions with display labels, and the
 * app configuration with colours, sponsors, RSS and Twitter lists. The share texts take a
 * translated format string and fill it with the club name and a short link that ends in the
 * current club code.
 */
using System;
using System.Collections.Generic;
using SybeDex.BL.Contracts;
using RestSharp.Deserializers;
using SQLite;
using SybeDex.DAL;
using SybeDex.SAL;

namespace SybeDex.BL
{
    public class DWSClub
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Logo { get; set; }
        public string Adres { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string Proef_Abonnement { get; set; }
    }

    public class Competitie
    {
        public string CompName { get; set; }
        public string CompType { get; set; }
        public string CompId { get; set; }
        public string ClassName { get; set; }
        public string PouleName { get; set; }
        public string District { get; set; }
        public string ClassId { get; set; }
        public string PouleId { get; set; }
        public string TeamId { get; set; }
        public string TeamAanduiding { get; set; }

        /// <summary>
        /// Cup competitions (CompType "B") show only the competition name; the others show name and
        /// class joined by ", ". For example, CompName "Hoofdklasse" with ClassName "A" gives
        /// "HOOFDKLASSE, A".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (CompType.ToStringSave() == "B") { return CompName.ToStringSave().ToUpper(); }
                else
                {
                    return (CompName.ToStringSave() + ", " + ClassName.ToStringSave()).ToUpper();
                }
            }
        }

        /// <summary>
        /// Types "B" and "V" map to fixed translated labels, and any other type falls back to
        /// DisplayName.
        /// </summary>
        public string DisplayNameShort
        {
            get
            {
                if (CompType.ToStringSave() == "B")
                {
                    return Extensions.Translate("BEKER");
                }
                else if (CompType.ToStringSave() == "V")
                {
                    return Extensions.Translate("VRIENDSCHAPPELIJK");
                }
                else
                {
                    return this.DisplayName;
                }
            }
        }
    }

    public class Config : BusinessEntityBase
    {
        public string Clubnaam { get; set; }
        public string PHPSESSID { get; set; }

        public string Logo { get; set; }
        /// <summary>
        /// Returns Logo unchanged; there is no URL building here.
        /// </summary>
        public string LogoUrl { get { return Logo; } }

        public Colors Kleuren { get; set; }

        public List<Sponsor> Appsponsors { get; set; }

        public List<RSSFeed> Rss { get; set; }

        public List<Twitter> Twitter { get; set; }

        public List<Twittertag> Twittertags { get; set; }

        /// <summary>
        /// The string array is passed as the params argument array, so {0} in the template becomes
        /// the club name and {1} the short link.
        /// </summary>
        public string ShareTwitter { get { return string.Format(Extensions.Translate("delen_app_twitter"), new string[] { Clubnaam, "http://shortlink.example/" + ApiParserDWS.Default.ClubCode }); } }
        public string ShareFacebook { get { return string.Format(Extensions.Translate("delen_app_facebook"), new string[] { Clubnaam, "http://shortlink.example/" + ApiParserDWS.Default.ClubCode }); } }
        /// <summary>
        /// No arguments are passed, so a placeholder in this template would make string.Format
        /// throw a FormatException.
        /// </summary>
        public string ShareMailTitle { get { return string.Format(Extensions.Translate("delen_app_mail_titel"), new string[] { }); } }
        public string ShareMail { get { return string.Format(Extensions.Translate("delen_app_mail"), new string[] { Clubnaam, "http://shortlink.example/" + ApiParserDWS.Default.ClubCode }); } }
        public string Code { get; set; }
    }

    public class Colors
    {
        public string Foreground { get; set; }
        public string Background1 { get; set; }
        public string Background2 { get; set; }
        public string Verloop { get; set; }
    }

    /// <summary>
    /// Class for rss subscribtions
    /// </summary>
    public class RSSFeed
    {
        public string Bron { get; set; }
        public string Rssdefault { get; set; }
        public string Prof_rss { get; set; }
        public string Bronvermelding { get; set; }
        /// <summary>
        /// True only when Rssdefault is exactly "browser", with case counted.
        /// </summary>
        public bool OpenInBrowser { get { if (!string.IsNullOrEmpty(Rssdefault) && Rssdefault == "browser") { return true; } return false; } }
        /// <summary>
        /// Built from Bron's hash code, so two feeds with the same Bron share an Id; reading it
        /// throws when Bron is null.
        /// </summary>
        public string Id { get { return Bron.GetHashCode().ToString(); } }
    }

    public class Twitter
    {
        public string Value { get; set; }
    }

    public class Twittertag
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
