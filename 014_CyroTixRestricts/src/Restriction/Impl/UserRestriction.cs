/*
 * A restriction that holds a filter for one named table, stored and reloaded as XML through
 * XmlSerializerCache. When asked for active restrictions, it ignores its own filter and target and
 * builds new UserRestrictions from the UserRestrictionOptions in the option set. It makes one per
 * option whose table is requested, plus, for each requested utrans view, one per option on the
 * view's child or parent table, copied onto the view. CreateRestrictionSetFromUserRestrictions
 * works the other way, folding a list of restrictions into one option per table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.DbModel;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Restriction.Impl
{
    [Serializable]
    public class UserRestriction : RestrictionAdapter
    {
        public UserRestriction()
        {
            Ident = NodeIdent.UserRestriction;
            Type = NodeType.Expression;
        }

        /// <summary>
        /// Only a DbTableRestrictionTarget yields a name; any other or missing target gives an
        /// empty string.
        /// </summary>
        public string TargetTablename => (RestrictionTarget as DbTableRestrictionTarget)?.Tablename ?? "";

        public string Filter2Xml => SerializeFilter(Filter);

        public static string SerializeFilter(FilterOperationAdapter filter) => XmlSerializerCache.Serialize(filter);

        public string Owner { get; set; }

        /// <summary>
        /// Tells CreateRestrictionSetFromUserRestrictions to AND this restriction onto its table's
        /// option instead of ORing it.
        /// </summary>
        public bool IsAndRestriction { get; set; }

        public override string ToString() => "UserRestriction";

        /// <summary>
        /// Replaces Filter with the filter read from XML such as that produced by Filter2Xml or
        /// SerializeFilter.
        /// </summary>
        public void SetFilter(string xml)
        {
            Filter = DeserializeFilter(xml);
        }

        public static FilterOperationAdapter DeserializeFilter(string xml)
        {
            return XmlSerializerCache.Deserialize<FilterOperationAdapter>(xml);
        }

        public override IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options)
        {
            // Each option naming a requested table becomes a restriction on that table, with the
            // filter copied using no table definition and origin Current. Options for tables not
            // in tblList add nothing here.
            var restrictions = options.OfType<UserRestrictionOption>().Where(userRestrictionOption => tblList.Contains(userRestrictionOption.TargetTablename)).Select(userRestrictionOption => new UserRestriction
                                                                                                      {
                                                                                                          RestrictionTarget =
                                                                                                              new DbTableRestrictionTarget(
                                                                                                              userRestrictionOption
                                                                                                                          .TargetTablename),
                                                                                                          Filter =
                                                                                                              userRestrictionOption.Filter.Copy(false, null, UTransFieldOrigin.Current, false)
                                                                                                      }).ToList();

            var dvt = new DefDbWorldUtransViewsRestrictionTarget(null);

            // Each requested utrans view also collects options aimed at its child or its parent
            // table, so a filter written for the parent applies to the view with Parent field
            // origin.
            foreach (var tab in tblList)
                if (dvt.IsTarget(tab))
                {
                    var utrans = DefDbWorld.CreateDefDbWorld().UtransViewsByName(tab);
                    var trans = utrans.Child;

                    // zugehöriges Mapping
                    restrictions.AddRange(options.OfType<UserRestrictionOption>().Where(userRestrictionOption => trans.DbTable == userRestrictionOption.TargetTablename)
                                                                .Select(userRestrictionOption => new UserRestriction
                                                                {
                                                                    RestrictionTarget =
                                                                                        new DbTableRestrictionTarget(utrans.DbTable),
                                                                    Filter =
                                                                                        userRestrictionOption.Filter.Copy(
                                                                                        false, utrans, UTransFieldOrigin.Child, false)
                                                                }));

                    // zugehöriger Parent
                    restrictions.AddRange(options.OfType<UserRestrictionOption>().Where(userRestrictionOption => utrans.Parent.DbTable == userRestrictionOption.TargetTablename)
                                                                .Select(userRestrictionOption => new UserRestriction
                                                                {
                                                                    RestrictionTarget =
                                                                                        new DbTableRestrictionTarget(
                                                                                        utrans.DbTable),
                                                                    Filter =
                                                                                        userRestrictionOption.Filter.Copy(
                                                                                        false, utrans, UTransFieldOrigin.Parent, false)
                                                                }));
                }

            return restrictions;
        }

        public static RestrictionSet CreateRestrictionSetFromUserRestrictions(List<UserRestriction> userRestrictions)
        {
            var userRestrictionOptions = new List<UserRestrictionOption>();

            // First pass: non-AND restrictions on the same table are joined by OR, so R1 and R2 on
            // table T give one option, R1 OR R2.
            foreach (var userRestrictionOr in userRestrictions.Where(r => !r.IsAndRestriction))
            {
                var newOption = new UserRestrictionOption(userRestrictionOr, DefDbWorld.CreateDefDbWorld());

                var added = false;
                // At most one option matches, because an option for a table is only added when
                // none exists yet.
                foreach (var option in userRestrictionOptions.Where(option => option.TargetTablename == newOption.TargetTablename))
                {
                    option.Filter = new FilterOrOperation(option.Filter, newOption.Filter, 1, 1);
                    added = true;
                }
                if (!added)
                    userRestrictionOptions.Add(newOption);
            }

            // This second pass runs after all ORs are built, so AND restrictions wrap the finished
            // OR group: adding R3 as AND on T gives (R1 OR R2) AND R3. An AND restriction on a
            // table with no option yet starts a new one.
            foreach (var userRestrictionOr in userRestrictions.Where(r => r.IsAndRestriction))
            {
                var newOption = new UserRestrictionOption(userRestrictionOr, DefDbWorld.CreateDefDbWorld());

                var added = false;
                foreach (var option in userRestrictionOptions.Where(option => option.TargetTablename == newOption.TargetTablename))
                {
                    option.Filter = new FilterAndOperation(option.Filter, newOption.Filter, 1, 1);
                    added = true;
                }
                if (!added)
                    userRestrictionOptions.Add(newOption);
            }

            // Each table named in the input ends up with exactly one option; an empty list gives
            // an empty set.
            return new RestrictionSet(userRestrictionOptions.Select(item => (IRestrictionOption) item).ToList());
        }
    }
}
