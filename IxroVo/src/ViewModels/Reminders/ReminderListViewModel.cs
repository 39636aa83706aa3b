using Rock.Common.Mobile.Blocks.Reminders.ReminderList;

namespace IxroVo.ViewModels.Reminders
{
    /// <summary>
    /// Defines a ViewModel for the Reminder List Block
    /// Contains the <see cref="ReminderList.Configuration"/> and <see cref="ReminderList.InitializationBox"/>.
    /// </summary>
    public class ReminderListViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the filter options.
        /// </summary>
        /// <value>
        /// The filter options.
        /// </value>
        public FilterBag Filter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has more.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has more; otherwise, <c>false</c>.
        /// </value>
        public bool HasMore { get; set; } = true;
    }
}
