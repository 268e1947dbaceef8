/*
 * Describes one package: its id, the dotted folder path it was found under, and its configuration
 * read from package.conf in the id's subfolder of the install's Packages folder. Ids from 900
 * through 998 count as preliminary.
 */
using CyroTix.Framework.Serialization;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;
using System;
using System.Globalization;
using System.IO;

namespace CyroTix.Package.Structure
{
    [Serializable]
    public class PackageDefinition
    {
        public CyroTix.Package.Package.Config Package;

        public int Id;
        public readonly string FolderName;

        public PackageDefinition()
        {
            // Erzeuge ein Objekt von PackageDefinition ohne weitere Hilfsbedingungen
            // Dies wird für die Deserialisierung benötigt.
            // Der Konstruktur darf nicht private oder internal sein,
            // da sonst eine XmlSerializer-Exception erzeugt wird.
        }

        /// <summary>
        /// Strips one leading dot, so ".Sales.Reports" is stored as "Sales.Reports". If the file is
        /// missing or cannot be read, Package stays null and the object is still built.
        /// </summary>
        internal PackageDefinition(string installId, int id, string folderName)
        {
            if (folderName.StartsWith("."))
            {
                folderName = folderName.Substring(1);
            }

            // The id is formatted with the invariant culture so the folder name does not depend on
            // the thread culture.
            var file = new FileInfo(Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), "Packages", id.ToString(CultureInfo.InvariantCulture), "package.conf"));
            if (File.Exists(file.FullName))
            {
                try
                {
                    Package = XmlSerializerCache.Deserialize<CyroTix.Package.Package.Config>(File.ReadAllText(file.FullName));
                }catch (Exception)
                {
                    // kann schon mal vorkommen bei defekten Paketen
                }
            }

            // A config that loads but names a different id stops construction with an exception.
            if (Package != null && Package.Id != id)
            {
                throw new InvalidOperationException("Darf nicht passieren....Da stimmen die Ids nicht");
            }

            this.Id = id;
            this.FolderName = folderName;
        }

        internal PackageDefinition(Framework.Session.SecurityToken securityToken, int id, string folderName) : this(securityToken.InstallId, id, folderName)
        {
        }

        public override string ToString()
        {
            return this.FolderName + " - " + this.Id;
        }

        public bool IsPreliminary => IsPreliminaryPackageId(Id);

        /// <summary>
        /// Both bounds are inclusive: 900 and 998 are preliminary, 899 and 999 are not.
        /// </summary>
        public static bool IsPreliminaryPackageId(int id)
        {
            return id >= 900 && id <= 998;
        }
    }
}
