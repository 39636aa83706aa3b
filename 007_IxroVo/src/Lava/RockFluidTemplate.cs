using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Fluid;
using Fluid.Ast;
using Rock.Lava.Fluid;

namespace IxroVo.Lava
{
    /// <summary>
    /// Custom Fluid template that will register our custom filters that override
    /// built-in Fluid filters.
    /// </summary>
    public class RockFluidTemplate : IFluidTemplate
    {
        /// <summary>
        /// Custom filters are registered after FluidEngine.Initialize, so these names replace any
        /// built-in filters registered under the same names, such as Date.
        /// </summary>
        static RockFluidTemplate()
        {
            FluidEngine.Initialize();

            TemplateContext.GlobalFilters.AddFilter( "PersonImpersonationToken", RockFilters.PersonImpersonationToken );
            TemplateContext.GlobalFilters.AddFilter( "XamlWrap", RockFilters.XamlWrap );
            TemplateContext.GlobalFilters.AddFilter( "ToOrganizationTime", RockFilters.ToOrganizationTime );
            TemplateContext.GlobalFilters.AddFilter( "Date", RockFilters.Date );
            TemplateContext.GlobalFilters.AddFilter( "CalculateColorPair", RockFilters.CalculateColorPair );
        }

        public static RockFluidTemplate ParseTemplate( string template )
        {
            var fluidTemplate = new RockFluidTemplate();
            if ( !fluidTemplate.TryParse( template, out var errors ) )
            {
                // Only the first parse error is reported.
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
            // Empty lines are stripped by default.
            return TryParse( template, stripEmptyLines: true, out errors );
        }

        public bool TryParse( string template, bool stripEmptyLines, out IEnumerable<string> errors )
        {
            var parserFactory = ParserFactory ?? RockFluidParserFactory.Default;

            var success = parserFactory.CreateParser().TryParse( template, stripEmptyLines, out var result, out errors );

            if ( success )
            {
                Statements = result;
                return true;
            }

            // A failed parse leaves an empty statement list, so rendering outputs nothing.
            Statements = new List<Statement>();

            return false;
        }

        public async ValueTask RenderAsync( TextWriter writer, TextEncoder encoder, TemplateContext context )
        {
            // Included and nested templates use the same parser factory, so they get the same
            // custom tags.
            context.ParserFactory = ParserFactory ?? RockFluidParserFactory.Default;
            context.TemplateFactory = () => new RockFluidTemplate()
            {
                ParserFactory = ParserFactory
            };

            foreach ( var statement in Statements )
            {
                await statement.WriteToAsync( writer, encoder, context );
            }
        }

        public IFluidParserFactory ParserFactory { get; set; }

        public List<Statement> Statements { get; set; } = new List<Statement>();
    }
}
