namespace IxroVo.UI
{
    /// <summary>
    /// How the fields of a field container are laid out.
    /// </summary>
    public enum FieldLayout
    {
        /// <summary>Grouped unless a field requires an individual layout.</summary>
        Automatic = 0,

        /// <summary>Each field is shown on its own.</summary>
        Individual = 1,

        /// <summary>The fields are shown together in one group.</summary>
        Grouped = 2
    }
}
