/*
 * Edits a URL field as a TextBox checked by a pattern.
 */
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.UrlLinkFieldType" )]
    [Guid( "C0D0D7E2-C3B0-4004-ABEA-4BBFAD10D5D2" )]
    public class UrlLinkFieldType : FieldType
    {
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // The pattern allows an optional http or https scheme and rejects whitespace. Because
            // every part is optional, an empty value also matches.
            return new TextBox
            {
                ValidationExpression = @"^(http[s]?:\/\/)?[^\s(["" <,>]*\.?[^\s["",><]*$",
                ValidationExpressionMessage = "must be a valid url link."
            };
        }
    }
}
