/*
 * Describes one validation result for a single field, with a numeric message id, an error flag, a
 * tooltip, an optional rule name and the message text, and exposes it to a debug view. The field
 * is reduced to its table number and field id at construction, so only plain values are carried.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.Toolkit.DebugViewModels;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    //Serializable always,
    //because at the moment there is no possibility to serialize it as part of an exception
    [Serializable] public sealed class FieldCheckMessage: IDebugValue
    {
        /// <summary>
        /// Default message id when no specific check applies; it is not part of AllErrorCodes and
        /// also differs from the 0 that the parameterless constructor leaves in MessageId.
        /// </summary>
        public const int UnknownMessageId = -1;

        public const int PasswordTooShort = 10001;
        public const int PrimaryKeyMayNeverBeChanged = 10002;
        public const int UniqueIdMayNeverBeChanged = 10003;
        public const int InvalidCharInUserName = 10004;
        public const int MandatoryFieldNotFilled = 10005;
        public const int DoesNotExistInDefCatalog = 10006;
        public const int MandatoryCatalogEntryDoesNotExist = 10007;
        public const int FieldContentTooLong = 10008;
        public const int FieldContentTooShort = 10009;
        public const int MustBeUnique = 10010;
        public const int WrongUserEntry = 10011; //Birthday is in the future...
        public const int MandortyFieldNotFilled = 10012; //one of the group of the 3 fields on UI

        /// <summary>
        /// Lists every positive code from 10001 to 10012; a new code constant must also be added
        /// here to be included.
        /// </summary>
        public static int[] AllErrorCodes = new[]
        {
            PasswordTooShort, PrimaryKeyMayNeverBeChanged, UniqueIdMayNeverBeChanged, InvalidCharInUserName,
            MandatoryFieldNotFilled, DoesNotExistInDefCatalog, MandatoryCatalogEntryDoesNotExist,
            FieldContentTooLong, FieldContentTooShort, MustBeUnique, WrongUserEntry, MandortyFieldNotFilled
        };

        public readonly bool IsError;
        public readonly int FId;
        public readonly int DefDbTableNo;
        
        //Encoded ValueHolder
        public readonly string[] Values;
        
        /// <summary>
        /// Both field and field.Table are dereferenced, so neither may be null; the message text
        /// becomes the single element of Values.
        /// </summary>
        public FieldCheckMessage(bool isError, int messageId, IField field,
            string fieldToolTip, string message, string ruleName = null)
        {
            MessageId = messageId;
            IsError = isError;
            FId = field.FId;
            DefDbTableNo = field.Table.TableNo;
            FieldToolTip = fieldToolTip;
            Values = new[] {message};
            RuleName = ruleName;
        }
        public readonly int MessageId;
        public readonly string FieldToolTip;
        public readonly string RuleName;
        /// <summary>
        /// Passes an empty string as message, so Values holds one empty string rather than being
        /// empty.
        /// </summary>
        public FieldCheckMessage(bool isError, int messageId, IField field,
            string fieldToolTip, string ruleName = null) 
            : this(isError, messageId, field, fieldToolTip, "",ruleName)
        {
        }
        public FieldCheckMessage() { }

        /// <summary>
        /// MessageId and RuleName are not passed to the debug view model.
        /// </summary>
        public IDebugViewModel GetDebugViewModel(object env)
        {
            return new DebugFieldCheckMessageViewModel(FId, DefDbTableNo, FieldToolTip, IsError, Values);
        }
    }
}
