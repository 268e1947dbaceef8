/*
 * Extends DefDb with a lookup that returns its Fields for four recognised kinds and an empty list
 * for anything else.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using DbFld = CyroTix.DefLib.Access.Db.Field;

namespace CyroTix.Vfm.Common
{
    public static class DefDbOppExtenstion
    {

        #region «Methods»


        /// <summary>
        /// Returns all avialable Fields
        /// </summary>
        public static List<DbFld> AvailableFields( this DefDb defDb, string userid=null )
        {
            if ( (defDb as DefDbObject) != null )
                return defDb.Fields;
            if ( (defDb as DefDbTrans) != null )
                return defDb.Fields;
            if ( (defDb as DefDbUTrans) != null )
                return defDb.Fields;
            if ( (defDb as DefDbObjCat) != null )
                return defDb.Fields;
            // A null defDb also lands here, because each as cast then yields null, so callers get
            // an empty list rather than an exception.
            return new List<DbFld>();
        }


        #endregion
    }
}
