/*
 * Selector item contract: compare against a value and produce string form.
 */
namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
  public interface ISelectorItem
  {
    bool IsValueEqual(object value);

    string GetStringValue();
  }
}
