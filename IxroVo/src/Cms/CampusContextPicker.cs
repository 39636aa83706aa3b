/*
 * Keeps the stored "Campus" local context and a campus picker in step. On construction the picker
 * is seeded from the stored context, or failing that from the current person's campus, which is
 * then stored. After that, each change to the picker's selected Guid is written back through
 * SaveCampusContext, which updates, creates or deletes the stored record.
 */
using System;
using System.ComponentModel;

using Microsoft.Maui.Controls;

using IxroVo.Models;

namespace IxroVo.Cms
{
    /// <summary>
    /// A campus picker specifically built is it should only handle and manage an
    /// application campus context.
    /// </summary>
    public class CampusContextPicker : ContentView
    {
        /// <summary>
        /// Created once in the constructor and used as this view's content; its selection is what
        /// gets persisted.
        /// </summary>
        private readonly CampusPicker _campusPicker;

        /// <summary>
        /// Initializes a new instance of the <see cref="CampusContextPicker" /> class.
        /// </summary>
        public CampusContextPicker()
        {
            var campusContext = LocalContextService.GetByName( "Campus" );

            _campusPicker = new CampusPicker();

            // A stored context takes precedence over the person's campus, so an earlier choice is
            // kept even if the person's campus differs.
            if ( campusContext != null )
            {
                _campusPicker.SelectedValue = campusContext.Guid.ToString();
            }
            else if ( AppState.Current.CurrentPerson.IsNotNull() )
            {
                if ( AppState.Current.CurrentPerson.CampusGuid.HasValue )
                {
                    _campusPicker.SelectedValue = AppState.Current.CurrentPerson.CampusGuid.ToString();
                    // Saved explicitly because the PropertyChanged handler is attached only
                    // afterwards, so this assignment does not trigger a save.
                    SaveCampusContext( AppState.Current.CurrentPerson.CampusGuid );
                }
            }

            _campusPicker.PropertyChanged += CampusPicker_PropertyChanged;

            Content = _campusPicker;
        }

        private void CampusPicker_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Only a change of the selected Guid is persisted; other property changes are ignored.
            if ( e.PropertyName == nameof( CampusPicker.SelectedValueAsGuid ) )
            {
                SaveCampusContext( _campusPicker.SelectedValueAsGuid );
            }
        }

        private void SaveCampusContext( Guid? campusGuid )
        {
            var campusContext = LocalContextService.GetByName( "Campus" );

            // Writes only when the Guid differs, so reselecting the same campus causes no save.
            if ( campusContext != null && campusGuid.HasValue && campusContext.Guid != campusGuid.Value )
            {
                campusContext.Guid = campusGuid.Value;
                LocalContextService.Save( campusContext );
            }
            else if ( campusContext == null && campusGuid.HasValue )
            {
                campusContext = new LocalContext
                {
                    Name = "Campus",
                    Guid = campusGuid.Value
                };

                LocalContextService.Save( campusContext );
            }
            else if ( campusContext != null && !campusGuid.HasValue )
            {
                // A null Guid deletes the stored context rather than saving an empty one.
                LocalContextService.Delete( campusContext );
            }
        }
    }
}
