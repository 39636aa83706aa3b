using System.Collections.ObjectModel;
using System.Linq;
using IxroVo.Commands;
using IxroVo.Models;

namespace IxroVo.ViewModels;

/// <summary>
/// Defines a Page ViewModel that provides all the required details for a <see cref="Shell"/> with menu items.
/// </summary>
public class ShellViewModel : BaseViewModel
{
    public ShellViewModel( Page page )
    {
        ShowActionPanel = new ShowActionPanelCommand( page );
        // The menu is filled on construction, so the shell shows items before any later reload.
        ReloadMenuItems();
    }

    public ObservableCollection<LocalPage> MenuItems { get; } = [];

    public void ReloadMenuItems()
    {
        // Sorting by title after order gives pages with the same order a stable, alphabetical
        // position.
        var pages = LocalPageService.GetTopLevelNavigation()
            .OrderBy( p => p.Order ).ThenBy( p => p.Title );

        // Clearing and refilling the same collection keeps existing bindings attached instead of
        // swapping in a new list.
        MenuItems.Clear();
        foreach ( var item in pages )
        {
            MenuItems.Add( item );
        }
    }
}
