/*
 * A message class with no data, only a parameterless constructor.
 */
namespace DraveLia.MyProjectName.Models;

public class ViewModelCloseMessage
{
    public ViewModelCloseMessage() { }
}
