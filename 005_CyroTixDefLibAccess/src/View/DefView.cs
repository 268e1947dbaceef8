/*
 * Abstract base that assembles every view of one definition table. The constructor resolves the
 * DefDb by table number, picks an object/catalog or a normal card view, and creates optional views
 * only when the core defines them. A search view is always created. CardView.WireUp runs last so
 * wiring sees the finished view. Erb, mobile and UTrans table views are also created lazily on
 * first read, and the selection and overview getters dispatch on the runtime subtype.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;
using MobileView = CyroTix.DefLib.Access.View.Mobile.MobileView;

namespace CyroTix.DefLib.Access.View
{
  public abstract class DefView
  {
    private MultiLangString _name;
    private ErbView _erbView;
    private MobileView _mobileView;
    private MobileUtransTableView _mobileUtransTableView;
    private UtransTableView _utransTableView;

    /// <summary>
    /// Leaves every property unset.
    /// </summary>
    public DefView()
    {
    }

    protected DefView(DefViewWorld viewWorld, Core.View.DefView defView)
    {
      DefViewBase = defView;
      ViewWorld = viewWorld;
      // The table number must exist in DbWorld.Tables.
      DefDb = viewWorld.DbWorld.Tables[defView.TableNo];
      // Catalog and Object definitions get CardViewObjCat. Every other type gets CardViewNormal.
      CardView = defView.DefType != DefTypes.Catalog && defView.DefType != DefTypes.Object
        ? ((CardView) new CardViewNormal(this))
        : new CardViewObjCat(this);

      if (defView.CatalogView != null)
        CatalogView = new CatalogView(this);
      if (defView.PropertyView != null)
        PropertyView = new PropertyView(this);

      SearchView = new SearchView(this);

      if (defView.CadView != null)
        CadView = new CadView(this);
      if (defView.ErbView != null)
        _erbView = new ErbView(this);

      // Runs after all other views are built, so wiring can read any of them.
      CardView.WireUp(this);
    }

    public MultiLangString Name => _name ?? (_name = DefViewBase.Name != null
                                     ? new MultiLangString(DefViewBase.Name, false)
                                     : DefDb.Name);
    public DefViewWorld ViewWorld { get; }
    public DefDb DefDb { get; }
    public Core.View.DefView DefViewBase { get; }

    #region Main Views
    public int TableNo => DefDb.TableNo;
    public CardView CardView { get; }
    public CatalogView CatalogView { get; }
    public PropertyView PropertyView { get; }
    public SearchView SearchView { get; }
    public CadView CadView { get; }
    public ErbView ErbView
    {
      get
      {
        // When the core defines no ErbView, the first read creates a default with a single
        // ErbRange built with null and caches it.
        if ( _erbView != null )
          return _erbView;

        _erbView = new ErbView( this );
        _erbView.Ranges.Add( new ErbRange( _erbView, null ) );
        return _erbView;
      }
    }

    #endregion Main Views

    #region Extra Views
    public MobileView MobileView
    {
      get
      {
        if ( _mobileView != null )
          return _mobileView;

        _mobileView = new MobileView( this );
        return _mobileView;
      }
    }
    public MobileUtransTableView MobileUtransTableView
    {
      get
      {
        // Only UTrans views have this view. All others return null.
        if ( !( this is DefViewUTrans ) )
          return null;

        if ( _mobileUtransTableView != null )
          return _mobileUtransTableView;

        _mobileUtransTableView = new MobileUtransTableView( this );
        return _mobileUtransTableView;
      }
    }
    public UtransTableView UtransTableView
    {
      get
      {
        // Same UTrans-only rule as MobileUtransTableView, created once on first read.
        if(this is DefViewUTrans)
        {
          if(_utransTableView == null)
          {
            _utransTableView = new UtransTableView(this);
          }
          return _utransTableView;
        }

        return null;
      }
    }
    #endregion Extra Views
    public int PackageId => DefViewBase.PackageId;
    public override string ToString() => TableNo + " (" + DefDb.Name + ")";
    /// <summary>
    /// Returns null for any subtype not listed.
    /// </summary>
    public SelectionView GetSelectionView()
    {
      if ( this is DefViewObjCat )
        return ( ( DefViewObjCat )this ).SelectionView;
      if ( this is DefViewTrans )
        return ( ( DefViewTrans )this ).SelectionView;
      if ( this is DefViewUTrans )
        return ( ( DefViewUTrans )this ).SelectionView;
      if ( this is DefViewOther )
        return ( ( DefViewOther )this ).SelectionView;

      return null;
    }
    public OverviewView GetOverviewView()
    {
      if ( this is DefViewObjCat )
        return ( ( DefViewObjCat )this ).OverviewView;
      if ( this is DefViewTrans )
        return ( ( DefViewTrans )this ).OverviewView;
      if ( this is DefViewUTrans )
        return ( ( DefViewUTrans )this ).OverviewView;
      if ( this is DefViewOther )
        return ( ( DefViewOther )this ).OverviewView;
      return null;
    }
    /// <summary>
    /// Re-runs wiring on the existing CardView. The other views are not rebuilt.
    /// </summary>
    public void Reset() => CardView.WireUp( this );
  }
}
