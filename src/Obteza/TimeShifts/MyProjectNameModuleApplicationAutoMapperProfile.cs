/*
 * Maps each organization DTO to and from its response DTO, including time punches and their
 * breaks. The reverse maps use MemberList.Source, so configuration validation checks that every
 * source member is mapped rather than every destination member.
 */
using AutoMapper;
using Obteza.TimeShifts.Organization;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift.Dtos;

namespace Obteza.TimeShifts;

public class MyProjectNameModuleApplicationAutoMapperProfile : Profile
{
    public MyProjectNameModuleApplicationAutoMapperProfile()
    {
        CreateMap<LocationExtendDto, RespLocationDto>();
        CreateMap<RespLocationDto, LocationExtendDto>(MemberList.Source);
        CreateMap<DepartmentExtendDto, RespDepartmentDto>();
        CreateMap<RespDepartmentDto, DepartmentExtendDto>(MemberList.Source);
        CreateMap<EmployeeExtendDto, RespUserDto>();
        CreateMap<RespUserDto, EmployeeExtendDto>(MemberList.Source);
        CreateMap<EmployeeRoleAssignmentExtendDto, RespUserAssignmentRolesItem>();
        CreateMap<RespUserAssignmentRolesItem, EmployeeRoleAssignmentExtendDto>(MemberList.Source);
        CreateMap<TimePuncheExtendDto, RespTimePunchDto>();
        CreateMap<RespTimePunchDto, TimePuncheExtendDto>(MemberList.Source);
        CreateMap<TimePuncheBreakExtendDto, RespTimePunchDto.RespTimePunchBreakDto>();
        CreateMap<RespTimePunchDto.RespTimePunchBreakDto, TimePuncheBreakExtendDto>(MemberList.Source);
    }
}
