/*
 * Checks the reference parsing the Bible reader rests on: one list splits into a reference per
 * book, ranges expand to single numbers, text that is no reference throws ArgumentException, and
 * out-of-range numbers throw ArgumentOutOfRangeException.
 */
using org.velvovik.Bible.Common;
using Xunit;

namespace IxroVo.Tests
{
    /// <summary>
    /// The reference rules the Bible reader rests on: the text a person types becomes the reading asked of the Bible API.
    /// </summary>
    public class BibleReferenceTests
    {
        [Fact]
        public void ReferencesParseIntoBookChaptersAndVerses()
        {
            // The semicolon starts a new book, and numbers after it with no colon are chapters, so
            // the second reference holds chapters 2, 4 and 5 and no verses, while "16-18, 20"
            // expands to 16, 17, 18 and 20.
            var references = BibleReference.FromReferences( "John 3:16-18, 20; 1 Kings 2, 4-5" ).ToList();

            Assert.Equal( 2, references.Count );
            Assert.Equal( "John", references[0].Book );
            Assert.Equal( new[] { 16, 17, 18, 20 }, references[0].Verses.ToArray() );
            Assert.Equal( "1 Kings", references[1].Book );
            Assert.Equal( new[] { 2, 4, 5 }, references[1].Chapters.ToArray() );
            Assert.True( references[1].Verses.IsEmpty() );
        }

        [Theory]
        [InlineData( "John 3-4:16" )]
        [InlineData( "John 0:1" )]
        [InlineData( "John 3:201" )]
        public void InvalidReferencesAreRefused( string text )
        {
            Assert.Throws<ArgumentOutOfRangeException>( () => new BibleReference( text ) );
        }

        [Fact]
        public void TextThatIsNoReferenceIsRefused()
        {
            Assert.Throws<ArgumentException>( () => new BibleReference( "text that is no reference" ) );
        }
    }
}
