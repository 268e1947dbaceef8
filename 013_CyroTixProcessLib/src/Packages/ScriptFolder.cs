/*
 * Represents a script folder named by a dotted namespace and keeps its ScriptFolderProperties in
 * line with that namespace: assigning properties flags the folder structural when the last segment
 * contains '#', and copies a namespace-derived scope when one exists. Namespace and
 * under-structural changes are announced through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Process.Lib.Packages
{
#pragma warning disable CS8613 // The nullability of return type doesn't match implemented member (possibly because of nullability attributes).
    [Serializable]
    public class ScriptFolder : ICloneable, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private ScriptFolderProperties _scriptFolderProperties;
        private string _fullNamespace;

        private bool _isUnderStructuralFolder;

        /// <summary>
        /// FullNamespace must be set first because the properties setter reads it; null properties
        /// become a new ScriptFolderProperties instance.
        /// </summary>
        public ScriptFolder(string fullNs, ScriptFolderProperties properties = null)
        {
            FullNamespace = fullNs;
            ScriptFolderProperties = properties ?? new ScriptFolderProperties();
        }

        public string FullNamespace
        {
            get => _fullNamespace;
            set
            {
                _fullNamespace = value;
                OnPropertyChanged("FullNamespace");
            }
        }

        public ScriptFolderProperties ScriptFolderProperties
        {
            get => _scriptFolderProperties;
            set
            {
                _scriptFolderProperties = value;

                if (value is null)
                {
                    return;
                }

                // Example: "Root.Sub.#Group" ends in "#Group", so the folder is flagged
                // structural; this step only sets the flag, never clears it.
                if (FullNamespace.Split('.').Last().Contains("#"))
                {
                    ScriptFolderProperties.IsStructuralFolder = true;
                }

                var scope = ScriptFolderProperties.GenerateScopeFromNamespace(FullNamespace);

                if (scope != null)
                {
                    ScriptFolderProperties.Scope = scope.Value;
                }
            }
        }

        public bool IsStructuralFolder => ScriptFolderProperties.IsStructuralFolder;

        public bool IsUnderStructuralFolder
        {
            // A structural folder reports true whatever the stored flag holds.
            get => IsStructuralFolder || _isUnderStructuralFolder;
            set
            {
                _isUnderStructuralFolder = value;
                OnPropertyChanged("IsUnderStructuralFolder");
            }
        }

        public bool CanRescope { get; set; }

        /// <summary>
        /// The constructor installs default properties, then the initializer replaces them with a
        /// clone, which reruns the structural and scope derivation; the copied flag is the getter
        /// value, so a structural source yields true.
        /// </summary>
        public object Clone() => new ScriptFolder(FullNamespace, null)
        {
            ScriptFolderProperties = this.ScriptFolderProperties.Clone() as ScriptFolderProperties,
            IsUnderStructuralFolder = IsUnderStructuralFolder
        };

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
