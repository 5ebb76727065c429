/*
 * Newtonsoft.Json shape for an hours-and-wages report response: a date range, display flags, one
 * entry per user and a grand total. Each user entry nests weekly groups that hold individual
 * shifts, plus per-role subtotals and its own total. Every level reuses
 * RespHoursAndWagesReportTotalDto, so the same hour, pay and tip fields repeat from shift up to
 * report. Collections and totals start as empty instances, so a key missing from the JSON leaves
 * an empty list or zeroed totals rather than null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DraveLia.MyProjectName.SevenShift.Dtos.Report
{
    public class RespHoursAndWagesReportDto
    {
        /// <summary>
        /// Flags copied from the response as booleans; nothing in these classes acts on them.
        /// </summary>
        [JsonProperty("show_exception_costs")]
        public bool ShowExceptionCosts { get; set; }

        [JsonProperty("tip_tracking_enabled")]
        public bool TipTrackingEnabled { get; set; }

        [JsonProperty("show_tips")]
        public bool ShowTips { get; set; }

        /// <summary>
        /// Start and End bound the reported period and are parsed from the JSON date text into
        /// DateTime.
        /// </summary>
        [JsonProperty("start")]
        public DateTime Start { get; set; }

        [JsonProperty("end")]
        public DateTime End { get; set; }

        /// <summary>
        /// One item per user returned; stays an empty list when the key is absent.
        /// </summary>
        [JsonProperty("users")]
        public List<RespHoursAndWagesReportUsersItemDto> Users { get; set; } = new List<RespHoursAndWagesReportUsersItemDto>();

        /// <summary>
        /// Report-wide total, the same type used for user, week, role and shift totals.
        /// </summary>
        [JsonProperty("total")]
        public RespHoursAndWagesReportTotalDto Total { get; set; } = new RespHoursAndWagesReportTotalDto();

        /// <summary>
        /// One user's report block; Salaried here is per user, while week and shift items carry
        /// their own Salaried flags.
        /// </summary>
        public class RespHoursAndWagesReportUsersItemDto
        {
            [JsonProperty("salaried")]
            public bool Salaried { get; set; }

            [JsonProperty("user")]
            public RespHoursAndWagesReportUsersItemUserDto User { get; set; } = new RespHoursAndWagesReportUsersItemUserDto();

            [JsonProperty("weeks")]
            public List<RespHoursAndWagesReportWeeksItemDto> Weeks { get; set; } = new List<RespHoursAndWagesReportWeeksItemDto>();

            [JsonProperty("roles")]
            public List<RespHoursAndWagesReportRolesItemDto> Roles { get; set; } = new List<RespHoursAndWagesReportRolesItemDto>();

            [JsonProperty("total")]
            public RespHoursAndWagesReportTotalDto Total { get; set; } = new RespHoursAndWagesReportTotalDto();

            /// <summary>
            /// Identity of the user; Id is numeric, while EmployeeId is kept as text.
            /// </summary>
            public class RespHoursAndWagesReportUsersItemUserDto
            {
                [JsonProperty("id")]
                public long Id { get; set; }

                [JsonProperty("employee_id")]
                public string EmployeeId { get; set; }

                [JsonProperty("first_name")]
                public string FirstName { get; set; }

                [JsonProperty("last_name")]
                public string LastName { get; set; }
            }

            /// <summary>
            /// Groups a user's shifts by week, with Week holding that week's date.
            /// </summary>
            public class RespHoursAndWagesReportWeeksItemDto
            {
                [JsonProperty("week")]
                public DateTime Week { get; set; }

                [JsonProperty("salaried")]
                public bool Salaried { get; set; }

                [JsonProperty("shifts")]
                public List<ShiftsItem> Shifts { get; set; } = new List<ShiftsItem>();

                /// <summary>
                /// Exception entries for the week that are not tied to one shift, kept as raw
                /// strings.
                /// </summary>
                [JsonProperty("lone_compliance_exceptions")]
                public List<string> LoneComplianceExceptions { get; set; } = new List<string>();

                [JsonProperty("total")]
                public RespHoursAndWagesReportTotalDto Total { get; set; } = new RespHoursAndWagesReportTotalDto();
            }

            /// <summary>
            /// Per-role subtotal for the user, with role and location given as labels.
            /// </summary>
            public class RespHoursAndWagesReportRolesItemDto
            {
                [JsonProperty("role_id")]
                public int RoleId { get; set; }

                [JsonProperty("role_label")]
                public string RoleLabel { get; set; }

                [JsonProperty("location_label")]
                public string LocationLabel { get; set; }

                [JsonProperty("total")]
                public RespHoursAndWagesReportTotalDto Total { get; set; } = new RespHoursAndWagesReportTotalDto();
            }
        }

        /// <summary>
        /// One shift row, declared at report level and referenced from week items.
        /// </summary>
        public class ShiftsItem
        {
            /// <summary>
            /// Typed int, unlike the long user Id, so a value outside int range makes
            /// deserialization throw.
            /// </summary>
            [JsonProperty("user_id")]
            public int UserId { get; set; }

            [JsonProperty("date")]
            public DateTime Date { get; set; }

            /// <summary>
            /// WeekLabel and DayLabel are typed DateTime, so their JSON values must parse as dates
            /// or deserialization fails.
            /// </summary>
            [JsonProperty("week_label")]
            public DateTime WeekLabel { get; set; }

            [JsonProperty("day_label")]
            public DateTime DayLabel { get; set; }

            [JsonProperty("label")]
            public string Label { get; set; }

            /// <summary>
            /// Computed for display and marked JsonIgnore, so it is neither written nor read; it
            /// joins Breaks with newlines, so two breaks a and b give a and b on separate lines,
            /// and an empty list gives an empty string.
            /// </summary>
            [JsonIgnore]
            public string BreaksText {
                get
                {
                    return string.Join("\n", this.Breaks);
                }
            }

            [JsonProperty("location_id")]
            public int LocationId { get; set; }

            [JsonProperty("location_label")]
            public string LocationLabel { get; set; }

            [JsonProperty("role_id")]
            public int RoleId { get; set; }

            [JsonProperty("role_label")]
            public string RoleLabel { get; set; }

            [JsonProperty("role_color")]
            public string RoleColor { get; set; }

            /// <summary>
            /// Typed int, while the pay figures in the totals are doubles.
            /// </summary>
            [JsonProperty("wage")]
            public int Wage { get; set; }

            /// <summary>
            /// Kept as the raw integer code from the response.
            /// </summary>
            [JsonProperty("status")]
            public int Status { get; set; }

            [JsonProperty("salaried")]
            public bool Salaried { get; set; }

            /// <summary>
            /// Holds raw break strings; BreaksText is built from this list.
            /// </summary>
            [JsonProperty("breaks")]
            public List<string> Breaks { get; set; } = new List<string>();

            [JsonProperty("compliance_exceptions")]
            public List<string> ComplianceExceptions { get; set; } = new List<string>();

            [JsonProperty("total")]
            public RespHoursAndWagesReportTotalDto Total { get; set; } = new RespHoursAndWagesReportTotalDto();
        }

        /// <summary>
        /// Shared totals block for report, user, week, role and shift; every figure is a double
        /// except TotalPaymentTips and ShiftsCount, which are int.
        /// </summary>
        public class RespHoursAndWagesReportTotalDto
        {
            [JsonProperty("regular_hours")]
            public double RegularHours { get; set; }

            [JsonProperty("regular_pay")]
            public double RegularPay { get; set; }

            [JsonProperty("overtime_hours")]
            public double OvertimeHours { get; set; }

            [JsonProperty("premium_overtime_hours")]
            public double PremiumOvertimeHours { get; set; }

            [JsonProperty("non_premium_overtime_hours")]
            public double NonPremiumOvertimeHours { get; set; }

            [JsonProperty("overtime_pay")]
            public double OvertimePay { get; set; }

            [JsonProperty("premium_overtime_pay")]
            public double PremiumOvertimePay { get; set; }

            [JsonProperty("non_premium_overtime_pay")]
            public double NonPremiumOvertimePay { get; set; }

            [JsonProperty("holiday_hours")]
            public double HolidayHours { get; set; }

            [JsonProperty("holiday_pay")]
            public double HolidayPay { get; set; }

            [JsonProperty("compliance_exceptions_pay")]
            public double ComplianceExceptionsPay { get; set; }

            /// <summary>
            /// Read exactly as sent; nothing here adds up the regular, overtime or holiday parts.
            /// </summary>
            [JsonProperty("total_hours")]
            public double TotalHours { get; set; }

            [JsonProperty("total_pay")]
            public double TotalPay { get; set; }

            /// <summary>
            /// Tip figures stay 0 when the response omits them.
            /// </summary>
            [JsonProperty("total_tips")]
            public double TotalTips { get; set; }

            [JsonProperty("cash_tips")]
            public double CashTips { get; set; }

            [JsonProperty("credit_card_tips")]
            public double CreditCardTips { get; set; }

            [JsonProperty("total_payment_tips")]
            public int TotalPaymentTips { get; set; }

            [JsonProperty("withheld_cc_amount")]
            public double WithheldCcAmount { get; set; }

            [JsonProperty("auto_gratuity")]
            public double AutoGratuity { get; set; }

            [JsonProperty("tip_in")]
            public double TipIn { get; set; }

            [JsonProperty("tip_out")]
            public double TipOut { get; set; }

            [JsonProperty("earned_tips")]
            public double EarnedTips { get; set; }

            [JsonProperty("declared_tips")]
            public double DeclaredTips { get; set; }

            [JsonProperty("pos_declared_tips")]
            public double PosDeclaredTips { get; set; }

            [JsonProperty("tips_paid")]
            public double TipsPaid { get; set; }

            [JsonProperty("tips_paid_on_shift")]
            public double TipsPaidOnShift { get; set; }

            [JsonProperty("tips_paid_on_payouts")]
            public double TipsPaidOnPayouts { get; set; }

            [JsonProperty("tips_to_be_paid")]
            public double TipsToBePaid { get; set; }

            [JsonProperty("tip_credit")]
            public double TipCredit { get; set; }

            [JsonProperty("tip_shortage")]
            public double TipShortage { get; set; }

            /// <summary>
            /// Number of shifts behind the block this total belongs to.
            /// </summary>
            [JsonProperty("shifts_count")]
            public int ShiftsCount { get; set; }
        }
    }
}
