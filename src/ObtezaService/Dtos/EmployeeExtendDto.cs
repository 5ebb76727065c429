/*
 * Flat transfer shape for an employee record that mixes contact, scheduling and payroll fields and
 * has no behaviour of its own. Most date-like values are carried as strings; only JoinDate,
 * LeaveDate, EffDate and EndDate are nullable DateTime. The properties from FirstName onward are
 * initialised to an empty string or 0.00, so they never start as null, while the earlier strings
 * start as null.
 */
using System;

namespace DraveLia.MyProjectName.ObtezaService.Dtos
{
    public class EmployeeExtendDto
    {
        public long Id { get; set; }
        /// <summary>
        /// This is the only nullable id; Id and CompanyId default to 0 when unset.
        /// </summary>
        public long? IdentityId { get; set; }
        public long CompanyId { get; set; }
        public string PreferredFirstName { get; set; }
        public string PreferredLastName { get; set; }

        public string Pronouns { get; set; }

        public string Email { get; set; }

        public string MobileNumber { get; set; }

        public string HomeNumber { get; set; }

        public string Address { get; set; }

        public string PostalZip { get; set; }

        public string City { get; set; }

        public string ProvState { get; set; }

        public string InviteStatus { get; set; }

        public string LastLogin { get; set; }

        public bool Active { get; set; }

        public string Photo { get; set; }

        public string Notes { get; set; }

        public string Timezone { get; set; }

        public string Type { get; set; }
        public string PunchId { get; set; }

        public string EmployeeId { get; set; }

        /// <summary>
        /// Stored as text rather than a number, so readers must parse it before doing arithmetic.
        /// </summary>
        public string MaxWeeklyHours { get; set; }

        public string Invited { get; set; }

        public string InviteAccepted { get; set; }

        public bool IsNew { get; set; }

        public string BirthDate { get; set; }

        public string Language { get; set; }

        public bool AppearAsEmployee { get; set; }

        public bool SubscribeToUpdates { get; set; }

        public int SkillLevel { get; set; }
        /// <summary>
        /// A whole-number int, unlike the decimal WorkPrice and OverUP amounts further down.
        /// </summary>
        public int HourlyWage { get; set; }

        public string WageType { get; set; }

        /// <summary>
        /// Nullable values down to OnboardingRequired: null leaves a setting unspecified, which is
        /// distinct from an explicit false or zero.
        /// </summary>
        public bool? SmsMeSchedules { get; set; }

        public bool? NotifyOtRisk { get; set; }

        public bool? Push { get; set; }

        public int? PermissionsTemplateId { get; set; }

        public bool? OnboardingRequired { get; set; }

        public string Created { get; set; }

        public string Modified { get; set; }

        public string HireDate { get; set; }

        public string Exempt { get; set; }
        /// <summary>
        /// Typed dates that may be null, unlike Created, Modified and HireDate, which are strings.
        /// </summary>
        public DateTime? JoinDate { get; set; }
        public DateTime? LeaveDate { get; set; }

        public DateTime? EffDate { get; set; }

        public DateTime? EndDate { get; set; }
        public string FirstName { get; set; } = string.Empty; // 名字
        public string LastName { get; set; } = string.Empty; // 姓氏
        public string ChineseName { get; set; } = string.Empty; // 中文名
        public string SSN { get; set; } = string.Empty; // 社会安全号
        public string Sex { get; set; } = string.Empty; // 性别
        public string Title { get; set; } = string.Empty; // 职位（与 Type 区分开）
        /// <summary>
        /// Money-like amounts use decimal and start at 0.00M, which avoids binary floating-point
        /// rounding.
        /// </summary>
        public decimal WorkPrice { get; set; } = 0.00M; // 工时价格
        public decimal OverUP { get; set; } = 0.00M; // 超时价格
        public decimal TipPoint { get; set; } = 0.00M; // 小费点数
        public string DriverLicense { get; set; } = string.Empty; // 驾驶执照
        public decimal ChildSup { get; set; } = 0.00M; // 子女支持
        public decimal MedDed { get; set; } = 0.00M; // 医疗扣除

        public decimal Eee40 { get; set; } = 0.00M; // 雇员老年养老金

        public decimal Eer60 { get; set; } = 0.00M; // 雇主养老金

        public string ContactInfo { get; set; } = string.Empty; // 联系信息
        public string ContactName { get; set; } = string.Empty; // 联系人姓名
        public string ContactPhone { get; set; } = string.Empty; // 联系人电话

        /// <summary>
        /// Has no initializer, yet as a decimal it still starts at 0 like the amounts above.
        /// </summary>
        public decimal Calsavers { get; set; }

        public string Dep { get; set; } = string.Empty;

        public string Status { get; set; } = string.Empty;
    }
}
