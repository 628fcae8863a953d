/*
 * Holds a competition number and class, both as plain strings.
 */
using System.Web;
using SQLite;
using SybeDex.BL.Contracts;
using SybeDex.BL;

namespace SybeDex.BL
{
    public class DWSProfCompetitie
    {
        public string CompNummer { get; set; }
        public string Klasse { get; set; }
    }
}
