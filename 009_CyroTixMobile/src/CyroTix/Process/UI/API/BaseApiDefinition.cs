using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CyroTix.AppStack.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Core.Exception;
using CyroTix.Framework.Exceptions;
using CyroTix.Framework.Extensions;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.MultiLang;
using CyroTix.Package;
using CyroTix.Package.Server;
using CyroTix.Process.Lib;
using CyroTix.Process.Lib.Exception;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Language.Constraint.Impl;
using CyroTix.Process.Lib.Server;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Enumerable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Logging;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Vfm.Common.StateTables;
using NodaTime.Extensions;
using ZalroNor.Configuration;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using ZalroNor.Parameter;
using ZalroNor.Util;
using ZalroNor;
using ZalroNor.Converter;
using CyroTix.Framework.Session;
using CyroTix.Server.Configuration;
using CyroTix.Process.Lib.Util.CustomTuple;
using CyroTix.Vfm.Common;

namespace CyroTix.Process.UI.API
{
    public class BaseApiDefinition : IBaseApiDefinitionScripting
    {

        /// <summary>
        /// Setzt die Kommandozeilenparameter, siehe auch GetCommandLineArgument
        /// </summary>
        public string[] CommandLine;

        #region literals
        /// <summary>
        /// Gibt den Wert false aus
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public bool LiteralFalse(IAppContext env)
        {
            // The literal bricks are registered for the rule language but are never meant to run
            // as methods, so calling one throws.
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen true wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public bool LiteralTrue(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen double wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public double LiteralDouble(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen decimal wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public decimal LiteralDecimal(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen integer wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public int LiteralInteger(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public long LiteralLong(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen string wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public string LiteralString(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Sehr große multizeile Stringliterale ohne Escaping
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public String LargeString(IAppContext env, String value)
        {
            return value;            
        }

        /// <summary>
        /// Die wird ausgeführt, sobald der Compiler einen literalen string wert entdeckt.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public string EscapeString(IAppContext env, string value)
        {
            // Order matters: "\\\\" is replaced last, so a sequence already turned into a control
            // character is not touched again. Example: the text a\nb (backslash, n) becomes "a", a
            // line feed, "b".
            return value?.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\\\", "\\");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public string EscapeString2(IAppContext env, string value)
        {
            // Same as EscapeString, but also turns \t into a tab. The double backslash is again
            // replaced last.
            return value?.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
        }


        #endregion

        #region Fragwürdig

        /// <summary>
        /// Gibt Leerguid aus.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public Guid GetEmptyGuid(IAppContext env)
        {
            return Guid.Empty;
        }

        /// <summary>
        /// erzeugt einen Neuen Guid.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public Guid NewGuid(IAppContext env)
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// verwendet einen statisch eingegebenen String als Guid.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public Guid StaticGuid(IAppContext env, String staticguidString)
        {
            // An unparsable string gives Guid.Empty.
            Guid.TryParse(staticguidString, out var parsedGuid);
            return parsedGuid;
        }

        /// <summary>
        /// Gibt null aus
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals)]
        public object Empty(IAppContext env)
        {
            return null;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Literals, false /*LiterEnv*/, "datetime", true)]
        public DateTime DateTime(IAppContext env, string datetime)
        {
            // Unparsable input leaves parsedTime at DateTime.MinValue, and no error is reported.
            System.DateTime.TryParse(datetime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedTime);
            return parsedTime;
        }

        /// <summary>
        /// Wandelt einen String in ein DateTime-Object um (abhängig von Datumsformateinstellung der lokalen Umgebung)
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDifferenceDates, false /*LiterEnv*/, "locale", true)]
        public DateTime StringToDateTime(IAppContext env, object value, string locale)
        {

            if (value is DateTime)
                return (DateTime) value;

            // Non-string values are first turned into text. Null becomes an empty string, which
            // fails to parse.
            var input = value as string ?? Instance.CastObjectToString(env, value);
            input = input ?? string.Empty;

            if (!System.DateTime.TryParse(input,
                string.IsNullOrEmpty(locale) ? CultureInfo.CurrentCulture : new CultureInfo(locale, false),
                DateTimeStyles.None, out var parsedTime))
            {
                DebugLog.Log(env, LogCategories.Error, "StringToDateTime",
                    LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }

            // On a parse failure, the error is only logged and DateTime.MinValue is returned.
            return parsedTime;


        }

        /// <summary>
        /// Wandelt ein DateTime-Object in einen String um (abhängig von Datumsformateinstellung der lokalen Umgebung)
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDifferenceDates, false /*LiterEnv*/, "locale", true)]
        public string DateTimeToString(IAppContext env, DateTime datetime, string locale)
        {
            return datetime.ToString(string.IsNullOrEmpty(locale) ? CultureInfo.CurrentCulture : new CultureInfo(locale));
        }

        /// <summary>
        /// Zeitangake in hh:mm verwandeln in ein Intervall Objekt
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDifferenceDates, false, "time", true)]
        public Intervall Time(IAppContext env, string time)
        {
            return new Intervall(time);
        }


        /// <summary>
        /// Datum aus einer Currency-Zahl erzeugen<br>
        /// Currency-Zahl: Anzahl von 100ns-Intervallen, beginnend ab 01.01.1601 (UTC).<br/>
        /// Dies entspricht dem 64-Bit-Date-Time-Format, das sowohl von der SQL Server DB als auch über .NET unterstützt wird.<br/>
        /// Zugehörige BaseAPI-Definition: CurrencyToDate
        /// </summary>
        /// <param name="env"></param>
        /// <param name="ticks"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDifferenceDates, false, "ticks")]
        public DateTime ConvertIntToUtc(IAppContext env, long ticks)
        {
            // The value counts 100 ns intervals since 1601-01-01 UTC. Example: 0 gives 1601-01-01
            // 00:00 UTC, and 864000000000 gives one day later.
            return System.DateTime.FromFileTimeUtc(ticks);
        }

