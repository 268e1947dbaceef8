/*
 * Turns .NET types, or the text their Type.ToString gives, into short display labels. A fixed
 * table maps exact ToString texts to labels, and several keys share one label, so System.Int32 and
 * its nullable form both show as "Int". A Type outside the table gets a label built by
 * DevelopPrettyTypeName: other nullables gain "?", other generics become "Name(Arg,Arg)", arrays
 * add "[]" to the element label, and anything else keeps the part after the last dot. Both
 * PrettyPrint entry points answer from one cache first, so either may return a label the other
 * stored.
 */
namespace CyroTix.Toolkit.Extension
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using CyroTix.Framework.Logging;

    public static class BrickTypeReplacements
    {
        // type lib -> generator
        private static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>
        {
            { "System.Collections.ArrayList", "ArrayList" },
            { "System.Boolean", "Bool" },
            { "System.Nullable`1[System.Boolean]", "Bool" },
            { "System.Boolean[]", "Boolean[]" },
            { "System.Byte[]", "ByteArray" },
            { "CyroTix.Calendar.Ui.OutputTypeCalendarSettings", "CalendarSettings" },
            { "System.Windows.Media.Color", "Color" },
            { "System.Nullable`1[System.Windows.Media.Color]", "Color" },
            { "CyroTix.Package.Package.Config", "Config" },
            { "CyroTix.Crosstab.Ui.CrosstabAxis", "CrosstabAxis" },
            { "CyroTix.Crosstab.Ui.CrosstabAxis[]", "CrosstabAxis[]" },
            { "CyroTix.Crosstab.Ui.CrosstabChange", "CrosstabChange" },
            { "CyroTix.Crosstab.Ui.CrosstabChange[]", "CrosstabChange[]" },
            { "CyroTix.Crosstab.Ui.CrosstabCommand", "CrosstabCommand" },
            { "CyroTix.Crosstab.Ui.CrosstabCommand[]", "CrosstabCommand[]" },
            { "CyroTix.Crosstab.Ui.CrosstabLinks", "CrosstabLinks" },
            { "CyroTix.Crosstab.Ui.CrosstabQualities", "CrosstabQualities" },
            { "CyroTix.Crosstab.Ui.CrosstabQuality", "CrosstabQuality" },
            { "CyroTix.Crosstab.Ui.CrosstabQuality[]", "CrosstabQuality[]" },
            { "CyroTix.Crosstab.Ui.CrosstabView", "CrosstabView" },
            { "CyroTix.Dashboard.Lib.Viewer.DashboardValue", "DashboardValue" },
            { "CyroTix.Dashboard.Lib.Viewer.DashboardValueContext", "DashboardValueContext" },
            { "System.Data.DataRow", "DataRow" },
            { "CyroTix.Process.Lib.Wrapper.LhDataTable", "LhDataTable" },
            { "System.Data.DataTable", "DataTable" },
            { "System.DateTime", "Date" },
            { "System.Nullable`1[System.DateTime]", "Date" },
            { "System.Data.OleDb.OleDbConnection", "DbConnection" },
            { "System.Data.OleDb.OleDbDataReader", "DbDataReader" },
            { "System.Decimal", "Decimal" },
            { "System.Nullable`1[System.Decimal]", "Decimal" },
            { "CyroTix.DefLib.Access.Db.DefCat", "DefCat" },
            { "CyroTix.DefLib.Access.Db.DefCatMember", "DefCatMember" },
            { "CyroTix.DBLayer.Traditional.API.DefField", "DefField" },
            { "System.Collections.Generic.Dictionary`2[System.String,System.String]", "Dictionary(String,String)" },
            { "ZalroNor.Context.Impl.DictionaryAppContext", "DictionaryAppContext" },
            { "CyroTix.Dms.Lib.Documents.Document", "Document" },
            { "System.Collections.Generic.IList`1[CyroTix.Dms.Lib.Documents.Document]", "List(Document)" },
            { "CyroTix.Dms.Lib.Documents.DocumentLink", "DocumentLink" },
            { "System.Double", "Double" },
            { "System.Double[]", "Double[]" },
            { "System.Nullable`1[System.Double]", "Double" },
            { "System.Collections.IEnumerable", "Enumerable" },
            { "System.Exception", "Exception" },
            { "CyroTix.DBLayer.Traditional.API.FIdPair", "FIdPair" },
            { "CyroTix.DBLayer.Traditional.API.FIdPair[]", "FIdPair[]" },
            { "CyroTix.Selection.Common.Components.Impl.Field.Field[]", "Field[]" },
            { "CyroTix.Selection.Common.Components.Impl.Field.FieldMapEntry", "FieldMapEntry" },
            { "CyroTix.DBLayer.Traditional.API.FieldOrder", "FieldOrder" },
            { "CyroTix.DBLayer.Traditional.API.FieldOrder[]", "FieldOrder[]" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue", "FieldValue" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue[]", "FieldValue[]" },
            { "CyroTix.Selection.Common.Process.FilterList[]", "FilterList[]" },
            { "System.Guid", "Guid" },
            { "System.Nullable`1[System.Guid]", "Guid" },
            { "System.Collections.Generic.IList`1[System.Guid]", "Guid[]" },
            { "System.Windows.Media.Imaging.BitmapImage", "Image" },
            { "CyroTix.Import.Common.Components.Impl.ImportSchema", "ImportSchema" },
            { "System.Int32", "Int" },
            { "System.Nullable`1[System.Int32]", "Int" },
            { "System.Int32[]", "Int32[]" },
            { "CyroTix.DBLayer.Traditional.Invoice.InvoiceLineItem", "InvoiceLineItem" },
            { "CyroTix.DBLayer.Traditional.Invoice.InvoiceLineItem[]", "InvoiceLineItem[]" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord[]", "Record[]" },
            { "CyroTix.Server.VfmApi.Lib.DbConnection.IRecordSet", "RecordSet" },
            { "System.Collections.Generic.KeyValuePair`2[System.String,System.Object]", "KeyObjectPair" },
            { "System.Collections.Generic.KeyValuePair`2[System.String,System.Object][]", "KeyObjectPair[]" },
            { "System.Collections.Generic.KeyValuePair`2[System.String,System.String]", "StringKeyValuePair" },
            { "CyroTix.Toolkit.GUI.Dialogs.LhCommandButton", "LhCommandButton" },
            { "CyroTix.Toolkit.GUI.Dialogs.LhCommandButton[]", "LhCommandButton[]" },
            { "System.Collections.IList", "List" },
            { "System.Collections.Generic.IList`1[System.Byte]", "List(Byte)" },
            { "System.Collections.Generic.List`1[CyroTix.Crosstab.Ui.CrosstabAxis]", "List(CrosstabAxis)" },
            { "System.Collections.Generic.IEnumerable`1[CyroTix.Crosstab.Ui.CrosstabChange]", "List(CrosstabChange)" },
            { "System.Collections.Generic.IList`1[CyroTix.Dashboard.Lib.Viewer.DashboardValue]", "List(DashboardValue)" },
            { "System.Collections.Generic.IEnumerable`1[System.Data.DataRow]", "List(DataRow)" },
            { "System.Collections.Generic.IList`1[CyroTix.DefLib.Access.Db.DefCatMember]", "List(DefCatMember)" },
            { "System.Collections.Generic.IList`1[CyroTix.DBLayer.Traditional.API.DefField]", "List(DefField)" },
            { "System.Collections.Generic.IList`1[CyroTix.Dms.Lib.Documents.DocumentLink]", "List(DocumentLink)" },
            { "System.Collections.Generic.IList`1[System.Double]", "List(Double)" },
            { "System.Collections.Generic.IList`1[CyroTix.DBLayer.Traditional.API.FIdPair]", "List(FIdPair)" },
            { "System.Collections.Generic.IEnumerable`1[CyroTix.Selection.Common.Components.Impl.Field.FieldMapEntry]", "List(FieldMapEntry)" },
            { "System.Collections.Generic.IList`1[CyroTix.Selection.Common.Components.Impl.Filterset]", "List(Filterset)" },
            { "System.Collections.Generic.IList`1[System.Int32]", "List(Int)" },
            { "System.Collections.Generic.IList`1[System.Int32][]", "List(Int)[]" },
            { "System.Collections.Generic.IList`1[CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord][]", "List(Record)[]" },
            { "System.Collections.Generic.IList`1[System.Collections.Generic.KeyValuePair`2[System.String,System.DateTime]]", "List(KeyDatePair)" },
            { "System.Collections.Generic.IList`1[System.Collections.Generic.KeyValuePair`2[System.String,System.Object]]", "List(KeyObjectPair)" },
            { "System.Collections.Generic.IList`1[System.Collections.Generic.KeyValuePair`2[System.String,System.String]]", "List(StringKeyValuePair)" },
            { "System.Collections.Generic.IEnumerable`1[System.Collections.Generic.KeyValuePair`2[System.String,System.String]]", "List(StringKeyValuePair)" },
            { "System.Collections.Generic.IList`1[System.Object]", "List(Object)" },
            { "System.Collections.Generic.List`1[System.Object]", "List(Object)" },
            { "System.Collections.Generic.IList`1[CyroTix.DBLayer.Traditional.Serie.PeriodicUpdateElement]", "List(PeriodicUpdateElement)" },
            { "System.Collections.Generic.IList`1[CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord]", "List(Record)" },
            { "System.Collections.Generic.IEnumerable`1[CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord]", "List(Record)" },
            { "System.Collections.Generic.IList`1[CyroTix.Vfm.Common.Types.SeriesDates]", "List(SeriesDates)" },
            { "System.Collections.Generic.IList`1[System.String]", "List(String)" },
            { "System.Collections.Generic.IEnumerable`1[System.String]", "List(String)" },
            { "System.Collections.Generic.IList`1[CyroTix.Toolkit.Exceptions.SysError]", "List(SysError)" },
            { "System.Collections.Generic.IList`1[CyroTix.DBLayer.Traditional.API.Xml.IXmlNode]", "List(XmlNode)" },
            { "System.Nullable`1[System.ComponentModel.ListSortDirection]", "ListSortDirection" },
            { "System.Int64", "Long" },
            { "System.Object", "Object" },
            { "System.Object[]", "Object[]" },
            { "System.Collections.Generic.IEnumerable`1[System.Object]", "List(Object)" },
            { "CyroTix.Toolkit.Enums", "PrintMode" },
            { "System.Nullable`1[CyroTix.Toolkit.Enums]", "PrintMode" },
            { "CyroTix.Print.Common.OutputTypePrintCardSettings", "PrintOutputCardSettings" },
            { "CyroTix.Print.Common.OutputTypePrintLabelSettings", "PrintOutputLabelSettings" },
            { "CyroTix.Print.Common.OutputTypePrintListSettings", "PrintOutputPrintSettings" },
            { "CyroTix.Print.Common.PrintSettings", "PrintSettings" },
            { "CyroTix.Print.Common.PrintSettingsEx", "PrintSettingsEx" },
            { "CyroTix.Print.Common.MergeMultiplePrintFiles", "MergeMultiplePrintFiles" },
            { "CyroTix.Print.Common.MergeMultiplePrintFilesEx", "MergeMultiplePrintFilesEx" },
            { "CyroTix.Print.Common.MergeMultipleLlFiles", "MergeMultipleLlFiles" },
            { "CyroTix.Print.Common.PrintListFormPicker", "PrintListFormPicker" },
            { "CyroTix.Print.Common.PrintTemplate", "PrintTemplate" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord", "Record" },
            { "CyroTix.Toolkit.Exceptions.RuleException", "RuleException" },
            { "CyroTix.SAPWrapper.SAPResponse", "SapResponse" },
            { "System.Nullable`1[CyroTix.Toolkit.Enums.AggregateFunction]", "SelectionAggregateFunction" },
            { "System.Nullable`1[CyroTix.Toolkit.Enums.ChartAxis]", "SelectionChartAxis" },
            { "CyroTix.DefLib.Access.FieldIdentifier.UniqueLhFieldIdentifier", "SelectionDefField" },
            { "CyroTix.Selection.Common.Output.ExecutionResult", "SelectionExecutionResult" },
            { "CyroTix.Selection.Common.Components.Impl.Field.Field", "SelectionField" },
            { "CyroTix.Selection.Common.Components.Impl.Fieldset", "SelectionFieldset" },
            { "CyroTix.Selection.Common.Process.FilterList", "SelectionFilterList" },
            { "CyroTix.Selection.Common.Components.Impl.Filterset", "SelectionFilterset" },
            { "System.Nullable`1[CyroTix.DefLib.Access.Enum.FormatFunction]", "SelectionFormatFunction" },
            { "CyroTix.Selection.Common.Components.Impl.Outputset", "SelectionOutputset" },
            { "CyroTix.Selection.Ui.Output.Impl.OutputTypeMonitorSettings", "SelectionOutputTypeMonitorSettings" },
            { "CyroTix.Selection.Common.Output.OutputTypeSettings", "SelectionOutputTypeSettings" },
            { "CyroTix.Toolkit.Enums.RefreshIntervals", "SelectionRefreshIntervals" },
            { "CyroTix.Selection.Common.Components.Impl.Selection", "SelectionSelection" },
            { "CyroTix.Toolkit.Enums.Targets", "SelectionTarget" },
            { "System.Nullable`1[CyroTix.Toolkit.Enums.ViewMode]", "SelectionViewMode" },
            { "CyroTix.Vfm.Common.Types.SeriesDates", "SeriesDates" },
            { "CyroTix.Vfm.Common.Types.DateSeriesObject", "SeriesDefinition" },
            { "CyroTix.Process.Lib.Util.ServerSideTestObject", "ServerSideTestObject" },
            { "CyroTix.DBLayer.Traditional.Utils.SqlString", "SqlString" },
            { "CyroTix.DBLayer.Traditional.Utils.SqlString[]", "SqlString[]" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export.StateTableExport", "StateTableExport" },
            { "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader", "StateTableReader" },
            { "System.IO.StreamWriter", "StreamWriter" },
            { "System.String", "String" },
            { "System.String[]", "String[]" },
            { "CyroTix.Server.Configuration.Lib.Editors.TermEntry", "SvoTermEntry" },
            { "CyroTix.Toolkit.Exceptions.SysError", "SysError" },
            { "CyroTix.Toolkit.Exceptions.SysError[]", "SysError[]" },
            { "System.Nullable`1[CyroTix.Toolkit.DB.Intervall]", "Time" },
            { "CyroTix.Toolkit.DB.Intervall", "Time" },
            { "CyroTix.DBLayer.Traditional.API.Xml.LhXmlDocument", "XmlDocument" },
            { "CyroTix.DBLayer.Traditional.API.Xml.IXmlNode", "XmlNode" },
            { "System.Collections.Generic.IList`1[T]", "List" },
            { "System.Collections.Generic.List`1[T]", "List" },
            { "Newtonsoft.Json.Linq.JArray", "JsonArray" },
            { "Newtonsoft.Json.Linq.JObject", "JsonObject" },
            { "Newtonsoft.Json.Linq.JToken", "JsonToken" },
            { "System.Collections.Generic.KeyValuePair`2[System.String,Newtonsoft.Json.Linq.JToken]", "KeyValuePair(String,JsonToken)" },
            { "System.Collections.Generic.IList`1[Newtonsoft.Json.Linq.JToken]", "List(JsonToken)" },
            { "System.Collections.Generic.IList`1[System.Collections.Generic.KeyValuePair`2[System.String,Newtonsoft.Json.Linq.JToken]]", "List(KeyValuePair(String,JsonToken))" },
            { "CyroTix.Process.Lib.Language.Impl.FunctionLambdaPlaceHolder", "Let-PlaceHolder" }
        };

        /// <summary>
        /// Shared cache across both PrettyPrint overloads, keyed by input string; SortedDictionary
        /// is not thread-safe, so both overloads look up and add under a lock on it.
        /// </summary>
        public static readonly SortedDictionary<string, string> TypeCache
            = new SortedDictionary<string, string>();

        /// <summary>
        /// Removes an assembly version part, "Version=" followed by digits and dots up to its
        /// comma, so that MakeSimpleTypeName, which splits on dots, does not cut inside the version
        /// number.
        /// </summary>
        private static readonly Regex PurgeVersionFromType
            = new Regex("Version=[0-9\\.]*,", RegexOptions.Compiled);

        /// <summary>
        /// Matches a bracketed run without whitespace, greedily from the first "[" to the last "]",
        /// which strips the parameter list from a generic definition such as
        /// "Dictionary`2[TKey,TValue]".
        /// </summary>
        private static readonly Regex PurgeGenericPlaceHolderFromType
            = new Regex(@"\[\S*\]", RegexOptions.Compiled);

        /// <summary>
        /// Matches the backtick and its arity digits, turning "Dictionary`2" into "Dictionary".
        /// </summary>
        private static readonly Regex PurgeGenericApostropheFromType
            = new Regex("`[0-9]+", RegexOptions.Compiled);

        /// <summary>
        /// The string overload returns the text's label from the replacement table and caches it,
        /// as a later Type lookup with the same ToString text gets the same label. Any other text
        /// comes back unchanged and is not cached, so the Type lookup still builds its own name.
        /// </summary>
        public static string PrettyPrint(this string text)
        {
            // Null and empty text give an empty string, the same value the Type overload returns
            // when it fails.
            if (string.IsNullOrEmpty(text)) return string.Empty;

            lock (TypeCache)
            {
                // A cached entry may have been stored by the Type overload, so text outside the
                // table can still come back as a built label, for example "System.TimeSpan"
                // returns "TimeSpan" once typeof(TimeSpan) was printed, and itself before that.
                if (TypeCache.TryGetValue(text, out var result)) return result;
                if (!Replacements.TryGetValue(text, out result)) return text;
                // The lookup above missed under the same lock, so the key cannot already be
                // present when Add runs.
                TypeCache.Add(text, result);
                return result;
            }
        }

        /// <summary>
        /// Names each distinct Type once and stores the label under its ToString text for later
        /// calls from either overload. On any exception, including a null type failing at ToString,
        /// the error is logged and an empty string is returned.
        /// </summary>
        public static string PrettyPrint(this Type type)
        {
            try
            {
                // ToString gives the namespace-qualified name with generic arguments in brackets,
                // the same form as the table keys, for example "System.Nullable`1[System.Int32]".
                var typeName = type.ToString();

                lock (TypeCache)
                {
                    if (TypeCache.TryGetValue(typeName, out var value)) return value;

                    // Naming runs inside the lock, so concurrent callers wait for it; the
                    // recursive calls for generic arguments and element types neither read nor
                    // fill the cache, only this top-level label is stored.
                    var typeNameResult = DevelopPrettyTypeName(type);

                    // The lock keeps a second thread that missed the cache for the same type from
                    // adding it again.
                    TypeCache.Add(typeName, typeNameResult);

                    return typeNameResult;
                }
            }
            catch (Exception e)
            {
                // Covers a null type and any failure in naming or caching, so callers always
                // receive a string.
                LogWrapper.LogException(e, "PrettyPrint-error");
                return "";
            }
        }

        /// <summary>
        /// Checks the table first, then chooses by the type's shape: nullable, other generic, array
        /// or plain. It calls itself for each generic argument and for an array's element type, so
        /// table labels also apply inside composed types.
        /// </summary>
        private static string DevelopPrettyTypeName(Type currentType)
        {
            // A type of the replacement table, also as a generic argument or element type, gets its label.
            if (Replacements.TryGetValue(currentType.ToString(), out var replacement)) return replacement;

            // Array types report IsGenericType false even when their element is generic, so
            // List<int>[] reaches the array branch and becomes "List(Int)[]".
            if (currentType.IsGenericType)
            {
                // The definition's ToString carries its parameter names, for example
                // "System.Collections.Generic.List`1[T]", which the two helpers below reduce to
                // "List".
                var genType = currentType.GetGenericTypeDefinition();
                // The arguments come from the constructed type in declaration order, and each is
                // named on its own.
                var genArguments = currentType.GetGenericArguments();

                // Nullable is shown as the inner label plus "?", for example Nullable<TimeSpan>
                // becomes "TimeSpan?".
                if (genType == typeof(Nullable<>))
                {

                    // Nullable<> has exactly one argument, so First picks the wrapped type.
                    var subtypeName = DevelopPrettyTypeName((genArguments).First());
                    return $"{subtypeName}?";
                }
                else
                {
                    // MakeSimpleTypeName keeps the text after the last dot, then
                    // MakePrettyGenericTypeName drops the bracketed parameters and the arity; the
                    // definition text itself is not looked up in the table, so List<int> gives
                    // base "List" and, with its argument, "List(Int)".
                    var genericBaseTypeName = MakePrettyGenericTypeName(MakeSimpleTypeName(genType.ToString()));

                    var subTypes = $"{genericBaseTypeName}(";

                    // Each argument is resolved recursively, so Dictionary<string,List<int>>
                    // becomes "Dictionary(String,List(Int))".
                    foreach (var genArgType in genArguments)
                    {
                        // Every label, the last one included, is followed by a comma here.
                        subTypes += $"{DevelopPrettyTypeName(genArgType)},";
                    }

                    // A generic type has at least one argument, so exactly one trailing comma is
                    // removed and the parentheses are never left empty.
                    subTypes = subTypes.TrimEnd(',');
                    subTypes += ")";

                    return subTypes;
                }
            }
            else if (currentType.IsArray) // after Generic resolving!
            {
                // Arrays are checked after generics so the element type goes through the same
                // recursive naming, for example long[] becomes "Long[]".
                return $"{DevelopPrettyTypeName(currentType.GetElementType())}[]";
            }

            // Plain types fall back to the last dot segment, so System.TimeSpan becomes
            // "TimeSpan"; a nested type keeps its "Outer+Inner" form because ToString joins
            // nesting with a plus.
            return MakeSimpleTypeName(currentType.ToString());
        }

        /// <summary>
        /// Strips any version part, then keeps the text after the last dot; text without a dot
        /// comes back as it is.
        /// </summary>
        private static string MakeSimpleTypeName(string inputString)
        {
            var tmp = PurgeVersionFromType.Replace(inputString, "");
            return tmp.Split('.').Last();
        }

        /// <summary>
        /// Applied to the definition's short name: removes the bracketed parameter list, takes the
        /// last dot segment again and drops the arity, as in "Dictionary`2[TKey,TValue]" to
        /// "Dictionary".
        /// </summary>
        private static string MakePrettyGenericTypeName(string inputString)
        {
            var tmp = PurgeGenericPlaceHolderFromType.Replace(inputString, "");
            var genericTypeName = tmp.Split('.').Last();
            genericTypeName = PurgeGenericApostropheFromType.Replace(genericTypeName, "");
            return genericTypeName;
        }
    }
}
