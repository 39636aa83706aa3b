using System;

namespace IxroVo.Lava
{
    /// <summary>
    /// Marks classes that are of the specified Type or derive from that type
    /// as being Lava safe.
    /// </summary>
    [AttributeUsage( AttributeTargets.Assembly, AllowMultiple = true)]
    public class LavaTypeSafeAttribute : Attribute
    {
        /// <summary>
        /// Any class assignable to this type is treated as if it carried [LavaSafe(true)].
        /// </summary>
        public Type Type { get; }

        public LavaTypeSafeAttribute( Type type )
        {
            Type = type;
        }
    }
}
