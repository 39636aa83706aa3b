/*
 * Shows a relationship question first, then replaces its own content with a form describing the
 * person being added. Choosing either relationship button records the choice in the shared view
 * model and swaps in the name and demographics fields. The name and birthdate fields bind to that
 * view model, which recomputes IsValidForSubmission whenever either name changes. SuffixValues and
 * GradeValues must be assigned before a relationship button is pressed, because building the form
 * enumerates both lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Mvvm.ComponentModel;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.UI.Behaviors;
using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Utility;
using DatePicker = IxroVo.Cms.DatePicker;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.UI.Views.CheckIn;

public partial class AddPersonView : ContentView
{
    /// <summary>
    /// Created once per view instance, so values entered on the form survive while Content is
    /// swapped, and it is the binding source for the name and birthdate fields.
    /// </summary>
    public AddPersonViewModel ViewModel { get; } = new AddPersonViewModel();

    /// <summary>
    /// Enumerated when the form is built; a null list at that point throws a NullReferenceException
    /// in the foreach.
    /// </summary>
    public List<ListItemBag> SuffixValues { get; set; }

    public List<ListItemBag> GradeValues { get; set; }

    /// <inheritdoc/>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        // Content is built only when the view is attached, and each attach rebuilds it from the
        // relationship step while the view model keeps its values.
        if (Parent is not null)
        {
            ConfigureContent();
        }
    }

    /// <summary>
    /// Configures the content of this view.
    /// </summary>
    private void ConfigureContent()
    {
        // Create a 2-row grid layout to hold the header and content.
        var gridView = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        }
        .AddCssClass("gap-row-24");

        // Create the view's header.
        var headerView = new Screens.ScreenHeaderView
        (
            null,
            "Relationship to Household",
            "Please specify your relationship to the individual you are adding."
        );

        // With no row given, the header lands in row 0, the auto-height row.
        gridView.Add( headerView );

        var detailsView = GetRelationshipToHouseholdView();

        // Grid.Add takes column then row, so this puts the options in column 0, row 1, the star
        // row that fills the remaining height.
        gridView.Add ( detailsView, 0, 1 );

        this.Content = gridView;
    }

    /// <summary>
    /// Gets the view that presents the available options for relationship
    /// to their household.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view.</returns>
    private IView GetRelationshipToHouseholdView()
    {
        var layout = new StackLayout
        {
            Spacing = 4
        };

        var adultView = new Button
        {
            Text = "Immediate Family",
            Command = new Command(() =>
            {
                ViewModel.ImmediateFamily = true;
                // Replacing Content drops the header grid entirely, so the form becomes the whole
                // view.
                this.Content = GetPersonFieldsView();
            }
            )
        }
        .AddCssClass("btn btn-primary");

        layout.Add(adultView);

        var minorView = new Button
        {
            Text = "Extended Family/Friends",
            Command = new Command(() =>
            {
                ViewModel.ImmediateFamily = false;
                this.Content = GetPersonFieldsView();
            }
            )
        }
        .AddCssClass("btn btn-primary");

        layout.Add(minorView);

        return layout;
    }

    /// <summary>
    /// Gets the view that presents the fields describing the person
    /// being added.
    /// </summary>
    /// <returns>A <see cref="View"/> that represents the view.</returns>
    private View GetPersonFieldsView()
    {
        // Create a 3-row grid layout.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            }
        }
        .AddCssClass("gap-row-24");

        // Create the name container.
        var nameContainer = new FieldContainer
        {
            Title = "Name",
            FieldLayout = FieldLayout.Grouped,
        };

        var firstName = new TextBox
        {
            Unlabeled = true,
            Label = "First Name",
            IsRequired = true
        };
        // Changes to FirstName reach the view model through this binding, which is what triggers
        // UpdateIsValid.
        firstName.SetBinding(Entry.TextProperty, new Binding(nameof(AddPersonViewModel.FirstName), source: ViewModel));

        nameContainer.Fields.Add(firstName);

        var lastName = new TextBox
        {
            Unlabeled = true,
            Label = "Last Name",
            IsRequired = true
        };
        lastName.SetBinding(Entry.TextProperty, new Binding(nameof(AddPersonViewModel.LastName), source: ViewModel));

        nameContainer.Fields.Add(lastName);

        var suffix = new Picker
        {
            Label = "Suffix",
            Unlabeled = true,
            ShowBlankItem = true
        };

        // Each suffix keeps its ListItemBag text and value; the blank item lets no suffix be
        // chosen.
        foreach (var suffixValue in SuffixValues)
        {
            suffix.Items.Add(new PickerItem { Text = suffixValue.Text, Value = suffixValue.Value });
        }

        nameContainer.Fields.Add(suffix);

        // Create the demographics container.
        var demographicsContainer = new FieldContainer
        {
            Title = "Demographics",
            FieldLayout = FieldLayout.Grouped
        };

        var gender = new Picker
        {
            Label = "Gender",
            Unlabeled = true,
            IsRequired = true,
            ShowBlankItem = true
        };

        // One picker item per Gender member, labelled with the member name and valued with its
        // integer as a string, so a member whose value is 1 gets Value "1".
        foreach(var genderOption in Enum.GetValues( typeof(Gender)) )
        {
            var label = Enum.GetName(typeof(Gender), genderOption);

            gender.Items.Add(new PickerItem {
                Text = label, Value = ((int)genderOption).ToString() });
        }

        demographicsContainer.Fields.Add(gender);

        var birthdate = new DatePicker
        {
            Label = "Birthdate",
            Unlabeled = true,
            IsRequired = false
        };
        // Binds to a nullable DateTime, matching the field being optional.
        birthdate.SetBinding(DatePicker.SelectedDateProperty, new Binding(nameof(AddPersonViewModel.Birthdate), source: ViewModel));

        demographicsContainer.Fields.Add(birthdate);

        var grade = new Picker
        {
            Label = "Grade",
            Unlabeled = true,
            IsRequired = false,
            ShowBlankItem = true
        };

        foreach(var gradeValue in GradeValues)
        {
            grade.Items.Add(new PickerItem { Text = gradeValue.Text, Value = gradeValue.Value });
        }

        demographicsContainer.Fields.Add(grade);

        grid.Add(nameContainer);
        grid.Add(demographicsContainer, 0, 1);

        return grid;
    }

    /// <summary>
    /// This model represents the view model used to create the add people
    /// view.
    /// </summary>
    public partial class AddPersonViewModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public ImmediateFamily property that raises PropertyChanged, as
        /// it does for each field below.
        /// </summary>
        [ObservableProperty]
        private bool _immediateFamily;

        [ObservableProperty]
        private string _firstName;

        [ObservableProperty]
        private string _lastName;

        [ObservableProperty]
        private DateTime? _birthdate;

        /// <summary>
        /// Not bound to any input; only UpdateIsValid sets it.
        /// </summary>
        [ObservableProperty]
        private bool _isValidForSubmission;

        /// <inheritdoc/>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only the two name properties recompute validity, so setting IsValidForSubmission
            // inside UpdateIsValid does not re-enter this check.
            if( e.PropertyName == nameof( FirstName ) || e.PropertyName == nameof(LastName ) )
            {
                UpdateIsValid();
            }
        }

        private void UpdateIsValid()
        {
            // Both names must pass IsNotNullOrWhiteSpace for the form to count as ready.
            IsValidForSubmission = FirstName.IsNotNullOrWhiteSpace() && LastName.IsNotNullOrWhiteSpace();
        }
    }
}
