using Rock.Common.Mobile.Blocks.Core.NotificationMessageList;
using IxroVo.Utilities;

namespace IxroVo.UI.Views.NotificationMessageList
{
    /// <summary>
    /// A notification message shown in the notification message list, whose read state can change.
    /// </summary>
    public class NotificationMessageBagViewModel : ViewModelBindableObject
    {
        /// <summary>
        /// Gets the key of the message.
        /// </summary>
        public string IdKey { get; }

        /// <summary>
        /// Gets the key of the component that sent the message.
        /// </summary>
        public string ComponentIdKey { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the date and time the message was sent.
        /// </summary>
        public DateTimeOffset DateTime { get; }

        /// <summary>
        /// Gets the address of the photo shown with the message.
        /// </summary>
        public string PhotoUrl { get; }

        /// <summary>
        /// Gets the icon class shown with the message.
        /// </summary>
        public string IconCssClass { get; }

        /// <summary>
        /// Gets the color of the icon.
        /// </summary>
        public string Color { get; }

        /// <summary>
        /// Gets the number of messages this one stands for.
        /// </summary>
        public int Count { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the message has been read.
        /// </summary>
        public bool IsRead
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationMessageBagViewModel"/> class.
        /// </summary>
        /// <param name="bag">The message.</param>
        public NotificationMessageBagViewModel( NotificationMessageBag bag )
        {
            IdKey = bag.IdKey;
            ComponentIdKey = bag.ComponentIdKey;
            Title = bag.Title;
            Description = bag.Description;
            DateTime = bag.DateTime;
            PhotoUrl = bag.PhotoUrl;
            IconCssClass = bag.IconCssClass;
            Color = bag.Color;
            Count = bag.Count;
            IsRead = bag.IsRead;
        }
    }
}
