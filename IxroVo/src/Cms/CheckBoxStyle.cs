namespace IxroVo.Cms
{
    /// <summary>
    /// How a check box field is shown.
    /// </summary>
    public enum CheckBoxStyle
    {
        /// <summary>A check box.</summary>
        CheckBox = 0,

        /// <summary>A switch.</summary>
        Switch = 1,

        /// <summary>A drop-down with yes and no.</summary>
        DropDown = 2
    }
}
