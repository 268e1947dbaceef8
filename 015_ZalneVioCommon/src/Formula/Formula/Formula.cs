/*
 * Holds one configurable formula (format function, variable, compare value, operator with value
 * and interval, options and a personnel function field) as a serializable object that reports
 * changes for data binding, and renders it as display text. Each property setter stores its value
 * and then raises PropertyChanged through OnPropertyChanged. UseMe decides whether the formula is
 * configured at all, and GetFormula4Ui relies on it to build the formula text, the wrapper text
 * around it and, on request, an appended calculated result from FormulaCalcFunctions. CopyValues
 * and Clone both duplicate the settings into another instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using ZalneVio.Common.Formula.FormulaVariables;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Access.View;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.PersonnelFunction;

namespace ZalneVio.Common.Formula.Formula
{
    [Serializable]
    public class Formula: INotifyPropertyChanged, ICloneable
    {
        public Formula()
        {
        }

        private FormatFunction _formatFunction;

        public FormatFunction FormatFunction
        {
            get => _formatFunction;
            set
            {
                _formatFunction = value;
                OnPropertyChanged("FormatFunction");
            }
        }

        private FormulaVariable _formulavariable;

        public FormulaVariable FormulaVariable
        {
            get => _formulavariable;
            set
            {
                _formulavariable = value;
                OnPropertyChanged("FormulaVariable");
            }
        }

        private string _formulaCompareValueDb;

        public string FormulaCompareValueDb
        {
            get => _formulaCompareValueDb;
            set
            {
                _formulaCompareValueDb = value;
                OnPropertyChanged("FormulaCompareValueDb");
            }
        }

        private FormulaOperator _formulaoperator;

        public FormulaOperator FormulaOperator
        {
            get => _formulaoperator;
            set
            {
                _formulaoperator = value;
                OnPropertyChanged("FormulaOperator");
            }
        }

        private decimal _formulaValue;

        public decimal FormulaValue
        {
            get => _formulaValue;
            set
            {
                _formulaValue = value;
                OnPropertyChanged("FormulaValue");
            }
        }

        private FormulaInterval _formulaInterval;

        public FormulaInterval FormulaInterval
        {
            get => _formulaInterval;
            set
            {
                _formulaInterval = value;
                OnPropertyChanged("FormulaInterval");
            }
        }

        private List<FormulaOption> _formulaOptions = new List<FormulaOption>();

        public List<FormulaOption> FormulaOptions
        {
            get => _formulaOptions;
            set
            {
                _formulaOptions = value;
                OnPropertyChanged("FormulaOptions");
            }
        }

        /// <summary>
        /// Starts at 5. GetFormula4Ui matches this against a selection field's FId when
        /// FormulaVariable is PersonnelFunction, and passes it on to CalcResult.
        /// </summary>
        private int _personnelFunctionField = 5;

        public int PersonnelFunctionField
        {
            get => _personnelFunctionField;
            set
            {
                _personnelFunctionField = value;
                OnPropertyChanged("PersonnelFunctionField");
            }
        }

        /// <summary>
        /// Returns true when a format function or a variable is chosen, or when at least one option
        /// exists. With FormatFunction at None, an operator, value and interval alone never make
        /// this true.
        /// </summary>
        public bool UseMe()
        {
            if (FormatFunction != FormatFunction.None)
                return true;
            if (FormulaVariable != FormulaVariable.None)
                return true;
            if (FormatFunction != FormatFunction.None && FormulaOperator != FormulaOperator.None &&
                Math.Abs(FormulaValue) > 0.001m && FormulaInterval != FormulaInterval.None)
                return true;
            if (FormulaOptions.Count > 0)
                return true;
            return false;
        }

        public void CopyValues(Formula formula)
        {
            FormatFunction = formula.FormatFunction;
            FormulaVariable = formula.FormulaVariable;
            FormulaCompareValueDb = formula.FormulaCompareValueDb;
            FormulaOperator = formula.FormulaOperator;
            FormulaValue = formula.FormulaValue;
            FormulaInterval = formula.FormulaInterval;
            // Builds a new list so that adding or removing options on this instance leaves the
            // source formula's list unchanged.
            FormulaOptions = new List<FormulaOption>(formula.FormulaOptions);
            PersonnelFunctionField = formula.PersonnelFunctionField;
        }

        /// <summary>
        /// Keeps the event's backing field out of serialization, so subscribers such as bound UI
        /// objects are not serialized along with the formula.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Without subscribers the event is null, so this check lets setters run before
            // anything is bound.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public object Clone()
        {
            var clone = new Formula();
            // GetSetMethod() with no arguments returns only a public setter, so get-only
            // properties are skipped. Each selected value is assigned to the new instance through
            // its setter, which raises the clone's own PropertyChanged.
            var properties = GetType().GetProperties().Where(propertyInfo => propertyInfo.GetSetMethod() != null);
            foreach (var propertyInfo in properties)
                propertyInfo.SetValue(clone, propertyInfo.GetValue(this, null), BindingFlags.SetProperty, null, null,
                    CultureInfo.CurrentCulture);
            return clone;
        }

        /// <summary>
        /// Fills formula4Ui with the formula text, and the open and close outputs with the format
        /// function wrapper. compareValue is written only when the formula reduces to its plain
        /// database compare value; otherwise the caller's value stays as passed in.
        /// </summary>
        public void GetFormula4Ui(Field field, PersonnelFunction personnelFunction,
            bool withcalculatedresult, out string formatFunction4UiOpen, out string formula4Ui,
            out string formatFunction4UiClose, ref string compareValue)
        {
            if (UseMe())
            {
                var compareReturnsCompareValue = true;
                switch (FormulaVariable)
                {
                    // With no variable, the raw compare value is run through the format function
                    // and then formatted for display.
                    case FormulaVariable.None:
                        formula4Ui = FormulaCalcFunctions.CalcFormatFunction(FormatFunction,
                            new FormulaCalcResult(FormulaCompareValueDb)).Value4Ui(FormatFunction, field,
                            AggregateFunction.None);
                        break;
                    case FormulaVariable.PersonnelFunction:
                        // Looks for the selection field whose FId equals PersonnelFunctionField
                        // and shows "n.a." in its place when there is no match.
                        var sel = DefViewWorld.CreateDefViewWorld().Tables(126)
                            .GetSelectionView().SelectionFields.FirstOrDefault(sf => sf.FId == PersonnelFunctionField);
                        var selname = sel == null ? "n.a." : sel.Name;
                        formula4Ui = string.Format("{0}.{1}", GetLangAttribute(FormulaVariable), selname);
                        break;
                    default:
                        formula4Ui = GetLangAttribute(FormulaVariable);
                        break;
                }

                // Once options exist, the text is no longer just a compare value, so it must not
                // be returned through compareValue.
                if (FormulaOptions.Count > 0)
                {
                    compareReturnsCompareValue = false;
                    formula4Ui = string.Format("{0} + {1}", formula4Ui, LangHelper.T("1252#Optionen"));
                }

                // The operator part is added only when operator, value and interval are all set. A
                // value such as 0.0005 is treated as zero and leaves the text unchanged.
                if (FormulaOperator != FormulaOperator.None && Math.Abs(FormulaValue) > 0.001m &&
                    FormulaInterval != FormulaInterval.None)
                {
                    compareReturnsCompareValue = false;
                    formula4Ui = string.Format("{0} {1} {2} {3}", formula4Ui, GetLangAttribute(FormulaOperator),
                        FormulaValue, GetLangAttribute(FormulaInterval));
                }

                // Wraps the text only when a variable is set. With no variable, the format
                // function was already applied to the compare value in the switch above.
                if (FormatFunction != FormatFunction.None && FormulaVariable != FormulaVariable.None)
                {
                    formula4Ui = string.Format("{0}({1})", GetLangAttribute(FormatFunction), formula4Ui);
                }

                // A bare compare value with no options and no operator part goes back through
                // compareValue, and the formula text is cleared so the caller shows that value
                // instead.
                if (compareReturnsCompareValue && FormulaVariable == FormulaVariable.None)
                {
                    compareValue = FormulaCompareValueDb;
                    formula4Ui = "";
                }

                // The open and close wrappers depend only on FormatFunction. When a variable is
                // set, both these wrappers and the wrapped text at 212 are produced.
                if (FormatFunction == FormatFunction.None)
                {
                    formatFunction4UiOpen = "";
                    formatFunction4UiClose = "";
                }
                else
                {
                    formatFunction4UiOpen = string.Format("{0}{1}", GetLangAttribute(FormatFunction), "(");
                    formatFunction4UiClose = ")";
                }

                // Every out parameter has been assigned by this point, so an early return is
                // valid. The result is calculated only on request and only when there is formula
                // text to attach it to.
                if (!withcalculatedresult || string.IsNullOrEmpty(formula4Ui))
                    return;
                var result4Ui = FormulaCalcFunctions.CalcResult(FormulaVariable, FormulaCompareValueDb,
                    FormulaOptions, FormulaOperator, FormulaValue, FormulaInterval, FormatFunction,
                    PersonnelFunctionField,
                    personnelFunction).Value4Ui(FormatFunction, field, AggregateFunction.None);
                // Appends the calculated result after an arrow, or a translated placeholder when
                // the result comes back empty.
                formula4Ui = string.Format("{0}      => {1}", formula4Ui,
                    string.IsNullOrEmpty(result4Ui) ? LangHelper.T("7711#[leer]") : result4Ui);
            }
            else
            {
                // An unconfigured formula yields empty text for all three outputs and leaves
                // compareValue untouched.
                formula4Ui = "";
                formatFunction4UiOpen = "";
                formatFunction4UiClose = "";
            }
        }

        /// <summary>
        /// Looks up the display text from the enum value's language attribute and turns a null
        /// result into an empty string, so callers can pass it straight to string.Format.
        /// </summary>
        private static string GetLangAttribute(object value)
        {
            var res = LangAttribute.ConvertEnumAttrToLang(value, 0);
            return res == null ? "" : res.ToString();
        }
    }
}
