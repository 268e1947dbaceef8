/*
 * Describes a child trans entry by table number. It resolves the DefViewTrans from the
 * DefViewWorld on demand and builds a display name and shortcut from the entry's definition.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Impl;
    using Core;
    using TransChild_Base = Core.TransChild;

    public class TransChild
    {
        private readonly TransChild_Base _transChildBase;
        private readonly DefViewWorld _viewWorld;
        private DefViewTrans _trans;

        public TransChild(TransChild_Base transChildBase, DefViewWorld viewWorld)
        {
            _transChildBase = transChildBase;
            _viewWorld = viewWorld;
        }

        public DefViewTrans Trans
        {
            get
            {
                // Only a found trans is cached; a null lookup is repeated on every access.
                if (_trans != null) return _trans;

                _trans = _viewWorld.Transes(_transChildBase.TableNo);
                return _trans;
            }
        }

        private MultiLangString _name;
        public MultiLangString Name
        {
            get
            {
                if (_name != null) return _name;

                // Starts from the trans's name, merged with its DefDb's name through
                // GetSetLanguages when a DefDb exists, or from Empty without a trans. The entry's
                // own name and that result then go through GetSetLanguages again.
                var nm = MultiLangString.Empty;
                if (Trans != null)
                {
                    nm = Trans.DefDb == null ? new MultiLangString(Trans.Name) : MultiLangString.GetSetLanguages(Trans.Name, Trans.DefDb.Name);
                }

                _name = new MultiLangString(MultiLangString.GetSetLanguages(_transChildBase.Name, nm));
                return _name;
            }
        }

        private MultiLangString _shortCut;

        public MultiLangString Shortcut => _shortCut ?? (_shortCut = _transChildBase.Shortcut != null ? new MultiLangString(_transChildBase.Shortcut) : MultiLangString.Empty);

        public int[] PackageId => _transChildBase.PackageId;
    }
}
