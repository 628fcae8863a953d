/*
 * One row of a standings table: team, position, match counts, points and goals, with the name
 * HTML-decoded on assignment.
 */
using System.Web;
using SybeDex.DAL;

namespace SybeDex.BL
{
    public class Ranking
    {
        private string _naam;

        public string Naam
        {
            get { return _naam; }
            set { _naam = HttpUtility.HtmlDecode(value); }
        }
        public string TeamId { get; set; }
        public string Logo { get; set; }
        public int Positie { get; set; }
        public int Gespeeld { get; set; }
        public int Gewonnen { get; set; }
        public int Gelijk { get; set; }
        public int Verloren { get; set; }
        public int Punten { get; set; }
        public int DoelpuntenVoor { get; set; }
        public int DoelpuntenTegen { get; set; }
        public int PuntenMindering { get; set; }
        public string Periode { get; set; }
        /// <summary>
        /// Recomputed on every read by asking AppData whether TeamId belongs to the club; nothing
        /// is cached here.
        /// </summary>
        public bool IsOfClub
        {
            get
            {
                return AppData.IsTeamOfClub(TeamId);
            }
        }
    }
}
