/*
 * Describes a child utrans entry by table number, resolving its DefViewUTrans from the
 * DefViewWorld on first use and deriving a name and shortcut.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Impl;
    using Core;
    using UTransChild_Base = Core.UTransChild;

    public class UTransChild
    {
        private readonly UTransChild_Base _uTransChildBase;
        private readonly DefViewWorld _viewWorld;
        private DefViewUTrans _uTrans;

        public UTransChild(UTransChild_Base uTransChildBase, DefViewWorld viewWorld)
        {
            _uTransChildBase = uTransChildBase;
            _viewWorld = viewWorld;
        }

        public DefViewUTrans UTrans => _uTrans ?? (_uTrans = _viewWorld.UTranses(_uTransChildBase.TableNo));

        private MultiLangString _name;
        /// <summary>
        /// The definition's name wins, then the utrans's name, then Empty when no utrans is found.
        /// A null UTrans lookup is not cached and is tried again.
        /// </summary>
        public MultiLangString Name => _name ?? (_name = _uTransChildBase.Name != null ? new MultiLangString(_uTransChildBase.Name) : UTrans == null ? MultiLangString.Empty : UTrans.Name);

        private MultiLangString _shortCut;

        public MultiLangString Shortcut => _shortCut ?? (_shortCut = _uTransChildBase.Shortcut != null ? new MultiLangString(_uTransChildBase.Shortcut) : MultiLangString.Empty);

        public int[] PackageId => _uTransChildBase.PackageId;
    }
}
