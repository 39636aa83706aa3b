namespace IxroVo.Cms
{
    /// <summary>
    /// The icon font an icon class is looked up in.
    /// </summary>
    public enum IconFamily
    {
        /// <summary>Font Awesome, looked up in the regular, solid and brands sets in turn.</summary>
        FontAwesome = 0,

        /// <summary>The regular Font Awesome set.</summary>
        FontAwesomeRegular = 1,

        /// <summary>The solid Font Awesome set.</summary>
        FontAwesomeSolid = 2,

        /// <summary>The Font Awesome brands set.</summary>
        FontAwesomeBrands = 3,

        /// <summary>Material Design Icons.</summary>
        MaterialDesignIcons = 4,

        /// <summary>Short name for <see cref="FontAwesomeRegular"/>.</summary>
        Regular = FontAwesomeRegular,

        /// <summary>Short name for <see cref="FontAwesomeSolid"/>.</summary>
        Solid = FontAwesomeSolid
    }
}