        /// <summary>
        /// Currency-Zahl aus einem Datum erzeugen<br>
        /// Currency-Zahl: Anzahl von 100ns-Intervallen, beginnend ab 01.01.1601 (UTC).<br/>
        /// Dies entspricht dem 64-Bit-Date-Time-Format, das sowohl von der SQL Server DB als auch über .NET unterstützt wird.<br/>
        /// Zugehörige BaseAPI-Definition: DateToCurrency
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDifferenceDates, false, "date")]
        public long ConvertUtcToInt(IAppContext env, DateTime date)
        {
            return date.ToFileTimeUtc();
        }
        #endregion

        #region Unterregeln

        /// <summary>
        /// Erstellt eine neue Unterregel
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRules, true, "name", true, "content", true, "type", true)]
        public bool MakeNewRule(IAppContext env, string name, string content, string type)
        {
            return true;
        }

        /// <summary>
        /// Liefert ein Leerzeichen
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRules)]
        public string GetSpace(IAppContext env)
        {
            return " ";
        }

        /// <summary>
        /// Liefert einen Zeilenumbruch
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRules)]
        public string CrLf(IAppContext env)
        {
            return "\r\n";
        }

        /// <summary>
        /// gibt den namen der unterregel zurück
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRules)]
        public string GetSubScript(IAppContext env, string ruleName)
        {
            return ruleName;
        }

        /// <summary>
        /// Setzt Name der Unterregel, Programmiersprache und Parameter eines Unterregelscripts(???)
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRules)]
        public string GetAbsolutScript(IAppContext env, string ruleName)
        {
            return ruleName;
        }
        #endregion

        #region Formatfunktionen

        /// <summary>
        /// Formatiert den Wert des Feldes mit der FF ID in das Benutzerformat
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="value"></param>
        /// <param name="locale"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsFormat2, false, "fId", true, "defno", true, "value", true, "locale", true)]
        public string FieldValueToUserFormat(IAppContext env, int fId, int defno, object value, string locale)
        {
            // A field id that is not defined for defno gives an empty string.
            var fDef = DefUtils.DefDb(defno).FieldsFId(fId);
            if (fDef == null)
                return string.Empty;

            return fDef.FormatLhToUser(string.IsNullOrEmpty(locale) ? CultureInfo.CurrentCulture : new CultureInfo(locale), value);
        }

        #endregion



        #region Mathematik-Bausteine

        /// <summary>
        /// Die Abrundung Math.Floor() liefert beispielsweise folgende Ergebnisse: Floor(+3.4) = +3, Floor(-3.4) = -4, Floor(-3.6) = -4.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="val">der double-Wert, mit dem weitergerechnet wird</param>
        /// <returns>Liefert eine automatisch abgerundete Zahl</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        public double Floor(IAppContext context, double val)
        {
            return Math.Floor(val);
        }

        /// <summary>
        /// Die Aufrundung Math.Ceiling() liefert beispielsweise folgende Ergebnisse: Ceiling(+3.4) = +4, Ceiling(-3.4) = -3, Ceiling(-3.6) = -3.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="val">der double-Wert, mit dem weitergerechnet wird</param>
        /// <returns>Liefert eine automatisch aufgerundete Zahl</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        public double Ceiling(IAppContext context, double val)
        {
            return Math.Ceiling(val);
        }

        /// <summary>
        /// Ist für das Runden zuständig. Kaufmännisches Runden von -0.5 bis +0.5 wird entweder auf ganze Zahlen gerundet oder auf angegebene Stellen hinter dem Komma
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="val">der double-Wert, mit dem weitergerechnet wird</param>
        /// <param name="commerciallyRounded">entscheidet über die Art des Rundens, Mathematisch bevorzugt den geraden Wert bei x,5 oder aber Kaufmännisch immer aufgerundet bei x,5 </param>
        /// <param name="decimalNumbers">Anzahl der Nachkommastellen, mit denen weitergerechnet wird</param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics, false /*literEnv*/, "decimalNumbers", true)]
        [BaseApiDefinitionOverload(0, 3 /*number of args*/)]
        public double Round(IAppContext context, double val, bool commerciallyRounded, int decimalNumbers = 0)
        {
            // commerciallyRounded selects AwayFromZero at .5, otherwise banker's rounding.
            // Example: 2.5 gives 3 or 2, and with 1 digit 0.25 gives 0.3 or 0.2 (subject to binary
            // representation).
            return decimalNumbers == 0
                ? Math.Round(val, commerciallyRounded ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven)
                : Math.Round(val, decimalNumbers, commerciallyRounded ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven);
        }

        /// <summary>
        /// Addiert eine, beliebig lange, Folge von Zahlen
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="summand1">Summand 1</param>
        /// <param name="summand2">Rest der Summanden</param>
        /// <returns>Gibt die Summe der eingegangenen Zahlen zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        [BaseApiDefinitionOverload(2, -1)]
        public double Add(IAppContext context, double @summand1, params double[] summand2)
        {
            // Folds the params array into summand1. With only one argument the result is summand1.
            return summand2.Aggregate(summand1, (current, value) => current + value);
        }

        /// <summary>
        /// Dividiert zwei Zahlen miteinander
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="numerator">Zähler</param>
        /// <param name="denominator">Nenner</param>
        /// <returns>Gibt das Ergebnis des Bruches zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        [BaseApiDefinitionOverload(2, 2)]
        public double Div(IAppContext context, double numerator, double denominator)
        {
            return numerator / denominator;
        }

        /// <summary>
        /// Multipliziert zwei Faktoren miteinander
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="factor1">erster Faktor</param>
        /// <param name="factor2">zweiter Faktor</param>
        /// <returns>Gibt das Produkt zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics, false /*literEnv*/, "factor2", true)]
        public double Mul(IAppContext env, double factor1, double factor2)
        {
            return factor1 * factor2;
        }

        /// <summary>
        /// Subtrahiert Zahlen voneinander
        /// Bereich: -9.007.199.254.740.992 bis +9.007.199.254.740.992
        /// Genauigkeit: 15-16 Nachkommastellen
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="minuend">Minuend</param>
        /// <param name="subtrahend">Subtrahend</param>
        /// <returns>Gibt die Differenz beider Zahlen zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        public double Sub(IAppContext context, double minuend, double subtrahend)
        {
            return minuend - subtrahend;
        }

        #endregion

        #region Math. Verknüpfungen

        /// <summary>
        /// Liefert ein bool zurück, ob beide bzw. alle Abfragen wahr sind
        /// Die Funktion And liefert den Wert TRUE, wenn Logic1 und Logic2 beide TRUE sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand1">Boolscher Ausdruck</param>
        /// <param name="operand2">weiterer Boolscher Ausdruck</param>
        /// <param name="operands"></param>
        /// <returns>Gibt bool der Aussage zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic, false /*literEnv*/, "operand2", true)]
        [BaseApiDefinitionOverload(1, 2)]
        [BaseApiDefinitionOverload(3, -1)]
        public bool And(IAppContext context, bool @operand1, params bool[] @operand2)
        {
            // Short-circuits on operand1. Since the remaining operands are already evaluated
            // arguments, no rule expression is skipped here.
            if (!operand1)
                return false;
            if (operand2 == null)
                return true;
            return operand2.All(cond => cond); // alle zahlen müssen true zurückliefern um (hoffentlich) aus der berechnung ein true zu erhalten
        }

        /// <summary>
        /// Liefert ein bool zurück, ob eine bzw. mehrere Abfragen wahr sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand1">Boolscher Ausdruck </param>
        /// <param name="operands">Boolscher Ausdruck (Optional) </param>
        /// <returns>Gibt bool der Aussage zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic)]
        [BaseApiDefinitionOverload(1, 2)]
        [BaseApiDefinitionOverload(3, -1)]
        public bool Or(IAppContext context, bool @operand1, params bool[] @operands)
        {
            if (operand1)
                return true;
            if (operands == null)
                return false;

            return operands.Any(cond => cond); // suchen bis zahl true zurückliefert
        }

        /// <summary>
        /// Liefert ein bool zurück, ob Abfrage wahr oder nicht ist.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand">Boolscher Ausdruck </param>
        /// <returns>Gibt bool der Aussage zurück.</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic)]
        public bool Not(IAppContext context, bool @operand)
        {
            return !operand;
        }

        /// <summary>
        /// Liefert ein bool zurück, ob entweder die 1. uder 2. Abfrage wahr sind, jedoch nicht beide.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand1">Boolscher Ausdruck</param>
        /// <param name="operand2">Boolscher Ausdruck</param>
        /// <returns>Gibt bool der Aussage zurück.</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic, false /*literEnv*/, "operand2", true)]
        public bool Xor(IAppContext context, bool operand1, bool operand2)
        {
            // True when exactly one operand is true.
            return operand1 != operand2;
        }

        /// <summary>
        /// Liefert ein bool zurück, ob beide Argumente falsch sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand1">Boolscher Ausdruck</param>
        /// <param name="operand2">Boolscher Ausdruck</param>
        /// <returns>Gibt bool der Aussage zurück.</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic)]
        [BaseApiDefinitionOverload(1, 2)]
        [BaseApiDefinitionOverload(3, -1)]
        public bool Nor(IAppContext context, bool @operand1, params bool[] @operand2)
        {
            if (operand1)
                return false;

            return operand2.All(cond => !cond);
        }

        /// <summary>
        /// Liefert ein bool zurück, wenn Operand1 und Operand2 nicht wahr sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="operand1">Boolscher Ausdruck</param>
        /// <param name="operand2">Boolscher Ausdruck (Optional)</param>
        /// <returns>Gibt bool der Aussage zurück.</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsLogic)]
        [BaseApiDefinitionOverload(1, 2)]
        [BaseApiDefinitionOverload(3, -1)]
        public bool Nand(IAppContext context, bool operand1, bool operand2)
        {
            return !(operand1 && operand2);
        }
        #endregion

        #region Aggregatoren, Listenverknüpfung


        /// <summary>
        /// Verbindet eine beliebige, nicht-null, Anzahl von Int-Listen in eine Liste und entfernt die doppelten Einträge
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="integerlists">Integerlisten, die verbunden werden</param>
        /// <returns>verschmolzene Integerliste</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public IList<Int32> JoinIntLists(IAppContext env, params IList<Int32>[] integerlists)
        {
        // Lists are concatenated in order and null lists are skipped. Distinct keeps the first
        // occurrence. Example: [3,1] and [1,2] give [3,1,2].
        var joinedList = new List<Int32>();
        if (integerlists == null)
            return joinedList; //early fail
        foreach (var list in integerlists)
            if (list != null)
                joinedList.AddRange(list);
        return joinedList.Distinct().ToList();
        }



        /// <summary>
        /// Überprüft, ob der eingegebene Wert in einer Int-Liste enthalten ist
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="value">zu überprüfender Wert</param>
        /// <param name="integers">zu doublierende Zahlenliste</param>
        /// <returns>Ob die Zahlenliste den Wert enthält</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public bool ContainsInt(IAppContext env, Int32 value, IList<Int32> integers)
        {
            if (integers == null)
                return false;
            return integers.Contains(value);
        }

        /// <summary>
        /// Filtert eine IntListe anhand eines Bedingungsausdruckes
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="enm">zu filternde Liste</param>
        /// <param name="filterExpr">Parameter: Element der Liste, Bedingungsausdruck</param>
        /// <returns>Gefilterte IntListe</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "enm", true, "filterExpr", true)]
        public IList<Int32> FilterIntList(IAppContext env, IList<int> enm, Object filterExpr)
        {
            var ret = new List<Int32>();
            var iterFunc = filterExpr as Func<Int32, Object>;
            if (iterFunc == null)
                return ret; // fail early
            if (enm == null)
                return ret; // fail early
            // The loop context is pushed before iterating and popped in finally, so a Break inside
            // the filter expression stops only this filter.
            var loopCtxt = LoopControlContext.CreateLoopContext();
            try
            {
                foreach (var k in enm)
                {
                    // An element is kept when the expression's result converts to true. An element
                    // for which Break was called is still evaluated and may be added first.
                    if (Helper.ReturnToBool(iterFunc(k)))
                        ret.Add(k);

                    if (loopCtxt.BreakFlag)
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(FilterIntList), LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));

                //Sicherstellen, dass die Exception nach oben durchgereicht wird
                throw;
            }
            finally
            {
                LoopControlContext.PopLoopContext();
            }

            return ret;
        }

        /// <summary>
        /// Platzhalter in DefaultIntFilter.scr
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Int32 IntFilterPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Berechnet die Summe einer IEnumerable anhand eines Funktionsbaums
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="enm">zu berechnende Liste</param>
        /// <param name="sumTree">Parameter: Element der Liste, Summationsfunktion</param>
        /// <returns>Funktionssumme</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "enm", true, "sumTree", true)]
        public Double Sum(IAppContext env, IEnumerable enm, Object sumTree)
        {
            // A sumTree that is not a Func<object, object> yields 0. A null enm throws inside the
            // try, is logged and rethrown.
            var iterFunc = sumTree as Func<Object, Object>;
            if (iterFunc == null)
                return 0.0; //fail early

            var loopCtxt = LoopControlContext.CreateLoopContext();
            var retSum = 0.0;

            try
            {
                foreach (var k in enm)
                {
                    // Supported results: int, Intervall (counted in minutes), double, float,
                    // decimal, and strings that parse as double. Every other value, and unparsable
                    // strings, add nothing. Example: results 2, "1.5" and a 90-minute Intervall
                    // sum to 93.5.
                    var val = iterFunc(k);
                    if (val is Int32)
                        retSum += (Int32)val;
                    else if (val is Intervall)
                        retSum += ((Intervall)val).TotalMinutes;
                    else if (val is Double)
                        retSum += (Double)val;
                    else if (val is float)
                        retSum += (float)val;
                    else if (val is Decimal)
                        retSum += (Double)(Decimal)val;
                    else if (val is String)
                    {
                        if (Double.TryParse(val as String, out Double doubleVal))
                            retSum += doubleVal;
                    }
                    if (loopCtxt.BreakFlag)
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(Sum), LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));

                //Sicherstellen, dass die Exception nach oben durchgereicht wird
                throw;
            }
            finally
            {
                LoopControlContext.PopLoopContext();
            }
            return retSum;
        }

        /// <summary>
        /// Gibt absoluten Wert einer Zahl zurück
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public double Abs(IAppContext env, double value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Gibt Modulo einer Zahl zurück
        /// </summary>
        /// <param name="env"></param>
        /// <param name="numerator"></param>
        /// <param name="denominator"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public int Mod(IAppContext env, int numerator, int denominator)
        {
            return numerator % denominator;
        }

        /// <summary>
        /// Platzwahalter zum Simulieren Filter-Funktionsbäume
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object SumPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }
        #endregion

        #region List


        /// <summary>
        /// Erzeugt eine einfache Integerliste
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="integers">Integer-Ausdrücke</param>
        /// <returns>Liefert eine Liste an Integerzahlen</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsList)]
        public IList<int> IntList(IAppContext context, params int[] integers)
        {
            return integers.ToList();
        }

        /// <summary>
        /// Liefert einen kompakten Bereich an Zahlen
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="start">erste Zahl</param>
        /// <param name="end">letzte Zahl</param>
        /// <returns>IEnumerable an Zahlen zwischen start und end</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsList, true, "start", true, "end", true)]
        public IEnumerable LiteralRange(IAppContext env, Int32 start, Int32 end)
        {
            return new RangeEnumerable(start, end);
        }
        #endregion

        #region Kompatibilität
        /// <summary>
        /// Baustein der verwendet werden soll, wenn am Server alte Regeln gerechnet werden sollen
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public bool IsOldApi(IAppContext env)
        {
            return NetworkFlags.OldApi;
        }
        #endregion Kompatibilität

        #region ApplicationRelated

        /// <summary>
        /// Baustein der Hashwerte bildet
        /// </summary>
        /// <param name="env"></param>
        /// <param name="data">wert der in Hash umgewandelt wird</param>
        /// <returns>Gehashter Hashwert</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsApplication, false /*literEnv*/, "data", true)]
        public string Sha256(IAppContext env, string data)
        {
            return Util.ComputeHash(data);
        }

        /// <summary>
        /// Baustein liest die Argumente einer Startkonsole aus
        /// </summary>
        /// <param name="env"></param>
        /// <param name="argumentName">Argument, welches gelesen werden soll</param>
        /// <returns>Argument + giebt das parameter aus, nach dem gegriffen wurde</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsApplication, false /*literEnv*/, "argumentName", true)]
        public string GetCommandLineArgument(IAppContext env, string argumentName)
        {
            if (CommandLine == null)
                return "";

            // Stops one before the end because the value is the element after the name. Example:
            // ["-db", "x"] with "-db" gives "x". A name in last position gives "".
            for (int i = 0; i < CommandLine.Length - 1; i++)
            {
                if (CommandLine[i] == argumentName)
                    return CommandLine[i + 1];
            }

            return "";
        }
        #endregion

        #region Functional

        /// <summary>
        /// Muss in jedem Interpreter eine IBaseAPI-Funktion mit den Namen Unknown geben.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Fallback)]
        public Object Unknown(IAppContext env, params Object[] args)
        {
            throw new NotImplementedException("should never reach this block");
        }

        /// <summary>
        /// Wertet einen Block aus, gibt den letzten Wert heraus.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Functional, true /* UseExtendedArgs */)]
        public Object EvalBlock(IAppContext env, IList<Object> args)
        {
            var argsArray = args.ToArray();

            // Every argument has already been evaluated. Only the last one is returned, and an
            // empty list throws.
            return argsArray[argsArray.Length - 1];
        }
        #endregion

        #region Equality

        /// <summary>
        /// Testet ob ein Bild (string) auf einem Ausdruck matcht
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness, false /*literEnv*/, "expression", true, "value", true)]
        public Boolean IsMatch(IAppContext env, String expression, String value)
        {
            if (String.IsNullOrEmpty(expression) || String.IsNullOrEmpty(value))
                return false;
            // Matching ignores case. A null or empty pattern or value gives false instead of
            // throwing.
            return Regex.Match(value, expression, RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// Holt den Match aus dem String für den übergebenen Ausdruck
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "expression", true, "value", true)]
        public IList<String> GetMatches(IAppContext env, String expression, String value)
        {
            if (String.IsNullOrEmpty(expression) || String.IsNullOrEmpty(value)) {
                DebugLog.Log(env, LogCategories.Warning, nameof(GetMatches), LangHelper.T("3692#Mindestens ein reingereichter Parameter ist null"));
                return null;
            }
            var Matches = Regex.Matches(value, expression, RegexOptions.IgnoreCase);

            // No match and invalid input both give null, not an empty list.
            if (Matches.Count == 0)
                return null;

            var matchArray = new List<String>();
            foreach (var Match in Matches)
            {
                matchArray.Add(Match.ToString());// einen string fabrizieren
            }
            return matchArray;
        }

        /// <summary>
        /// Löst das Sqlify aus
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsFlow, false /*literEnv*/, "expression", true, "value", true)]
        public string Sqlify(IAppContext env, String expression, String value)
        {
            if (!String.IsNullOrEmpty(value))
                return value.Sqlify();

            return "";
        }


        /// <summary>
        /// Test auf Greater or Equal - Kontrollflusstest, lässt sich auch auf interface-wertige Zahlen (DateTime, Decimal, etc) anwenden
        /// </summary>
        /// <param name="env"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        public bool GreaterEqual(IAppContext env, double arg1, double arg2)
        {
            return ((double)arg1 >= (double)arg2);
        }

        /// <summary>
        /// Test auf Greater - Kontrollflusstest, lässt sich auch auf interface-wertige Zahlen (DateTime, Decimal, etc) anwenden
        /// </summary>
        /// <param name="context"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        public bool Greater(IAppContext context, double arg1, double arg2)
        {
            return (double) arg1 > (double) arg2;
        }

        /// <summary>
        /// Test auf Lesser - Kontrollflusstest, lässt sich auch auf interface-wertige Zahlen (DateTime, Decimal, etc) anwenden
        /// </summary>
        /// <param name="context"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        public bool Lesser(IAppContext context, double arg1, double arg2)
        {
            return (double) arg1 < (double) arg2;
        }

        /// <summary>
        /// Test auf Lesser or Equal - Kontrollflusstest, lässt sich auch auf interface-wertige Zahlen (DateTime, Decimal, etc) anwenden
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        public bool LessEqual(IAppContext context, double arg1, double arg2)
        {
            return (double) arg1 <= (double) arg2;
        }

        /// <summary>
        /// Prüft, ob das Objekt null ist.
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public bool IsNull(IAppContext context, Object obj)
        {
            return obj == null;
        }

        /// <summary>
        /// Wurde eine Property bzw. Argument ausgefüllt?
        /// </summary>
        /// <param name="env"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsNullAssertion)]
        public bool IsExisting(IAppContext env, Object obj)
        {
            return (obj != null);
        }

        /// <summary>
        /// Wurde eine Property bzw. Argument nicht ausgefüllt?
        /// </summary>
        /// <param name="env"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsNullAssertion)]
        public bool IsNonExisting(IAppContext env, Object obj)
        {
            return obj == null;
        }

        /// <summary>
        /// Defaultwert einer Spalte auf Value(Wert der Spalte) setzen, falls der übergebene Wert Null ist.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "obj", true, "defaultValue", true)]
        public object DefaultIfNull(IAppContext env, object obj, object defaultValue)
        {
            return obj == null ? defaultValue : obj;
        }

        /// <summary>
        /// Prüft, ob der Guid leer ist
        /// </summary>
        /// <param name="env"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "guid", true)]
        public bool IsGuidEmpty(IAppContext env, Guid guid)
        {
            return guid.CompareTo(Guid.Empty) == 0;
        }

        /// <summary>
        /// Liefert ein bool zurück, ob beide Argumente gleich sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="arg1">Zahl 1</param>
        /// <param name="arg2">Zahl 2</param>
        /// <returns>bool der Aussage</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        [BaseApiDefinitionSame(typeof(Int32))]
        public bool Equal(IAppContext context, double arg1, double arg2)
        {
            // Punktuelle Gleichheitsabfrage wird mit Epsilon = 10^-10 realisiert. Wir nehmen damit an, dass als Eingabezahlen
            // keine Zahlen verwendet werden, die bereits < 10^-10 sind.
            return Math.Abs(arg1 - arg2) < 0.0000000001;
        }

        /// <summary>
        /// Liefert ein bool zurück, ob beide Argumente ungleich sind.
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="arg1">Zahl 1</param>
        /// <param name="arg2">Zahl 2</param>
        /// <returns>bool der Aussage</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsBooleansEqualness)]
        [BaseApiDefinitionSame(typeof(Int32))]
        public bool Unequal(IAppContext context, double arg1, double arg2)
        {
            // Punktuelle Gleichheitsabfrage wird mit Epsilon = 10^-10 realisiert. Wir nehmen damit an, dass als Eingabezahlen
            // keine Zahlen verwendet werden, die bereits < 10^-10 sind.
            return Math.Abs(arg1 - arg2) > 0.0000000001;
        }
        #endregion

        #region Conditionals

        /// <summary>
        /// Mit Try Catch können horizontale Regeln ausgehebelt werden, indem Fehler abgefangen werden und ein
        /// Substitut zurückgegeben wird. Dies ist wichtig bei der Implementierung vieler Regeln mit Pfadbausteinen.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsConditionals, false /*literEnv*/, "tryBlock", true, "catchBlock", true)]
        public object SpecialTryCatch(IAppContext env, object tryBlock, object catchBlock)
        {
            // A try block that is not a Func<object> returns null without running anything. The
            // catch block is optional; without it, a caught exception yields null.
            var innerBlock = tryBlock as Func<Object>;
            var catchFnBlock = catchBlock as Func<Exception, Object>;

            Object retVal = null;
            if (innerBlock == null)
                return null;
            try
            {
                retVal = innerBlock();
            }
            catch (UnitTestAssertException)
            {
                // a Unit Test assertion exception is not to be handled in a logical way and is to be
                // processed independent from any rules written by any developer
                throw;
            }
            catch (Exception ex)
            {
                // The substitute value comes from the catch block, which receives the caught
                // exception. The hint is logged in both cases.
                if (catchFnBlock != null)
                    retVal = catchFnBlock(ex);
                DebugLog.Log(env, LogCategories.Info, "TryCatchBlock",
                    LangHelper.T("8174#Ein TryCatch-Block hat eine Exception abgefangen."));
            }
            return retVal;
        }
        #endregion

        #region Case Control / Operati

        /// <summary>
        /// If hängt nicht alle Parameter zusammen, sondern evaluiert die Bedingung des Parameters expression
        /// und entscheided, ob trueDo oder falseDo ausgeführt werden sollte.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsConditionals, false /*literEnv*/, "trueDo", true/*NodeBlockStateIfResult*/, "falseDo", true/*NodeBlockStateElseResult*/)]
        public object SpecialIf(IAppContext env, Boolean condition, Object trueDo, Object falseDo)
        {
            throw new NotImplementedException("may never be called");
        }
        #endregion

        #region Local Lambda Variable Utility

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "letTree", true, "letDefinitions", true)]
        public Object SpecialLet(IAppContext env, Object letTree, params Object[] letDefinitions)
        {
            throw new ArgumentException("may never be called directly");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "letTree", true)]
        public Object LetValueFetch(IAppContext env, String arg1)
        {
            // Let values are read from the LetStackContext in the environment. Outside a let scope
            // the result is null.
            var me = (env.Find(RuleArgNames.LetVariableContext) as LetStackContext);

            return me?.Find(arg1);
        }


        #endregion

        #region Error handling

        /// <summary>
        /// Wirft Fehler und bricht ab (gegebenfalls manuelle einträge in fehlertabelle)
        /// </summary>
        /// <param name="env">aktueller kontext</param>
        /// <param name="messageId">id (ln.title)</param>
        /// <param name="message">Fehlertext</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "messageId", true, "message", true)]
        public Object CancelError(IAppContext env, Int32 messageId, String message)
        {
            var refRuleName = env.Find<String>(RuleArgNames.ComplexReferenceLibrary);
            throw new RuleException(refRuleName, messageId, message);
        }

        /// <summary>
        /// RuleException Objekt wird weitergegeben
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CancelError2(IAppContext env, RuleException ruleException)
        {
            throw ruleException;
        }


        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CancelSave(IAppContext env, RuleException ruleException)
        {
            // Marks the exception as cancelling only the save before rethrowing the passed
            // instance.
            ruleException.CancelSaveOnly = true;
            throw ruleException;
        }

        /// <summary>
        /// Bricht mit den übergebenen Fehlern ab; ohne Fehlereinträge wird ein allgemeiner Fehler geworfen.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CancelError3(IAppContext env, IList<SysError> ruleException)
        {
            // ensures that an error is always thrown
            if (ruleException == null || ruleException.Count == 0)
            {
                // An empty or null list is replaced by one generic SysError, so a RuleException is
                // always thrown.
                ruleException = new List<SysError> {
                    new SysError(new Exception(), 666, "")
                };
            }

            // cancel the current change operation when ever it is available in the current (global) environment
            (env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter)?.ClearLocks();

            var refRuleName = env.Find<String>(RuleArgNames.ComplexReferenceLibrary);
            throw new RuleException(refRuleName, ruleException.ToArray());
        }

        /// <summary>
        /// Konvertiert eine Exception in eine SysError Liste
        /// </summary>
        /// <param name="env"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "exception", true, "recurseCollect", true)]
        public IList<SysError> GetSysErrors(IAppContext env, Exception exception, bool recurseCollect)
        {
            var retErrors = new List<SysError>();

            if (exception == null)
                return retErrors;

            // Errors already collected in a RuleException are returned as they are, without
            // wrapping. recurseCollect only applies to other exceptions.
            if (exception is RuleException ruleEx && ruleEx.Errors != null)
            {
                return ruleEx.Errors;
            }

            // With recurseCollect, the message covers the whole chain of inner exceptions.
            // Otherwise only the outer message is used.
            var msg = recurseCollect ? Log4NetLogger.FormatAllExceptions4Logging(exception, true) : exception.Message;

            var err = new SysError(exception, 34, msg);
            retErrors.Add(err);
            return retErrors;
        }

        /// <summary>
        /// Bricht die aktuelle Regel ab, falls es Fehleintraege gibt
        /// </summary>
        /// <param name="env">Aktueller kontext</param>
        /// <param name="ruleException">Umzuwandelnde RuleException</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CancelRuleIfError(IAppContext env, IList<SysError> ruleException)
        {
            // early success if there are no errors
            if (ruleException == null || ruleException.Count == 0)
                return true;

            // cancel the current change operation when ever it is available in the current (global) environment
            (env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter)?.ClearLocks();

            var refRuleName = env.Find<String>(RuleArgNames.ComplexReferenceLibrary);
            throw new RuleException(refRuleName, ruleException.ToArray());
        }

        /// <summary>
        /// Castet SysError zum abbrechen des Saves und gibt diesen aus
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CancelSave2(IAppContext env, IList<SysError> ruleException)
        {
            return CancelError3(env, ruleException);
        }
        #endregion

        #region Loops

        /// <summary>
        /// Führt den Schleifenkörper aus, solange die Bedingung wahr ist
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsFlow, false /*literEnv*/, "forTree", true /*NodeBlockStateForeachBodyResult*/)]
        public Object While(IAppContext env, Object condExpr, Object forTree)
        {
            var cond = condExpr as Func<Object>;
            var iterFunc = forTree as Func<Object>;
            if ((cond == null) || (iterFunc == null))
                return null;
            var loopCtxt = LoopControlContext.CreateLoopContext();
            Object lastret = null;
            try
            {

                // The condition is evaluated once before the first pass and again after each body
                // run. A false initial condition returns null without running the body.
                var b = Helper.ReturnToBool(cond());

                while (b)
                {
                    lastret = iterFunc();

                    //not continue!

                    if (loopCtxt.BreakFlag)
                        return lastret;

                    b = Helper.ReturnToBool(cond());
                }
            }
            catch (Exception ex)
            {

                DebugLog.Log(env, ex, nameof(While), LangHelper.T("3617#Beim Ausführen eines Items in der Schleife ist ein Fehler aufgetreten"));
                LogWrapper.Write($"{ex.Message}\n{ex.StackTrace}", LogCategories.Error);
                //Sicherstellen, dass die Exception nach oben durchgereicht wird
                throw;
            }
            finally
            {
                LoopControlContext.PopLoopContext();
            }

            return lastret;
        }

        /// <summary>
        /// forEach Implementierung
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Functional, false /*literEnv*/, "forTree", true/*NodeBlockStateForeachBodyResult*/)]
        public Object ForEach(IAppContext env, IEnumerable enm, Object forTree)
        {
            if (enm == null) // fail early
                return null;

            // The first element is fetched before the loop body. An empty sequence therefore
            // returns null without creating a loop context.
            var enumerator = enm.GetEnumerator();
            if (!enumerator.MoveNext())
                return null;

            Object lastret;
            // The body is either a compiled Func<object, object> or a LambdaBlock evaluated
            // through the interpreter. Anything else gives null.
            var iterFunc = forTree as Func<Object, Object>;
            if (iterFunc == null)
            {
                var tmpLam = forTree as LambdaBlock;
                if (tmpLam == null)
                    return null;
                // Each loop pushes its own LoopControlContext, and the finally block pops it, so
                // Break/Continue from the body only affect this innermost loop.
                var loopCtxt2 = LoopControlContext.CreateLoopContext();
                try
                {
                    // One argument array is reused for every iteration; only slot 0 is replaced
                    // with the current element.
                    Object[] lamArgs = {enumerator.Current};
                    lastret = tmpLam.EvaluateLambda(env, lamArgs);
                    if (loopCtxt2.BreakFlag)
                        return lastret;

                    while (enumerator.MoveNext())
                    {

                        lamArgs[0] = enumerator.Current;
                        lastret = tmpLam.EvaluateLambda(env, lamArgs);

                        //not continue when there is nothing left to do!

                        if (loopCtxt2.BreakFlag)
                            break;

                    }
                }
                catch (Exception ex)
                {
                    DebugLog.Log(env, ex, nameof(ForEach), LangHelper.T("3617#Beim Ausführen eines Items in der Schleife ist ein Fehler aufgetreten" + Environment.NewLine + ex.Message));
                    LogWrapper.Write($"{ex.Message}\n{ex.StackTrace}", LogCategories.Error);
                    //Sicherstellen, dass die Exception nach oben durchgereicht wird
                    throw;
                }
                finally
                {
                    LoopControlContext.PopLoopContext();
                }

                return lastret;
            }


            var loopCtxt = LoopControlContext.CreateLoopContext();
            try
            {
                var arg1 = enumerator.Current;
                lastret = iterFunc(arg1);
                // Break is checked after each body call, so the body that sets the flag still
                // completes and its result is returned.
                if (loopCtxt.BreakFlag)
                    return lastret;

                while (enumerator.MoveNext())
                {
                    arg1 = enumerator.Current;

                    lastret = iterFunc(arg1);

                    //not continue when there is nothing left to do!
                    if (loopCtxt.BreakFlag)
                        break;

                }
            } catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(ForEach), LangHelper.T("3617#Beim Ausführen eines Items in der Schleife ist ein Fehler aufgetreten" + Environment.NewLine + ex.Message));
                LogWrapper.Write($"{ex.Message}\n{ex.StackTrace}", LogCategories.Error);
                //Sicherstellen, dass die Exception nach oben durchgereicht wird
                throw;
            }
            finally
            {
                LoopControlContext.PopLoopContext();
            }

            return lastret;

        }


        /// <summary>
        /// Filter-Baustein, um die Liste anhand eines Funktionsbaumes zu verändern
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="enm">zu filternde Liste</param>
        /// <param name="whereTree">Filter-Funktionsbaum</param>
        /// <returns>gefilterte Liste</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "enm", true, "whereTree", true)]
        public IList<T> GenericWhere<T>(IAppContext env, IEnumerable<T> enm, Func<T, Boolean> whereTree)
        {
            var iterFunc = whereTree;
            // fail early on bad arguments
            if (iterFunc == null)
                return null;

            if (enm == null)
                return null;

            try
            {
                // ToList forces evaluation inside the try, so exceptions from the filter are
                // logged here before being rethrown.
                return enm.Where(x => iterFunc(x)).ToList();
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "Where",
                    LangHelper.T("7861#Beim Bearbeiten der Liste ist ein Fehler aufgetreten: " + Environment.NewLine + ex.Message));
                LogWrapper.Write($"{ex.Message}\n{ex.StackTrace}", LogCategories.Error);
                //Sicherstellen, dass die Exception nach oben durchgereicht wird
                throw;
            }
        }


        /// <summary>
        /// Agregiert die elemente des enm zurück
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="enm">Liste, die aggregiert werden soll</param>
        /// <param name="aggregationFunction">Funktionsbaum, der die Aggregation ausübt</param>
        /// <param name="initialSeed">Initialzustand</param>
        /// <returns>Aggregierte Liste</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "enm", true/*NodeBlockStateIteratedCollection*/, "aggregationFunction", true/*NodeBlockStateIteratedFunctionAnonymous*/, "initialSeed", true/*NodeBlockStateInitialSeed*/)]
        public K AggregateList<T,K>(IAppContext env, IList<T> enm /*NodeBlockStateIteratedCollection*/, Func<K, T, K> aggregationFunction /*NodeBlockStateIteratedFunctionAnonymous*/, K initialSeed /*NodeBlockStateInitialSeed*/)
        {
            // Folds from initialSeed. An empty list returns the seed unchanged.
            return enm.Aggregate(initialSeed, aggregationFunction);
        }

        /// <summary>
        /// Joint zwei List(en) zusammen.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="a">erste Liste</param>
        /// <param name="b">zweite Liste</param>
        /// <returns>zusammengeführte Listen</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "a", true, "b", true)]
        public IList<T> TypedCollectionJoin<T>(IAppContext env, IList<T> a, IList<T> b)
        {
            // b is appended into a itself, so the caller's first list is changed and returned.
            a.AddRange(b);
            return a;
        }

        /// <summary>
        /// IndexOf Suche
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="enm">zu durchsuchende Liste</param>
        /// <param name="obj">gesuchtes Objekt</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "enm", true, "obj", true)]
        public Int32 TypedCollectionIndexOf<T>(IAppContext env, IList<T> enm, T obj)
        {
            if (enm == null)
                return -1;
            return enm.IndexOf(obj);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators,false)]
        public Dictionary<K, V> ToDictionary<E, K, V>(IAppContext env, IList<E> enumerable, Func<E, K> keyMaker, Func<E, V> valueMaker)
        {
            var dict = new Dictionary<K, V>();
            foreach (var enumValue in enumerable)
            {
                var keyValue = keyMaker(enumValue);
                var value = valueMaker(enumValue);
                // On duplicate keys the first element wins; later ones are skipped instead of
                // throwing.
                if (!dict.ContainsKey(keyValue))
                    dict.Add(keyValue, value);
            }

            return dict;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object ToDictionaryKeyPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object ToDictionaryValuePlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }


        /// <summary>
        /// Fügt eine unbekannte Anzahl von KeyValuePairs in ein Dict ein
        /// </summary>
        /// <param name="env"></param>
        /// <param name="pairs"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false/*literEnv*/, "pairs", true)]
        public Dictionary<String, Object> KeyValuePairsToDictionary(IAppContext env, params KeyValuePair<String, Object>[] pairs)
        {
            var strType = typeof(String);
            var objType = typeof(Object);

            // The dictionary is built through reflection. With no pairs, an empty dictionary is
            // returned.
            var dict = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(strType, objType)) as Dictionary<String, Object>;
            if (pairs == null || dict == null)
                return dict;

            foreach (var p in pairs)
            {
                // The indexer is used, so for a repeated key the last pair wins.
                dict[p.Key] = p.Value;
            }

            return dict;
        }

        /// <summary>
        /// Fügt eine unbekannte Anzahl von Dictionaries in ein zusammen
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false/*literEnv*/, "pairs", true)]
        public Dictionary<K, V> MergeDictionaries<K, V>(IAppContext env, params Dictionary<K, V>[] dicts)
        { 

            var mergedDict = new Dictionary<K, V>();

            foreach (var d in dicts)
            {
                if (d != null)
                {
                    foreach (var p in d)
                    {
                        // Later dictionaries override earlier ones for the same key. Null entries
                        // in dicts are skipped.
                        mergedDict[p.Key] = p.Value;
                    }
                }
            }

            return mergedDict;
        }


        /// <summary>
        /// Erzeugt ein leeres Dictionary mit den angegebenen Schlüssel- und Werttypen
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false, "keyTypeString", true, "valueTypeString", true)]
        public Object EmptyDictionary(IAppContext env, String keyTypeString, String valueTypeString)
        {
            // An unknown type name falls back to object for the key or value type.
            var keyType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(keyTypeString) ?? typeof(Object);
            var valueType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(valueTypeString)  ?? typeof(Object);

            return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true, "key", true, "value", true)]
        public Dictionary<K, V> DictionarySetValue<K, V>(IAppContext env, Dictionary<K, V> dict, K key, V value)
        {
            if (dict == null)
                return null;

            if (dict.ContainsKey(key))
                dict[key] = value;
            else
                dict.Add(key, value);

            return dict;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true, "key", true)]
        public V DictionaryGetValue<K, V>(IAppContext env, Dictionary<K, V> dict, K key)
        {
            if (dict != null && dict.ContainsKey(key))
                return dict[key];

            return default(V);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true, "key", true)]
        public Boolean DictionaryContainsKey<K, V>(IAppContext env, Dictionary<K, V> dict, K key)
        {
            if (dict != null && dict.ContainsKey(key))
                return true;

            return false;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true, "key", true)]
        public Dictionary<K, V> DictionaryRemoveKey<K, V>(IAppContext env, Dictionary<K, V> dict, K key)
        {
            if (dict != null && dict.ContainsKey(key))
            {
                dict.Remove(key);
                return dict;
            }

            return dict;
        } 

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true)]
        public Dictionary<K, V> DictionaryClear<K,V>(IAppContext env, Dictionary<K, V> dict)
        {
            if (dict != null)
                dict.Clear();

            return dict;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true)]
        public IList<K> DictionaryKeys<K, V>(IAppContext env, Dictionary<K, V> dict)
        {
            // Returns a copy of the keys. Later changes to dict do not show up in it.
            return dict.Keys.ToList();
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "dict", true)]
        public IList<V> DictionaryValues<K, V>(IAppContext env, Dictionary<K,V> dict)
        {
            return dict.Values.ToList();
        }


        //Generic

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false /*literEnv*/, "key", true, "value", true)]
        public KeyValuePair<K, V> MakeGenericKeyValuePair<K, V>(IAppContext env, K key, V value)
        {
            return new KeyValuePair<K, V>(key, value);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false)]
        public CustomTuple<A, B, C, D, E> MakeTuple<A, B, C, D, E>(IAppContext env, Object a, Object b, Object c, Object d, Object e)
        {
            throw new NotImplementedException("may never be called");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false)]
        public Object GetTupleValue<A, B, C, D, E>(IAppContext env, CustomTuple<A, B, C, D, E> tuple)
        {
            throw new NotImplementedException("may never be called");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false)]
        public Object SetTupleValue<A, B, C, D, E>(IAppContext env, CustomTuple<A, B, C, D, E> tuple, Object value)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// bricht den nächsten ausführungsschritt des Interpreters ab, falls es sich in einer ForEach-Schleife befindet.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsFlow)]
        public Boolean Break(IAppContext env)
        {
            // Only sets a flag on the innermost loop context. The running loop notices it after
            // the current body evaluation finishes. Outside a loop, false is returned and nothing
            // changes.
            var curLoopContext = LoopControlContext.CurrentForContext;
            if (curLoopContext == null)
                return false;
            curLoopContext.BreakFlag = true;

            return true;
        }

        /// <summary>
        /// beendet den Schleifendurchlauf des ForEach.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsFlow)]
        public Boolean Continue(IAppContext env)
        {
            // Sets ContinueFlag on the innermost loop context. Outside a loop, false is returned.
            var curLoopContext = LoopControlContext.CurrentForContext;
            if (curLoopContext == null)
                return false;
            curLoopContext.ContinueFlag = true;

            return true;
        }
        #endregion

        #region Platzhalter

        /// <summary>
        /// Platzhalter ForEach-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object ForEachPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter Select-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object SelectPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter Where-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object WherePlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter Distinct-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object DistinctPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter Aggregate-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object AggregateCurrentStepPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object AggregateLastStepPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter Lambda-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Functional)]
        public object LambdaPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }
        /// <summary>
        /// Platzhalter Exception Brick
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Functional)]
        public Exception ExceptionPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }
        /// <summary>
        /// Platzhalter Let-Bausteins
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Object LetPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        } 
        #endregion

        #region Argumente

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsArgumentHandling, false /*literEnv*/, "argumentName", true)]
        public Object Argument(IAppContext env, String argumentName)
        {
            // Arguments are read from the ParameterContext. A missing context or name gives null.
            return (env.Find(RuleArgNames.RuleParameters) as ParameterContext)?.Find(argumentName);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsArgumentHandling, false, "ruleName", true, "securityToken", true, "arguments", true)]
        public Object ExecuteRuleWithSession(IAppContext env, String ruleName, String securityToken, params KeyValuePair<String, Object>[] arguments)
        {
            // The rule runs in a fresh DictionaryAppContext rather than in env, so it does not see
            // or change the caller's context. Log messages therefore go to that fresh context.
            var fallbackContext = new DictionaryAppContext();
            var preexistedArgs = ScriptHelper.PushArgs(fallbackContext, arguments);
            var tmpRuleName = ruleName;

            if (String.IsNullOrEmpty(ruleName) || ruleName == "'()")
                return null;


            try
            {
                // The permission check uses the install id from the passed token, while the caller
                // name still comes from env.
                if (!CallableFactory.Call<IPackageApi>().CanExecute(SecurityToken.FromString(securityToken).InstallId,
                    env.Find<String>(RuleArgNames.ComplexReferenceLibrary), ruleName))
                {
                    DebugLog.Log(fallbackContext, LogCategories.Warning, nameof(ExecuteRuleWithSession), LangHelper.T("3573#Die Regel {0} darf nicht aus der Regel {1} aus aufgerufen werden", ruleName, fallbackContext.Find<String>(RuleArgNames.ComplexReferenceLibrary)));
                    return null;
                }

                tmpRuleName = ruleName;

                // The security token is bound only for the duration of the rule execution and
                // released by the using block.
                using (var tmp4Usings = SecurityToken.FromString(securityToken).Bind(false))
                {

                    var scriptResult = AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(ruleName, fallbackContext, arguments);

                    // Pop happens after execution but before returning. Both catch blocks pop as
                    // well, so every path restores the arguments exactly once.
                    ScriptHelper.PopArgs(fallbackContext, preexistedArgs);

                    return scriptResult;
                }

            }
            catch (CriticalRuleException critEx)
            {
                DebugLog.Log(fallbackContext, critEx, nameof(ExecuteRuleWithSession), LangHelper.T("3569#Kritischer Regelfehler"));
                ScriptHelper.PopArgs(fallbackContext, preexistedArgs);

                throw;
            }
            catch (Exception ex)
            {
                var callstack = fallbackContext.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack);

                if (callstack == null)
                {
                    callstack = new List<string>();
                    fallbackContext.Add(callstack, RuleArgNames.ExceptionRuleCallStack);
                }
                callstack.Add(tmpRuleName);

                DebugLog.Log(fallbackContext, ex, nameof(ExecuteRuleWithSession), LangHelper.T("3570#Regelausführung\n" + ex.StackTrace));
                LogWrapper.Write("ExecuteRuleWithSession: " + ex.Message + "\n" + ex.StackTrace, LogCategories.Error);
                ScriptHelper.PopArgs(fallbackContext, preexistedArgs);

                throw;
            }
        }

        /// <summary>
        /// Führt die Regel mit dem übergebenen Namen und den übergebenen Argumenten aus.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "ruleName", true, "arguments", true)]
        public Object ExecuteRule(IAppContext env, String ruleName, params KeyValuePair<String, Object>[] arguments)
        {
            
            return ScriptHelper.ExecuteRule(env, ruleName, arguments);

        }
       
        /// <summary>
        /// Führt eine Funktion aus welche auf einem anderen Script zurück kehrt, d.h. nachdem der Fluss der AusführungsDIng zurück an die aufrufende Regel gept hat.
        /// Wobei dies grade die tatsaelchliche aufrufende Regel ist, und nicht ein vorhandenes ExecuteRule auf der Callstack
        /// </summary>
        /// <param name="env">aktueller Kontext</param>
        /// <param name="ruleName">Name der Regel, die ausgeführt werden soll</param>
        /// <param name="arguments">verwendete Argumente</param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Object ExecuteCallbackRule(IAppContext env, String ruleName, params KeyValuePair<String, Object>[] arguments)
        {
            if (String.IsNullOrEmpty(ruleName) || ruleName == "'()")
            {
                DebugLog.Log(env, LogCategories.Warning, nameof(ExecuteCallbackRule), LangHelper.T("3615#Der reingereichte String ist leer"));
                return null;
            }
            // The caller's env is passed through unchanged, so the callback rule reads and writes
            // the calling rule's context. The arguments are pushed into it and popped afterwards.
            var preexistedArgs = ScriptHelper.PushArgs(env, arguments);
            try
            {
                //the env context must not replaced!

                var scriptResult = AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(ruleName, env, arguments);

                ScriptHelper.PopArgs(env, preexistedArgs);

                return scriptResult;
            }
            catch (CriticalRuleException)
            {
                ScriptHelper.PopArgs(env, preexistedArgs);
                throw;
            }
            catch (Exception ex)
            {

                var callstack = env.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack);

                if (callstack == null)
                {
                    callstack = new List<string>();
                    env.Add(callstack, RuleArgNames.ExceptionRuleCallStack);
                }
                callstack.Add(ruleName);

                DebugLog.Log(env, ex, nameof(ExecuteCallbackRule), LangHelper.T("2214#Beim Ausführen der Regel \"{0}\" ist ein Systemfehler aufgetreten", RuleNamespaceManager.GetNiceNamespace(ruleName, true)));
                LogWrapper.Write("InternalExecuteRule: " + ex.Message + "\n" + ex.StackTrace, LogCategories.Error);
                ScriptHelper.PopArgs(env, preexistedArgs);

                throw;
            }
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Boolean IsFinished(IAppContext env, RuleWaitHandle handle)
        {
            if (handle == null)
                return false;

            return handle.IsFinished;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Boolean WaitFor(IAppContext env, RuleWaitHandle handle, Int32 timeOut)
        {
            if (handle == null)
                return false;

            // The result of WaitOne is ignored. True only means a handle was present, not that the
            // rule finished.
            handle.WaitOne(timeOut);

            return true;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Object AsyncResult(IAppContext env, RuleWaitHandle handle)
        {
            // Result is only read once the handle reports completion. Before that, null is
            // returned.
            if (handle == null || !handle.IsFinished)
                return null;

            return handle.Result;
        }



        /// <summary>
        /// Führt die Regel auf dem Server aus. Auf dem Client wird die Ausführung an den Server weitergereicht,
        /// auf dem Server wird die Regel nach Prüfung der Berechtigung lokal ausgeführt.
        /// </summary>
        /// <returns>result of rule execution</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "ruleName", true, "arguments", true)]
        public Object ExecuteRuleOnServer(IAppContext env, String ruleName, params KeyValuePair<String, Object>[] arguments)
        {
            var referenceRuleName = ruleName;

            if (String.IsNullOrEmpty(ruleName) || ruleName == "'()")
                return null;
            // Arguments are pushed before the client/server branch. The finally block pops them
            // whether the rule ran remotely, locally, or threw.
            var preexistedArgs = ScriptHelper.PushArgs(env, arguments);
            try
            {
                //if we are on the server we could easily execute this rule locally right?
                if (CallableFactory.IsClient)
                {
                    // Only these context entries survive into the environment sent to the server;
                    // everything else in env is dropped by BuildAndRemove. FormNavigationJumpMarks
                    // appears twice.
                    var whitelistVariables = new List<RuleArgNames>
                    {
                        RuleArgNames.RuleParameters,
                        RuleArgNames.PackageName,
                        RuleArgNames.PackageRequestedInForm,
                        RuleArgNames.ComplexReferenceLibrary,
                        RuleArgNames.ClosingFollowsGlobalBrackets,
                        RuleArgNames.FollowsGlobalBrackets,
                        RuleArgNames.GlobalBracketType,
                        RuleArgNames.Hermes,
                        RuleArgNames.FollowsGlobalNavigation,
                        RuleArgNames.ContainerId,
                        RuleArgNames.FormNavigationProperties,
                        RuleArgNames.FormNavigationList,
                        RuleArgNames.JumpMarkReceiver,
                        RuleArgNames.FormNavigationJumpMarks,
                        RuleArgNames.FormNavigationCurrentJumpMark,
                        RuleArgNames.FormNavigationJumpMarks,
                        RuleArgNames.AgentMessage
                    };
                    // A change range is forwarded only when it is a PseudoChangeRange.
                    if (env.Find<IChangeRange>(RuleArgNames.ChangeRange) is PseudoChangeRange)
                        whitelistVariables.Add(RuleArgNames.ChangeRange);
                    referenceRuleName = ruleName;

                    //build clean packageless env
                    var newEnv = env.BuildAndRemove(whitelistVariables.ToArray());
                    // The change range's instance id is added separately so the server can refer
                    // to the client's change operation.
                    var tmpRange = newEnv.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange);
                    if (tmpRange != null)
                        newEnv.Add(tmpRange.InstanceId, RuleArgNames.ChangeRangeId);
                    // The calling rule name is set explicitly on the new environment, since the
                    // server permission check reads ComplexReferenceLibrary.
                    newEnv.Add(env.Find<String>(RuleArgNames.ComplexReferenceLibrary), RuleArgNames.ComplexReferenceLibrary);

                    // Arguments are flattened into an alternating key/value array. Example: {a=1,
                    // b=2} becomes ["a", 1, "b", 2]. No arguments give an empty array.
                    var ret = CallableFactory.Call<IRecordApi>()
                        .ExecuteServerLibRule(ruleName, newEnv, arguments?.SelectMany(n => new[] { n.Key, n.Value } as IEnumerable<object>).ToArray() ?? new object[]{});

                    // After the server call, changes made remotely are synced back into a client
                    // change range.
                    if (env.Find<IChangeRange>(RuleArgNames.ChangeRange) is IClientChangeRange suchange)
                        suchange.SyncModifications();

                    return ret;
                }

                // Server side: the installation bound to the current thread must be allowed to
                // start ruleName from the calling rule. Otherwise an exception is thrown and the
                // catch below logs it and records the call stack.
                if (!CallableFactory.Call<IPackageApi>().CanExecute(SecurityToken.InstallIdFromThread(),
                    env.Find<String>(RuleArgNames.ComplexReferenceLibrary), ruleName))
                {
                    DebugLog.Log(env, LogCategories.Warning, nameof(ExecuteRuleOnServer), LangHelper.T("3568#Dieses Paket ist nicht dazu berechtigt diese Regel auszuführen") + ruleName);
                    throw new Exception("the rule " + env.Find<String>(RuleArgNames.ComplexReferenceLibrary) + " is not allowed to start: " + ruleName);
                }

                referenceRuleName = ruleName;

                var scriptResult = AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(ruleName, env, arguments);

                return scriptResult;

            }
            catch (CriticalRuleException critEx)
            {
                DebugLog.Log(env, critEx, nameof(ExecuteRuleOnServer), LangHelper.T("3569#Kritischer Regelfehler"));

                throw;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(ExecuteRuleOnServer), LangHelper.T("3570#Regelausführung\n" + ex.StackTrace));
                LogWrapper.Write("InternalExecuteRule: " + ex.Message + "\n" + ex.StackTrace, LogCategories.Error);
                var callstack = env.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack);

                if (callstack == null)
                {
                    callstack = new List<string>();
                    env.Add(callstack, RuleArgNames.ExceptionRuleCallStack);
                }
                // The failing rule name is appended to a call stack list kept in the context, so
                // outer rule calls add their own names as the exception propagates.
                callstack.Add(referenceRuleName);

                throw;
            }
            finally
            {
                ScriptHelper.PopArgs(env, preexistedArgs);
            }
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false, "ruleName", true, "arguments", true)]
        public Boolean ExecuteRuleOnServerAsync(IAppContext env, String ruleName, params KeyValuePair<String, Object>[] arguments)
        {
            // Only null, value types and strings may be passed to the async server call. Any other
            // argument rejects the whole call with false.
            if(arguments != null)
                if(!arguments.All(arg => (arg.Value == null) || (TypeUtil.IsValueType(arg.Value.GetType())) || (arg.Value is string)))
                {
                    DebugLog.Log(env, LogCategories.Warning, nameof(ExecuteRuleOnServerAsync),LangHelper.T("3567#Als Argumente sind nur Werttypen erlaubt"));
                    return false;
                }

            if (String.IsNullOrEmpty(ruleName) || ruleName == "'()")
            {
                DebugLog.Log(env, LogCategories.Warning, nameof(ExecuteRuleOnServerAsync), LangHelper.T("6375#Regel {0} existiert nicht und kann nicht ausgeführt werden.", ruleName ?? ""));
                return false;
            }

            try
            {
                // The call is fire-and-forget: only the server's acceptance is returned, and any
                // exception is logged and turned into false.
                return CallableFactory.Call<IRecordApi>().InternalExecuteSimpleRuleAsync(ruleName, arguments?.ToList());
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(ExecuteRuleOnServerAsync), "Error executing rule {0} on server", ruleName);
                return false;
            }
        }


        /// <summary>
        /// Ruft eine relative Unterregel mit eingegebenen Namen auf
        /// </summary>
        /// <param name="env">aktuelle Umgebung</param>
        /// <param name="ruleName">Name der aufzurufenden Regel</param>
        /// <param name="arguments">Akzeptiert eine nichtdefininerte Anzahl von Argumenten (müssen mit execution argument erzeugt worden sein)</param>
        /// <returns>Result der SubRule</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "ruleName", true, "arguments", true)]
        public Object ExecuteSubRule(IAppContext env, String ruleName, params KeyValuePair<String, Object>[] arguments)
        {
            var tmpRuleName = ruleName;

            if (String.IsNullOrEmpty(ruleName) || ruleName == "'()")
                return null;

            // wenn wir schon in einer Unterregel sind
            var currentRuleName = env.Find<String>(RuleArgNames.ComplexReferenceLibrary);
            // A relative sub-rule needs a calling rule name to resolve against. Without one,
            // nothing runs and null is returned.
            if (currentRuleName == null || String.IsNullOrEmpty(currentRuleName))
                return null;

            var preexistedArgs = ScriptHelper.PushArgs(env, arguments);
            // The rule is resolved relative to the calling rule: everything up to the last '.' of
            // the current name is kept and ruleName is appended. Example: current "pkg.lib.main"
            // and ruleName "helper" give "pkg.lib.helper"; a current name without a '.' gives "helper".
            var currentRelativeScript = currentRuleName.Substring(0, currentRuleName.LastIndexOf('.') + 1) + ruleName;            

            try
            {
                // Methode relativ zur aktuellen Umgebung aus dem Context holen
                tmpRuleName = currentRelativeScript;
                var scriptResult = AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(currentRelativeScript, env, arguments);


                // Arguments pushed above are popped on every exit path (success and both catch
                // blocks), so the caller's parameter values are restored.
                ScriptHelper.PopArgs(env, preexistedArgs);

                return scriptResult;

            }
            catch (CriticalRuleException ex)
            {
                // A critical error carries the call stack on the exception itself. The list is
                // taken from the context if present, but a new list is not stored back.
                var callstack = env.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack) ?? new List<string>();
                callstack.Add(tmpRuleName);
                ex.Callstack = callstack.ToArray();

                ScriptHelper.PopArgs(env, preexistedArgs);

                throw;
            }
            catch (Exception ex)
            {
                LogWrapper.Write("ExecuteSubRule: " + ex.Message + "\n" + ex.StackTrace, LogCategories.Error);
                DebugLog.Log(env, ex, nameof(ExecuteSubRule),
                    LangHelper.T("3614#Beim Ausführen der Unter-Regel ist ein Fehler aufgetreten"));

                // Unlike the critical path, this registers the call stack list in the context, so
                // outer callers keep appending rule names to the same list.
                var callstack = env.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack);

                if (callstack == null)
                {
                    callstack = new List<string>();
                    env.Add(callstack, RuleArgNames.ExceptionRuleCallStack);
                }
                callstack.Add(tmpRuleName);

                ScriptHelper.PopArgs(env, preexistedArgs);
                throw;
            }
        }

        /// <summary>
        /// belangloser Baustein. Wird vor Argumenten gestellt, welche als Parameter für ExecuteRule gelesen werden sollen.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public KeyValuePair<String, Object> ExecutionArgument(IAppContext env, String argumentName, Object argumentInstance)
        {
            return new KeyValuePair<String, Object>(argumentName, argumentInstance);
        }

        /// <summary>
        /// Prüft, ob eine Pfadregel existiert
        /// </summary>
        /// <param name="env"></param>
        /// <param name="id">Regelname der Pfadregel</param>
        /// <returns>Regel == existent</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Boolean RuleExists(IAppContext env, String id)
        {
            return CallableFactory.Call<IProcessApi>().ScriptExists(null, id);
        }

        #endregion

        #region Switch

        /// <summary>
        /// Massive Brick für Bedingungen, Weichencharakter, Fallback
        /// </summary>
        /// <remarks>
        /// Code:
        /// {"ParameterRenderer":"SPECIALSWITCH"}
        /// </remarks>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsConditionals, false, "value", true, "elseOutput", true, "switchCases", true)]
        public object SpecialSwitch(IAppContext env, object value, object elseOutput, params object[] switchCases)
        {
            throw new ArgumentException("may never be called");
        }

        #endregion

        #region Regions

        /// <summary>
        /// Regionsfunktion
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "value", true)]
        public Object SpecialRegion(IAppContext env, Object value)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Holt aus einer Region, basiered auf ParentLibrary.Region, die Veräste der Region.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object SpecialPlug(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Ruft das nächste BaseScript vom Stack auf, sonst wird die Eingabe zurückgegeben.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object CallBaseScript(IAppContext env, Object o)
        {
            var callStack = env.Find<List<string>>(RuleArgNames.RuleBaseName);

            if (callStack != null && callStack.Count > 0)
            {
                // Base scripts are taken from the front of the shared stack list and removed
                // before execution, so a nested CallBaseScript continues with the next one. With
                // an empty or missing stack the input passes through.
                var baseScript = callStack[0];
                callStack.RemoveAt(0);
                return AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(baseScript, env);
            }

            return o;
        }

        #endregion

        #region Logik zum Ablaufsteuern

        /// <summary>
        /// Gibt eine StopPackageProgression aus
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public object StopDependencyProgression(IAppContext env)
        {
            // Only sets a flag on the stopper in the context. Without one in env, the call does
            // nothing and returns null.
            var dependencyStopper = env.Find(RuleArgNames.PackageProgressionStop) as PackageProgressionStopper;
            if (dependencyStopper != null)
                dependencyStopper.StopPackageProgression = true;

            return null;
        }

        /// <summary>
        /// nimmt als Parameter (zu denen auch ein benutzter Baustein zählt) und gibt den letzten Parameter heraus
        /// </summary>
        /// <param name="env">der aktuelle Kontext</param>
        /// <param name="expressions">alle Parameter, die genutzt werden</param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi, false /*literEnv*/, "expressions", true)]
        public Object Sequence(IAppContext env, params object[] expressions)
        {
            // Arguments are evaluated by the caller in order. Only the last value is returned, and
            // none gives null.
            if (expressions.Length == 0)
                return null;

            return expressions.Last();
        }
        #endregion

        #region TypedCollections

        /// <summary>
        /// Erstellt die Liste, hängt die Member an und gibt die zurück
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="firstmember">der erste Member</param>
        /// <param name="memberCollection">Zusätzliche Member, kann leer sein</param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "firstmember", true, "memberCollection", true)]
        public IList TypedCollection(IAppContext env, object firstmember, params object[] memberCollection)
        {
            var type = (firstmember as Type);

            // The list's element type comes from firstmember, which must be a Type; firstmember
            // itself is not added. Each value in memberCollection must fit that type, or Add
            // throws.
            var List = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var value in memberCollection)
            {
                List.Add(value);
            }

            return List;
        }

        /// <summary>
        /// Erstellt eine leere Liste vom angegebene Typ und gibt die zurück
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="typename">der Typ der Listeneinträge</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false, "typename", true)]
        public IList EmptyTypedCollection(IAppContext env, String typename)
        {
            var type = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(typename) ?? typeof(Object);
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
        }

        /// <summary>
        /// Fügt ein Eintrag in an einer Index-Position in memberCollection ein
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="memberCollection">die Liste, in der eingefügt wird</param>
        /// <param name="index">der Index, bei dem der neue Eintrag eingefügt wird</param>
        /// <param name="newMember">der einzufügende Eintrag</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true, "index", true, "newMember", true)]
        public Object TypedCollectionInsert(IAppContext env, IList memberCollection, int index, object newMember)
        {
            // Fixed-size lists such as arrays are returned unchanged instead of throwing.
            if (memberCollection.IsFixedSize)
                return memberCollection;

            memberCollection.Insert(index, newMember);
            return memberCollection;
        }

        /// <summary>
        /// Löscht aus memberCollection den Eintrag vom Index index
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="memberCollection">die Liste, bei der eingefügt wird</param>
        /// <param name="index">der Index, bei dem der Eintrag entfernt wird</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true, "index", true)]
        public Object TypedCollectionRemoveAt(IAppContext env, IList memberCollection, int index)
        {
            if (memberCollection.IsFixedSize)
                return memberCollection;

            // An index outside 0..Count-1 is ignored.
            if (memberCollection.Count > index && index >= 0)
                memberCollection.RemoveAt(index);
            return memberCollection;
        }

        /// <summary>
        /// Fügt einen Eintrag als Member an memberCollection an
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="memberCollection">die Liste, bei der eingefügt wird</param>
        /// <param name="newMember">der neue Eintrag</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true, "newMember", true)]
        public Object TypedCollectionAdd(IAppContext env, IList memberCollection, Object newMember)
        {
            if (memberCollection.IsFixedSize)
                return memberCollection;

            memberCollection.Add(newMember);
            return memberCollection;
        }

        /// <summary>
        /// Leert die Liste memberCollection
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="memberCollection">die Liste, bei der eingefügt wird</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false, "memberCollection", true)]
        public Object TypedCollectionClear(IAppContext env, IList memberCollection)
        {
            if (memberCollection.IsFixedSize)
                return memberCollection;

            memberCollection.Clear();
            return memberCollection;
        }

        /// <summary>
        /// Beendet das Script mit dem übergebenen Text und den Argumenten
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsRuleApi)]
        public Object ExitScript(IAppContext env, String text, params Object[] args)
        {
            throw new RuleExitException { Arguments = args, Text = text };
        }

        /// <summary>
        /// Liefert den Wert an Position index aus. ACHTUNG: WERTET IMMER DIE GANZE EXPRESSION DAVOR AUS
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false /*literEnv*/, "memberCollection", false /*setStateResult*/, "index", true)]
        public Object TypedCollectionGetMember(IAppContext env, IList memberCollection, Int32 index)
        {
            // An index out of range or a null list yields null instead of throwing.
            if (memberCollection == null || index < 0 || index >= memberCollection.Count)
                return null;
            return memberCollection[index];
        }

        /// <summary>
        /// Liefert den neuen Wert der Liste aus. ACHTUNG: WERTET IMMER DIE GANZE EXPRESSION DAVOR AUS
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false /*literEnv*/, "memberCollection", false /*setStateResult*/, "index", true, "value", true)]
        public Object TypedCollectionSetMember(IAppContext env, IList memberCollection, Int32 index, Object value)
        {
            if (memberCollection == null || index < 0 || index >= memberCollection.Count)
                return memberCollection;

            memberCollection[index] = value;
            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true, "compareItem", true)]
        public Boolean TypedCollectionContains(IAppContext env, IList memberCollection, Object compareItem)
        {
            if (compareItem == null)
                return false; //fail early

            return memberCollection.Contains(compareItem);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false, "memberCollection", true, "comparer", true)]
        public Boolean TypedCollectionContainsUsingLambdafunction(IAppContext env, IList memberCollection, Func<object, bool> comparer)
        {
            if (comparer == null)
                return false; //fail early

            foreach (var item in memberCollection)
                if (comparer(item))
                    return true;
            return false;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object ContainsItemPlaceholder(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }

        /// <summary>
        /// Sortiert eine Liste mit den dafür vorgesehenen BaseAPI-Bausteinen und gibt die Liste zurück.
        /// </summary>
        /// <param name="env">der Kontext der Bearbeitung</param>
        /// <param name="memberCollection">die Liste, bei der eingefügt wird</param>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", false /*setStateResult*/, "sortDescending", true /*setStateComparer*/, "comparer", true)]
        public IList<T> TypedCollectionSort<T>(IAppContext env, IList<T> memberCollection, Boolean sortDescending, Func<T, T, Int32> comparer)
        {
            // these should be set anyway...
            if (memberCollection == null)
                return null;

            // check if T is IComparable somehow
            if (comparer == null)
            {
                // Default ordering when no comparer is given: non-generic IComparable first, then
                // IComparable<T>, then ordinal comparison of ToString(). Null elements reach these
                // lambdas as they are.
                if (typeof(IComparable).IsAssignableFrom(typeof(T)))
                    comparer = (n, m) => ((IComparable) n).CompareTo(m);
                else if (typeof(IComparable<T>).IsAssignableFrom(typeof(T)))
                    comparer = (n, m) => ((IComparable<T>) n).CompareTo(m);
                else
                    comparer = (n, m) => String.Compare(n.ToString(), m.ToString(), StringComparison.Ordinal);
            }

            // use the comparer as ascending comparer
            if (sortDescending)
            {
                // Descending order swaps the arguments of the ascending comparer. The original is
                // captured first so the new lambda does not call itself.
                var comparerAsc = comparer;
                comparer = (n, m) => comparerAsc(m, n);
            }
            // A List<T> is sorted in place and returned as the same instance. Other IList<T>
            // implementations get a new sorted list, leaving the input unchanged.
            var condCol = memberCollection as List<T>;
            if (condCol != null)
            {
                condCol.Sort((n, m) => comparer(n, m));
                return condCol;
            }
            
            // do the normal linq ordering so we have a sorted list...
            // .. unfortunately there is no better and direct way to do this
            return memberCollection.ToSortedList((n, m) => comparer(n, m));
        }

        /// <summary>
        /// Platzhalter für das erste Argument im lambda des Sortiervorgangs
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object TypedCollectionSortFirstElementPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Platzhalter für das zweite Argument im lambda des Sortiervorgangs
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object TypedCollectionSortSecondElementPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// beim Produktiveinsatz vor der Regel/dem Objekt, dem eine Variable zugewiesen wird, stellen
        /// 
        /// um Parameter für Unterregel landesweit zu setzen
        /// z.B 'test = 1
        /// 
        /// Code:
        /// {"ParameterRenderer":"ASSIGNIFNULL","E":"Parameter 'test der Regel test=1", "outputExecutionPath" : "Parameter 'test" }
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public Object LetVariableSet(IAppContext env, object localVar, object value)
        {
            throw new Exception("May never be called!");
        }
        #endregion


        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public object ContextLogger(IAppContext env, object input, string logString)
        {
            return input;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public object Disable(IAppContext env, object branch)
        {
            throw new NotImplementedException();
        }


        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsArgumentHandling, false, "branch", true)]
        public object SpecialForcedCast(IAppContext env, object branch)
        {
            throw new NotImplementedException("may never be called");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsArgumentHandling, false, "objectToType", false, "typeName", false)]
        public bool IsType(IAppContext env, object objectToType, string typeName)
        {
            var wantedType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(typeName);
            if (wantedType == null)
                return false;

            // An unknown type name gives false. A null object is never an instance.
            return wantedType.IsInstanceOfType(objectToType);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsArgumentHandling, false, "objectToType", false, "typeName", false)]
        public bool IsAssignable(IAppContext env, object objectToType, string typeName)
        {
            if (objectToType == null)
                return false;
            
            var objectType = objectToType.GetType();

            var wantedType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(typeName);
            if (wantedType == null)
                return false;

            // Unlike IsType, this uses the cast rules, so convertible types count as well as
            // instances.
            return CastConstraint.Instance.CompatibleTypes(objectType, wantedType);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public IList<T> GenericTypedCollectionInsert<T>(IAppContext env, IList<T> memberCollection, Int32 index, T newMember)
        {
            memberCollection.Insert(index, newMember);
            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public IList<T> GenericTypedCollectionRemoveAt<T>(IAppContext env, IList<T> memberCollection, Int32 index)
        {
            if (memberCollection.Count > index && index >= 0)
                memberCollection.RemoveAt(index);
            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public IList<T> GenericTypedCollectionAdd<T>(IAppContext env, IList<T> memberCollection, T newMember)
        {
            memberCollection.Add(newMember);

            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true)]
        public IList<T> GenericTypedCollectionClear<T>(IAppContext env, IList<T> memberCollection)
        {
            memberCollection.Clear();
            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false /*literEnv*/, "memberCollection", false /*setStateResult*/, "index", true)]
        public T GenericTypedCollectionGetMember<T>(IAppContext env, IList<T> memberCollection, Int32 index)
        {
            if (memberCollection == null || index < 0 || index >= memberCollection.Count)
                return default(T);
            return memberCollection[index];
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false /*literEnv*/, "memberCollection", false /*setStateResult*/, "index", true, "value", true)]
        public IList<T> GenericTypedCollectionSetMember<T>(IAppContext env, IList<T> memberCollection, Int32 index, T value)
        {
            if (memberCollection == null || index < 0 || index >= memberCollection.Count)
                return memberCollection;

            memberCollection[index] = value;
            return memberCollection;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false /*literEnv*/, "memberCollection", true, "compareItem", true)]
        public Boolean GenericTypedCollectionContains<T>(IAppContext env, IList<T> memberCollection, T compareItem)
        {
            if (compareItem == null)
                return false; //fail early

            return memberCollection.Contains(compareItem);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, false, "memberCollection", true, "comparer", true)]
        public Boolean GenericTypedCollectionContainsUsingLambdafunction<T>(IAppContext env, IList<T> memberCollection, Func<T, bool> comparer)
        {
            if (comparer == null)
                return false; //fail early

            foreach (var item in memberCollection)
                if (comparer(item))
                    return true;
            return false;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public ArrayList CreateArrayList(IAppContext env)
        {
            return new ArrayList();
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public ArrayList AddToArray(IAppContext env, ArrayList array, object value)
        {
            array.Add(value);

            return array;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public object GetValueFromArray(IAppContext env, ArrayList array, int index)
        {
            return array[index];
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators)]
        public ArrayList RemoveFromArray(IAppContext env, ArrayList array, int index)
        {
            array.RemoveAt(index);
            return array;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Object SpecialStart(IAppContext env, Object input)
        {
            throw new NotImplementedException("may never be called");
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public Object StartArgumentPlaceHolder(IAppContext env)
        {
            throw new NotImplementedException("may never be called");
        }


        #region Casts

        /// <summary>
        /// Wandelt ein Datum in die Anzahl seiner Ticks um
        /// </summary>
        /// <param name="env"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public double CastDateTimeToDouble(IAppContext env, DateTime input)
        {
            return input.Ticks;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public DateTime CastDoubleToDateTime(IAppContext env, double input)
        {
            // The double is read as a tick count, the inverse of CastDateTimeToDouble. A
            // fractional part is cut off.
            return new DateTime((long)input);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public double CastDecimalToDouble(IAppContext env, decimal input)
        {
            return (double)input;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public decimal CastDoubleToDecimal(IAppContext env, double input)
        {
            return (decimal)input;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public bool CastDoubleToBool(IAppContext env, double input)
        {
            // Values within 1e-12 of zero count as false. Example: 1e-13 gives false, 0.001 gives
            // true.
            return Math.Abs(input - 0.0) >= 1e-12;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public double CastBoolToDouble(IAppContext env, bool input)
        {
            if (input == false)
                return 0.0;
            else
                return 1.0;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String CastDoubleToString(IAppContext env, double input)
        {
            return Convert.ToString(input, SecurityToken.FromThread().CultureInfo);
        }
        /// <summary>
        /// String to Int
        /// </summary>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int32 ExplicitCastStringToInt(IAppContext env, String input)
        {
            if (input == null)
                input = string.Empty;

            if (!Int32.TryParse(input, out var retVal))
                return 0;

            return retVal;
        }

        /// <summary>
        /// String to double
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts, false /*literEnv*/, "input", false /*setStateResult*/, "cultureInfo", false /*setStateFirstLambdaArg*/)]
        public Double ExplicitCastStringToDouble(IAppContext env, Object input, String cultureInfo = null)
        {
            // Numeric inputs are returned directly. Any other non-string object is treated as an
            // empty string and yields 0.0.
            if (input is Double)
                return (Double)input;
            else if (input is Decimal)
                return (Double)(Decimal)input;

            var strInput = input as String ?? string.Empty;

            // Wichtig für FreeFormCommands wie als!
            var culture = CultureInfo.InvariantCulture;

            // If no custom culture var has been set in the wir expressionizer search for "," and replace it with "."
            if (!string.IsNullOrEmpty(cultureInfo))
            {
                culture = new CultureInfo(cultureInfo);
            }
            else if (DoubleRegex.IsMatch(strInput) == false)
            {
                strInput = strInput.Replace(',', '.');
            }

            // Unparsable input yields 0.0 rather than an error.
            if (!Double.TryParse(strInput, NumberStyles.Any, culture, out var retVal))
                return 0.0;

            return retVal;
        }


        /// <summary>
        /// String to double
        /// </summary>
        /// <param name="env"></param>
        /// <param name="input"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts, false /*literEnv*/, "input", false /*setStateResult*/, "cultureInfo", false /*setStateFirstLambdaArg*/)]
        public Double ExplicitCastStringToDoubleNew(IAppContext env, String input, String cultureInfo = null)
        {
            if (input == null)
                input = string.Empty;

            // Wichtig für FreeFormCommands wie als!
            var culture = CultureInfo.InvariantCulture;

            // If no custom culture var has been set in the wir expressionizer search for "," and replace it with "."
            if (!string.IsNullOrEmpty(cultureInfo))
            {
                culture = new CultureInfo(cultureInfo);
            }
            else if (DoubleRegex.IsMatch(input) == false)
            {
                input = input.Replace(',', '.');
            }

            if (!Double.TryParse(input, NumberStyles.Any, culture, out var retVal))
                return 0.0;

            return retVal;
        }

        /// <summary>
        /// Double to Int
        /// Wirft ArgumentException falls in double z.B. string steht
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int32 ExplicitCastDoubleToInt(IAppContext env, Double input)
        {
            try
            {
                // Rounds toward negative infinity before casting. Example: -3.4 gives -4, while
                // CastDoubleToInt gives -3.
                return ((Int32)Math.Floor(input));
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    LangHelper.T(
                        "8537#Der eingegangene Wert kann vom Baustein {0} nicht in Integer umgewandelt werden.",
                        "DoubleToInt"), ex);
            }
        }

        /// <summary>
        /// Decimal to Int
        /// Wirft ArgumentException falls in double z.B. string steht
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int32 ExplicitCastDecimalToInt(IAppContext env, Decimal input)
        {
            try
            {
                return ((Int32)Math.Floor(input));
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    LangHelper.T(
                        "8537#Der eingegangene Wert kann vom Baustein {0} nicht in Integer umgewandelt werden.",
                        "DecimalToInt"), ex);
            }
        }

        /// <summary>
        /// Int to String
        /// Art des Castings von uns selbst bestimmt
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String CastIntToString(IAppContext env, Int32 input)
        {
            return Convert.ToString(input, SecurityToken.FromThread().CultureInfo);
        }

        /// <summary>
        /// Long to String
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String CastLongToString(IAppContext env, Int64 input)
        {
            return Convert.ToString(input, SecurityToken.FromThread().CultureInfo);
        }

        /// <summary>
        /// String to Bool
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Boolean CastStringToBool(IAppContext env, String input)
        {
            if (input == null)
                input = string.Empty;

            return Boolean.TryParse(input, out var retVal) && retVal;
        }

        /// <summary>
        /// Bool to String
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String CastBoolToString(IAppContext env, Boolean input)
        {
            return input.ToString();
        }

        /// <summary>
        /// Guid to String
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String ExplicitCastGuidToString(IAppContext env, System.Guid input)
        {
            return input.ToString();
        }

        /// <summary>
        /// String to Guid
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public System.Guid ExplicitCastStringToGuid(IAppContext env, String input)
        {
            if (!System.Guid.TryParse(input, out var retVal))
                return Guid.Empty;

            return retVal;
        }

        /// <summary>
        /// Bool to Int
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public int CastBoolToInt(IAppContext env, bool b)
        {
            if (b)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Int to Bool
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public bool CastIntToBool(IAppContext env, int i)
        {
            return i != 0;
        }

        /// <summary>
        /// Bool to Long
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public long CastBoolToLong(IAppContext env, bool b)
        {
            return (b ? 1 : 0);
        }

        /// <summary>
        /// Long to Bool
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public bool CastLongToBool(IAppContext env, long i)
        {
            return i != 0;
        }

        /// <summary>
        /// Object to DateTime
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public DateTime CastObjectToDateTime(IAppContext env, Object o)
        {
            if (o is DateTime)
                return (DateTime)o;

            return new DateTime();
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public DateTime? CastObjectToNullableDateTime(IAppContext env, Object o)
        {
            var retNull = o as DateTime?;

            if (retNull != null)
                return retNull;

            var retString = o as String;

            // Any string maps to DateTime.MinValue rather than being parsed. Other non-DateTime
            // values give null.
            return retString != null ? new DateTime() : (DateTime?)null;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public DateTime CastNullableDateTimeToDateTime(IAppContext env, DateTime? o)
        {
            // Null becomes 1753-01-01 instead of DateTime.MinValue.
            return o != null ? o.Value : new System.DateTime(1753, 1, 1);
        }

        /// <summary>
        /// Object to Interval
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Intervall CastObjectToInterval(IAppContext env, Object o)
        {
            if (o is Intervall)
                return (Intervall)o;

            var str = o as String;
            if (str != null)
                return new Intervall(str);

            if (o is int)
                return new Intervall((Double)((int)o));

            if (o is double)
                return new Intervall((double)o);

            if (o is decimal)
                return new Intervall(Convert.ToDouble((decimal)o));

            return new Intervall();
        }

        /// <summary>
        /// Object to Nullable Interval
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Intervall? CastObjectToNullableInterval(IAppContext env, Object o)
        {
            if (o is Intervall?)
                return (Intervall?)o;

            if (o is String)
                return new Intervall((String)o);

            if (o is Int32?)
                return new Intervall((Int32?)o ?? 0.0);

            if (o is Double?)
                return new Intervall((Double?)o ?? 0.0);

            if (o is Decimal?)
                return new Intervall(Convert.ToDouble((Decimal?)o ?? 0));

            return null;
        }

        /// <summary>
        /// Object to SysError
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public SysError CastObjectToSysError(IAppContext env, Object o)
        {
            return o as SysError;
        }

        /// <summary>
        /// Object to SysError List
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<SysError> CastObjectToSysErrorList(IAppContext env, Object o)
        {
            var retIList = o as IList<SysError>;
            return retIList ?? new List<SysError>();
        }

        /// <summary>
        /// Double to Int
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int32 CastDoubleToInt(IAppContext env, Double value)
        {
            // The cast truncates toward zero. Example: 2.9 gives 2 and -2.9 gives -2.
            return ((Int32)value);
        }

        /// <summary>
        /// Int to Double
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Double CastIntToDouble(IAppContext env, Int32 value)
        {
            return (value);
        }

        /// <summary>
        /// Double to Long
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int64 CastDoubleToLong(IAppContext env, Double value)
        {
            return ((Int64)value);
        }

        /// <summary>
        /// Long to Double
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Double CastLongToDouble(IAppContext env, Int64 value)
        {
            return (value);
        }

        /// <summary>
        /// Object to String
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String CastObjectToString(IAppContext env, Object value)
        {
            if (value == null)
                return "";

            var tmp = value as String;

            if (tmp != null)
                return tmp;

            return value.ToString();
        }

        public Int32 CastObjectToInt(IAppContext env, Object o)
        {
            if (o == null)
                return 0;

            if (o is DBNull)
                return 0;

            if (o is int)
                return (int)o;

            // Casting a long, float, double or decimal to int truncates. The decimal cast throws
            // when the value does not fit in an int.
            if (o is long)
                return (Int32)(long)o;

            if (o is Single)
                return (Int32)((Single)o);

            if (o is Double)
                return (Int32)((Double)o);

            if (o is Decimal)
                return (Int32)((Decimal)o);

            var tmpString = o as String;

            if (tmpString == null)
                return 0;

            if (Int32.TryParse(tmpString, out var parsedVal))
                return parsedVal;

            return 0;
        }


        /// <summary>
        /// Object to Nullable Int
        /// </summary>
        public Int32? CastObjectToNullableInt(IAppContext env, Object value)
        {
            if (value == null)
                return null;

            if (value is DBNull)
                return null;

            if (value is int)
                return (int)value;

            if (value is Single)
                return Convert.ToInt32((Single)value);

            if (value is Double)
                return Convert.ToInt32((Double)value);

            if (value is long)
                return Convert.ToInt32((long)value);

            if (value is decimal)
                return Convert.ToInt32((decimal)value);

            return null;
        }

        /// <summary>
        /// Object to Long
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Int64 CastObjectToLong(IAppContext env, Object o)
        {
            if (o == null)
                return 0;

            if (o is DBNull)
                return 0;

            if (o is Int64)
                return (Int64)o;

            if (o is Int32)
                return (Int32)o;

            if (o is Double)
                return (Int64)((Double)o);

            if (o is Single)
                return (Int64)((Single)o);

            if (o is Decimal)
                return (Int64)((Decimal)o);

            var tmpString = o as String;

            if (tmpString == null)
                return 0;

            if (Int64.TryParse(tmpString, out var parsedVal))
                return parsedVal;

            return 0;
        }

        /// <summary>
        /// Object to Nullable Long
        /// </summary>
        public Int64? CastObjectToNullableLong(IAppContext env, Object value)
        {
            if (value == null)
                return null;

            if (value is Int64)
                return (Int64)value;

            if (value is Int32)
                return Convert.ToInt64((Int32)value);

            if (value is Single)
                return Convert.ToInt64((Single)value);

            if (value is Double)
                return Convert.ToInt64((Double)value);

            if (value is decimal)
                return Convert.ToInt64((decimal)value);

            return null;
        }

        /// <summary>
        /// Object to Decimal
        /// </summary>
        public Decimal CastObjectToDecimal(IAppContext env, Object value)
        {
            // Every failure, including an unparsable string, becomes zero because the catch is
            // empty. Unknown types also end at zero.
            try
            {
                if (value == null)
                    return Decimal.Zero;

                if (value is DBNull)
                    return Decimal.Zero;

                if (value is Decimal)
                    return (Decimal)value;

                if (value is Int32)
                    return Convert.ToDecimal((Int32)value);

                if (value is Single)
                    return Convert.ToDecimal((Single)value);

                if (value is Int64)
                    return Convert.ToDecimal((Int64)value);

                if (value is Double)
                    return Convert.ToDecimal((Double)value);

                if (value is String)
                    return Convert.ToDecimal((String)value);
            }
            catch (Exception)
            {
            }

            return Decimal.Zero;
        }

        /// <summary>
        /// Object to Nullable Decimal
        /// </summary>
        public Decimal? CastObjectToNullableDecimal(IAppContext env, Object value)
        {
            if (value == null)
                return null;

            if (value is Decimal)
                return (Decimal)value;

            if (value is Int32)
                return (Decimal)(Int32)value;

            if (value is Single)
                return Convert.ToDecimal((Single)value);

            if (value is Double)
                return Convert.ToDecimal((Double)value);

            // DBNull gives zero here, while a null reference gives null.
            if (value is DBNull)
                return Decimal.Zero;

            return null;
        }

        /// <summary>
        /// Object to Bool
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Boolean CastObjectToBool(IAppContext env, Object o)
        {
            if (o == null)
                return false;

            if (o is Int32)
                return ((Int32)o != 0);

            var tmpString = o as String;

            if (tmpString != null)
            {
                if (Boolean.TryParse(tmpString, out var parsedBool))
                    return parsedBool;
            }

            // Strings that are not "true"/"false" and all types other than int, string and bool
            // give false.
            return (o is Boolean) ? (Boolean)o : false;
        }

        /// <summary>
        /// Object to Nullable Bool
        /// </summary>
        public Boolean? CastObjectToNullableBool(IAppContext env, Object o)
        {
            if (o is Boolean?)
                return (Boolean?)o;

            if (o is bool)
                return (bool)o;

            return null;
        }

        /// <summary>
        /// Object to Double
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Double CastObjectToDouble(IAppContext env, Object value)
        {
            if (value == null)
                return 0.0;

            // A DateTime becomes its tick count, matching CastDateTimeToDouble.
            if (value is DateTime)
                return ((DateTime)value).Ticks;

            if (value is decimal)
                return (double)(decimal)value;

            // Intervalls are converted to hours. Example: 90 minutes give 1.5.
            if (value is Intervall)
                return ((Intervall)value).TotalMinutes / 60d;

            if (value is Guid)
                return ((Guid)value).GetHashCode();

            if (value is string)
            {
                if (Double.TryParse((value as string), out var tryout))
                    return tryout;

                return 0.0;
            }

            if (value is DefField)
                return ((DefField)value).FId;

            if (value is DBNull)
                return 0.0;

            return Convert.ToDouble(value);
        }

        /// <summary>
        /// Object to Guid
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public System.Guid CastObjectToGuid(IAppContext env, Object o)
        {
            if (o == null)
                return Guid.Empty;

            if (o is Guid)
                return (Guid)o;

            var parsed = System.Guid.TryParse(o.ToString(), out var result);

            return parsed ? result : Guid.Empty;

        }

        /// <summary>
        /// Object to Nullable Guid
        /// </summary>
        public System.Guid? CastObjectToNullableGuid(IAppContext env, Object o)
        {
            if (o == null)
                return null;

            if (o is System.Guid)
                return (System.Guid)o;

            if (o is System.Guid?)
                return (System.Guid?)o;

            if (o is String && System.Guid.TryParse(o.ToString(), out var result))
                return result;

            return (System.Guid?)null;
        }

        /// <summary>
        /// Object to IEnumerable
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IEnumerable CastObjectToIEnumerable(IAppContext env, Object o)
        {
            if (o == null)
                return null;

            if (o is IEnumerable)
                return (IEnumerable)o;

            return new List<Object> { o };
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public String ExplicitCastObjectToString(IAppContext env, object input)
        {
            return input != null ? (input.ToString() ?? "") : "";
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public Byte[] CastObjectToByteArray(IAppContext env, Object input)
        {
            // Null gives an empty array, but a non-null object that is not a byte array gives
            // null.
            return input == null ? new Byte[0] : input as Byte[];
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public SysError CastRuleExceptionToSysError(IAppContext env, RuleException rex)
        {
            return new SysError(rex, rex.MessageId, rex.Message, rex.RuleName);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public ArrayList CastObjectToArrayList(IAppContext env, Object o)
        {
            return o as ArrayList;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts, true, "o", false)]
        public KeyValuePair<String, String> CastObjectToKeyValuePairStrStr(IAppContext env, Object o)
        {
            if (o is KeyValuePair<String, Object>)
            {
                var retCast = (KeyValuePair<String, Object>) o;
                // A null value in the source pair throws here.
                return new KeyValuePair<String, String>(retCast.Key, retCast.Value.ToString());
            }

            // Anything that is neither pair type gives a pair of empty strings.
            var nullCast = o as KeyValuePair<String, String>?;
            if (nullCast == null)
                return new KeyValuePair<String, String>("", "");

            return nullCast.GetValueOrDefault();
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts, true, "o", false)]
        public KeyValuePair<String, Object> CastObjectToKeyValuePairStrObj(IAppContext env, Object o)
        {
            if (o is KeyValuePair<String, String>)
            {
                var retCast = (KeyValuePair<String, String>)o;
                return new KeyValuePair<String, Object>(retCast.Key, retCast.Value);
            }

            var nullCast = o as KeyValuePair<String, Object>?;
            if (nullCast == null)
                return new KeyValuePair<String, Object>("", null);

            return nullCast.GetValueOrDefault();
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public KeyValuePair<String, String> CastKeyValuePairStrObjToKeyValuePairStrStr(IAppContext env, KeyValuePair<String, Object> o)
        {
            return new KeyValuePair<String, String>(o.Key, o.Value.ToString());
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public KeyValuePair<String, Object> CastKeyValuePairStrStrToKeyValuePairStrObj(IAppContext env, KeyValuePair<String, String> o)
        {
            return new KeyValuePair<String, Object>(o.Key, o.Value);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public KeyValuePair<String, Object> CastKeyValuePairStrGuidToKeyValuePairStrObj(IAppContext env, KeyValuePair<String, Guid> o)
        {
            return new KeyValuePair<String, Object>(o.Key, o.Value);
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<KeyValuePair<String, String>> CastIListKeyValuePairStrObjToIListKeyValuePairStrStr(IAppContext env, IList<KeyValuePair<String, Object>> o) =>
            o == null ? new List<KeyValuePair<String, String>>() : o.Select(n => new KeyValuePair<String, String>(n.Key, n.Value.ToString())).ToList();

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<KeyValuePair<String, Object>> CastIListKeyValuePairStrStrToIListKeyValuePairStrObj(IAppContext env, IList<KeyValuePair<String, String>> o) =>
            o == null ? new List<KeyValuePair<String, Object>>() : o.Select(n => new KeyValuePair<String, Object>(n.Key, n.Value)).ToList();

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<KeyValuePair<String, Object>> CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj(IAppContext env, IList<KeyValuePair<String, Guid>> o) =>
            o == null ? new List<KeyValuePair<String, Object>>() : o.Select(n => new KeyValuePair<String, Object>(n.Key, n.Value)).ToList();

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<KeyValuePair<String, Object>> CastDictionaryStrStrToIListKeyValuePairStrObj(IAppContext env, Dictionary<String, String> o) =>
            o == null ? new List<KeyValuePair<String, Object>>() : o.Select(n => new KeyValuePair<String, Object>(n.Key, n.Value)).ToList();

        #endregion

        /// <summary>
        /// Test-Baustein, liefert immer false
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsDebugUnitTest)]
        public Boolean TestDefaultContextBrick(IAppContext env, Int32 arg1, String arg2)
        {
            return false;
        }

        /// <summary>
        /// konvertiert einzelne Werte von IEnumerable zu Listen von Objekt.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsCasts)]
        public IList<Object> CastEnumerableToListOfObject(IAppContext env, IEnumerable o)
        {
            if (o == null)
                return null;

            var retList = new List<Object>();
            foreach (var item in o)
            {
                retList.Add(item);
            }

            return retList;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsAggregators, true, "executionPath", true)]
        public Object Fail(IAppContext env, Object executionPath)
        {
            throw new Exception("Auto-Fail");
        }

        /// <summary>
        /// Addiert eine, beliebig lange, Folge von Zahlen
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="summand1">Summand 1</param>
        /// <param name="summand2">Rest der Summanden</param>
        /// <returns>Gibt die Summe der eingegangenen Zahlen zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        [BaseApiDefinitionOverload(2, -1)]
        public double ServerAdd(IAppContext context, double @summand1, params double[] @summand2)
        {
            return @summand2.Aggregate(summand1, (current, value) => current + value);
        }

        /// <summary>
        /// Subtrahiert Zahlen voneinander
        /// Bereich: -9.007.199.254.740.992 bis +9.007.199.254.740.992
        /// Genauigkeit: 15-16 Nachkommastellen
        /// </summary>
        /// <param name="context">IAppContext</param>
        /// <param name="minuend">Minuend</param>
        /// <param name="subtrahend">Subtrahend</param>
        /// <returns>Gibt die Differenz beider Zahlen zurück</returns>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsMathematics)]
        public double ClientSub(IAppContext context, double minuend, double subtrahend)
        {
            return minuend - subtrahend;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public object SetValue(IAppContext env, string arg1, object arg2)
        {
            if (arg1 == null)
                arg1 = "null";

            // Names starting with "sta" go to the shared StaVariableDictionary. All other names
            // are stored in the rule's ParameterContext under a prefixed key, so they do not
            // collide with ordinary arguments.
            if (arg1.StartsWith("sta")) {
                var dict = StaVariableDictionary.GetDictionary();
                if (dict == null)
                {
                    return false;
                }

                dict[arg1] = arg2;
                return true;
            }
             
            var context = env.Find(RuleArgNames.RuleParameters) as ParameterContext;
            if (context == null)
            {
                return false;
            }

            context.Add(arg2, "SecretParameterValuePrefix_kjhlfdsaghblkujdfshgk_" + arg1);
            return true;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon)]
        public object GetValue(IAppContext env, string arg1)
        {
            if (arg1.StartsWith("sta"))
            {
                var dict = StaVariableDictionary.GetDictionary();
                if (dict == null)
                {
                    return null;
                }

                if (!dict.TryGetValue(arg1, out var ret))
                {
                    return null;
                }
                return ret;
            }

            // Must use the same prefix as SetValue to find values stored there.
            return (env.Find(RuleArgNames.RuleParameters) as ParameterContext)?.Find("SecretParameterValuePrefix_kjhlfdsaghblkujdfshgk_" + arg1);
        }

        #region Tests

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, true, "input1", true, "input2", true, "vieleKleineDictionarys", true)]
        public IList<T> DummyBrick<T>(IAppContext env, T input1, Int32 input2, params Dictionary<String,Int32>[] vieleKleineDictionarys)
        {
            return null;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "isnix", true, "iswas", true)]
        public IList<Int32> DummyBrickJan(IAppContext env, Object isnix, Object iswas)
        {
            return null;
        }

        [BaseApiDefinitionMember(BaseApiDefinitionCategories.Addon, false, "str", true, "args", true)]
        public string DummyBrickParamsArrayTest(IAppContext env, String str, params object[] args)
        {
            if(!args[0].Equals(2228))
                throw new Exception("ParamsArray incorrect");
            return null;
        }
        #endregion

        /// <summary>
        /// startet einen Prozess und wartet auf dessen Ende.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsProcesses, false, "filePath", true, "arguments", true)]
        public Boolean InternalStartProcess(string fileName, string arguments, int timeOut)
        {
            var si = new ProcessStartInfo(fileName, arguments);

            var pp = new System.Diagnostics.Process {StartInfo = si};
            if (!pp.Start())
                return false;

            // A positive timeout waits at most that many milliseconds; zero or less waits
            // indefinitely. True only means the process started.
            if (timeOut > 0)
                pp.WaitForExit(timeOut);
            else
                pp.WaitForExit();
            return true;
        }

        /// <summary>
        /// beendet den Prozess mit der übergebenen Id.
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsProcesses)]
        public Boolean InternalKillProcess(int processId)
        {
            if (processId < 0)
                return false;

            var p = System.Diagnostics.Process.GetProcessById(processId);
            p.Kill();

            return true;
        }

        /// <summary>
        /// holt eine Prozess-Id aus einem übergebenen String
        /// </summary>
        [BaseApiDefinitionMember(BaseApiDefinitionCategories.FunctionsProcesses)]
        public Int32 InternalGetProcessIdByName(string processPattern)
        {
            var result = System.Diagnostics.Process.GetProcessesByName(processPattern);

            if (result.Length > 0)
            {
                // With several matches, the id of the first process returned is used; none gives
                // -1.
                return result[0].Id;
            }
            return -1;
        }


        public Encoding ParseEncoding(String encoding, Encoding defaultEncoding)
        {
            var enc = defaultEncoding;
            if (!String.IsNullOrEmpty(encoding))
            {
                // Only "utf-8" (in any case) is recognised. Every other name falls back to
                // defaultEncoding.
                switch (encoding.ToLower())
                {
                    case "utf-8":
                        enc = Encoding.UTF8;
                        break;
                }
            }
            return enc;
        }

        /// <summary>
        /// Matches numbers that carry both a comma and a later dot, such as "1,234.5".
        /// ExplicitCastStringToDouble leaves commas alone in those.
        /// </summary>
        private static readonly Regex DoubleRegex = new Regex(@"\d*,\d*\.\d*", RegexOptions.Compiled);

        /// <summary>
        /// Shared instance used by other bricks, for example StringToDateTime's string conversion.
        /// </summary>
        public static BaseApiDefinition Instance = new BaseApiDefinition();
    }

}
