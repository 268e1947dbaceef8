/*
 * Turns a number definition into a mask with one run of digit positions, marked by '#', and tests
 * stored values against it. Parse first lets VariableParser expand the definition, passing a
 * callback that reads a text value for the client, then locates the first '#' run. The fixed text
 * before and after that run becomes MaskStart and MaskEnd. Match compares candidate values against
 * these and requires digits inside the run. Comparison and hashing use Start, Len and Definition,
 * so masks built from the same expanded definition map to the same counter key.
 */
using System;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Strings;

namespace CyroTix.Server.DbLayer.Lib.Db.Sequence
{
    internal sealed class AutoSequenceMask : IComparable
    {
        internal AutoSequenceMask(int seqStart, int seqLen, string def)
        {
            Start = seqStart;
            // A negative start means no '#' was found, so the whole definition is fixed text and
            // Len is 0. For a non-empty definition, Match then accepts only a value equal to the
            // definition.
            if (Start <= -1)
            {
                Start = 0;
                Len = 0;
                MaskStart = def;
                MaskEnd = "";
                Definition = def;
            }
            else
            {
                Len = seqLen;
                Definition = def;
                // Example: definition "INV-####/A" with start 4 and length 4 gives MaskStart
                // "INV-" and MaskEnd "/A".
                MaskStart = def.Substring(0, Start);
                MaskEnd = def.Substring(Start + Len, def.Length - Start - Len);
            }
        }

        public int Start { get; }
        public string MaskStart { get; }
        public int Len { get; }
        public string MaskEnd { get; }
        public string Definition { get; }

        public int CompareTo(object obj)
        {
            if (obj is AutoSequenceMask f)
            {
                int result = Start.CompareTo(f.Start);
                if (result != 0) return result;
                result = Len.CompareTo(f.Len);
                if (result != 0) return result;
                result = String.CompareOrdinal(Definition, f.Definition);
                if (result != 0) return result;
                return 0;
            }
            return 1;
        }

        public override int GetHashCode()
        {
            return Start ^ Len ^ (Definition?.GetHashCode() ?? 0);
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        /// <summary>
        /// Matches only values as long as the pattern, with the same fixed text and only digits 0-9
        /// at the digit positions. An empty pattern matches any non-empty run of digits 0-9.
        /// </summary>
        public bool Match(string value)
        {
            if (Definition.Length == 0)
            {
                if (string.IsNullOrEmpty(value))
                    return false;
                foreach (char d in value)
                {
                    if ('0' > d || d > '9')
                        return false;
                }
                return true;
            }
            // A null value gives a null length, which is unequal to the definition length, so null
            // never matches a non-empty definition.
            if (Definition.Length != value?.Length)
                return false;
            if (!value.StartsWith(MaskStart))
                return false;
            if (!value.EndsWith(MaskEnd))
                return false;
            // Tracing "INV-0042/A" against "INV-####/A": both lengths are 10, the prefix and
            // suffix match, and positions 4 to 7 are digits, so it matches. "INV-00A2/A" fails at
            // position 6.
            for (int i = Start; i < Start + Len; i++)
            {
                char c = value[i];
                if ('0' > c || c > '9')
                    return false;
            }
            return true;
        }

        public static AutoSequenceMask Parse(string mask, ChangeRangeAdapter cr,  IApiSession session, int clientId, int tblNo)
        {
            // The callback reads text field 22000 from the first record the filter API returns for
            // this client. It returns an empty string when nothing is found or the read throws,
            // and the error is logged.
            var transDef = VariableParser.ParseSequenceDefinition(mask, clientId, tblNo,
                () =>
                {
                    try
                    {
                        var sapi = CallableFactory.Call<IFilterApi>();
                        const int defDbObjCatFilterable = 65;
                        const int optionInternalTableNo = -1;
                        var sqlArgSet = new SqlArgSet
                        {
                            new FIdArg(549, clientId, null, false)
                        };

                        StateTableReader mtpl = sapi.InternalRetrieveFirst(defDbObjCatFilterable,
                            optionInternalTableNo,
                            null, sqlArgSet, null,
                            session,null,  false, false);
                        if (mtpl != null)
                            return mtpl.Value<string>(cr, 22000, session) ?? "";
                    }
                    catch (Exception e)
                    {
                        LogWrapper.LogException(e, "unable to read fid: 22000 from mandant: " + clientId, Framework.Logging.LogCategories.Error);
                        return "";
                    }
                    return "";
                });
            // Only the first run of consecutive '#' becomes the digit run. For example, "A-###-##"
            // gives start 2 and length 3, and the later "##" stays literal text in MaskEnd.
            int seqStart = transDef.IndexOf('#');
            int seqLen = 0;
            if (seqStart >= 0)
            {
                while (seqStart + seqLen < transDef.Length && transDef[seqStart + seqLen] == '#')
                    seqLen++;
            }
            return new AutoSequenceMask(seqStart, seqLen, transDef);
        }

        /// <summary>
        /// Empty definition with no digit run. Match accepts any non-empty all-digit value, which
        /// gives the plain numeric counter used by the long-returning GenerateSequenceNo.
        /// </summary>
        internal static readonly AutoSequenceMask DefaultMask = new AutoSequenceMask(0, 0, "");
    }
}
