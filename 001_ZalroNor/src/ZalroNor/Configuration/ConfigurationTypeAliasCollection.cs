/*
 * Resolves a type from its assembly-qualified name string, and falls back to a fixed table of
 * old-to-new type name rewrites when the name as given does not resolve. Callers use
 * TryGetTypeOrReplacement, which first normalizes the separators and then tries ResolveType.
 * ResolveType and the final fallback both pass the name through MapTypeName before looking it up
 * in ReflectionCache. MapTypeName runs TypeMapperAdapter.Filter and then applies every pair in the
 * shared static replacement list as plain substring replacements.
 */
using ZalroNor.Configuration;
using CyroTix.Framework.TypeMapping;
using CyroTix.Toolkit.Cache;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZalroNor.Configuration
{
    public class ConfigurationTypeAliasCollection
    {
        /// <summary>
        /// Pairs of (text to find, text to put in its place), applied by MapTypeName as ordinal
        /// substring replacements in list order, so one entry can change text that a later entry
        /// would otherwise match. Names use ", " between parts, which is the spacing
        /// TryGetTypeOrReplacement produces. The list is public and mutable, so pairs added at
        /// runtime take effect on the next mapping.
        /// </summary>
        public static List<Tuple<String, String>> TypeReplacementCollection = new List<Tuple<String, String>>
        {
            new Tuple<String, String>("System.Windows.Media.Color, PresentationCore", "CyroTix.Framework.Colors.ColorWrapper, cyrotix.framework.lib"),

            new Tuple<String, String>("CyroTix.Server.DbLayer.Api.Lib.Util.SysError, cyrotix.server.dblayer.api.lib", "CyroTix.Toolkit.Exceptions.SysError, cyrotix.toolkit.lib"),

            new Tuple<String, String>("System.Collections.Generic.List`1[[CyroTix.Server.DbLayer.Api.Lib.Util.SysError, cyrotix.server.dblayer.api.lib]], mscorlib", "System.Collections.Generic.IList`1[[CyroTix.Toolkit.Exceptions.SysError, cyrotix.toolkit.lib]], mscorlib"),
            new Tuple<String, String>("System.Collections.Generic.IList`1[[CyroTix.Server.DbLayer.Api.Lib.Util.SysError, cyrotix.server.dblayer.api.lib]], mscorlib", "System.Collections.Generic.IList`1[[CyroTix.Toolkit.Exceptions.SysError, cyrotix.toolkit.lib]], mscorlib"),
            new Tuple<String, String>("CyroTix.DefLib.Access.Types.Intervall, cyrotix.deflib.access", "CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib"),

            new Tuple<String, String>("CyroTix.SAPWrapper.SAPResponse, JaldaNex", "CyroTix.Sap.SapResponse, cyrotix.extinterface.lib"),
            new Tuple<String, String>("CyroTix.SapV3.Wrapper.SapResponse, cyrotix.sapv3.wrapper.lib", "CyroTix.Sap.SapResponse, cyrotix.extinterface.lib"),
            new Tuple<String, String>("CyroTix.Sap.SapResponse, cyrotix.sap.lib", "CyroTix.Sap.SapResponse, cyrotix.extinterface.lib"),

            new Tuple<String, String>("System.Data.DataTable, System.Data", "System.Data.DataTable, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"),
            new Tuple<String, String>("System.Collections.Generic.IList`1[[System.Data.DataTable, System.Data]], mscorlib", "System.Collections.Generic.IList`1[[System.Data.DataTable, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]], mscorlib"),

            new Tuple<String, String>("System.Data.DataRow, System.Data", "System.Data.DataRow, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"),
            new Tuple<String, String>("System.Collections.Generic.IList`1[[System.Data.DataRow, System.Data]], mscorlib", "System.Collections.Generic.IList`1[[System.Data.DataRow, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]], mscorlib"),

            new Tuple<String, String>("CyroTix.Toolkit.DB.Intervall, cyrotix.toolkitcs","CyroTix.Toolkit.DB.Intervall, cyrotix.toolkit.lib"),

            new Tuple<String, String>("CyroTix.Snmp.Messages.TrapMessage, cyrotix.snmp.lib","CyroTix.Snmp.Messages.TrapMessage, cyrotix.extinterface.lib"),

            new Tuple<String, String>("System.Data.OleDb.OleDbConnection, System.Data","System.Data.OleDb.OleDbConnection, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"),

            //Mail Objekt types in Cs Lib
            new Tuple<String, String>("CyroTix.Process.UI.Mail.Email, cyrotix.process.ui", "CyroTix.Process.Lib.Mail.Email, cyrotix.process.lib"),
            new Tuple<String, String>("CyroTix.Process.UI.Mail.MailAttachment, cyrotix.process.ui", "CyroTix.Process.Lib.Mail.MailAttachment, cyrotix.process.lib"),
            new Tuple<String, String>("CyroTix.Process.UI.Mail.Appointment, cyrotix.process.ui" , "CyroTix.Process.Lib.Mail.Appointment, cyrotix.process.lib"),
            new Tuple<String, String>("CyroTix.Process.UI.Mail.MailAddress, cyrotix.process.ui", "CyroTix.Process.Lib.Mail.MailAddress, cyrotix.process.lib"),
            new Tuple<String, String>("CyroTix.Process.UI.Mail.EventParticipant, cyrotix.process.ui", "CyroTix.Process.Lib.Mail.EventParticipant, cyrotix.process.lib"),
            new Tuple<String, String>("CyroTix.Process.UI.Mail.MailContentAttachment, cyrotix.process.ui", "CyroTix.Process.Lib.Mail.MailContentAttachment, cyrotix.process.lib"),

            new Tuple<String, String>("CyroTix.Toolkit.Serialization.DataTableSurrogate, cyrotix.toolkit.lib", "CyroTix.Process.Lib.Wrapper.ZalvoTor, cyrotix.process.lib"),

            new Tuple<String, String>("System.String[], mscorlib", "System.Collections.Generic.IList`1[[System.String, mscorlib]], mscorlib"),


            new Tuple<String, String>("CyroTix.Toolkit.DB.DebugableDataReader, cyrotix.toolkitcs","CyroTix.Toolkit.DB.DebugableDataReader, cyrotix.process.ui"),

            new Tuple<String, String>("ZalneVio.Common.AuthenticationRuleResult, cyrotix.rights.common", "ZalneVio.Common.AuthenticationRuleResult, cyrotix.rights.lib"),

            new Tuple<String, String>("CyroTix.Toolkit.Session.TokenSource, cyrotix.toolkit.lib","CyroTix.Framework.Session.TokenSource, cyrotix.framework.lib"),
        };

        /// <summary>
        /// Returns ResolveType's result when it is not null; otherwise returns whatever
        /// ReflectionCache.GetType gives for the mapped name. typeName must not be null, because
        /// Regex.Replace throws on a null input.
        /// </summary>
        public static System.Type TryGetTypeOrReplacement(string typeName)
        {
            // Rewrites each comma that is directly followed by a non-space character, and each
            // colon, as ", " so the name lines up with the table's spacing. For example, "A.B,lib"
            // becomes "A.B, lib", "A.B:lib" also becomes "A.B, lib", and an existing ", " is left
            // alone.
            typeName = Regex.Replace(typeName, "(,(?=\\S)|:)", ", ");
            System.Type type = ResolveType(typeName);
            if (type != null)
            {
                return type;
            }

            // Reached only when ResolveType returned null: the normalized name is mapped again and
            // looked up directly, without the AppStackTypeMapper step.
            typeName = MapTypeName(typeName);

            type = ReflectionCache.GetType(typeName);
            return type;
        }

        /// <summary>
        /// Filters the name, then runs every replacement pair once over the result. Example:
        /// "System.Collections.Generic.IList`1[[System.Data.DataTable, System.Data]], mscorlib" is
        /// first hit by the plain DataTable pair, which inserts the version-qualified assembly
        /// inside the brackets. The later IList pair then no longer matches, but the text already
        /// equals that pair's target.
        /// </summary>
        private static string MapTypeName(string typeName)
        {
            string newTypeName = TypeMapperAdapter.Filter(typeName);
            foreach (Tuple<String, String> tuple in TypeReplacementCollection)
            {
                newTypeName = newTypeName.Replace(tuple.Item1, tuple.Item2);
            }
            return newTypeName;
        }

        public static Type ResolveType(string typeName)
        {
            // First attempt: look up the filtered and table-rewritten name.
            Type type = ReflectionCache.GetType(MapTypeName(typeName));
            if (type != null)
            {
                return type;
            }

            // If that lookup fails, the filtered name without table rewrites goes to
            // AppStackTypeMapper, and its result is returned as is.
            return AppStackTypeMapper.MapType(TypeMapperAdapter.Filter(typeName));
        }

    }
}
