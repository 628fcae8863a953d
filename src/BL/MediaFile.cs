/*
 * Plain data holder of five string fields describing one file, with no logic.
 */
namespace SybeDex.BL
{
    public class MediaFile
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Filename { get; set; }
        public string Filetype { get; set; }
        public string File { get; set; }
    }
}
