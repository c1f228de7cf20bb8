using System;

namespace ElveZo.Libraries
    {
        /// <summary>
        /// Read by Definitions.InitializeTypeToTemplateControlMap to map the given type to the
        /// control class it is placed on.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
    public class CorrespondingTypeAttribute : Attribute
    {
        /// <summary>
        /// Typisiert die Ableitungsklasse des zugeordneten Template Controls
        /// </summary>
        public Type Type { get; set; }

        public CorrespondingTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
