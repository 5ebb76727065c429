/*
 * Maps a role record and its stations from snake_case JSON keys with Newtonsoft.Json; each role
 * holds a list of Station entries that point back to it through RoleId.
 */
using System;
using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos
{
    /// <summary>
    /// Ids are long here, as the shift DTO holds them.
    /// </summary>
    public class RespRoleDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("company_id")]
        public long CompanyId { get; set; }
        [JsonProperty("location_id")]
        public long LocationId { get; set; }
        [JsonProperty("department_id")]
        public long DepartmentId { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
        [JsonProperty("num_stations")]
        public int NumStations { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("job_code")]
        public string JobCode { get; set; }
        [JsonProperty("sort")]
        public int Sort { get; set; }
        /// <summary>
        /// This has no initializer, so Stations stays null when the payload has no "stations" key.
        /// </summary>
        [JsonProperty("stations")]
        public System.Collections.Generic.List<Station> Stations { get; set; }
        /// <summary>
        /// Newtonsoft parses the created and modified strings directly into DateTime.
        /// </summary>
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        [JsonProperty("modified")]
        public DateTime Modified { get; set; }
    }

    public class Station
    {
        /// <summary>
        /// Station ids are int, while RoleId is long to match RespRoleDto.Id.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("role_id")]
        public long RoleId { get; set; }
        [JsonProperty("station_number")]
        public int StationNumber { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
