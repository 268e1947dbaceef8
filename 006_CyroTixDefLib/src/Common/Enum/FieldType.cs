/*
 * Lists the data types a field can have, each tagged with FieldUsages flags for length, min and
 * max, digits, catalogs, search, selection and visibility, and marked LanronoSerializable. Values
 * are explicit from 0 to 23, so reordering members would not change them.
 */
using CyroTix.DefLib.Core;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Common.Enum
{
    [LanronoSerializable]
    public enum FieldType
    {
        /// <summary>
        /// None is hidden (IsVisible false) and is the enum's default value, 0.
        /// </summary>
        [LocalizedDescription("3165#<Keiner>")]
        [FieldUsages(IsVisible = false)]
        None = 0,

        [FieldUsages(HasLength =true, IsSearchable =true, IsSelectable = true)]
        String = 1,

        [FieldUsages(IsSearchable = true, IsSelectable = true, HasMinMax = true)]
        Number = 2,

        /// <summary>
        /// Decimal and Currency carry the same flags, including HasDigits, which only these two
        /// set.
        /// </summary>
        [FieldUsages(IsSearchable = true, IsSelectable = true, HasMinMax = true,
            HasDigits = true)]
        Decimal = 3,

        [FieldUsages(IsSearchable = true, IsSelectable = true, HasMinMax = true,
            HasDigits = true)]
        Currency = 4,

        [FieldUsages(HasLength = true, IsSearchable = true, IsSelectable = true)]
        Memo = 5,

        /// <summary>
        /// Date is the only type marked CanBeCurrencyReference.
        /// </summary>
        [FieldUsages(IsSearchable = true, IsSelectable = true,
            CanBeCurrencyReference = true)]
        Date = 6,

        [FieldUsages(IsSearchable = true, IsSelectable = true)]
        Time = 7,

        [FieldUsages(IsSearchable = true, IsSelectable = true)]
        Duration = 8,

        [FieldUsages(HasCatalog = true, IsSearchable = true, IsSelectable = true)]
        Catalog = 9,

        [FieldUsages(HasDefCatalog = true, IsSearchable = true, IsSelectable = true)]
        DefCat = 10,

        [FieldUsages(HasLength = true, IsSearchable = true, IsSelectable = true)]
        EMail = 11,

        [FieldUsages(HasLength = true, IsSearchable = true, IsSelectable = true)]
        Url = 12,

        [FieldUsages(IsSearchable = true, IsSelectable = true)]
        Guid = 13,

        /// <summary>
        /// Password and Xml are selectable but, unlike most types, not searchable.
        /// </summary>
        [FieldUsages(IsSelectable = true)]
        Password = 14,

        [FieldUsages(IsSelectable = true)]
        Xml = 15,

        [FieldUsages(IsSearchable = true, IsSelectable = true)]
        TableSelector = 16,

        [FieldUsages(IsSearchable = true, IsSelectable = true)]
        Symbol = 17,

        /// <summary>
        /// Image and Binary set the same nine flags except AllowOnCard, which is true only for
        /// Image.
        /// </summary>
        [FieldUsages(IsSearchable = true, IsSelectable = true, AllowOnCard = true,
            AllowInSelection = true, AllowInCatalog = false, AllowInMobile = true,
            AllowInErb = false, AllowInNavi = true, AllowInSearch = false)]
        Image = 18,

        [FieldUsages(IsSearchable = true, IsSelectable = true, AllowOnCard = false,
            AllowInSelection = true, AllowInCatalog = false, AllowInMobile = true,
            AllowInErb = false, AllowInNavi = true, AllowInSearch = false)]
        Binary = 19,

        /// <summary>
        /// Bool alone sets ShowDisplayTypes.
        /// </summary>
        [FieldUsages(IsSearchable = true, IsSelectable = true, ShowDisplayTypes = true)]
        Bool = 20,

        [FieldUsages(HasLength = true, IsSearchable = true, IsSelectable = true)]
        Telephone = 21,

        /// <summary>
        /// AutoIncrement is hidden like None and sets HasMinMax to false explicitly.
        /// </summary>
        [FieldUsages(IsSearchable = true, IsSelectable = true, HasMinMax = false,
            IsVisible = false)]
        AutoIncrement = 22,

        [FieldUsages(IsSearchable = true, IsSelectable = true, HasMinMax = true)]
        SmallNumber = 23
    }
}
