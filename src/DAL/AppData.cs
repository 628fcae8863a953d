/*
 * Static data layer that fetches club data through ApiParserDWS.Default, keeps the results in one
 * shared AppCache with a lifetime per kind of data, and hands them to callers as AppResult tasks.
 * Each public Get method wraps a private Api or Parse method in PerformWork, which runs it on a
 * background task. The private methods look in the cache under a key built from the club code,
 * call the parser on a miss or refresh, reshape and sort the list, then store it. Init loads the
 * club config through the parser and empties both the cache and Teams. Teams is a separate static
 * list with no expiry, and the news feed merges matches, media, RSS entries and tweets into one
 * list sorted by date.
 */
using Freed.CacheProvider;
using SybeDex.BL;
using SybeDex.SAL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SybeDex.DAL.Data;
using SybeDex.Common.Net;

namespace SybeDex.DAL
{
    public static class AppData
    {
        /// <summary>
        /// Lifetimes in minutes; each is added to DateTime.Now to give the absolute expiry when an
        /// entry is stored, e.g. a ranking stored at 12:00 with CacheTimeTeamRanking 5 expires at
        /// 12:05.
        /// </summary>
        private const int CacheTimeRSS = 5;
        private const int CacheTimeTwitter = 5;
        private const int CacheTimePagina = 10;
        private const int CacheTimeMedia = 6;
        private const int CacheTimeMatch = 3;
        private const int CacheTimeMatchesRecent = 4;
        private const int CacheTimeTeamTeamMatches = 5;
        private const int CacheTimeTeamRanking = 5;
        /// <summary>
        /// Number of matches GetMatchesHome keeps after sorting.
        /// </summary>
        private const int HomeMatchCount = 3;

        #region "Parser"

        /// <summary>
        /// Reads through to ApiParserDWS.Default on every access; no copy is kept here, so it
        /// reflects whatever config the parser holds at that moment.
        /// </summary>
        public static Config Config
        {
            get { return ApiParserDWS.Default.Config; }
        }

        /// <summary>
        /// Loads the club config for the given id. The cache and the teams are cleared first, so
        /// nothing loaded for a previous club survives a re-init. Success is reported through result.Type, not by
        /// throwing.
        /// </summary>
        public static AppResult<DataResponse<bool>> Init(string id, bool all = true)
        {
            // The returned AppResult starts running at once. A failed config load is reported
            // through result.Type and Message, while an exception thrown inside would surface
            // through the task instead.
            return AppData.PerformWork(delegate 
            {
                SybeDex.DAL.Data.DataResponse<bool> result = new DataResponse<bool>();

                // Config ophalen
                ClearCache();
                // Teams is replaced before the config request, so even when the request fails the
                // previous club's teams are gone and ApiGetTeams fetches again on its next call.
                Teams = new List<Team>();
                ApiParserDWS.ItemResponse<Config> config = ApiParserDWS.Default.Init(id);
                if (config.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    // Succes
                    result.Result = true;
                    result.Type = DataResponseType.Succes;
                }
                else
                {
                    // Fout
                    result.MessageTitle = "";
                    // The message key is a fixed prefix plus the parser's Errorcode, e.g.
                    // Errorcode 3 gives DWS_ERROR_3, which is then passed to Translate.
                    result.Message = ("DWS_ERROR_" + config.Errorcode).Translate();
                    result.Result = false;
                    result.Type = DataResponseType.Message;


                }
                return result;
            });
        }

        /// <summary>
        /// Warms the cache on a background task: teams and recent matches are fetched with refresh
        /// forced, and media only if not already cached. It returns true even when a request comes
        /// back with a failed result code, since those leave the data unfilled without throwing.
        /// </summary>
        public static AppResult<bool> CreateCache()
        {
            return AppData.PerformWork(delegate
            {
                ApiGetTeams(true);
                ApiGetMatchesRecent(true);
                ApiGetMedia();
                return true;
            });
        }

        /// <summary>
        /// Shared by every cached fetch in this class; most keys are the club code plus a path, so
        /// data for another club lands under different keys.
        /// </summary>
        private static AppCache Cache = new AppCache();

        /// <summary>
        /// Taken around the Cache.Add calls that use it; Cache.Get is called without it.
        /// </summary>
        private static readonly object CacheLock = new object();

        /// <summary>
        /// Holds the club's teams with no expiry. It is a plain public field that is replaced
        /// rather than cleared on refresh, so a caller holding the old reference keeps the old
        /// list.
        /// </summary>
        public static List<Team> Teams = new List<Team>();

