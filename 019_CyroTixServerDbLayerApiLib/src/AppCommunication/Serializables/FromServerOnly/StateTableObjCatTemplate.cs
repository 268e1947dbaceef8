/*
 * Holds a template for an object or catalog, created with a null parent catalog, together with a
 * list of trans templates. Every access to the list locks on it. Transes returns a copied array,
 * so callers can iterate it while other threads add or remove entries.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using System;
using System.Collections.Generic;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    [Serializable]
    public sealed class StateTableObjCatTemplate : StateTableTemplate
    {
        private readonly List<StateTableTransTemplate> _transes = new List<StateTableTransTemplate>();

        public StateTableObjCatTemplate(DefDb defDb, Guid? guid) : base(defDb, (DefDbObjCat) null, guid) { }

        public StateTableTransTemplate[] Transes
        {
            get
            {
                lock (_transes)
                {
                    return _transes.ToArray();
                }
            }
        }

        public void AddTrans(StateTableTransTemplate transTemplate)
        {
            lock (_transes)
            {
                _transes.Add(transTemplate);
            }
        }

        public void RemoveTrans(StateTableTransTemplate transTemplate)
        {
            lock (_transes)
            {
                // Removes only the first equal entry, and nothing stops the same template from
                // being added twice.
                _transes.Remove(transTemplate);
            }
        }
    }
}
