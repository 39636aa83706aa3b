/*
 * The error screen's view model adds nothing to the base check-in screen view model.
 */
namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class ErrorViewModel : CheckInScreenViewModel
    {
    }
}
