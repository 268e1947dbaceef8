/*
 * Implements IUiConfigApi without a real back end: every member forwards its call to the proxy's
 * FakeInvoke. Each call passes the interface method's name as a string and its arguments in an
 * object array, in parameter order, and casts any result to the declared return type. The injected
 * proxy is the only state, so the proxy decides what each call returns or records.
 */
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;
using System;
using System.Collections.Generic;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    public class UiConfigApiMockUp: IUiConfigApi
    {
        /// <summary>
        /// Set once by the constructor and shared by every member.
        /// </summary>
        private IProxy _proxy;

        public UiConfigApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }
#region IUiConfigApi Members

        public bool CardLayoutExist(string confKey)
        {
            // This is an unboxing cast, so a null result from the proxy throws
            // NullReferenceException and a non-bool result throws InvalidCastException.
            return (bool)_proxy.FakeInvoke("CardLayoutExist", new object[] { confKey });
        }

        public void ConfigurationDelete(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMachineDependant)
        {
            _proxy.FakeInvoke("ConfigurationDelete", new object[] { clientName, typeName, confKey, userDependant, mandantid, isMachineDependant });
        }

        public bool ConfigurationExist(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMaschineDependant)
        {
            return (bool)_proxy.FakeInvoke("ConfigurationExist", new object[] { clientName, typeName, confKey, userDependant, mandantid, isMaschineDependant });
        }

        public string ConfigurationLoad(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMaschineDependant)
        {
            // Reference-type casts like this pass a null result through as null, unlike the bool
            // casts, which throw on null.
            return (string)_proxy.FakeInvoke("ConfigurationLoad", new object[] { clientName, typeName, confKey, userDependant, mandantid, isMaschineDependant });
        }

        public Dictionary<string, string> ConfigurationLoadForAllUsers(string clientName, string typeName, string confKey, int mandantid, bool isMaschineDependant)
        {
            // Unlike the single-user calls, this sends five arguments with no userDependant flag,
            // so the proxy sees a shorter array.
            return (Dictionary<string, string>)_proxy.FakeInvoke("ConfigurationLoadForAllUsers", new object[] { clientName, typeName, confKey, mandantid, isMaschineDependant });
        }

        public void ConfigurationSave(string clientName, string typeName, string xmlConfiguration, string confKey, bool userDependant, int mandantid, bool isMaschineDependant)
        {
            // xmlConfiguration is placed before confKey in the array, matching the parameter order
            // rather than the order used by the other Configuration calls.
            _proxy.FakeInvoke("ConfigurationSave", new object[] { clientName, typeName, xmlConfiguration, confKey, userDependant, mandantid, isMaschineDependant });
        }

        public void ConfigurationSaveForAllUser(string clientName, Dictionary<string, string> configurationList, Dictionary<string, string> configurationTypeList, string confKey, int mandantid, bool isMaschineDependant)
        {
            // The array order is clientName, configurationList, configurationTypeList, confKey,
            // mandantid, isMaschineDependant, and the name string must stay exactly
            // "ConfigurationSaveForAllUser" for the proxy to match it.
            _proxy.FakeInvoke("ConfigurationSaveForAllUser", new object[] { clientName, configurationList, configurationTypeList,confKey,mandantid, isMaschineDependant });
        }

        public void DeleteCardLayout(string confKey)
        {
            _proxy.FakeInvoke("DeleteCardLayout", new object[] { confKey });
        }

        public void DeleteCurrentUserSettings()
        {
            // An empty array, not null, is sent for this parameterless call.
            _proxy.FakeInvoke("DeleteCurrentUserSettings", new object[] {  });
        }

        public List<string> GetCardWideLayouts(string clientName, string confKey)
        {
            return (List<string>) _proxy.FakeInvoke("GetCardWideLayouts", new object[] { clientName, confKey });
        }

        public Dictionary<string, string> GetAllCardConfigurations(string clientName, string configKey)
        {
            return (Dictionary<string, string>)_proxy.FakeInvoke("GetAllCardConfigurations", new object[] {clientName,configKey });
        }

        public List<string> GetRoleLayouts(string confKey)
        {
            return (List<string>)_proxy.FakeInvoke("GetRoleLayouts", new object[] { confKey });
            
        }

        public string LoadCardLayout(string confKey)
        {
            return (string)_proxy.FakeInvoke("LoadCardLayout", new object[] { confKey });
        }

        public void SaveCardLayout(string clientName, string typeName, string xmlConfiguration, string confKey, List<Guid> roleIds)
        {
            // roleIds is passed as the same list object, not a copy.
            _proxy.FakeInvoke("SaveCardLayout", new object[] { clientName, typeName, xmlConfiguration, confKey, roleIds});
        }


#endregion
    }
}
