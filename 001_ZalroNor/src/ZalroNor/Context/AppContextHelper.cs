using CyroTix.Toolkit.Consts;

namespace ZalroNor.Context
{
    /// <summary>
    /// A class to wrap find calls on application context so it will not explode, even
    /// if not initialized
    /// </summary>
    public static class AppContextHelper
    {
        /// <summary>
        /// Finds on application context so we will have a 
        /// no exception
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="env">context may be null</param>
        /// <param name="id">Data id</param>
        /// <returns>The object if found or null if context is not initialzed </returns>
        public static T Find<T>(IAppContext env, RuleArgNames id) where T : class
        {
            // A null context is treated as not initialized and yields null instead of throwing.
            if (env == null)
            {
                return null;
            }
            return env.Find<T>(id);
        }
    }
}
