/*
 * Sends calls on an API interface to other app-communication participants as fire-and-forget
 * messages. FakeInvoke maps the type and method name to a numeric code through the client remote
 * call table. It wraps that code with the thread's SecurityToken and the arguments and hands the
 * message to IAppCommunication.Call. It returns null on every path, and sends nothing when the
 * thread has no token.
 */
using System;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.RemoteTable;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public class AppCommunicationApiProxy : IProxy
    {
        readonly Type _targetClassType;
        readonly IClientRemoteCallTable _targetTable;

        public AppCommunicationApiProxy(Type classType)
        {
            _targetClassType = classType;
            _targetTable = UnityBase.Resolve<IClientRemoteCallTable>();
        }

        public object FakeInvoke(string methodName, object[] args)
        {
			var code = _targetTable.GetCode(_targetClassType.AssemblyQualifiedName, methodName);
			// uint.MaxValue is the table's not-found code.
			if (code == uint.MaxValue)
                throw new ArgumentException("Method: " + methodName + " on type: " + _targetClassType + " not found on remotecalltable");

		    var token = SecurityToken.FromThread();

            if (token == null)
                return null;

            var caller = CallableFactory.Call<IAppCommunication>();
            caller.Call(new AppCommunicationCallMessage(token, code, args));

            return null;
        }
    }
}
