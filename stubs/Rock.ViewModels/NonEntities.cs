// Stands in for the maker's Rock.ViewModel.NonEntities namespace (not served here). The app's
// TabbedShell imports it but uses none of its types, so this only makes the namespace exist.

namespace Rock.ViewModel.NonEntities
{
    /// <summary>
    /// Marks the namespace; nothing uses it.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