        /// <summary>
        /// Uses Teams itself as the cache: a non-empty list is returned as is, otherwise (or with
        /// refresh) the team list and the competitions are fetched and each team gets the
        /// competitions whose TeamId equals its own. If the team request fails, Teams stays as it
        /// was, which after a refresh is an empty list.
        /// </summary>
        private static List<Team> ApiGetTeams(bool refresh = false)
        {
            if (refresh)
            {
                Teams = new List<Team>();
            }

            if (Teams != null && Teams.Count > 0)
                return Teams;

            ApiParserDWS.ListResponse<Team> apiList = ApiParserDWS.Default.GetAPIList<Team>(true);
            if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                Teams = apiList.List;
                if (Teams != null)
                {
                    // ApiGetCompetities returns an empty list on failure, so each team with no
                    // Competities then gets an empty list rather than staying null.
                    var competities = ApiGetCompetities();
                    if (competities != null)
                    {
                        foreach (Team team in Teams)
                        {
                            // Teams that arrive with Competities already set are left untouched.
                            // The inner scan runs over all competitions for each team, e.g. 10
                            // teams and 40 competitions make 400 comparisons.
                            if (team.Competities == null)
                            {
                                team.Competities = new List<Competitie>();
                                foreach (var competitie in competities)
                                {
                                    if (competitie.TeamId == team.TeamId)
                                    {
                                        team.Competities.Add(competitie);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return Teams;
        }

        public static AppResult<List<Team>> GetTeams()
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetTeams();
            });
        }

        public static AppResult<Team> GetTeam(string teamid)
        {
            return AppData.PerformWork(delegate
            {
                // Yields null when no team has the id; ids compare with ordinal string equality.
                return (ApiGetTeams().Where(item => item.TeamId == teamid)).FirstOrDefault();
            });
        }

        public static AppResult<List<string>> GetTeamsCategories()
        {
            return AppData.PerformWork(delegate
            {
                // Distinct uses default string equality, which is case-sensitive, so "Senioren"
                // and "senioren" both appear, while GetTeamsCategorie matches either one
                // regardless of case.
                return (ApiGetTeams().Where(item => item.Categorie != null).Select(item => item.Categorie).Distinct()).ToList();
            });
        }

        public static AppResult<List<Team>> GetTeamsFavorites()
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetTeams().Where(t => t.IsFavorite).ToList();
            });
        }

        public static AppResult<List<Team>> GetTeamsCategorie(string categorie = "")
        {
            return AppData.PerformWork<List<Team>>(delegate {
                if (!string.IsNullOrEmpty(categorie))
                {
                    // Matching ignores case. A team with a null Categorie is skipped, as in
                    // GetTeamsCategories.
                    return (ApiGetTeams().Where(item => item.Categorie != null && item.Categorie.ToLower().Equals(categorie.ToLower()))).ToList();
                }
                else
                {
                    // An empty or null categorie returns a new list holding all teams.
                    return (ApiGetTeams().Select(item => item)).ToList();
                }
            });
        }

