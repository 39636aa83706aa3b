using System.Runtime.CompilerServices;
using IxroVo.Utilities;

namespace IxroVo.UI.Views.CheckIn.Screens;

/// <summary>
/// Adds nothing to the base model; it carries only the previous command.
/// </summary>
internal partial class ScheduleSelectViewModel : CheckInScreenViewModel
{
}
