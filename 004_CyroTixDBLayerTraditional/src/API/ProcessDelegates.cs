/*
 * Callback signatures for variable lookup by key, getting or setting values by an int fkenn, and
 * filling XML by XPath.
 */
namespace CyroTix.DBLayer.Traditional.API
{
	//-- Spezial-Delegaten --

	public delegate object ProcessGetVariable( string key );
	public delegate void ProcessSetValue(int fkenn, object value);
	public delegate string ProcessGetValue(int fkenn);

	public delegate void ProcessFillXml(string xpath, string value);
}
