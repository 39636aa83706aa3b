using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Fluid;
using Fluid.Values;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Lava;
using IxroVo.ViewModels;
using static IxroVo.ViewModels.DailyChallengeViewModel;

// The items and values of a challenge are read by the block's Lava template.
[assembly: LavaTypeSafe( typeof( ChallengeItem ) )]
[assembly: LavaTypeSafe( typeof( ChallengeItemValue ) )]

namespace IxroVo.Blocks.Cms
{
    [BlockTypeGuid( "B702FF5B-2488-42C7-AAE8-2DD99E82326D" )]
    public class DailyChallengeEntry : BlockBase<Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry.Configuration, DailyChallengeEntryViewModel>
    {
        private class PageParameterKeys
        {
            public const string DailyChallengeGuid = "DailyChallengeGuid";
        }

        #region Fields

        /// <summary>
        /// The challenge data for the block.
        /// </summary>
        private ChallengeDataResponse _challengeData;

        /// <summary>
        /// The current visible challenge.
        /// </summary>
        private DailyChallenge _currentChallenge;

        /// <summary>
        /// The date of the currently visible challenge. A value of <c>null</c>
        /// represents today's challenge.
        /// </summary>
        private DateTime? _currentChallengeDate;

        #endregion

        /// <inheritdoc/>
        public DailyChallengeEntry()
        {
            // Commands are created once, so template bindings can target them before any challenge
            // data has loaded.
            ViewModel.Challenge = new ChallengeViewModel
            {
                ToggleChallengeItem = new AsyncCommand( ToggleChallengeItemAsync ),
                ShowChallengeForDate = new AsyncCommand( ShowChallengeForDateAsync ),
                ShowCurrentChallenge = new AsyncCommand( ShowCurrentChallengeAsync )
            };
        }

        #region Backend API Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            try
            {
                // A challenge guid in the query string asks the server for that specific day
                // instead of today's challenge with its missed dates.
                if ( RockPageView.QueryStringParams.ContainsKey( PageParameterKeys.DailyChallengeGuid ) )
                {
                    _challengeData = await ExecuteBlockActionAsync<ChallengeDataResponse>( "GetChallengeDataForDay", new Dictionary<string, object>
                    {
                        ["DailyChallengeGuid"] = RockPageView.QueryStringParams[PageParameterKeys.DailyChallengeGuid]
                    } );
                }
                else
                {
                    _challengeData = await ExecuteBlockActionAsync<ChallengeDataResponse>( "GetChallengeData" );
                }


                // Passing null makes ShowDailyChallenge fall back to the loaded current challenge
                // and list the missed dates.
                await MainThread.InvokeOnMainThreadAsync( () => ShowDailyChallenge( null ) );
            }
            catch ( Exception ex )
            {
                // Any failure while loading or rendering replaces the whole block with a
                // notification box, so the user never sees a half-built view.
                await MainThread.InvokeOnMainThreadAsync( () => Content = ex.GetNotificationBox( "An error occurred trying to display this content." ) );
            }
        }

        /// <summary>
        /// Toggles the completion state of the specified challenge item.
        /// </summary>
        /// <param name="parameter">The unique identifier of the challenge item.</param>
        private async Task ToggleChallengeItemAsync( object parameter )
        {
            var challengeItemGuid = parameter.ToStringSafe().AsGuid();
            // The guid must match an item of the challenge being shown; an unparsable or foreign
            // guid just does nothing.
            var challenge = _currentChallenge.ChallengeItems.SingleOrDefault( i => i.Guid == challengeItemGuid );

            if ( challenge == null )
            {
                return;
            }

            var challengeValue = ViewModel.Challenge.ItemValues.SingleOrDefault( i => i.Guid == challengeItemGuid );

            if ( challengeValue == null )
            {
                return;
            }

            // An item that takes input can't be marked complete while its value is blank, but it
            // can still be unmarked.
            if ( !challengeValue.IsComplete && challenge.InputType.IsNotNullOrWhiteSpace() && string.IsNullOrWhiteSpace( challengeValue.Value ) )
            {
                return;
            }

            // Once the whole challenge is complete, items can no longer be unticked.
            if ( challengeValue.IsComplete && _currentChallenge.IsComplete )
            {
                // The item is currently marked complete, but the challenge is already complete
                // so no update is required.
                return;
            }

            // The local flag is flipped before the server call and flipped back when that call
            // reports failure, so the error stays shown.
            challengeValue.IsComplete = !challengeValue.IsComplete;
            if ( !await UpdateChallengeAsync( challengeItemGuid, challengeValue.IsComplete, challengeValue.Value ) )
            {
                challengeValue.IsComplete = !challengeValue.IsComplete;
                return;
            }

            // IsComplete is worked out from the item values, so ticking the last item makes it
            // true here.
            if ( _currentChallenge.IsComplete )
            {
                try
                {
                    // A challenge opened by guid has no missed-date data, so it is only
                    // re-rendered, and the completed challenge is passed along for the template.
                    if ( RockPageView.QueryStringParams.ContainsKey( PageParameterKeys.DailyChallengeGuid ) )
                    {
                        await MainThread.InvokeOnMainThreadAsync( () => ShowDailyChallenge( null, _currentChallenge ) );
                    }
                    else
                    {
                        // Progress and missed dates change once a challenge is finished, so the
                        // data is fetched again and the view goes back to today's challenge.
                        _challengeData = await ExecuteBlockActionAsync<ChallengeDataResponse>( "GetChallengeData" );
                        _currentChallengeDate = null;
                        await MainThread.InvokeOnMainThreadAsync( () => ShowDailyChallenge( null, _currentChallenge ) );
                    }
                }
                catch ( Exception ex )
                {
                    await MainThread.InvokeOnMainThreadAsync( () => ShowError( ex ) );
                }
            }
        }

