using System.Collections.Generic;
using System.Linq;

using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Utility;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class PersonSelectViewModel : CheckInScreenViewModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the suffix values.
        /// </summary>
        /// <value>The suffix values.</value>
        public List<ListItemBag> SuffixValues { get; set; }

        /// <summary>
        /// Gets or sets the grade values.
        /// </summary>
        /// <value>The grade values.</value>
        public List<ListItemBag> GradeValues { get; set; }

        /// <summary>
        /// Gets or sets the selected values.
        /// </summary>
        /// <value>The selected values.</value>
        public List<string> Selections
        {
            get
            {
                return GetValue<List<string>>();
            }

            set
            {
                SetValue( value );
                OnPropertyChanged( "NextButtonText" );
                OnPropertyChanged( "IsNextButtonEnabled" );
            }
        }

        /// <summary>
        /// Gets or sets the list of attendees to display.
        /// </summary>
        /// <value>The list of attendees.</value>
        public List<AttendeeBag> Attendees { get; set; }

        /// <summary>
        /// Gets the text to display in the next button.
        /// </summary>
        /// <value>The next button text.</value>
        public string NextButtonText
        {
            get
            {
                // For example, 0 selections gives the prompt, 1 gives "Check-in" with that
                // nickname (or "person" when no match), and 3 gives "Check-in 3 people".
                return Selections.Count switch
                {
                    1 => $"Check-in {Attendees.FirstOrDefault( a => a.Person.Id == Selections[0] )?.Person.NickName ?? "person"}",
                    0 => "Select an individual to check-in",
                    _ => $"Check-in {Selections.Count} people"
                };
            }
        }

        /// <summary>
        /// Gets a value indicating whether the next button is enabled.
        /// </summary>
        /// <value><c>true</c> if the next button is enabled; otherwise, <c>false</c>.</value>
        public bool IsNextButtonEnabled
        {
            get
            {
                // Next stays disabled until at least one person is selected.
                return Selections.Any();
            }
        }
        #endregion Properties
    }
}
