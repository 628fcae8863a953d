/*
 * Gives each screen kind an explicit number, with 2 unused; MainActivity switches on these for
 * menu items.
 */
namespace SybeDex
{
    public enum ScreenType
    {
        HTMLPAGINA = 0,
        PAGINAOVERZICHT = 1,
        HOME = 3,
        TEAMS = 4,
        FEED = 5,
        MEDIA = 6,
        FAQ = 7,
        DELEN = 8,
        MELDPROBLEEM = 9,
        ABOUTCLUB = 10
    }
}
