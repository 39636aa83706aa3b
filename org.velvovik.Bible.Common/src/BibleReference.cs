using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace org.velvovik.Bible.Common
{
    /// <summary>
    /// Represents a reference to a Bible chapter and/or verse(s).
    /// </summary>
    public class BibleReference
    {
        #region Constructors

        /// <summary>
        /// Parses a textual verse references.
        /// </summary>
        /// <param name="reference">The text of the reference to parse.</param>
        public BibleReference(string reference) : this(VerseReferenceRegex.Match(reference))
        {
        }

        /// <summary>
        /// Returns a collection of verse references from the string specified, if possible.
        /// </summary>
        /// <param name="references">The multiple references to parse.</param>
        public static IEnumerable<BibleReference> FromReferences(string references)
        {
            // Each match becomes its own reference, so text like "John 3:16; Romans 8:28" yields
            // two; text with no match yields an empty sequence.
            var matches = VerseReferenceRegex.Matches( references );
            foreach (Match match in matches)
            {
                // The constructor validates as it goes, so an invalid reference throws during
                // enumeration, not when this method is called.
                yield return new BibleReference( match );
            }
        }

        private BibleReference(Match reference)
        {
            if (!reference.Success)
            {
                throw new ArgumentException( "The text is not a recognised reference.", "reference" );
            }

            // Group 1 is the book, group 2 the chapter list and group 3 the optional verse list
            // after the colon.
            Book = reference.Groups[1].Value;
            Chapters = new NonLinearRange( reference.Groups[2].Value );
            if (reference.Groups[3].Success)
            {
                Verses = new NonLinearRange( reference.Groups[3].Value );
            }
            else
            {
                // With no colon part, Verses is empty rather than null, so callers can test it
                // with IsEmpty().
                Verses = NonLinearRange.Empty;
            }

            // Verses only make sense inside a single chapter: "John 3:16" is accepted, while "John
            // 3-4:16" throws.
            if (!Chapters.IsSingleValue() && !Verses.IsEmpty())
            {
                throw new ArgumentOutOfRangeException( "reference", "Verses cannot be specified if multiple chapters are provided." );
            }

            // Both bounds are inclusive, so 1 and 200 pass and 0 or 201 fail.
            if (!Chapters.ValidateMinMaxRange( 1, 200 ))
            {
                throw new ArgumentOutOfRangeException( "reference", "Chapter number not within acceptable range." );
            }

            // An empty verse range has no ranges to check and always passes.
            if (!Verses.ValidateMinMaxRange( 1, 200 ))
            {
                throw new ArgumentOutOfRangeException( "reference", "Verse number not within acceptable range." );
            }
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// A regular expression used to parse the strings and return a reference object.
        /// </summary>
        public static readonly Regex VerseReferenceRegex =
            new Regex(@"((?:\d+ )?(?:[A-Z][A-Za-z\. ]+)) ([0-9]+(?:\s*[\-,]\s*[0-9]+)*)(?:\:([0-9]+(?:\s*[\-,]\s*[0-9]+)*))?");

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a canonical string version of the reference.
        /// </summary>
        /// <returns>A string representing the verse(s).</returns>
        public override string ToString()
        {
            string result = $"{Book} {Chapters}";
            // Mirrors the constructor rule, so verses are printed only when the reference names a
            // single chapter.
            if (Chapters.IsSingleValue() && !Verses.IsEmpty())
            {
                result += $":{Verses}";
            }

            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The name of the book in the references.
        /// </summary>
        public string Book { get; }

        /// <summary>
        /// The nonlinear collection of chapters.
        /// </summary>
        public NonLinearRange Chapters { get; }

        /// <summary>
        /// The nonlinear collection of verses.
        /// </summary>
        public NonLinearRange Verses { get; }

        #endregion
    }
}
