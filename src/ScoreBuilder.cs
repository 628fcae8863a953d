/*
 * Walks the matches one at a time. Each call to AppData.GetTeamStatistics is started only from the
 * previous call's callback, so requests never overlap. Start resets current, items and
 * completedArgs, and the callbacks share them. A failed request still adds a ScoreItem with null
 * statistics. After the last match, Completed fires with Success true and the items in match
 * order.
 */
using System;
using System.Collections.Generic;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DAL.Data;
using SybeDex.Droid.Screens.Base;

namespace SybeDex
{
    /// <summary>
    /// Fetches the statistics of each match, one match at a time, and pairs them in ScoreItems.
    /// Completed is raised once per Start, off the UI thread.
    /// </summary>
    public class ScoreBuilder
    {
        /// <summary>
        /// The empty default handler lets Completed be invoked without a null check.
        /// </summary>
        public event EventHandler Completed = (a, b) => { return; };

        private int current;

        private readonly List<Match> matches;
        private CompletedEventArgs completedArgs;
        private List<ScoreItem> items;

        public ScoreBuilder(List<Match> matches)
        {
            this.matches = matches;
        }

        private void LoadNextStats()
        {
            // current indexes the list by position, and the list is held by reference, so it must
            // not change during a run.
            var match = matches[current];
            var result = AppData.GetTeamStatistics(match);
            result.OnSuccess((stats) => SetStats(match, stats));
            // A match whose statistics fail is still shown, without form and ranking.
            result.OnError((err) => SetStats(match, null));
        }

        private void SetStats(Match match, MatchStatistics stats)
        {
            items.Add(new ScoreItem
            {
                Match = match,
                MatchStats = stats
            });

            // Example: with 3 matches, current becomes 1, 2 and then 3; at 3 it is no longer below
            // Count, so Completed fires.
            current++;
            if (current < matches.Count)
            {
                LoadNextStats();
            }
            else
            {
                completedArgs.Message = "done";
                completedArgs.Success = true;
                completedArgs.Items = items;
                Completed(null, completedArgs);
            }
        }

        public void Start()
        {
            // Both runs would share these fields, so Start must not be called again before
            // Completed.
            completedArgs = new CompletedEventArgs(false, "");
            items = new List<ScoreItem>();
            current = 0;

            if (matches != null && matches.Count > 0)
            {
                LoadNextStats();
            }
            else
            {
                // Success stays false from the constructor, and Items is an empty list rather than
                // null.
                completedArgs.Message = "no data";
                completedArgs.Items = items;
                Completed(null, completedArgs);
            }
        }

        public class CompletedEventArgs : EventArgs
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public List<ScoreItem> Items { get; set; }

            public CompletedEventArgs(bool success, string message)
            {
                Success = success;
                Message = message;
            }
        }
    }
}
