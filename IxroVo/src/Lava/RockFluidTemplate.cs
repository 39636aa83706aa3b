/*
 * Parses Lava text with the Rock Fluid parser and renders the parsed statements. The static
 * constructor registers the custom filters on Fluid's default options once, before any instance is
 * created. Parsing can strip tag-only lines, then stores the parsed statements. RenderAsync writes
 * those statements in order with the caller's context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Fluid;
using Fluid.Ast;
using Fluid.Parser;
using Rock.Lava.Fluid;

namespace IxroVo.Lava
{
    /// <summary>
    /// Custom Fluid template that will register our custom filters that override
    /// built-in Fluid filters.
    /// </summary>
    public class RockFluidTemplate : IFluidTemplate
    {
        static RockFluidTemplate()
        {
            FluidEngine.Initialize();

            TemplateOptions.Default.Filters.AddFilter( "PersonImpersonationToken", ( i, a, c ) => RockFilters.PersonImpersonationToken( i, a, c ) );
            TemplateOptions.Default.Filters.AddFilter( "XamlWrap", ( i, a, c ) => RockFilters.XamlWrap( i, a, c ) );
            TemplateOptions.Default.Filters.AddFilter( "ToOrganizationTime", ( i, a, c ) => RockFilters.ToOrganizationTime( i, a, c ) );
            TemplateOptions.Default.Filters.AddFilter( "Date", ( i, a, c ) => RockFilters.Date( i, a, c ) );
            TemplateOptions.Default.Filters.AddFilter( "CalculateColorPair", ( i, a, c ) => RockFilters.CalculateColorPair( i, a, c ) );
        }

        public static RockFluidTemplate ParseTemplate( string template )
        {
            var fluidTemplate = new RockFluidTemplate();
            // Throws ParseException with the first error text, or an empty message if the parser
            // gave none.
            if ( !fluidTemplate.TryParse( template, out var errors ) )
            {
                throw new ParseException( errors.FirstOrDefault() ?? "" );
            }

            return fluidTemplate;
        }

        public void Parse( string template )
        {
            if ( !TryParse( template, out var errors ) )
            {
                throw new ParseException( errors.FirstOrDefault() ?? "" );
            }
        }

        public bool TryParse( string template )
        {
            return TryParse( template, out _ );
        }

        public bool TryParse( string template, out IEnumerable<string> errors )
        {
            return TryParse( template, stripEmptyLines: true, out errors );
        }

        public bool TryParse( string template, bool stripEmptyLines, out IEnumerable<string> errors )
        {
            // A parser assigned through ParserFactory takes precedence; otherwise the shared
            // default, which carries the setappvalue tag, is used.
            var parserFactory = ParserFactory ?? RockFluidParserFactory.Default;

            // Fluid 2 has no stripEmptyLines: a line holding only tags loses its indent and line break.
            if ( stripEmptyLines )
            {
                // Example: "  {% if x %}\n" becomes "{% if x %}". Only lines holding nothing but
                // one or more tags on one line are changed; lines with text, or tags that span
                // lines, keep their whitespace.
                template = Regex.Replace( template, @"^[ \t]*((?:\{%.*?%\}[ \t]*)+)\r?\n", "$1", RegexOptions.Multiline );
            }

            var success = parserFactory.TryParse( template, out var result, out var error );
            errors = new[] { error };

            if ( success )
            {
                Statements = ( ( FluidTemplate ) result ).Statements.ToList();
                return true;
            }

            // A failed parse leaves an empty statement list, so RenderAsync then writes nothing.
            Statements = new List<Statement>();

            return false;
        }

        public async ValueTask RenderAsync( TextWriter writer, TextEncoder encoder, TemplateContext context )
        {
            // Included templates are parsed by the parser that parsed the include, so they get the
            // same custom tags.
            foreach ( var statement in Statements )
            {
                // Each statement is awaited before the next, so output keeps template order.
                await statement.WriteToAsync( writer, encoder, context );
            }
        }

        /// <summary>
        /// Null by default, which selects RockFluidParserFactory.Default at parse time.
        /// </summary>
        public FluidParser ParserFactory { get; set; }

        public List<Statement> Statements { get; set; } = new List<Statement>();
    }
}
