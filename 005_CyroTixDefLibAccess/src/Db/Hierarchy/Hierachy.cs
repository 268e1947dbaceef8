/*
 * A serializable node in a two-way chain of tables, holding the table, the referencing field and
 * the consuming table numbers. Root and Leaf follow Parent and Child to either end. The copy
 * constructor clones this node and, recursively, every Child below it, pointing each copy's Parent
 * back at its copy and starting with an empty Consumers list.
 */
using System.Collections.Generic;
using CyroTix.Framework.Serialization;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
	[LanronoSerializable]
	public class Hierachy : IHierachy
	{
		public string HiraName { get; set; }
	    public DefDb DefDb { get; }
	    public int ReferencingFId { get; }
	    public IHierachy Parent { get; set; }
		public IHierachy Child { get; set; }

		public List<int> Consumers { get; } = new List<int>();

        public IHierachy Root => Parent?.Root ?? this;

        public IHierachy Leaf => Child?.Leaf ?? this;

        public Hierachy(DefDb defDb, int referencingFId)
		{
			DefDb = defDb;
			ReferencingFId = referencingFId;
			Consumers = new List<int>();
		}

		public Hierachy(IHierachy hira)
		{
			// With a null source, every property keeps its default, and Consumers still holds the
			// list made by its initializer.
			if (hira == null)
				return;

			Consumers = new List<int>();
			HiraName = hira.HiraName;
			DefDb = hira.DefDb;
			ReferencingFId = hira.ReferencingFId;

			if (hira.Child != null)
				Child = new Hierachy(hira.Child) {Parent = this};
		}

		public string ToStringRec(string format)
		{
			return string.Format(format, ToString() + (Child == null ? "" : Child.ToStringRec(format)));
		}

		public override string ToString()
		{
		    return $"{DefDb.TableNo} on {ReferencingFId} ({DefDb.Name})";
		}
	}
}
