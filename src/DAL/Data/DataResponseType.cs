namespace SybeDex.DAL.Data
{
    /// <summary>    
    /// Defines that level of data loaded
    /// </summary>
    public enum DataResponseType
    {
        /// <summary>
        /// The spelling "Succes" is the member's name as it stands.
        /// </summary>
        Succes,
        Error,
        Message
    }
}
