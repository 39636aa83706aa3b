/*
 * Lays out a collection of field views in one of two ways: each field on its own with its own
 * wrapper, or all fields inside one bordered card under a shared header. The layout is rebuilt
 * when the container gets a parent and whenever FieldLayout changes, but only while a parent is
 * set. In individual mode, this layout's own items source is bound to Fields and
 * IndividualTemplateSelector wraps each field. In grouped mode, a header and a card are added, and
 * the card's inner stack is bound to Fields through GroupedTemplateSelector. Both selectors sort
 * each field with GetFieldDisplayType and wrap it to match that display type.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace IxroVo.Cms
{
    /// <summary>
    /// Container for Rock fields.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.StackLayout" />
    [ContentProperty( nameof( FieldContainer.Fields ) )]
    public class FieldContainer : StackLayout
    {
        #region Properties

        /// <summary>
        /// The <see cref="Title" /> property backing store.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ), typeof( string ), typeof( FieldContainer ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// The <see cref="FieldLayout" /> property backing store.
        /// </summary>
        public static readonly BindableProperty FieldLayoutProperty = BindableProperty.Create( nameof( FieldLayout ), typeof( FieldLayout ), typeof( FieldContainer ), FieldLayout.Automatic, BindingMode.TwoWay, propertyChanged: ( b, ov, nv ) => ( b as FieldContainer ).UpdateFieldLayout() );

        /// <summary>
        /// The <see cref="Fields" /> property backing store.
        /// </summary>
        public static readonly BindableProperty FieldsProperty = BindableProperty.Create( nameof( Fields ), typeof( ObservableCollection<IRockField> ), typeof( FieldContainer ), null, BindingMode.TwoWay, defaultValueCreator: b => new ObservableCollection<IRockField>() );

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            // In grouped mode the header shows this title when it is not blank; otherwise it falls
            // back to the first field's label.
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// Gets or sets the field layout.
        /// </summary>
        /// <value>The field layout.</value>
        public FieldLayout FieldLayout
        {
            // Setting this runs UpdateFieldLayout through the property-changed callback, so the
            // children are rebuilt immediately if the container already has a parent.
            get => ( FieldLayout ) GetValue( FieldLayoutProperty );
            set => SetValue( FieldLayoutProperty, value );
        }

        /// <summary>
        /// Gets the fields in this container.
        /// </summary>
        /// <value>The fields.</value>
        public ObservableCollection<IRockField> Fields => ( ObservableCollection<IRockField> ) GetValue( FieldsProperty );

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Fields is a plain collection and not this layout's child list, so the binding context is
        /// pushed to each field explicitly. Inherited context still yields to any context a field
        /// sets on itself; an item that is not a View receives a null target.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Fields has a default value creator, so this is normally a fresh empty collection
            // rather than null.
            if ( Fields != null )
            {
                foreach ( var innerField in Fields )
                {
                    SetInheritedBindingContext( innerField as View, BindingContext );
                }
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The layout is built only once the container is attached, so fields added to the
            // content property beforehand are all present for the first build.
            if ( Parent != null )
            {
                ConfigureContent();
            }
        }

        private void ConfigureContent()
        {
            UpdateFieldLayout();
        }

        private void UpdateFieldLayout()
        {
            // A FieldLayout change made before attachment is not lost; OnParentSet calls this
            // again later and applies the current value.
            if ( Parent == null )
            {
                return;
            }

            // Only these three values rebuild anything; any other value leaves the current
            // children in place.
            switch ( FieldLayout )
            {
                case FieldLayout.Automatic:
                    ConfigureAutomaticLayout();
                    break;
                case FieldLayout.Individual:
                    ConfigureIndividualLayout();
                    break;
                case FieldLayout.Grouped:
                    ConfigureGroupedLayout();
                    break;
            }
        }

        private void ConfigureAutomaticLayout()
        {
            Clear();

            // For example, a single field, or any number of fields where one demands individual
            // layout, gives the individual layout. Three ordinary fields, or an empty collection,
            // give the grouped layout with a header and an empty card.
            if ( Fields.Where( a => a is IFieldCustomLayout ).Cast<IFieldCustomLayout>().Any( a => a.IsIndividualLayoutRequired )
                || Fields.Count == 1 )
            {
                ConfigureIndividualLayout();
            }
            else
            {
                ConfigureGroupedLayout();
            }
        }

        private void ConfigureIndividualLayout()
        {
            // Clear removes the grouped header and card; the spacing classes are swapped so
            // separate fields sit further apart than grouped ones.
            Clear();

            this.RemoveCssClass( "spacing-4" );
            this.AddCssClass( "spacing-24" );

            var templateSelector = new IndividualTemplateSelector();
            // The items source is bound rather than assigned, so fields added to or removed from
            // the observable collection later are reflected as children.
            SetBinding( BindableLayout.ItemsSourceProperty, new Binding( nameof( Fields ), source: this ) );
            BindableLayout.SetItemTemplateSelector( this, templateSelector );
        }

        /// <summary>
        /// Gets a field display type.
        /// </summary>
        /// <param name="rockField">Field whose display type is to be determined.</param>
        /// <returns>Display type.</returns>
        private FieldDisplayType GetFieldDisplayType( IRockField rockField )
        {
            // The four display types come from two flags. Unlabeled comes from the field itself;
            // Bare applies only when the field also implements IFieldCustomLayout and reports
            // IsBareField.
            if ( rockField.Unlabeled )
            {
                return rockField is IFieldCustomLayout customRockField && customRockField.IsBareField ? FieldDisplayType.BareUnlabeled : FieldDisplayType.Unlabeled;
            }

            return rockField is IFieldCustomLayout customRockField2 && customRockField2.IsBareField ? FieldDisplayType.Bare : FieldDisplayType.Default;
        }

        #endregion Overrides

        /// <summary>
        /// Works on this FieldContainer's own items source, so the container argument passed to
        /// OnSelectTemplate is the FieldContainer itself.
        /// </summary>
        private class IndividualTemplateSelector : DataTemplateSelector
        {
            #region Overrides

            protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
            {
                // Items that are not fields get an empty placeholder view instead of an exception.
                if ( !( item is IRockField field ) )
                {
                    return new DataTemplate( () => new ContentView() );
                }

                // A field must also be a View; any other IRockField implementation throws
                // InvalidCastException here.
                var view = ( View ) field;

                // set the horizontal options
                if ( field is IFieldCustomLayout fieldCustomLayout )
                {
                    // The options are set on the field view itself before it is wrapped, so they
                    // apply inside whichever wrapper is chosen below.
                    view.HorizontalOptions = fieldCustomLayout.IndividualLayoutOptions;
                }

                // This cast holds only because the selector is attached to the FieldContainer in
                // ConfigureIndividualLayout.
                var displayType = ( ( FieldContainer ) container ).GetFieldDisplayType( field );

                DataTemplate selectedTemplate;
                switch ( displayType )
                {
                    case FieldDisplayType.Bare:
                        selectedTemplate = GetIndividualBareFieldTemplate( field );
                        break;
                    case FieldDisplayType.BareUnlabeled:
                        selectedTemplate = GetIndividualBareUnlabeledFieldTemplate( field );
                        break;
                    case FieldDisplayType.Default:
                        selectedTemplate = GetIndividualFieldTemplate( field );
                        break;
                    case FieldDisplayType.Unlabeled:
                        selectedTemplate = GetIndividualUnlabeledFieldTemplate( field );
                        break;
                    default:
                        selectedTemplate = new DataTemplate( () => new ContentView() );
                        break;
                }

                return selectedTemplate;
            }

            /// <summary>
            /// Builds a labeled header stacked above a FieldStack holding a title-less FormField;
            /// the header shows the label, and its valid-state look follows the FormField's
            /// IsValidState.
            /// </summary>
            private static DataTemplate GetIndividualFieldTemplate( IRockField field )
            {
                var fieldLayout = new StackLayout()
                    .AddCssClass( "spacing-4" );

                // ensure the existing no-fieldstack is removed
                var view = ( View ) field;
                // The bare templates add this class to the same view instance, so dropping it here
                // stops it from applying while the view sits inside a FieldStack.
                view.RemoveCssClass( "no-fieldstack" );

                var header = GetFieldHeader( field );

                var possibleFieldStack = new FieldStack().AddCssClass( "mt-4" );
                var formField = new FormField { ShowTitle = false, Content = view };

                header.SetBinding( FieldGroupHeader.IsValidStateProperty, new Binding( "IsValidState", source: formField ) );

                possibleFieldStack.Fields.Add( formField );

                fieldLayout.Add( header );
                fieldLayout.Add( possibleFieldStack );

                // ensure the individual visibility change to the grouping container as well
                fieldLayout.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                // The wrapper is built once here, and the template lambda returns that same
                // instance rather than a new one.
                return new DataTemplate( () => fieldLayout );
            }

            /// <summary>
            /// With no header, the label is moved into the placeholder, and the field is wrapped in
            /// a FieldStack whose visibility follows the field.
            /// </summary>
            private static DataTemplate GetIndividualUnlabeledFieldTemplate( IRockField field )
            {
                UpdatePlaceholder( field );

                var view = ( View ) field;
                view.AddCssClass( "unlabeled" );

                var possibleFieldStack = new FieldStack().AddCssClass( "mt-4" );
                var formField = new FormField { ShowTitle = false, Content = ( View ) field };

                // ensure the individual visibility change to the grouping container as well
                possibleFieldStack.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );
                // The FormField and the FieldStack both follow the field's visibility, so a hidden
                // field leaves no empty wrapper.
                formField.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                possibleFieldStack.Fields.Add( formField );

                return new DataTemplate( () => possibleFieldStack );
            }

            /// <summary>
            /// Places the header directly above the field view, with no FieldStack or FormField
            /// around it; "no-fieldstack" marks the view as shown unwrapped.
            /// </summary>
            private static DataTemplate GetIndividualBareFieldTemplate( IRockField field )
            {
                var fieldLayout = new StackLayout()
                    .AddCssClass( "spacing-4" );

                var view = ( View ) field;
                var header = GetFieldHeader( field );

                view.AddCssClass( "no-fieldstack" );

                fieldLayout.Add( header );
                fieldLayout.Add( view );

                // ensure the individual visibility change to the grouping container as well
                fieldLayout.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );
                view.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                return new DataTemplate( () => fieldLayout );
            }

            /// <summary>
            /// No header and no FieldStack: the field sits in a bordered frame, and its label goes
            /// into the placeholder when the field supports one.
            /// </summary>
            private static DataTemplate GetIndividualBareUnlabeledFieldTemplate( IRockField field )
            {
                var view = ( View ) field;
                view.AddCssClass( "no-fieldstack" );

                UpdatePlaceholder( field );

                var frame = new StyledBorderView { Content = view }
                .AddCssClass( "fieldview-frame" );

                frame.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                return new DataTemplate( () => frame );
            }

            /// <summary>
            /// The header's text and required marker follow the field's Label and IsRequired. If
            /// the field is a View, the header is visible only while the field is visible and the
            /// text is not blank, so a label of "  " hides it.
            /// </summary>
            private static FieldGroupHeader GetFieldHeader( IRockField field )
            {
                var header = new FieldGroupHeader();
                header.SetBinding( FieldGroupHeader.TextProperty, new Binding( nameof( IRockField.Label ), source: field ) );
                header.SetBinding( FieldGroupHeader.IsRequiredProperty, new Binding( nameof( IRockField.IsRequired ), source: field ) );

                if ( field is View view )
                {
                    header.SetBinding( IsVisibleProperty,
                        new MultiBinding
                        {
                            Converter = new AllTrueMultiConverter(),
                            Bindings =
                                {
                                    new Binding( nameof( IsVisible ), source: view ),
                                    new Binding( nameof( FieldGroupHeader.Text ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: header )
                                }
                        }
                    );
                }

                return header;
            }

            /// <summary>
            /// For example, the label "Email" on a required field gives "Email (Required)". A null
            /// label on a required field gives " (Required)", because string concatenation treats
            /// null as empty.
            /// </summary>
            private static void UpdatePlaceholder( IRockField field )
            {
                if ( !( field is IRockPlaceholderField placeholderField ) )
                {
                    return;
                }

                var placeholder = field.Label;
                if ( field.IsRequired )
                {
                    placeholder += " (Required)";
                }

                placeholderField.UpdatePlaceholder( placeholder );
            }
            #endregion Overrides
        }

        /// <summary>
        /// Is attached to an inner stack rather than the FieldContainer, so the container is passed
        /// in through the constructor instead of being taken from OnSelectTemplate's argument.
        /// </summary>
        private class GroupedTemplateSelector : DataTemplateSelector
        {
            #region Properties

            /// <summary>
            /// Gets the container.
            /// </summary>
            /// <value>The container.</value>
            private FieldContainer Container { get; }

            #endregion Properties

            #region Constructors
            public GroupedTemplateSelector( FieldContainer container )
            {
                Container = container;
            }
            #endregion Constructors

            #region Overrides
            protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
            {
                if ( !( item is IRockField field ) )
                {
                    return new DataTemplate( () => new ContentView() );
                }

                var view = ( View ) field;

                // set the horizontal options
                if ( field is IFieldCustomLayout fieldCustomLayout )
                {
                    // Grouped fields use GroupedLayoutOptions, whereas the individual selector
                    // uses IndividualLayoutOptions for the same field.
                    view.HorizontalOptions = fieldCustomLayout.GroupedLayoutOptions;
                }

                var displayType = Container.GetFieldDisplayType( field );
                // For example, with three fields the one at index 2 equals 3 - 1 and gets no
                // divider below it; the other two do.
                var isLast = Container.Fields.IndexOf( field ) == Container.Fields.Count - 1;

                DataTemplate selectedTemplate;
                // Bare and Default share the labeled grouped template, and Unlabeled and
                // BareUnlabeled share the unlabeled one, so the bare flag has no effect inside a
                // group.
                switch ( displayType )
                {
                    case FieldDisplayType.Bare:
                        selectedTemplate = GetGroupedFieldTemplate( field, isLast );
                        break;
                    case FieldDisplayType.BareUnlabeled:
                        selectedTemplate = GetGroupedUnlabeledFieldTemplate( field, isLast );
                        break;
                    case FieldDisplayType.Default:
                        selectedTemplate = GetGroupedFieldTemplate( field, isLast );
                        break;
                    case FieldDisplayType.Unlabeled:
                        selectedTemplate = GetGroupedUnlabeledFieldTemplate( field, isLast );
                        break;
                    default:
                        selectedTemplate = new DataTemplate( () => new ContentView() );
                        break;
                }

                return selectedTemplate;
            }

            /// <summary>
            /// Unlike the other templates, this FormField does not set ShowTitle to false. Every
            /// item except the last gets a one-unit divider below it, with extra vertical margin
            /// only when legacy style mode is off.
            /// </summary>
            private static DataTemplate GetGroupedFieldTemplate( IRockField field, bool isLast )
            {
                var view = ( View ) field;

                var formField = new FormField { Content = view };
                var formFieldLayout = new StackLayout { formField };

                if ( !isLast )
                {
                    var divider = new Divider { HeightRequest = 1 }
                        .AddCssClass( "text-interface-soft" );

                    if ( !IxroVo.Utilities.ApplicationDetails.UseLegacyStyleMode() )
                    {
                        divider.AddCssClass( "my-16" );
                    }

                    formFieldLayout.Add( divider );
                }

                // Binding the whole item to the field's visibility also hides its divider when the
                // field is hidden.
                formFieldLayout.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                return new DataTemplate( () => formFieldLayout );
            }

            /// <summary>
            /// Moves the label into the placeholder, marks the FormField as grouped and hides its
            /// title. A divider with a fixed margin follows every item except the last.
            /// </summary>
            private static DataTemplate GetGroupedUnlabeledFieldTemplate( IRockField field, bool isLast )
            {
                UpdatePlaceholder( field );

                var view = ( View ) field;
                view.AddCssClass( "unlabeled" );

                var formFieldLayout = new StackLayout();
                var formField = new FormField { ShowTitle = false, Content = ( View ) field }
                .AddCssClass( "grouped" );

                formFieldLayout.Add( formField );

                if ( !isLast )
                {
                    var divider = new Divider { HeightRequest = 1 }
                        .AddCssClass( "text-interface-soft" )
                        .AddCssClass( "my-12" );

                    formFieldLayout.Add( divider );
                }

                formFieldLayout.SetBinding( IsVisibleProperty, new Binding( nameof( IsVisible ), source: view ) );

                return new DataTemplate( () => formFieldLayout );
            }

            private static void UpdatePlaceholder( IRockField field )
            {
                if ( !( field is IRockPlaceholderField placeholderField ) )
                {
                    return;
                }

                var placeholder = field.Label;
                if ( field.IsRequired )
                {
                    placeholder += " (Required)";
                }

                placeholderField.UpdatePlaceholder( placeholder );
            }
            #endregion Overrides

        }

        /// <summary>
        /// Configures the grouped layout.
        /// </summary>
        private void ConfigureGroupedLayout()
        {
            // The individual layout's items-source binding and value are removed first; otherwise
            // BindableLayout would keep generating field children into this layout alongside the
            // header and card.
            RemoveBinding( BindableLayout.ItemsSourceProperty );
            BindableLayout.SetItemsSource( this, null );
            Clear();

            this.RemoveCssClass( "spacing-24" );
            this.AddCssClass( "spacing-4" );

            // The header is the first child and the card the second; the fields themselves live
            // only inside the card.
            var fieldGroupHeader = GetFieldGroupHeader();
            Add( fieldGroupHeader );

            var collectionView = new VerticalStackLayout();
            // The card's inner stack is bound to Fields, so later additions to the collection
            // appear inside the card.
            collectionView.SetBinding( BindableLayout.ItemsSourceProperty, new Binding( nameof( Fields ), source: this ) );

            var templateSelector = new GroupedTemplateSelector( this );
            BindableLayout.SetItemTemplateSelector( collectionView, templateSelector );

            var borderView = new StyledBorderView { Content = collectionView }
                .AddCssClass( "form-field-stack" )
                .StyleDefaultCard();

            Add( borderView );
        }

        /// <summary>
        /// Gets the field group header.
        /// </summary>
        /// <returns>FieldGroupHeader.</returns>
        private FieldGroupHeader GetFieldGroupHeader()
        {
            // The header text is the first non-blank value of Title, then the first field's Label,
            // and an empty string if both are blank. For example, Title "" with a first label of
            // "Name" gives "Name".
            var view = new FieldGroupHeader();

            var compositeBinding = new MultiBindable<string>(
                listValues => listValues.FirstOrDefault( a => a.IsNotNullOrWhiteSpace() ) ?? string.Empty,
                new BindingBase[]
                {
                    // The caller's title takes precedence over all others.
                    new Binding( nameof( Title ), source: this ),
                    new Binding( "[0]." + nameof( IRockField.Label ), source: Fields )
                }
            );

            view.SetBinding( FieldGroupHeader.TextProperty, new Binding( nameof( MultiBindable<string>.Value ), source: compositeBinding ) );

            return view;
        }

        /// <summary>
        /// The ways a field can be displayed.
        /// </summary>
        private enum FieldDisplayType
        {
            /// <summary>
            /// GetFieldDisplayType produces these values, and each template selector maps every one
            /// of them to a template.
            /// </summary>
            Default = 0,
            Unlabeled = 1,
            Bare = 2,
            BareUnlabeled = 3
        }
    }
}
