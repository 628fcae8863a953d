namespace SybeDex.Droid.Screens.Favorites
{
    /// <summary>
    /// A tab of the favourites panel; Type is Result or Program.
    /// </summary>
    public class FavoTabItem
    {
        public string Title { get; set; }
        public MatchState Type { get; set; }
    }
}
