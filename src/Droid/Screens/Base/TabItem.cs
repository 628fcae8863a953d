/*
 * Plain property bags for tabs and lists: TabItem holds a view type, team, competition and title,
 * MediaFilterItem holds a news type and numeric id, and CompetitieItem holds a competition with a
 * string id.
 */
using SybeDex.BL;

namespace SybeDex.Droid.Screens.Base
{
    public class TabItem
    {
        public AppEnums.CompetitionViewType Type { get; set; }
        public Team Team { get; set; }
        public Competitie Competitie { get; set; }
        public string Title { get; set; }
    }

    public class MediaFilterItem
    {
        public string Title { get; set; }
        public NewsItemType Type { get; set; }
        public int Id { get; set; }
    }

    public class CompetitieItem
    {
        public string Title { get; set; }
        public Competitie Competitie { get; set; }
        public string Id { get; set; }
    }
}
