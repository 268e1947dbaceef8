/*
 * Builds WHERE-clause fragments as text templates that name columns and values by table number and
 * field id, for example #ColumnName(5, 12)#, and returns the matching SqlArgSet where parameters
 * are needed. BuildAnd and BuildOr join per-field comparisons through BuildMultiComparerString,
 * which calls BuildCompare for each argument. The parent-clause builders produce a fragment
 * together with its arguments so that callers can append both to a larger filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    public static class FilterApiHelper
    {
        public static string BuildAnd(int defTblNo, FIdArg[] args)
        {
            return BuildMultiComparerString(defTblNo, args, "AND");
        }

        public static string BuildCompare(int defTblNo, FKenns fId, string placeHolder,
            string compareOperator = "=", bool addIsNull = false)
        {
            return BuildCompare(defTblNo, (int) fId, placeHolder, compareOperator, addIsNull);
        }

        public static string BuildCompare(int defTblNo, int fId, string placeHolder,
            string compareOperator = "=", bool addIsNull = false)
        {
            var retStr = $"#ColumnName({defTblNo}, {fId})# {compareOperator} #ColumnValue({defTblNo}, {fId}, @{placeHolder})#";
            if (addIsNull)
                retStr = $"({retStr} OR #ColumnName({defTblNo}, {fId})# IS NULL)";
            return retStr;
        }

        public static string BuildNonTransTemplateClause(int defTblNo)
        {
            // Matches rows whose template flag column is either NULL or 0, which excludes rows
            // flagged as templates.
            return $" (#ColumnName({defTblNo}, {(int) FKenns.FlagTemplate})# IS NULL OR #ColumnName({defTblNo}, {(int) FKenns.FlagTemplate})# = 0)";
        }

        public static string BuildOr(int defTblNo, FIdArg[] args)
        {
            return BuildMultiComparerString(defTblNo, args, "OR");
        }

        public static Tuple<string, SqlArgSet> BuildParentClause(int defTblNo, int parentTblNo)
        {
            // Table number 0 yields the always-true " 1=1 " with no arguments, so callers can
            // append the clause without checking for it.
            if (parentTblNo == 0)
                return new Tuple<string, SqlArgSet>(" 1=1 ", new SqlArgSet());

            var whereClause =
                $" #ColumnName({defTblNo}, {(int) FKenns.ParentTableNo})# = #ColumnValue({defTblNo}, {(int) FKenns.ParentTableNo}, @parentTbl)# ";
            return new Tuple<string, SqlArgSet>(whereClause, new SqlArgSet {new SqlArg("parentTbl", parentTblNo)});
        }

        public static Tuple<string, SqlArgSet> BuildParentClause(int defTblNo, IRecord parent,
            ChangeRangeAdapter cr = null, IApiSession session = null)
        {
            if (parent == null)
                throw new System.ArgumentException(LangHelper.T("9530#Parent Datensatz nicht vorhanden."));

            var parentDefDb = parent.Key.DefDb();
            var field = DefUtils.Field(parent.Key.DefDbTableNo, (int) FKenns.UniqueId);
            // Reads the parent's UniqueId as a nullable Guid; this and the parent's own table
            // number are used unless the type-catalog branch below replaces them.
            var parGuid = parent.ValueType<System.Guid>(cr, field, session);
            if (parentDefDb is DefDbObject objDef)
            {
                // Only an object definition that declares a trans for defTblNo with a mode other
                // than Self redirects the filter to the parent's type catalog. Here the parent
                // must be a StateTableObjCatReader, or the cast throws.
                var trans = objDef.Transes.FirstOrDefault(tc => tc.Trans.TableNo == defTblNo);
                if (trans != null && trans.TransFromTypeCatalog != TransFromTypeCatalogMode.Self)
                {
                    var parCat = ((StateTableObjCatReader) parent).TypeCatalog(cr, session);
                    // When the parent has no type catalog, the parent's own guid and table number
                    // stay in effect.
                    if (parCat != null)
                    {
                        field = DefUtils.Field(parCat.Key.DefDbTableNo, (int) FKenns.UniqueId);
                        switch (trans.TransFromTypeCatalog)
                        {
                            case TransFromTypeCatalogMode.TypeCatalog:
                            {
                                parGuid = parCat.ValueType<System.Guid>(cr, field, session);
                                parentDefDb = parCat.Key.DefDb();
                                break;
                            }

                            // Only the TypeCatalog mode is handled; any other non-Self mode
                            // throws.
                            default:
                                throw new System.ArgumentOutOfRangeException();
                        }
                    }
                }
            }

            // A missing parent guid is sent as Guid.Empty rather than as NULL.
            var parGuidVal = parGuid != null ? parGuid.Value : System.Guid.Empty;
            var fkMasterFId = (int) FKenns.ParentTableNo;
            var fkParentFId = (int) FKenns.ParentUniqueId;

            // UTrans tables point to their parent through the Otrans table-number and guid columns
            // instead of the ParentTableNo and ParentUniqueId columns.
            if (DefUtils.IsUTrans(defTblNo))
            {
                fkMasterFId = (int) FKenns.OtransTableNo;
                fkParentFId = (int) FKenns.OtransGuid;
            }

            // The values are bound directly as @parentTbl and @parentGuid, without a ColumnValue
            // wrapper. The keys of the two FIdArgs below must match these names.
            var whereClause =
                $" #ColumnName({defTblNo}, {fkMasterFId})# = @parentTbl AND #ColumnName({defTblNo}, {fkParentFId})# = @parentGuid  ";
            return new Tuple<string, SqlArgSet>(whereClause, new SqlArgSet
            {
                new FIdArg(fkMasterFId, parentDefDb.TableNo, "parentTbl"),
                new FIdArg(fkParentFId, parGuidVal, "parentGuid")
            });
        }

        public static Tuple<string, SqlArgSet> BuildValues(int defTblNo, string prefix, int fId, IList<string> values)
        {
            var suc = true;
            var whereClause = string.Empty;
            var args = new SqlArgSet();
            var i = 0;

            foreach (var value in values)
            {
                if (suc)
                    suc = false;
                else
                    whereClause += " OR ";

                var key = prefix + i;
                whereClause += $" #ColumnName({defTblNo}, {fId})# = #ColumnValue({defTblNo}, {fId}, @{key})# ";
                args.Add(new SqlArg(key, value));
                i++;
            }

            return new Tuple<string, SqlArgSet>(whereClause, args);
        }

        /// <summary>
        /// Each argument's Key is used as the placeholder with the default "=" operator, and the
        /// comparer goes only between items. Empty args give an empty string.
        /// </summary>
        private static string BuildMultiComparerString(int defTblNo, IEnumerable<FIdArg> args, string comparer)
        {
            var suc = true;
            string whereClause = string.Empty;
            foreach (var arg in args)
            {
                if (suc)
                    suc = false;
                else
                    whereClause += $" {comparer} ";

                whereClause += BuildCompare(defTblNo, arg.FId, arg.Key);
            }

            return whereClause;
        }
    }
}
