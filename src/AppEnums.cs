/*
 * Groups three nested enums: competition view kinds (TeamPagerAdapter switches on these to pick a
 * page), feed kinds and menu kinds.
 */
namespace SybeDex
{
    public static class AppEnums
    {
        public enum CompetitionViewType
        {
            Team,
            Uitslagen,
            Stand,
            Programma
        }

        public enum FeedType
        {
            Twitter,
            Facebook,
            Images,
            Videos,
            Score,
            News
        }

        public enum MenuType
        {
            Home,
            Feed,
            Teams,
            Media,
            More,
            Debug
        }
    }
}
