/*
 * Parameter attribute whose only setting marks the parameter as optional.
 */
using System;

namespace Galmeria.Phoenix.Composition
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class InstanceAttribute : Attribute
    {
        public bool IsOptional { get; set; }
    }
}
