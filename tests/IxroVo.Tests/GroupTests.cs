/*
 * UI tests for the group blocks: finder, group view, registration, member list, member view and
 * edit, and family members. Pages take the group or member GUID as a query parameter, and tests
 * that need a particular person call SignInAs first. Tests that change server data confirm the
 * change by opening a different page afterwards, such as the group's member count after
 * registering or the member list after a removal.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// The group blocks: finder, registration, member list, member edit, family members, group and member views.
    /// </summary>
    [Collection( "App" )]
    public class GroupTests
    {
        private const string FinderPage = "33172c14-48f9-440b-9ab5-dc8f936715c9";

        private const string GroupPage = "ba584c8d-f0d7-43cf-a61a-aec31710db63";

        private const string RegistrationPage = "ec30801a-e051-4f7f-a68b-8a2ee2249b2d";

        private const string MembersPage = "e3b41f93-cf41-4396-9953-f62e3c51e4d5";

        private const string MemberPage = "98ac4354-810c-4842-b764-243528b311ac";

        private const string MemberEditPage = "e861d4ad-a507-4850-b50f-bb2681652218";

        private const string BibleStudy = "d9c02be1-123e-47b7-a715-b183ef794175";

        private const string MensPrayer = "1cdfb019-ec9a-46f0-8182-f3361821d89f";

        private const string YoungFamilies = "503e9158-a596-4bfe-bc15-e80961cc6eed";

        private readonly AppFixture _app;

        public GroupTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void FinderListsTheGroupsOfTheChosenDay()
        {
            var screen = _app.Open( FinderPage );

            // The finder can open on earlier results with its form hidden; the empty-label button
            // shows the form again.
            if ( !screen.Contains( "[ Search ]" ) )
            {
                _app.Tap( "[  ]" );
            }

            _app.Select( "Day of Week", "Thursday" );
            // Only the Thursday group may appear in the results.
            screen = _app.Tap( "[ Search ]" );

            Assert.Contains( "Thursday Men's Prayer", screen );
            Assert.DoesNotContain( "Tuesday Bible Study", screen );
        }

        [Fact]
        public void GroupViewShowsTheGroup()
        {
            var screen = _app.Open( $"{GroupPage}?GroupGuid={MensPrayer}" );

            Assert.Contains( "Meets: Thursday 6:30 AM at North Campus", screen );
            Assert.Contains( "Leaders: Paul Otieno", screen );
        }

        [Fact]
        public void RegistrationAddsThePersonAndChosenFamily()
        {
            _app.SignInAs( "anna" );
            _app.Open( $"{RegistrationPage}?GroupGuid={YoungFamilies}" );
            // Tapping a family member's name adds them to the registration alongside the signed-in
            // person.
            _app.Tap( "Lily Berg" );

            var screen = _app.Tap( "[ Register ]" );

            // "2 registered" counts the signed-in person plus the one family member tapped.
            Assert.Contains( "Thank you, Anna Berg: 2 registered for Young Families.", screen );
            // The trailing comma stops "Members: 3" from matching a larger count such as 30.
            Assert.Contains( "Members: 3,", _app.Open( $"{GroupPage}?GroupGuid={YoungFamilies}" ) );
        }

        [Fact]
        public void RegistrationCatchesAMissingEmailAndTooManyPeople()
        {
            _app.SignInAs( "anna" );
            _app.Open( $"{RegistrationPage}?GroupGuid={MensPrayer}" );
            // An empty Email must stop the registration before any spot is checked.
            _app.Type( "Email", string.Empty );

            Assert.Contains( "Email is required.", _app.Tap( "[ Register ]" ) );

            _app.Type( "Email", "anna@example.org" );
            _app.Tap( "Lily Berg" );

            // Two people are asked for while the group reports one spot, so the registration is
            // refused.
            Assert.Contains( "There are only 1 spots available", _app.Tap( "[ Register ]" ) );
        }

        [Fact]
        public void MemberListAppliesTheFilters()
        {
            _app.SignInAs( "paul" );
            var screen = _app.Open( $"{MembersPage}?GroupGuid={BibleStudy}" );

            Assert.Contains( "Ruth Okafor", screen );
            Assert.DoesNotContain( "Erik Berg", screen );

            // The filter sheet must leave out an "Unknown" choice and offer the absence filter.
            var filters = _app.Tap( "[  ]" );

            Assert.DoesNotContain( "Unknown", filters );
            Assert.Contains( "Absent in the Last 4 Weeks", filters );

            _app.Tap( "Include Inactive" );
            _app.Tap( "Male" );
            // With inactive members included and only males shown, the list gains both males and
            // drops the female member seen before.
            screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "Paul Otieno", screen );
            Assert.Contains( "Erik Berg", screen );
            Assert.DoesNotContain( "Ruth Okafor", screen );
        }

        [Fact]
        public void MemberViewShowsTheMember()
        {
            _app.SignInAs( "paul" );
            var screen = _app.Open( $"{MemberPage}?GroupMemberGuid=131496da-5196-4e11-8b92-46c9b6996179" );

            Assert.Contains( "Member in Tuesday Bible Study (Active)", screen );
            Assert.Contains( "Note: Brings snacks.", screen );
        }

        [Fact]
        public void MemberEditSavesAndRemovesTheMember()
        {
            _app.SignInAs( "paul" );
            _app.Open( $"{MemberPage}?GroupMemberGuid=b29d460e-fb8f-4bbd-92a4-b619b7f24345" );
            _app.Tap( "[ Edit ]" );
            _app.Select( "Role", "Leader" );
            _app.Type( "Note", "Brings coffee." );

            // Saving returns to the member view, which must show the new role and note.
            var screen = _app.Tap( "[ Save ]" );

            Assert.Contains( "Leader in Greeters (Active)", screen );
            Assert.Contains( "Note: Brings coffee.", screen );

            _app.Tap( "[ Edit ]" );
            _app.Tap( "[ Delete ]" );
            // The delete is confirmed with Yes; the group's member list opened afterwards must no
            // longer show this member.
            _app.Tap( "[ Yes ]" );

            Assert.DoesNotContain( "Erik Berg", _app.Open( $"{MembersPage}?GroupGuid=fe81680c-1fb5-4e45-8fc9-5a3255ca6b94" ) );
        }

        [Fact]
        public void MemberEditCatchesAMissingRequiredAttribute()
        {
            _app.SignInAs( "paul" );
            _app.Open( $"{MemberEditPage}?GroupMemberGuid=131496da-5196-4e11-8b92-46c9b6996179" );
            // Clearing the required attribute must block the save with its message.
            _app.Type( "Emergency Contact", string.Empty );

            Assert.Contains( "Emergency Contact is required.", _app.Tap( "[ Save ]" ) );
        }

        [Fact]
        public void FamilyMembersListsThePersonsFamily()
        {
            _app.SignInAs( "anna" );
            // The page gets no query parameter, so the family shown is that of the person signed
            // in.
            var screen = _app.Open( "48ebab97-14a4-45fc-b11f-dc2980890ef3" );

            Assert.Contains( "Berg Family", screen );
            Assert.Contains( "Erik Berg (Adult)", screen );
            Assert.Contains( "Lily Berg (Child)", screen );
        }
    }
}
