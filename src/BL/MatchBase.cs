/*
 * Models a match from raw feed strings and derives what screens show: parsed date, formatted time,
 * state, score or exception text, competition and share text. The raw Datum, Tijd and
 * Bijzonderheden are hidden from the editor in favour of Date, Time and Exception. ClubTeamId
 * resolves and caches which side belongs to the club through AppData, and ClubTeam and Competitie
 * build on that id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using SybeDex.DAL;

namespace SybeDex.BL
{
    public class MatchBase
    {
        private string _thuisclub;
        private string _uitclub;

        public string MatchId { get; set; }
        public string Wedstrijdnummer { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Datum { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Tijd { get; set; }

        public string ThuisClub
        {
            get { return _thuisclub; }
            set { _thuisclub = HttpUtility.HtmlDecode(value); }
        }

        public string ThuisLogo { get; set; }
        public string ThuisTeamId { get; set; }

        public string UitClub
        {
            get { return _uitclub; }
            set { _uitclub = HttpUtility.HtmlDecode(value); }
        }

        public string UitLogo { get; set; }
        public string UitTeamId { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Bijzonderheden { get; set; }
        public string Scheidsrechter { get; set; }
        public string CompType { get; set; }
        public string Wedstrijddag { get; set; }
        public string PuntenTeam1 { get; set; }
        public string PuntenTeam2 { get; set; }
        public string District { get; set; }
        public string CompId { get; set; }
        public string ClassId { get; set; }
        public string PouleId { get; set; }

        public string Title {
            get { return ThuisClub + " - " + UitClub; }
        }

        /// <summary>
        /// Joins Datum with the formatted Time, so a Tijd of "1430" contributes "14:30", and parses
        /// with the current culture. Any failure, including a missing date, returns
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Date
        {
            get
            {
                DateTime date;
                if (!DateTime.TryParse(Datum + " " + Time, out date))
                    return DateTime.MinValue;
                return date;
            }
        }

        /// <summary>
        /// A score on either side means Result. With no scores, an empty Bijzonderheden means
        /// Program and any code there means Result. For example, empty scores with Bijzonderheden
        /// "ADO" give Result.
        /// </summary>
        public MatchState State
        {
            get 
            {
                if (!string.IsNullOrEmpty(PuntenTeam1))
                    return MatchState.Result;

                if (!string.IsNullOrEmpty(PuntenTeam2))
                    return MatchState.Result;

                if (string.IsNullOrEmpty(Bijzonderheden))
                    return MatchState.Program;

                return MatchState.Result;
            }
        }

        /// <summary>
        /// Exception text wins first. Otherwise a result shows "PuntenTeam1-PuntenTeam2", such as
        /// "3-1", or "3-" when only one score is filled. Anything else shows the formatted Time.
        /// </summary>
        public string StateText
        {
            get
            {
                if (! string.IsNullOrEmpty(Exception))
                    return Exception;
                
                if (State == MatchState.Result)
                    return PuntenTeam1 + "-" + PuntenTeam2;

                return Time;
            }
        }

        /// <summary>
        /// Collapses six codes into "AFG" and six others into "GEST". Any other value, including
        /// null or empty, passes through unchanged. Both lists are rebuilt on each read.
        /// </summary>
        public string Exception
        {
            get {
                var afgelast = new List<string>(new string[] { "ADO", "ADB", "BNO", "TNO", "SNO", "TAS" });
                var gestaakt = new List<string>(new string[] { "GOB", "GOT", "GVS", "GWO", "GWT", "GWW" });
                
                if (afgelast.IndexOf(Bijzonderheden) > -1)
                    return "AFG";
                if (gestaakt.IndexOf(Bijzonderheden) > -1)
                    return "GEST";
                return Bijzonderheden;
            }
        }

        public string ExceptionDescription
        {
            get
            {
                var s = Exception;
                
                if (s == "AFG")
                    return "Afgelast";
                if (s == "GEST")
                    return "Gestaakt";
                return s;
            }
        }

        /// <summary>
        /// Inserts a colon before the last two characters: "1430" becomes "14:30" and "930" becomes
        /// "9:30". Null, empty and values of two characters or fewer are returned untouched.
        /// </summary>
        public string Time
        {
            get
            {
                if (!string.IsNullOrEmpty(Tijd) && Tijd.Length > 2)
                    return Tijd.Substring(0, Tijd.Length - 2) + ":" + Tijd.Substring(Tijd.Length - 2, 2);
                return Tijd;
            }
        }

        /// <summary>
        /// Without a cached club team id this only asks AppData. Once ClubTeamId holds an id, the
        /// home side must also equal it; the same holds for the away side below.
        /// </summary>
        public bool ThuisTeamIsOfClub
        {
            get
            {
                if (!string.IsNullOrEmpty(_clubteamid))
                    return ThuisTeamId == _clubteamid && AppData.IsTeamOfClub(ThuisTeamId);
                return AppData.IsTeamOfClub(ThuisTeamId);
            }
        }

        public bool UitTeamIsOfClub
        {
            get 
            {
                if (!string.IsNullOrEmpty(_clubteamid))
                    return UitTeamId == _clubteamid && AppData.IsTeamOfClub(UitTeamId);
                return AppData.IsTeamOfClub(UitTeamId);
            }
        }

        public bool IsFavorite
        {
            get { return DataManager.IsFavorite(ThuisTeamId, UitTeamId); }
        }

        public Team ClubTeam
        {
            get 
            {
                if (!string.IsNullOrEmpty(ClubTeamId))
                    return AppData.Teams.Where(item => item.TeamId == ClubTeamId).FirstOrDefault();
                return new Team();
            }
        }

        private string _clubteamid = "";

        /// <summary>
        /// Home is checked first and caches its id. After that, UitTeamIsOfClub requires the away
        /// id to equal the cached id, so when both sides are club teams the home id is kept. If
        /// neither qualifies, the field stays empty and the lookup repeats on every read.
        /// </summary>
        public string ClubTeamId
        {
            get
            {
                if (!string.IsNullOrEmpty(_clubteamid))
                    return _clubteamid;

                if (ThuisTeamIsOfClub)
                    _clubteamid = ThuisTeamId;

                if (UitTeamIsOfClub)
                    _clubteamid = UitTeamId;
                    
                return _clubteamid;
            }
            set { _clubteamid = value; }
        }

        /// <summary>
        /// Maps CompType case-insensitively: "b" or "B" to Beker, "V" to Vriendschappelijk, "R" to
        /// Regulier. Empty or any other letter gives Onbekend.
        /// </summary>
        public CompetitieType CompetitieType
        {
            get
            {
                if (!string.IsNullOrEmpty(CompType))
                {
                    if (CompType.ToUpper() == "B")
                        return CompetitieType.Beker;
                    else if (CompType.ToUpper() == "V")
                        return CompetitieType.Vriendschappelijk;
                    else if (CompType.ToUpper() == "R")
                        return CompetitieType.Regulier;
                }
                return CompetitieType.Onbekend;
            }
        }

        /// <summary>
        /// Searches the club team's list for this match's CompId. An empty CompId never matches, so
        /// the result can be null. A club team without an id or without a list yields an empty
        /// Competitie.
        /// </summary>
        public Competitie Competitie
        {
            get
            {
                if (!string.IsNullOrEmpty(ClubTeam.TeamId) && !object.Equals(ClubTeam.Competities, null))
                    return ClubTeam.Competities.Where(item => !string.IsNullOrEmpty(item.CompId) && item.CompId == CompId).FirstOrDefault();
                return new Competitie();
            }
        }

        public string DisplayCompetitieType
        {
            get {
                if (CompetitieType == CompetitieType.Vriendschappelijk)
                    return "competitie_vriendschappelijk".Translate();
                if (CompetitieType == CompetitieType.Beker)
                    return "competitie_beker".Translate();
                if (CompetitieType == CompetitieType.Regulier)
                    return "competitie_regulier".Translate();

                return "";
            }
        }

        /// <summary>
        /// Fills a translated format string. A scheduled match gets the current culture's long date
        /// pattern "D" plus the home and away names; a result gets StateText and the date.
        /// </summary>
        public string ShareMatchText
        {
            get {
                if (State == MatchState.Program)
                {
                    return string.Format("delen_wedstrijd".Translate(), Date.ToString("D"), ThuisClub, UitClub);
                }
                if (State == MatchState.Result)
                {
                    return string.Format("delen_wedstrijd_gespeeld".Translate(), StateText, Date.ToString("D"));
                }
                return "";
            }
        }
    }
}
