using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Db.Impl
{
    /// <summary>
    /// </summary>
    [LanronoSerializable]
    public abstract class DefDbObjCatBase : DefDb
    {
        #region Constants and Fields

        /// <summary>
        /// Table 65 always counts as global, whatever was set.
        /// </summary>
        private bool _isGlobal; //= false; Some Defdbs with hacks are 100% embedded so we cannot to something like IsGlobal = TableNo == 55 but we still need a setter

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// </summary>
        protected DefDbObjCatBase() { }

        #endregion

        #region Properties

        public TransChild[] Transes { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsGlobal
        {
            get => (TableNo == NamedTables.CatMandator) || _isGlobal;
            // Once the table number is 65, setting false has no effect.
            set => _isGlobal = ((TableNo == NamedTables.CatMandator) | value);
        }

        /// <summary>
        ///     Gets the Fields that are internaly managed
        /// </summary>
        /// <value>
        ///     The internal fields.
        /// </value>
        [XmlIgnore]
        public override Field[] InternalFields => CommonInternalFields;

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs all checks and collects every problem instead of stopping at the first one.
        /// </summary>
        public override bool AssertTable(DefProblemList problemList, Dictionary<int, DefDb> allDefDbs)
        {
            var isOkay = true;

            // Objects and catalogs must have both an id field and a name field.
            if (AssertField((int)FKenns.ObjCatId, "Objekt/Katalog-ID", "Feld muss auf Objekten und Katalogen vorhanden sein",
                    DefProblem.DefProblemType.Error, problemList) == false)
                isOkay = false;

            if (AssertField((int)FKenns.ObjCatName, "Objekt/Katalog-Bezeichner", "Feld muss auf Objekten und Katalogen vorhanden sein",
                    DefProblem.DefProblemType.Error, problemList) == false)
                isOkay = false;

            if (base.AssertTable(problemList, allDefDbs) == false)
                isOkay = false;

            return isOkay;
        }
        #endregion
    }
}
