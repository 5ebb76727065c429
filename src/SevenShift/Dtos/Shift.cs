/*
 * Maps one scheduled shift from JSON through Newtonsoft attributes. Unlike the time punch DTO, its
 * start, end, created and modified values are typed as DateTime and converted by Newtonsoft during
 * deserialization. Two fields have no fixed shape and are held as plain objects.
 */
using Newtonsoft.Json;
using System;

namespace DraveLia.MyProjectName.SevenShift.Dtos
{
    public class Shift
    {
        [JsonProperty("id")] public long Id { get; set; }

        /// <summary>
        /// The ids here are int while Id is long, so an id above int.MaxValue fails deserialization
        /// of the shift.
        /// </summary>
        [JsonProperty("user_id")] public int UserId { get; set; }

        [JsonProperty("department_id")] public int DepartmentId { get; set; }

        [JsonProperty("location_id")] public int LocationId { get; set; }

        [JsonProperty("company_id")] public int CompanyId { get; set; }

        [JsonProperty("role_id")] public int RoleId { get; set; }

        [JsonProperty("station")] public int Station { get; set; }

        [JsonProperty("station_name")] public string StationName { get; set; }

        [JsonProperty("station_id")] public int StationId { get; set; }

        /// <summary>
        /// Newtonsoft converts the text while deserializing, so a value it cannot read as a date
        /// fails the whole shift.
        /// </summary>
        [JsonProperty("start")] public DateTime Start { get; set; }

        [JsonProperty("end")] public DateTime End { get; set; }

        [JsonProperty("close")] public bool Close { get; set; }

        [JsonProperty("business_decline")] public bool BusinessDecline { get; set; }

        [JsonProperty("hourly_wage")] public int HourlyWage { get; set; }

        [JsonProperty("notes")] public string Notes { get; set; }

        [JsonProperty("draft")] public bool Draft { get; set; }

        [JsonProperty("notified")] public bool Notified { get; set; }

        [JsonProperty("open")] public bool Open { get; set; }

        [JsonProperty("unassigned")] public bool Unassigned { get; set; }

        [JsonProperty("unassigned_skill_level")]
        public int UnassignedSkillLevel { get; set; }

        [JsonProperty("open_offer_type")] public string OpenOfferType { get; set; }

        [JsonProperty("publish_status")] public string PublishStatus { get; set; }

        [JsonProperty("attendance_status")] public string AttendanceStatus { get; set; }

        [JsonProperty("late_minutes")] public int LateMinutes { get; set; }

        [JsonProperty("created")] public DateTime Created { get; set; }

        [JsonProperty("modified")] public DateTime Modified { get; set; }

        /// <summary>
        /// Typed as object, so it holds whatever JSON token arrives. Readers must check its runtime
        /// type before use.
        /// </summary>
        [JsonProperty("soft_deleted")] public object SoftDeleted { get; set; }

        [JsonProperty("deleted")] public bool Deleted { get; set; }

        /// <summary>
        /// No default value, so it stays null when the response has no "breaks" key.
        /// </summary>
        [JsonProperty("breaks")] public object[] Breaks { get; set; }
    }
}
