/*
 * Goal value for a vendor, month, year and store, read from "iVendedor", "iMes", "iAno", "iFilial"
 * and "nVlr"; Month and Year have no range check.
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class Goal
    {
        [JsonProperty("iVendedor")]
        public int VendorId { get; set; }

        [JsonProperty("iMes")]
        public int Month { get; set; }

        [JsonProperty("iAno")]
        public int Year { get; set; }

        [JsonProperty("iFilial")]
        public int StoreId { get; set; }

        [JsonProperty("nVlr")]
        public double GoalValue { get; set; }
    }
}
