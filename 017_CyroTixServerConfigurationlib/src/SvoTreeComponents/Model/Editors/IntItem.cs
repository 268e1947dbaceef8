/*
 * Defines an integer selection item whose string form is its value in decimal.
 */
namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [System.Serializable]
    public class IntItem : SelectorItemAdapter<int>
    {
        public override string GetStringValue()
        {
            return Value.ToString();
        }

    }
}