        /// <summary>
        /// Sends the updated state of a challenge item to the server.
        /// </summary>
        /// <param name="challengeItemGuid">The unique identifier of the challenge item.</param>
        /// <param name="isComplete">Whether the item is complete.</param>
        /// <param name="value">The value entered for the item.</param>
        /// <returns><c>true</c> if the server took the update.</returns>
        private async Task<bool> UpdateChallengeAsync( Guid challengeItemGuid, bool isComplete, string value )
        {
            var parameters = new Dictionary<string, object>
            {
                ["ChallengeDayGuid"] = _currentChallenge.Guid,
                ["ChallengeItemGuid"] = challengeItemGuid,
                ["IsComplete"] = isComplete,
                ["Value"] = value
            };

            // ForDate is sent only while catching up on a missed day; leaving it out means the
            // update applies to the current challenge.
            if ( _currentChallengeDate.HasValue )
            {
                parameters["ForDate"] = _currentChallengeDate.Value;
            }

            var response = await ExecuteBlockActionAsync( "UpdateChallenge", parameters );

            if ( !response.IsSuccessful )
            {
                await MainThread.InvokeOnMainThreadAsync( () => ShowError( "Something unexpected went wrong. Please try again." ) );
            }

            return response.IsSuccessful;
        }

        /// <summary>
        /// Shows the missed challenge for the specified date.
        /// </summary>
        /// <param name="parameter">The date of the missed challenge.</param>
        private async Task ShowChallengeForDateAsync( object parameter )
        {
            // The parameter is parsed as text and then matched on the calendar date only, so any
            // time part in the keys is ignored.
            var date = parameter.ToStringSafe().AsDateTime();

            if ( !date.HasValue
                || _challengeData.MissedDates == null )
            {
                return;
            }

            var missedDate = _challengeData.MissedDates.Keys
                .Where( k => k.DateTime.Date == date.Value )
                .FirstOrDefault();

            // Returning on default depends on the key type's default never being a real missed
            // date.
            if ( missedDate == default )
            {
                return;
            }

            var dailyChallenge = _challengeData.MissedDates[missedDate];

            // The date is set before rendering so that later item updates send it as ForDate.
            _currentChallengeDate = date;

            await MainThread.InvokeOnMainThreadAsync( () => ShowDailyChallenge( dailyChallenge ) );
        }

