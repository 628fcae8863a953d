/*
 * An outcome holder that starts as unsuccessful with an empty error dictionary, so success must be
 * set explicitly.
 */
using System.Collections.Generic;

namespace SybeDex.DAL
{
    public class ActionResult
    {
        public ActionResult()
        {
            Succes = false;
            Errors = new Dictionary<string, string>();
        }

        public bool Succes { get; set; }

        public Dictionary<string, string> Errors { get; set; }
    }
}
