using DraveLia.MyProjectName.SevenShift.Dtos;

namespace DraveLia.MyProjectName.Models;

public partial class DPuruTimePunchViewModel : DPuruBaseViewModel
{
    
}
