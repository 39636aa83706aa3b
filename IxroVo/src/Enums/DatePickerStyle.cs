namespace IxroVo.Enums
{
    /// <summary>
    /// How a date picker lets the person choose a date.
    /// </summary>
    public enum DatePickerStyle
    {
        /// <summary>Spinning wheels.</summary>
        Wheels = 0,

        /// <summary>A calendar shown in place.</summary>
        Inline = 1
    }
}
