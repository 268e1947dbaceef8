using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.RemoteConsole.Lib.Public.Call;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Formatter;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    /// <summary>
    /// Received messages hold a payload stream until DecodeMessage. Locally built ones start
    /// decoded.
    /// </summary>
    [DebuggerDisplay("TransportCall: {Id}/{SecurityUniqueId}/{IsDecoded}")]
    public sealed class TransportCallMessage : TransportMessage
    {
        #region Members

        private MemoryStream _payloadStream = null;

        /// <summary>
        /// Resolved from the container on first use and cached for all instances.
        /// </summary>
        private static volatile CyroTix.Server.Network.Lib.RemoteTable.RemoteTable.IServerRemoteCallTable _remoteTable = null;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportCallMessage" /> class.
        /// </summary>
        /// <param name="securityId">The security id.</param>
        /// <param name="call">The method call.</param>
        public TransportCallMessage(Guid securityId, string currentRule, MethodCall call)
            : base(Guid.NewGuid(), securityId, null)
        {
            // This constructor looks the call up by assembly-qualified type name. GetCode returns
            // uint.MaxValue for a call that is not in the table.
            this.Call = RemoteCallTable.GetCode(call.Api.AssemblyQualifiedName, call.Method);
            if (this.Call == uint.MaxValue)
            {
                throw new ArgumentException("unable to resolve call: " + call.Api + " - " + call.Method);
            }

            this.Arguments = call.Arguments;
            // The rule is stored only while rule debugging is on. Otherwise no context payload is
            // created just for it.
            if (NetworkFlags.UseRuleDebugging == true)
            {
                this.ClientRule = currentRule;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportCallMessage"/> class.
        /// </summary>
        /// <param name="securityToken">The user.</param>
        /// <param name="call">The method call.</param>
        public TransportCallMessage(SecurityToken securityToken, string currentRule, MethodCall call)
            : base(Guid.NewGuid(), securityToken?.Secret ?? Guid.Empty, null)
        {
            // Unlike the Guid constructor, this one looks the call up by the short type name. A
            // null token gives Guid.Empty as the security id.
            this.Call = RemoteCallTable.GetCode(call.Api.Name, call.Method);
            if (this.Call == uint.MaxValue)
            {
                throw new ArgumentException("unable to resolve call: " + call.Api.Name + " - " + call.Method);
            }

            this.Arguments = call.Arguments;
            if (NetworkFlags.UseRuleDebugging == true)
            {
                this.ClientRule = currentRule;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportCallMessage"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="securityUniqueId">The security unique id.</param>
        /// <param name="codedCall">The coded call.</param>
        /// <param name="arguments">The arguments.</param>
        public TransportCallMessage(Guid id, Guid securityUniqueId, string currentRule, uint codedCall, object[] arguments, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this.Call = codedCall;
            this.Arguments = arguments;
            if (NetworkFlags.UseRuleDebugging == true)
            {
                this.ClientRule = currentRule;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportCallMessage"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="securityUniqueId">The security unique id.</param>
        /// <param name="codedCall">The coded call.</param>
        /// <param name="payloadMemoryStream">The payload.</param>
        public TransportCallMessage(Guid id, Guid securityUniqueId, uint codedCall, MemoryStream payloadMemoryStream, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            // Received form. The factory has already split the 4-byte call code off the payload,
            // so the stream starts at the context flag byte.
            this.Call = codedCall;
            this._payloadStream = payloadMemoryStream;
        }

        #endregion

        #region Properties

        public bool ProgressWindow
        {
            get
            {
                // A missing flag reads as false.
                var value = this.ContextPayload?.Get(ContextId.PrgrossWindow);
                if (value == null)
                {
                    return false;
                }
                return (bool)value;
            }
            set
            {
                // Setting any value creates a context payload, so the message is then written with
                // flag byte 1.
                if (this.ContextPayload == null)
                {
                    this.ContextPayload = new ContextPayload();
                }
                this.ContextPayload.Set(ContextId.PrgrossWindow, value);
            }
        }

        public string ClientRule
        {
            get
            {
                return (string)this.ContextPayload?.Get(ContextId.Rule);
            }
            set
            {
                if (this.ContextPayload == null)
                {
                    this.ContextPayload = new ContextPayload();
                }
                this.ContextPayload.Set(ContextId.Rule, value);
            }
        }

        /// <summary>
        /// Gets the call.
        /// </summary>
        /// <value>
        /// The call.
        /// </value>
        public uint Call { get; }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        public object[] Arguments { get; private set; }

        #endregion

        #region Overrides of TransportMessage

        /// <summary>
        /// Builds the payload.
        /// </summary>
        public override MemoryStream BuildPayload()
        {
            // An undecoded message must go through DecodeMessage before it can be sent again.
            if (this._payloadStream != null)
            {
                throw new InvalidOperationException("undecoded transportcall message cannot be sent");
            }

            // Layout: 4-byte call code, one flag byte (1 means a context payload follows, 0 means
            // none), argument count as uint, then each argument. DecodeMessage reads the same
            // order after the call code.
            var result = new MemoryStream();

            // write the coded call
            ByteHelper.UIntToStream(this.Call, result);

            if (this.ContextPayload != null)
            {
                result.WriteByte(1);
                ValueFormatterFactory.Write(result, this.ContextPayload);
            }
            else
            {
                result.WriteByte(0);
            }

            // write the magic argument amount
            var argumentsCount = Arguments?.Length ?? 0;
            // Null Arguments is written as count 0, so the receiver decodes an empty array, not
            // null.
            ByteHelper.UIntToStream((uint)argumentsCount, result);

            if (Arguments == null)
            {
                return result;
            }

            foreach (var argument in Arguments)
            {
                ValueFormatterFactory.Write(result, argument);
            }

            return result;
        }

        /// <summary>
        /// Gets the flag that determines wether the payload is decoded or not.
        /// The only reason why a message is undecoded is that the inner content
        /// should be send to another handler that unmarshals the content in a
        /// streamof xxl data.
        /// </summary>
        /// <value><c>true</c> if this instance is decoded; otherwise, <c>false</c>.</value>
        /// <inheritdoc/>
        public override bool IsDecoded
        {
            get { return this._payloadStream == null; }
        }

        private static CyroTix.Server.Network.Lib.RemoteTable.RemoteTable.IServerRemoteCallTable RemoteCallTable
        {
            get
            {
                if (_remoteTable == null)
                {
                    _remoteTable = UnityBase.Resolve<CyroTix.Server.Network.Lib.RemoteTable.RemoteTable.IServerRemoteCallTable>();
                }
                return _remoteTable;
            }
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public override void DecodeMessage()
        {
            try
            {
                if (this._payloadStream == null)
                {
                    // already decoded
                    return;
                }

                // Any value other than 1, including -1 at end of stream, means there is no context
                // payload.
                var ctxPayload = this._payloadStream.ReadByte();
                if (ctxPayload == 1)
                {
                    // An object that is not a ContextPayload becomes null here.
                    this.ContextPayload = ValueFormatterFactory.Read(this._payloadStream) as ContextPayload;
                }

                // read the magic argument amount
                var argumentCount = ByteHelper.UIntFromStream(this._payloadStream);
                this.Arguments = new object[argumentCount];
                for (var i = 0; i < argumentCount; i++)
                {
                    Arguments[i] = ValueFormatterFactory.Read(this._payloadStream);

                }
                // Clearing the stream marks the message as decoded, so a second call returns
                // early. If decoding throws, the stream stays set and IsDecoded stays false.
                this._payloadStream = null;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to decode TransportCallMessage", LogCategories.None, true);
                // Rethrown after logging so that callers still see the failure.
                throw;
            }
        }

        /// <summary>
        /// GetDeclaredMethod searches only methods declared on targetType itself and throws if the
        /// name is overloaded. Unlike the constructors, securityToken must not be null here.
        /// </summary>
        public static TransportCallMessage Create(SecurityToken securityToken, string currentRule, Type targetType, string methodName, object[] arguments)
        {
            var method = targetType.GetTypeInfo().GetDeclaredMethod(methodName);
            if (method == null)
            {
                throw new ArgumentException("unable to find: " + methodName + " on type: " + targetType);
            }

            uint code = RemoteCallTable.GetCode(method);
            if (code == uint.MaxValue)
            {
                throw new ArgumentException("unable to resolve code for: " + methodName + " on type: " + targetType);
            }

            return new TransportCallMessage(Guid.NewGuid(), securityToken.Secret, currentRule, code, arguments);
        }

        #endregion
    }
}
