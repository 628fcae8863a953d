using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex.SAL
{
    /// <summary>
    /// Reads the club's Twitter timelines from the service: GET {BaseUrl}twitter?screen_name= for each
    /// account in Config.Twitter and twitter?q= for each of Config.Twittertags.
    /// </summary>
    public static class TwitterParser
    {
        /// <summary>
        /// Returns the tweets newest first, or null when there is no config or a timeline can't be read.
        /// </summary>
        public static List<Tweet> GetTweets()
        {
            var config = AppData.Config;
            if (config == null)
                return null;

            var queries = new List<string>();
            if (config.Twitter != null)
                queries.AddRange(config.Twitter.Select(t => "screen_name=" + Uri.EscapeDataString(t.Value)));
            if (config.Twittertags != null)
                queries.AddRange(config.Twittertags.Select(t => "q=" + Uri.EscapeDataString(t.Value)));

            var tweets = new List<Tweet>();
            try
            {
                foreach (var query in queries)
                {
                    var uri = ApiParserDWS.GetUri("twitter?" + query);
                    var client = new RestClient.RestClient("application/json", "application/json", null);
                    foreach (JObject item in client.Execute<JArray>(uri.GetLeftPart(UriPartial.Authority), RestClient.HttpMethod.Get, uri.PathAndQuery.TrimStart('/')).Data)
                    {
                        tweets.Add(new Tweet
                        {
                            Author = (string)item["user"]["name"],
                            Screenname = (string)item["user"]["screen_name"],
                            Title = (string)item["text"],
                            Content = (string)item["text"],
                            Url = (string)item["url"],
                            ImageUrl = (string)item["image_url"],
                            Published = (DateTime)item["created_at"]
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("TwitterParser : " + ex.Message);
                return null;
            }

            // A tweet found both by account and by tag is listed once.
            return tweets.GroupBy(t => t.Url).Select(g => g.First()).OrderByDescending(t => t.Published).ToList();
        }
    }
}
