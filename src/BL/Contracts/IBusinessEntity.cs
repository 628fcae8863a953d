/*
 * Requires every business entity to expose a settable integer InternalId.
 */
namespace SybeDex.BL.Contracts
{
    public interface IBusinessEntity
    {
        int InternalId { get; set; }
    }
}
