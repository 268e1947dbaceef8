/*
 * Pairs a core catalog field with its resolved database field. Table number, name and display type
 * come from the database field whenever the core value is unset.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Core.Enum;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
  public class CatalogField : IViewField, IFieldBase
  {
    private MultiLangString _name;

    /// <summary>
    /// Leaves CatalogFieldBase and DbField unset, so properties that read them need the other
    /// constructor.
    /// </summary>
    public CatalogField()
    {
    }

    public CatalogField(Core.View.CatalogField catalogFieldBase, Field dbField)
    {
      CatalogFieldBase = catalogFieldBase;
      DbField = dbField;
      // A core table number below 1 means the database field's own table, so 0 becomes
      // dbField.Table.TableNo.
      TableNo = catalogFieldBase.TableNo < 1 ? dbField.Table.TableNo : catalogFieldBase.TableNo;
      CatalogSourceFId = catalogFieldBase.CatalogSourceFId;
    }

    public Core.View.CatalogField CatalogFieldBase { get; }
    public Field DbField { get; }
    public int FId => CatalogFieldBase.FId;
    public MultiLangString Name => _name ?? (_name = CatalogFieldBase.Name != null ? new MultiLangString(CatalogFieldBase.Name, false) : DbField.Name);
    public MultiLangString Tooltip => null;
    public int Width => CatalogFieldBase.Width;
    public int SortIndex => CatalogFieldBase.SortIndex;
    public int SearchPriority => CatalogFieldBase.Priority;
    public int TableNo { get; }
    public int CatalogSourceFId { get; }
    /// <summary>
    /// Default defers to the database field's display type. Any other value overrides it.
    /// </summary>
    public DisplayTypes DisplayType => CatalogFieldBase.DisplayType == DisplayTypes.Default
      ? DbField.DisplayType
      : CatalogFieldBase.DisplayType;
    public int[] PackageId => CatalogFieldBase.PackageId;
  }
}
