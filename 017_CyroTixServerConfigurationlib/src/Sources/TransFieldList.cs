/*
 * Lists the fields of one transaction table, picked by the TableNo argument, as TransFieldItem
 * entries. Items first collects all transaction tables as TableItem entries, then searches them
 * for the requested number and replaces the list contents with that table's filtered fields.
 * Nothing is cached.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class TransFieldList : IConfigListSource {
        #region Implementation of ISourceType

        public Type MemberType(string memberName) {
            switch (memberName.ToUpper()) {
                case "NAME":
                    return typeof (MultiLangString);
                case "FID":
                    return typeof (int);
            }
            return null;
        }

        public List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            var sourceItems = new List<SourceItemAdapter>();
            var tableNoString = arguments.ContainsKey("TableNo") ? arguments["TableNo"] : string.Empty;
            // Without a TableNo only a blank placeholder table item is returned; arguments must
            // not be null.
            if (string.IsNullOrEmpty(tableNoString)) {
                return new List<SourceItemAdapter> { new TableItem(MultiLangString.Empty, 0, null) };
            }
            sourceItems.AddRange(availableTables(DefTypes.Trans).Select(tbl => new TableItem(tbl)));
            if (orderBy != string.Empty) {
                sourceItems = sourceItems.OrderBy(i => i.Value(orderBy)).ToList();
            }
            List<SourceItemAdapter> list2 = sourceItems;
            List<SourceItemAdapter> transFieldItems = new List<SourceItemAdapter>();
            {
                foreach (var sourceItem in list2) {
                    TableItem item = sourceItem as TableItem;
                    // TableNo is converted on each comparison, so a non-numeric value throws
                    // FormatException once a TableItem is reached.
                    if (item != null && item.Nummer == Convert.ToInt32(tableNoString)) {
                        // Only a DefDbTrans table contributes fields; otherwise the result is
                        // empty.
                        DefDbTrans table = item.Table as DefDbTrans;
                        if (table != null) {
                            transFieldItems.AddRange(table.Fields.Select(o1 => new TransFieldItem((string)o1.Name, o1.FId)));
                        }
                        // Fields are first sorted by name ordinally, and the stable OrderBy below
                        // keeps that order among equal values.
                        transFieldItems.Sort(Compare); 
                        if (orderBy != string.Empty) {
                            transFieldItems = transFieldItems.OrderBy(i => i.Value(orderBy)).ToList();
                        }
                        // sourceItems is the list being enumerated; clearing it is harmless only
                        // because the method returns right after.
                        sourceItems.Clear();
                        // Drops fields whose name is empty, a single space or contains
                        // "undefiniert".
                        sourceItems.AddRange(from o1 in transFieldItems let tfi = o1 as TransFieldItem where tfi != null let fi = tfi where fi.Name != "" where fi.Name != " " where !fi.Name.Contains("undefiniert")
                            select o1);
                        return sourceItems;
                    }
                }
                // When no table has the requested number, the transaction table list itself is
                // returned rather than fields.
                return sourceItems;
            }
        }

        /// <summary>
        /// Two non-TransFieldItems compare equal; if just one is missing the result is 1 whichever
        /// side it is on; otherwise names compare ordinally.
        /// </summary>
        public int Compare(object eins, object zwei) {
            var ta1 = eins as TransFieldItem;
            var ta2 = zwei as TransFieldItem;
            if (ta1 == null && ta2 == null) {
                return 0;
            }
            if (ta1 == null || ta2 == null) {
                return 1;
            }
            return String.Compare(ta1.Name, ta2.Name, StringComparison.Ordinal);
        }
        #endregion
    }
}
