using System;
using ZalroNor.Context;

namespace ZalroNor.ServerAPI
{
    /// <summary>
    /// executes a rule on the server
    /// </summary>
    public interface IRuleForwarder
    {
        /// <summary>
        /// for vfp backwards compatibility
        /// </summary>
        /// <param name="objCatTblNo">objcat id, if null, the global rule is chosen</param>
        /// <param name="transTblNo">transaction table id</param>
        /// <param name="id">rule id</param>
        /// <param name="serializableAppContext">serializable context, null possible</param>
        /// <param name="args">ruleargs</param>
        void ExecuteSpecificRule(int? objCatTblNo, int? transTblNo, bool isUtrans
            , string id, IAppContext serializableAppContext, params object[] args);

        /// <summary>
        /// executes rule on server using rulemanagement layer (id -> objcat,transtbl)
        /// </summary>
        /// <param name="id">rule id</param>
        /// <param name="serializableAppContext">serializable context, null possible</param>
        /// <param name="args">ruleargs</param>
        void ExecuteRule(string id, IAppContext serializableAppContext, params Object[] args);
    }
}
