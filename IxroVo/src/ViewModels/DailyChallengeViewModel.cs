using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry;
using IxroVo.Utilities;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// The view model of the daily challenge entry block.
    /// </summary>
    public class DailyChallengeEntryViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the challenge the block's XAML binds to.
        /// </summary>
        public DailyChallengeViewModel.ChallengeViewModel Challenge { get; set; }
    }

    /// <summary>
    /// The view models of a daily challenge.
    /// </summary>
    public static class DailyChallengeViewModel
    {
        /// <summary>
        /// The commands of the block and the values of the shown challenge's items.
        /// </summary>
        public class ChallengeViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the command that completes or reopens the item whose unique identifier is passed.
            /// </summary>
            public ICommand ToggleChallengeItem { get; set; }

            /// <summary>
            /// Gets or sets the command that shows the challenge of the date passed.
            /// </summary>
            public ICommand ShowChallengeForDate { get; set; }

            /// <summary>
            /// Gets or sets the command that shows the current challenge.
            /// </summary>
            public ICommand ShowCurrentChallenge { get; set; }

            /// <summary>
            /// Gets or sets the values of the items of the shown challenge.
            /// </summary>
            public List<ObservableChallengeItemValue> ItemValues
            {
                get => GetValue<List<ObservableChallengeItemValue>>();
                set => SetValue( value );
            }
        }

        /// <summary>
        /// The value of a challenge item that tells bindings when it changes.
        /// </summary>
        public class ObservableChallengeItemValue : ViewModelBindableObject
        {
            private readonly ChallengeItemValue _value;

            /// <summary>
            /// Gets the unique identifier of the item.
            /// </summary>
            public Guid Guid { get; }

            /// <summary>
            /// Gets a value indicating whether the item asks for input.
            /// </summary>
            public bool HasInput { get; }

            /// <summary>
            /// Gets or sets a value indicating whether the item is complete.
            /// </summary>
            public bool IsComplete
            {
                get => _value.IsComplete;
                set
                {
                    _value.IsComplete = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Gets or sets the input of the item.
            /// </summary>
            public string Value
            {
                get => _value.Value;
                set
                {
                    _value.Value = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ObservableChallengeItemValue"/> class.
            /// </summary>
            /// <param name="guid">The unique identifier of the item.</param>
            /// <param name="value">The stored value, which changes write to.</param>
            /// <param name="hasInput">If <c>true</c> the item asks for input.</param>
            public ObservableChallengeItemValue( Guid guid, ChallengeItemValue value, bool hasInput )
            {
                Guid = guid;
                _value = value;
                HasInput = hasInput;
            }
        }
    }
}
