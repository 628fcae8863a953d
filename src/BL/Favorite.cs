/*
 * A stored row that marks one team, by TeamId, as a favourite.
 */
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
    public class Favorite : BusinessEntityBase
    {
        public string TeamId { get; set; }
    }
}
