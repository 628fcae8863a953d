/*
 * Plain data holders with settable properties: DebugItem pairs a title with a code, and
 * DefaultItem adds a colour, an id, content and an Action.
 */
using System;
using Android.Graphics;

namespace SybeDex.Droid.Screens.Base
{
    public class DebugItem
    {
        public string Title { get; set; }
        public string Code { get; set; }
    }

    public class DefaultItem
    {
        public string Title { get; set; }
        public string Color { get; set; }
        public string Id { get; set; }
        public string Content { get; set; }
        public Action Action { get; set; }
    }
}
