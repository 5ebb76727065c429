/*
 * Adds no members; it only inherits DPuruBaseViewModel's observable identity fields.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;

namespace DraveLia.MyProjectName.Models;

public class DPuruRoleViewModel : DPuruBaseViewModel
{
    
}
