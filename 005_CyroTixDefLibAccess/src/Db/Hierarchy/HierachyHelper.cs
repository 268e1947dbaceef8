using CyroTix.DefLib.Core.Db;
using System.Collections.Generic;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
	/// <summary>
	/// Information for a DefDb build relations
	/// </summary>
    public class HierachyHelper : IHierachy
	{
		/// <summary>
		/// The <see cref="DefDb"/> which consumes the Hierachy
		/// </summary>
        public DefDb ReferencingDefDb;

        /// <summary>
        /// The <see cref="DefDb"/> which is referenced
        /// </summary>
        public DefDb DefDb { get; }

        /// <summary>
        /// The Field of Referencing Table
        /// </summary>
        public int ReferencingFId { get; }

		/// <summary>
		/// Name of the Hierachy
		/// </summary>
		public string HiraName { get; }

		/// <summary>
		/// Parent <see cref="DefDb"/>
		/// </summary>
		public IHierachy Parent { get; set; }

		/// <summary>
		/// Child <see cref="DefDb"/>
		/// </summary>
		public IHierachy Child { get; set; }

		/// <summary>
		/// Determines Root <see cref="DefDb"/> (ignores Null Table, which is desired)
		/// </summary>
		public IHierachy Root => Parent?.Root ?? this;

        /// <summary>
        /// Tablenumbers which consume data
        /// </summary>
        public List<int> Consumers { get; set; }

        /// <summary>
        /// Determines Leaf <see cref="DefDb"/> (ignores Null Table, which is desired)
        /// </summary>
        public IHierachy Leaf => Child?.Leaf ?? this;

        /// <summary>
        /// The Field referencing <see cref="ReferencingFId"/>
        /// </summary>
        public Field ReferencingField { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="defDb">The <see cref="DefDb"/> represented</param>
        /// <param name="referencingDefDb"></param>
        /// <param name="referencingFId"></param>
        public HierachyHelper(DefDb defDb, DefDb referencingDefDb, int referencingFId, string hiraName)
		{
            Child				= null;
            Parent				= null;
            DefDb				= defDb;
            ReferencingDefDb	= referencingDefDb;
            ReferencingFId		= referencingFId;
            // Looks the referencing FId up in the referencing table;
            // this can be null when that table has no such field.
            ReferencingField	= ReferencingDefDb?.FieldsFId(ReferencingFId);
            HiraName			= hiraName;
		}

	    /// <summary>
	    /// ToString Recort
	    /// </summary>
	    /// <param name="format"></param>
	    /// <returns></returns>
	    public string ToStringRec(string format)
		{
			return string.Format(format, ToString() + (Child == null ? "" : Child.ToStringRec(format)));
		}

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
		    return $"{HiraName}: {ReferencingFId} {DefDb.TableNo} ({DefDb.Name})";
		}
	}
}
