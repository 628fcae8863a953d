namespace SybeDex.Droid.Screens.Club
{
    /// <summary>
    /// A tab of the club overview; Type picks what BaseClubPage lists.
    /// </summary>
    public class ClubTabItem
    {
        public string Title { get; set; }
        public ClubViewType Type { get; set; }
    }
}
