/*
 * Holds one row of a flat, editable filter description: join operator, bracket strings, table and
 * field numbers, comparison operator, and a value, parameter name or formula. A row is turned into
 * a comparison node by GetFilter, shown as text by ToString or ForUi, and copied by Clone. Three
 * flags record whether the row holds only an opening-bracket run, only a join operator, or only a
 * closing-bracket run. ItemValueFactory relies on these flags to merge such partial rows into
 * their neighbours.
 */
using System;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.Db;
using CyroTix.Restricts.FilterOperand;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Restricts.Helpers
{
    public class ItemValue : ICloneable
    {
        private JoinOperators _joinOp;
        private string _openBrackets;
        private int _tblno;
        private int _fid;
        private CompareOperators _compOp;
        private string _compVal;
        private string _compValParameterName;
        private string _formula;
        private string _closeBrackets;

        /// <summary>
        /// All three flags start true, and each setter clears the flags of the other kinds, so a
        /// flag stays true only while no setter of another kind has run. Setting just OpenBrackets
        /// to "((" leaves OpenBracketsOnly true and the other two false.
        /// </summary>
        public ItemValue()
        {
            OpenBracketsOnly = true;
            CloseBracketsOnly = true;
            JoinOpOnly = true;
        }

        public bool OpenBracketsOnly { get; private set; }
        public bool CloseBracketsOnly { get; private set; }
        public bool JoinOpOnly { get; private set; }
        /// <summary>
        /// Marks a row to be dropped during merging; ToString appends a marker for it.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Clears the two bracket flags but not JoinOpOnly, so a row with just a join operator
        /// keeps JoinOpOnly true.
        /// </summary>
        public JoinOperators JoinOp
        {
            get { return _joinOp; }
            set
            {
                _joinOp = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
            }
        }

        public string OpenBrackets
        {
            get { return _openBrackets; }
            set
            {
                _openBrackets = value;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public int TableNo
        {
            get { return _tblno; }
            set
            {
                _tblno = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public int Fid
        {
            get { return _fid; }
            set
            {
                _fid = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public CompareOperators CompOp
        {
            get { return _compOp; }
            set
            {
                _compOp = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public string CompVal
        {
            get { return _compVal; }
            set
            {
                _compVal = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public string CompValParameterName
        {
            get { return _compValParameterName; }
            set
            {
                _compValParameterName = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public string Formula
        {
            get { return _formula; }
            set
            {
                _formula = value;
                OpenBracketsOnly = false;
                CloseBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        /// <summary>
        /// Leaves CloseBracketsOnly untouched, so appending more closing brackets to a close-only
        /// row keeps it close-only.
        /// </summary>
        public string CloseBrackets
        {
            get { return _closeBrackets; }
            set
            {
                _closeBrackets = value;
                OpenBracketsOnly = false;
                JoinOpOnly = false;
            }
        }

        public string ColumnPattern { get; set; }

        public string ColumnReplacement { get; set; }

        public FilterCompareOperation GetFilter()
        {
            // Bracket strings are counted by length, so "((" gives 2 opening bracket tokens.
            int openBrackets = string.IsNullOrEmpty(OpenBrackets) ? 0 : OpenBrackets.Length;
            int closeBrackets = string.IsNullOrEmpty(CloseBrackets) ? 0 : CloseBrackets.Length;

            // Precedence: a formula wins over a parameter name, which wins over the In/NotIn case,
            // which wins over a plain literal.
            if (!string.IsNullOrEmpty(Formula))
            {
                // rewrite to rightOperant = formula
                var fieldOperant = new FilterFieldOperand(TableNo, Fid);
                FilterOperandAdapter formulaOperant = new FilterFormulaOperand(Formula);
                return new FilterCompareOperation(fieldOperant, CompOp, formulaOperant, openBrackets, closeBrackets);
            }
            if (!string.IsNullOrEmpty(CompValParameterName))
            {
                // describe an parameter case
                var fieldOperant = new FilterFieldOperand(TableNo, Fid);
                FilterOperandAdapter literalOperant = new FilterLiteralOperand(CompValParameterName, true);
                return new FilterCompareOperation(fieldOperant, CompOp, literalOperant, openBrackets, closeBrackets);
            }
            // subselect case
            if (CompOp == CompareOperators.In || CompOp == CompareOperators.NotIn)
            {
                // For In and NotIn the value text becomes a subselect operand rather than a
                // literal.
                var fieldOperant = new FilterFieldOperand(TableNo, Fid);
                FilterOperandAdapter subselectOperant = new FilterSubselectOperand(CompVal);
                return new FilterCompareOperation(fieldOperant, CompOp, subselectOperant, openBrackets, closeBrackets);
            }
            // default case
            var fieldOperant_default = new FilterFieldOperand(TableNo, Fid);
            FilterOperandAdapter literalOperant_default = new FilterLiteralOperand(CompVal);
            return new FilterCompareOperation(fieldOperant_default, CompOp, literalOperant_default, openBrackets, closeBrackets);
        }

        public override string ToString()
        {
            string result;

            // The flags are checked in this order, so a fresh row with all flags still true prints
            // its OpenBrackets, which is null.
            if (OpenBracketsOnly)
            {
                result = OpenBrackets;
            }
            else if (JoinOpOnly)
            {
                result = JoinOp.ToString();
            }
            else if (CloseBracketsOnly)
            {
                result = CloseBrackets;
            }
            else
            {
                // Parts left null render as empty text, leaving extra spaces between the
                // placeholders.
                result = string.Format("{0} {1} {2} {3} {4} {5} {6}", JoinOp, OpenBrackets, FilterFieldOperand.CreateColumnNameFunction(TableNo, Fid), CompOp, CompVal, Formula, CloseBrackets);
            }

            if (Ignore)
            {
                result = string.Format("{0} (ignored)", result);
            }

            return result;
        }

        public object Clone()
        {
            ItemValue result = new ItemValue();

            // Copies every property that has a public setter by going through that setter. The
            // flags have private setters and are skipped, but because every setter runs, all three
            // flags come out false on the clone.
            foreach (var propertyInfo in GetType().GetProperties().Where(propertyInfo => propertyInfo.GetSetMethod() != null))
            {
                propertyInfo.SetValue(result, propertyInfo.GetValue(this, null), System.Reflection.BindingFlags.SetProperty, null, null, System.Globalization.CultureInfo.CurrentCulture);
            }

            return result;
        }

        public string ForUi(bool first, DefDb defdb)
        {
            Field field = null;
            if (defdb != null)
            {
                // The field is matched by Fid alone; TableNo is not compared.
                field = defdb.Fields.FirstOrDefault(f => f.FId == Fid);
            }
            // The first row of a list shows no join operator; the final Trim removes the leading
            // space this leaves.
            string jop = first ? "" : JoinOp.GetValueForUi();
            string fieldName = field == null ? FilterFieldOperand.CreateColumnNameFunction(TableNo, Fid) : field.Name;
            string compVal;
            try
            {
                if (!string.IsNullOrEmpty(Formula))
                {
                    compVal = Formula;
                }
                else
                {
                    // If formatting fails the catch falls back to the raw CompVal. For example, an
                    // empty value makes FormatDbValueToLhFormat return null, so ToString throws
                    // and the raw value is shown.
                    compVal = CompVal == null ? null : field == null ? CompVal : FormatDbValueToLhFormat(field, CompVal).ToString();
                }
            }
            catch (Exception)
            {
                compVal = CompVal;
            }
            return (jop + " " + OpenBrackets + " " + (fieldName + " " + CompOp.GetValueForUi(false) + " " + compVal + " " + CloseBrackets)).Trim();
        }

        /// <summary>
        /// Returns null for a null or empty value. Time and Duration fields (minutes) are wrapped in an
        /// Intervall built from the text, and other field types return the input unchanged.
        /// </summary>
        public static object FormatDbValueToLhFormat(Field field, object dbFormatValue)
        {
            // The null-conditional ToString lets a null input reach the empty check instead of
            // throwing.
            if (string.IsNullOrEmpty(dbFormatValue?.ToString())) return null;

            object result = dbFormatValue;

            switch (field.FieldType)
            {
                case DefLib.Common.Enum.FieldType.Time:
                case DefLib.Common.Enum.FieldType.Duration:
                    result = new Intervall(dbFormatValue.ToString());
                    break;
            }

            return result;
        }

    }
}
