/*
 * Gathers a team's matches in a competition together with statistics for each match, and reports
 * the result once through the Completed event. Start resets the event arguments and item list and
 * then requests the team info. When that succeeds, it stores the matches, sets current to 0 and
 * total to the last index, and begins a chain. In that chain LoadNextStats calls LoadStats, and
 * LoadStats calls SetStats, which either moves on to the next match or raises Completed. The
 * statistics are fetched one match at a time, strictly in list order. Every outcome ends with
 * Completed raised with a null sender.
 */
using System;
using System.Collections.Generic;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Match;

namespace SybeDex
{
    public class TeamBuilder
    {
        /// <summary>
        /// Starts with a no-op handler so Completed can be raised without a null check even when
        /// nobody subscribes.
        /// </summary>
        public event EventHandler Completed = (a, b) => { return; };

        /// <summary>
        /// total is the last index (Count - 1), not the count, and current is the index being
        /// loaded. With three matches, total is 2 and indexes 0, 1 and 2 are loaded before
        /// Completed is raised.
        /// </summary>
        private int total;
        private int current;

        private readonly string teamId;
        private readonly Competitie competition;
        private CompletedEventArgs completedArgs;
        /// <summary>
        /// loadedData is set only after team info succeeds with at least one match, so
        /// LoadNextStats depends on Start having reached that point.
        /// </summary>
        private List<MatchBase> loadedData;
        private List<MatchItem> items;

        public TeamBuilder(string teamId, Competitie competition)
        {
            this.teamId = teamId;
            this.competition = competition;
        }

        /// <summary>
        /// Statistics are requested for one match. From the returned pair, the code takes the side
        /// opposite the home team when the home team belongs to the club, and the home side
        /// otherwise. A home ranking of 0 counts as having no statistics. A null request, an error
        /// or a zero ranking all pass null to SetStats, which ends the run.
        /// </summary>
        private void LoadStats(MatchBase info)
        {
            var result = AppData.GetTeamStatistics(info);
            if (result != null)
            {
                result.OnSuccess((statsData) =>
                {
                    System.Console.WriteLine("STATISTICS : SUCCESS" + statsData.ThuisTeam.Ranking);

                    if (statsData.ThuisTeam.Ranking != 0)
                    {
                        SetStats(info, info.ThuisTeamIsOfClub ? statsData.UitTeam : statsData.ThuisTeam);
                    }
                    else
                    {
                        SetStats(info, null);
                    }
                });

                result.OnError((err) =>
                {
                    System.Console.WriteLine("STATISTICS : ERROR");
                    SetStats(info, null);
                });
            }
            else
            {
                SetStats(info, null);
            }
        }

        public void LoadNextStats()
        {
            System.Console.WriteLine(current + "/" + total);
            LoadStats(loadedData[current]);
        }

        /// <summary>
        /// When both the match and its statistics are present, the item is added. The run then
        /// completes if this was the last index, or advances and loads the next one. A null in
        /// either ends the whole run with Success true and only the items gathered so far. For
        /// example, missing statistics for the second of five matches completes with one item.
        /// </summary>
        public void SetStats(MatchBase info, DAL.Data.MatchStatistics.TeamStatistic stats)
        {
            if (!object.Equals(info, null) && !object.Equals(stats, null))
            {
                items.Add(new MatchItem
                {
                    MatchBase = info,
                    Stats = stats
                });

                if (current == total)
                {
                    completedArgs.Message = "done";
                    completedArgs.Success = true;
                    completedArgs.Items = items;
                    Completed(null, completedArgs);
                }
                else
                {
                    current++;
                    LoadNextStats();
                }
            }
            else
            {
                completedArgs.Message = "done";
                completedArgs.Success = true;
                completedArgs.Items = items;
                Completed(null, completedArgs);
            }
        }

        /// <summary>
        /// Each call creates new arguments and a new item list. Null or empty team data completes
        /// with "no data", and a null request or an error completes with "no result". In both cases
        /// Success is false and Items is an empty list.
        /// </summary>
        public void Start()
        {
            completedArgs = new CompletedEventArgs(false, "");
            items = new List<MatchItem>();

            var result = AppData.GetTeamInfo(teamId, competition, false);
            if (result != null)
            {
                result.OnSuccess((data) =>
                {
                    if (!object.Equals(data, null))
                    {
                        System.Console.WriteLine("TEAM INFO DATA : " + data.Count);
                        if (data.Count > 0)
                        {
                            loadedData = data;
                            total = data.Count - 1;
                            current = 0;
                            LoadNextStats();
                        }
                        else
                        {
                            completedArgs.Message = "no data";
                            completedArgs.Success = false;
                            completedArgs.Items = new List<MatchItem>();
                            Completed(null, completedArgs);
                        }
                    }
                    else
                    {
                        completedArgs.Message = "no data";
                        completedArgs.Success = false;
                        completedArgs.Items = new List<MatchItem>();
                        Completed(null, completedArgs);
                    }
                });

                result.OnError((err) =>
                {
                    completedArgs.Message = "no result";
                    completedArgs.Success = false;
                    completedArgs.Items = new List<MatchItem>();
                    Completed(null, completedArgs);
                });
            }
            else
            {
                completedArgs.Message = "no result";
                completedArgs.Success = false;
                completedArgs.Items = new List<MatchItem>();
                Completed(null, completedArgs);
            }
        }

        /// <summary>
        /// On every completion the code sets Items to a list, never null, and Message to "done",
        /// "no data" or "no result".
        /// </summary>
        public class CompletedEventArgs : EventArgs
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public List<MatchItem> Items { get; set; }

            public CompletedEventArgs(bool success, string message)
            {
                Success = success;
                Message = message;
            }
        }
    }
}
