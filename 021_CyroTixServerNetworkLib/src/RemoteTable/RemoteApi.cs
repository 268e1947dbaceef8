using System;
using System.Reflection;

namespace CyroTix.Server.Network.Lib.RemoteTable
{
    [System.Diagnostics.DebuggerDisplay("RemoteApi: {TypeName}")]
    public struct RemoteApi
    {
        #region Members

        public string TypeName;
        public string[] Calls;

        private volatile Type _interfaceType;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the mock up.
        /// </summary>
        /// <param name="interfaceName">Name of the interface.</param>
        /// <returns></returns>
        public static string GetMockUpName(string interfaceName)
        {
            // Drops the first character and appends "MockUp", so "IXyz" gives "XyzMockUp". An
            // empty name throws.
            return interfaceName.Substring(1, interfaceName.Length - 1) + "MockUp";
        }

        /// <summary>
        /// Get like interface IXyz -> XyzMockUp
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <returns></returns>
        public static Type GetMockUp(Type interfaceType)
        {

            if (interfaceType == null)
            {
                return null;
            }

            var name = interfaceType.Namespace + "." + GetMockUpName(interfaceType.Name) + ", " +
                             interfaceType.GetTypeInfo().Assembly.FullName;
            // Type.GetType returns null when the type is not found, so a missing mock-up yields
            // null.
            return Type.GetType(name);
        }

        /// <summary>
        /// Gets the type of the interface.
        /// </summary>
        /// <value>
        /// The type of the interface.
        /// </value>
        public Type InterfaceType
        {
            get
            {
                // RemoteApi is a struct, so the cache lives only in the copy this getter runs on.
                // An unresolved TypeName stays null and is looked up again on the next call.
                if (_interfaceType == null)
                {
                    _interfaceType = Type.GetType(TypeName);
                }
                return _interfaceType;
            }
        }

        #endregion
    }
}
