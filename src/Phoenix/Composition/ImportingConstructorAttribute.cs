/*
 * Marker attribute for constructors only; it carries no data.
 */
using System;

namespace Galmeria.Phoenix.Composition
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class ImportingConstructorAttribute : Attribute
    {
    }
}
