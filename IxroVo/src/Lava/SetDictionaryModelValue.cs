using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Fluid;
using Fluid.Ast;
using Fluid.Values;
using Rock.Lava.Fluid;
using IxroVo.Utilities.Dynamic;

namespace IxroVo.Lava
{
    /// <summary>
    /// Custom Fluid tag that will allow a dynamic model value to be set.
    /// </summary>
    /// <remarks>
    /// Fluid has a limitation that it cannot assign values inside a partial template.
    /// https://github.com/sebastienros/fluid/issues/348
    /// </remarks>
    public class SetDictionaryModelValue
    {
        /// <summary>
        /// Shared dictionary that the tag writes into, so values set in a partial remain visible
        /// after it.
        /// </summary>
        private readonly DictionaryModel _userValues;

        public SetDictionaryModelValue( DictionaryModel userValues )
        {
            _userValues = userValues;
        }

        public async ValueTask<Completion> WriteToAsync( TextWriter writer, TextEncoder encoder, TemplateContext context, IReadOnlyList<FilterArgument> arguments )
        {
            // Expects a key and then a value. Any further arguments are ignored.
            if ( arguments.Count < 2 )
            {
                throw new Exception( "Not enough arguments provided to setuservalue tag" );
            }

            var keyExpression = arguments[0].Expression;
            var valueExpression = arguments[1].Expression;

            var key = ( await keyExpression.EvaluateAsync( context ) ).ToStringValue();
            // Converted to a plain .NET object so the stored value is not tied to Fluid. An
            // existing key is overwritten.
            object value = ( await valueExpression.EvaluateAsync( context ) ).ToRealObjectValue();

            _userValues.AddOrReplace( key, value );

            return Completion.Normal;
        }
    }
}
