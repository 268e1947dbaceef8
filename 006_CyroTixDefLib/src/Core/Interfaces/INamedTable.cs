/*
 * A table's number and multilingual name, both read-only.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Interfaces
{
public interface INamedTable
    {
        int TableNo { get; }
        MultiLangString Name { get; }
    }
}
