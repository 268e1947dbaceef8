/*
 * Lets scripts pick one of two values by a boolean condition.
 */
namespace CyroTix.Toolkit.Scripting
{
    public class RubyUtilApi
    {
        public object Iif(bool condition, object retTrue, object retFalse)
        {
            return condition ? retTrue : retFalse;
        }
    }
}
