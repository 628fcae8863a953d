namespace SybeDex.Droid.Screens.Match
{
    /// <summary>
    /// One tab of the match screen. Index picks the page: 0 details, 1 location, 2 media.
    /// </summary>
    public class MatchTabItem
    {
        public int Index { get; set; }
        public string Title { get; set; }
        public SybeDex.BL.Match Match { get; set; }
    }
}
