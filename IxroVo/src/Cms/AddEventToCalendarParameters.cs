using System;
using System.ComponentModel;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides the parameters needed to add an event.
    /// </summary>
    public class AddEventToCalendarParameters : BindableObject, IMarkupExtension<AddEventToCalendarParameters>
    {
        /// <summary>
        /// Identifies the <see cref="StartDateTime"/> property.
        /// </summary>
        public static readonly BindableProperty StartDateTimeProperty = BindableProperty.Create(nameof( StartDateTime ), typeof( DateTimeOffset? ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the date and time at which the event will begin.
        /// </summary>
        /// <value>
        /// The date and time at which the event will begin.
        /// </value>
        [TypeConverter( typeof(DateTimeOffsetConverter) )]
        public DateTimeOffset? StartDateTime
        {
            // With a null default, reading an unset start yields null; the nullable cast accepts
            // that, where a cast to plain DateTimeOffset would throw.
            get => ( DateTimeOffset? ) GetValue( StartDateTimeProperty );
            // Text written in markup reaches this setter already converted to a DateTimeOffset by
            // the DateTimeOffsetConverter on the property.
            set => SetValue( StartDateTimeProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="EndDateTime"/> property.
        /// </summary>
        public static readonly BindableProperty EndDateTimeProperty = BindableProperty.Create(nameof( EndDateTime ), typeof( DateTimeOffset? ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the date and time at which the event will end.
        /// </summary>
        /// <value>
        /// The date and time at which the event will end.
        /// </value>
        [TypeConverter( typeof( DateTimeOffsetConverter ) )]
        public DateTimeOffset? EndDateTime
        {
            // Same rules as StartDateTime: null means no end was given. Nothing here checks that
            // the end falls after the start.
            get => ( DateTimeOffset? ) GetValue( EndDateTimeProperty );
            set => SetValue( EndDateTimeProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Title"/> property.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof( Title ), typeof( string ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the title for the event.
        /// </summary>
        /// <value>
        /// The title for the event.
        /// </value>
        public string Title
        {
            // Title, Notes and the other strings default to null rather than an empty string, so
            // an unset value can be told apart from an empty one.
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Notes"/> property.
        /// </summary>
        public static readonly BindableProperty NotesProperty = BindableProperty.Create(nameof( Notes ), typeof( string ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the notes for the event.
        /// </summary>
        /// <value>
        /// The notes for the event.
        /// </value>
        public string Notes
        {
            get => ( string ) GetValue( NotesProperty );
            set => SetValue( NotesProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="AlarmInMinutes"/> property.
        /// </summary>
        public static readonly BindableProperty AlarmInMinutesProperty = BindableProperty.Create(nameof( AlarmInMinutes ), typeof( int? ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the number of minutes before <see cref="StartDateTime"/> to remind the user they are scheduled.
        /// </summary>
        /// <value>The number of minutes before <see cref="StartDateTime"/> to remind the user they are scheduled.</value> 
        public int? AlarmInMinutes
        {
            // Unset reads as null, which is distinct from 0; a value of 0 is kept as zero minutes
            // before the start.
            get => ( int? ) GetValue( AlarmInMinutesProperty );
            set => SetValue( AlarmInMinutesProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Location"/> property.
        /// </summary>
        public static readonly BindableProperty LocationProperty = BindableProperty.Create(nameof(Location), typeof(string), typeof(AddEventToCalendarParameters), null);

        /// <summary>
        /// Gets or sets the location for the event.
        /// </summary>
        /// <value>
        /// The location for the event.
        /// </value>
        public string Location
        {
            // The location is held as the raw string given, with no parsing or validation.
            get => ( string ) GetValue( LocationProperty );
            set => SetValue( LocationProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="TimeZoneId"/> property.
        /// </summary>
        public static readonly BindableProperty TimeZoneIdProperty = BindableProperty.Create(nameof( TimeZoneId ), typeof( string ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets the IANA time zone identifier for the <see cref="StartDateTime"/> and <see cref="EndDateTime"/> if the
        /// calendar event supports recurrence. Typically, this will be the time zone of the current campus or organization.
        /// </summary>
        /// <seealso href="https://www.iana.org/time-zones">IANA Time Zone Database</seealso>
        /// <value>
        /// The IANA time zone identifier for the <see cref="StartDateTime"/> and <see cref="EndDateTime"/>.
        /// </value>
        public string TimeZoneId
        {
            // The identifier is not checked against the time zone database here, so an unknown
            // name is stored as is.
            get => (string) GetValue( TimeZoneIdProperty );
            set => SetValue( TimeZoneIdProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Url"/> property.
        /// </summary>
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof( Url ), typeof( string ), typeof( AddEventToCalendarParameters ), null );

        /// <summary>
        /// Gets or sets an URL to open when the event is selected.
        /// </summary>
        /// <value>
        /// The URL to open when the event is selected.
        /// </value>
        public string Url
        {
            // Kept as a string and not parsed into a Uri here, so a malformed value is not
            // rejected when assigned.
            get => ( string ) GetValue( UrlProperty );
            set => SetValue( UrlProperty, value );
        }

        /// <inheritdoc/>
        public AddEventToCalendarParameters ProvideValue( IServiceProvider serviceProvider ) => this;

        /// <inheritdoc/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider ) => ( this as IMarkupExtension<AddEventToCalendarParameters> ).ProvideValue( serviceProvider );
    }
}
