/*
 * Wraps a core card-range definition and builds access-layer collections from it on demand: row
 * and column definitions, labels, values and a combined list of card items. The constructor only
 * stores the base and creates empty field lists. WireUp must run with the owning CardView before
 * anything that reads fields or the card view is used, because it fills CardFields,
 * CardDrawnFields and CardLines and assigns navigation order. Derived properties are cached on
 * first read, so reading Labels, Values or CardItems before WireUp caches empty lists. Name
 * prefers a UTrans entry from the owning OTrans, then the base name, then the card view's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Serialization.Information;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
  public class CardRange
  {
    /* ===========================================================================================
     * MEMBERS
     * ===========================================================================================
     */
    [NonSerialized] [LanronoNonSerialized] private volatile MultiLangString _name;
    /// <summary>
    /// Lazy caches for the getters below, where null means not built yet. Both attributes keep them
    /// out of serialization.
    /// </summary>
    [NonSerialized] [LanronoNonSerialized] private volatile List<RowDefinition> _rowDefinitions;
    [NonSerialized] [LanronoNonSerialized] private volatile List<ColumnDefinition> _columnDefinitions;
    [NonSerialized] [LanronoNonSerialized] private volatile List<IValue> _values;
    [NonSerialized] [LanronoNonSerialized] private volatile List<CardItem> _cardItems;
    [NonSerialized] [LanronoNonSerialized] private volatile string _ruleId;
    [NonSerialized] [LanronoNonSerialized] private List<ILabel> _labels;
    [NonSerialized] [LanronoNonSerialized] private string _identifier;
    [NonSerialized] [LanronoNonSerialized] private MultiLangString _shortCut;

    /* ===========================================================================================
     * PROPERTIES
     * ===========================================================================================
     */
    public bool IsVisible => CardRangeBase.IsVisible;
    public Core.View.CardRange CardRangeBase { get; }
    /// <summary>
    /// Any non-positive base value becomes 1, so 0 gives 1 and 5 stays 5.
    /// </summary>
    public int NbVisibleRecords => CardRangeBase.NbVisibleRecords > 0 ? CardRangeBase.NbVisibleRecords : 1;
    /// <summary>
    /// Any non-positive base value becomes -1.
    /// </summary>
    public int MinHeight => CardRangeBase.MinHeight > 0 ? CardRangeBase.MinHeight : -1;
    public List<RowDefinition> RowDefinitions
    {
      get
      {
        // On first read, each core row definition is wrapped. A null base list gives an empty
        // cached list rather than null.
        if (_rowDefinitions != null)
          return _rowDefinitions;

        var rowDefinitions = new List<RowDefinition>();
        if (CardRangeBase.RowDefinitions != null)
          foreach (var rowDefinition in CardRangeBase.RowDefinitions)
            rowDefinitions.Add(new RowDefinition(rowDefinition));
        _rowDefinitions = rowDefinitions;
        return rowDefinitions;
      }
    }

    public List<ColumnDefinition> ColumnDefinitions
    {
      get
      {
        // Same lazy pattern as RowDefinitions, applied to columns.
        if (_columnDefinitions != null)
          return _columnDefinitions;

        var columnDefinitions = new List<ColumnDefinition>();
        if (CardRangeBase.ColumnDefinitions != null)
          foreach (var columnDefinition in CardRangeBase.ColumnDefinitions)
            columnDefinitions.Add(new ColumnDefinition(columnDefinition));
        _columnDefinitions = columnDefinitions;
        return columnDefinitions;
      }
    }

    /// <summary>
    /// Reads CardView, so it needs WireUp first. Any range whose card view belongs to a
    /// DefViewUTrans reports UTrans, whatever type the base declares.
    /// </summary>
    public CardRangeType RangeType => this.CardView.DefView is DefViewUTrans
      ? CardRangeType.UTrans
      : CardRangeBase.RangeType;

    /// <summary>
    /// Looks up the loaded UTrans view by the owning DefView's table number. Every other range type
    /// gets null.
    /// </summary>
    public DefViewUTrans UTrans => RangeType == CardRangeType.UTrans
      ? this.CardView.DefView.ViewWorld.LoadedUTranses[this.CardView.DefView.TableNo]
      : null;
    public DefViewTrans OTrans { get; internal set; }

    public MultiLangString Name
    {
      get
      {
        if (_name != null)
          return _name;
        MultiLangString name = null;
        // The UTrans lookups run only when both UTrans and OTrans are available.
        if (UTrans != null && OTrans != null)
        {
          // Searches the OTrans card view for a core range whose UTransTableNo matches this UTrans
          // table.
          var cardRange = Enumerable.FirstOrDefault<Core.View.CardRange>(OTrans.DefViewBase.CardView.CardRanges,
            (Core.View.CardRange r) => r.UTransTableNo == UTrans.TableNo);
          if (cardRange?.Name != null && !string.IsNullOrEmpty(cardRange.Name.ToString()))
            name = new MultiLangString(cardRange.Name, false);
          else
          {
            // Fallback: the UTrans child of the OTrans table whose base table number equals this
            // UTrans table. The cast requires OTrans.DefDb to be a DefDbTrans.
            var uTransChild =
              Enumerable.FirstOrDefault<Db.UTransChild>(((DefDbTrans) OTrans.DefDb).UTranses,
                (Db.UTransChild ut) => ut.BaseUTransChild.TableNo == UTrans.DefDb.TableNo);
            if (uTransChild != null)
              name = uTransChild.Name;
          }

          // A name is cached here only when one of the two lookups found it. Otherwise control
          // falls through to the base name or card view name.
          if (name != null)
          {
            _name = name;
            return name;
          }
        }

        name = CardRangeBase.Name != null ? new MultiLangString(CardRangeBase.Name, false) : this.CardView.Name;
        _name = name;
        return name;
      }
    }
    /// <summary>
    /// An identifier passed to the constructor wins. Otherwise the base identifier is used, or an
    /// empty string when that is null, so the result is never null.
    /// </summary>
    public string Identifier => _identifier ?? (_identifier = CardRangeBase.Identifier ?? string.Empty);
    public string RuleId
    {
      // A null base RuleId is not cached and is read again on every call, unless the internal
      // setter has stored a value.
      get => _ruleId ?? (_ruleId = CardRangeBase.RuleId);
      internal set => _ruleId = value;
    }

    public MultiLangString Shortcut =>
      _shortCut ?? (_shortCut = CardRangeBase.Shortcut != null
        ? new MultiLangString(CardRangeBase.Shortcut, false)
        : MultiLangString.Empty);
    public List<CardField> CardFields { get; }
    public List<CardLine> CardLines { get; }
    public List<CardDrawnField> CardDrawnFields { get; }
    public List<ILabel> Labels
    {
      get
      {
        if (_labels != null)
          return _labels;

        var labels = new List<ILabel>();
        foreach (var cardField in CardFields)
        {
          // Keeps only labels that exist and sit in a valid grid cell: non-negative row and column
          // and positive spans. A label at Row -1 or with Colspan 0 is skipped.
          if (cardField.Label == null
              || cardField.Label.Row <= -1
              || cardField.Label.Column <= -1
              || cardField.Label.Rowspan <= 0
              || cardField.Label.Colspan <= 0)
            continue;
          labels.Add(cardField.Label);
        }
        _labels = labels;

        return labels;
      }
    }

    public List<IValue> Values
    {
      get
      {
        if (_values != null)
          return _values;

        var values = new List<IValue>();
        foreach (var cardField in CardFields)
        {
          // Uses the same cell filter as Labels, applied to values.
          if (cardField.Value == null
              || cardField.Value.Row <= -1
              || cardField.Value.Column <= -1
              || cardField.Value.Rowspan <= 0
              || cardField.Value.Colspan <= 0)
            continue;
          values.Add(cardField.Value);
        }
        _values = values;

        return values;
      }
    }

    public List<CardItem> CardItems
    {
      get
      {
        if (_cardItems != null)
          return _cardItems;

        var cardItems = new List<CardItem>();

        foreach (var cardField in CardFields)
        {
          // Unlike Labels and Values, each field's value and label are added without the null and
          // position checks.
          cardItems.Add(cardField.Value);
          cardItems.Add(cardField.Label);

          var unit = cardField.Unit;
          // A unit is added only if it sits in a valid cell and has a non-empty name.
          if (unit != null 
              && unit.Row > -1
              && unit.Column > -1
              && unit.Rowspan > 0
              && unit.Colspan > 0
              && unit.Name != null
              && !unit.Name.IsEmpty())
            cardItems.Add(unit);
        }

        foreach (var drawnField in CardDrawnFields)
        {
          // Drawn fields outside a valid cell are skipped.
          if (drawnField.Column <= -1
              || drawnField.Row <= -1
              || drawnField.Colspan <= 0
              || drawnField.Rowspan <= 0)
            continue;

          cardItems.Add(drawnField);
        }

        foreach (var cardLine in CardLines)
        {
          cardItems.Add(cardLine);
        }

        // Order is value, label and unit for each field, then drawn fields, then lines.
        _cardItems = cardItems;
        return cardItems;
      }
    }
    public CardView CardView { get; private set; }
    public int PackageId => CardRangeBase.PackageId;

    /// <summary>
    /// A new random value for each instance, so two ranges that wrap the same base still differ.
    /// </summary>
    public Guid Guid { get; }

    /* ===========================================================================================
     * CONSTRUCTORS
     * ===========================================================================================
     */
    public CardRange(Core.View.CardRange cardRangeBase)
    {
      CardRangeBase = cardRangeBase;
      CardFields = new List<CardField>();
      CardDrawnFields = new List<CardDrawnField>();
      CardLines = new List<CardLine>();
      Guid = Guid.NewGuid();
    }

    public CardRange(Core.View.CardRange cardRangeBase, string identifier)
      : this(cardRangeBase)
    {
      // Overrides the base identifier. CardTab uses this to keep a tab's own identifier on a
      // borrowed UTrans range.
      _identifier = identifier;
    }

    /* ===========================================================================================
     * METHODS
     * ===========================================================================================
     */
    internal void WireUp(CardView cardView)
    {
      // Set first, because RangeType, UTrans and the drawn-field lookups below read CardView.
      CardView = cardView;

      // Base fields whose FId does not resolve in the table's DefDb are dropped.
      if (CardRangeBase.CardFields != null)
      foreach (var baseCardField in CardRangeBase.CardFields)
      {
        Field field = cardView.DefView.DefDb.FieldsFId(baseCardField.FId);
        if (field == null)
          continue;

        CardFields.Add(new CardField(baseCardField, field));
      }

      // Numbers cells column by column, rows inside each column, and skips empty cells. In a 2x2
      // grid with all cells filled, the order is c0r0=0, c0r1=1, c1r0=2, c1r1=3. Only the first
      // field found in a cell gets a number.
      int navOrder = 0;
      for (int col = 0; col < ColumnDefinitions.Count; col++)
      {
        for (int row = 0; row < RowDefinitions.Count; row++)
        {
          int col1 = col; int row1 = row;
          var cardField = CardFields.Find(f => f.Value.Column == col1 && f.Value.Row == row1);

          if (cardField == null)
            continue;

          cardField.Value.NavigationOrder = navOrder;
          navOrder++;
        }
      }

      if(CardRangeBase.DrawnFields != null)
      {
        foreach(var baseDrawnField in CardRangeBase.DrawnFields)
        {
          // A catalog drawn field (FId 0 with Label or Unit display) takes its caption from a
          // field in the catalog's table. RefField finds the local field whose Catalog names that
          // table, and CatField picks the field there. Any failed lookup skips the entry.
          if (baseDrawnField.FId == 0 && ((baseDrawnField.Display == DisplayElement.Label) || (baseDrawnField.Display == DisplayElement.Unit)))
          {
            //catalog field
            Field catField = this.CardView.DefView.DefDb.FieldsFId(baseDrawnField.RefField);
            if ((catField == null) || (catField.Catalog == null)) continue;

            Field cField = this.CardView.DefView.ViewWorld.DbWorld.Tables[catField.Catalog.TableNo].Fields.FirstOrDefault((cf) => cf.FId == baseDrawnField.CatField);
            if (cField == null) continue;
            // Label display uses the catalog field's name, and Unit display uses its unit.
            var caption = baseDrawnField.Display == DisplayElement.Label ? cField.Name : cField.Unit;
            CardDrawnFields.Add(new CardDrawnField(baseDrawnField, null, caption));
            continue;
          }

          // Every other drawn field is resolved by FId, and the lookup result is passed on even
          // when it is null.
          CardDrawnFields.Add(new CardDrawnField(baseDrawnField, cardView.DefView.DefDb.DrawnFieldsFId(baseDrawnField.FId), null));
        }
      }

      if(CardRangeBase.CardLines != null)
      {
        foreach (var cardLine in CardRangeBase.CardLines)
        {
          CardLines.Add(new CardLine(cardLine));
        }
      }
    }

    public override string ToString()
    {
      // Reads Name and RangeType, so it needs WireUp first.
      return "Range: " + Name + " (" + RangeType + ")";
    }
  }
}
