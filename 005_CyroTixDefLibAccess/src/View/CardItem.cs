/*
 * Gives card items a grid position as column, row and spans, fixed at construction. CardLine adds
 * the core line definition and computes once whether the line is vertical.
 */
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View
{
    public abstract class CardItem
    {
        #region Properties
        public int Column { get; }
        public int Row { get; }
        public int Colspan { get; }
        public int Rowspan { get; }
        #endregion

        #region Constructors
        protected CardItem(int column, int row, int colSpan, int rowSpan)
        {
            Column = column;
            Row = row;
            Colspan = colSpan;
            Rowspan = rowSpan;
        }
        #endregion
    }

    public class CardLine : CardItem
    {
        #region Properties
        public Core.View.CardLine Line { get; }

        public bool IsVertical { get; }
        #endregion

        #region Constructors
        public CardLine(Core.View.CardLine cardLine) : base(cardLine.Column, cardLine.Row, cardLine.Colspan, cardLine.Rowspan)
        {
            Line = cardLine;
            // Any orientation other than Vertical counts as not vertical.
            IsVertical = Line.Orientation == CardLineOrientation.Vertical;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Spans in the text come from the core line, which the constructor also used for the
            // base spans.
            return $"[CardLine(IsVertical={IsVertical},Colspan={Line.Colspan},Rowspan={Line.Rowspan})]";
        }
        #endregion
    }
}
