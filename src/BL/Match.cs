/*
 * Extends MatchBase with venue, officials, dressing rooms and media counts for one match, plus
 * derived coordinates and a label-to-value detail list. JsonProperty maps the snake-case JSON
 * names onto these properties. Text that can arrive HTML-encoded is decoded once in its setter, so
 * the getters return plain text. Details also reads MatchBase's Date, Time and Scheidsrechter, so
 * it needs both classes filled.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Newtonsoft.Json;

namespace SybeDex.BL
{
    public class Match : MatchBase
    {
        /// <summary>
        /// Backing fields hold the already-decoded values: assigning "A &amp;amp; B" stores "A
        /// &amp; B".
        /// </summary>
        private string _hulpscheidsrechter1;
        private string _hulpscheidsrechter2;
        private string _facility_naam;
        private string _facility_adres;

        public string Hulpscheidsrechter1
        {
            get { return _hulpscheidsrechter1; }
            set { _hulpscheidsrechter1 = HttpUtility.HtmlDecode(value); }
        }

        public string Hulpscheidsrechter2
        {
            get { return _hulpscheidsrechter2; }
            set { _hulpscheidsrechter2 = HttpUtility.HtmlDecode(value); }
        }

        [JsonProperty(PropertyName = "facility_id")]
        public string FacilityId { get; set; }

        [JsonProperty(PropertyName = "facility_naam")]
        public string FacilityNaam { 
            get { return _facility_naam; }
            set { _facility_naam = HttpUtility.HtmlDecode(value); }
        }

        [JsonProperty(PropertyName = "facility_stad")]
        public string FacilityStad { get; set; }

        [JsonProperty(PropertyName = "facility_postcode")]
        public string FacilityPostcode { get; set; }

        [JsonProperty(PropertyName = "facility_adres")]
        public string FacilityAdres
        {
            get { return _facility_adres; }
            set { _facility_adres = HttpUtility.HtmlDecode(value); }
        }

        [JsonProperty(PropertyName = "aantal_fotos")]
        public string AantalFotos { get; set; }

        [JsonProperty(PropertyName = "aantal_videos")]
        public string AantalVideos { get; set; }

        [JsonProperty(PropertyName = "aantal_verslagen")]
        public string AantalVerslagen { get; set; }

        [JsonProperty(PropertyName = "aantal_reacties")]
        public string AantalReacties { get; set; }

        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public string VeldCALREZO { get; set; }
        public string VeldClub { get; set; }

        [JsonProperty(PropertyName = "Kleedkamer_thuis")]
        public string KleedkamerThuis { get; set; }

        [JsonProperty(PropertyName = "Kleedkamer_uit")]
        public string KleedkamerUit { get; set; }

        [JsonProperty(PropertyName = "Kleedkamer_official")]
        public string KleedkamerOfficial { get; set; }

        /// <summary>
        /// Parses Latitude with the invariant culture, so "52.1" reads the same on any device
        /// locale. An empty, null or malformed value leaves the out variable at 0, so 0 is returned
        /// instead of an error.
        /// </summary>
        public double Lat
        {
            get
            {
                double lat;
                double.TryParse(Latitude, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out lat);
                return lat;
            }
        }

        /// <summary>
        /// Same parsing as Lat, applied to Longitude.
        /// </summary>
        public double Lon
        {
            get
            {
                double lon;
                double.TryParse(Longitude, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out lon);
                return lon;
            }
        }

        /// <summary>
        /// Compares the raw strings, not the parsed numbers. Both exactly "0" means no location,
        /// but "0.0" for both still counts as one. A single missing coordinate is enough to return
        /// false.
        /// </summary>
        public bool HasLocation
        {
            get { 
                if (string.IsNullOrEmpty(Longitude)|| string.IsNullOrEmpty(Latitude))
                    return false;

                if (Longitude == "0" && Latitude == "0")
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read, keyed by translated labels and filled through
        /// AddIfNotEmpty. Only one field entry is added: VeldCALREZO under its label when present,
        /// otherwise VeldClub under its own. The date comes from Date, so an unparseable date
        /// arrives as DateTime.MinValue formatted by ToStringNL.
        /// </summary>
        public Dictionary<string, string> Details
        {
            get
            {
                var dict = new Dictionary<string, string>();
                dict.AddIfNotEmpty("match_wedstrijdnummer".Translate(), Wedstrijdnummer);
                dict.AddIfNotEmpty("match_tijd".Translate(), Time);
                dict.AddIfNotEmpty("match_datum".Translate(), Date.ToStringNL("dd-MM-yyyy"));
                if (!string.IsNullOrEmpty(VeldCALREZO))
                    dict.AddIfNotEmpty("match_veldknvb".Translate(), VeldCALREZO);
                else
                    dict.AddIfNotEmpty("match_veldclub".Translate(), VeldClub);
                dict.AddIfNotEmpty("match_scheidsrechter".Translate(), Scheidsrechter);
                dict.AddIfNotEmpty("match_hulpscheidsrechter1".Translate(), Hulpscheidsrechter1);
                dict.AddIfNotEmpty("match_hulpscheidsrechter2".Translate(), Hulpscheidsrechter2);
                dict.AddIfNotEmpty("match_kleedkamerthuis".Translate(), KleedkamerThuis);
                dict.AddIfNotEmpty("match_kleedkameruit".Translate(), KleedkamerUit);
                dict.AddIfNotEmpty("match_Kleedkamerofficial".Translate(), KleedkamerOfficial);
                return dict;
            }
        }
    }
}
