/*
 * Defines two exceptions for restriction handling: one for a missing ParentOption, and one thrown
 * when data would no longer be shown after saving because of restrictions.
 */
using System;
using CyroTix.Framework.Api.Dll;
using CyroTix.DbLayer.Lib;
using CyroTix.MultiLang;

namespace CyroTix.Restricts.Exceptions
{
    public class ParentOptionNotSetException : Exception
    {
        public ParentOptionNotSetException() : base("1299#Es wurde keine ParentOption übergeben!") { }
    }

    public class ValueCheckException : Exception
    {
        /// <summary>
        /// The message depends on the argument: a null or empty clause gives a generic text, and
        /// otherwise a different text is followed by a newline and the clause itself.
        /// </summary>
        public ValueCheckException(string restrictionclauseVerbose)
            : base(string.IsNullOrEmpty(restrictionclauseVerbose) ?
                   LangHelper.T("1300#Die Daten werden nicht gespeichert, da sie anschließend aufgrund von Restriktionen nicht wieder angezeigt werden könnten!") :
                   LangHelper.T("1301#Die Daten werden nicht gespeichert, da sie anschließend aufgrund von diesen Restriktionen nicht wieder angezeigt werden könnten:") + "\n" + restrictionclauseVerbose) { }
     }
}
