/*
 * Declares scriptlet properties with a static XML serializer whose extra known types are looked up
 * by assembly-qualified name from cyrotix.process.ui. Both CreatePropertiesString and
 * CreateProperties return null for any input.
 */
using System;
using CyroTix.Framework;
using CyroTix.Framework.Serialization;
using System.Xml.Serialization;

using CyroTix.Multilang;

namespace CyroTix.Process.Lib.Packages
{
    public class ScriptletProperties
    {
        /// <summary>
        /// Type.GetType resolves each payload type once, when the class is initialized, and yields
        /// null for any name it cannot resolve.
        /// </summary>
        private static readonly XmlSerializer _xmlSerializer = XmlSerializerCache.GetSerializer(typeof(ScriptletProperties), new[] {
            Type.GetType("CyroTix.Process.UI.Payload.ViewPositionFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.ViewSizePayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.LambdaCommentFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.RegionFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.MinimizedFunctionPayload, cyrotix.process.ui") });

        public static string CreatePropertiesString(ScriptletProperties props)
        {
          return null;
        }

        public static ScriptletProperties CreateProperties(string content)
        {
          return null;
        }
    }
}
