/*
 * Wraps one transaction row of a state table used for periodic updates. Its scheduling data (type,
 * mark, basis, planned and execution dates) lives in settable properties, while transaction fields
 * are read on demand. Each Get method builds a field id from the reader key's DefDbTableNo and an
 * STRANS column, then reads that field through the reader for a given change range and session.
 * The series definition string is parsed on first use and cached for the two interval methods.
 * GetDebugViewModel bundles the values for a debug view.
 */
using System;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Vfm.Common.Series;
using CyroTix.Vfm.Common.Types;

namespace CyroTix.DBLayer.Traditional.Serie
{
    public class PeriodicUpdateElement :  IDebugValue
    {
        /// <summary>
        /// Parsed series definition, filled lazily by GetIntervall or GetIntervallKind from the
        /// first non-empty definition string they read. Later calls of either method reuse it
        /// without parsing again, whatever change range they pass.
        /// </summary>
        private DateSeriesDefinition _dsd;

        /// <summary>
        /// True only while the main constructor runs. A readonly field may be assigned more than
        /// once inside a constructor, and both constructors end by setting it false, so every
        /// finished instance reports false.
        /// </summary>
        private readonly bool _initializeElement;

        public bool InitializeElement
        {
            get { return _initializeElement; }
        }

        /// <summary>
        /// Assigned only in the constructor; every Get method reads its field through this reader.
        /// </summary>
        public StateTableTransReader TransStateTable
        {
            get;
            private set;
        }

        public PeriodicUpdateTypes PeriodicUpdateType { get; set; }

        public bool IsMarked { get; set; }

        public PeriodicBasisObject PeriodicUpdateBasis { get; set; }
        public bool PeriodicUpdateBasisEditable { get; set; }
        public DateTime? NextPlannedDate { get; set; }
        public DateTime? NextExecutionDate { get; set; }
        public DateTime ExecutionDate { get; set; }

        public Guid? GetSerieGuid(ChangeRangeAdapter changeRange, IApiSession session)
        {
            return TransStateTable.ValueType<Guid>(changeRange, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.C_SERIEGUID), session);
        }

        public string GetTransKind(ChangeRangeAdapter cr, IApiSession session)
        {
            return TransStateTable.Value<string>(cr, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.I_TRANSKIND), session);
        }

        /// <summary>
        /// The reader's object result is unboxed straight to DateTime, so anything other than a
        /// boxed DateTime, null included, throws here instead of yielding a nullable.
        /// </summary>
        public DateTime GetTransDate(ChangeRangeAdapter cr, IApiSession session)
        {
            return (DateTime)TransStateTable.DbValue<object>(cr, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.D_TRANSDATE), session);
        }

        public DateTime? GetCalcDate(ChangeRangeAdapter changeRange, IApiSession session)
        {
            return TransStateTable.ValueType<DateTime>(changeRange, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.D_CALCDATE), session);
        }

        public string GetTransId(ChangeRangeAdapter changeRange, IApiSession session)
        {
            return TransStateTable.Value<string>(changeRange, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.I_TRANSID), session);
        }

        public string PeriodicUpdateInfo { get; set; }

        /// <summary>
        /// Returns 0 when the row has no series definition, without touching the cache. Example: an
        /// empty definition gives 0 and leaves _dsd null, so a later call that does find a
        /// definition still parses it.
        /// </summary>
        public int GetIntervall(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var defstr = TransStateTable.Value<string>(changeRange, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.I_SERIEDEF), session);
            if (string.IsNullOrEmpty(defstr)) { return 0; }
            if (_dsd == null)
            {
                _dsd = new DateSeriesDefinition(defstr);
            }
            return _dsd.Intervall;
        }

        public IntervalTypes GetIntervallKind(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var defstr = TransStateTable.Value<string>(changeRange, DefUtils.Field(TransStateTable.Key.DefDbTableNo, (int)STRANS.I_SERIEDEF), session);
            // The literal 0 converts implicitly to IntervalTypes, so an absent definition yields
            // the enum's zero value.
            if (string.IsNullOrEmpty(defstr)) { return 0; }
            if (_dsd == null)
            {
                _dsd = new DateSeriesDefinition(defstr);
            }
            return _dsd.IntervalType;
        }

        /// <summary>
        /// Main constructor; the shorter one chains here. It resets _dsd so the interval cache
        /// starts empty.
        /// </summary>
        public PeriodicUpdateElement(StateTableTransReader transStateTable, PeriodicUpdateTypes periodicUpdateType, bool transMarked, PeriodicBasisObject periodicUpdateBasis, bool periodicUpdateBasisEditable, DateTime? nextPlannedDate, DateTime? nextExecutionDate, DateTime executionDate)
        {
            _initializeElement = true;
            TransStateTable = transStateTable;
            PeriodicUpdateType = periodicUpdateType;
            IsMarked = transMarked;
            PeriodicUpdateBasis = periodicUpdateBasis;
            PeriodicUpdateBasisEditable = periodicUpdateBasisEditable;
            NextPlannedDate = nextPlannedDate;
            NextExecutionDate = nextExecutionDate;
            ExecutionDate = executionDate;
            _dsd = null;
            _initializeElement = false;
        }

        /// <summary>
        /// Chains with no basis, a non-editable basis, and today's date (taken at construction) for
        /// the planned, next-execution and execution dates.
        /// </summary>
        public PeriodicUpdateElement(StateTableTransReader transStateTable, PeriodicUpdateTypes periodicUpdateType, bool transMarked) : this(transStateTable, periodicUpdateType, transMarked, null, false, DateTime.Today,DateTime.Today,DateTime.Today)
        {}


        public IDebugViewModel GetDebugViewModel(object env)
        {
            // env must be an IAppContext, or the cast throws. The change range is looked up under
            // the rule-argument name, and the transaction id and kind are read with a null
            // session.
            var cr = ((ZalroNor.Context.IAppContext)env).Find<ChangeRangeAdapter>(CyroTix.Toolkit.Consts.RuleArgNames.ChangeRange);
            return new DebugPeriodicUpdateElementViewModel(ExecutionDate, IsMarked, NextExecutionDate,
                NextPlannedDate,
                PeriodicUpdateBasisEditable, PeriodicUpdateInfo, PeriodicUpdateType.ToString(), GetTransId(cr, null),
                GetTransKind(cr, null));
        }
    }
}
