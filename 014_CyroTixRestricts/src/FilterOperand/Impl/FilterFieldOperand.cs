/*
 * A filter operand that refers to a table column through a placeholder of the form
 * #ColumnName(tblno,fid[,null[,Parent|Child]])# instead of a column name. CreateColumnNameFunction
 * builds that placeholder, MatchesColumnNameFunction recognises it, and ParseColumnNameFunction
 * reads the table number, field id and origin back out. Copy uses these to re-target the operand
 * to a given DefDb. It can either keep a placeholder or, when returnColumnName is set, resolve it
 * to the real column name through ColumnNameFunction.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand;
using CyroTix.Framework.Api.Dll;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions;

namespace CyroTix.Restricts.FilterOperand.Impl
{
    [Serializable]
    public class FilterFieldOperand : FilterOperandAdapter
    {
        public int ColumnTableNo { get; set; }
        public int ColumnFid { get; set; }

        public FilterFieldOperand() : base() { }

        private FilterFieldOperand(string fieldName)
            : base(NodeIdent.FilterFieldOperand, NodeType.Token, fieldName) { }

        /**
         * Initialization of [Restrict_FilterOperand].[Value] with function ColumnName.
         * Example: tblno = 9051, fid = 60076.
         * --> Value = '#ColumnName(9051,60076)#'
         * That means: the Value of a FilterFieldOperand is no real column name, but a substition string.
         * This is useful to define the matching column name of a defdb statement (defno mandator copy statement)
         * that is not available at loading the persitent restriction, but available at using the restriction.
         * 
         * origin has no relevant meaning to unique trans values, is important for update trans values  
         */
        public FilterFieldOperand(int tblno, int fid, UTransFieldOrigin origin = UTransFieldOrigin.Current) :
            base(NodeIdent.FilterFieldOperand, NodeType.Token, CreateColumnNameFunction(tblno, fid, origin)) { }

        /**
         * Copy annhand a given DefDb
         */
        public override FilterOperandAdapter Copy(DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.Current, bool returnColumnName = false)
        {
            // Without a DefDb nothing can be resolved, so the Value is copied exactly as it is.
            if (defdb == null)
            {
                return new FilterFieldOperand(Value);
            }
            else if (MatchesColumnNameFunction(Value))
            {
                // Initialization of [Restrict_FilterOperand].[Value] with function ColumnName.
                int tblno, fid;
                // origin is passed by ref and is only overwritten from the placeholder suffix
                // while it is still Current, so a non-default origin from the caller takes
                // priority.
                ParseColumnNameFunction(Value, out tblno, out fid, ref origin);

                DefDb relevantDatasourceDef = null;
                // When the placeholder names a table other than defdb's and that table is the
                // mirrored trans of a DefDbTrans, the mirror becomes the data source for the
                // column.
                if (tblno != 0 && tblno != defdb.TableNo && defdb is DefDbTrans && (defdb as DefDbTrans).MirroredTrans != null && ((defdb as DefDbTrans).MirroredTrans as DefDb).TableNo == tblno)
                    relevantDatasourceDef = ((DefDbTrans)defdb).MirroredTrans;

                if (returnColumnName)
                {
                    DefDb columnrelevantDatasourceDef = relevantDatasourceDef == null ? defdb : relevantDatasourceDef;
                    // Setting ColumnTableNo and ColumnFid changes this source instance, not the
                    // copy that is returned.
                    ColumnTableNo = columnrelevantDatasourceDef.TableNo;

                    // For a DefDbUTrans, a Parent or Child origin moves the reported table number
                    // to that side's table.
                    if (origin != UTransFieldOrigin.Current && columnrelevantDatasourceDef is DefDbUTrans)
                    {
                        switch (origin) 
                        {
                            case UTransFieldOrigin.Parent:
                                ColumnTableNo = (columnrelevantDatasourceDef as DefDbUTrans).Parent.TableNo;
                                break;
                            case UTransFieldOrigin.Child:
                                ColumnTableNo = (columnrelevantDatasourceDef as DefDbUTrans).Child.TableNo;
                                break;
                        }
                    }
                    ColumnFid = fid;

                    // The "null" argument and the origin name match the placeholder's optional
                    // third and fourth parts. The result is trimmed and stored as the copy's
                    // Value.
                    return new FilterFieldOperand(ColumnNameFunction.CallFunction(columnrelevantDatasourceDef, ColumnFid, "null", origin.ToString()).GenerateValue().Trim());
                }
                // Without returnColumnName the result stays a placeholder, rebuilt with the table
                // number of the chosen data source.
                return new FilterFieldOperand(relevantDatasourceDef != null ? relevantDatasourceDef.TableNo : defdb.TableNo, fid, origin);
            }
            else
            {
                try
                {
                    // A plain column name is already resolved, so it is returned unchanged.
                    if (returnColumnName)
                        return new FilterFieldOperand(Value);

                    // Maps a plain column name to its field id so it can become a placeholder. For
                    // example, a field of table 9051 with fid 60076 gives
                    // #ColumnName(9051,60076)#. First throws when no field matches, and that error
                    // is rethrown below as NotImplementedException.
                    int fid = defdb.Fields.First(f => f.ColumnName == Value).FId;

                    return new FilterFieldOperand(defdb.TableNo, fid, origin);
                }
                catch (Exception)
                {
                    throw new NotImplementedException("Copy for column " + Value + " not possible.");
                }
            }
        }

        public static string CreateColumnNameFunction(int tblno, int fid, UTransFieldOrigin origin = UTransFieldOrigin.Current)
        {
            // For example, tblno 9051, fid 60076 and Parent give
            // #ColumnName(9051,60076,null,Parent)#, while Current gives #ColumnName(9051,60076)#.
            switch (origin)
            {
                case UTransFieldOrigin.Parent:
                    return string.Format("#ColumnName({0},{1},null,Parent)#", tblno, fid);
                case UTransFieldOrigin.Child:
                    return string.Format("#ColumnName({0},{1},null,Child)#", tblno, fid);
                default:
                    return string.Format("#ColumnName({0},{1})#", tblno, fid);
            }
        }

        /// <summary>
        /// acceptNegativeFid is used for guv analytic creation
        /// </summary>
        public static void ParseColumnNameFunction(string value, out int tblno, out int fid, ref UTransFieldOrigin origin, bool acceptNegativeFid = false)
        {
            try
            {
                if (MatchesColumnNameFunction(value, acceptNegativeFid))
                {
                    // Initialization of [Restrict_FilterOperand].[Value] with function ColumnName.
                    string[] values = value.Replace("#ColumnName(", "").Replace(")#", "").Split(',');
                    // After the markers are stripped, "9051,60076,null,Child" splits into four
                    // parts: part 0 is the table number, part 1 is the field id and part 3 is the
                    // origin. Conversion errors end up as NotImplementedException.
                    tblno = Convert.ToInt32(values[0]);
                    fid = Convert.ToInt32(values[1]);
                    if (origin == UTransFieldOrigin.Current && values.Length > 3)
                    {
                        if (values[3].ToLower() == "child")
                            origin = UTransFieldOrigin.Child;
                        else if (values[3].ToLower() == "parent")
                            origin = UTransFieldOrigin.Parent;
                    }
                    return;
                }
            }
            catch (Exception)
            {
                throw new NotImplementedException("Copy for column " + value + " not possible.");
            }
            // A value that does not match the placeholder pattern is rejected with the same
            // exception.
            throw new NotImplementedException("Copy for column " + value + " not possible.");
        }

        /// <summary>
        /// acceptNegativeFid is used for guv analytic creation
        /// </summary>
        private static bool MatchesColumnNameFunction(string value, bool acceptNegativeFid = false)
        {
            // The pattern is not anchored and ignores case. Only the variant with
            // acceptNegativeFid allows a leading minus on the field id.
            return acceptNegativeFid ? Regex.IsMatch(value, @"#ColumnName\([0-9]+,-?[0-9]+(,null|,null,Child|,null,Parent)?\)#", RegexOptions.IgnoreCase)
                : Regex.IsMatch(value, @"#ColumnName\([0-9]+,[0-9]+(,null|,null,Child|,null,Parent)?\)#", RegexOptions.IgnoreCase);
        }
    }
}
