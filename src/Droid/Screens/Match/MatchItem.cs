using SybeDex.BL;
using SybeDex.DAL.Data;

namespace SybeDex.Droid.Screens.Match
{
    /// <summary>
    /// A team's match with the opponent's statistics, as TeamBuilder gathers them for
    /// TeamSummaryAdapter.
    /// </summary>
    public class MatchItem
    {
        public MatchBase MatchBase { get; set; }
        public MatchStatistics.TeamStatistic Stats { get; set; }
    }
}
