/*
 * Class attribute naming the contract type a class is exported as, with an optional flag marking
 * the export as a singleton.
 */
using System;

namespace Galmeria.Phoenix.Composition
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(Type contractType)
        {
            this.ContractType = contractType;
        }

        public Type ContractType { get; }

        public bool IsSingleton { get; set; }
    }
}
