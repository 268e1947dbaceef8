using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Restriction;
using CyroTix.DefLib.Common.Consts;
using CyroTix.DefLib.Common.Database;
using CyroTix.DefLib.Common.DefinedDatabase;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using ZalroNor.Context.Impl;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    /// <summary>
    /// Mandatory Mapping
    /// </summary>
    public class UTransModel : CardModelAdapter
    {
        /// <summary>
        /// Set only by template-phase edits before the real record exists; cleared once the utrans
        /// is created, and OR-ed with the change range in HasChanges.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// Stays null while the model wraps a template; this null is what IsNew and the template
        /// branch of SetValue test.
        /// </summary>
        private StateTableReader _realRecord;
        /// <summary>
        /// Field id whose first write turns the template into a persisted utrans; writes to other
        /// fields before that only mark the model as modified.
        /// </summary>
        public int MandatoryFId = 5;

        /// <summary>
        /// overloaded constructor
        /// </summary>
        /// <param name="template"></param>
        public UTransModel(StateTableUTransTemplate template, ChangeRangeAdapter changeRange = null)
            : base(changeRange, template, -1)
        {
        }

        /// <summary>
        /// overloaded constructor
        /// </summary>
        /// <param name="record"></param>
        public UTransModel(StateTableReader record, ChangeRangeAdapter changeRange = null)
            : base(changeRange, record, -1)
        {
            // A record passed in is treated as already real, so IsNew is false unless the change
            // range reports it as created in this session.
            _realRecord = record;
        }

        /// <inheritdoc />
        /// <summary>
        /// Control Enablement of CyroTix Append/New Button, for new mandatory objects only
        /// </summary>
        public override bool IsEnabledAddButton
        {
            // Appending is blocked while the current line is unsaved, so a second template cannot
            // be started on top of the first.
            get { return !IsNew; }
        }

        /// <inheritdoc />
        /// <summary>
        /// Record of UTransMapping,  not Parent OBJCAT, included parentRecrod
        /// </summary>
        internal override IRecord InnerRecord
        {
            // After CreateUTrans the created reader replaces the template here, while _record
            // still holds the template.
            get { return _realRecord ?? base.InnerRecord; }
        }

        /// <inheritdoc />
        /// <summary>
        /// OTable No.
        /// </summary>
        public override int ObjCatTableNo
        {
            // Falls back to table 126 when no grandparent can be resolved, for example a template
            // whose OTrans record is not a trans reader.
            get => (ObjCatParentRecord?.Key?.DefDbTableNo) ?? 126;
        }

        /// <inheritdoc />
        /// <summary>
        /// TransTableNo, which Trans is CyroTix opend
        /// </summary>
        public override int? TransTableNo
        {
            get { return TableNo; }
        }

        /// <inheritdoc />
        /// <summary>
        /// New ?,  Check Unsaved Trans
        /// </summary>
        public override bool IsNew
        {
            // A record created in the open change range still counts as new until it is saved.
            get { return _realRecord == null || (_changeRange?.IsRecordCreated(InnerRecord) ?? false); }
        }

        /// <summary>
        /// Corresponding Trans, OTrans, Record
        /// </summary>
        public StateTableTransReader OTransRecord
        {
            get
            {
                // A template carries its OTrans directly; a reader has to resolve it through the
                // change range so that unsaved parents are found.
                switch (_record as StateTableUTransTemplate)
                {
                    case var template when template != null:
                        return template.OTransRecord as StateTableTransReader;
                }

                switch (_record as StateTableUTransReader)
                {
                    case var reader when reader != null:
                        return reader.GetOTrans(_changeRange, null);
                }

                return null;
            }
        }

        /// <summary>
        /// parent record of OTrans, mostly a starting objcat
        /// </summary>
        public IRecord ParentRecord
        {
            get
            {
                switch (_record as StateTableUTransTemplate)
                {
                    case var template when template != null:
                        return template.ParentRecord;
                }

                switch (_record as StateTableUTransReader)
                {
                    case var reader when reader != null:
                        return reader.GetParent(_changeRange, null);
                }

                return null;
            }
        }

        /// <summary>
        /// Parent of Parent of OTrans
        /// </summary>
        public StateTableObjCatReader ObjCatParentRecord
        {
            get
            {
                // Walks two levels up: utrans to OTrans, then OTrans to its parent objcat. A null
                // at any step yields null.
                switch (_record as StateTableUTransTemplate)
                {
                    case var template when template != null:
                        switch (template.OTransRecord as StateTableTransReader)
                        {
                            case var oTransRec when oTransRec != null:
                                return oTransRec.Parent(_changeRange, null);
                            default:
                                return null;
                        }
                }

                switch (_record as StateTableUTransReader)
                {
                    case var reader when reader != null:
                        switch (reader.GetOTrans(_changeRange, null))
                        {
                            case var transReader when transReader != null:
                                return transReader.Parent(_changeRange, null);
                            default:
                                return null;
                        }
                }

                return null;
            }
        }

        public ObjCatModel GetObjCatParent()
        {
            return new ObjCatModel(ObjCatParentRecord);
        }

        /// <inheritdoc />
        public TransModel GetOTransModel()
        {
            // The -1 is the same placeholder index the constructors pass to the base.
            return new TransModel(OTransRecord,-1);
        }

        /// <inheritdoc />
        /// <summary>
        /// Label, used for Card Name Getting
        /// </summary>
        public override string CardName
        {
            get
            {
                return CardNameFormatter.GetFormattedCardName(
                        InnerRecord.Key.DefDb().Singular, 
                        IsNew ? LangHelper.T("384#Neu") : Value<Object>(FKenns.TransDescr)?.ToString());
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Paging,  1/512
        /// </summary>
        public override string PagingInformation
        {
            get
            {
                // New lines show no paging, because they have no position yet.
                return IsNew ? "" : "(" + Position + "/" + TotalCount + ")";
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Total Count for Paging
        /// </summary>
        public int TotalCount
        {
            get
            {
                // The count is kept on the OTrans record in field 100000 + TableNo; for table 42
                // that is field 100042. It is clamped to at least Position so a stale count never
                // shows something like 5/3.
                return Math.Max(OTransRecord.ValueType<int>(_changeRange, OTransRecord.Key.DefDbTableNo.Field(FKenns.SpeedUpColumnOffset + TableNo), null) ?? 0, Position);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Get Current Number,  index   
        /// </summary>
        public override int Position
        {
            get
            {
                // utrans have special logic to display, from 1 to n ( odered in database )
                return ValueType<int>(2853) ?? 1;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Checks for Changes 
        /// </summary>
        public override bool HasChanges
        {
            get { return _isModified  || _changeRange != null && _changeRange.HasChanges; }
        }

        /// <summary>
        /// Get Inner Record
        /// </summary>
        public IRecord Record => InnerRecord;

        /// <inheritdoc />
        /// <summary>
        /// New, Templated, Method
        /// </summary>
        /// <returns></returns>
        public UTransModel New()
        {
            // The new template is bound to the same OTrans but has no change range, so sibling
            // navigation starts a fresh unsaved line.
            return new UTransModel(new StateTableUTransTemplate(DefUtils.DefDb(Key.DefDbTableNo), null, OTransRecord));
        }

        /// <inheritdoc />
        /// <summary>
        /// Next Record
        /// </summary>
        /// <returns></returns>
        public UTransModel Next()
        {
            var api = CallableFactory.Call<IRecordApi>();
            // At the last sibling, or when the server finds none, a blank template follows instead
            // of null, so the card always has a model.
            switch (api.GetNextUTrans(InnerRecord.Key.UniqueId, InnerRecord.Key.DefDbTableNo, OTransRecord.Key.DefDbTableNo,
                OTransRecord.Key.UniqueId))
            {
                case var next when next != null:
                    return new UTransModel(next);

                default:
                    return New();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Prev Record
        /// </summary>
        public UTransModel Prev()
        {
            var api = CallableFactory.Call<IRecordApi>();
            // At the first sibling this also falls back to a blank template rather than wrapping
            // around.
            switch (api.GetPrevUTrans(InnerRecord.Key.UniqueId, InnerRecord.Key.DefDbTableNo, OTransRecord.Key.DefDbTableNo,
                OTransRecord.Key.UniqueId))
            {
                case var prev when prev != null:
                    return new UTransModel(prev);

                default:
                    return New();
            }
        }


        /// <inheritdoc />
        /// <summary>
        /// Creates new UtransPersited Record
        /// </summary>
        /// <param name="fieldId"></param>
        private void CreateUTrans(int fieldId)
        {
            // Valid only while still a template; once converted, InnerRecord returns the real
            // reader and this throws.
            if (!(InnerRecord is StateTableUTransTemplate template))
                throw new ArgumentException("trying to create a template out of a non template");

            var bindongs = new DictionaryAppContext();
            // The rule context marks the call as client-side for the creation rules.
            bindongs.Add(ChangeRange, RuleArgNames.ChangeRange, ZalroNor.Context.Side.ServerAndClient);

            // When creation returns no utrans reader, the model stays a template and a later
            // mandatory write tries again.
            if (StateTableAccess.CreateUtransRecordFromTemplate(bindongs, template, ChangeRange, null, null,
                    OTransRecord) is StateTableUTransReader creat)
            {
                _realRecord = creat;
                _isModified = false;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Called from any method setting somthing in the model
        /// Checks for save (mandatory), 
        /// UTrans Template Converion
        /// Record Save
        /// logic to set neccessary references
        /// overload method for more detaiiled SetValue returns error message
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public override bool SetValue(Field field, object value)
        {
            try
            {
                // The value goes onto the template first so that creation copies it; the mandatory
                // field must come first or the record never becomes real.
                if (field.FId == MandatoryFId && !IsUtransCreated)
                {
                    InnerRecord.SetValueImplicit(null, null, new FieldValue(field, value));
                    CreateUTrans(field.FId);
                    return true;
                }

                // Before creation, other edits stay on the template and skip the base persistence
                // logic.
                if (_realRecord == null && !(InnerRecord is StateTableTransReader))
                {
                    _isModified = true;
                    InnerRecord.SetValueImplicit(null, null, new FieldValue(field, value));
                    return true;
                }

                return  base.SetValue(field, value);
            }
            catch (LockingException)
            {
                // Locking failures are passed on to the caller; all other errors are logged and
                // reported as false.
                throw;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to set utrans field: " + field + " -> " + value);
                return false;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Save Record, and let trans reorder uTransposes
        /// </summary>
        /// <returns></returns>
        public override bool Save()
        {
            // The reordering must run before the base save so that the renumbered positions are
            // committed together. This throws when TransTableNo is null.
            ChangeRange.ReorderUtranses(TransTableNo.Value, OTransRecord.Key);
            return base.Save();
        }

        /// <summary>
        /// True once the template has been turned into a real utrans record
        /// </summary>
        public bool IsUtransCreated => !(InnerRecord is StateTableUTransTemplate);

        /// <summary>
        /// Returns null when there is no table number or trans record, and gives the template its
        /// own mobile change range, so callers must check for null.
        /// </summary>
        public static UTransModel CreateNewUTransTemplate(StateTableTransReader transRecord, int? utransTblNo)
        {
            if (!utransTblNo.HasValue)
            {
                return null;
            }

            if (transRecord == null)
            {
                return null;
            }

            var mobCR = new MobileClientChangeRange();
            return new UTransModel(new StateTableUTransTemplate(DefUtils.DefDb(utransTblNo.Value),
                null, transRecord), mobCR);
        }
    }
}
