namespace IxroVo.Tests
{
    /// <summary>
    /// Check-in: the CheckIn block's session through its screens, the family's new member and the rooms' capacity.
    /// </summary>
    [Collection( "App" )]
    public class CheckInTests
    {
        private const string CheckInPage = "c658f818-51f2-423f-85c0-272729b7a12d";

        private const string IndividualCheckInPage = "4d1f6b0e-2c8a-4f57-9e3b-7a5c0d9e8b21";

        private readonly AppFixture _app;

        public CheckInTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void CheckInChecksTheChildrenIn()
        {
            _app.SignInAs( "anna" );
            _app.Open( CheckInPage );
            _app.Tap( "[ Check-in 3 people ]" );
            _app.Tap( "Sunday 9:00 AM" );

            Assert.Contains( "Select the ability level for Noah", _app.Tap( "[ Next ]" ) );

            var screen = _app.Tap( "[ Walker ]" );

            Assert.Contains( "Lena Berg: Preschool, Room 102, Sunday 9:00 AM", screen );
            Assert.Contains( "Noah Berg: Nursery: Walkers, Toddler Room, Sunday 9:00 AM", screen );
            Assert.Contains( "Maja Berg: Elementary, Room 201, Sunday 9:00 AM", screen );
        }

        [Fact]
        public void CheckInAsksTheAbilityLevelWhenALaterTimeIsChosen()
        {
            _app.SignInAs( "anna" );
            _app.Open( CheckInPage );
            _app.Tap( "Maja Berg" );
            _app.Tap( "[ Check-in 2 people ]" );
            _app.Tap( "Sunday 11:00 AM" );

            // Only the later of the two times is chosen; Noah, after Lena, is still asked his ability level.
            Assert.Contains( "Select the ability level for Noah", _app.Tap( "[ Next ]" ) );
            Assert.Contains( "Noah Berg: Nursery: Walkers, Toddler Room, Sunday 11:00 AM", _app.Tap( "[ Walker ]" ) );
        }

        [Fact]
        public void SelfCheckInChoosesTheSignedInPerson()
        {
            _app.SignInAs( "anna" );

            // Anna is chosen without asking, so the times come first.
            Assert.Contains( "Select your preferred check-in times", _app.Open( CheckInPage + "?SelfCheckIn=true" ) );
        }

        [Fact]
        public void CheckInOffersOnlyLocationsWithRoomLeft()
        {
            _app.SignInAs( "anna" );
            _app.Open( CheckInPage );
            Array.ForEach( new[] { "Lena Berg", "Noah Berg", "Maja Berg", "Anna Berg", "Erik Berg" }, p => _app.Tap( p ) );
            _app.Tap( "[ Check-in 2 people ]" );
            _app.Tap( "Sunday 11:00 AM" );
            _app.Tap( "[ Next ]" );
            Array.ForEach( new[] { "[ Adults ]", "[ Greeting Team ]", "[ Side Entrance ]", "[ Adults ]", "[ Greeting Team ]" }, b => _app.Tap( b ) );

            Assert.Contains( "Erik Berg: Greeting Team, Side Entrance, Sunday 11:00 AM", _app.Tap( "[ Side Entrance ]" ) );

            // Paul's family is Paul alone, so he is chosen without asking.
            _app.SignInAs( "paul" );
            _app.Open( CheckInPage );
            _app.Tap( "Sunday 11:00 AM" );
            _app.Tap( "[ Next ]" );
            _app.Tap( "[ Adults ]" );

            // The side entrance holds two, so the main entrance is the only place left.
            Assert.Contains( "Otieno: Greeting Team, Main Entrance, Sunday 11:00 AM", _app.Tap( "[ Greeting Team ]" ) );
        }

        [Fact]
        public void CheckInWithNobodyChosenStaysOnThePeople()
        {
            _app.SignInAs( "anna" );
            _app.Open( CheckInPage );
            Array.ForEach( new[] { "Lena Berg", "Noah Berg", "Maja Berg" }, p => _app.Tap( p ) );

            Assert.Contains( "Select the individuals to check-in", _app.Tap( "[ Select an individual to check-in ]" ) );
        }

        [Fact]
        public void IndividualCheckInChecksTheTappedPersonIn()
        {
            _app.SignInAs( "anna" );
            _app.Open( IndividualCheckInPage );

            // Tapping a person starts their check-in alone; then come area, group, location and time.
            Array.ForEach( new[] { "Erik Berg", "[ Adults ]", "[ Greeting Team ]", "[ Main Entrance ]" }, b => _app.Tap( b ) );
            Assert.Contains( "Select the times you would like to check Erik into", _app.Tap( "Sunday 9:00 AM" ) );

            var screen = _app.Tap( "[ Next ]" );

            Assert.Contains( "Thanks for serving!", screen );
            Assert.Contains( "Erik Berg: Greeting Team, Main Entrance, Sunday 9:00 AM", screen );
        }

        [Fact]
        public void AddPersonAddsAFamilyMember()
        {
            _app.SignInAs( "anna" );
            _app.Open( CheckInPage );
            _app.Tap( "[  ]" );
            _app.Tap( "[ Immediate Family ]" );
            _app.TypeInto( "First Name", "Oskar" );
            _app.TypeInto( "Last Name", "Berg" );
            _app.Select( "Demographics", "Male" );
            _app.TypeInto( "date:", "1990-03-04" );

            // Not chosen: an adult is not checked in by default.
            Assert.Matches( "icon: circle / .*Oskar Berg", _app.Tap( "[ Done ]" ) );
        }
    }
}
