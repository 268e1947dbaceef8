/*
 * Resolves brick API metadata to runtime types, methods and objects by reflection, and holds two
 * fixed tables: names of rule-calling bricks and cast conversions. ResolveInterfaceToType scans
 * the Apis entries for one whose TypeName resolves to a given interface, then loads the paired
 * TypeImpl. ResolveFunctionNameToExecutionInfos turns a function id into an API type, an optional
 * cast implementation type and a method, built from UnresolvedCache strings inside a factory
 * handed to ResolveCache. ResolveApiObject reads the static Instance field of an implementation
 * type. Casts forwards the shared CastTable array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyroTix.Framework.Collection;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Serialization;
using ZalroNor.Attr;

namespace ZalroNor.Configuration.Static
{
    public partial class BrickTable : IBrickTable, IApiResolver
    {
        /// <summary>
        /// Apis returns the StaticApis array reference rather than a copy. ResolveInterfaceToType
        /// therefore scans the entries in the array's stored order, and that order decides which of
        /// two entries naming the same interface wins.
        /// </summary>
        public BrickApi[] Apis => StaticApis;

        /// <summary>
        /// Returns the implementation type for an API interface, or null when no entry matches.
        /// Each call makes a fresh linear pass over Apis, resolving every entry's TypeName until
        /// one equals apiInterface. The method keeps no results of its own, so its cost grows with
        /// the number of entries before the match.
        /// </summary>
        public System.Type ResolveInterfaceToType(System.Type apiInterface)
        {
            // BrickApi.TypeName names the interface by the assembly of its original library, e.g.
            // "Ns.IFoo, Ns.Lib, Culture=neutral"; the entry matches when that name resolves to the
            // interface (the start maps the old library names to the assembly that holds the parts).
            // The first matching entry wins, so later duplicates are never reached.
            foreach (BrickApi api in Apis)
            {
                // Type.GetType(string) returns null rather than throwing when TypeImpl cannot be
                // loaded. A null return therefore means either that no entry matched or that the
                // matched entry's implementation type was not found; in both cases no later entry
                // is tried. A TypeImpl without an assembly part is found only in the currently
                // executing assembly or the core library.
                if (ReflectionCache.GetType(api.TypeName) == apiInterface) return System.Type.GetType(api.TypeImpl);
            }

            return null;
        }

        /// <summary>
        /// Maps a function id to a triple of API type, cast implementation type (possibly null) and
        /// method. The triple is produced by the factory lambda handed to
        /// ResolveCache.TryGetValueOrCreate under functionUniqueId. Its inputs come only from the
        /// three strings UnresolvedCache holds for that id.
        /// </summary>
        public Tuple<System.Type, System.Type, MethodInfo> ResolveFunctionNameToExecutionInfos(string functionUniqueId)
        {
            // The lambda reads nothing but functionUniqueId and UnresolvedCache, so any triple it
            // builds depends on the strings UnresolvedCache held for that id at the moment the
            // factory ran.
            return ResolveCache.TryGetValueOrCreate(functionUniqueId, () =>
            {
                // unresolved carries the strings the triple is built from. Item1 names the API
                // type, Item2 names a cast implementation type or is null, and Item3 is the string
                // that ReflectionCache.ResolveMethod looks up on the API type.
                Tuple<string, string, string> unresolved;
                // TryGetValue keeps an unknown id from throwing; such an id skips the whole
                // reflection step and reaches the null return below.
                if (UnresolvedCache.TryGetValue(functionUniqueId, out unresolved))
                {
                    // The API type is resolved first because ResolveMethod needs it as the type to
                    // search. Resolving Item2 in between has no effect on that lookup.
                    System.Type apiType = ReflectionCache.GetType(unresolved.Item1);
                    // Item2 is checked for null before any lookup, so an entry without a cast type
                    // yields a null Item2 in the result instead of passing a null name to
                    // ReflectionCache.GetType. Example: the strings ("Ns.IApi, Lib", null, "Run")
                    // produce the type named by "Ns.IApi, Lib", null, and the MethodInfo that
                    // ResolveMethod finds for "Run" on that type.
                    System.Type castImplType = unresolved.Item2 != null ? ReflectionCache.GetType(unresolved.Item2) : null;
                    // The method is looked up on apiType, never on castImplType. The returned
                    // MethodInfo therefore belongs to the type named by Item1, even when a cast
                    // implementation type is present.
                    MethodInfo method = ReflectionCache.ResolveMethod(apiType, unresolved.Item3);

                    // The result keeps the order of the source strings: Item1 is the API type,
                    // Item2 the cast implementation type and Item3 the method. Callers read the
                    // parts by these positions, so reordering them here changes their meaning.
                    return new Tuple<System.Type, System.Type, MethodInfo>(apiType, castImplType, method);
                }
                // Null is the factory's value for an id missing from UnresolvedCache; it is handed
                // back to ResolveCache.TryGetValueOrCreate as the created value.
                return null;
            });
        }

        /// <summary>
        /// Returns the object held in the implementation type's static Instance field. It performs
        /// a reflection lookup on every call and keeps nothing, so repeated calls for the same type
        /// read the field again each time.
        /// </summary>
        public object ResolveApiObject(System.Type implType)
        {
            // Precondition: implType must have a public field named exactly Instance, because
            // GetField matches names case-sensitively and does not find properties. GetValue
            // receives null as the target, which reads the field as a static member. The object
            // returned is the one the type itself holds, not a new instance.
            return implType.GetField("Instance").GetValue(null);
        }

        /// <summary>
        /// Thirteen brick names, each written as a prefix and a member name joined by an
        /// underscore, such as TimingApi_Cron. One prefix can appear with several members;
        /// BaseApiDefinition appears four times.
        /// </summary>
        public static List<string> RuleCallingBricks
        {
            // The getter builds a new list on every read. A caller may add or remove names without
            // affecting what the next caller receives, at the cost of one allocation per read. The
            // list is not sorted, and a Contains check on it uses ordinal, case-sensitive string
            // equality, so "VFMAPI_SetCustomButton" and "VfmApi_SetCustomButton" would not match.
            get { return new List<string>()
            {
                "BaseApiDefinition_ExecuteRule",
                "BaseApiDefinition_ExecuteCallbackRule",
                "CardBricks_SetButtonEx",
                "VFMAPI_SetButtonEx2",
                "CadBricks_CadCustomButton",
                "TimingApi_Cron",
                "BaseApiDefinition_ExecuteRuleOnServer",
                "BaseApiDefinition_ExecuteRuleOnServerAsync",
                "SelectionApi_ExecuteRuleOnSelection",
                "TimingApi_Daily",
                "LhNavApi_SetCustomButton",
                "VFMAPI_SetCustomButton",
                "CardBricks_SetButtonEx2"
            }; }
        }

        /// <summary>
        /// Hands out the static CastTable.Casts array itself, so every BrickTable instance and
        /// every caller share one array. Replacing an element through this property changes it for
        /// all readers, while the Tuple rows themselves are immutable.
        /// </summary>
        public Tuple<string, string, string>[] Casts => CastTable.Casts;
    }

    /// <summary>
    /// Static holder for the cast table, read as CastTable.Casts without creating an instance. Each
    /// row is (source type name, target type name, method name), and the method name spells out the
    /// pair: typeof(double) and typeof(string) go with CastDoubleToString. One name can serve more
    /// than one row; CastIListKeyValuePairStrStrToIListKeyValuePairStrObj appears for both an IList
    /// and a List of KeyValuePair&lt;string, string&gt; as source.
    /// </summary>
    public class CastTable
    {
        public static Tuple<string, string, string>[] Casts = new[]
        {
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (string).AssemblyQualifiedName, "CastDoubleToString"),
            new Tuple<string, string, string>(typeof (int).AssemblyQualifiedName, typeof (string).AssemblyQualifiedName, "CastIntToString"),
            new Tuple<string, string, string>(typeof (long).AssemblyQualifiedName, typeof (string).AssemblyQualifiedName, "CastLongToString"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (string).AssemblyQualifiedName, "CastObjectToString"),
            new Tuple<string, string, string>(typeof (string).AssemblyQualifiedName, typeof (bool).AssemblyQualifiedName, "CastStringToBool"),
            new Tuple<string, string, string>(typeof (bool).AssemblyQualifiedName, typeof (string).AssemblyQualifiedName, "CastBoolToString"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (int).AssemblyQualifiedName, "CastObjectToInt"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (long).AssemblyQualifiedName, "CastObjectToLong"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (int?).AssemblyQualifiedName, "CastObjectToNullableInt"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (long?).AssemblyQualifiedName, "CastObjectToNullableLong"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (decimal).AssemblyQualifiedName, "CastObjectToDecimal"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (decimal?).AssemblyQualifiedName, "CastObjectToNullableDecimal"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastObjectToDouble"),
            new Tuple<string, string, string>(typeof (int).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastIntToDouble"),
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (int).AssemblyQualifiedName, "CastDoubleToInt"),
            new Tuple<string, string, string>(typeof (bool).AssemblyQualifiedName, typeof (int).AssemblyQualifiedName, "CastBoolToInt"),
            new Tuple<string, string, string>(typeof (int).AssemblyQualifiedName, typeof (bool).AssemblyQualifiedName, "CastIntToBool"),
            new Tuple<string, string, string>(typeof (long).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastLongToDouble"),
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (long).AssemblyQualifiedName, "CastDoubleToLong"),
            new Tuple<string, string, string>(typeof (bool).AssemblyQualifiedName, typeof (long).AssemblyQualifiedName, "CastBoolToLong"),
            new Tuple<string, string, string>(typeof (long).AssemblyQualifiedName, typeof (bool).AssemblyQualifiedName, "CastLongToBool"),
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (bool).AssemblyQualifiedName, "CastDoubleToBool"),
            new Tuple<string, string, string>(typeof (bool).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastBoolToDouble"),
            new Tuple<string, string, string>(typeof (DateTime).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastDateTimeToDouble"),
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (DateTime).AssemblyQualifiedName, "CastDoubleToDateTime"),
            new Tuple<string, string, string>(typeof (decimal).AssemblyQualifiedName, typeof (double).AssemblyQualifiedName, "CastDecimalToDouble"),
            new Tuple<string, string, string>(typeof (double).AssemblyQualifiedName, typeof (decimal).AssemblyQualifiedName, "CastDoubleToDecimal"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (bool).AssemblyQualifiedName, "CastObjectToBool"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (bool?).AssemblyQualifiedName, "CastObjectToNullableBool"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Data.DataRow, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastObjectToDataRow"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof(Guid).AssemblyQualifiedName, "CastObjectToGuid"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof(Guid?).AssemblyQualifiedName, "CastObjectToNullableGuid"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord, cyrotix.server.dblayer.api.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToIRecord"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Collections.Generic.IList`1[[CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord, cyrotix.server.dblayer.api.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib", "CastObjectToIRecordSet"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (DateTime).AssemblyQualifiedName, "CastObjectToDateTime"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (DateTime?).AssemblyQualifiedName, "CastObjectToNullableDateTime"),
            new Tuple<string, string, string>(typeof (DateTime?).AssemblyQualifiedName, typeof (DateTime).AssemblyQualifiedName, "CastNullableDateTimeToDateTime"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Nullable`1[[CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastObjectToNullableInterval"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToInterval"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Collections.Generic.IEnumerable`1[[CyroTix.DBLayer.Traditional.API.FIdPair, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib", "CastObjectToFIdPairArray"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", "CastObjectToColor"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Nullable`1[[System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastObjectToNullableColor"),
            new Tuple<string, string, string>("CyroTix.Framework.Colors.ColorWrapper, cyrotix.framework.lib, PublicKeyToken=542f9b9a799e40ed", "System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", "CastColorWrapperToColor"),
            new Tuple<string, string, string>("CyroTix.Framework.Colors.ColorWrapper, cyrotix.framework.lib, PublicKeyToken=542f9b9a799e40ed", "System.Nullable`1[[System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastColorWrapperToNullableColor"),
            new Tuple<string, string, string>("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", "CyroTix.Framework.Colors.ColorWrapper, cyrotix.framework.lib, PublicKeyToken=542f9b9a799e40ed", "CastColorToColorWrapper"),
            new Tuple<string, string, string>("System.Nullable`1[[System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CyroTix.Framework.Colors.ColorWrapper, cyrotix.framework.lib, PublicKeyToken=542f9b9a799e40ed", "CastNullableColorToColorWrapper"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.DefLib.Access.Db.DefField, cyrotix.deflib.access, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToDefField"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (System.Collections.IEnumerable).AssemblyQualifiedName, "CastObjectToIEnumerable"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Print.Common.PrintSettings, cyrotix.print.common, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToPrintSettings"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Dms.Lib.Documents.Document, cyrotix.dms.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToDmsDocument"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Dashboard.Lib.Viewer.DashboardValue, CyroTix.Dashboard.Lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToDashboardValue"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Dashboard.Lib.Viewer.DashboardValueContext, CyroTix.Dashboard.Lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToDashboardValueContext"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (CyroTix.Toolkit.Exceptions.SysError).AssemblyQualifiedName, "CastObjectToSysError"),
            new Tuple<string, string, string>(typeof (CyroTix.Toolkit.Exceptions.RuleException).AssemblyQualifiedName, typeof (CyroTix.Toolkit.Exceptions.SysError).AssemblyQualifiedName, "CastRuleExceptionToSysError"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Collections.Generic.IList`1[[CyroTix.DBLayer.Traditional.Serie.PeriodicUpdateElement, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib", "CastObjectToPeriodicUpdateElementList"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.DBLayer.Traditional.API.Xml.IXmlNode, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToLhXmlNode"),
            new Tuple<string, string, string>("CyroTix.DBLayer.Traditional.API.Xml.IXmlNode, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", typeof (string).AssemblyQualifiedName, "CastLhXmlNodeToString"),
            new Tuple<string, string, string>("CyroTix.Sap.SapResponse, cyrotix.extinterface.lib, PublicKeyToken=542f9b9a799e40ed", "CyroTix.DBLayer.Traditional.API.Xml.IXmlNode, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastSAPResponseToIXmlNode"),
            new Tuple<string, string, string>("CyroTix.DBLayer.Traditional.API.Xml.LhXmlDocument, cyrotix.dblayer.traditional.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", typeof (string).AssemblyQualifiedName, "CastLhXmlDocumentToString"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Collections.Generic.IList`1[[CyroTix.Toolkit.Exceptions.SysError, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastObjectToSysErrorList"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (System.Collections.ArrayList).AssemblyQualifiedName, "CastObjectToArrayList"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (byte[]).AssemblyQualifiedName, "CastObjectToByteArray"),
            new Tuple<string, string, string>("System.Object, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CyroTix.Crosstab.Ui.CrosstabQuality, cyrotix.crosstab.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToCrosstabQuality"),
            new Tuple<string, string, string>("CyroTix.Crosstab.Ui.CrosstabQuality, cyrotix.crosstab.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "System.Object, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastCrosstabQualityToObject"),
            new Tuple<string, string, string>("System.Object, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Collections.Generic.IEnumerable`1[[CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord, cyrotix.server.dblayer.api.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]]", "CastObjectToRecordArray"),
            new Tuple<string, string, string>("System.Object, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CyroTix.Crosstab.Ui.CrosstabChange, cyrotix.crosstab.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToCrosstabChange"),
            new Tuple<string, string, string>("System.Object, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Collections.Generic.IEnumerable`1[[CyroTix.Crosstab.Ui.CrosstabChange, cyrotix.crosstab.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]]", "CastObjectToCrosstabChanges"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (KeyValuePair<string, string>).AssemblyQualifiedName, "CastObjectToKeyValuePairStrStr"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, typeof (KeyValuePair<string, object>).AssemblyQualifiedName, "CastObjectToKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (KeyValuePair<string, object>).AssemblyQualifiedName, typeof (KeyValuePair<string, string>).AssemblyQualifiedName, "CastKeyValuePairStrObjToKeyValuePairStrStr"),
            new Tuple<string, string, string>(typeof (KeyValuePair<string, string>).AssemblyQualifiedName, typeof (KeyValuePair<string, object>).AssemblyQualifiedName, "CastKeyValuePairStrStrToKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (KeyValuePair<string, Guid>).AssemblyQualifiedName, typeof (KeyValuePair<string, object>).AssemblyQualifiedName, "CastKeyValuePairStrGuidToKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (IList<KeyValuePair<string, object>>).AssemblyQualifiedName, typeof (IList<KeyValuePair<string, string>>).AssemblyQualifiedName, "CastIListKeyValuePairStrObjToIListKeyValuePairStrStr"),
            new Tuple<string, string, string>(typeof (IList<KeyValuePair<string, string>>).AssemblyQualifiedName, typeof (IList<KeyValuePair<string, object>>).AssemblyQualifiedName, "CastIListKeyValuePairStrStrToIListKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (List<KeyValuePair<string, string>>).AssemblyQualifiedName, typeof (IList<KeyValuePair<string, object>>).AssemblyQualifiedName, "CastIListKeyValuePairStrStrToIListKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (IList<KeyValuePair<string, Guid>>).AssemblyQualifiedName, typeof (IList<KeyValuePair<string, object>>).AssemblyQualifiedName, "CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (Dictionary<string, string>).AssemblyQualifiedName, typeof (IList<KeyValuePair<string, object>>).AssemblyQualifiedName, "CastDictionaryStrStrToIListKeyValuePairStrObj"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.DefLib.Access.Db.DefCatMember, cyrotix.deflib.access, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToDefCatMember"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "Newtonsoft.Json.Linq.JToken, newtonsoft.json, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed", "CastObjectToJsonToken"),
            new Tuple<string, string, string>("Newtonsoft.Json.Linq.JToken, newtonsoft.json, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed", "Newtonsoft.Json.Linq.JObject, newtonsoft.json, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed", "CastJsonTokenToJObject"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "Newtonsoft.Json.Linq.JObject, newtonsoft.json, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed", "CastObjectToJsonObject"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "Newtonsoft.Json.Linq.JArray, newtonsoft.json, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed", "CastObjectToJsonArray"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "System.Nullable`1[[CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed]], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "CastObjectToNullableInterval"),
            new Tuple<string, string, string>(typeof (object).AssemblyQualifiedName, "CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastObjectToInterval"),
            new Tuple<string, string, string>("CyroTix.DBLayer.Traditional.Utils.SqlString, cyrotix.dblayer.traditional.lib, PublicKeyToken=542f9b9a799e40ed", typeof (string).AssemblyQualifiedName, "StringAPI_CastSqlStringToString"),
            new Tuple<string, string, string>("CyroTix.Toolkit.Serialization.DataTableSurrogate, cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CyroTix.Process.Lib.Wrapper.LhDataTable, cyrotix.process.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "CastDataTableSurrogateToLhDataTable"),
            new Tuple<string, string, string>(typeof (System.Collections.IEnumerable).AssemblyQualifiedName, typeof (IList<object>).AssemblyQualifiedName, "CastEnumerableToListOfObject")
        };
    }
}
