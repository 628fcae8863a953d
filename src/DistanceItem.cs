/*
 * Plain Json.NET models for a distance-matrix response. The top level holds origin and destination
 * address lists, an overall status and rows. Each row holds elements, and each element carries its
 * own status with a distance and a duration. Each of these is a display text paired with an
 * integer value, mapped from the lower-case JSON names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SybeDex
{
    public class Distance
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// The integer value is read alongside the display text, and the model adds no unit of its
        /// own.
        /// </summary>
        [JsonProperty("value")]
        public int Value { get; set; }
    }

    public class Duration
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }

    public class Element
    {
        [JsonProperty("distance")]
        public Distance Distance { get; set; }

        [JsonProperty("duration")]
        public Duration Duration { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class Row
    {
        [JsonProperty("elements")]
        public List<Element> Elements { get; set; }
    }

    public class DistanceItem
    {
        [JsonProperty("destination_addresses")]
        public List<string> DestinationAddresses { get; set; }

        [JsonProperty("origin_addresses")]
        public List<string> OriginAddresses { get; set; }

        [JsonProperty("rows")]
        public List<Row> Rows { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
