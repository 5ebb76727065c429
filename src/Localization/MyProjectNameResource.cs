/*
 * Empty marker type naming the ABP localization resource "MyProjectName".
 */
using Volo.Abp.Localization;

namespace DraveLia.MyProjectName.Localization;

[LocalizationResourceName("MyProjectName")]
public class MyProjectNameResource
{
}
