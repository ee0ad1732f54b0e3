/*
 * Target classes for deserializing a JSON response with Newtonsoft.Json: a results array whose
 * entries carry a formatted address and a geometry location of latitude and longitude.
 * JsonProperty maps the snake_case JSON names onto these properties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroFen.Config.Forms
{
    internal class RequestResults
    {
        [JsonProperty("results")]
        public List<Result> Results { get; set; }
    }

    internal class Result
    {
        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
    }

    internal class Geometry
    {
        [JsonProperty("location")]
        public Location Location { get; set; }
    }

    internal class Location
    {
        /// <summary>
        /// Coordinates absent from the JSON stay at 0.0.
        /// </summary>
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }
}
