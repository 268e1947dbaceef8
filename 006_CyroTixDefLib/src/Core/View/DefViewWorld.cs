/*
 * Holds the DefView of each table in a named definition world, keyed by table number, and lazily
 * fetches the world's ribbon through a caller-supplied delegate. Views come either from
 * ReadDefViewWorld, which loads every numbered .defview file in a folder, or from AddRange, which
 * adds views and wires each to its DefDb from a DefDbWorld. ClearCaches drops the cached ribbon so
 * the next Ribbon read asks the delegate again.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Framework.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public sealed class DefViewWorld
    {
        [LanronoNonSerialized]
        private readonly RequestRibbon _ribbonRequester;

        /// <summary>
        /// Cached result of _ribbonRequester; null means it has not been fetched yet.
        /// </summary>
        private Ribbon.Ribbon _ribbon;

        private readonly string _defWorldName;

        public DefViewWorld()
        {
        }

        public DefViewWorld(
            string defWorldName,
            RequestRibbon ribbonRequester)
            : this(defWorldName, new Dictionary<int, DefView>(), ribbonRequester)
        {
        }

        /// <summary>
        /// DefViews is always null on entry, so it starts as an empty dictionary here;
        /// ReadDefViewWorld assigns the loaded dictionary afterwards through an object initializer.
        /// </summary>
        public DefViewWorld(string defWorldName, Dictionary<int, DefView> views, RequestRibbon ribbonRequester)
        {
            _defWorldName = defWorldName;
            _ribbonRequester = ribbonRequester;
            if (DefViews == null)
            {
                DefViews = new Dictionary<int, DefView>();
            }
        }

        public Dictionary<int, DefView> DefViews { get; private set; }

        /// <summary>
        /// Returns null for a table without a view instead of throwing.
        /// </summary>
        public DefView this[int tableNo]
        {
            get
            {
                if (DefViews == null)
                {
                    DefViews = new Dictionary<int, DefView>();
                }
                if (!DefViews.ContainsKey(tableNo))
                {
                    return null;
                }
                return DefViews[tableNo];
            }
        }

        public Ribbon.Ribbon Ribbon
        {
            // Calls the requester with the world name on first access; a null result is not
            // cached, so the requester is asked again next time. Without a requester, only a value
            // set through the setter is returned.
            get
            {
                if (_ribbon == null && _ribbonRequester != null)
                {
                    _ribbon = _ribbonRequester(_defWorldName);
                }
                return _ribbon;
            }
            set
            {
                _ribbon = value;
            }
        }

        /// <summary>
        /// The first view for a table number wins; later views with the same TableNo are skipped
        /// and not wired. A view is wired to the DefDb with its own table number, or, for a Trans
        /// view without one, to the transaction DefDb whose MirrorTrans equals that number;
        /// otherwise it is added unwired. Wiring uses designerMode false, so in CardView a drawn
        /// field missing from the DefDb throws.
        /// </summary>
        public void AddRange(IEnumerable<DefView> defViews, DefDbWorld dbWorld)
        {
            if (DefViews == null)
            {
                DefViews = new Dictionary<int, DefView>();
            }
            foreach (var view in defViews)
            {
                if (!DefViews.ContainsKey(view.TableNo))
                {
                    DefViews.Add(view.TableNo, view);
                    if (dbWorld.DefDbs.ContainsKey(view.TableNo))
                    {
                        view.WireUp(dbWorld.DefDbs[view.TableNo], false, dbWorld.DefDbs);
                    }
                    else if (view.DefType == DefTypes.Trans)
                    {
                        var transDefDb =
                            dbWorld.DefDbs.Values.FirstOrDefault(
                                f => (f is DefDbTransBase) && ((DefDbTransBase)f).MirrorTrans == view.TableNo);
                        if (transDefDb != null)
                        {
                            view.WireUp(transDefDb, false, dbWorld.DefDbs);
                        }
                    }
                }
            }
        }

        public void ClearCaches()
        {
            _ribbon = null;
        }

        public static DefViewWorld ReadDefViewWorld(string name, string defViewPath)
        {
            // Keys come from each DefView's TableNo, not from the file name, and ToDictionary
            // throws ArgumentException if two files declare the same table.
            var views = ReadDefViews(defViewPath).ToDictionary(key => key.TableNo, val => val);

            return new DefViewWorld(name, views, null) {DefViews = views};
        }
    
        public static List<DefView> ReadDefViews(string defViewPath)
        {
            var result = new List<DefView>();
            // Only files directly inside defViewPath are read, and their order follows
            // Directory.GetFiles, which does not guarantee any order.
            var files = Directory.GetFiles(defViewPath, "*.defview", SearchOption.TopDirectoryOnly);
            int idx;

            var ser = new XmlSerializer(typeof(Def));
            foreach (var fileName in files)
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                // Accepts names made only of the digits 0 to 9 that fit in an int, e.g. "123";
                // "-5", " 12" and "3000000000" are skipped. The parsed number only filters files
                // and is not used afterwards.
                if (IsNumeric(name, true) && int.TryParse(name, out idx))
                {
                    try
                    {
                        using (var f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            using (var reader = new StreamReader(f))
                            {
                                var def = (Def) ser.Deserialize(reader);
                                result.Add(def.DefView);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any read or deserialization failure stops the whole load and is rethrown
                        // with the file name, the original exception kept as the inner one.
                        throw new System.Exception("Error reading DefView \"" + fileName + "\"", e);
                    }
                }
            }
            return result;
        }

        private static readonly char[] Numbers = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        /// <summary>
        /// Without integerStrict, accepts whatever long.TryParse accepts, including a sign and
        /// surrounding spaces; with it, every character must also be one of Numbers. An empty or
        /// null string returns false.
        /// </summary>
        public static bool IsNumeric(string str, bool integerStrict = false)
        {
            long dummyLong;
            if (!long.TryParse(str, out dummyLong))
            {
                return false;
            }
            if (!integerStrict)
            {
                return true;
            }
            foreach (var numChar in str)
            {
                if (!Numbers.Contains(numChar))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
