namespace SybeDex.Droid.Screens.Feed
{
    /// <summary>
    /// One row of the match details: a label and its value.
    /// </summary>
    public class MatchInfoItem
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
    }
}
