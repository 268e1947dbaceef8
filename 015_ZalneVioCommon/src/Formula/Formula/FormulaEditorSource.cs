/*
 * Gathers the choices a formula editor offers for one source type. Format functions, variables,
 * operators and intervals come from their factories, and options are wrapped in presenters,
 * alongside an icon name and a translated caption. All lists are fetched once in the constructor
 * and exposed through properties with private setters. GetFormulaEditorSourceType derives a source
 * type from a field; of the six types it can return, the constructor accepts only Date, Time and
 * Personnel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZalneVio.Common.Formula.Formula.FormatFunctions;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using ZalneVio.Common.Formula.FormulaVariables;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.Formula
{
    public class FormulaEditorSource
    {
        public FormulaEditorSource(FormulaEditorSourceType formulaEditorSourceType, bool restrictionsmode)
        {
            FormatFunctions = FormatFunctionsFactory.Create(formulaEditorSourceType).FormatFunctions4Field;
            FormulaVariables = FormulaVariablesFactory.Create(formulaEditorSourceType).FormulaVariables4Field;
            FormulaOperators = FormulaOperatorsFactory.Create(formulaEditorSourceType).FormulaOperators4Field;
            FormulaIntervals = FormulaIntervalsFactory.Create(formulaEditorSourceType).FormulaIntervals4Field;
            // restrictionsmode affects only the options factory, and each option is wrapped so it
            // can be shown by name and compared by value.
            FormulaOptions = new ObservableCollection<FormulaOptionPresenter>(FormulaOptionsFactory.Create(formulaEditorSourceType, restrictionsmode).FormulaOptions4Field.Select(option => new FormulaOptionPresenter(option)));

            switch (formulaEditorSourceType)
            {
                case FormulaEditorSourceType.FormulaEditorSourceTypeDate:
                    FormulaEditorIcon = "FormulaEditorDateEdit";
                    FormulaEditorText = LangHelper.T("1594#Datumsfilter bearbeiten");
                    break;

                case FormulaEditorSourceType.FormulaEditorSourceTypeTime:
                    FormulaEditorIcon = "FormulaEditorTimeEdit";
                    FormulaEditorText = LangHelper.T("9610#Uhrzeitfilter bearbeiten");
                    break;

                case FormulaEditorSourceType.FormulaEditorSourceTypePersonnel:
                    FormulaEditorIcon = "FormulaEditorPersonnelFunctionEdit";
                    FormulaEditorText = LangHelper.T("1596#Personalfilter bearbeiten");
                    break;

                default:
                    // Decimal, Numeric and Default land here, after all five factories have
                    // already been called.
                    throw new InvalidOperationException("FormulaEditorSourceType not handled");
            }
        }

        public ObservableCollection<FormatFunction>     FormatFunctions         { get; private set; }
        public ObservableCollection<FormulaVariable>    FormulaVariables        { get; private set; }
        public ObservableCollection<FormulaOperator>    FormulaOperators        { get; private set; }
        public ObservableCollection<FormulaInterval>    FormulaIntervals        { get; private set; }
        public ObservableCollection<FormulaOptionPresenter>     FormulaOptions     { get; private set; }

        public string FormulaEditorIcon { get; private set; }
        public string FormulaEditorText { get; private set; }

        /// <summary>
        /// Personnel detection runs before the field type check and wins over it. field, its
        /// OriginField and that field's Table must be non-null, while Catalog may be null.
        /// </summary>
        public static FormulaEditorSourceType GetFormulaEditorSourceType(Field field)
        {
            // A field with FId 5 whose origin field belongs to table 126 is a personnel field.
            if (field.OriginField.Table.TableNo == 126 && field.FId == 5)
                return FormulaEditorSourceType.FormulaEditorSourceTypePersonnel;

            var cat = field.Catalog;
            // A field whose catalog is table 126 with primary key field FId 5 is also a personnel
            // field; a non-null catalog must have a CatalogPkField.
            if (cat != null && cat.TableNo == 126 && cat.CatalogPkField.FId == 5)
                return FormulaEditorSourceType.FormulaEditorSourceTypePersonnel;

            switch (field.FieldType)
            {
                case FieldType.Date:
                    return FormulaEditorSourceType.FormulaEditorSourceTypeDate;

                case FieldType.Time:
                    return FormulaEditorSourceType.FormulaEditorSourceTypeTime;

                // Currency shares the Decimal source type, just as SmallNumber shares Numeric
                // below.
                case FieldType.Decimal:
                case FieldType.Currency:
                    return FormulaEditorSourceType.FormulaEditorSourceTypeDecimal;

                case FieldType.Number:
                case FieldType.SmallNumber:
                    return FormulaEditorSourceType.FormulaEditorSourceTypeNumeric;

                // This type is listed only for clarity and shares the Default result.
                case FieldType.String:

                default:
                    return FormulaEditorSourceType.FormulaEditorSourceTypeDefault;
            }
        }
    }
}
