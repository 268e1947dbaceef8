/*
 * Describes an index on one table as a list of field ids, resolving them to fields and building
 * the index name lazily on first use; both results are then cached.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.Db
{
    public class Index
    {
        private readonly int[] _fIds;

        private string _name;
        private List<Field> _fields;

        internal Index(DefDb defDb, bool isUnique, bool isDescending, params int[] fIds)
        {
            DefDb = defDb;
            IsUnique = isUnique;
            IsDescending = isDescending;
            // The ids are kept as given and resolved through DefDb.FieldsFId only when Fields is
            // first read.
            _fIds = fIds;
        }

        public string Name
        {
            get
            {
                if (_name != null)
                {
                    return _name;
                }
                // Table 7 with columns A and B yields "I_7__A_B": the prefix ends in an underscore
                // and each column adds one more before its name.
                _name = "I_" + DefDb.TableNo + "_";
                foreach (var @field in Fields)
                {
                    _name = _name + "_" + @field.ColumnName;
                }
                return _name;
            }
        }

        public DefDb DefDb { get; }
        public bool IsUnique { get; }
        public bool IsDescending { get; set; }

        public List<Field> Fields
        {
            get
            {
                if (_fields != null)
                {
                    return _fields;
                }
                _fields = new List<Field>();
                foreach (var fId in _fIds)
                {
                    _fields.Add(DefDb.FieldsFId(fId));
                }
                return _fields;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
