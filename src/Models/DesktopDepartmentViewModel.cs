/*
 * Wraps a department DTO for data binding; the toolkit generates change-notifying properties from
 * the annotated fields, and the employee list starts empty.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging.Abstractions;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using Serilog;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models;

public partial class DesktopDepartmentViewModel : ObservableObject
{
    [ObservableProperty]

    DepartmentExtendDto baseModel;
    [ObservableProperty]

    long departmentId;
    [ObservableProperty]

    string departmentName;
    [ObservableProperty]

    ObservableCollection<DesktopEmployeeViewModel> employees = [];

    /// <summary>
    /// Id and Name are copied once, so later changes to BaseModel do not refresh them; a null DTO
    /// throws here.
    /// </summary>
    public DesktopDepartmentViewModel(DepartmentExtendDto departmentExtendDto)
    {
        BaseModel = departmentExtendDto;
        DepartmentId = BaseModel.Id;
        DepartmentName = BaseModel.Name;
    }
}
