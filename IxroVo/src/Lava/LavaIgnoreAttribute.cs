using System;

namespace IxroVo.Lava
{
    /// <summary>
    /// Marks a property to be ignored when a class has Lava support.
    /// </summary>
    [AttributeUsage( AttributeTargets.Property )]
    public class LavaIgnoreAttribute : Attribute
    {
    }
}