        /// <summary>
        /// Shows the current challenge.
        /// </summary>
        private async Task ShowCurrentChallengeAsync()
        {
            _currentChallengeDate = null;
            // This clears the missed-day date so updates go to today's challenge again.
            await MainThread.InvokeOnMainThreadAsync( () => ShowDailyChallenge( _challengeData.CurrentChallenge ) );
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Shows the daily challenge with the specified properties.
        /// </summary>
        /// <param name="challenge">The challenge to be displayed.</param>
        /// <param name="completedChallenge">The challenge that was just completed, if any.</param>
        private void ShowDailyChallenge( DailyChallenge challenge, DailyChallenge completedChallenge = null )
        {
            var mergeFields = GetCommonMergeFields();

            // Use the query value or default to the current challenge.
            if ( challenge == null )
            {
                // With no challenge given, the current one is shown and the missed dates are
                // listed, sorted ascending by date. A specific challenge always gets an empty
                // list.
                _currentChallenge = _challengeData.CurrentChallenge;

                if ( _challengeData.MissedDates != null )
                {
                    mergeFields.Add( "MissedDates", _challengeData.MissedDates
                        .Select( k => new DateTimeOffset( k.Key.DateTime.Date ) )
                        .OrderBy( d => d )
                        .ToList() );
                }
                else
                {
                    mergeFields.Add( "MissedDates", new List<DateTimeOffset>() );
                }
            }
            else
            {
                _currentChallenge = challenge;
                mergeFields.Add( "MissedDates", new List<DateTimeOffset>() );
            }

            if ( completedChallenge != null )
            {
                mergeFields.Add( "CompletedChallenge", new FluidDailyChallenge( completedChallenge ) );
            }
            else
            {
                // CompletedChallenge is always added, even when null, so the template can test it
                // without checking whether it exists.
                mergeFields.Add( "CompletedChallenge", null );
            }

            mergeFields.Add( "Challenge", new FluidDailyChallenge( _currentChallenge ) );
            mergeFields.Add( "Progress", _challengeData.Progress );
            mergeFields.Add( "TodaysChallengeGuid", _challengeData.TodaysChallengeGuid );

            var view = new ContentView();
            var xaml = ViewModel.ConfigurationValues.Template.ResolveMergeFields( mergeFields );

            // The rendered template is wrapped in a ContentView root so it loads as one XAML
            // element.
            xaml = xaml.WrapOuterXamlContent( "ContentView" );

            view.LoadFromXaml( xaml );

            // Item values are rebuilt after the XAML loads, so bindings pick up the values of the
            // challenge now being shown.
            ViewModel.Challenge.ItemValues = GetObservableChallengeValues( _currentChallenge );

            Content = view;
        }

        /// <summary>
        /// Gets the observable challenge values for the specified challenge.
        /// </summary>
        /// <param name="challenge">The challenge that will be used for the list of items.</param>
        /// <returns>A <see cref="List{T}"/> of <see cref="ObservableChallengeItemValue"/>.</returns>
        private static List<ObservableChallengeItemValue> GetObservableChallengeValues( DailyChallenge challenge )
        {
            var itemValues = new List<ObservableChallengeItemValue>();

            foreach ( var item in challenge.ChallengeItems )
            {
                // Items with no stored value get an empty one, which is written back into the
                // challenge. The template and later toggles then see an entry for every item.
                var value = challenge.ChallengeItemValues.GetValueOrNull( item.Guid );

                if ( value == null )
                {
                    value = new ChallengeItemValue();
                    challenge.ChallengeItemValues[item.Guid] = value;
                }

                var itemValue = new ObservableChallengeItemValue( item.Guid, value, item.InputType.IsNotNullOrWhiteSpace() );

                itemValues.Add( itemValue );
            }

            return itemValues;
        }

        /// <summary>
        /// Shows the specified error message in the block.
        /// </summary>
        /// <param name="errorMessage">The error message to be displayed to the user.</param>
        private void ShowError( string errorMessage )
        {
            Content = new NotificationBox
            {
                NotificationType = NotificationType.Warning,
                Text = errorMessage
            };
        }

        /// <summary>
        /// Shows the specified exception info in the block.
        /// </summary>
        /// <param name="ex">The exception information to be displayed to the user.</param>
        private void ShowError( Exception ex )
        {
            // Exception text is shown only when the app is set to show exceptions; otherwise a
            // generic message is shown.
            ShowError( AppState.Current.ShowExceptions ? ex.InnerMostException().Message : "Something unexpected happened. Please try again." );
        }

        #endregion

        #region Support Classes

        /// <summary>
        /// Exposes a challenge item in a way that Fluid can understand.
        /// </summary>
        [LavaSafe]
        public class FluidDailyChallenge
        {
            /// <summary>
            /// The actual challenge to expose.
            /// </summary>
            private readonly DailyChallenge _dailyChallenge;

            /// <inheritdoc cref="DailyChallenge.Guid"/>
            public Guid Guid => _dailyChallenge.Guid;

            /// <inheritdoc cref="DailyChallenge.HeaderContent"/>
            public string HeaderContent => _dailyChallenge.HeaderContent;

            /// <inheritdoc cref="DailyChallenge.IsComplete"/>
            public bool IsComplete => _dailyChallenge.IsComplete;

            /// <inheritdoc cref="DailyChallenge.ChallengeItems"/>
            public ICollection<ChallengeItem> ChallengeItems => _dailyChallenge.ChallengeItems;

            /// <inheritdoc cref="DailyChallenge.ChallengeItemValues"/>
            public GuidDictionaryValue<ChallengeItemValue> ChallengeItemValues => new GuidDictionaryValue<ChallengeItemValue>( _dailyChallenge.ChallengeItemValues );

            /// <inheritdoc cref="DailyChallenge.AttributeValues"/>
            public IDictionary<string, string> AttributeValues => _dailyChallenge.AttributeValues;

            /// <summary>
            /// Creates a new instance around the specified challenge.
            /// </summary>
            /// <param name="dailyChallenge">The daily challenge.</param>
            public FluidDailyChallenge( DailyChallenge dailyChallenge )
            {
                _dailyChallenge = dailyChallenge;
            }
        }

        /// <summary>
        /// Exposes a dictionary so that it can be used from Fluid.
        /// </summary>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        public class GuidDictionaryValue<TValue> : FluidValue
        {
            private readonly IDictionary<Guid, TValue> _value;

            /// <summary>
            /// Creates a new instance around the specified dictionary.
            /// </summary>
            /// <param name="value">The dictionary instance.</param>
            public GuidDictionaryValue( IDictionary<Guid, TValue> value )
            {
                _value = value;
            }

            /// <inheritdoc/>
            public override FluidValues Type => FluidValues.Dictionary;

            /// <inheritdoc/>
            public override bool Equals( FluidValue other )
            {
                if ( other.IsNil() )
                {
                    // A dictionary counts as equal to nil only when it is empty.
                    return _value.Count == 0;
                }

                if ( other is GuidDictionaryValue<TValue> otherGenericDictionary )
                {
                    if ( _value.Count != otherGenericDictionary._value.Count )
                    {
                        return false;
                    }

                    foreach ( var kvp in _value.Keys )
                    {
                        if ( !otherGenericDictionary._value.TryGetValue( kvp, out var otherValue ) )
                        {
                            return false;
                        }

                        _value.TryGetValue( kvp, out var value );

                        // Values are compared with their own Equals, so this throws if a stored
                        // value is null.
                        if ( !value.Equals( otherValue ) )
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }

            /// <inheritdoc/>
            public override ValueTask<FluidValue> GetValueAsync( string name, TemplateContext context )
            {
                // "size" is handled before the key lookup; any other name is parsed as a guid, and
                // names that don't match return nil.
                if ( name == "size" )
                {
                    return new ValueTask<FluidValue>( NumberValue.Create( _value.Count ) );
                }

                if ( !_value.TryGetValue( name.AsGuid(), out var val ) )
                {
                    return new ValueTask<FluidValue>( NilValue.Instance );
                }

                return new ValueTask<FluidValue>( FluidValue.Create( val, context.Options ) );
            }

            /// <inheritdoc/>
            protected override FluidValue GetIndex( FluidValue index, TemplateContext context )
            {
                var key = index.ToStringValue().AsGuid();

                if ( !_value.TryGetValue( key, out var val ) )
                {
                    return NilValue.Instance;
                }

                return FluidValue.Create( val, context.Options );
            }

            /// <inheritdoc/>
            public override bool ToBooleanValue() => true;

            /// <inheritdoc/>
            public override decimal ToNumberValue() => 0;

            /// <inheritdoc/>
            public override void WriteTo( TextWriter writer, TextEncoder encoder, System.Globalization.CultureInfo cultureInfo )
            {

            }

            /// <inheritdoc/>
            public override string ToStringValue() => "";

            /// <inheritdoc/>
            public override object ToObjectValue() => _value;

            /// <inheritdoc/>
            public override bool Contains( FluidValue value )
            {
                foreach ( var key in _value.Keys )
                {
                    if ( _value.TryGetValue( key, out var val ) )
                    {
                        if ( val.Equals( value.ToObjectValue() ) )
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <inheritdoc/>
            public override IEnumerable<FluidValue> Enumerate( TemplateContext context )
            {
                // Each entry is returned as a [key, value] pair, the shape Liquid uses when
                // looping over a hash.
                foreach ( var key in _value.Keys )
                {
                    _ = _value.TryGetValue( key, out var val );

                    yield return new ArrayValue( new[]
                    {
                        FluidValue.Create( key, context.Options ),
                        FluidValue.Create( val, context.Options )
                    } );
                }
            }

            /// <inheritdoc/>
            public override bool Equals( object other )
            {
                // Two wrappers are equal only when they wrap the same dictionary, unlike
                // Equals(FluidValue), which compares contents.
                return other is GuidDictionaryValue<TValue> g && _value.Equals( g._value );
            }

            /// <inheritdoc/>
            public override int GetHashCode()
            {
                return _value.GetHashCode();
            }
        }
        #endregion
    }
}
