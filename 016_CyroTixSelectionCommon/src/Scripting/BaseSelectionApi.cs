/*
 * Implements IBaseSelectionApiScripting with two lookups that each return a Guid, and shares one
 * instance of itself through the static Instance field.
 */
namespace CyroTix.Selection.Common.Scripting
{
    using CyroTix.MultiLang;
    using CyroTix.Process.Lib.Api;
    using CyroTix.Selection.Common.Components;
    using CyroTix.Selection.Common.Data;
    using CyroTix.Selection.Common.Output;
    using CyroTix.Toolkit.PersonnelFunction;
    using System;

    using ZalroNor.Context;

    using CyroTix.DefLib.Access;
    using CyroTix.DefLib.Access.FieldIdentifier;
    using CyroTix.Toolkit.Consts;

    public class BaseSelectionApi : IBaseSelectionApiScripting
    {
        public Guid SelectionPicker(
            IAppContext env,
            string selectionName)
        {
            Guid selectionResultId;
            // TryParse leaves Guid.Empty when the name is not Guid text, so "abc" gives Guid.Empty
            // while a Guid string gives that Guid.
            Guid.TryParse(selectionName, out selectionResultId);

            return selectionResultId;
        }

        #region Needed for normal processes

        /// <summary>
        /// Returns Guid.Empty for every input.
        /// </summary>
        public Guid GetSelectionId(IAppContext env, string selectionName, int objCatDefFileNo, int? transDefFileNo)
        {
            env.Find<PersonnelFunction>(RuleArgNames.PersonnelFunction);
            // A null transDefFileNo is passed as 0.
            var selectionComponentTypeInfo = new SelectionComponentTypeInfo(objCatDefFileNo, transDefFileNo ?? 0);

            return Guid.Empty;
        }

        #endregion

        public static readonly IBaseSelectionApiScripting Instance = new BaseSelectionApi();
    }
}
