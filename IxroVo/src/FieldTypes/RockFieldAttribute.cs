/*
 * Tags a field type class with a field type name, stored unchanged in RockFieldType.
 */
using System;

namespace IxroVo.FieldTypes
{
    [AttributeUsage( AttributeTargets.Class )]
    public class RockFieldAttribute : Attribute
    {
        public string RockFieldType { get; set; }

        public RockFieldAttribute( string rockFieldType )
        {
            this.RockFieldType = rockFieldType;
        }
    }
}
