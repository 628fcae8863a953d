/*
 * Team as delivered by the data source, with name decoding, a count of the competitions it takes
 * part in, a readable match day and a favourite check. Competities holds the list that
 * MatchBase.Competitie searches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using SQLite;
using SybeDex.BL.Contracts;
using SybeDex.DAL;

namespace SybeDex.BL
{
    public class Team
    {
        private string _teamname;

        public string TeamId { get; set; }
        public string TeamName
        {
            get { return _teamname; }
            set { _teamname = HttpUtility.HtmlDecode(value); }
        }

        public string Categorie { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Speeldag { get; set; }

        public string Regulierecompetitie { get; set; }
        public string Bekercompetitie { get; set; }
        public string Nacompetitie { get; set; }

        /// <summary>
        /// Counts only flags exactly equal to "J". For example, Regulierecompetitie "J",
        /// Bekercompetitie "J" and Nacompetitie "N" give 2; a lowercase "j" is not counted.
        /// </summary>
        public int AantalCompetities
        {
            get {
                var count = 0;
                if (Nacompetitie == "J")
                    count++;
                if (Bekercompetitie == "J")
                    count++;
                if (Regulierecompetitie == "J")
                    count++;
                return count;
            }
        }

        public string Name {
            get 
            {
                return TeamName;
            }
        }

        public List<Competitie> Competities { get; set; }

        /// <summary>
        /// Maps the Speeldag code case-insensitively to a Dutch day word; an empty or unknown code
        /// gives "&lt;onbekend&gt;".
        /// </summary>
        public string Wedstrijddag
        {
            get
            {
                if (string.IsNullOrEmpty(Speeldag))
                    return "<onbekend>";
                if (Speeldag.ToLower() == "za")
                    return "zaterdag";
                if (Speeldag.ToLower() == "zo")
                    return "zondag";
                if (Speeldag.ToLower() == "wk")
                    return "week";
                if (Speeldag.ToLower() == "zaal")
                    return "zaal";
                return "<onbekend>";
            }
        }

        /// <summary>
        /// Checks the team alone by passing an empty second id.
        /// </summary>
        public bool IsFavorite
        {
            get { return DataManager.IsFavorite(TeamId, ""); }
        }
    }
}
