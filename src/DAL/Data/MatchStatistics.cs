/*
 * Holds two TeamStatistic instances, ThuisTeam and UitTeam, each with a ranking and a list of
 * match results. The constructors create both teams and each result list, so none of them is null
 * on a new object.
 */
using System.Collections.Generic;

namespace SybeDex.DAL.Data
{
    public class MatchStatistics
    {
        #region Constructors (1)

        public MatchStatistics()
        {
            this.ThuisTeam = new TeamStatistic();
            this.UitTeam = new TeamStatistic();
        }

        #endregion Constructors

        #region Properties (2)

        public TeamStatistic ThuisTeam { get; set; }

        public TeamStatistic UitTeam { get; set; }

        #endregion Properties

        public class TeamStatistic
        {

            public TeamStatistic()
            {
                this.Results = new List<MatchResult>();
            }

            /// <summary>
            /// A public field that stays 0 until it is set.
            /// </summary>
            public int Ranking;

            public List<MatchResult> Results { get; set; }
        }


    }
}
