/*
 * Replaces formula-driven filter values with computed constants. The adapter overload turns the
 * filter into ItemValue rows, passes them through the sequence overload with an empty parameter
 * dictionary, and rebuilds a filter from the result. A formula that yields a string list expands
 * its row into a bracketed group of rows, one per value. Any other result becomes that row's
 * CompVal, formatted by field type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalneVio.Common.Formula.Formula;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.Helpers;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.PersonnelFunction;

namespace ZalneVio.Common.Formula.Helpers
{
	public static class FilterOperandAdapterExtensions
	{
		#region Implementation FilterOperation
		public static FilterOperationAdapter CalculateFormulas(this FilterOperationAdapter filter, PersonnelFunction personnelFunction)
		{
			var itemvalues = ItemValueFactory.GetItemValues(filter);
			var parameters = new Dictionary<string, object>();
			var calculatedValues = itemvalues.CalculateFormulas(personnelFunction, ref parameters);
			return ItemValueFactory.GetFilterFromItemValues(new List<ItemValue>(calculatedValues));
		}

		public static IEnumerable<ItemValue> CalculateFormulas(this IEnumerable<ItemValue> itemvalues, PersonnelFunction personnelFunction, ref Dictionary<string, object> parameters)
		{
			var newValues = new List<ItemValue>();
			foreach (var itemValue in itemvalues)
			{
				if (!string.IsNullOrEmpty(itemValue.Formula))
				{
					Common.Formula.Formula.Formula formula = FormulaFactory.Deserialize(itemValue.Formula);
					// Formulas that fail to deserialize, or whose UseMe() returns false, leave the
					// row untouched.
					if (formula == null || !formula.UseMe())
					{
						newValues.Add(itemValue);
						continue;
					}

					FormulaCalcResult result = FormulaCalcFunctions.CalcResult(formula, personnelFunction);
					object value = result.Value4Filter;
					var valueList = value as IEnumerable<string>;
					if (valueList != null)
					{
						List<string> valueStrings = valueList.ToList();
						// An empty list clears the value and formula on the original row, which is
						// changed in place rather than cloned.
						if (valueStrings.Count == 0)
						{
							itemValue.CompVal = "";
							itemValue.Formula = null;

							newValues.Add(itemValue);
						}
						else
						{
							// For values A, B and C with Equal, three clones result. A opens a
							// bracket and keeps the row's join, B and C join with OR, and C closes
							// the bracket, giving (x = A OR x = B OR x = C).
							for (var i = 0; i < valueStrings.Count; i++)
							{
								var newValue = (ItemValue)itemValue.Clone();
								newValue.Formula = null;
								newValue.CompVal = valueStrings[i];
								if (i == 0)
									newValue.OpenBrackets += "(";
								else
									newValue.OpenBrackets = null;

								if (i == valueStrings.Count - 1)
									newValue.CloseBrackets += ")";
								else
									newValue.CloseBrackets = null;

								if (i > 0)
								{
									// Equal comparisons across several values are joined with Or,
									// all other operators with And; the first item keeps its
									// original join.
									newValue.JoinOp = itemValue.CompOp == CompareOperators.Equal ? JoinOperators.OR : JoinOperators.AND;
								}

								// Clones after the first get a suffixed parameter name, so p
								// becomes p_1 and p_2, and each is registered in parameters.
								// Dictionary.Add throws if the name is already there.
								if (i > 0 && !string.IsNullOrEmpty(newValue.CompValParameterName))
								{
									newValue.CompValParameterName = string.Format("{0}_{1}", newValue.CompValParameterName, i);
									parameters.Add(newValue.CompValParameterName, null);
								}

								newValues.Add(newValue);
							}

						}
					}
					else
					{
						// A null result gives an empty string, and a DayOfWeek gives its integer
						// (Monday gives 1). Numeric fields get an invariant-culture decimal;
						// anything else uses ToString().
						if (value == null)
							itemValue.CompVal = "";
						else if (value is DayOfWeek)
							itemValue.CompVal = ((int)((DayOfWeek)value)).ToString();
						else if (IsNumericField(itemValue))
							itemValue.CompVal = (GetNumericFromString(value)).ToString(CultureInfo.InvariantCulture);
						else
							itemValue.CompVal = value.ToString();
						itemValue.Formula = null;

						newValues.Add(itemValue);
					}
				}
				else
				{
					newValues.Add(itemValue);
				}
			}
			return newValues;
		}

		private static bool IsNumericField(ItemValue itemvalue)
		{
			FieldType fieldType = new UniqueLhFieldIdentifier(itemvalue.TableNo, 0, itemvalue.Fid).Field().FieldType;
			switch (fieldType)
			{
				case FieldType.Number:
				case FieldType.Currency:
					return true;
				// This reads itemvalue.Formula, so it must run before the formula is cleared.
				case FieldType.Date:
					Common.Formula.Formula.Formula x = FormulaFactory.Deserialize(itemvalue.Formula);
					return x.FormatFunction != FormatFunction.None;
				case FieldType.AutoIncrement:
				case FieldType.Decimal:
					return true;
			}
			return false;
		}
		#endregion Implementation FilterOperation

		#region HelpFunctions
		public static decimal GetNumericFromString(object value)
		{
			string valueString = value.ToString();

			// With a comma separator, .5 becomes 0,5 and parses as 0.5. Text that can't be parsed
			// yields 0, since the TryParse result is ignored.
			valueString = valueString.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
			if (valueString.StartsWith(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))
			{
				valueString = "0" + valueString;
			}
			decimal.TryParse(valueString, out var returnValue);
			return returnValue;
		}
		#endregion
	}
}
