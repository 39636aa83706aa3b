using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Behaviors;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.Utilities;
using IxroVo.ViewModels.Core;

namespace IxroVo.UI.Views;

internal class SearchFieldView : Grid
{
    /// <summary>
    /// Gets or sets the current search term.
    /// </summary>
    /// <value>
    /// The current search term or an empty string.
    /// </value>
    public string CurrentSearchTerm
    {
        get => ( string ) GetValue( CurrentSearchTermProperty );
        set => SetValue( CurrentSearchTermProperty, value );
    }

    /// <summary>
    /// Gets or sets the current search component.
    /// </summary>
    /// <value>
    /// The current search component or null if there is none selected.
    /// </value>
    public SearchComponentBagBindable CurrentSearchComponent
    {
        get => ( SearchComponentBagBindable ) GetValue( CurrentSearchComponentProperty );
        set
        {
            SetValue( CurrentSearchComponentProperty, value );
            
            // Raised by hand because SelectedComponentName is derived and has no bindable property
            // of its own. A value set through a binding skips this setter, so the name label will
            // not refresh.
            OnPropertyChanged( nameof(SelectedComponentName) );
        }
    }

    /// <summary>
    /// Gets the name of the selected search component.
    /// </summary>
    /// <value>The name of the selected component or <c>null</c> if there is none.</value>
    public string SelectedComponentName => CurrentSearchComponent?.Name;

    /// <summary>
    /// Gets or sets the search command triggered by typing or pressing search button.
    /// Call <see cref="RockCommand.ChangeCanExecute"/> on the <see cref="SearchCommand"/>
    /// to prevent buttons from being pressed and disallow typing while searching.
    /// </summary>
    /// <value>
    /// The search command.
    /// </value>
    public ICommand SearchCommand { get; set; }

    /// <summary>
    /// Gets or sets the stopped typing behavior threshold in ms. Default is 0 for no behavior.
    /// Makes <see cref="SearchCommand"/> trigger after a given delay of not typing.
    /// </summary>
    public int StoppedTypingBehaviorThreshold { get; set; }

    /// <summary>
    /// True to set focus to the search field after pop up page transition completed,
    /// False to make the user tap into it manually.
    /// </summary>
    public bool AutoFocusKeyboard { get; set; }

    /// <summary>
    /// Raised on every text change, including changes pushed in through the CurrentSearchTerm
    /// binding.
    /// </summary>
    public event Action SearchTermChanged;
    /// <summary>
    /// Raised whenever the type sheet closes, even if the user picked nothing.
    /// </summary>
    public event Action SearchComponentChanged;

    /// <summary>
    /// All the available search components.
    /// </summary>
    public IEnumerable<SearchComponentBagBindable> Components { get; }

    private BorderlessEntry TextBox { get; set; }

    public SearchFieldView( IEnumerable<SearchComponentBagBindable> components )
    {
        Components = components;
    }

    public SearchFieldView()
    {
        Components = new List<SearchComponentBagBindable>();
    }

    /// <summary>
    /// The view's content is built each time it gets a parent, so properties set before attaching,
    /// such as SearchCommand, AutoFocusKeyboard and StoppedTypingBehaviorThreshold, are read then.
    /// Setting them later has no effect.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        if ( Parent == null )
        {
            return;
        }

