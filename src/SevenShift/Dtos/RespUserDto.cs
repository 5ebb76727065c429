/*
 * Maps user records and a user's location, department and role assignments from JSON through
 * Newtonsoft attributes. RespUserListDto wraps a list of users under "data".
 * RespUserListAssignmentDto wraps a RespUserListAssignmentData holding three assignment lists.
 * Dates such as birth, hire, login and created are kept as raw strings with no parsing. Defaults
 * on the list and data properties keep them non-null when a key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// FirstName and LastName default to an empty string, so a response without them still gives
/// non-null names; the other strings stay null when missing.
/// </summary>
public class RespUserDto
{
    [JsonProperty("id")] public long Id { get; set; }

    /// <summary>
    /// Nullable, so a JSON null or a missing key leaves it null rather than 0.
    /// </summary>
    [JsonProperty("identity_id")] public long? IdentityId { get; set; }

    [JsonProperty("company_id")] public long CompanyId { get; set; }

    [JsonProperty("first_name")] public string FirstName { get; set; } = string.Empty;

    [JsonProperty("last_name")] public string LastName { get; set; } = string.Empty;

    [JsonProperty("preferred_first_name")] public string PreferredFirstName { get; set; }

    [JsonProperty("preferred_last_name")] public string PreferredLastName { get; set; }

    [JsonProperty("pronouns")] public string Pronouns { get; set; }

    [JsonProperty("email")] public string Email { get; set; }

    [JsonProperty("mobile_number")] public string MobileNumber { get; set; }

    [JsonProperty("home_number")] public string HomeNumber { get; set; }

    [JsonProperty("birth_date")] public string BirthDate { get; set; }

    [JsonProperty("address")] public string Address { get; set; }

    [JsonProperty("postal_zip")] public string PostalZip { get; set; }

    [JsonProperty("city")] public string City { get; set; }

    [JsonProperty("prov_state")] public string ProvState { get; set; }

    [JsonProperty("invite_status")] public string InviteStatus { get; set; }

    [JsonProperty("last_login")] public string LastLogin { get; set; }

    [JsonProperty("active")] public bool Active { get; set; }

    [JsonProperty("photo")] public string Photo { get; set; }

    [JsonProperty("notes")] public string Notes { get; set; }

    [JsonProperty("hire_date")] public string HireDate { get; set; }

    [JsonProperty("timezone")] public string Timezone { get; set; }

    [JsonProperty("type")] public string Type { get; set; }

    /// <summary>
    /// Null when the response carries no punch value.
    /// </summary>
    [JsonProperty("punch_id")] public long? PunchId { get; set; }

    [JsonProperty("employee_id")] public string EmployeeId { get; set; }

    /// <summary>
    /// Held as text; any numeric use needs the reader to parse it.
    /// </summary>
    [JsonProperty("max_weekly_hours")] public string MaxWeeklyHours { get; set; }

    [JsonProperty("invited")] public string Invited { get; set; }

    [JsonProperty("invite_accepted")] public string InviteAccepted { get; set; }

    [JsonProperty("is_new")] public bool IsNew { get; set; }

    [JsonProperty("language")] public string Language { get; set; }

    [JsonProperty("appear_as_employee")] public bool AppearAsEmployee { get; set; }

    [JsonProperty("subscribe_to_updates")] public bool SubscribeToUpdates { get; set; }

    [JsonProperty("skill_level")] public int SkillLevel { get; set; }

    /// <summary>
    /// Declared as int here but as long on the time punch DTO. A value beyond int range makes
    /// Newtonsoft fail the whole user.
    /// </summary>
    [JsonProperty("hourly_wage")] public int HourlyWage { get; set; }

    [JsonProperty("wage_type")] public string WageType { get; set; }

    /// <summary>
    /// These nullable flags keep three states: true, false, and null when absent or null in the
    /// JSON.
    /// </summary>
    [JsonProperty("sms_me_schedules")] public bool? SmsMeSchedules { get; set; }

    [JsonProperty("notify_ot_risk")] public bool? NotifyOtRisk { get; set; }

    [JsonProperty("push")] public bool? Push { get; set; }

    [JsonProperty("permissions_template_id")]
    public int? PermissionsTemplateId { get; set; }

    [JsonProperty("onboarding_required")] public bool? OnboardingRequired { get; set; }

    [JsonProperty("created")] public string Created { get; set; }

    [JsonProperty("modified")] public string Modified { get; set; }
}

/// <summary>
/// Data starts as a new instance, so its three lists can be read without a null check when "data"
/// is missing.
/// </summary>
public class RespUserListAssignmentDto
{
    [JsonProperty("object")]
    public string Object { get; set; }
    /// <summary>
    /// JsonIgnore keeps this out of deserialization, so it is only set by code that fills the
    /// object afterwards.
    /// </summary>
    [JsonIgnore]
    public EmployeeExtendDto User { get; set; }

    [JsonProperty("data")]
    public RespUserListAssignmentData Data { get; set; } = new RespUserListAssignmentData();
}

/// <summary>
/// One role assignment. It carries its location and department ids, plus an IsPrimary flag and a
/// Sort value.
/// </summary>
public class RespUserAssignmentRolesItem
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("company_id")] public long CompanyId { get; set; }

    [JsonProperty("location_id")] public long LocationId { get; set; }

    [JsonProperty("department_id")] public long DepartmentId { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("is_primary")] public bool IsPrimary { get; set; }

    [JsonProperty("skill_level")] public int SkillLevel { get; set; }

    [JsonProperty("sort")] public int Sort { get; set; }
}

/// <summary>
/// Each list starts empty, so a response that omits one of the keys still gives an empty
/// collection.
/// </summary>
public class RespUserListAssignmentData
{
    [JsonProperty("locations")]
    public List<RespUserAssignmentLocationsItem> Locations { get; set; } = [];

    [JsonProperty("departments")]
    public List<RespUserAssignmentDepartmentsItem> Departments { get; set; } = [];

    [JsonProperty("roles")]
    public List<RespUserAssignmentRolesItem> Roles { get; set; } = [];
}

public class RespUserAssignmentDepartmentsItem
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("company_id")] public long CompanyId { get; set; }

    [JsonProperty("location_id")] public long LocationId { get; set; }

    [JsonProperty("name")] public string Name { get; set; }
}

public class RespUserAssignmentLocationsItem
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("name")] public string Name { get; set; }
}

/// <summary>
/// The list starts empty, so a response without "data" yields no users instead of null.
/// </summary>
public class RespUserListDto
{
    [JsonProperty("data")]
    public List<RespUserDto> Data { get; set; } = [];
}
