/*
 * Marks a class with a list of KonfigurationsModus values, collected from the constructor
 * arguments into a settable Modi list.
 */
using System;
using System.Collections.Generic;

namespace ElveZo.Libraries
{
    [AttributeUsage(AttributeTargets.Class)]
    public class KonfigurationsModusAttribute : Attribute
    {
        public List<KonfigurationsModus> Modi { get; set; } = new List<KonfigurationsModus>();

        public KonfigurationsModusAttribute(params KonfigurationsModus[] modi)
        {
            Modi.AddRange(modi);
        }
    }
}
