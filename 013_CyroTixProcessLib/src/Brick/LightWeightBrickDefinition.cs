/*
 * Wraps an API function definition and builds its full brick definition through
 * BrickDefinitionFactory.CreateDefinition only on the first Definition read. InternName comes
 * straight from the function without building anything.
 */
using System.Diagnostics;
using ZalroNor.APIDefinition;

namespace CyroTix.Process.Lib.Brick
{
    [DebuggerDisplay("LightWeightBrickDefinition: {InternName}")]
    public class LightWeightBrickDefinition : ILightWeightBrickDefintion
    {
        private readonly IApiFunctionDefinition _innerDef;
        private IBrickDefinition _brickDef;

        /// <summary>
        /// Static, so one lock serializes first builds across all instances.
        /// </summary>
        private static readonly object Lock = new object();

        public LightWeightBrickDefinition(IApiFunctionDefinition apiDef)
        {
            _innerDef = apiDef;
        }

        public string InternName => _innerDef.InternName;

        /// <summary>
        /// Get full brick definition
        /// Will be created if not yet created
        /// </summary>
        public IBrickDefinition Definition {
            get {
                lock (Lock)
                {
                    // Later reads return the stored definition, so every caller shares one
                    // instance.
                    if (_brickDef != null)
                    {
                        return _brickDef;
                    }
                    _brickDef = BrickDefinitionFactory.CreateDefinition(_innerDef);
                    return _brickDef;
                }
            }
        }
    }
}
