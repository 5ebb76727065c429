/*
 * Maps a user's wage response: an "object" string and a "data" block holding arrays of current and
 * upcoming wages. UpcomingWage has no members, so upcoming entries deserialize to empty objects
 * and their fields are dropped.
 */
using Newtonsoft.Json;
using System;

namespace DraveLia.MyProjectName.SevenShift.Dtos
{
    public class UserWagesDtos
    {
        [JsonProperty("data")]
        public WagesData Data { get; set; }

        [JsonProperty("object")]
        public string Object { get; set; }

        public class WagesData
        {
            /// <summary>
            /// Neither array has a default, so a missing key leaves it null.
            /// </summary>
            [JsonProperty("current_wages")]
            public CurrentWage[] CurrentWages { get; set; }

            [JsonProperty("upcoming_wages")]
            public UpcomingWage[] UpcomingWages { get; set; }
        }

        public class CurrentWage
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("effective_date")]
            public DateTime EffectiveDate { get; set; }

            /// <summary>
            /// Nullable, so a JSON null leaves it null rather than 0.
            /// </summary>
            [JsonProperty("role_id")]
            public int? RoleId { get; set; }

            [JsonProperty("wage_type")]
            public string WageType { get; set; }

            /// <summary>
            /// An integer field; a value beyond int range fails deserialization.
            /// </summary>
            [JsonProperty("wage_cents")]
            public int WageCents { get; set; }

            [JsonProperty("created")]
            public DateTime Created { get; set; }

            [JsonProperty("modified")]
            public DateTime Modified { get; set; }
        }

        public class UpcomingWage
        {
        }
    }
}
