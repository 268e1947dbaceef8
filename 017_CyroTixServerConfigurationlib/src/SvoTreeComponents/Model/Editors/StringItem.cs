namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// A text choice of a string selector; it is stored as its text.
    /// </summary>
    [System.Serializable]
    public class StringItem : SelectorItemAdapter<string>
    {
        public override string GetStringValue()
        {
            return Value;
        }
    }
}
