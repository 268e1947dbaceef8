/*
 * Holds the choices for a package update: which kinds of user data (def views, rules, resources,
 * images, web files) the update can override, and which ones the user chose to override. The Can
 * flags are public and settable, while the chosen flags are private and set only by the full
 * constructor. With the parameterless constructor every chosen flag stays false, so every Override
 * and Delete method returns false.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class UpdatePackageData
    {
        private readonly bool _overrideDefViews;
        private readonly bool _overrideRules;
        private readonly bool _overrideRessources;
        private readonly bool _overrideImages;
        private readonly bool _overrideWebFiles;

        public UpdatePackageData()
        {
        }

        public UpdatePackageData(bool overrideDefViews, bool overrideRules,
                                 bool overrideRessources, bool overrideImages,
                                 bool overrideWebFiles, bool canOverrideDefViews,
                                 bool canOverrideRules,
                                 bool canOverrideRessources,
                                 bool canOverrideImages,
                                 bool canOverrideWebFiles)
        {
            CanOverrideDefViews = canOverrideDefViews;
            CanOverrideRules = canOverrideRules;
            CanOverrideRessources = canOverrideRessources;
            CanOverrideImages = canOverrideImages;
            CanOverrideWebFiles = canOverrideWebFiles;
            _overrideDefViews = overrideDefViews;
            _overrideRules = overrideRules;
            _overrideRessources = overrideRessources;
            _overrideImages = overrideImages;
            _overrideWebFiles = overrideWebFiles;
        }

        public int PackageId { get; set; }
        public string PackageName { get; set; }

        public bool CanOverrideDefViews { get; set; }
        public bool CanOverrideRules { get; set; }
        public bool CanOverrideRessources { get; set; }
        public bool CanOverrideImages { get; set; }
        public bool CanOverrideWebFiles { get; set; }

        /// <summary>
        /// True when the update can override at least one of the five kinds.
        /// </summary>
        public bool Any()
        {
            return ((CanOverrideDefViews || CanOverrideRules ||
                     CanOverrideRessources || CanOverrideImages ||
                     CanOverrideWebFiles));
        }

        /// <summary>
        /// Returns false as soon as a kind among rules, images, resources and web files can be
        /// overridden but was not chosen; for example, CanOverrideImages true with overrideImages
        /// false gives false. Def views do not take part in this check.
        /// </summary>
        public bool CanDeleteAllPackageData()
        {
            if (!_overrideRules && CanOverrideRules)
                return false;
            if (!_overrideImages && CanOverrideImages)
                return false;
            if (!_overrideRessources && CanOverrideRessources)
                return false;
            if (!_overrideWebFiles && CanOverrideWebFiles)
                return false;
            return true;
        }

        /// <summary>
        /// Each of these methods requires both the user's choice and the matching Can flag.
        /// </summary>
        public bool OverrideViews()
        {
            return _overrideDefViews && CanOverrideDefViews;
        }

        public bool DeleteUserRules()
        {
            return _overrideRules && CanOverrideRules;
        }

        public bool DeleteUserRessources()
        {
            return _overrideRessources && CanOverrideRessources;
        }

        public bool DeleteUserImages()
        {
            return _overrideImages && CanOverrideImages;
        }

        public bool DeleteUserWebFiles()
        {
            return _overrideWebFiles && CanOverrideWebFiles;
        }
    }
}
