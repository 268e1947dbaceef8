/*
 * Rewrites a parsed SQL node tree for a target database dialect. The constructor registers one
 * handler per construct in a resolver container, and Transform passes the root node to that
 * container and returns the same instance, so any rewriting happens in place. Most handlers are
 * empty virtual hooks that a subclass overrides. Others reject a construct by throwing
 * FunctionNotSupportedException when the tree holds a given node kind or aggregate name.
 * TransformFunction and TransformToken rename nodes for subclasses, and the CheckYear-style
 * helpers test date-part names against the private enums at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Transformer.DBTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer
{
    /// <summary>
    /// Abstract base for dialect adapters. A subclass overrides the hooks it needs and inherits the
    /// default behaviour, either no-op or rejection, for the rest.
    /// </summary>
    public abstract class DbTransformerAdapter
    {
        /// <summary>
        /// A .NET custom format: four-digit year, then two-digit month and day, each zero-padded
        /// and joined with dots, so month 3 and day 7 become "03" and "07".
        /// </summary>
        public const string DbDateFormat = "yyyy.MM.dd";

        /// <summary>
        /// Set once in the constructor and never changed afterwards; nothing in this class reads
        /// it.
        /// </summary>
        public string InstallId { get; }

        /// <summary>
        /// Each adapter instance owns its own container, and GenerateTransConstraints fills it
        /// before any Transform call.
        /// </summary>
        private readonly DbResolverContainer _dbResolverContainer = new DbResolverContainer();

        /// <summary>
        /// Starts empty for every instance and is protected and writable. Whatever goes into it
        /// belongs to the subclass; this class never reads it.
        /// </summary>
        protected List<INode> NewNodeList = new List<INode>();

        /// <summary>
        /// Handlers are registered here, in the base constructor, before any derived constructor
        /// body runs. The delegates are bound to virtual methods on this instance, so overrides are
        /// the ones stored. They only execute once Transform is called, by which point derived
        /// fields are set.
        /// </summary>
        protected DbTransformerAdapter(string installId)
        {
            InstallId = installId;
            // Must stay in the constructor: Transform relies on the container already holding the
            // handlers.
            GenerateTransConstraints();
        }

        /// <summary>
        /// Scans every AggregateFunctions node and compares its first child's Value with
        /// aFunctionName, ignoring case, so "count_big" matches "COUNT_BIG". The first match throws
        /// with the regenerated SQL text of that call. If no node matches, or there are none, it
        /// returns without changing the tree.
        /// </summary>
        protected void CheckAggregateFunction(INode transInfo, string aFunctionName)
        {
            var aggregateFunctions = transInfo.GetNodes(NodeIdent.AggregateFunctions);

            foreach (var curNode in aggregateFunctions)
            {
                // Assumes every aggregate node has at least one child holding the function name; a
                // childless node would fail on the indexer.
                if (curNode[0].Value.Equals(aFunctionName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new FunctionNotSupportedException(curNode.GenerateValue());
                }
            }
        }

        /// <summary>
        /// Rejects a whole node kind: if the tree contains any node with aNodeIdent, it throws. The
        /// message uses only the first occurrence, even when there are several.
        /// </summary>
        private static void CheckFunction(INode transInfo, NodeIdent aNodeIdent)
        {
            var includedNodes = transInfo.GetNodes(aNodeIdent);
            if (includedNodes.Count != 0)
            {
                throw new FunctionNotSupportedException(includedNodes[0].GenerateValue());
            }
        }

        /// <summary>
        /// True when datePart is one of YEAR, yyyy or yy, ignoring case, so "Year" and "YY" pass
        /// while "y" and "year " (trailing space) do not.
        /// </summary>
        protected bool CheckYear(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumYear));
        }

        protected bool CheckMonth(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumMonth));
        }

        protected bool CheckWeekOfYear(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumWeekOfYear));
        }

        protected bool CheckDay(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumDay));
        }

        protected bool CheckDayOfWeek(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumDayOfWeek));
        }

        protected bool CheckHour(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumHour));
        }

        protected bool CheckMinute(string datePart)
        {
            return CheckDateTimePart(datePart, typeof(EnumMinute));
        }

        /// <summary>
        /// Compares datePart against the member names of enumType, not their numeric values, with
        /// OrdinalIgnoreCase. Renaming an enum member therefore changes which inputs are accepted.
        /// datePart must not be null, because Equals is called on it.
        /// </summary>
        private static bool CheckDateTimePart(string datePart, Type enumType)
        {
            return Enum.GetNames(enumType).Any(curDatePart => datePart.Equals(curDatePart, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Hands every handler to the container as a delegate. A handler method that has no Add
        /// line here is never given to the container, so a new construct needs both a method and a
        /// registration.
        /// </summary>
        private void GenerateTransConstraints()
        {
            // Statement-level and token-level rewrites: bitwise operators, INSERT, enclosed data
            // types and identifiers, wildcards.
            _dbResolverContainer.Add(TransformBitwiseAnd);
            _dbResolverContainer.Add(TransformBitwiseOr);
            _dbResolverContainer.Add(TransformInsertStmt);
            _dbResolverContainer.Add(TransformEnclosedDataType);
            _dbResolverContainer.Add(TransformEnclosedIdent);
            _dbResolverContainer.Add(TransformWildcards);

            // Aggregate functions; those declared non-virtual below always reject their function
            // name.
            _dbResolverContainer.Add(TransformAvg);
            _dbResolverContainer.Add(TransformChecksumAgg);
            _dbResolverContainer.Add(TransformCount);
            _dbResolverContainer.Add(TransformCountBig);
            _dbResolverContainer.Add(TransformGrouping);
            _dbResolverContainer.Add(TransformMax);
            _dbResolverContainer.Add(TransformMin);
            _dbResolverContainer.Add(TransformSum);
            _dbResolverContainer.Add(TransformStdev);
            _dbResolverContainer.Add(TransformStdevP);
            _dbResolverContainer.Add(TransformVar);
            _dbResolverContainer.Add(TransformVarP);

            // Date and time functions plus the DATEFIRST parameter.
            _dbResolverContainer.Add(TransformDateAdd);
            _dbResolverContainer.Add(TransformGetDate);
            _dbResolverContainer.Add(TransformDate);
            _dbResolverContainer.Add(TransformDatefirstParameter);
            _dbResolverContainer.Add(TransformDateDiff);
            _dbResolverContainer.Add(TransformDateName);
            _dbResolverContainer.Add(TransformDatePart);
            _dbResolverContainer.Add(TransformGetUtcDate);
            _dbResolverContainer.Add(TransformYear);
            _dbResolverContainer.Add(TransformMonth);
            _dbResolverContainer.Add(TransformDay);

            // Numeric functions. TransformClusteredIndex is registered in this group too.
            _dbResolverContainer.Add(TransformAbs);
            _dbResolverContainer.Add(TransformAcos);
            _dbResolverContainer.Add(TransformAsin);
            _dbResolverContainer.Add(TransformAtan);
            _dbResolverContainer.Add(TransformAtn2);
            _dbResolverContainer.Add(TransformCeiling);
            _dbResolverContainer.Add(TransformClusteredIndex);
            _dbResolverContainer.Add(TransformCos);
            _dbResolverContainer.Add(TransformCot);
            _dbResolverContainer.Add(TransformDegrees);
            _dbResolverContainer.Add(TransformExp);
            _dbResolverContainer.Add(TransformFloor);
            _dbResolverContainer.Add(TransformLog);
            _dbResolverContainer.Add(TransformLog10);
            _dbResolverContainer.Add(TransformModulo);
            _dbResolverContainer.Add(TransformPi);
            _dbResolverContainer.Add(TransformPower);
            _dbResolverContainer.Add(TransformRadians);
            _dbResolverContainer.Add(TransformRand);
            _dbResolverContainer.Add(TransformRound);
            _dbResolverContainer.Add(TransformSign);
            _dbResolverContainer.Add(TransformSin);
            _dbResolverContainer.Add(TransformSqrt);
            _dbResolverContainer.Add(TransformSquare);
            _dbResolverContainer.Add(TransformTan);

            // String functions.
            _dbResolverContainer.Add(TransformAscii);
            _dbResolverContainer.Add(TransformChar);
            _dbResolverContainer.Add(TransformCharIndex);
            _dbResolverContainer.Add(TransformDatalength);
            _dbResolverContainer.Add(TransformDifference);
            _dbResolverContainer.Add(TransformLeft);
            _dbResolverContainer.Add(TransformLen);
            _dbResolverContainer.Add(TransformLower);
            _dbResolverContainer.Add(TransformLtrim);
            _dbResolverContainer.Add(TransformNchar);
            _dbResolverContainer.Add(TransformPatIndex);
            _dbResolverContainer.Add(TransformQuoteName);
            _dbResolverContainer.Add(TransformReplace);
            _dbResolverContainer.Add(TransformReplicate);
            _dbResolverContainer.Add(TransformReverse);
            _dbResolverContainer.Add(TransformRight);
            _dbResolverContainer.Add(TransformRtrim);
            _dbResolverContainer.Add(TransformSoundex);
            _dbResolverContainer.Add(TransformSpace);
            _dbResolverContainer.Add(TransformStr);
            _dbResolverContainer.Add(TransformStuff);
            _dbResolverContainer.Add(TransformSubString);
            _dbResolverContainer.Add(TransformTrim);
            _dbResolverContainer.Add(TransformUniCode);
            _dbResolverContainer.Add(TransformUpper);

            // Data type names as they appear in declarations.
            _dbResolverContainer.Add(TransformVarChar);
            _dbResolverContainer.Add(TransformText);
            _dbResolverContainer.Add(TransformSmallInt);
            _dbResolverContainer.Add(TransformInt);
            _dbResolverContainer.Add(TransformInteger);
            _dbResolverContainer.Add(TransformFloat);
            _dbResolverContainer.Add(TransformDouble);
            _dbResolverContainer.Add(TransformDateTime);
            _dbResolverContainer.Add(TransformNumeric);

            // CAST targets, handled separately from the plain data type names above.
            _dbResolverContainer.Add(TransformCastDateTime);
            _dbResolverContainer.Add(TransformCastSmallInt);
            _dbResolverContainer.Add(TransformCastInt);
            _dbResolverContainer.Add(TransformCastInteger);
            _dbResolverContainer.Add(TransformCastFloat);
            _dbResolverContainer.Add(TransformCastVarChar);
            _dbResolverContainer.Add(TransformCastNumeric);

            // Assorted expression and statement rewrites: CONVERT, ISNULL, joins, TOP, SELECT
            // INTO, aliases and similar.
            _dbResolverContainer.Add(TransformConvert);
            _dbResolverContainer.Add(TransformIsNull);
            _dbResolverContainer.Add(TransformConcat);
            _dbResolverContainer.Add(TransformUserId);
            _dbResolverContainer.Add(TransformCurUser);
            _dbResolverContainer.Add(TransformJoinToken);
            _dbResolverContainer.Add(TransformSelectWithoutFrom);
            _dbResolverContainer.Add(TransformTopExpr);
            _dbResolverContainer.Add(TransformJoinWithAnd);
            _dbResolverContainer.Add(TransformScopeIdentity);
            _dbResolverContainer.Add(TransformSelectIntoStmt);
            _dbResolverContainer.Add(TransformRecursiveJoinStmt);
            _dbResolverContainer.Add(TransformTableAliasAsToken);

            // DDL-related and APPLY rewrites; TransformApplyStmt can replace the root node's ident
            // and children.
            _dbResolverContainer.Add(TransformApplyStmt);
            _dbResolverContainer.Add(TransformIdentityStmt);
            _dbResolverContainer.Add(TransformDefaultStmt);
            _dbResolverContainer.Add(TransformDataTypeImage);

            // GUID generation and Unicode value literals.
            _dbResolverContainer.Add(TransformNewGuidFunction);
            _dbResolverContainer.Add(TransformValueToUniCodeValue);

            _dbResolverContainer.Add(TransformLimitStmt);
        }

        /// <summary>
        /// args is not used. The node passed in is returned unchanged as a reference, so callers
        /// see the container's changes on their own tree.
        /// </summary>
        public INode Transform(INode aTransInfo, object args)
        {
            _dbResolverContainer.Resolve(aTransInfo);
            return aTransInfo;
        }

        /// <summary>
        /// Default no-op hook. A subclass overrides it when the target dialect needs this construct
        /// rewritten; otherwise the construct passes through as parsed.
        /// </summary>
        protected virtual void TransformBitwiseAnd(INode transInfo)
        {
        }

        protected virtual void TransformBitwiseOr(INode transInfo)
        {
        }

        protected virtual void TransformInsertStmt(INode transInfo)
        {
        }

        protected virtual void TransformAbs(INode transInfo)
        {
        }

        /// <summary>
        /// By default the construct is rejected outright. A subclass that can translate it
        /// overrides this method without calling base, which would throw.
        /// </summary>
        protected virtual void TransformAcos(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.AcosFunction);
        }

        protected virtual void TransformAscii(INode transInfo)
        {
        }

        protected virtual void TransformAsin(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.AsinFunction);
        }

        protected virtual void TransformAtan(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.AtanFunction);
        }

        protected virtual void TransformAtn2(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.Atn2Function);
        }

        protected virtual void TransformAvg(INode transInfo)
        {
        }

        protected virtual void TransformCastDateTime(INode transInfo)
        {
        }

        protected virtual void TransformCastFloat(INode transInfo)
        {
        }

        protected virtual void TransformCastInt(INode transInfo)
        {
        }

        protected virtual void TransformCastInteger(INode transInfo)
        {
        }

        protected virtual void TransformCastNumeric(INode transInfo)
        {
        }

        protected virtual void TransformCastSmallInt(INode transInfo)
        {
        }

        protected virtual void TransformCastVarChar(INode transInfo)
        {
        }

        protected virtual void TransformCeiling(INode transInfo)
        {
        }

        protected virtual void TransformChar(INode transInfo)
        {
        }

        protected virtual void TransformCharIndex(INode transInfo)
        {
        }

        /// <summary>
        /// Not virtual, so a subclass cannot replace it: CHECKSUM_AGG is rejected for every
        /// dialect. The same holds for the other non-virtual aggregate handlers.
        /// </summary>
        protected void TransformChecksumAgg(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "CHECKSUM_AGG");
        }

        protected virtual void TransformClusteredIndex(INode transInfo)
        {
        }

        protected virtual void TransformConcat(INode transInfo)
        {
        }

        protected virtual void TransformConvert(INode transInfo)
        {
        }

        protected virtual void TransformCos(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.CosFunction);
        }

        protected virtual void TransformCot(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.CotFunction);
        }

        protected virtual void TransformCount(INode transInfo)
        {
        }

        /// <summary>
        /// COUNT_BIG is matched by name inside AggregateFunctions nodes rather than by its own node
        /// kind.
        /// </summary>
        protected void TransformCountBig(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "COUNT_BIG");
        }

        protected virtual void TransformCurUser(INode transInfo)
        {
        }

        protected virtual void TransformDatalength(INode transInfo)
        {
        }

        protected virtual void TransformDataTypeImage(INode transInfo)
        {
        }

        protected virtual void TransformDatefirstParameter(INode transInfo)
        {
        }

        protected virtual void TransformDate(INode transInfo)
        {
        }

        protected virtual void TransformDateAdd(INode transInfo)
        {
        }

        protected virtual void TransformDateDiff(INode transInfo)
        {
        }

        /// <summary>
        /// Maps a CONVERT style code to a quoted pattern string. The single quotes are part of the
        /// returned value so it can be placed as an SQL string literal. For example, 120 yields
        /// 'yyyy-mm-dd hh:mi:ss' and 102 yields 'yyyy.mm.dd'.
        /// </summary>
        protected string TransformDateFormat(INode transInfom, int format)
        {
            switch (format)
            {
                case 120:
                    //inRange('yyyy-mm-dd hh:mi:ss(24h)')
                    return "'yyyy-mm-dd hh:mi:ss'";
                case 121:
                    //inRange('yyyy-mm-dd hh:mi:ss.mmm(24h)')
                    return "'yyyy-mm-dd hh:mi:ss.mmm'";
                case 102:
                    //inRange('yyyy.mm.dd')
                    return "'yyyy.mm.dd'";
                // Any other code, such as 103, throws with the code written in invariant culture
                // ("103"), so callers must be ready for DateFormatNotAvailableException.
                default:
                    //inRange(Format)
                    throw new DateFormatNotAvailableException(format.ToString(CultureInfo.InvariantCulture));
            }
        }

        protected virtual void TransformDateName(INode transInfo)
        {
        }

        protected virtual void TransformDatePart(INode transInfo)
        {
        }

        protected virtual void TransformDateTime(INode transInfo)
        {
        }

        protected virtual void TransformDay(INode transInfo)
        {
        }

        protected virtual void TransformDefaultStmt(INode transInfo)
        {
        }

        protected virtual void TransformDegrees(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.DegreesFunction);
        }

        protected virtual void TransformDifference(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.DifferenceFunction);
        }

        protected virtual void TransformDouble(INode transInfo)
        {
        }

        protected virtual void TransformEnclosedIdent(INode transInfo)
        {
        }

        protected virtual void TransformExp(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.ExpFunction);
        }

        protected virtual void TransformFloat(INode transInfo)
        {
        }

        protected virtual void TransformFloor(INode transInfo)
        {
        }

        /// <summary>
        /// For every node of kind functionName, it renames the call node, then rewrites its first
        /// child (the function-name token) to newTokenIdent and newTokenValue, and finally clears
        /// spaces on the call node. Each matched node must have at least one child. When nothing
        /// matches, the tree is left as it was.
        /// </summary>
        protected void TransformFunction(INode transInfo, NodeIdent functionName, NodeIdent newFunctionName, NodeIdent newTokenIdent, string newTokenValue)
        {
            var nodes = transInfo.GetNodes(functionName);

            foreach (var curNode in nodes)
            {
                curNode.Ident = newFunctionName;
                curNode[0].Ident = newTokenIdent;
                curNode[0].Value = newTokenValue;
                // Runs after the token is replaced, so whitespace attached to the old name does
                // not remain around the new one.
                curNode.ClearSpaces();
            }
        }

        protected virtual void TransformGetDate(INode transInfo)
        {
        }

        /// <summary>
        /// Same effect as CheckFunction for GetUtcDateFunction, but written inline and left
        /// virtual, so a subclass can override it to translate instead of reject.
        /// </summary>
        protected virtual void TransformGetUtcDate(INode transInfo)
        {
            var includedNodes = transInfo.GetNodes(NodeIdent.GetUtcDateFunction);
            if (includedNodes.Count != 0)
            {
                throw new FunctionNotSupportedException(includedNodes[0].GenerateValue());
            }
        }

        /// <summary>
        /// GROUPING is found by name among the aggregate nodes, ignoring case.
        /// </summary>
        protected void TransformGrouping(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "GROUPING");
        }

        protected virtual void TransformInt(INode transInfo)
        {
        }

        protected virtual void TransformIdentityStmt(INode transInfo)
        {
        }

        protected virtual void TransformInteger(INode transInfo)
        {
        }

        protected virtual void TransformIsNull(INode transInfo)
        {
        }

        protected virtual void TransformJoinToken(INode transInfo)
        {
        }

        protected virtual void TransformJoinWithAnd(INode transInfo)
        {
        }

        protected virtual void TransformLeft(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.LeftFunction);
        }

        protected virtual void TransformLen(INode transInfo)
        {
        }

        protected virtual void TransformLimitStmt(INode transInfo)
        {
        }

        protected virtual void TransformSelectIntoStmt(INode transInfo)
        {
        }

        protected virtual void TransformLog(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.LogFunction);
        }

        protected virtual void TransformLog10(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.Log10Function);
        }

        protected virtual void TransformLower(INode transInfo)
        {
        }

        protected virtual void TransformLtrim(INode transInfo)
        {
        }

        protected virtual void TransformMax(INode transInfo)
        {
        }

        protected virtual void TransformMin(INode transInfo)
        {
        }

        protected virtual void TransformModulo(INode transInfo)
        {
        }

        protected virtual void TransformMonth(INode transInfo)
        {
        }

        protected virtual void TransformNchar(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.NcharFunction);
        }

        protected virtual void TransformNumeric(INode transInfo)
        {
        }

        protected virtual void TransformPatIndex(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.PatIndexFunction);
        }

        protected virtual void TransformPi(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.PiFunction);
        }

        protected virtual void TransformPower(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.PowerFunction);
        }

        protected virtual void TransformQuoteName(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.QuoteNameFunction);
        }

        protected virtual void TransformRadians(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.RadiansFunction);
        }

        protected virtual void TransformRand(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.RandFunction);
        }

        protected virtual void TransformReplace(INode transInfo)
        {
        }

        protected virtual void TransformReplicate(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.ReplicateFunction);
        }

        protected virtual void TransformReverse(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.ReverseFunction);
        }

        protected virtual void TransformRight(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.RightFunction);
        }

        protected virtual void TransformRound(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.RoundFunction);
        }

        protected virtual void TransformRtrim(INode transInfo)
        {
        }

        protected virtual void TransformScopeIdentity(INode transInfo)
        {
        }

        protected virtual void TransformSelectWithoutFrom(INode transInfo)
        {
        }

        protected virtual void TransformSign(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.SignFunction);
        }

        protected virtual void TransformSin(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.SinFunction);
        }

        protected virtual void TransformSmallInt(INode transInfo)
        {
        }

        protected virtual void TransformSoundex(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.SoundexFunction);
        }

        protected virtual void TransformSpace(INode transInfo)
        {
        }

        protected virtual void TransformSqrt(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.SqrtFunction);
        }

        protected virtual void TransformSquare(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.SquareFunction);
        }

        protected void TransformStdev(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "STDEV");
        }

        protected void TransformStdevP(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "STDEVP");
        }

        protected virtual void TransformStr(INode transInfo)
        {
        }

        protected virtual void TransformStuff(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.StuffFunction);
        }

        protected virtual void TransformSubString(INode transInfo)
        {
        }

        protected virtual void TransformSum(INode transInfo)
        {
        }

        protected virtual void TransformTan(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.TanFunction);
        }

        protected virtual void TransformText(INode transInfo)
        {
        }

        /// <summary>
        /// Gives every node of kind sToTransNode the new ident and value in place. Unlike
        /// TransformFunction, it does not clear spaces; instead it keeps one trailing space when
        /// the original value had one.
        /// </summary>
        protected void TransformToken(INode transInfo, NodeIdent sToTransNode, NodeIdent sNewNodeIdent, string sNewNodeValue)
        {
            var childNodes = transInfo.GetNodes(sToTransNode);

            foreach (var curChildNode in childNodes)
            {
                // Only the ident and value change; child nodes stay as they were.
                curChildNode.Ident = sNewNodeIdent;

                //Check whether there is a space at the end ...
                //Sometimes(e.g. in case of columns) the spaces isn't in a different node ...
                if (curChildNode.Value.EndsWith(" "))
                {
                    //Add the space to the new value ...
                    curChildNode.Value = sNewNodeValue + " ";
                }
                else
                {
                    // With a value of "col " and a new value "x", the result is "x ". Only one
                    // space is put back, even if the original ended in several.
                    curChildNode.Value = sNewNodeValue;
                }
            }
        }

        protected virtual void TransformTopExpr(INode transInfo)
        {
        }

        protected virtual void TransformTrim(INode transInfo)
        {
        }

        protected virtual void TransformUniCode(INode transInfo)
        {
            CheckFunction(transInfo, NodeIdent.UniCodeFunction);
        }

        protected virtual void TransformUpper(INode transInfo)
        {
        }

        protected virtual void TransformUserId(INode transInfo)
        {
        }

        /// <summary>
        /// Matches the exact name "VAR" ignoring case; "VARP" is a different name and has its own
        /// handler below.
        /// </summary>
        protected void TransformVar(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "VAR");
        }

        protected virtual void TransformVarChar(INode transInfo)
        {
        }

        protected void TransformVarP(INode transInfo)
        {
            CheckAggregateFunction(transInfo, "VARP");
        }

        protected virtual void TransformWildcards(INode transInfo)
        {
        }

        protected virtual void TransformRecursiveJoinStmt(INode transInfo)
        {
        }

        protected virtual void TransformTableAliasAsToken(INode transInfo)
        {
        }

        protected virtual void TransformYear(INode transInfo)
        {
        }

        /// <summary>
        /// For each ApplyStmt node, the root node takes on the ident and child list of that node's
        /// fourth child (index 3). Each pass overwrites the root, so with several apply nodes the
        /// last one processed decides the result. Every matched node must have at least four
        /// children.
        /// </summary>
        protected virtual void TransformApplyStmt(INode transInfo)
        {
            var applyNodes = transInfo.GetNodes(NodeIdent.ApplyStmt);

            foreach (var curApplyNode in applyNodes)
            {
                transInfo.Ident = curApplyNode[3].Ident;
                // The child list is assigned, not copied node by node, so the root and the former
                // fourth child end up referring to the same child list.
                transInfo.ChildNodes = curApplyNode[3].ChildNodes;
            }
        }

        protected virtual void TransformEnclosedDataType(INode transInfo)
        {
        }

        protected virtual void TransformNewGuidFunction(INode transInfo)
        {
        }

        protected virtual void TransformValueToUniCodeValue(INode transInfo)
        {
        }

        /// <summary>
        /// Only the member names are used, via Enum.GetNames, as the accepted spellings for a day
        /// part; the numeric values play no role.
        /// </summary>
        private enum EnumDay
        {
            DAY,
            dd,
            d
        }

        /// <summary>
        /// Accepted spellings for the day-of-week part, checked by CheckDayOfWeek.
        /// </summary>
        private enum EnumDayOfWeek
        {
            weekday,
            dw
        }

        // ReSharper disable once InconsistentNaming
        private enum EnumHour
        {
            /// <summary>
            /// HOUR and h are the accepted hour spellings; matching ignores case, so "hour" also
            /// passes.
            /// </summary>
            HOUR,
            h
        }

        // ReSharper disable once InconsistentNaming
        private enum EnumMinute
        {
            /// <summary>
            /// The minute part accepts n, not mm, because mm is listed as a month spelling; "mm" is
            /// therefore reported as a month by CheckMonth and rejected by CheckMinute.
            /// </summary>
            MINUTE,
            n
        }

        private enum EnumMonth
        {
            /// <summary>
            /// m and mm both count as month, so CheckMonth("M") is true under the case-insensitive
            /// comparison.
            /// </summary>
            MONTH,
            mm,
            m
        }

        private enum EnumWeekOfYear
        {
            /// <summary>
            /// Accepted spellings for the week-of-year part, checked by CheckWeekOfYear.
            /// </summary>
            week,
            ww
        }

        private enum EnumYear
        {
            /// <summary>
            /// yy and yyyy are both accepted; the comparison is exact apart from case, so "yyy"
            /// returns false.
            /// </summary>
            YEAR,
            yyyy,
            yy
        }
    }
}
