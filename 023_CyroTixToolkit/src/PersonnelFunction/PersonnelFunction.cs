using System.Diagnostics;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Toolkit.PersonnelFunction
{
    [System.Serializable]
    [DebuggerDisplay("{DebugValue}")]
    public class PersonnelFunction : ISyncWithWebClient
    {
        /// <summary>
        /// The default empty icon makes Icon fall back to "user" or "user_group". DisplayName
        /// starts equal to name.
        /// </summary>
        public PersonnelFunction(string name, bool isPersFunctionalGroup, string icon = "")
        {
            Name = name;
            IsPersFunctionalGroup = isPersFunctionalGroup;
            _icon = icon;
            DisplayName = name;
        }

        /// <summary>
        /// Name of the PersonnelFunction
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// <c>true</c>, if this PersonnelFunction is a PersonnelFunctionalGroup
        /// </summary>
        public bool IsPersFunctionalGroup { get; }

        /// <summary>
        /// Return the Icon, which belongs to this PersonnelFUnction.
        /// </summary>
        public string Icon
        {
            get
            {
                // A null or empty icon both fall back to the defaults below.
                if (!string.IsNullOrEmpty(_icon))
                {
                    return _icon;
                }
                if (!IsPersFunctionalGroup)
                {
                    return "user";
                }
                return "user_group";
            }
        }

        /// <summary>
        /// <see cref="DebuggerDisplayAttribute"/> for
        /// visual debugging support.
        /// </summary>
        public string DebugValue => Name + " - " +
                                    (IsPersFunctionalGroup
                                        ? "Personalfunctionsgroup"
                                        : "User");

        /// <summary>
        /// If to display custom display name instead of the PF's name, then set this property
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Compare this object with another. Returns <c>true</c> if both PersonnelFunction-objects
        /// correspond, <c>false</c> otherwise.
        /// </summary>
        /// <param name="obj">the other object to compare with</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var personnelFunction = obj as PersonnelFunction;
            // Compares the resolved Icon, not the stored _icon, and ignores DisplayName and the
            // sync flag. A non-group function with icon "" therefore equals one with icon "user".
            return personnelFunction != null &&
                personnelFunction.Name == Name && 
                personnelFunction.IsPersFunctionalGroup == IsPersFunctionalGroup &&
                personnelFunction.Icon == Icon;
        }

        /// <summary>
        /// See <see cref="object.GetHashCode"/>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same three values as Equals, so equal objects hash alike. A null Name makes
            // this throw NullReferenceException.
            return Name.GetHashCode() ^ IsPersFunctionalGroup.GetHashCode() ^ Icon.GetHashCode();
        }

        /// <summary>
        /// Compares two <see cref="PersonnelFunction"/> objects, just if they're corresponding.
        /// </summary>
        /// <param name="pf1"></param>
        /// <param name="pf2"></param>
        /// <returns></returns>
        public static bool operator ==(PersonnelFunction pf1, PersonnelFunction pf2)
        {
            // see: https://msdn.microsoft.com/de-de/library/vstudio/09wa8123(v=vs.100).aspx
            // "If you overload == for a class, you must also overload !=."
            if ((object)pf1 == null)
            {
                // Two nulls are equal. A null and a non-null are not.
                return (object)pf2 == null;
            }
            // A null pf2 gives false here, because Equals rejects null.
            return pf1.Equals(pf2);
        }

        /// <summary>
        /// Compares two <see cref="PersonnelFunction"/> objects, just if the NOT corresponding.
        /// </summary>
        /// <param name="pf1"></param>
        /// <param name="pf2"></param>
        /// <returns></returns>
        public static bool operator !=(PersonnelFunction pf1, PersonnelFunction pf2)
        {
            // Defined through == so that both operators always agree.
            return !(pf1 == pf2);
        }
        #region ISyncWithWebClient

        /// <summary>
        /// Holds the raw constructor value. Icon resolves the defaults.
        /// </summary>
        private readonly string _icon;
        private bool _syncWithWebClient;

        /// <summary>
        /// Resets the <see cref="SyncWithWebClient"/> -flag
        /// to <c>false</c>.
        /// </summary>
        public void ResetSyncWithWebClientFlag()
        {
            _syncWithWebClient = false;
        }

        /// <inheritdoc />
        public bool SyncWithWebClient
        {
            get { return _syncWithWebClient; }
            set { _syncWithWebClient = value; }
        }

        /// <inheritdoc />
        public int HashCode => Name.GetHashCode() ^ IsPersFunctionalGroup.GetHashCode() ^ Icon.GetHashCode();
        #endregion ISyncWithWebClient
    }
}
