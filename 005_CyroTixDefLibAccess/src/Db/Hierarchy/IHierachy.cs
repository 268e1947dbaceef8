using System.Collections.Generic;
using CyroTix.DefLib.Access.Attributes;

namespace CyroTix.DefLib.Access.Db.Hierarchy
    {
    /// <summary>
    /// Node of a field hierarchy, linked both ways by Child and Parent; Root and Leaf are the ends
    /// of that chain.
    /// </summary>
    public interface IHierachy
    {
        /// <summary>
        /// Tiefenstruktur top down, child zeigt auf tieferen Knoten.
        /// </summary>
        IHierachy Child { get; set; }

        DefDb DefDb { get; }

        string HiraName { get;  }

        /// <summary>
        /// Tiefenstruktur bottom up, Knoten ganz unten in der Hierarchie, Kind-Knoten existiert zu diesem Knoten nicht.
        /// </summary>
        IHierachy Leaf { get;  }

        /// <summary>
        /// Tiefenstruktur bottom up, parent zeigt auf höheren Knoten.
        /// </summary>
        IHierachy Parent { get; set; }

        /// <summary>
        /// Der letzte FK, der am Ende auf ein Sachmerkmal verweist.
        /// </summary>
        int ReferencingFId { get; }

        /// <summary>
        /// Tiefenstruktur bottom up, Knoten ganz oben in der Hierarchie, Eltern-Knoten existiert zu diesem Knoten nicht.
        /// </summary>
        IHierachy Root { get; }

        /// <summary>
        /// Field ids that consume this hierarchy; the list is mutable through the getter.
        /// </summary>
        List<int> Consumers { get; }

        /// <summary>
        /// Builds a string for this node and the nodes linked from it.
        /// </summary>
        string ToStringRec(string format);
    }
}
