/*
 * Checks a comma-separated rule string against the current person and returns the verdict of the
 * first rule that applies. It denies when the string is blank or when no rule applies.
 */
using IxroVo.Models;

namespace IxroVo.Security
{
	public static class Authorization
	{
		public static bool IsAuthorized( string authorizationRules )
		{
			var currentPerson = AppState.Current.CurrentPerson;

			if ( authorizationRules.IsNullOrWhiteSpace() )
			{
				return false;
			}

			// Each rule is type:id:action, where action "A" allows and any other value denies. For
			// example, "G:<guid>:D,S:AllUsers:A" denies members of that group and allows everyone
			// else.
			var rules = authorizationRules.Split( ',' ).Select( a => a.Trim() );

			foreach ( var rule in rules )
			{
				var parts = rule.Split( ':' );
				// Rules with fewer than three parts are skipped; any parts after the third are
				// ignored.
				if ( parts.Length < 3 )
				{
					continue;
				}

				var ruleTargetType = parts[0];
				var ruleTargetId = parts[1];
				var ruleSourceAction = parts[2];
				var ruleIsAllow = ruleSourceAction == "A";

				if ( ruleTargetType == "S" )
				{
					// Enum.TryParse is case-sensitive here, so an id that does not exactly match a
					// SpecialRole name or number makes the rule skipped.
					if ( !Enum.TryParse( ruleTargetId, out SpecialRole specialRole ) )
					{
						continue;
					}

					if ( specialRole == SpecialRole.AllUsers )
					{
						return ruleIsAllow;
					}

					if ( specialRole == SpecialRole.AllAuthenticatedUsers && currentPerson != null )
					{
						return ruleIsAllow;
					}

					if ( specialRole == SpecialRole.AllUnAuthenticatedUsers && currentPerson == null )
					{
						return ruleIsAllow;
					}
				}
				else if ( ruleTargetType == "G" && currentPerson != null )
				{
					// Group rules apply only to a signed-in person; for anonymous users the
					// else-if is never entered.
					var groupGuid = ruleTargetId.AsGuidOrNull();
					if ( groupGuid.HasValue && currentPerson.SecurityGroupGuids.Contains( groupGuid.Value ) )
					{
						return ruleIsAllow;
					}
				}
			}

			// Falls through to deny when no rule matched.
			return false;
		}
	}
}
