/*
 * Wraps one employee DTO so WPF views can bind to and edit it, and runs fingerprint enrollment for
 * that employee. Every wrapper property reads straight from the DTO held in _employeeExtendDto.
 * Its setter uses ObservableValidator's SetProperty overload, which writes through a callback and
 * raises change notifications. The setters from ChineseName onward also send the whole DTO to the
 * service, at once, whenever their value changes. The AddFingerPrint command opens a modal
 * EnrollmentWindow and keeps it in _view. CompleteEnrollmentAsync turns captured templates into
 * Base64 text, creates one fingerprint record per finger through the service, then closes that
 * window. The close happens only if the command has opened a window first.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using DraveLia.MyProjectName.Views;
using DPUruNet;
using Obteza.TimeShifts.Organization.Dtos;

namespace DraveLia.MyProjectName.Models
{
    public partial class EmployeeViewModel: ObservableValidator
    {
        /// <summary>
        /// Held so services can be resolved later; only the employee service is looked up, in the
        /// constructor.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly ServiceObtezaApp? _obtezaApp;
        /// <summary>
        /// Single backing store for every wrapper property below; assigned in the constructor and
        /// replaceable through EmployeeExtendDto.
        /// </summary>
        private EmployeeExtendDto _employeeExtendDto = default!;
        /// <summary>
        /// The window most recently opened by the AddFingerPrint command; null until the command
        /// first runs, and CompleteEnrollmentAsync closes whatever it holds.
        /// </summary>
        private EnrollmentWindow? _view;

        /// <summary>
        /// Maps a finger position to the Base64 text of that finger's serialized template; the
        /// generated FingerPrints property exposes it, and CompleteEnrollmentAsync rebuilds it.
        /// </summary>
        [ObservableProperty] private Dictionary<int, string?> fingerPrints = [];
        public EmployeeViewModel(IServiceProvider serviceProvider, EmployeeExtendDto employeeExtendDto)
        {
            _serviceProvider = serviceProvider;
            // GetService returns null when no ServiceObtezaApp is registered. The view model
            // still works for display and editing, but saves are skipped.
            _obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>();
            _employeeExtendDto = employeeExtendDto;
        }
        /// <summary>
        /// Sends the full DTO, including edits made through setters that do not upload, so a later
        /// uploading setter carries those edits too.
        /// </summary>
        private void UploadEmployee()
        {
            if (_obtezaApp != null && _employeeExtendDto != null)
            {
                // AsyncHelper.RunSync blocks the calling thread until the upload finishes, so a
                // setter that calls this returns only after the service call completes or throws.
                AsyncHelper.RunSync(async () => await _obtezaApp.UploadEmployeeExtendAsync(_employeeExtendDto));
            }
        }
        /// <summary>
        /// The toolkit generates an async AddFingerPrintCommand from this method (the Async suffix
        /// is dropped), passing the command parameter through as parameter.
        /// </summary>
        [RelayCommand]
        [MemberNotNull(nameof(_view))]
        private async Task AddFingerPrintAsync(object parameter)
        {
            // Hands this instance to the enrollment view model, and each run creates a fresh view
            // model and window, replacing any earlier _view.
            EnrollmentViewModel enrollmentViewModel = new EnrollmentViewModel(this);
            _view = new EnrollmentWindow(enrollmentViewModel);
            // A Window passed as the command parameter becomes the dialog's owner; any other
            // parameter, including null, leaves the dialog unowned.
            if (parameter is Window window)
            {
                _view.Owner = window;
            }
            // ShowDialog runs a modal loop and returns only once the window closes, so the command
            // stays running while enrollment is in progress.
            _view.ShowDialog();
            await Task.CompletedTask;
        }
        /// <summary>
        /// Replaces the stored prints with the given templates, then persists them one record per
        /// finger and closes the enrollment window.
        /// </summary>
        public async Task CompleteEnrollmentAsync(Dictionary<int, Fmd?> fmds)
        {
            // Thrown before anything is cleared, so a null argument leaves FingerPrints as it was.
            if (fmds == null)
            {
                throw new ArgumentNullException(nameof(fmds), "fmds is null.");
            }
            // Cleared first so only the fingers from this enrollment are sent; an empty fmds sends
            // nothing but still closes the window.
            FingerPrints.Clear();
            foreach (KeyValuePair<int, Fmd?> item in fmds)
            {
                int key = item.Key;
                // The dictionary key becomes the stored finger position; the template itself is
                // serialized to XML by the fingerprint library.
                string xmlStr = Fmd.SerializeXml(item.Value);
                // The XML is encoded as UTF-8 and then Base64; for example XML text "<a/>" gives
                // bytes 3C 61 2F 3E and the stored text "PGEvPg==".
                string text = Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlStr));
                FingerPrints.Add(key, text);
            }

            // All records are created before the window is closed; if a create call throws, the
            // exception propagates and the window stays open.
            await CompleteEmployeeEnrollmentAsync(this, FingerPrints);
            // If the dialog opened by the command is still showing, closing it ends its ShowDialog
            // and lets that command finish.
            _view?.Close();
        }
        /// <summary>
        /// Builds one fingerprint DTO per dictionary entry, taking the company and employee ids
        /// from this instance's DTO.
        /// </summary>
        private async Task CompleteEmployeeEnrollmentAsync(EmployeeViewModel employee, Dictionary<int, string?> fmds)
        {
            foreach (KeyValuePair<int, string?> item in fmds)
            {
                int key = item.Key;
                string? fingerPrint = item.Value;
                var fingerPrintDto = new EmployeeFingerPrintExtendDto
                {
                    CompanyId = this.EmployeeExtendDto.CompanyId,
                    EmployeeId = this.EmployeeExtendDto.Id,
                    FingerPosition = key,
                    FingerPrint = fingerPrint
                };
                // Each create is awaited before the next starts, so records go out in dictionary
                // enumeration order and a failure stops the remaining ones.
                await _obtezaApp!.CreateEmployeeFingerPrintAsync(fingerPrintDto);
            }
            await Task.CompletedTask;
        }
        #region 员工分支员工资料

        /// <summary>
        /// Swapping the DTO raises a change only for EmployeeExtendDto; bindings to the wrapper
        /// properties are not notified, though they read from the new object afterwards.
        /// </summary>
        public EmployeeExtendDto EmployeeExtendDto
        {
            get { return _employeeExtendDto; }
            set { SetProperty(ref _employeeExtendDto, value); }
        }

        /// <summary>
        /// Pattern for the wrappers below: SetProperty compares old and new values with the default
        /// equality comparer, and only if they differ runs the callback on the DTO and raises
        /// PropertyChanged under the wrapper's name.
        /// </summary>
        public long Id
        {
            get { return _employeeExtendDto.Id; }
            set { SetProperty(_employeeExtendDto.Id, value, _employeeExtendDto, (u, n) => u.Id = n); }
        }

        public long? IdentityId
        {
            get { return _employeeExtendDto.IdentityId; }
            set { SetProperty(_employeeExtendDto.IdentityId, value, _employeeExtendDto, (u, n) => u.IdentityId = n); }
        }

        public long CompanyId
        {
            get { return _employeeExtendDto.CompanyId; }
            set { SetProperty(_employeeExtendDto.CompanyId, value, _employeeExtendDto, (u, n) => u.CompanyId = n); }
        }

        public string FirstName
        {
            get { return _employeeExtendDto.FirstName; }
            // A null from the view is stored as empty text, while the comparison still uses the
            // raw value, so setting null over "" is seen as a change.
            set { SetProperty(_employeeExtendDto.FirstName, value, _employeeExtendDto, (u, n) => u.FirstName = n ?? string.Empty); }
        }

        public string LastName
        {
            get { return _employeeExtendDto.LastName; }
            set { SetProperty(_employeeExtendDto.LastName, value, _employeeExtendDto, (u, n) => u.LastName = n ?? string.Empty); }
        }

        public string PreferredFirstName
        {
            // Reads map null to empty text but writes store the value as given; with a null stored
            // value, setting "" counts as a change and stores "".
            get { return _employeeExtendDto.PreferredFirstName ?? string.Empty; }
            set { SetProperty(_employeeExtendDto.PreferredFirstName, value, _employeeExtendDto, (u, n) => u.PreferredFirstName = n); }
        }

        public string PreferredLastName
        {
            get { return _employeeExtendDto.PreferredLastName ?? string.Empty; }
            set { SetProperty(_employeeExtendDto.PreferredLastName, value, _employeeExtendDto, (u, n) => u.PreferredLastName = n); }
        }

        public string Pronouns
        {
            get { return _employeeExtendDto.Pronouns ?? string.Empty; }
            set { SetProperty(_employeeExtendDto.Pronouns, value, _employeeExtendDto, (u, n) => u.Pronouns = n); }
        }

        /// <summary>
        /// The [EmailAddress] attribute only takes effect because the setter passes true, which
        /// validates the new value and records errors for Email when the value changes.
        /// </summary>
        [EmailAddress]
        public string Email
        {
            get { return _employeeExtendDto.Email ?? string.Empty; }
            set { SetProperty(_employeeExtendDto.Email, value, _employeeExtendDto, (u, n) => u.Email = n, true); }
        }

        /// <summary>
        /// Validated against [Phone] on each change; the value is stored whether or not it passes.
        /// </summary>
        [Phone]
        public string? MobileNumber
        {
            get { return _employeeExtendDto.MobileNumber; }
            set { SetProperty(_employeeExtendDto.MobileNumber, value, _employeeExtendDto, (u, n) => u.MobileNumber = n, true); }
        }

        public string HomeNumber
        {
            get { return _employeeExtendDto.HomeNumber; }
            set { SetProperty(_employeeExtendDto.HomeNumber, value, _employeeExtendDto, (u, n) => u.HomeNumber = n); }
        }

        public string Address
        {
            get { return _employeeExtendDto.Address; }
            set { SetProperty(_employeeExtendDto.Address, value, _employeeExtendDto, (u, n) => u.Address = n); }
        }

        public string PostalZip
        {
            get { return _employeeExtendDto.PostalZip; }
            set { SetProperty(_employeeExtendDto.PostalZip, value, _employeeExtendDto, (u, n) => u.PostalZip = n); }
        }

        public string City
        {
            get { return _employeeExtendDto.City; }
            set { SetProperty(_employeeExtendDto.City, value, _employeeExtendDto, (u, n) => u.City = n); }
        }

        public string ProvState
        {
            get { return _employeeExtendDto.ProvState; }
            set { SetProperty(_employeeExtendDto.ProvState, value, _employeeExtendDto, (u, n) => u.ProvState = n); }
        }

        public string InviteStatus
        {
            get { return _employeeExtendDto.InviteStatus; }
            set { SetProperty(_employeeExtendDto.InviteStatus, value, _employeeExtendDto, (u, n) => u.InviteStatus = n); }
        }

        public string LastLogin
        {
            get { return _employeeExtendDto.LastLogin; }
            set { SetProperty(_employeeExtendDto.LastLogin, value, _employeeExtendDto, (u, n) => u.LastLogin = n); }
        }

        public bool Active
        {
            get { return _employeeExtendDto.Active; }
            set { SetProperty(_employeeExtendDto.Active, value, _employeeExtendDto, (u, n) => u.Active = n); }
        }

        public string Photo
        {
            get { return _employeeExtendDto.Photo; }
            set { SetProperty(_employeeExtendDto.Photo, value, _employeeExtendDto, (u, n) => u.Photo = n); }
        }

        public string Notes
        {
            get { return _employeeExtendDto.Notes; }
            set { SetProperty(_employeeExtendDto.Notes, value, _employeeExtendDto, (u, n) => u.Notes = n); }
        }

        public string Timezone
        {
            get { return _employeeExtendDto.Timezone; }
            set { SetProperty(_employeeExtendDto.Timezone, value, _employeeExtendDto, (u, n) => u.Timezone = n); }
        }

        public string Type
        {
            get { return _employeeExtendDto.Type; }
            set { SetProperty(_employeeExtendDto.Type, value, _employeeExtendDto, (u, n) => u.Type = n); }
        }

        public string PunchId
        {
            get { return _employeeExtendDto.PunchId; }
            set { SetProperty(_employeeExtendDto.PunchId, value, _employeeExtendDto, (u, n) => u.PunchId = n); }
        }

        public string EmployeeId
        {
            get { return _employeeExtendDto.EmployeeId ?? string.Empty; }
            set { SetProperty(_employeeExtendDto.EmployeeId, value, _employeeExtendDto, (u, n) => u.EmployeeId = n); }
        }

        public string MaxWeeklyHours
        {
            get { return _employeeExtendDto.MaxWeeklyHours; }
            set { SetProperty(_employeeExtendDto.MaxWeeklyHours, value, _employeeExtendDto, (u, n) => u.MaxWeeklyHours = n); }
        }

        public string Invited
        {
            get { return _employeeExtendDto.Invited; }
            set { SetProperty(_employeeExtendDto.Invited, value, _employeeExtendDto, (u, n) => u.Invited = n); }
        }

        public string InviteAccepted
        {
            get { return _employeeExtendDto.InviteAccepted; }
            set { SetProperty(_employeeExtendDto.InviteAccepted, value, _employeeExtendDto, (u, n) => u.InviteAccepted = n); }
        }

        public bool IsNew
        {
            get { return _employeeExtendDto.IsNew; }
            set { SetProperty(_employeeExtendDto.IsNew, value, _employeeExtendDto, (u, n) => u.IsNew = n); }
        }

        public DateTime? BirthDate
        {
            // The stored text is parsed with the current culture; empty or unparsable text reads
            // as null, and dto.DateTime drops any offset.
            get { return DateTimeOffset.TryParse(_employeeExtendDto.BirthDate, out var dto) ? dto.DateTime : (DateTime?)null; }
            // Stored in the punch format, e.g. "04/12/95 00:00:00"; no date is stored as empty text.
            set { SetProperty(_employeeExtendDto.BirthDate, value?.ToString(ViewModelConst.TimePunchFormat, CultureInfo.InvariantCulture) ?? string.Empty, _employeeExtendDto, (u, n) => u.BirthDate = n); }
        }

        public string Language
        {
            get { return _employeeExtendDto.Language; }
            set { SetProperty(_employeeExtendDto.Language, value, _employeeExtendDto, (u, n) => u.Language = n); }
        }

        public bool AppearAsEmployee
        {
            get { return _employeeExtendDto.AppearAsEmployee; }
            set { SetProperty(_employeeExtendDto.AppearAsEmployee, value, _employeeExtendDto, (u, n) => u.AppearAsEmployee = n); }
        }

        public bool SubscribeToUpdates
        {
            get { return _employeeExtendDto.SubscribeToUpdates; }
            set { SetProperty(_employeeExtendDto.SubscribeToUpdates, value, _employeeExtendDto, (u, n) => u.SubscribeToUpdates = n); }
        }

        public int SkillLevel
        {
            get { return _employeeExtendDto.SkillLevel; }
            set { SetProperty(_employeeExtendDto.SkillLevel, value, _employeeExtendDto, (u, n) => u.SkillLevel = n); }
        }

        public int HourlyWage
        {
            get { return _employeeExtendDto.HourlyWage; }
            set { SetProperty(_employeeExtendDto.HourlyWage, value, _employeeExtendDto, (u, n) => u.HourlyWage = n); }
        }

        public string WageType
        {
            get { return _employeeExtendDto.WageType; }
            set { SetProperty(_employeeExtendDto.WageType, value, _employeeExtendDto, (u, n) => u.WageType = n); }
        }

        public bool? SmsMeSchedules
        {
            get { return _employeeExtendDto.SmsMeSchedules; }
            set { SetProperty(_employeeExtendDto.SmsMeSchedules, value, _employeeExtendDto, (u, n) => u.SmsMeSchedules = n); }
        }

        public bool? NotifyOtRisk
        {
            get { return _employeeExtendDto.NotifyOtRisk; }
            set { SetProperty(_employeeExtendDto.NotifyOtRisk, value, _employeeExtendDto, (u, n) => u.NotifyOtRisk = n); }
        }

        public bool? Push
        {
            get { return _employeeExtendDto.Push; }
            set { SetProperty(_employeeExtendDto.Push, value, _employeeExtendDto, (u, n) => u.Push = n); }
        }

        public int? PermissionsTemplateId
        {
            get { return _employeeExtendDto.PermissionsTemplateId; }
            set { SetProperty(_employeeExtendDto.PermissionsTemplateId, value, _employeeExtendDto, (u, n) => u.PermissionsTemplateId = n); }
        }

        public bool? OnboardingRequired
        {
            get { return _employeeExtendDto.OnboardingRequired; }
            set { SetProperty(_employeeExtendDto.OnboardingRequired, value, _employeeExtendDto, (u, n) => u.OnboardingRequired = n); }
        }

        public string Created
        {
            get { return _employeeExtendDto.Created; }
            set { SetProperty(_employeeExtendDto.Created, value, _employeeExtendDto, (u, n) => u.Created = n); }
        }

        public string Modified
        {
            get { return _employeeExtendDto.Modified; }
            set { SetProperty(_employeeExtendDto.Modified, value, _employeeExtendDto, (u, n) => u.Modified = n); }
        }
        /// <summary>
        /// Same text round trip as BirthDate: the DTO holds a string, while the view sees a
        /// nullable DateTime.
        /// </summary>
        public DateTime? HireDate
        {
            get { return DateTimeOffset.TryParse(_employeeExtendDto.HireDate, out var dto) ? dto.DateTime : (DateTime?)null; }
            // Stored in the punch format, e.g. "04/12/95 00:00:00"; no date is stored as empty text.
            set { SetProperty(_employeeExtendDto.HireDate, value?.ToString(ViewModelConst.TimePunchFormat, CultureInfo.InvariantCulture) ?? string.Empty, _employeeExtendDto, (u, n) => u.HireDate = n); }
        }
        /// <summary>
        /// First of the properties that upload on change: an unchanged value neither notifies nor
        /// uploads, and a change uploads synchronously before the setter returns.
        /// </summary>
        public string ChineseName
        {
            get { return _employeeExtendDto.ChineseName; }
            set
            {
                if (SetProperty(_employeeExtendDto.ChineseName, value, _employeeExtendDto, (u, n) => u.ChineseName = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string SSN
        {
            get { return _employeeExtendDto.SSN; }
            set { SetProperty(_employeeExtendDto.SSN, value, _employeeExtendDto, (u, n) => u.SSN = n); }
        }

        public string Sex
        {
            get { return _employeeExtendDto.Sex; }
            set
            {
                if (SetProperty(_employeeExtendDto.Sex, value, _employeeExtendDto, (u, n) => u.Sex = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string Title
        {
            get { return _employeeExtendDto.Title; }
            set
            {
                if (SetProperty(_employeeExtendDto.Title, value, _employeeExtendDto, (u, n) => u.Title = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string Exempt
        {
            get { return _employeeExtendDto.Exempt; }
            set
            {
                if (SetProperty(_employeeExtendDto.Exempt, value, _employeeExtendDto, (u, n) => u.Exempt = n))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Unlike BirthDate and HireDate, the DTO holds this date as DateTime? directly, so no text
        /// conversion happens.
        /// </summary>
        public DateTime? JoinDate
        {
            get { return _employeeExtendDto.JoinDate; }
            set
            {
                if (SetProperty(_employeeExtendDto.JoinDate, value, _employeeExtendDto, (u, n) => u.JoinDate = n))
                {
                    UploadEmployee();
                }
            }
        }

        public DateTime? LeaveDate
        {
            get { return _employeeExtendDto.LeaveDate; }
            set
            {
                if (SetProperty(_employeeExtendDto.LeaveDate, value, _employeeExtendDto, (u, n) => u.LeaveDate = n))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Decimal equality ignores scale, so setting 1.00 when 1.0 is stored is no change: nothing
        /// is written, notified or uploaded.
        /// </summary>
        public decimal WorkPrice
        {
            get { return _employeeExtendDto.WorkPrice; }
            set
            {
                if (SetProperty(_employeeExtendDto.WorkPrice, value, _employeeExtendDto, (u, n) => u.WorkPrice = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal OverUP
        {
            get { return _employeeExtendDto.OverUP; }
            set
            {
                if (SetProperty(_employeeExtendDto.OverUP, value, _employeeExtendDto, (u, n) => u.OverUP = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal TipPoint
        {
            get { return _employeeExtendDto.TipPoint; }
            set
            {
                if (SetProperty(_employeeExtendDto.TipPoint, value, _employeeExtendDto, (u, n) => u.TipPoint = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string DriverLicense
        {
            get { return _employeeExtendDto.DriverLicense; }
            set
            {
                if (SetProperty(_employeeExtendDto.DriverLicense, value, _employeeExtendDto, (u, n) => u.DriverLicense = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal ChildSup
        {
            get { return _employeeExtendDto.ChildSup; }
            set
            {
                if (SetProperty(_employeeExtendDto.ChildSup, value, _employeeExtendDto, (u, n) => u.ChildSup = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal MedDed
        {
            get { return _employeeExtendDto.MedDed; }
            set
            {
                if (SetProperty(_employeeExtendDto.MedDed, value, _employeeExtendDto, (u, n) => u.MedDed = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal Eee40
        {
            get { return _employeeExtendDto.Eee40; }
            set
            {
                if (SetProperty(_employeeExtendDto.Eee40, value, _employeeExtendDto, (u, n) => u.Eee40 = n))
                {
                    UploadEmployee();
                }
            }
        }

        public decimal Eer60
        {
            get { return _employeeExtendDto.Eer60; }
            set
            {
                if (SetProperty(_employeeExtendDto.Eer60, value, _employeeExtendDto, (u, n) => u.Eer60 = n))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Validated only when the value changes, and the upload runs on any change even if
        /// validation records an error.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime? EffDate
        {
            get { return _employeeExtendDto.EffDate; }
            set
            {
                if (SetProperty(_employeeExtendDto.EffDate, value, _employeeExtendDto, (u, n) => u.EffDate = n, true))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Same validate-then-upload order as EffDate; the two dates are checked one at a time, not
        /// against each other.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime? EndDate
        {
            get { return _employeeExtendDto.EndDate; }
            set
            {
                if (SetProperty(_employeeExtendDto.EndDate, value, _employeeExtendDto, (u, n) => u.EndDate = n, true))
                {
                    UploadEmployee();
                }
            }
        }

        public string ContactInfo
        {
            get { return _employeeExtendDto.ContactInfo; }
            set
            {
                if (SetProperty(_employeeExtendDto.ContactInfo, value, _employeeExtendDto, (u, n) => u.ContactInfo = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string ContactName
        {
            get { return _employeeExtendDto.ContactName; }
            set
            {
                if (SetProperty(_employeeExtendDto.ContactName, value, _employeeExtendDto, (u, n) => u.ContactName = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string ContactPhone
        {
            get { return _employeeExtendDto.ContactPhone; }
            set
            {
                if (SetProperty(_employeeExtendDto.ContactPhone, value, _employeeExtendDto, (u, n) => u.ContactPhone = n))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Each changed value here causes its own blocking upload, so editing several uploading
        /// fields in turn sends the DTO once per field.
        /// </summary>
        public string Dep
        {
            get { return _employeeExtendDto.Dep; }
            set
            {
                if (SetProperty(_employeeExtendDto.Dep, value, _employeeExtendDto, (u, n) => u.Dep = n))
                {
                    UploadEmployee();
                }
            }
        }

        public string Status
        {
            get { return _employeeExtendDto.Status; }
            set
            {
                if (SetProperty(_employeeExtendDto.Status, value, _employeeExtendDto, (u, n) => u.Status = n))
                {
                    UploadEmployee();
                }
            }
        }

        /// <summary>
        /// Last of the uploading properties; like the rest, it pushes the whole DTO only when the
        /// decimal value actually changes.
        /// </summary>
        public decimal Calsavers
        {
            get { return _employeeExtendDto.Calsavers; }
            set
            {
                if (SetProperty(_employeeExtendDto.Calsavers, value, _employeeExtendDto, (u, n) => u.Calsavers = n))
                {
                    UploadEmployee();
                }
            }
        }
        #endregion
    }
}
