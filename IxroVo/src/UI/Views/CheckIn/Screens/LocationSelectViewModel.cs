/*
 * Location selection keeps no state beyond the base check-in screen view model.
 */
using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class LocationSelectViewModel : CheckInScreenViewModel
    {
    }
}
