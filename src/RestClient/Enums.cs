/*
 * Declares DataFormat, with four formats, and HttpMethod, with four verbs.
 */
namespace SybeDex.RestClient
{
    public enum DataFormat
    {
        Json,
        Xml,
        None,
        Image
    }
    public enum HttpMethod
    {
        Get,
        Post,
        Put,
        Delete
    }
}
