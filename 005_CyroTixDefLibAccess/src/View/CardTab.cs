/*
 * Wraps a core card tab and resolves its ranges lazily. A tab tied to a transaction table
 * (TransTableNo > 0) reuses the ranges of that transaction's normal card view. Otherwise it builds
 * and wires a CardRange for each visible core range; UTrans-typed ranges borrow the first range of
 * the UTrans view's card view. Ranges and Name are cached on first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
  public class CardTab
  {
    /* ===========================================================================================
     * MEMBERS
     * ===========================================================================================
     */
    private MultiLangString _name;
    [NonSerialized]
    [LanronoNonSerialized]
    private volatile List<CardRange> _ranges;

    /* ===========================================================================================
     * PROPERTIES
     * ===========================================================================================
     */
    public Core.View.CardTab CardTabBase { get; }
    public CardView CardView { get; }
    public List<CardRange> CardRanges
    {
      get
      {
        if (_ranges != null)
          return _ranges;

        List<CardRange> ranges;
        if (CardTabBase.TransTableNo > 0)
        {
          DefViewTrans transView = this.CardView.DefView.ViewWorld.Transes(CardTabBase.TransTableNo);
          // A missing trans view gives an empty list. Otherwise the returned list is the same
          // instance the trans card view holds, so changes to it are shared.
          ranges = transView == null ? new List<CardRange>() : ((CardViewNormal) (transView.CardView)).CardRanges;
        }
        else
        {
          ranges = new List<CardRange>();
          foreach (var range in this.CardTabBase.CardRanges)
          {
            // Hidden core ranges never produce a CardRange.
            if (!range.IsVisible)
              continue;

            if (range.RangeType == Common.Enum.CardRangeType.UTrans)
            {
              // The UTrans view's card view must have at least one range. Its base gets this tab's
              // UTransTableNo written onto it, which changes an object shared with that UTrans
              // view.
              var uTransRange = ((CardViewNormal) this.CardView.DefView.ViewWorld.UTranses(range.UTransTableNo).CardView).CardRanges[0];
              uTransRange.CardRangeBase.UTransTableNo = range.UTransTableNo;
              // The new range keeps this tab's identifier but is wired to the UTrans view's card
              // view, not to this tab's.
              var r = new CardRange(uTransRange.CardRangeBase, range.Identifier);
              r.WireUp(uTransRange.CardView);
              ranges.Add(r);
            }
            else
            {
              var r = new CardRange(range);
              r.WireUp(this.CardView);
              ranges.Add(r);
            }
          }
        }

        _ranges = ranges;
        return ranges;
      }
    }
    public MultiLangString Name
    {
      get
      {
        // Falls back from the base name to the card view name for plain tabs. For trans tabs it
        // uses the name of the matching trans child, where the cast needs a DefDbObjCat and First
        // throws if no child matches.
        return _name ?? (_name = CardTabBase.Name != null
                 ? new MultiLangString(CardTabBase.Name, false)
                 : CardTabBase.TransTableNo == 0
                   ? this.CardView.Name
                   : ((DefDbObjCat)this.CardView.DefView.DefDb).Transes.First(child => child.Trans.TableNo == CardTabBase.TransTableNo).Name);
      }
    }
    /// <summary>
    /// Not cached, so each read builds a new string object.
    /// </summary>
    public MultiLangString Shortcut =>
      CardTabBase.Shortcut != null
        ? new MultiLangString(CardTabBase.Shortcut, false)
        : MultiLangString.Empty;
    public int[] PackageId => CardTabBase.PackageId;

    /* ===========================================================================================
     * CONSTRUCTORS
     * ===========================================================================================
     */
    public CardTab(CardView cardView, Core.View.CardTab cardTabBase)
    {
      CardView = cardView;
      CardTabBase = cardTabBase;
    }

    /* ===========================================================================================
     * METHODS
     * ===========================================================================================
     */
    public override string ToString()
    {
      return CardTabBase.TransTableNo > 0
        ? "Tab:" + Name + " (" + CardTabBase.TransTableNo + ")"
        : "Tab:" + Name + " (" + this.CardView.DefView.TableNo + ")";
    }

    /// <summary>
    /// Gives 0 when there is no base tab, matching the plain-tab case.
    /// </summary>
    public int TransTableNo => CardTabBase?.TransTableNo ?? 0;
  }
}
