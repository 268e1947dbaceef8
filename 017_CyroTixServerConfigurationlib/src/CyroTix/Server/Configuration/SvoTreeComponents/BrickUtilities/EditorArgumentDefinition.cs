/*
 * Describes one editor argument in serializable form, storing its type as a name string and
 * copying itself through Clone.
 */
using System;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities
{
    [Serializable]
    public class EditorArgumentDefinition : ICloneable
    {
        /// <summary>
        /// Resolves TypeName with Type.GetType, which returns null when the type cannot be found
        /// and throws when TypeName is null.
        /// </summary>
        public Type GetArgumentType()
        {
            return Type.GetType(TypeName);
        }

        /// <summary>
        /// Stores the assembly-qualified name so GetArgumentType can resolve types from other
        /// assemblies.
        /// </summary>
        public void SetArgumentType(Type type)
        {
            TypeName = type.AssemblyQualifiedName;
        }

        public string TypeName { get; set; }

        public string Name { get; set; }

        public string Tooltip { get; set; }

        public bool IsOptional { get; set; }

        public string DefaultArgumentBrick { get; set; }

        public RuleArgNames DefaultContextSourceId { get; set; }

        public object DefaultContextSourceFallbackValue { get; set; }

        /// <summary>
        /// Copies each property in turn. The fallback value object is shared between original and
        /// copy, not duplicated.
        /// </summary>
        public object Clone()
        {
            return new EditorArgumentDefinition
            {
                DefaultContextSourceId = DefaultContextSourceId,
                DefaultContextSourceFallbackValue = DefaultContextSourceFallbackValue,
                DefaultArgumentBrick = DefaultArgumentBrick,
                IsOptional = IsOptional,
                Name = Name,
                TypeName = TypeName,
                Tooltip = Tooltip
            };
        }
    }
}
