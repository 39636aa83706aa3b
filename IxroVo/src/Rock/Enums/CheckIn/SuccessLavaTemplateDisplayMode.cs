namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines how check-in Lava Template related settings are managed.
    /// </summary>
    public enum SuccessLavaTemplateDisplayMode
    {
        /// <summary>
        /// Never show a success screen after check-in.
        /// </summary>
        Never = 0,

        /// <summary>
        /// Override the default success template with the one provided.
        /// </summary>
        Replace = 1,

        /// <summary>
        /// Append another template to the ones being displayed after a check-in.
        /// </summary>
        Append = 2
    }
}
