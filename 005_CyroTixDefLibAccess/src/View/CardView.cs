/*
 * Abstract base for a definition view's card layout. Subclasses supply the full field and
 * drawn-field arrays and implement WireUp. The constructor only captures the DefView and its core
 * card view, and Name falls back to the DefView's name.
 */
using CyroTix.Framework.Log;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
  public abstract class CardView
  {
    #region FIELDS

    private volatile MultiLangString _name;

    #endregion

    #region PROPERTIES

    public abstract CardField[] AllCardFields { get; }
    public abstract CardDrawnField[] AllCardDrawnFields { get; }

    public MultiLangString Name =>
      _name ?? (_name = CardViewBase.Name != null
                  ? new MultiLangString(CardViewBase.Name, false)
                  : this.DefView.Name);

    public DefView DefView { get; }
    public Core.View.CardView CardViewBase { get; }

    #endregion

    #region METHODS

    /// <summary>
    /// Called by DefView's constructor after its other views exist, and again by DefView.Reset.
    /// </summary>
    internal abstract void WireUp(DefView defView);

    protected CardView(DefView defView)
    {
      DefView = defView;
      CardViewBase = defView.DefViewBase.CardView;
    }

    public override string ToString() => DefView.ToString();

    #endregion
  }
}
