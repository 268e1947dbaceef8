/*
 * Builds a drawable CAD layout from a DefView's core CAD definition. CadView wraps each core range
 * in a CadViewRange and then appends one further range. CadViewRange turns the core range's column
 * widths and row heights into running pixel offsets. It then places field labels, values, units,
 * lines and drawn text as CadItems at those offsets, sizing each from the cells it spans. A range
 * built without a view or core range gets only a multi-language placeholder name and no geometry.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Colors;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    public class CadView
    {
        public CadView(DefView defView)
        {
            DefView = defView;
            CadViewBase = defView.DefViewBase.CadView;
            // Ranges always ends up holding at least one element, because a further range is
            // appended after the core ranges.
            Ranges = new List<CadViewRange>();

            if(CadViewBase.Ranges != null)
            {
                foreach (Core.View.CadViewRange cr in CadViewBase.Ranges)
                {
                    Ranges.Add(new CadViewRange(this, cr));
                }
            }

            
            var maxRange =  Ranges
                .GetEnumerator().Current;

            // When either argument is null, the appended range takes the placeholder name and no
            // layout.
            Ranges.Add(new CadViewRange(maxRange?.CadView, maxRange?.CadViewRangeBase));
        }

        public Core.View.CadView CadViewBase { get; }

        public DefView DefView { get; }

        public List<CadViewRange> Ranges { get; }
    }

    /// <summary>
    /// One layout area, with its total size, colors and positioned drawing items.
    /// </summary>
    public class CadViewRange
    {
        private MultiLangString _name;

        public CadView CadView { get; }

        public Core.View.CadViewRange CadViewRangeBase { get; }

        public CadViewRange(CadView cadView, Core.View.CadViewRange cadViewRangeBase)
        {
            CadView = cadView;
            CadViewRangeBase = cadViewRangeBase;
            if(cadView == null || cadViewRangeBase == null)
            {
                // The early return leaves Background, Border and CadItems null and Width and
                // Height zero. Name then returns this placeholder without touching
                // CadViewRangeBase.
                _name = new MultiLangString
                        {
                            De = "<keinen>", En = "<none>", Es = "<nada>", Fr = "<rien>", Ru = "<--->"
                        }
                        ;
                return;
            }
                
             
            Background   = ColorWrapper.ParseColor(cadViewRangeBase.Background, true);
            Border       = ColorWrapper.ParseColor(cadViewRangeBase.Border,     true);

            // With no definitions the grid still has one column and one row, which get the
            // fallback sizes below.
            int cols = cadViewRangeBase.ColumnDefinitions == null ? 1 : cadViewRangeBase.ColumnDefinitions.Count;
            int rows = cadViewRangeBase.RowDefinitions    == null ? 1 : cadViewRangeBase.RowDefinitions.Count;

            double totalWidth = 0;
            double totalHeight = 0;

            // The lists hold running offsets starting at 0. Widths 50, 30 give columnPix 0, 50,
            // 80, so entry n is the left edge of column n and the last entry is the right edge.
            // Any column plus colspan (or row plus rowspan) used below must not exceed the column
            // or row count, or the list index throws.
            List<double> columnPix = new List<double> { 0 };
            List<double> rowPix = new List<double> { 0 };


            for (int c = 0; c < cols; c++)
            {
                // Missing width definitions fall back to 100, so the offsets and the total stay
                // defined.
                if(cadViewRangeBase.ColumnDefinitions == null || cadViewRangeBase.ColumnDefinitions.Count - 1 < c)
                {
                    // ERROR sollte nicht vorkommen es wurde nicht für alle Spalten eine Breite gesetzt
                    // einfach mal aus den Fingern gezogen: die Spalte wird 100 breit
                    columnPix.Add(columnPix[c] + 100);
                    totalWidth += 100;
                }
                else
                {
                    columnPix.Add(columnPix[c] + cadViewRangeBase.ColumnDefinitions[c].Width);
                    totalWidth += cadViewRangeBase.ColumnDefinitions[c].Width;
                }
            }

            for (int r = 0; r < rows; r++)
            {
                // Missing heights fall back to 15.
                if(cadViewRangeBase.RowDefinitions == null || cadViewRangeBase.RowDefinitions.Count - 1 < r)
                {
                    // ERROR sollte nicht vorkommen es wurde nicht für alle Reihen eine Höhe gesetzt
                    // einfach mal aus den Fingern gezogen: die Reihe wird 15 Hoch
                    rowPix.Add(rowPix[r] + 15);
                    totalHeight += 15;
                }
                else
                {

                    rowPix.Add(rowPix[r] + cadViewRangeBase.RowDefinitions[r].Height);
                    totalHeight += cadViewRangeBase.RowDefinitions[r].Height;
                }
            }

            if (cadViewRangeBase.CadFields != null)
            {
                if (CadItems == null) CadItems = new List<CadItem>();

                foreach (Core.View.CadField cf in cadViewRangeBase.CadFields)
                {
                    // The field is looked up by its FId. Only the label requires it to be found;
                    // the value and unit are placed even when it is null.
                    Db.Field field = cadView.DefView.DefDb.FieldsFId(((Core.View.FieldAdapter)cf).FId);

                    // A negative column or row means the label is not shown.
                    if (cf.LabelColumn > -1 && cf.LabelRow > -1 && field != null)
                    {
                        MultiLangString label = ChooseMls(((Core.View.FieldAdapter)cf).Name, field.Name);

                        if(label != null)     
                        {
                            // Width is taken up to the end of the last spanned cell: column 0
                            // with colspan 2 over widths 50, 30 gives 80 - 0 = 80. A span of 1
                            // gives the cell width.
                            double w = columnPix[cf.LabelColumn + cf.LabelColspan] - columnPix[cf.LabelColumn];
                            double h = rowPix[cf.LabelRow + cf.LabelRowspan] - rowPix[cf.LabelRow];

                            // Font size comes from CalcFontsize. Missing colors default to white
                            // for the light and black for the dark variant.
                            CadItems.Add(new CadLabel(columnPix[cf.LabelColumn], rowPix[cf.LabelRow], w, h,
                                                      cf.LabelXoffset, cf.LabelYoffset, CalcFontsize(cf.LabelFontSize, h, cf.LabelYoffset),
                                                      Lighter(cf.LightColorLabel), Darker(cf.DarkColorLabel), this, label));
                        }
                    }

                    // Values are placed whenever their cell is set, independent of the label.
                    if (cf.ValueColumn > -1 && cf.ValueRow > -1)
                    {
                        double w = columnPix[cf.ValueColumn + cf.ValueColspan] - columnPix[cf.ValueColumn];
                        double h = rowPix[cf.ValueRow + cf.ValueRowspan] - rowPix[cf.ValueRow];

                        CadItem v = new CadValue(columnPix[cf.ValueColumn], rowPix[cf.ValueRow], w, h,
                                                cf.ValueXoffset, cf.ValueYoffset, CalcFontsize(cf.ValueFontSize, h, cf.ValueYoffset),
                                                Lighter(cf.LightColorValue), Darker(cf.DarkColorValue), this, field);

                        if(v != null)         
                            CadItems.Add(v);
                    }

                    if (cf.UnitColumn > -1 && cf.UnitRow > -1)
                    {
                        // The view's unit is preferred over the database field's unit.
                        MultiLangString unit = ChooseMls(cf.Unit, field?.Unit);

                        if(unit != null)         
                        {
                            double w = columnPix[cf.UnitColumn + cf.UnitColspan] - columnPix[cf.UnitColumn];
                            double h = rowPix[cf.UnitRow + cf.UnitRowspan] - rowPix[cf.UnitRow];

                            CadItems.Add(new CadLabel(columnPix[cf.UnitColumn], rowPix[cf.UnitRow], w, h,
                                                      cf.UnitXoffset, cf.UnitYoffset, CalcFontsize(cf.UnitFontSize, h, cf.UnitYoffset),
                                                      Lighter(cf.LightColorUnit), Darker(cf.DarkColorUnit), this, unit));
                        }
                    }
                }
            }

            if (cadViewRangeBase.CadLines != null)
            {
                if (CadItems == null) CadItems = new List<CadItem>();

                foreach (Core.View.CadLine cf in cadViewRangeBase.CadLines)
                {
                    // Lines use the same span arithmetic as fields, over their own cell.
                    double w = columnPix[cf.Column + cf.Colspan] - columnPix[cf.Column];
                    double h = rowPix[cf.Row + cf.Rowspan] - rowPix[cf.Row];

                    CadItems.Add(new CadLine(columnPix[cf.Column], rowPix[cf.Row], w, h, Lighter(cf.LightColor),
                                             Darker(cf.DarkColor), this, cf));
                }
            }

            if (cadViewRangeBase.DrawnFields != null)
            {
                if (CadItems == null) CadItems = new List<CadItem>();

                foreach (Core.View.CadDrawnField cf in cadViewRangeBase.DrawnFields)
                {
                    // Drawn fields whose text is null or empty produce no item.
                    if(cf.Value != null && !string.IsNullOrEmpty(cf.Value.ToString()))
                    {
                        double w = columnPix[cf.Column + cf.Colspan] - columnPix[cf.Column];
                        double h = rowPix[cf.Row + cf.Rowspan]       - rowPix[cf.Row];

                        CadItems.Add(new CadLabel(columnPix[cf.Column], rowPix[cf.Row], w, h,
                                                  cf.Xoffset, cf.Yoffset, CalcFontsize(cf.FontSize, h, cf.Yoffset),
                                                  Lighter(cf.LightColor), Darker(cf.DarkColor), this, new MultiLangString(cf.Value, false)));
                    }
                }
            }

            // Total size is the sum of all column widths and row heights, fallbacks included, not
            // only the cells used by items.
            Width = totalWidth;
            Height = totalHeight;
        }

        private double CalcFontsize(double defFontSize, double cellHeight, double labelYoffset)
        {
            // An explicit positive size wins; otherwise the text fills the cell below its offset,
            // e.g. cell height 15 with y offset 3 gives 12.
            return defFontSize > 0 ? defFontSize : cellHeight - labelYoffset;
        }

        private ColorWrapper Lighter(string lightColor)
        {
            return string.IsNullOrEmpty(lightColor) ? ColorWrapper.White : ColorWrapper.ParseColor(lightColor, true);
        }

        private ColorWrapper Darker(string darkColor)
        {
            return string.IsNullOrEmpty(darkColor) ? ColorWrapper.Black : ColorWrapper.ParseColor(darkColor, true);
        }

        /// <summary>
        /// sind die DefView Strings vorhanden werden diese geliefert sonst die strings des DefDb Fields 
        /// Bei einen Label sind entsprechende Strings die Feldbezeichnung
        /// Bei einer Unit sind entsprechende Strings die Feldeinheit
        /// </summary>
        /// <param name="viewStr"> String der DefView</param>
        /// <param name="dbStr"> String der DefDb</param>
        /// <returns></returns>
        public MultiLangString ChooseMls(MultiLangString viewStr, MultiLangString dbStr)
        {
            // An empty view string yields null rather than falling back to the database string.
            // Only a null view string lets the database string be used. Either result is returned
            // as a new MultiLangString.
            if(viewStr == null)
            {
                if(dbStr == null)
                    return null;

                if(string.IsNullOrEmpty(dbStr.ToString()))
                    return null;
                    
                return new MultiLangString(dbStr, false);
            }

            if(string.IsNullOrEmpty(viewStr.ToString()))
                return null;

            return new MultiLangString(viewStr, false);
        }

        public MultiLangString Name
        {
            // Built lazily from the core range's name on first access and cached in _name.
            get { return _name ?? (_name = new MultiLangString(CadViewRangeBase.Name, false)); }
        }

        public string TransRangeName { get; set; }

        public int TransDefdbNo { get; set; }

        public List<CadItem> CadItems { get; }

        public DisplayPosition DisplayPosition
        {
            get
            {
                // DefKomma setzt null wenn kein Wert im View angegeben ist
                if (CadViewRangeBase == null)
                {
                    return DisplayPosition.None;
                }
                return CadViewRangeBase.DisplayPosition;
            }
        }

        public ColorWrapper Background { get; }

        public ColorWrapper Border { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
