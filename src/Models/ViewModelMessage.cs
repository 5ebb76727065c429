/*
 * Holds message text and an operation label, "Done" by default; Excute logs them as
 * "Operate:Message".
 */
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace DraveLia.MyProjectName.Models;

public class ViewModelMessage(string message, string operate = "Done")
{
    public string Message { get; } = message;
    public string Operate { get; } = operate;


    public virtual void Excute()
    {
        Serilog.Log.Information($"{Operate}:{Message}");
    }
}
