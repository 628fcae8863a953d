/*
 * Menu entry stored through SQLite and indexed by Id, whose numeric Screentype selects the screen
 * to open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using SybeDex.BL.Contracts;
using SybeDex.DAL;

namespace SybeDex.BL
{
    public class MenuItem : BusinessEntityBase
    {
        [Indexed]
        public string Id { get; set; }
        public string Titel { get; set; }
        public string Icoon { get; set; }
        public int Volgorde { get; set; }
        public int Screentype { get; set; }

        /// <summary>
        /// [Ignore] keeps this runtime-only Action, and Selected below, out of the table.
        /// </summary>
        [Ignore]
        public Action Action { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        /// <summary>
        /// A stored number outside ScreenType falls back to PAGINAOVERZICHT instead of an undefined
        /// cast value.
        /// </summary>
        public ScreenType Type {
            get 
            {
                if (!Enum.IsDefined(typeof(ScreenType), Screentype))
                    return ScreenType.PAGINAOVERZICHT;

                return (ScreenType)Screentype;
            }
        }

        public string IcoonUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(Icoon))
                    return "http://content.example/upload/" + Icoon;
                return "";
            }
        }

        /// <summary>
        /// Queries DataManager on every read and copies the result into a new list.
        /// </summary>
        public List<Pagina> Paginas
        {
            get
            {
                return DataManager.GetPaginasMenu(Id).Select(item => item).ToList();
            }
        }
    }
}
