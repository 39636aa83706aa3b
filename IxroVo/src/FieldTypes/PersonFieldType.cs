/*
 * Edits a person field with a PersonPicker. The selection is stored as a JSON list item whose text
 * is the person's full name and whose value is the primary alias Guid. Restoring a value rebuilds
 * the picker's search result from that JSON, including an avatar URL built from the app's base
 * URL.
 */
using System.Linq;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.PersonFieldType" )]
    [Guid( "E4EAB7B2-0B76-429B-AFE4-AD86D7428C70" )]
    public class PersonFieldType : FieldType
    {
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            return new PersonPicker();
        }

        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( !( field is PersonPicker picker ) )
            {
                return null;
            }

            var personAliasResult = picker.SelectedPerson;

            // No selection stores null, not an empty JSON object.
            if ( personAliasResult == null)
            {
                return null;
            }

            return new Rock.Common.Mobile.ViewModel.ListItemViewModel {
                Text = personAliasResult.FullName,
                Value = personAliasResult.PrimaryAliasGuid.ToString()
            }.ToJson();
        }

        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( !( field is PersonPicker picker ) )
            {
                return;
            }

            // Parse the selected person from the JSON value.
            var listItemBag = value.FromJsonOrNull<Rock.Common.Mobile.ViewModel.ListItemViewModel>();

            // If no person was selected, just return.
            if ( listItemBag == null )
            {
                return;
            }

            // The Value is parsed as the alias Guid and used both for the picker and in the avatar
            // query. Trimming '/' from the base URL leaves exactly one slash before GetAvatar.ashx
            // whether or not the base URL ends with one.
            var aliasGuid = listItemBag.Value.AsGuid();

            // Build the full avatar URL from the server URL.
            var avatarUrl = $"{AppState.Current.BaseUrl.TrimEnd('/')}/GetAvatar.ashx?PersonAliasGuid={aliasGuid}";

            // Now convert it to what a PersonPicker wants to see.
            picker.SelectedPerson = new PersonPicker.PersonSearchResult
            {
                FullName = listItemBag.Text,
                PrimaryAliasGuid = aliasGuid,
                AvatarUrl = avatarUrl
            };
        }
    }
}