        ConfigureContent();
    }

    private Microsoft.Maui.IView _searchComponentsView;

    private void ConfigureContent()
    {
        // Clears only the column definitions, not the children, so a second parent set adds
        // another icon and box on top of the first.
        ColumnDefinitions.Clear();
        ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
        ColumnDefinitions.Add( new ColumnDefinition( GridLength.Star ) );

        this.Add( GetSearchIcon(), 0, 0 );
        this.Add( GetSearchBox(), 1, 0 );

        // The divider and type selector appear only when there are two or more components.
        if ( Components.Any() && Components.Count() > 1 )
        {
            ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
            ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
            
            this.Add( GetVerticalDivider(), 2, 0 );
            this.Add( GetSearchComponentDisplay(), 3, 0 );
        }

        // Initialize current component if not manually set
        if ( CurrentSearchComponent == null && Components.Any() )
        {
            // TextBox is always set by GetSearchBox above, so setting the keyboard here cannot hit
            // a null.
            CurrentSearchComponent = Components.First();
            TextBox.Keyboard = CurrentSearchComponent.PreferredKeyboardMode.ToKeyboard();
        }
    }

    private IView GetSearchIcon() 
    {
        return new Icon
        {
            IconClass = "search",
            VerticalOptions = LayoutOptions.Center
        }.AddCssClass( "px-16", true );
    }

    private IView GetSearchBox()
    {
        // ReturnCommand is taken from SearchCommand now, so SearchCommand must be assigned before
        // the view is parented.
        var textBox = new BorderlessEntry
        {
            ReturnType = ReturnType.Search,
            ReturnCommand = SearchCommand,
            VerticalOptions = LayoutOptions.Center
        };

        textBox.TextChanged += ( s, e ) => SearchTermChanged?.Invoke();

        textBox.SetBinding( Entry.TextProperty, new Binding
        {
            Path = nameof( CurrentSearchTerm ),
            Source = this,
            Mode = BindingMode.TwoWay
        } );

        // A threshold of zero or less adds no typing behavior, so searches run only from the
        // return key.
        if ( StoppedTypingBehaviorThreshold > 0 )
        {
            textBox.Behaviors.Add( new UserStoppedTypingBehavior
            {
                Command = SearchCommand,
                StoppedTypingTimeThreshold = StoppedTypingBehaviorThreshold,
                ShouldDismissKeyboardAutomatically = false
            } );
        }

        if ( AutoFocusKeyboard )
        {
            textBox.FocusWhenReady( 300 );
        }

        TextBox = textBox;

        return textBox;
    }

    public void HideKeyboard()
    {
        // Does nothing if the search box has not been built yet.
        TextBox?.Dispatcher.Dispatch( async () =>
        {
            await TextBox.HideSoftInputAsync( CancellationToken.None );
        } );
    }

    private IView GetVerticalDivider()
    {
        var divider = new BoxView
        {
            WidthRequest = 1,
            VerticalOptions = LayoutOptions.Fill,
        };

        return divider.AddCssClass( "text-interface-soft px-16", true );
    }

    private IView GetSearchComponentDisplay()
    {
        // If there are no components or only one, there is no need to show the dropdown.
        if ( !Components.Any() || Components.Count() == 1 )
        {
            return new ContentView();
        }

        var componentDisplay = new Border().AddCssClass( "px-8", true );
        var name = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            LineHeight = 1
        }.AddCssClass( "text-interface-stronger callout", true );

        name.SetBinding( Label.TextProperty, new Binding
        {
            Path = nameof( SelectedComponentName ),
            Source = this
        } );

        var content = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children =
            {
                name,
                new Icon
                {
                    IconClass = "chevron-down",
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                }.AddCssClass( "text-interface-medium", true )
            }
        }.AddCssClass( "spacing-8", true );

        componentDisplay.Content = content;

        var tap = new TapGestureRecognizer
        {
            Command = new AsyncCommand( ShowComponentSelectAsync )
        };

        componentDisplay.GestureRecognizers.Add( tap );

        return componentDisplay;
    }

    /// <summary>
    /// Displays all the available search components that can be used.
    /// </summary>
    private async Task ShowComponentSelectAsync()
    {
        var contentView = new StackLayout();

        BindableLayout.SetItemsSource( contentView, Components );
        // The first and middle items get a divider below them, while the last or single item does
        // not.
        BindableLayout.SetItemTemplateSelector( contentView, new IndexTemplateSelector
        {
            ItemTemplate = new DataTemplate( () => GetSearchComponentItemView( false ) ),
            FirstItemTemplate = new DataTemplate( () => GetSearchComponentItemView( false ) ),
            LastItemTemplate = new DataTemplate( () => GetSearchComponentItemView( true ) ),
            SingleItemTemplate = new DataTemplate( () => GetSearchComponentItemView( true ) )
        } );

        // Kept so the tapped item can find and dismiss the cover sheet that contains it.
        _searchComponentsView = contentView;

        var scrollContainer = new ContentPage
        {
            Content = contentView
        }.AddCssClass( "bg-interface-softest px-16", true );

        // Returns after the sheet is dismissed, by an item tap or otherwise.
        await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), scrollContainer, new ShowCoverSheetParameters
        {
            SheetTitle = "Search Type"
        }, true, true );

        SearchComponentChanged?.Invoke();

        if ( CurrentSearchComponent != null )
        {
            var keyboardMode = CurrentSearchComponent.PreferredKeyboardMode.ToKeyboard();
            // The keyboard is reapplied even if the selection did not change.
            TextBox.Keyboard = keyboardMode;

            if ( AutoFocusKeyboard )
            {
                TextBox.FocusWhenReady( 100 );
            }
        }
    }

    private IView GetSearchComponentItemView( bool isLast )
    {
        var name = new Label().AddCssClass( "body text-interface-stronger my-16", true );
        name.SetBinding( Label.TextProperty, new Binding( nameof( SearchComponentBagBindable.Name ) ) );

        var itemContent = new VerticalStackLayout
        {
            name
        };

        if ( !isLast )
        {
            itemContent.Add( new BoxView { HeightRequest = 1 }.AddCssClass( "text-interface-soft", true ) );
        }

        var tap = new TapGestureRecognizer
        {
            Command = new AsyncCommand( UpdateSelectedSearchComponent )
        };
        // Binding to "." hands the whole item, the component itself, to the command as its
        // parameter.
        tap.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "." ) );

        itemContent.GestureRecognizers.Add( tap );

        return itemContent;
    }

    private async Task UpdateSelectedSearchComponent( object parameter )
    {
        // Any parameter that is not a component is ignored and the sheet stays open.
        if ( parameter is not SearchComponentBagBindable component )
        {
            return;
        }

        CurrentSearchComponent = component;

        await CoverSheetHelper.DismissClosestCoverSheetAsync( ( _searchComponentsView as Element ) );
    }

    /// <summary>
    /// The backing property for the <see cref="CurrentSearchTerm"/>.
    /// </summary>
    public static readonly BindableProperty CurrentSearchTermProperty = BindableProperty.Create( nameof( CurrentSearchTerm ), typeof( string ), typeof( SearchFieldView ), string.Empty, defaultBindingMode: BindingMode.OneWay );

    /// <summary>
    /// The backing property for the <see cref="CurrentSearchComponent"/>.
    /// </summary>
    public static readonly BindableProperty CurrentSearchComponentProperty = BindableProperty.Create( nameof( CurrentSearchComponent ), typeof( SearchComponentBagBindable ), typeof( SearchFieldView ), defaultBindingMode: BindingMode.OneWay );
}
