/*
 * A named range with a package id and the lists of column and row definitions for its grid.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Interfaces
{
    public interface IRange
    {
        MultiLangString Name { get; set; }
        int PackageId { get; set; }

        List<ColumnDefinition> ColumnDefinitions { get; set; }
        List<RowDefinition> RowDefinitions { get; set; }
    }
}
