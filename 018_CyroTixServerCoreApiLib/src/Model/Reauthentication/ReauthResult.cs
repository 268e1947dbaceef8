/*
 * Bundles a SecurityToken with a new salt. The constructor sets both, and the public setters still
 * allow later changes.
 */
using System;
using CyroTix.Framework.Session;

namespace CyroTix.Server.CoreApi.Lib.Model.Reauthentication
{
    [Serializable]
    public class ReauthResult
    {
        public ReauthResult(SecurityToken session, string newSalt)
        {
            Session = session;
            Salt = newSalt;
        }

        public string Salt { get; set; }

        public SecurityToken Session { get; set; }
    }
}
