/*
 * Builds database layers that route every statement through a RestrictionTransformer and keeps
 * them in a static per-key cache. Each constructor first fills a fresh RestrictionManager with
 * four restrictions: mandator and non-mandator (both bound to the install id), user and template.
 * It then hands that manager to a new RestrictionTransformer and adds the transformer to the
 * layer. The static CreateRestrictsDbLayer overloads look up or create an instance under a key
 * built from the install id and the variant's arguments, and ClearCache empties or trims that
 * cache. GetRestrictedCols and GetRestrictionClauseVerbose reuse the same manager on one synthetic
 * table to report what would be restricted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer;
using CyroTix.Framework;
using CyroTix.Framework.Collection;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.Manager;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Restriction
{
    /// <summary>
    /// Kapselt die Generierung eines Db-Layers mit dem Restriction-Transformer
    /// </summary>
    public sealed class RestrictsDbLayer : DbLayer.Lib.Layer.DbLayer
    {
        #region private static fields

        /// <summary>
        /// Shared by all three factory overloads and both ClearCache methods. Keys are the install
        /// id alone or composite strings built from it.
        /// </summary>
        static readonly ThreadSafeDictionary<string, RestrictsDbLayer> Dictionary = new ThreadSafeDictionary<string, RestrictsDbLayer>();

        #endregion

        // ## Member ###############################################################
        #region Member

        private readonly RestrictionManager _restrManager;

        #endregion

        // ## Konstruktion ##########################################################
        #region Konstruktion

        ///<summary>
        /// Konstruktor
        ///</summary>
        public RestrictsDbLayer(
            String installId, 
            DbTypes dbType, 
            String dbName)
            : base(installId, dbType, dbName)
        {
            // The manager must be complete before the transformer is built, because the
            // transformer receives this same manager and asks it which restrictions apply.
            _restrManager = new RestrictionManager();
            _restrManager.AddRange(new List<RestrictionAdapter>
                {
                    new MandatorRestriction(installId), 
                    new NonMandatorRestriction(installId), 
                    new UserRestriction(), 
                    new TemplateRestriction()
                });

            AddTransformer(new RestrictionTransformer(_restrManager));
        }

        ///<summary>
        /// Konstruktor
        ///</summary>
        public RestrictsDbLayer(
            String installId, 
            DbTypes dbType, 
            String dbName, 
            List<ITransformer> transformers) : base(
                installId, 
                dbType, 
                dbName, 
                transformers)
        {
            // Same restriction set as the first constructor, so a layer built with extra
            // transformers restricts the same tables.
            _restrManager = new RestrictionManager();
            _restrManager.AddRange(new List<RestrictionAdapter>
                {
                    new MandatorRestriction(installId), 
                    new NonMandatorRestriction(installId), 
                    new UserRestriction(), 
                    new TemplateRestriction()
                });

            AddTransformer(new RestrictionTransformer(_restrManager));
        }

        ///<summary>
        /// Konstruktor
        ///</summary>
        public RestrictsDbLayer(
            String installId, 
            DbTypes dbType, 
            String dbName,
            bool ignoreColumnErrors)
            : this(installId, dbType, dbName)
        {
            // When the flag is false the layer is identical to one from the three-argument
            // constructor.
            if (!ignoreColumnErrors)
            {
                return;
            }

            // Fehlerhafte Spaltennamen einer Tabelle sollen keinen Fehler auf Ebene des Interpreters werfen.
            InsertTransformer(0, new UpdateStmtTransformer());
            // Both inserts go to index 0, so InsertStmtTransformer ends up first and
            // UpdateStmtTransformer second. Both run ahead of the transformers already added, the
            // restriction transformer among them.
            InsertTransformer(0, new InsertStmtTransformer());
        }

        public static RestrictsDbLayer CreateRestrictsDbLayer(String installId, DbTypes dbType, String dbName)
        {
            // The key is installId alone. A later call with the same install id but another dbType
            // or dbName gets the instance cached first.
            return Dictionary.TryGetValueOrCreate(installId, () => new RestrictsDbLayer(installId, dbType, dbName));
        }

        public static RestrictsDbLayer CreateRestrictsDbLayer(String installId, DbTypes dbType, String dbName, List<ITransformer> transformers)
        {
            // Appends each transformer's full type name to the install id. For example, "abc" with
            // transformers of types N.A and N.B gives "abcN.AN.B". Order matters, and two
            // transformers of the same type add the same text twice.
            string nonUniqueId = transformers.Aggregate(installId, (current, transformer) => current + transformer.GetType());

            return Dictionary.TryGetValueOrCreate(nonUniqueId, () => new RestrictsDbLayer(installId, dbType, dbName, transformers));
        }

        public static RestrictsDbLayer CreateRestrictsDbLayer(String installId, DbTypes dbType, String dbName, bool ignoreCulumnErrors)
        {
            // Boolean.GetHashCode gives 1 for true and 0 for false, so install "abc" with true
            // yields the key "abcignoreCulumnErrors1".
            var nonUniqueId = installId + @"ignoreCulumnErrors" + ignoreCulumnErrors.GetHashCode();

            return Dictionary.TryGetValueOrCreate(nonUniqueId, () => new RestrictsDbLayer(installId, dbType, dbName, ignoreCulumnErrors));
        }

        /// <summary>
        /// clear dbl cache
        /// </summary>
        public static void ClearCache()
        {
            // Drops every cached layer, including the composite-key variants. The next Create call
            // builds a new layer and a new RestrictionManager.
            Dictionary.Clear();
        }

        /// <summary>
        /// clear dbl cache
        /// </summary>
        public static void ClearCache(string installId)
        {
            // Removes only the entry stored under this exact key, which is the key the
            // three-argument factory uses.
            Dictionary.Remove(installId);
        }

        #endregion

        // ## Methoden ##############################################################
        #region Methoden
        /// <summary>
        /// Ermittelt die restriktierten Spalten anhand einer Tabelle und der RestrictionSet.
        /// </summary>
        /// <param name="tablename">Die zu ermittelnde Tabelle.</param>
        /// <param name="restrictionOptions">Die Options für die Restriktion.</param>
        /// <returns>Liste der restriktierten Spalten.</returns>
        public IEnumerable<String> GetRestrictedCols(String tablename, RestrictionSet restrictionOptions)
        {
            // A lone TblExpr node holding the name, paired with that same name, stands in for the
            // table pairs the transformer extracts from a parsed statement.
            INode node1 = new Node(NodeIdent.TblExpr, tablename);
            var tables = new List<KeyValuePair<INode, String>>
                {
                    // simuliert die keyvaluepairs
                    new KeyValuePair<INode, string>(node1, tablename)
                };

            // This call passes true as the third argument, while GetRestrictionClauseVerbose
            // passes false.
            SortedList<INode, FilterOperationAdapter> restrictionsToApply = _restrManager.RestrictionsToApply(tables.ToArray(), restrictionOptions, true);

            var cols = new List<String>();
            foreach (KeyValuePair<INode, FilterOperationAdapter> restriction in restrictionsToApply)
            {
                // Every FilterFieldOperand value of every applicable filter is added. A column
                // used by two filters therefore appears twice, and no restrictions give an empty
                // list.
                cols.AddRange(restriction.Value.GetNodes(NodeIdent.FilterFieldOperand).Select(ffo => ffo.Value));
            }

            return cols;
        }

        public string GetRestrictionClauseVerbose(string tablename, RestrictionSet restrictionOptions)
        {
            // Stays empty when no restriction applies. Otherwise each item adds a leading line
            // break, so the text starts with "\n".
            string retval = "";
            INode node1 = new Node(NodeIdent.TblExpr, tablename);
            var tables = new List<KeyValuePair<INode, String>>
                {
                    // simuliert die keyvaluepairs
                    new KeyValuePair<INode, string>(node1, tablename)
                };

            SortedList<INode, FilterOperationAdapter> restrictionsToApply = _restrManager.RestrictionsToApply(tables.ToArray(), restrictionOptions, false);

            // Each applicable filter operation is flattened into item values, which are then
            // formatted one by one.
            List<Helpers.ItemValue> ivlist = new List<Helpers.ItemValue>();

            foreach (FilterOperationAdapter fo in restrictionsToApply.Values)
            {
                ivlist.AddRange(Helpers.ItemValueFactory.GetItemValues(fo));
            }

            // True only for the first item, so ForUi can format the opening entry differently.
            bool first = true;
            DefLib.Access.Db.DefDbWorld ddw = DefLib.Access.Db.DefDbWorld.CreateDefDbWorld();
            // Looks the name up as a table first and falls back to a utrans view. If neither
            // matches, the null result is passed on to ForUi as is.
            DefLib.Access.Db.DefDb defDbTable = ddw.TablesByName(tablename) ?? ddw.UtransViewsByName(tablename);
            foreach (Helpers.ItemValue filterItem in ivlist)
            {
                retval += String.Format("\n{0}", filterItem.ForUi(first, defDbTable));
                first = false;
            }

            return retval;
        }


        #endregion
    }
}
