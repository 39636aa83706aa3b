/*
 * Holds only the inherited PreviousCommand used by the area screen's layout.
 */
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens;

internal class AreaSelectViewModel : CheckInScreenViewModel
{
    public AreaSelectViewModel()
    {
        
    }
}
