/*
 * Builds the catalog column list from the core catalog view. Each field is resolved either in the
 * view's own table or in the other known table it names. Fields that do not resolve are dropped,
 * and a null core field list leaves the list empty.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;
using DefView = CyroTix.DefLib.Access.View.DefView;

namespace CyroTix.DefLib.Access.View
{
  public class CatalogView
  {
    public CatalogView(DefView defView)
    {
      DefView = defView;
      CatalogViewBase = defView.DefViewBase.CatalogView;
      CatalogFields = new List<CatalogField>();
      if (CatalogViewBase.CatalogFields == null)
        return;
      foreach (var baseCatalogField in CatalogViewBase.CatalogFields)
      {
        // A field whose table number matches this view, or names a table missing from DbWorld, is
        // looked up in this view's own DefDb. Otherwise it is looked up in the named table.
        Field field = (baseCatalogField.TableNo == defView.TableNo || !defView.ViewWorld.DbWorld.Tables.ContainsKey(baseCatalogField.TableNo)
                ? defView.DefDb
                : defView.ViewWorld.DbWorld.Tables[baseCatalogField.TableNo])
            .FieldsFId(baseCatalogField.FId);
        if (field == null)
          continue;
        CatalogFields.Add(new CatalogField(baseCatalogField, field));
      }
    }

    public DefView DefView { get; }
    /// <summary>
    /// Not cached, so each read builds a new string object.
    /// </summary>
    public MultiLangString Name => CatalogViewBase.Name != null
      ? new MultiLangString(CatalogViewBase.Name, false)
      : DefView.Name;
    public Core.View.CatalogView CatalogViewBase { get; }
    public List<CatalogField> CatalogFields { get; }
  }
}
