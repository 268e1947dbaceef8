using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Toolkit;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    /// <summary>
    /// Soll genutzt werden, wenn von Datenanbindungen auf globale Ressourcen zugegriffen wird,
    /// welche wir nur ungern an das entsprechende Objekt attachen wollen bzw. aufgrund des
    /// persistieren in die interne DB mit Attachments nicht serialisierbar ist.
    /// </summary>
    public static class DefDbExtensions
    {
        /// <summary>
        /// One entry per type T, each holding pairs of a weak reference to the owner object and the
        /// attached value. The weak key lets the owner be collected; the attached value is held
        /// strongly until the entry is pruned.
        /// </summary>
        private static readonly List<KeyValuePair<Type, List<KeyValuePair<WeakReference, object>>>> AttachCache = new List<KeyValuePair<Type, List<KeyValuePair<WeakReference, object>>>>();

        /// <summary>
        /// Returns the first value of type T attached to o that matches search, otherwise builds
        /// one with buildUp and attaches it. The cache is a plain static list with no locking.
        /// </summary>
        public static T Attach<T>(this object o, Predicate<T> search, Func<T> buildUp)
        {
            if (o == null)
            {
                throw new ArgumentNullException(nameof(o));
            }

            if (search == null)
            {
                throw new ArgumentNullException(nameof(search));
            }

            if (buildUp == null)
            {
                throw new ArgumentNullException(nameof(buildUp));
            }

            // Eigentlich ein Event "Untergang" wobei WeakRef nicht mehr das referenzierte Objekt enthält, muss natürlich von GC aufgerufen werden...
            AttachCache.ForEach(item => item.Value.RemoveAll(iitem => !iitem.Key.IsAlive));
            var list = AttachCache.Where(t => t.Key == typeof(T)).Select(t => t.Value);
            List<KeyValuePair<WeakReference, object>> lst = null;
            if (list.Any())
            {
                lst = list.FirstOrDefault();
            }

            if (lst == null)
            {
                lst = new List<KeyValuePair<WeakReference, object>>();
                AttachCache.Add(new KeyValuePair<Type, List<KeyValuePair<WeakReference, object>>>(typeof(T), lst));
            }

            // Matching is by reference equality with o, so an equal but distinct object gets its
            // own attachments.
            foreach (var fv in lst.Where(store => store.Key.IsAlive && store.Key.Target == o).Where(store => search((T)store.Value)).Select(store => store.Value))
            {
                return (T)fv;
            }

            // buildUp runs on every miss; values it returns are stored even if another entry for o
            // with the same type already exists.
            var nT = buildUp();
            lst.Add(new KeyValuePair<WeakReference, object>(new WeakReference(o), nT));
            return nT;
        }

        /// <summary>
        /// Drops every attachment of o across all types, and prunes dead entries along the way.
        /// </summary>
        public static void RemoveAttachments(this object o)
        {
            AttachCache.ForEach(item => item.Value.RemoveAll(iitem => !iitem.Key.IsAlive || iitem.Key.Target == o));
        }
    }
}