        /// <summary>
        /// Fetches one team's schedule in one competition poule. The url serves as both request
        /// path and cache key, so a different teamid or any different competition field gives a
        /// separate entry. With nocache, or on a miss, the list is fetched again; if that request
        /// fails the previously cached list is returned, or null when there was none.
        /// </summary>
        private static List<MatchBase> ApiGetProgram(string teamid, Competitie competitie, bool nocache = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/schedule";
            var list = Cache.Get<string, List<MatchBase>>(url);
            if (list == null | nocache)
            {
                ApiParserDWS.ListResponse<MatchBase> apiList = ApiParserDWS.Default.GetAPIList<MatchBase>(url, "&weeknummer=A", true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List;
                    // Competie invullen
                    foreach (MatchBase match in list)
                    {
                        // Each match is stamped with the team and competition it was requested
                        // for; ApiGetTeamStatistics later reads ClubTeamId from a single match to
                        // find its ranking and results.
                        match.ClubTeamId = teamid;
                        match.CompId = competitie.CompId;
                        match.District = competitie.District;
                        match.ClassId = competitie.ClassId;
                        match.PouleId = competitie.PouleId;
                    }

                    // Schedule runs oldest first by date, then by time.
                    list = list.OrderBy(item => item.Datum).ThenBy(item => item.Tijd).ToList();

                    // Cache
                    Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeTeamTeamMatches), CacheItemPriority.Normal);
                }
            }
            return list;
        }

        public static AppResult<List<MatchBase>> GetProgram(string teamid, Competitie competitie, bool nocache = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetProgram(teamid, competitie, nocache);
            });
        }

        /// <summary>
        /// Same flow as ApiGetProgram, but against the results path and with its own cache entry
        /// under that url.
        /// </summary>
        private static List<MatchBase> ApiGetResults(string teamid, Competitie competitie, bool nocache = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/results";
            var list = Cache.Get<string, List<MatchBase>>(url);
            if (list == null | nocache)
            {
                ApiParserDWS.ListResponse<MatchBase> apiList = ApiParserDWS.Default.GetAPIList<MatchBase>(url, "&weeknummer=A", true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List;
                    // Competie invullen
                    foreach (MatchBase match in list)
                    {
                        match.ClubTeamId = teamid;
                        match.CompId = competitie.CompId;
                        match.District = competitie.District;
                        match.ClassId = competitie.ClassId;
                        match.PouleId = competitie.PouleId;
                    }
                    // Results are sorted newest first, the reverse of the schedule.
                    list = list.OrderByDescending(item => item.Datum).ThenByDescending(item => item.Tijd).ToList();

                    // Cache
                    Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeTeamTeamMatches), CacheItemPriority.Normal);
                }
            }
            return list;
        }

        public static AppResult<List<MatchBase>> GetResults(string teamid, Competitie competitie, bool nocache = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetResults(teamid, competitie, nocache);
            });
        }

        /// <summary>
        /// Fetches a poule's standings for all periods and relabels them for display, caching them
        /// for CacheTimeTeamRanking minutes. A failed refetch returns the stale cached list, or
        /// null when none was cached.
        /// </summary>
        private static List<Ranking> ApiGetRanking(string teamid, Competitie competitie, bool nocache = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/ranking";
            var list = Cache.Get<string, List<Ranking>>(url);
            if (list == null | nocache)
            {
                ApiParserDWS.ListResponse<Ranking> apiList = ApiParserDWS.Default.GetAPIList<Ranking>(url, "&periode=A", true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List;
                    foreach (Ranking r in list)
                    {
                        // The overall standing arrives with Periode "S". Renaming it "0" lets the
                        // string sort put it before the numbered periods, e.g. "S", "2", "1"
                        // become "0", "1", "2" and sort as overall, period 1, period 2.
                        if (r.Periode == "S")
                            r.Periode = "0";
                    }
                    // Within each period, rows follow Positie.
                    list = list.OrderBy(r => r.Periode).ThenBy(r => r.Positie).ToList();
                    foreach (Ranking r in list)
                    {
                        // This second pass turns the sort keys into labels, so the example above
                        // ends as "Stand", "Periode 1", "Periode 2". The relabelled objects are
                        // the ones cached, so later cache hits already carry the labels.
                        if (r.Periode == "0")
                            r.Periode = "Stand";
                        else
                            r.Periode = "Periode " + r.Periode;
                    }

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeTeamRanking), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        public static AppResult<List<Ranking>> GetRanking(string teamid, Competitie competitie, bool nocache = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetRanking(teamid, competitie, nocache);
            });
        }

        /// <summary>
        /// Builds the match list for one team in a poule. The ranking is fetched first only to fill
        /// or refresh its cache entry, so a later GetRanking for the same poule can be served from
        /// the cache; its return value is ignored. Results and the remaining schedule are then
        /// merged, and only matches where the team plays home or away are kept, newest first. The
        /// returned list is never null, though it may be empty.
        /// </summary>
        private static List<MatchBase> ApiGetTeamInfo(string teamid, Competitie competitie, bool nocache = false)
        {
            List<MatchBase> teammatches = new List<MatchBase>();

            // Ranking data
            ApiGetRanking(teamid, competitie, nocache);

            // Uitslagen
            var uitslagen = ApiGetResults(teamid, competitie, nocache);
            if (uitslagen != null)
            {
                // Union keeps each element once under its equality, so this yields the results
                // list without repeats.
                teammatches = uitslagen.ToList().Union(uitslagen).ToList();
            }


            // Programma
            var programma = ApiGetProgram(teamid, competitie, nocache);
            if (programma != null)
            {
                // Schedule entries whose MatchId already appears among the results are dropped, so
                // a played match shows once, as a result. When results are null, every schedule
                // entry is kept.
                programma = programma.ToList().Where(item => uitslagen == null || !uitslagen.Select(x => x.MatchId).Contains(item.MatchId)).ToList();
                
                teammatches = teammatches.ToList().Union(programma).ToList();
            }

            // Relevante wedstrijden
            return teammatches.Where(item => item.ThuisTeamId == teamid || item.UitTeamId == teamid).OrderByDescending(item => item.Datum).ThenByDescending(item => item.Tijd).ToList();
        }
        public static AppResult<List<MatchBase>> GetTeamInfo(string teamid, Competitie competitie, bool nocache = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetTeamInfo(teamid, competitie, nocache);
            });
        }

        /// <summary>
        /// Gathers pre-match figures for both sides of one match: each side's standing position and
        /// its last four results before the match date. This needs a match with a ClubTeamId and a
        /// Competitie whose ClassId is set; otherwise an empty MatchStatistics is returned. Both
        /// lookups go through the cached ranking and results methods.
        /// </summary>
        private static MatchStatistics ApiGetTeamStatistics(MatchBase match)
        {
            MatchStatistics teamstats = new MatchStatistics();

            string teamid = match.ClubTeamId;
            if (!string.IsNullOrEmpty(teamid))
            {
                if (match.Competitie != null && !string.IsNullOrEmpty(match.Competitie.ClassId))
                {
                    // Stand
                    List<Ranking> ranking = ApiGetRanking(teamid, match.Competitie);
                    if (ranking != null)
                    {
                        // FirstOrDefault leaves the default Positie when the team is missing from
                        // the ranking. The first matching row wins, which after ApiGetRanking's
                        // sort is the overall standing row.
                        teamstats.ThuisTeam.Ranking = ranking.Where(item => item.TeamId == match.ThuisTeamId).Select(item => item.Positie).FirstOrDefault();
                        teamstats.UitTeam.Ranking = ranking.Where(item => item.TeamId == match.UitTeamId).Select(item => item.Positie).FirstOrDefault();
                    }

                    // Uitslagen
                    var uitslagen = ApiGetResults(teamid, match.Competitie);
                    if (uitslagen != null)
                    {
                        // Only matches dated strictly before this one count, so the match itself
                        // and later fixtures are left out.
                        uitslagen = uitslagen.Where(item => item.Date < match.Date).ToList();
                        // GetTeamMatchResults keys outcomes by date; sorting the keys newest first
                        // and taking four gives the most recent four, e.g. results from weeks 1 to
                        // 5 come out as weeks 5, 4, 3, 2.
                        teamstats.ThuisTeam.Results = GetTeamMatchResults(match.ThuisTeamId, uitslagen).OrderByDescending(item => item.Key).Select(item => item.Value).Take(4).ToList();
                        teamstats.UitTeam.Results = GetTeamMatchResults(match.UitTeamId, uitslagen).OrderByDescending(item => item.Key).Select(item => item.Value).Take(4).ToList();
                    }
                }
            }
            return teamstats;
        }

        public static AppResult<MatchStatistics> GetTeamStatistics(MatchBase match)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetTeamStatistics(match);
            });
        }

        /// <summary>
        /// Maps each date to the outcome for teamid, reading PuntenTeam1 as the home score and
        /// PuntenTeam2 as the away score. Only the first match on a given date is used, and matches
        /// the team did not play in are skipped. Example: with teamid playing away, PuntenTeam1 "2"
        /// and PuntenTeam2 "1" give Verloren for that date.
        /// </summary>
        private static Dictionary<DateTime,MatchResult> GetTeamMatchResults(string teamid, List<MatchBase> results)
        {
            Dictionary<DateTime, MatchResult> matchResults = new Dictionary<DateTime, MatchResult>();
            foreach (MatchBase match in results)
            {
                if (!matchResults.ContainsKey(match.Date))
                {
                    if (match.ThuisTeamId == teamid)
                    {
                        if (match.PuntenTeam1.ToInt() > match.PuntenTeam2.ToInt())
                            matchResults.Add(match.Date, MatchResult.Winst);
                        else if (match.PuntenTeam1.ToInt() == match.PuntenTeam2.ToInt())
                            matchResults.Add(match.Date, MatchResult.Gelijk);
                        else
                            matchResults.Add(match.Date, MatchResult.Verloren);
                    }
                    else if (match.UitTeamId == teamid)
                    {
                        if (match.PuntenTeam2.ToInt() > match.PuntenTeam1.ToInt())
                            matchResults.Add(match.Date, MatchResult.Winst);
                        else if (match.PuntenTeam2.ToInt() == match.PuntenTeam1.ToInt())
                            matchResults.Add(match.Date, MatchResult.Gelijk);
                        else
                            matchResults.Add(match.Date, MatchResult.Verloren);
                    }
                }
            }
            return matchResults;
        }

        /// <summary>
        /// A failure yields an empty list rather than null, so ApiGetTeams still assigns lists to
        /// the teams.
        /// </summary>
        private static List<Competitie> ApiGetCompetities()
        {
            ApiParserDWS.ListResponse<Competitie> apiList = ApiParserDWS.Default.GetAPIList<Competitie>(true);
            if (apiList.ResultCode != ApiParserDWS.ResultCode.Succes)
            {
                return new List<Competitie>();
            }

            return apiList.List;
        }

        /// <summary>
        /// The url is only the cache key; the request itself goes through
        /// GetAPIList&lt;Match&gt;(true). Matches are stored oldest first. refresh forces a new
        /// request, and a failed request returns the cached list if one was there, otherwise null.
        /// </summary>
        private static List<Match> ApiGetMatchesRecent(bool refresh = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/recentmatches";
            var list = Cache.Get<string, List<Match>>(url);
            if (list == null | refresh)
            {
                ApiParserDWS.ListResponse<Match> apiList = ApiParserDWS.Default.GetAPIList<Match>(true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List.OrderBy(item => item.Date).ToList();
                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeMatchesRecent), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        public static AppResult<List<Match>> GetMatchesRecent(bool refresh = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetMatchesRecent(refresh);
            });
        }

        public static AppResult<List<Match>> GetMatchesRecent(bool refresh, MatchState state)
        {
            return AppData.PerformWork(delegate
            {
                // Results are sorted newest first; the programme is sorted oldest first.
                if (state == MatchState.Result)
                    return (ApiGetMatchesRecent(refresh).Where(item => item.State == state).OrderByDescending(item => item.Date)).ToList();
                else
                    return (ApiGetMatchesRecent(refresh).Where(item => item.State == state).OrderBy(item => item.Date)).ToList();
            });
        }

        /// <summary>
        /// Works like the overload above, further limited to matches flagged IsFavorite.
        /// </summary>
        public static AppResult<List<Match>> GetMatchesRecentFavorites(bool refresh, MatchState state)
        {
            return AppData.PerformWork(delegate
            {
                if (state == MatchState.Result)
                    return (ApiGetMatchesRecent(refresh).Where(item => item.State == state && item.IsFavorite).OrderByDescending(item => item.Date)).ToList();
                else
                    return (ApiGetMatchesRecent(refresh).Where(item => item.State == state && item.IsFavorite).OrderBy(item => item.Date)).ToList();
            });
        }

        /// <summary>
        /// Keeps matches whose Exception equals the code checked here and whose date is later than
        /// 24 hours before now, so such a match stays listed until one day after its time.
        /// </summary>
        private static List<Match> BaseGetMatchesCanceled(bool refresh)
        {
            return ApiGetMatchesRecent(refresh).Where(item => item.Exception == "AFG" && item.Date > DateTime.Now.AddDays(-1)).ToList();
        }

        public static AppResult<List<Match>> GetMatchesCanceled(bool refresh)
        {
            return AppData.PerformWork(delegate
            {
                return BaseGetMatchesCanceled(refresh);
            });
        }

        public static AppResult<List<Match>> GetMatchesHome(bool refresh = false)
        {
            return AppData.PerformWork(delegate
            {
                // Favourites come first (descending on a bool puts true first), then matches by
                // State in its enum order, then newest first; HomeMatchCount cuts the result to
                // three.
                return (ApiGetMatchesRecent(refresh).OrderByDescending(item => item.IsFavorite).ThenBy(item => item.State).ThenByDescending(item => item.Date)).Take(HomeMatchCount).ToList();
            });
        }

        /// <summary>
        /// The cache key holds only the match id, so a cached match keeps the teamid and compid of
        /// the call that first fetched it, and later calls with other ids get that same object
        /// back. A null from GetAPIRecord is not cached and is returned as null.
        /// </summary>
        private static Match ApiGetMatch(string matchid, string teamid, string compid)
        {
            string url = ApiParserDWS.Default.ClubCode + "/wedstrijd/" + matchid;

            var match = Cache.Get<string, Match>(url);
            if (match == null)
            {
                var wedstrijd = ApiParserDWS.Default.GetAPIRecord<Match>(url);
                if (wedstrijd != null)
                {
                    // Competie & team invullen
                    wedstrijd.ClubTeamId = teamid;
                    wedstrijd.CompId = compid;

                    // Any entry left under the key is removed before the new one is added under
                    // the lock.
                    Cache.Remove(url);

                    match = wedstrijd;

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, match, DateTime.Now.AddMinutes(CacheTimeMatch), CacheItemPriority.Normal);
                    }
                }
            }
            return match;
        }

        public static AppResult<Match> GetMatch(string matchid, string teamid, string compid)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetMatch(matchid, teamid, compid);
            });
        }

        /// <summary>
        /// Media has no refresh flag and lives for CacheTimeMedia minutes. The cache key carries
        /// the club code, while the request path is just "media".
        /// </summary>
        private static List<Media> ApiGetMedia()
        {
            string url = ApiParserDWS.Default.ClubCode + "/media";
            var list = Cache.Get<string, List<Media>>(url);
            if (list == null)
            {
                ApiParserDWS.ListResponse<Media> apiList = ApiParserDWS.Default.GetAPIList<Media>("media", "&weeknummer=A", true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    // Items whose Url fails Utils.IsUrlValid are dropped, the rest are ordered
                    // newest upload first, and Distinct removes items that compare equal under
                    // Media's equality.
                    list = apiList.List.Where(t => Utils.IsUrlValid(t.Url)).OrderByDescending(t => t.UploadTime).Distinct().ToList();

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeMedia), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        public static AppResult<List<Media>> GetMedia()
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetMedia();
            });
 
        }
        #endregion

        #region "Dynnit Nieuws"

        /// <summary>
        /// Generic holder that pairs a list with a maximum age.
        /// </summary>
        private class CacheObject<T>
        {
            public List<T> CacheList { get; set; }
            public TimeSpan MaxCacheAge { get; set; }
        }

        /// <summary>
        /// Reads the non-professional RSS feed, taken from the first config entry whose Prof_rss is
        /// "0". Because | binds tighter than &amp;&amp;, the condition reads Config.Rss != null
        /// &amp;&amp; (list == null | refresh). It returns null when nothing is cached and no
        /// matching feed exists, which is what sends ApiGetNewsFeed to the professional feed.
        /// </summary>
        private static List<RSSEntry> ParseRSSFeed(bool refresh = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/rssfeeds";
            var list = Cache.Get<string, List<RSSEntry>>(url);

            if (Config.Rss != null && (list == null) | refresh)
            {
                // == "0" is non-prof (dynnit)
                var rssfeeds = Config.Rss.Where(r => r.Prof_rss == "0").ToList();
                if (rssfeeds.Count > 0)
                {
                    Debug.WriteLine("RSS : " + rssfeeds[0]);
                    RSSParser<RSSEntry> rssparser = new RSSParser<RSSEntry>(rssfeeds[0]);
                    rssparser.Refresh();
                    list = rssparser.AllItems;

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, rssparser.AllItems, DateTime.Now.AddMinutes(CacheTimeRSS), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Twin of ParseRSSFeed for the config entries whose Prof_rss is "1", cached under its own
        /// key.
        /// </summary>
        private static List<RSSEntry> ParseRSSFeedProf(bool refresh = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/rssfeedsprof";
            var list = Cache.Get<string, List<RSSEntry>>(url);

            if (Config.Rss != null && (list == null) | refresh)
            {
                // == 1 is prof (profvoetbal.nl)
                var rssfeeds = Config.Rss.Where(r => r.Prof_rss == "1").ToList();
                if (rssfeeds.Count > 0)
                {
                    RSSParser<RSSEntry> rssparser = new RSSParser<RSSEntry>(rssfeeds[0]);
                    rssparser.Refresh();
                    list = rssparser.AllItems;

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, rssparser.AllItems, DateTime.Now.AddMinutes(CacheTimeRSS), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Tweets are fetched with no config check, and the result is stored even when null. Since
        /// a null read counts as a miss, the next call then fetches again.
        /// </summary>
        private static List<Tweet> ParseTwitter(bool refresh = false)
        {
            string url = ApiParserDWS.Default.ClubCode + "/twitter";
            var list = Cache.Get<string, List<Tweet>>(url);
            if (list == null | refresh)
            {
                list = TwitterParser.GetTweets();

                // Cache
                lock (CacheLock)
                {
                    Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimeTwitter), CacheItemPriority.Normal);
                }
            }

            return list;
        }

        /// <summary>
        /// An empty filter array means every news type.
        /// </summary>
        public static AppResult<List<NewsItem>> GetNewsFeed(bool recent = false)
        {
            return GetNewsFeed(new NewsItemType[] { }, recent);
        }

        public static AppResult<List<NewsItem>> GetNewsFeed(NewsItemType filter, bool recent = false)
        {
            return AppData.GetNewsFeed(new NewsItemType[] { filter }, recent);
        }

        public static AppResult<List<NewsItem>> GetNewsFeed(NewsItemType[] filters, bool recent = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetNewsFeed(filters, recent);
            });
        }

        /// <summary>
        /// Merges the selected sources into one list: favourite recent matches, media grouped by
        /// day, RSS entries and tweets, each wrapped in a NewsItem. Items of type Unknown are
        /// dropped and the rest are sorted newest first. recent limits only the media, to the last
        /// 31 days.
        /// </summary>
        private static List<NewsItem> ApiGetNewsFeed(NewsItemType[] filters, bool recent)
        {

            List<NewsItem> newsfeed = new List<NewsItem>();

            // Recente wedstrijden
            if (filters.Contains(NewsItemType.Match) || filters.Length == 0)
            {
                var recents = ApiGetMatchesRecent(false);
                if (recents != null)
                    foreach (Match match in recents)
                    {
                        // Only favourite matches enter the feed.
                        if (match.IsFavorite)
                        {
                            newsfeed.Add(new NewsItem(match));
                        }
                    }
            }

            // Media
            if (filters.Contains(NewsItemType.MediaPhoto) || filters.Contains(NewsItemType.MediaVideo) || filters.Length == 0)
            {
                var media = ApiGetMedia();
                if (media != null)
                {
                    string lastdate = "";
                    List<Media> medialist = new List<Media>();
                    if (recent)
                    {
                        // Keeps media dated within the last 31 days.
                        media = media.Where(item => item.Date > DateTime.Now.AddDays(-31)).ToList();
                    }
                    // A media item passes only when its NewsType is among the filters (or no
                    // filters are given), so asking only for MediaPhoto leaves out videos.
                    foreach (Media item in media)
                    {
                        // Filtertje
                        if (filters.Contains(item.NewsType) || filters.Length == 0)
                        {
                            // Runs of consecutive items from the same calendar day become one
                            // NewsItem, and a change of day closes the current group. Example:
                            // items dated day 5, day 5, day 4 yield two items, the first with two
                            // media and the second with one. Grouping follows list order, so one
                            // day split by another day's item forms two groups.
                            if (item.Date.ToString("yyyyMMdd") != lastdate && medialist.Count > 0)
                            {
                                newsfeed.Add(new NewsItem(medialist));
                                Debug.WriteLine(medialist[0].Date + " : " + medialist.Count);
                                medialist = new List<Media>();
                            }
                            medialist.Add(item);
                            lastdate = item.Date.ToString("yyyyMMdd");
                        }
                    }
                    // The last open group is added only here, after the loop.
                    if (medialist.Count > 0)
                    {
                        newsfeed.Add(new NewsItem(medialist));
                    }
                }
            }

            // RSS
            if (filters.Contains(NewsItemType.Rss) || filters.Length == 0)
            {
                // The professional feed is read only when ParseRSSFeed returns null, so at most
                // one RSS source appears in the feed.
                var rss = ParseRSSFeed();
                if (rss != null)
                {
                    foreach (RSSEntry item in rss)
                    {
                        newsfeed.Add(new NewsItem(item));
                    }
                }
                else
                {
                    var prof = ParseRSSFeedProf();
                    if (prof != null)
                    {
                        foreach (RSSEntry item in prof)
                        {
                            // Marks entries from the professional feed before they are wrapped.
                            item.Prof = true;
                            newsfeed.Add(new NewsItem(item));
                        }
                    }
                }
            }

            // Twitter
            if (filters.Contains(NewsItemType.Twitter) || filters.Length == 0)
            {
                var twitter = ParseTwitter();
                if (twitter != null)
                {
                    foreach (Tweet tweet in twitter)
                    {
                        newsfeed.Add(new NewsItem(tweet));
                    }
                }
            }

            // Sorting happens after every source is added, so items from different sources
            // interleave by date.
            return (newsfeed.Where(item => item.Type != NewsItemType.Unknown).OrderByDescending(item => item.Date).ToList());

        }

        /// <summary>
        /// Collects media whose MatchId equals id and groups consecutive items by day and hour, so
        /// uploads within one hour form one NewsItem; the groups are returned newest first. A null
        /// media list gives an empty result.
        /// </summary>
        public static AppResult<List<NewsItem>> GetMediaMatch(string id)
        {
            return AppData.PerformWork(delegate
            {
                List<NewsItem> newsfeed = new List<NewsItem>();

                var media = ApiGetMedia()?.Where(item => item.MatchId == id).ToList();
                if (media != null)
                {
                    string lastdate = "";
                    List<Media> medialist = new List<Media>();
                    foreach (Media item in media)
                    {
                        // The grouping key includes the hour, e.g. 14:10 and 14:50 share a group
                        // while 14:50 and 15:05 do not.
                        if (item.Date.ToString("yyyyMMdd HH") != lastdate && medialist.Count > 0)
                        {
                            newsfeed.Add(new NewsItem(medialist));
                            Debug.WriteLine(medialist[0].Date + " : " + medialist.Count);
                            medialist = new List<Media>();
                        }
                        medialist.Add(item);
                        lastdate = item.Date.ToString("yyyyMMdd HH");

                    }
                    if (medialist.Count > 0)
                    {
                        newsfeed.Add(new NewsItem(medialist));
                    }
                }

                return (newsfeed.OrderByDescending(item => item.Date).ToList());
            });
        }

        #endregion

        #region "Banner en sponsors"

        /// <summary>
        /// Downloads the banner snippet for the given type and device and wraps it in a minimal
        /// HTML page with a device-width viewport and no margin. An empty url, an empty download or
        /// any exception all give an empty string, because exceptions are swallowed. This runs on
        /// the caller's thread; GetBanner is the variant that puts it on a background task.
        /// </summary>
        public static string ApiGetBanner(BannerType banner, DeviceType device = DeviceType.Android)
        {
            string url = ApiParserDWS.Default.GetBannerUrl(banner, device);
            Debug.WriteLine("ApiGetBanner - URL : " + url);
            if (!string.IsNullOrEmpty(url))
            {
                // Download van internet
                try
                {
                    string html = "";
                    // ApiWebClient is built with 30 * 1000 and disposed by the using block once
                    // the bytes are read.
                    using (ApiWebClient wc = new ApiWebClient(30 * 1000))
                    {
                        html = Encoding.UTF8.GetString(wc.DownloadData(url)).Trim();
                    }
                    if (!string.IsNullOrEmpty(html))
                    {
                        // Each call draws a fresh number in [0, Int32.MaxValue) and writes it into
                        // every occurrence of the placeholder, so two loads of the same banner
                        // produce different pages.
                        int random = new Random().Next(Int32.MaxValue);
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<html>");
                        sb.Append("<head>");
                        sb.Append("<meta name='viewport' content='width=device-width' />");
                        sb.Append("</head>");
                        sb.Append("<body style='margin:0px;background-color: #ffffff;'>");
                        sb.Append(html.Replace("INSERT_RANDOM_NUMBER_HERE", random.ToString()));
                        sb.Append("</body>");
                        sb.Append("</html>");
                        return sb.ToString();
                    }
                }
                catch
                {
                }
            }
            return "";
        }

        public static AppResult<string> GetBanner(BannerType banner, DeviceType device = DeviceType.Android)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetBanner(banner, device);
            });
        }

        /// <summary>
        /// Runs on the caller's thread, not through PerformWork. Without a config it returns an
        /// empty list; otherwise it hands back the config's own list.
        /// </summary>
        public static List<Sponsor> GetSponsors()
        {
            if (Config == null)
            {
                return new List<Sponsor>();
            }
            else
            {
                return Config.Appsponsors;
            }
        }

        #endregion


        #region "Pagina's"

        /// <summary>
        /// Club pages, cached for CacheTimePagina minutes with no refresh flag; a failed fetch with
        /// nothing cached yields null.
        /// </summary>
        private static List<PaginaDWS> ApiGetPages()
        {
            string url = ApiParserDWS.Default.ClubCode + "/nieuws/pages";

            var list = Cache.Get<string, List<PaginaDWS>>(url);
            if (list == null)
            {
                ApiParserDWS.ListResponse<PaginaDWS> apiList = ApiParserDWS.Default.GetAPIList<PaginaDWS>(url);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List;

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add(url, list, DateTime.Now.AddMinutes(CacheTimePagina), CacheItemPriority.Normal);
                    }
                }
            }
            return list;
        }

        public static AppResult<List<PaginaDWS>> GetPages()
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetPages();
            });
        }

        public static AppResult<PaginaDWS> GetPage(string id)
        {
            return AppData.PerformWork(delegate
            {
                // Returns the first page whose NewsId equals id, or null.
                return (ApiGetPages().Where(p => p.NewsId == id)).FirstOrDefault();
            });
        }

        #endregion

        #region "Proef abbo"

        /// <summary>
        /// The cache key "/proefabbo" carries no club code, so the club list is shared whichever
        /// club is loaded, and it reuses the CacheTimeMatchesRecent lifetime. Clubs are sorted by
        /// Name.
        /// </summary>
        private static List<DWSClub> ApiGetClubs(bool refresh = false)
        {
            var list = Cache.Get<string, List<DWSClub>>("/proefabbo");
            if (list == null | refresh)
            {
                ApiParserDWS.ListResponse<DWSClub> apiList = ApiParserDWS.Default.GetAPIList<DWSClub>(true);
                if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
                {
                    list = apiList.List.OrderBy(item => item.Name).ToList();

                    // Cache
                    lock (CacheLock)
                    {
                        Cache.Add("/proefabbo", list, DateTime.Now.AddMinutes(CacheTimeMatchesRecent), CacheItemPriority.Normal);
                    }
                }
            }

            return list;
        }

        public static AppResult<List<DWSClub>> GetClubs(bool refresh = false)
        {
            return AppData.PerformWork(delegate
            {
                return ApiGetClubs(refresh);
            });
        }

        /// <summary>
        /// Always sends a request, with no cache; a failed request returns an empty list.
        /// </summary>
        private static List<DWSProfCompetitie> ApiGetProfCompetities(bool refresh = false)
        {
            ApiParserDWS.ListResponse<DWSProfCompetitie> apiList = ApiParserDWS.Default.GetAPIList<DWSProfCompetitie>("http://livescoreapi.voetbal.nl");
            if (apiList.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                return apiList.List;
            }
            else
            {
                return new List<DWSProfCompetitie>();
            }
        }

        public static AppResult<List<DWSProfCompetitie>> GetProfCompetities(bool refresh = false)
        {
            return AppData.PerformWork<List<DWSProfCompetitie>>(delegate {
                return ApiGetProfCompetities(refresh);
            });
        }


        #endregion


        #region "Extra"

        /// <summary>
        /// Checks only the teams already in Teams, without fetching, so it returns false until
        /// ApiGetTeams has filled the list.
        /// </summary>
        public static bool IsTeamOfClub(string teamid)
        {
            foreach (Team team in Teams)
            {
                if (team.TeamId == teamid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Empties the AppCache only; Teams is a separate list that Init and ApiGetTeams(true)
        /// reset.
        /// </summary>
        public static void ClearCache()
        {
            Cache.Clear();
        }

        private class RankingStats
        {
            public string TeamId { get; set; }
            public int Gespeeld { get; set; }
            public int Punten { get; set; }
            public int DoelpuntenVoor { get; set; }
            public int DoelpuntenTegen { get; set; }
        }

        // Generic error reporter, callback method for background threads
        public static Action<Exception> TaskErrorReporter = null;

        /// <summary>
        /// Collects the message, key config fields and caller-supplied info into one dictionary,
        /// echoes it to debug output and sends it with the exception to AppCenter's
        /// Crashes.TrackError. Caller keys that clash with the built-in ones are skipped, so the
        /// built-in values win. The Rss source is added only when the config has at least one Rss
        /// entry, and with no exception given, a new Exception carrying the message is tracked.
        /// </summary>
        public static void ReportError(string message, Exception ex = null, Dictionary<string, string> info = null)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("Error:Message", message.ToStringSave());
            if (!object.Equals(Config, null))
            {
                data.Add("Config:Clubnaam", Config.Clubnaam.ToStringSave());
                data.Add("Config:Code", Config.Code.ToStringSave());
                if (!object.Equals(Config.Rss, null) && Config.Rss.Count > 0)
                {
                    data.Add("Config:Rss[0].Bron", Config.Rss[0].Bron.ToStringSave());
                }
            }
            if (!object.Equals(info, null))
            {
                foreach (KeyValuePair<string, string> kvp in info)
                {
                    if (!data.ContainsKey(kvp.Key))
                    {
                        data.Add(kvp.Key.ToStringSave(), kvp.Value.ToStringSave());
                    }
                }
            }
            if (object.Equals(ex, null))
            {
                ex = new Exception(message);
            }
            Debug.WriteLine("ReportError Insights : " + message);
            foreach (KeyValuePair<string, string> kvp in data)
            {
                Debug.WriteLine("- " + kvp.Key.ToStringSave() + " : " + kvp.Value.ToStringSave());
            }
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, data);
        }

        /// ---------------------------------------------------------------------------------
        /// <summary>
        /// Will execute the provided action on a background thread.
        /// </summary>
        /// <param name="action"></param>
        public static AppResult<T> PerformWork<T>(Func<T> action)
        {
            // Each call gets its own token source, which is handed to the AppResult. The token is
            // only passed to StartNew, so cancelling stops a task that has not started yet but
            // does not interrupt a running action.
            var cancellation = new CancellationTokenSource();

            // StartNew schedules the action right away, so this method returns before the action
            // finishes.
            var workResult = new AppResult<T>(Task.Factory.StartNew(action, cancellation.Token), cancellation);

            // The reporter is read at call time, so one assigned later does not attach to tasks
            // already started.
            if (TaskErrorReporter != null)
                workResult.OnError(TaskErrorReporter);

            return workResult;
        }

        /// ---------------------------------------------------------------------------------
        /// <summary>Wraps a void action so we can execute it on a seperate thread</summary>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public static AppResult PerformWork(Action action)
        {
            // Same pattern as the generic overload; Wrap turns the action into a Func<object> so
            // the same StartNew form serves both.
            var cancellation = new CancellationTokenSource();

            var workResult =
                new AppResult(Task.Factory.StartNew(Wrap<object>(action), cancellation.Token), cancellation);

            if (TaskErrorReporter != null)
                workResult.OnError(TaskErrorReporter);

            return workResult;
        }

        /// <summary>
        /// Adapts a void action into a function that runs it and then returns default(T), which is
        /// null for object.
        /// </summary>
        private static Func<T> Wrap<T>(Action action)
        {
            return () =>
            {
                action();
                return default(T);
            };
        }
        #endregion
    }
}
