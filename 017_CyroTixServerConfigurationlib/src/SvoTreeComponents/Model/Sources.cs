/*
 * Builds sorted lists of SourceItem name and number pairs for tables, objects, catalogs, Trans,
 * UTrans and fields. Each list is read through DefDbRightsExtensions from a DefDbWorld created on
 * each call. GetSourceItems picks one of these lookups from a SourcesEnum value and passes along
 * only the numbers that lookup needs. SourceItem's ordering puts entries numbered 0 first and the
 * rest by name, and each single-kind lookup sorts with it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model
{
    /// <summary>
    /// One entry of a source list: a display name and a number. The number is the table number, or
    /// the field id for field lists.
    /// </summary>
    public class SourceItem : IComparable
    {
        public MultiLangString Name { get; set; }
        public int TableNo { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Orders items with TableNo 0 before all others, then by Name, with a null name first. The
        /// checks run in order, so for a numbered 5 and named "B" and b numbered 0 and named "A",
        /// a.CompareTo(b) gives 1 and b.CompareTo(a) gives -1. This puts b first whatever the
        /// names. An argument that isn't a SourceItem gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var target = obj as SourceItem;
            if (target == null)
                return -1;
            

            if (target.TableNo == 0)
                return 1;

            if (TableNo == 0)
                return -1;

            if (target.Name == null && Name == null)
                return 0;

            if (Name == null)
                return -1;

            if (target.Name == null)
                return 1;

            return Name.CompareTo(target.Name);

        }
    }

    public static class Sources
    {
        /// <summary>
        /// objTblNo is used by the WithTable variants and UTransWithTrans, transTblNo only by
        /// UTransWithTrans, and tableNo only by FidsWidthTable. The plain variants pass 0 in their
        /// place. An enum value not listed throws ArgumentOutOfRangeException.
        /// </summary>
        public static List<SourceItem> GetSourceItems(SourcesEnum source, int objTblNo = -1, int transTblNo = -1, int tableNo = -1)
        {
            var returnList = new List<SourceItem>();

            switch (source)
            {
                case SourcesEnum.Tables:
                    returnList = GetAllTables();
                    break;
                case SourcesEnum.Objects:
                    returnList = GetAllObjekts();
                    break;
                case SourcesEnum.Catalogs:
                    returnList = GetAllCatalogs();
                    break;
                case SourcesEnum.Trans:
                    returnList = GetAllTrans(0);
                    break;
                case SourcesEnum.TransWithTable:
                    returnList = GetAllTrans(objTblNo);
                    break;
                case SourcesEnum.UTrans:
                    returnList = GetAllUTransForObject(0);
                    break;
                case SourcesEnum.UTransWithTable:
                    returnList = GetAllUTransForObject(objTblNo);
                    break;
                case SourcesEnum.UTransWithTrans:
                    returnList = GetAllUTransForTrans(objTblNo, transTblNo);
                    break;
                case SourcesEnum.Fids:
                    returnList = GetAllFIds(0);
                    break;
                case SourcesEnum.FidsWidthTable:
                    returnList = GetAllFIds(tableNo);
                    break;
                case SourcesEnum.ObjectsAndCatalogs:
                    returnList = GetAllObjectsandCatalogs();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return returnList;
        }


        public static List<SourceItem> GetAllTables()
        {
            // Each value of the returned collection is mapped to its Name and TableNo, and the
            // list is then sorted with SourceItem's ordering.
            var adaptableNodes = DefDbRightsExtensions.AvailableTables(DefDbWorld.CreateDefDbWorld())
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();

            return adaptableNodes;
        }

        public static List<SourceItem> GetAllObjekts()
        {
            var adaptableNodes = DefDbRightsExtensions.AvailableObjects(DefDbWorld.CreateDefDbWorld())
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }

        public static List<SourceItem> GetAllCatalogs()
        {
            var adaptableNodes = DefDbRightsExtensions.AvailableCatalogs(DefDbWorld.CreateDefDbWorld())
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }

        /// <summary>
        /// Objects come first, then catalogs, each list sorted on its own. The combined list isn't
        /// sorted again, so a catalog numbered 0 still follows all objects.
        /// </summary>
        public static List<SourceItem> GetAllObjectsandCatalogs()
        {
            var adaptableNodes = new List<SourceItem>();
            var objNodes = GetAllObjekts();
            adaptableNodes.AddRange(objNodes);
            var catNodes = GetAllCatalogs();
            adaptableNodes.AddRange(catNodes);
            return adaptableNodes;
        }
        
        public static List<SourceItem> GetAllTrans(int objTableNo = 0)
        {                
            var adaptableNodes = DefDbRightsExtensions.AvailableTranses(DefDbWorld.CreateDefDbWorld(), objTableNo)
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }

        public static List<SourceItem> GetAllUTransForObject(int objTableNo = 0)
        {
            var adaptableNodes = DefDbRightsExtensions.AvailableUTranses(DefDbWorld.CreateDefDbWorld(), objTableNo)
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }

        public static List<SourceItem> GetAllUTransForTrans(int objectTableNo = 0, int transTableNo = 0)
        {
            var adaptableNodes = DefDbRightsExtensions.AvailableUTransesForTrans(DefDbWorld.CreateDefDbWorld(), objectTableNo, transTableNo)
                .Select(n => n.Value).ToList()
                .Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.TableNo }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }

        public static List<SourceItem> GetAllFIds(int tableNo= 0)
        {
            // A null result from AvailableFields gives an empty list. Field entries use FId as
            // their number, so the zero-first ordering applies to field ids here.
            var adaptableTables = DefDbRightsExtensions.AvailableFields(DefDbWorld.CreateDefDbWorld(), tableNo);
            if (adaptableTables == null)
                return new List<SourceItem>();
            var adaptableNodes = adaptableTables.Select(allTable => new SourceItem() { Name = allTable.Name, TableNo = allTable.FId }).ToList();
            adaptableNodes.Sort();
            return adaptableNodes;
        }
    }
}
