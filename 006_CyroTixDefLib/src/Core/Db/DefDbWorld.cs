/*
 * Loads every numerically named .defdb file in one folder into a lookup of table definitions keyed
 * by table number. Create calls ReadDefDbs, which deserializes each file as a DbDef and takes its
 * DefDb, and then passes each one to Add; the indexer reads that dictionary back and returns null
 * for tables that are absent.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Core.View;

#endregion

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    ///     this class represents the complete world/datamodel
    /// </summary>
    [LanronoSerializable]
    public sealed class DefDbWorld
    {
        #region Properties

        public DefDb this[int tableNo]
        {
            get
            {
                // Rebuilds the dictionary if DefDbs is null, so the lookup below never
                // dereferences null.
                if (DefDbs == null)
                    DefDbs = new Dictionary<int, DefDb>();

                return DefDbs.ContainsKey(tableNo) == false ? null : DefDbs[tableNo];
            }
        }

        public Dictionary<int, DefDb> DefDbs { get; private set; } = new Dictionary<int, DefDb>();

        #endregion

        #region Public Methods

        /// <summary>
        ///     Adds the specified table no.
        /// </summary>
        /// <param name="defDb">The definition db.</param>
        public void Add(DefDb defDb)
        {
            // Keys come from the TableNo inside each definition, not from the file name; when two
            // definitions share a table number, the first one added stays and later ones are
            // dropped silently.
            if (DefDbs.ContainsKey(defDb.TableNo))
                return;

            DefDbs.Add(defDb.TableNo, defDb);
        }

        /// <summary>
        ///     Creates a defdbworld from the specified (ueberlang) defdb.
        /// </summary>
        /// <param name="defDbPath">The definition database path.</param>
        /// <returns></returns>
        public static DefDbWorld Create(string defDbPath)
        {
            var defDbWorld = new DefDbWorld();

            var defDbs = ReadDefDbs(defDbPath);
            foreach (var defDb in defDbs)
                defDbWorld.Add(defDb);

            return defDbWorld;
        }

        public static List<DefDb> ReadDefDbs(string defDbPath)
        {
            var defDbs = new List<DefDb>();

            var defDbPaths = Directory.GetFiles(defDbPath, "*.defdb", SearchOption.TopDirectoryOnly);
            var xmlSerializer = new XmlSerializer(typeof(DbDef));

            foreach (var dbPath in defDbPaths)
            {
                var dbNo = Path.GetFileNameWithoutExtension(dbPath);
                // The file name without its extension must pass IsNumeric and also parse as an
                // int, e.g. "12.defdb" gives "12" and is read, while a name too large for int is
                // skipped; the parsed number itself is discarded.
                if (DefViewWorld.IsNumeric(dbNo, true) == false)
                    continue;

                if (int.TryParse(dbNo, out _) == false)
                    continue;

                try
                {
                    using var fileStream = new FileStream(dbPath, FileMode.Open, FileAccess.Read);
                    using var reader = new StreamReader(fileStream);
                    var dbDef = (DbDef)xmlSerializer.Deserialize(reader);
                    defDbs.Add(dbDef.DefDb);
                }
                catch (Exception ex)
                {
                    // Any open or deserialize failure aborts the whole read and is rethrown with
                    // the offending path, so callers never receive a partial list.
                    throw new Exception($"Error reading DefDb \"{dbPath}\"", ex);
                }
            }
            return defDbs;
        }
        #endregion
    }
}
