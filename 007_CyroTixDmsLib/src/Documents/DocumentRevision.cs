/*
 * Serializable holder for one revision entry: revision text, descriptions, user, and start both as
 * text and as an Intervall.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.DB;
using System;

namespace CyroTix.Dms.Lib.Documents
{
    [Serializable]
    public class DocumentRevision
    {
        public DocumentRevision()
        {

        }

        /// <summary>
        /// The parameter order (revision, allDesc, user, startAt, desc, startTime) differs from the
        /// property order; desc fills Description.
        /// </summary>
        public DocumentRevision(string revision, string allDesc, string user, string startAt, string desc, Intervall startTime)
        {
            Revision = revision;
            AllDesc = allDesc;
            User = user;
            StartAt = startAt;
            Description = desc;
            StartTime = startTime;
        }

        #region Properties

        public String Revision { get; set; }
        public String AllDesc { get; set; }
        public String StartAt { get; set; }
        public Intervall StartTime { get; set; }
        public String Description { get; set; }
        public String User { get; set; }

        #endregion
    }
}
