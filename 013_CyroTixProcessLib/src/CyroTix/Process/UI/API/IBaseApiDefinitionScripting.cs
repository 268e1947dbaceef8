/*
 * Declares the scripting surface of the base rule language as one interface: literals, arithmetic,
 * boolean logic, comparisons, control flow, lists, dictionaries, tuples, rule execution, async
 * handles and type casts. All methods but LetValueFetch carry an ApiFunction attribute with
 * display and German texts, and many add a BrickDefinition with scope, execution side, category
 * path and tree visibility. Each method takes an IAppContext first, followed by its operands.
 * Lambda-taking bricks name their placeholder bricks by strings such as
 * "BaseApiDefinition_SumPlaceHolder", which join the module key with a method name declared here.
 * Those strings and the method names have to change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Brick.GenericBrick.Impl;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Process.Lib.Util;
using CyroTix.Process.Lib.Util.CustomTuple;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// The module key "BaseApiDefinition" is the prefix of every same-module reference string in
    /// ArgInfo and LambdaArgumentDefinition, for example "BaseApiDefinition_LiteralDouble" on Add.
    /// Renaming either the key or a referenced method means editing those strings as well.
    /// </summary>
    [APIModule("BaseApiDefinition", "EvalGraphBase API")]
    public interface IBaseApiDefinitionScripting
    {
        #region Literals

        #region Boolean

        /// <summary>
        /// Both boolean literals take only the context and share FunctionBoolLiteral as their init
        /// type. So "#f" here and "#t" below, together with the method names, are what tell the two
        /// declarations apart.
        /// </summary>
        [ApiFunction(
            DisplayName = "False",
            Description = "Boolean literal with value false",
            DescriptionDe = "Boolean-Konstante mit dem Wert False",
            ReturnDescription = "False",
            ReturnDescriptionDe = "False",
            IsMetaFunction = true,
            InternName = "#f",
            InitFunction = typeof(FunctionBoolLiteral))]
        bool LiteralFalse(IAppContext env);

        /// <summary>
        /// Same shape as LiteralFalse. If InternName values are edited, keep "#t" and "#f"
        /// distinct, because apart from the display texts that field is the only attribute value
        /// separating the two.
        /// </summary>
        [ApiFunction(
            DisplayName = "True",
            Description = "Boolean literal with value true",
            DescriptionDe = "Boolean-Konstante mit dem Wert True",
            ReturnDescription = "True",
            ReturnDescriptionDe = "True",
            IsMetaFunction = true,
            InternName = "#t",
            InitFunction = typeof(FunctionBoolLiteral))]
        bool LiteralTrue(IAppContext env);

        #endregion

        #region Numerical Types

        /// <summary>
        /// The numeric literals are meta functions without a value parameter, unlike the custom
        /// literals further down. The typed return declares what the brick yields: double here,
        /// with its own init type FunctionDoubleLiteral.
        /// </summary>
        [ApiFunction(
            DisplayName = "Double",
            Description = "Literal of type double",
            DescriptionDe = "Eingabefeld zur Eingabe einer Gleitkomma-Zahl.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Double",
            ReturnDescription = "Value entered in input box as double",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionDoubleLiteral))]
        double LiteralDouble(IAppContext env);

        /// <summary>
        /// Declares decimal and has its own init type, FunctionDecimalLiteral. Picking this brick
        /// rather than Double therefore fixes a decimal static type for every consumer wired to its
        /// output.
        /// </summary>
        [ApiFunction(
            DisplayName = "Decimal",
            Description = "Literal of type decimal",
            DescriptionDe = "Eingabefeld zur Eingabe einer Gleitkomma-Zahl.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Double",
            ReturnDescription = "Value entered in input box as double",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionDecimalLiteral))]
        decimal LiteralDecimal(IAppContext env);

        /// <summary>
        /// Declares int, so a literal is limited to -2147483648 through 2147483647. A value such as
        /// 3000000000 does not fit and needs the Long literal below.
        /// </summary>
        [ApiFunction(
            DisplayName = "Integer",
            Description = "Literal of type integer",
            DescriptionDe = "Eingabefeld zur Eingabe einer Integer-Zahl.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Integer",
            ReturnDescription = "Value entered in input box as integer",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionIntegerLiteral))]
        int LiteralInteger(IAppContext env);

        /// <summary>
        /// Declares long, which reaches 9223372036854775807. It matches the ticks parameter of
        /// ConvertIntToUtc and the input of CastLongToString, so its output can feed those without
        /// a cast brick.
        /// </summary>
        [ApiFunction(
            DisplayName = "Long",
            Description = "Literal of type long",
            DescriptionDe = "Eingabefeld zur Eingabe einer Lang-Zahl.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Long",
            ReturnDescription = "Value entered in input box as long",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionLongLiteral))]
        long LiteralLong(IAppContext env);

        #endregion

        #region String Types

        /// <summary>
        /// The plain string literal is a meta function with FunctionStringLiteral and no value
        /// parameter. LargeString and the escape variants instead receive their text through a
        /// string argument.
        /// </summary>
        [ApiFunction(
            DisplayName = "String",
            Description = "Literal of type string",
            DescriptionDe = "Eingabefeld zur Eingabe einer Zeichenkette.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als String",
            ReturnDescription = "Value entered in input box as string",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionStringLiteral))]
        string LiteralString(IAppContext env);

        /// <summary>
        /// A custom literal rather than a meta function: IsCustomLiteral is set and
        /// FunctionCustomLiteral is the init type. The entered text reaches the method as the value
        /// parameter.
        /// </summary>
        [ApiFunction(
            DisplayName = "LargeString",
            Description = "Literal of type string",
            DescriptionDe = "Eingabefeld zur Eingabe einer Zeichenkette.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als String",
            ReturnDescription = "Value entered in input box as string",
            IsCustomLiteral = true,
            InitFunction = typeof(FunctionCustomLiteral))]
        string LargeString(IAppContext env, string value);

        /// <summary>
        /// The display name "EscapeStringOld" does not match the method name EscapeString, while
        /// EscapeString2 shows "EscapeString". When tracing a brick, go by the method name rather
        /// than by what the palette displays.
        /// </summary>
        [ApiFunction(
            DisplayName = "EscapeStringOld",
            Description = "Literal of type string",
            DescriptionDe = "Eingabefeld zur Eingabe einer Zeichenkette.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als String",
            ReturnDescription = "Value entered in input box as string",
            IsCustomLiteral = true,
            InitFunction = typeof(FunctionCustomLiteral))]
        string EscapeString(IAppContext env, string value);

        /// <summary>
        /// Same parameters, return type and init type as EscapeString. Only the method name and the
        /// display name differ, so both can stay side by side without a signature clash.
        /// </summary>
        [ApiFunction(DisplayName = "EscapeString",
            Description = "Literal of type string",
            DescriptionDe = "Eingabefeld zur Eingabe einer Zeichenkette.",
            ReturnDescriptionDe = "Wert des Eingabefeldes als String",
            ReturnDescription = "Value entered in input box as string",
            IsCustomLiteral = true,
            InitFunction = typeof(FunctionCustomLiteral))]
        string EscapeString2(IAppContext env, string value);

        /// <summary>
        /// An ordinary brick, not a literal: it has no InitFunction and gets a BrickDefinition for
        /// GUI scope, server-side execution, category "Coding.Literals" and full context use.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(
            DisplayName = "EmptyGuid",
            Description = "Constant of type GUID with value empty",
            DescriptionDe = "Konstante des Datentyps GUID mit dem Wert leer",
            ReturnDescriptionDe = "Eine leere GUID",
            ReturnDescription = "Empty GUID")]
        Guid GetEmptyGuid(IAppContext env);

        /// <summary>
        /// The attributes appear in the reverse order from GetEmptyGuid. C# attaches attributes
        /// regardless of order, so both bricks get identical brick settings, and neither takes any
        /// input besides the context.
        /// </summary>
        [ApiFunction(
            DisplayName = "CreateGuid",
            Description = "Returns a new GUID (Globally Unique Identifier)",
            DescriptionDe = "Erstellt eine GUID.",
            ReturnDescription = "Guid",
            ReturnDescriptionDe = "Guid")]
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        Guid NewGuid(IAppContext env);

        /// <summary>
        /// Unlike NewGuid, the GUID is supplied as text through staticguidString via
        /// FunctionCustomLiteral. The signature does not constrain that string, so turning it into
        /// a Guid is left to the implementing class.
        /// </summary>
        [ApiFunction(
            InitFunction = typeof(FunctionCustomLiteral),
            DisplayName = "StaticGuid",
            Description = "Returns a static GUID (Globally Unique Identifier)",
            DescriptionDe = "Gibt eine statische (immer gleiche) GUID zurück",
            ReturnDescriptionDe = "eine statische GUID",
            ReturnDescription = "a static GUID",
            IsCustomLiteral = true)]
        Guid StaticGuid(IAppContext env, string staticguidString);

        /// <summary>
        /// The method is named Empty but displayed as "Null". It declares object so its output can
        /// be wired into any object-typed argument, such as DefaultIfNull's obj.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Null",
            Description = "constant of type object with value null",
            DescriptionDe = "Konstante des Datentyps Objekt mit dem Wert Null",
            ReturnDescriptionDe = "Null",
            ReturnDescription = "null")]
        object Empty(IAppContext env);

        #endregion

        #region Date Types

        /// <summary>
        /// The method name DateTime coincides with the System type. The ArgInfo documents the
        /// expected text layout as two-digit day, two-digit month and four-digit year, separated by
        /// dots.
        /// </summary>
        [ApiFunction(
            InitFunction = typeof(FunctionCustomLiteral),
            DisplayName = "Date",
            Description = "Literal of type date",
            DescriptionDe = "Literal des Datentyps Date",
            ReturnDescription = "Value of entered string as date",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Datum ",
            IsCustomLiteral = true)]
        DateTime DateTime(IAppContext env, [ArgInfo("datetime", "date string dd.MM.yyyy", "Datum als String im Format dd.MM.yyyy")]
            string datetime);

        /// <summary>
        /// The value parameter is declared object rather than string, so non-string inputs are
        /// accepted by the signature. The locale is optional and defaults to a brick from another
        /// module, LhStateTableApi_CurrentUserLocale.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(
            DisplayName = "StringToDateTime",
            Description = "Returns a datetime from a string considering the given locale parameter.",
            DescriptionDe = "Gibt ein DateTime-Objekt aus einem gegebenen string zurück, wobei das Format von der angegebenen Spracheinstellung abhänig ist.",
            ReturnDescription = "DateTime from String",
            ReturnDescriptionDe = "DateTime aus String")]
        DateTime StringToDateTime(IAppContext env,
            [ArgInfo("datetime", "datetime as string", "DateTime als String")] object value,
            [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>
        /// The reverse direction of StringToDateTime, with the same optional locale argument and
        /// the same default brick. This lets one locale brick feed both conversions.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DateTimeToString",
            Description = "Returns a string from a datetime considering the given locale parameter.",
            DescriptionDe = "Gibt ein String aus einem gegebenen DateTime zurück, wobei das Format von der angegebenen Spracheinstellung abhänig ist.",
            ReturnDescription = "DateTime as string",
            ReturnDescriptionDe = "DateTime als String")]
        string DateTimeToString(IAppContext env,
            [ArgInfo("datetime", "datetime", "DateTime")] DateTime datetime,
            [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);


        /// <summary>
        /// Returns Toolkit.DB.Intervall and is fully qualified here because the method named
        /// DateTime is declared nearby. The ArgInfo name is "datetime" while the C# parameter is
        /// time, and the documented input format is hours and minutes.
        /// </summary>
        [ApiFunction(
            InitFunction = typeof(FunctionCustomLiteral),
            DisplayName = "Time",
            Description = "Literal of type time",
            DescriptionDe = "Literal des Datentyps Time",
            ReturnDescription = "Value of entered string as time",
            ReturnDescriptionDe = "Wert des Eingabefeldes als Zeit ",
            IsCustomLiteral = true)]
        Toolkit.DB.Intervall Time(
            IAppContext env,
            [ArgInfo("datetime", "time string", "Zeit als String im Format HH:mm")]
            string time
        );

        /// <summary>
        /// Despite "Int" in its name it takes a long named ticks. Side None and the empty German
        /// and return texts set it apart from the literal bricks around it.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.None,
            Categories = new[]
            {
                "Coding.Misc"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ConvertIntToUtc", Description = "Converts long to UTC-Time", DescriptionDe = "",
            ReturnDescription = "",
            ReturnDescriptionDe = "")]
        DateTime ConvertIntToUtc(IAppContext env, [ArgInfo("ticks", "", "")] long ticks);

        /// <summary>
        /// The inverse of ConvertIntToUtc: it takes a DateTime and returns long. The two together
        /// allow a value to be converted to a long and back.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.None,
            Categories = new[]
            {
                "Coding.Misc"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ConvertUtcToInt", Description = "Converts UTC-Time to long", DescriptionDe = "",
            ReturnDescription = "",
            ReturnDescriptionDe = "")]
        long ConvertUtcToInt(IAppContext env, [ArgInfo("date", "", "")] DateTime date);

        /// <summary>
        /// Takes three strings, the rule name, its content and a type, and returns bool. It sits in
        /// the date region although it has no date parameters, and it has Side None with empty
        /// descriptions.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.None,
            Categories = new[]
            {
                "Coding.Misc"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "MakeNewRule", Description = "", DescriptionDe = "",
            ReturnDescription = "",
            ReturnDescriptionDe = "")]
        bool MakeNewRule(IAppContext env, [ArgInfo("name", "Name", "Name der Regel")] string name,
            [ArgInfo("content", "Content", "Inhalt der Regel")] string content,
            [ArgInfo("type","Type","Regetyp")] string type);
        #endregion


        #region Misc Types

        /// <summary>
        /// Takes no input and returns string. Like the other constant bricks, it is declared
        /// server-side under "Coding.Literals".
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Space",
            Description = "Constant of type string with one space character",
            DescriptionDe = "Konstante des Datentyps String mit einem Leerzeichen",
            ReturnDescription = "One space character as string",
            ReturnDescriptionDe = "Ein Leerzeichen als String")]
        string GetSpace(IAppContext env);

        /// <summary>
        /// The method is named CrLf but displayed as "NewLine". Any rename must keep in mind that
        /// the brick is listed in the palette under the display name.
        /// </summary>
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "NewLine",
            Description = "Returns a line feed (CRLF) string",
            DescriptionDe = "Zeilenumbruch zum Anhängen an Zeichenketten ",
            ReturnDescription = "Line feed as string",
            ReturnDescriptionDe = "Zeilenumbruchzeichen als String")]
        string CrLf(IAppContext env);

        /// <summary>
        /// Custom literal whose text is a rule name. "BaseApiDefinition_GetSubScript" is the
        /// default brick for the rulename argument of ExecuteRule, ExecuteRuleWithSession,
        /// ExecuteCallbackRule and both server-execution bricks, so a rename affects all of them.
        /// </summary>
        [ApiFunction(
            InitFunction = typeof(FunctionCustomLiteral),
            DisplayName = "RulePicker",
            Description = "Returns the selected rule",
            DescriptionDe = "Vereinfacht die Auswahl einer Regel über einen Auswahldialog",
            ReturnDescription = "Rule name with complete path",
            ReturnDescriptionDe = "Regelname mit vollständigem Pfad",
            IsCustomLiteral = true)]
        string GetSubScript(IAppContext env,
            [ArgInfo("rulename", "Name", "Name")]
            string ruleName);

        /// <summary>
        /// Shares display name "RulePicker", texts and init type with GetSubScript. Only the method
        /// name distinguishes them, and reference strings in this interface name GetSubScript.
        /// </summary>
        [ApiFunction(
            InitFunction = typeof(FunctionCustomLiteral),
            DisplayName = "RulePicker",
            Description = "Returns the selected rule",
            DescriptionDe = "Vereinfacht die Auswahl einer Regel über einen Auswahldialog",
            ReturnDescription = "Rule name with complete path",
            ReturnDescriptionDe = "Regelname mit vollständigem Pfad",
            IsCustomLiteral = true)]
        string GetAbsolutScript(IAppContext env,
            [ArgInfo("rulename", "Name", "Name")]
            string ruleName);

        /// <summary>
        /// fId and defno default to picker bricks from another module, VFMAPI_SelectFId and
        /// VFMAPI_SelectTblNo. value is object so any field type can be passed, and the locale is
        /// optional with the same default as the date conversions.
        /// </summary>
        [ApiFunction(DisplayName = "FieldValueToUserFormat",
            Description = "Returns a string considering the given locale parameter.",
            DescriptionDe =
                "Gibt ein String zurück, wobei das Format von der angegebenen Spracheinstellung abhängig ist.",
            ReturnDescription = "Language formatted string",
            ReturnDescriptionDe = "Sprachabhängig formatierter String")]
        [BrickDefinition(
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.None,
            Categories = new[]
            {
                "Coding.Literals"
            },
            ContextUse = ContextUseFlag.All)]
        string FieldValueToUserFormat(IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId,
            [ArgInfo("defno", "Table no of target field.", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo")] int defno,
            [ArgInfo("fieldValue", "fieldValue", "fieldValue")] object value,
            [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);
        #endregion

        #endregion

        #region Arithmetic Bricks

        /// <summary>
        /// Declares double in and out with no BrickDefinition, so no scope, side or category is set
        /// for it here.
        /// </summary>
        [ApiFunction(DisplayName = "Floor", Description = "returns the floor of the input",
            DescriptionDe = "Gibt den abgerundeten Wert zurück",
            ReturnDescription = "floor of the input",
            ReturnDescriptionDe = "Abgerundeter Wert")]
        double Floor(IAppContext context,
            [ArgInfo("value", "value", "value")]
            double val);

        /// <summary>
        /// Same shape as Floor: one double in, one double out, and no BrickDefinition. The method
        /// name is what selects the operation.
        /// </summary>
        [ApiFunction(DisplayName = "Ceiling", Description = "returns the floor of the input",
            DescriptionDe = "Gibt den abgerundeten Wert zurück",
            ReturnDescription = "floor of the input",
            ReturnDescriptionDe = "Abgerundeter Wert")]
        double Ceiling(IAppContext context,
            [ArgInfo("value", "value", "value")]
            double val);

        /// <summary>
        /// Both optional parameters carry DefaultContextSource values, true and 0. For decimals the
        /// C# default is also 0, so a call that omits it gets 0 whichever default applies.
        /// </summary>
        [ApiFunction(DisplayName = "Round", Description = "rounds the given value",
            DescriptionDe = "Rundet die gegebene Zahl",
            ReturnDescription = "The rounded value",
            ReturnDescriptionDe = "Der gerundete Wert")]
        double Round(IAppContext context,
            [ArgInfo("value", "value", "value")]
            double val,
            [DefaultContextSource(typeof(bool), true)]
            [ArgInfo("commerciallyRounded", "Flag if the value should be commercially rounded. (default true)", "Flag das angibt, ob der Wert kaufmännisch gerundet werden soll. (default true)", IsOptional = true)]
            bool commerciallyRounded,
            [DefaultContextSource(typeof(int), 0)]
            [ArgInfo("decimals", "To what number of decimals should be rounded", "Die Anzahl Dezimalstellena auf die gerundet werden soll.", IsOptional = true)]
            int decimalNumbers = 0);

        /// <summary>
        /// summand1 is mandatory and defaults to a Double literal brick; summand2 is a params
        /// array. A single-summand call therefore passes an empty array, and three summands arrive
        /// as one value plus an array of two.
        /// </summary>
        [ApiFunction(DisplayName = "Add", Description = "Adds all summands",
            DescriptionDe = "Addiert zwei oder mehr Zahlen",
            ReturnDescription = "The sum of all summands",
            ReturnDescriptionDe = "Die Summe aller Summanden")]
        double Add(IAppContext context,
            [ArgInfo("summand1", "First summand", "Erster Summand", "BaseApiDefinition_LiteralDouble")] double summand1,
            [ArgInfo("summands", "Summands", "Weitere Summanden")]
            params double[] summand2);


        /// <summary>
        /// Takes numerator and denominator as doubles. Unlike Mul and Sub it does not set NeedsCps
        /// = false.
        /// </summary>
        [ApiFunction(DisplayName = "Div", Description = "Divides dividend by divisor",
            DescriptionDe = "Teilt den Dividend durch den Divisor",
            ReturnDescription = "Quotient of dividend and divisor",
            ReturnDescriptionDe = "Quotient aus Dividend und Divisor")]
        double Div(IAppContext context,
            [ArgInfo("numerator", "Numerator", "Dividend")] double numerator,
            [ArgInfo("denominator", "Denominator", "Divisor")] double denominator);

        /// <summary>
        /// NeedsCps is set to false, as on Sub and the boolean bricks. Exactly two double factors
        /// are taken, with no params tail like Add has.
        /// </summary>
        [ApiFunction(DisplayName = "Mul", Description = "Multiplies two numbers",
            DescriptionDe = "Multipliziert zwei Zahlen",
            ReturnDescription = "Product of the two factors",
            ReturnDescriptionDe = "Produkt der beiden Faktoren", 
            NeedsCps = false)]
        double Mul(IAppContext env,
            [ArgInfo("factor1", "First factor", "Faktor 1")] double factor1,
            [ArgInfo("factor2", "Second factor", "Faktor 2")] double factor2);

        /// <summary>
        /// Two doubles, minuend before subtrahend, with NeedsCps false. ClientSub near the end
        /// declares the same parameters but a client-side brick definition.
        /// </summary>
        [ApiFunction(DisplayName = "Sub", Description = "Subtracts two numbers",
            DescriptionDe = "Subtrahiert zwei Zahlen",
            ReturnDescription = "Difference of minuend and subtrahend",
            ReturnDescriptionDe = "Differenz zwischen Minuend und Subtrahend", 
            NeedsCps = false)]
        double Sub(IAppContext context,
            [ArgInfo("minuend", "Minuend", "Minuend")] double minuend,
            [ArgInfo("subtrahend", "Subtrahend", "Subtrahend")] double subtrahend);

        #endregion

        #region Bool Bricks

        /// <summary>
        /// operand1 is required and operand2 is a params bool array, so one operand alone is a
        /// valid call with an empty array. NeedsCps is false.
        /// </summary>
        [ApiFunction(DisplayName = "AND", Description = "Logical AND of two or more operands",
            DescriptionDe = "Verknüpft zwei oder mehr Operanden durch logisch UND",
            ReturnDescription = "True if all operands are true",
            ReturnDescriptionDe = "True wenn alle Operanden true sind", NeedsCps = false)]
        bool And(IAppContext context, [ArgInfo("operand1", "First operand", "Erster Operand")] bool operand1,
            [ArgInfo("operand", "Operands", "Weitere Operanden")]
            params bool[] operand2);

        /// <summary>
        /// Same arity pattern as And: one required bool plus a params array, here named operands in
        /// both C# and ArgInfo.
        /// </summary>
        [ApiFunction(DisplayName = "OR", Description = "Logical OR of two or more operands",
            DescriptionDe = "Verknüpft zwei oder mehr Operanden durch logisch OR",
            ReturnDescription = "True if at least one of all operands is true",
            ReturnDescriptionDe = "True, wenn mindestens ein Operand true ist", NeedsCps = false)]
        bool Or(IAppContext context, [ArgInfo("operand1", "First operand", "Erster Operand")] bool operand1,
            [ArgInfo("operands", "Operands", "Weitere Operanden")]
            params bool[] operands);

        /// <summary>
        /// A single bool operand; the only unary operator in the boolean region.
        /// </summary>
        [ApiFunction(DisplayName = "NOT", Description = "Logical negation of operand",
            DescriptionDe = "Logische Negation",
            ReturnDescription = "True if operand is false and vice versa",
            ReturnDescriptionDe = "True, wenn Operand true ist und umgekehrt", NeedsCps = false)]
        bool Not(IAppContext context, [ArgInfo("operand", "Operand", "Operand")] bool operand);

        /// <summary>
        /// Declares exactly two bool operands and no params array, so only two inputs can be passed
        /// through the signature, unlike And, Or and Nor.
        /// </summary>
        [ApiFunction(DisplayName = "XOR", Description = "Logical XOR of two or more operands",
            DescriptionDe = "Verknüpft zwei oder mehr Operanden durch logisch XOR",
            ReturnDescription = "True if exactly one of the operands is true",
            ReturnDescriptionDe = "True, wenn genau ein Operand true ist", NeedsCps = false)]
        bool Xor(IAppContext context, [ArgInfo("operand1", "First operand", "Erster Operand")] bool operand1,
            [ArgInfo("operand2", "Second operand", "Zweiter Operand")]
            bool operand2);

        /// <summary>
        /// Like And and Or, it takes one required operand plus a params bool array.
        /// </summary>
        [ApiFunction(DisplayName = "NOR", Description = "Logical NOR of two or more operands",
            DescriptionDe = "Verknüpft zwei oder mehr Operanden durch logisch NOR",
            ReturnDescription = "True if all operands are false",
            ReturnDescriptionDe = "True, wenn alle Operanden false sind", NeedsCps = false)]
        bool Nor(IAppContext context, [ArgInfo("operand1", "First operand", "Erster Operand")] bool operand1,
            [ArgInfo("operand", "Operands", "Weitere Operanden")]
            params bool[] operand2);

        /// <summary>
        /// Two fixed bool operands, like Xor, with no params array.
        /// </summary>
        [ApiFunction(DisplayName = "NAND", Description = "Logical NAND of two operands",
            DescriptionDe = "Verknüpft zwei Operanden durch logisch NAND",
            ReturnDescription = "True if at least one operand is false",
            ReturnDescriptionDe = "True, wenn mindestens ein Operand false ist", NeedsCps = false)]
        bool Nand(IAppContext context, [ArgInfo("operand1", "First operand", "Erster Operand")] bool operand1,
            [ArgInfo("operand2", "Second operand", "Zweiter Operand")]
            bool operand2);

        #endregion

        #region IntList Bricks

        /// <summary>
        /// The only parameter is a params array of IList&lt;int&gt;, so the signature also admits
        /// zero lists, in which case the array is empty. NeedsCps is false.
        /// </summary>
        [ApiFunction(
            DisplayName = "JoinIntLists", Description = "Joins two or more IntLists into one",
            DescriptionDe = "Fügt zwei oder mehr IntListen zusammen",
            ReturnDescription = "IntList of distinct integers",
            ReturnDescriptionDe = "IntListe unterschiedlicher Integer-Zahlen", NeedsCps = false)]
        IList<int> JoinIntLists(IAppContext env,
            [ArgInfo("intlist", "Integer Lists", "Zwei oder mehr Integer-Listen")]
            params IList<int>[] integerlists);

        /// <summary>
        /// The searched value comes first and the list second. That is the reverse of
        /// GenericTypedCollectionContains, which takes the collection first.
        /// </summary>
        [ApiFunction(
            DisplayName = "IsInIntList", Description = "Searches a value in an IntList",
            DescriptionDe = "Prüft, ob eine Zahl in einer Liste vorhanden ist.",
            ReturnDescription = "True, if value is in IntList",
            ReturnDescriptionDe = "True, falls die Zahl in der IntListe vorhanden ist", NeedsCps = false)]
        bool ContainsInt(IAppContext env,
            [ArgInfo("value", "The integer to find", "Zahl, deren Vorhandensein überprüft werden soll")] int value,
            [ArgInfo("integers", "IntList to search in", "Liste, in der die Zahl gesucht werden soll")] IList<int> integers);

        /// <summary>
        /// The filter is typed as object rather than Func&lt;int, bool&gt; as GenericWhere uses.
        /// Its LambdaArgumentDefinition names IntFilterPlaceHolder as the per-element brick.
        /// </summary>
        [ApiFunction(DisplayName = "FilterIntList",
            Description =
                "A filter for IntLists: Each element of 'Enumerable' is passed to the 'expression' and if 'expression' returns true added to the result list",
            DescriptionDe = "Filtert eine IntListe anhand eines Filterausdrucks",
            ReturnDescription = "Filtered list of integers",
            ReturnDescriptionDe = "Gefilterte Liste mit Integer-Werten")]
        IList<int> FilterIntList(IAppContext env,
            [ArgInfo("enumerable", "A list of objects to iterate over", "IntListe, die gefiltert werden soll")]
            IList<int> enm,
            [ArgInfo("expression", "Expression to execute on each element",
                "Filterausdruck, der auf jedes Element der IntListe angewendet wird")]
                [LambdaArgumentDefinition("BaseApiDefinition_IntFilterPlaceHolder")]
            object filterExpr
            );

        /// <summary>
        /// Returns int, matching the element type of FilterIntList, which names this brick in its
        /// LambdaArgumentDefinition. FunctionLambdaPlaceHolder is its init type.
        /// </summary>
        [ApiFunction(DisplayName = "Int Filter Placeholder",
            Description = "Int Filter Current Placeholder",
            DescriptionDe = "IntFilter aktueller Listeneintrag.",
            InitFunction = typeof(FunctionLambdaPlaceHolder))] 
        int IntFilterPlaceHolder(
            IAppContext env
            );


        #endregion

        #region Math Bricks

        /// <summary>
        /// Iterates a non-generic IEnumerable, so elements reach the expression untyped. The
        /// expression is an object tied to SumPlaceHolder, which declares object as its return
        /// type.
        /// </summary>
        [ApiFunction(DisplayName = "Sum", Description = "'Sum' function",
            DescriptionDe = "Führt einen Ausdruck für jedes Element einer Liste aus und summiert die Ergebnisse",
            ReturnDescription = "Sum of the expressions of all list entries",
            ReturnDescriptionDe = "Summe der Ausdrücke aller Listen-Werte")]
        double Sum(
            IAppContext env,
            [ArgInfo("enumerable", "A list of objects to iterate over", "Liste über die iteriert werden soll")] IEnumerable enm,
            [ArgInfo("expression", "Expression to execute on each element", "Ausdruck, der für jeden Listen-Eintrag ausgeführt werden soll")]
            [LambdaArgumentDefinition("BaseApiDefinition_SumPlaceHolder")] 
            object sumTree
        );

        /// <summary>
        /// One double in and out, with NeedsCps false.
        /// </summary>
        [ApiFunction(DisplayName = "Abs", Description = "Absolute value of a number",
            DescriptionDe = "Absolutwert einer Zahl",
            ReturnDescription = "Absolute vale",
            ReturnDescriptionDe = "Absolutwert der Zahl", NeedsCps = false)]
        double Abs(IAppContext env,
            [ArgInfo("value", "value", "Zahl")] double value);

        /// <summary>
        /// Declared with int operands and an int result, unlike the double-based arithmetic bricks.
        /// A value such as 7.5 must go through a cast brick like DoubleToInt before it can be used
        /// here.
        /// </summary>
        [ApiFunction(
            DisplayName = "Mod", Description = "Modulo divison of two numbers",
            DescriptionDe = "Division von zwei Zahlen mit Rest",
            ReturnDescription = "Rest of the division",
            ReturnDescriptionDe = "Rest der Division")]
        int Mod(IAppContext env,
            [ArgInfo("numerator", "Numerator", "Dividend")] int numerator,
            [ArgInfo("denominator", "Denominator", "Divisor")] int denominator);



        #region -> Sum

        /// <summary>
        /// The per-element brick for Sum, named in Sum's LambdaArgumentDefinition. It returns
        /// object because Sum iterates a non-generic IEnumerable.
        /// </summary>
        [ApiFunction(DisplayName = "Sum PlaceHolder", Description = "Sum current placeholder",
            DescriptionDe = "Sum aktueller Listeneintrag ",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object SumPlaceHolder(
            IAppContext env);

        #endregion

        #endregion

        #region Collection Bricks

        #region -> ArrayList (User)

        /// <summary>
        /// integers is a params int array, so a call with no values yields an empty array and one
        /// with 1, 2, 3 yields three elements. The result is typed IList&lt;int&gt;, the type the
        /// IntList bricks consume.
        /// </summary>
        [ApiFunction(DisplayName = "IntList", Description = "A list of entered integer values",
            DescriptionDe = "Eine Liste von Integer Zahlen",
            ReturnDescription = "List of integers",
            ReturnDescriptionDe = "Integer-Liste", NeedsCps = false)]
        IList<int> IntList(IAppContext context, [ArgInfo("integers", "Integer", "Ein oder mehrere Integer")] params int[] integers);

        /// <summary>
        /// start and end both default to Integer literal bricks. The result is a non-generic
        /// IEnumerable, the type ForEach and Sum accept.
        /// </summary>
        [ApiFunction(
            DisplayName = "Range", Description = "'Range' function, mainly used with 'ForEach'",
            DescriptionDe = "Erstellt eine Liste mit fortlaufenden Zahlen in einem vorgegebenen Intervall.",
            ReturnDescription = "IntList with elements from start to end",
            ReturnDescriptionDe = "IntListe mit Elementen von Start bis Ende")]
        IEnumerable LiteralRange(
            IAppContext env,
            [ArgInfo("start", "Range start value", "Startwert des Intervalls", "BaseApiDefinition_LiteralInteger")]
            int start,
            [ArgInfo("end", "Range end value", "Endwert des Intervalls", "BaseApiDefinition_LiteralInteger")]
            int end
        );

        #endregion

        #endregion

        #region Misc Bricks

        /// <summary>
        /// Declares CpsNeeded and Side None, with no scope, so it is not marked as a GUI brick.
        /// </summary>
        [ApiFunction(DisplayName = "IsOldApi",
            Description = "Returns true if OldApi is activated.",
            DescriptionDe = "",
            ReturnDescription = "true if oldapi / false if new api",
            ReturnDescriptionDe = "true - Wenn die alte API aktiviert ist, false - Wenn die alte API nicht aktiviert ist")]
        [BrickDefinition(
            Categories = new[] { "Coding.Misc" },
            Side = WebExecutionSide.None,
            Cps = CpsFlag.CpsNeeded,
            ContextUse = ContextUseFlag.All)]
        bool IsOldApi(IAppContext env);

        /// <summary>
        /// The data comes in as a string and the result is returned as a string. The 256-bit digest
        /// therefore reaches callers in textual form.
        /// </summary>
        [ApiFunction(DisplayName = "SHA256",
            Description = "Returns the sha256 of the given input data.",
            DescriptionDe = "",
            ReturnDescription = "the SHA256 hash",
            ReturnDescriptionDe = "Der SHA256 Hash")]
        [BrickDefinition(
            Categories = new[] { "Coding.Misc" },
            Side = WebExecutionSide.Server,
            Cps = CpsFlag.CpsNeeded,
            ContextUse = ContextUseFlag.All
        )]
        string Sha256(IAppContext env, [ArgInfo("data", "The data to create a hash from", "")] string data);

        /// <summary>
        /// Looks up a command-line argument by name. It is declared server-side with CpsNeeded.
        /// </summary>
        [ApiFunction(DisplayName = "GetCommandLineArgument",
            Description = "Get named command line argument",
            DescriptionDe = "Liest ein benanntes Kommandozeilen-Argument.",
            ReturnDescription = "Argument with given name",
            ReturnDescriptionDe = "Kommandozeilen-Argument"
            )]
        [BrickDefinition(
            Categories = new[] { "Coding.Misc" },
            Side = WebExecutionSide.Server,
            Cps = CpsFlag.CpsNeeded,
            ContextUse = ContextUseFlag.All
            )]
        string GetCommandLineArgument(IAppContext env, [ArgInfo("Argumentname", "The name of the argument to return", "Name des Arguments")] string argumentName);

        /// <summary>
        /// A hidden meta function with a params object array and Side Both. Because of the params
        /// array, its signature accepts any number and type of arguments.
        /// </summary>
        [ApiFunction(DisplayName = "Unknown",
            DescriptionDe = "Ganzschön unbekannt",
            Description = "pretty unknown",
            IsMetaFunction = true)]
        [BrickDefinition(
            Categories = new[] { "Coding.Misc" },
            Side = WebExecutionSide.Both,
            Cps = CpsFlag.CpsNeeded,
            IsVisibleInCategoryTree = false,
            ContextUse = ContextUseFlag.All
            )]
        object Unknown(IAppContext env, params object[] args);

        /// <summary>
        /// Takes an IList&lt;object&gt; rather than a params array, so callers pass one list of
        /// results. The brick is hidden from the category tree.
        /// </summary>
        [ApiFunction(DisplayName = "EvalBlock",
            Description = "Consecutively executes several Bricks",
            DescriptionDe = "Führt mehrere Bausteine hintereinander aus.",
            ReturnDescription = "Return value of last executed brick",
            ReturnDescriptionDe = "Rückgabewert des letzten Bausteins")]
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Misc" },
            Side = WebExecutionSide.Server,
            Cps = CpsFlag.CpsNeeded,
            ContextUse = ContextUseFlag.All)]
        object EvalBlock(IAppContext env, IList<object> args);
        #endregion

        #region String Bricks

        /// <summary>
        /// Both ArgInfo entries use the name "value", so only the C# position separates them: the
        /// regular expression comes first and the checked text second.
        /// </summary>
        [ApiFunction(DisplayName = "IsMatch", Description = "Returns true if the given string matches the expression")]
        [BrickDefinition(Categories = new[] { "Coding.Misc" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        bool IsMatch(IAppContext env, [ArgInfo("value", "Regular expression", "")]
            string expression, [ArgInfo("value", "Value to check", "")] string value);

        /// <summary>
        /// Same argument order as IsMatch, with the pattern first, but it returns the matches as
        /// IList&lt;string&gt; and is listed under "Coding.Strings".
        /// </summary>
        [ApiFunction(DisplayName = "RegexMatches",
            Description = "Returns the matches in the given value",
            DescriptionDe = "Prüft eine Zeichenkette mit einem Regulären Ausruck und ergibt eine Liste mit allen Treffern.",
            ReturnDescription = "List of matches",
            ReturnDescriptionDe = "Liste der Treffer.")]
        [BrickDefinition(Categories = new[] { "Coding.Strings" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        IList<string> GetMatches(IAppContext env, [ArgInfo("value", "Regular expression", "Regulärer Ausdruck")]
            string expression, [ArgInfo("value", "Value to check", "Zeichenkette zum Überprüfen")] string value);

        /// <summary>
        /// The first parameter, expression, has no ArgInfo; only value is described. The brick is
        /// hidden from the category tree.
        /// </summary>
        [ApiFunction(DisplayName = "Sqlify", Description = "Returns the correctly escaped string value for values in SQL statements",
            DescriptionDe = "Wandelt eine Zeichenkette so um, dass sie in einem SQL-Statement als Wert zugewiesen werden kann.",
            ReturnDescription = "SQL-safe string",
            ReturnDescriptionDe = "Für SQL-Wertzuweisung sichere Zeichenkette")]
        [BrickDefinition(Categories = new[] { "Coding.Strings" }, Scope = BrickScope.Gui, IsVisibleInCategoryTree = false, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        string Sqlify(IAppContext env, string expression,
            [ArgInfo("value", "Value to prepare for sql statement", "Zeichenkette, die als SQL Wert gewandelt werden soll")] string value);
        #endregion

        #region Comparer Bricks

        /// <summary>
        /// Operands are doubles, so int and long values are widened first. Longs above
        /// 9007199254740992 (2^53) cannot all be represented exactly as doubles and may compare
        /// equal after conversion.
        /// </summary>
        [ApiFunction(DisplayName = "GreaterEqual", Description = "greater than or equal operator", 
            DescriptionDe = "Größer oder gleich Operator",
            ReturnDescription = "True if the first operand is greater than or equal to the second operand",
            ReturnDescriptionDe = "True, wenn der erste Operand größer oder gleich dem zweiten Operanden ist")]
        bool GreaterEqual(IAppContext env, [ArgInfo("arg1", "First operand", "Erster Operand")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operand")] double arg2);

        /// <summary>
        /// Same double operands and order as GreaterEqual: arg1 is the left-hand operand.
        /// </summary>
        [ApiFunction(DisplayName = "Greater", Description = "Greater than operator",
            DescriptionDe = "Größer als Operator",
            ReturnDescription = "True if the first operand is greater than the second operand",
            ReturnDescriptionDe = "True, wenn der erste Operand größer als der zweite Operand ist")]
        bool Greater(IAppContext context, [ArgInfo("arg1", "First operand", "Erster Operand")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operand")] double arg2);

        /// <summary>
        /// The method is named Lesser and displayed as "Less". Its German ArgInfo texts use a
        /// different word than the other comparison bricks.
        /// </summary>
        [ApiFunction(DisplayName = "Less", Description = "Less than operator",
            DescriptionDe = "Kleiner als Operator",
            ReturnDescription = "True if the first operand is less than the second",
            ReturnDescriptionDe = "True, wenn der erste Operand kleiner als der zweite Operand ist")]
        bool Lesser(IAppContext context, [ArgInfo("arg1", "First operand", "Erster Operator")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operator")] double arg2);

        /// <summary>
        /// The only comparison brick with an icon. ControlIconTypeName is an assembly-qualified
        /// type name in a string, so renaming that icon class or its assembly must be matched here.
        /// </summary>
        [BrickDefinition(
            ControlIconTypeName = "CyroTix.Process.UI.Icon.IconLessEqual, cyrotix.process.ui",
            Icon = "math_lesserequal",
            Categories = new[] { "Coding.Operators" },
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Server,
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "LessEqual", Description = "Less than or equal operator",
            DescriptionDe = "Kleiner oder gleich Operator",
            ReturnDescription = "True if the first operand is less than or equal to the second operand",
            ReturnDescriptionDe = "True, wenn der erste Operand kleiner oder gleich dem zweiten Operanden ist")]
        bool LessEqual(IAppContext context, [ArgInfo("arg1", "First operand", "Erster Operand")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operand")] double arg2);

        /// <summary>
        /// Takes object, so value types passed in are boxed.
        /// </summary>
        [ApiFunction(DisplayName = "IsNull", Description = "Equal to Null",
            DescriptionDe = "Prüft, ob der Operand Null ist.",
            ReturnDescription = "True if the operand is Null",
            ReturnDescriptionDe = "True, wenn der Operand Null ist")]
        bool IsNull(IAppContext context, [ArgInfo("Object", "Object to check for null", "Operand")] object obj);

        /// <summary>
        /// Also takes object, and is declared apart from IsNull, so the two can be given different
        /// meanings by their implementations.
        /// </summary>
        [ApiFunction(DisplayName = "IsExisting", Description = "Returns true if the object to be checked is existing",
            DescriptionDe = "Prüft, ob das Objekt existiert.",
            ReturnDescription = "True if the operand is Null",
            ReturnDescriptionDe = "True, wenn das Objekt existiert")]
        bool IsExisting(IAppContext env, [ArgInfo("object", "An object", "Zu prüfendes Objekt")] object obj);

        /// <summary>
        /// The method is IsNonExisting while the display name reads "IsNotExisting". Search by
        /// method name when tracing it.
        /// </summary>
        [ApiFunction(DisplayName = "IsNotExisting", Description = "Returns true if the object to be checked is non-existing",
            DescriptionDe = "Prüft, ob das Objekt nicht existiert.",
            ReturnDescription = "True if the operand is Null",
            ReturnDescriptionDe = "True, wenn das Objekt nicht existiert")]
        bool IsNonExisting(IAppContext env, [ArgInfo("object", "An object", "Zu prüfendes Objekt")] object obj);

        /// <summary>
        /// Both obj and defaultValue are object, so the result is object too. Consumers that need a
        /// typed value must add a cast brick.
        /// </summary>
        [ApiFunction(DisplayName = "DefaultIfNull", Description = "Returns default if the object is null, the object else",
            DescriptionDe = "Gibt default zurück, falls object Null ist, sonst object",
            ReturnDescription = "True if the operand is Null",
            ReturnDescriptionDe = "default, falls object Null ist, sonst object")]
        object DefaultIfNull(IAppContext env, [ArgInfo("object", "An object", "Zu prüfendes Objekt")] object obj, 
            [ArgInfo("default", "An object", "Zu prüfendes Objekt")] object defaultValue);

        /// <summary>
        /// Takes the Guid struct, which cannot be null. A possibly null value has to pass through
        /// CastObjectToNullableGuid or CastObjectToGuid first.
        /// </summary>
        [ApiFunction(DisplayName = "IsGuidEmpty", Description = "Returns true, if guid is empty",
            DescriptionDe = "Prüft, ob die GUID leer ist.",
            ReturnDescription = "True, if GUID is empty",
            ReturnDescriptionDe = "True, wenn die GUID leer ist")]
        bool IsGuidEmpty(IAppContext env, [ArgInfo("guid", "A guid to test for emptyness", "Zu prüfende GUID")] Guid guid);

        /// <summary>
        /// Operands are declared double. An int value such as 3 converts exactly to 3.0, but longs
        /// above 2^53 may collapse to the same double.
        /// </summary>
        [ApiFunction(DisplayName = "Equal", Description = "Equal operator",
            DescriptionDe = "Gleichheitsoperator",
            ReturnDescription = "True if both operands are equal",
            ReturnDescriptionDe = "True, wenn beide Operanden gleich sind")]
        bool Equal(IAppContext context, [ArgInfo("arg1", "First operand", "Erster Operand")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operand")] double arg2);

        /// <summary>
        /// The only member here that sets IsMetaFunction = false explicitly. Its operands are
        /// doubles, like Equal.
        /// </summary>
        [ApiFunction(IsMetaFunction = false, DisplayName = "Unequal", Description = "Unequal operator",
            DescriptionDe = "Ungleichheitsoperator",
            ReturnDescription = "True if both operands are not equal",
            ReturnDescriptionDe = "True, wenn beide Operanden nicht gleich sind")]
        bool Unequal(IAppContext context, [ArgInfo("arg1", "First operand", "Erster Operand")] double arg1,
            [ArgInfo("arg2", "Second operand", "Zweiter Operand")] double arg2);

        #endregion

        #region TryCatch Bricks

        /// <summary>
        /// The try lambda references LambdaPlaceHolder with HasParameter = false, so no value is
        /// bound per call. The catch lambda references ExceptionPlaceHolder, whose Exception return
        /// type is the error available inside the catch expression.
        /// </summary>
        [ApiFunction(
            DisplayName = "TryCatchBlock", Description = "'TryCatch' function",
            DescriptionDe = "Führt einen Try-Ausdruck aus und fängt auftretende Fehler in einem Catch-Ausdruck auf",
            ReturnDescription = "The return value of the try expression",
            ReturnDescriptionDe = "Rückgabewert des Try-Ausdrucks")]
        object SpecialTryCatch(IAppContext env, [LambdaArgumentDefinition("BaseApiDefinition_LambdaPlaceHolder", HasParameter = false)][ArgInfo("tryExpression", "Try expression to execute", "Try-Ausdruck")] object tryBlock,
            [LambdaArgumentDefinition("BaseApiDefinition_ExceptionPlaceHolder")][ArgInfo("catchExpression", "Catch expression to execute if an error occurs in the try expression", "Catch-Ausdruck, der im Fehlerfall ausgeführt wird")] object catchBlock);
        #endregion

        #region If Bricks

        /// <summary>
        /// A meta function with InternName "if" and FunctionIf. trueDo and falseDo are both
        /// optional, so an If may have only one branch, or none.
        /// </summary>
        [ApiFunction(
            DisplayName = "If", Description = "'If' function", DescriptionDe = "Anweisung zur bedingten Ausführung",
            ReturnDescription = "Return value of the last executed expression",
            ReturnDescriptionDe = "Rückgabewert des zuletzt ausgeführten Ausdrucks",
            IsMetaFunction = true,
            InternName = "if",
            InitFunction = typeof(FunctionIf))]
        object SpecialIf(IAppContext env, [ArgInfo("condition", "Condition", "Bedingung")] bool condition,
            [ArgInfo("trueExpression", "Executed expression if condition is True",
                 "True-Ausdruck wird ausgeführt, wenn die Bedingung True ist", IsOptional = true)]
            object trueDo,
            [ArgInfo("falseExpression", "Executed expression if condition is False",
                "False-Ausdruck wird ausgeführt, wenn die Bedingung False ist", IsOptional = true)]
            object falseDo);
        #endregion

        #region Let Bricks

        /// <summary>
        /// letTree comes first, because C# requires the params letDefinitions array to be last. Its
        /// lambda uses LambdaPlaceHolder without a parameter, while values are reached through
        /// LetPlaceHolder and changed with LetVariableSet.
        /// </summary>
        [ApiFunction(
            DisplayName = "Let", Description = "'Let' function", DescriptionDe = "Weist einer Variablen den angegebenen Wert zu.",
            ReturnDescription = "Return value of the last executed expression",
            ReturnDescriptionDe = "Rückgabewert des zuletzt ausgeführten Ausdrucks",
            InitFunction = typeof(FunctionLet))]
        object SpecialLet(IAppContext env,
            [ArgInfo("expression", "Expression to execute", "Ausdruck, in dem die Variable verwendbar ist")]
            [LambdaArgumentDefinition("BaseApiDefinition_LambdaPlaceHolder", HasParameter = false)]
            object letTree,
            [ArgInfo("definition", "Variable definition",
                "Wert, der einer Variablen zugewiesen wird")]
            params object[] letDefinitions);

        /// <summary>
        /// Declared without any ApiFunction or BrickDefinition attribute. It carries none of the
        /// display or brick metadata its neighbours have and takes a plain string name.
        /// </summary>
        object LetValueFetch(IAppContext env, string arg1);
        #endregion

        #region Cancel Bricks

        /// <summary>
        /// messageId is explicitly marked not optional while message is optional. There is no
        /// BrickDefinition.
        /// </summary>
        [ApiFunction(DisplayName = "CancelRuleOld",
            Description = "cancel the execution of this rule and transport an error message back to caller")]
        object CancelError(IAppContext env, [ArgInfo("msgId", "messageId", "", IsOptional = false)] int messageId,
            [ArgInfo("message", "msg", "", IsOptional = true)] string message);

        /// <summary>
        /// Takes one RuleException instead of an id and text. The brick is hidden and declared
        /// server-side under "Coding.Structures".
        /// </summary>
        [ApiFunction(
            DisplayName = "CancelRuleOld2", Description =
                "cancel the execution of this rule and transport an error message back to caller")]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Structures" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        object CancelError2(IAppContext env, [ArgInfo("ruleexception", "ruleException", "")] RuleException ruleException);

        /// <summary>
        /// Also takes a RuleException. Its display name "CancelSave" is shared with CancelSave2,
        /// which takes an IList&lt;SysError&gt;, so the palette name alone does not say which
        /// signature is meant.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Structures" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(
            DisplayName = "CancelSave", Description =
                "cancel the execution of this rule and transport an error message back to caller")]
        object CancelSave(IAppContext env, [ArgInfo("ruleexception", "ruleException", "")] RuleException ruleException);

        /// <summary>
        /// Takes IList&lt;SysError&gt;, defaulting to StringAPI_CreateRuleExceptionList from
        /// another module. The output of GetSysErrors or CastObjectToSysErrorList has that type
        /// too.
        /// </summary>
        [ApiFunction(
           DisplayName = "CancelRule", Description =
               "Cancel the execution of the current rule and transport an error message back to caller",
           DescriptionDe = "Bricht die Ausführung einer Regel ab und übergibt den Fehler in Form einer Exception an die aufrufende Instanz.",
           ReturnDescription = "no return value",
           ReturnDescriptionDe = "kein Rückgabewert")]
        object CancelError3(IAppContext env, [ArgInfo("ruleexception", "Error", "Fehler zur Übergabe an die übergeordnete Instanz", "StringAPI_CreateRuleExceptionList")] IList<SysError> ruleException);

        /// <summary>
        /// recurseCollect is optional. It returns the same IList&lt;SysError&gt; type that
        /// CancelError3, CancelRuleIfError and CancelSave2 take.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(
           DisplayName = "GetSysErrors", Description =
               "returns sys errors wrapped in given exception")]
        IList<SysError> GetSysErrors(IAppContext env, [ArgInfo("exception", "exception", "Ausnahme")] Exception exception, [ArgInfo("recurseCollect", "true, if all inner exception should be returned", "True, wenn alle inneren Ausnahmen zurückgegeben werden sollen.", IsOptional = true)] bool recurseCollect);

        /// <summary>
        /// Takes the same list type as CancelError3 and returns object. There is no
        /// BrickDefinition.
        /// </summary>
        [ApiFunction(DisplayName = "CancelRuleIfError", Description = "if there is at least one rule exception, cancel the execution of this rule and transport an error message back to caller",
            DescriptionDe = "Bricht die Ausführung der aktuellen Regel ab, wenn in der Fehlerliste mindestens ein Fehler vorhanden ist.",
            ReturnDescription = "True, if no error",
            ReturnDescriptionDe = "True, wenn kein Fehler vorhanden ist")]
        object CancelRuleIfError(IAppContext env, [ArgInfo("ruleexception", "ruleException", "Fehlerliste")] IList<SysError> ruleException);

        /// <summary>
        /// Shares the display name "CancelSave" with CancelSave and takes IList&lt;SysError&gt;
        /// with the same default brick as CancelError3.
        /// </summary>
        [ApiFunction(
            DisplayName = "CancelSave", Description = "Cancel the execution of the expression inside a SaveContext call and transport an error message back to caller",
            DescriptionDe = "Bricht innerhalb eines SaveContexts den Speichervorgang ab und übergibt einen Fehler an die übergeorndete Instanz.",
            ReturnDescription = "No return value",
            ReturnDescriptionDe = "Kein Rückgabewert")]
        object CancelSave2(IAppContext env, [ArgInfo("ruleexception", "Error", "Fehler zur Übergabe an die übergeordnete Instanz", "StringAPI_CreateRuleExceptionList")] IList<SysError> ruleException);
        #endregion

        #region While Bricks

        /// <summary>
        /// Both lambdas have HasParameter = false and no placeholder name, since no element is
        /// iterated. Both ArgInfo entries are named "expression", so position decides which one is
        /// the condition. WhileGenericHelper is registered as TypeChecker.
        /// </summary>
        [ApiFunction(DisplayName = "While", Description = "While function", DescriptionDe = "Führt eine Schleife aus, bis die Schleifenbedingung nicht mehr erfüllt ist",
            ReturnDescription = "Return value of last executed expression",
            ReturnDescriptionDe = "Rückgabewert des zuletzt ausgeführten Ausdrucks",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(WhileGenericHelper), ContextUse = ContextUseFlag.All)]
        object While(IAppContext env,
            [ArgInfo("expression", "Condition that is evaluated before every iteration.", "Schleifenbedingung, wird vor jedem Schleifendurchlauf geprüft")]
            [LambdaArgumentDefinition(HasParameter = false)]
            object condExpr,
            [ArgInfo("expression", "Expression to execute every iteration.", "Schleifenausdruck")]
            [LambdaArgumentDefinition(HasParameter = false)]
            object forTree
            );
        #endregion

        #region ForEach Bricks

        /// <summary>
        /// Iterates a non-generic IEnumerable with FunctionForeach and binds each element through
        /// ForEachPlaceHolder. There is no BrickDefinition.
        /// </summary>
        [ApiFunction(DisplayName = "ForEach", Description = "'ForEach' function",
            DescriptionDe = "Führt den Schleifenausdruck für jedes Element einer Liste aus.",
            ReturnDescription = "Return value of the last expression",
            ReturnDescriptionDe = "Rückgabewert des letzten Ausdrucks", 
            InitFunction = typeof(FunctionForeach))]
        object ForEach(
            IAppContext env,
            [ArgInfo("enumerable", "A list of objects to iterate over", "Eine Liste mit Elementen über die iteriert wird.")] IEnumerable enm,
            [ArgInfo("expression", "Expression to execute on each element", "Schleifenausdruck, der für jedes Element der Liste ausgeführt wird.")] 
            [LambdaArgumentDefinition("BaseApiDefinition_ForEachPlaceHolder")] object forTree 
            );
        #endregion

        #region Where Bricks

        /// <summary>
        /// Generic over T: the predicate is Func&lt;T, bool&gt; and the result IList&lt;T&gt;. The
        /// element type therefore flows from the input to the result, and WhereGenericHelper is set
        /// as TypeChecker.
        /// </summary>
        [ApiFunction(DisplayName = "Where", Description = "'Where' function",
            DescriptionDe = "Filtert Elemente einer Liste anhand einer Filterbedingung.",
            ReturnDescription = "List of elements fulfilling the where-condition", 
            ReturnDescriptionDe = "Liste mit Elementen, für die der Where-Ausdruck True ergibt.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All, TypeChecker = typeof(WhereGenericHelper))]
        IList<T> GenericWhere<T>(
            IAppContext env,
            [ArgInfo("enumerable", "A list of objects to replace", "Eingangsliste, die gefiltert werden soll.")] IEnumerable<T> enm,
            [ArgInfo("predicate", "Where-condition wich is evaluated for each element", "Filterausdruck, der für jedes Listenelement ausgeführt wird und True ergibt, falls das Element in die Ergebnisliste aufgenommen werden soll.")] 
            [LambdaArgumentDefinition("BaseApiDefinition_WherePlaceHolder")] Func<T, bool> whereTree
            );
        #endregion


        #region AggregateList Bricks

        /// <summary>
        /// The first LambdaArgumentDefinition, LastStep, has no index, and CurrentStep has index 1.
        /// This matches Func&lt;K, T, K&gt;, whose first argument is the previous K and whose
        /// second is the current T element. initialSeed supplies the first K.
        /// </summary>
        [ApiFunction(DisplayName = "AggregateList", Description = "'Aggregate' function",
            DescriptionDe = "Iteriert über eine Liste und stellt pro Schritt das aktuelle Element und das Ergebnis des letzten Schritts bereit.",
            ReturnDescription = "Result of the last iteration over the list-elements",
            ReturnDescriptionDe = "Ergebnis des letzten Iterationschritts.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        K AggregateList<T, K>(IAppContext env, [ArgInfo("enumerable", "A list of objects to iterate over", "Eingangsliste mit Elementen, die verarbeitet werden.")] IList<T> enm,
            [ArgInfo("expression", "Expression to execute on each element", "Schleifenausdruck, der für jedes Listenelement und ein aus einem vorhergehenden Schritt stammendes Element ausgeführt wird und ein geändertes Element zurückgibt. Dieses Object wird dann im nächsten Schritt zur Verfügung gestellt.", IsOptional = false)]
            [LambdaArgumentDefinition("BaseApiDefinition_AggregateLastStepPlaceHolder")]
            [LambdaArgumentDefinition("BaseApiDefinition_AggregateCurrentStepPlaceHolder", 1)]
            Func<K, T, K> aggregationFunction, 
        [ArgInfo("initialSeed", "intitial value for the first iterationstep", "Anfangswert für den ersten Schritt", IsOptional = false)] K initialSeed);

        #endregion


        /// <summary>
        /// Both list parameters carry the ArgInfo name "enumerable", so a comes first and b second
        /// only by C# position.
        /// </summary>
        [ApiFunction(DisplayName = "ListConcat", Description = "'Concat' function",
            DescriptionDe = "Nimmt zwei Listen und hängt die zweite an die erste an.",
            ReturnDescription = "The first List, now containing the elements of both lists",
            ReturnDescriptionDe = "Die erste Liste, nun mit den Elementen beider Listen",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> TypedCollectionJoin<T>(IAppContext env, [ArgInfo("enumerable", "A first list of objects", "Erste Eingangsliste mit Elementen.")] IList<T> a, [ArgInfo("enumerable", "A second list of objects", "Zweite Eingangsliste mit Elementen.")] IList<T> b);

        /// <summary>
        /// The search item is typed T, the list's element type, and is marked not optional.
        /// </summary>
        [ApiFunction(DisplayName = "ListIndexOf", Description = "'IndexOf' function",
            DescriptionDe = "'IndexOf' Funktion",
            ReturnDescription = "The index of the given element in the list, -1 if not found.",
            ReturnDescriptionDe = "Der Index des gegebenen Elements in der Liste, -1 falls nicht vorhanden.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        int TypedCollectionIndexOf<T>(IAppContext env, [ArgInfo("enumerable", "A  list of objects", "Eingangsliste mit Elementen.")] IList<T> enm, [ArgInfo("object", "the object to get the index of", "Objekt dessen Index in der Liste ermittelt werden soll.", IsOptional = false)] T obj);

        #region MakeDictionary

        /// <summary>
        /// Three type parameters: E for elements, K for keys from keyMaker and V for values from
        /// valueMaker. A Dictionary&lt;K, V&gt; holds at most one entry per key, so keyMaker
        /// results decide how many entries can exist.
        /// </summary>
        [ApiFunction(DisplayName = "ToDictionary", Description = "",
            DescriptionDe = "Erstellt ein gefülltes Dictionary basierend auf den Elementen der übergebenen Liste",
            ReturnDescription = "",
            ReturnDescriptionDe = "Neues Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<K, V> ToDictionary<E, K, V>(
            IAppContext env,
            [ArgInfo("enumerable", "A list of objects to iterate over", "Eingangsliste mit Elementen, die verarbeitet werden.", IsOptional = false)]
            IList<E> enumerable,
            [ArgInfo("keyMaker", "", "Schleifenausdruck, der für jedes Listenelement und ein aus einem vorhergehenden Schritt stammendes Element ausgeführt wird und ein geändertes Element zurückgibt. Dieses Object wird dann im Dictionary als Key verwendet.", IsOptional = false)]
                [LambdaArgumentDefinition("BaseApiDefinition_ToDictionaryKeyPlaceHolder")]
            Func<E, K> keyMaker, 
            [ArgInfo("valueMaker", "", "Schleifenausdruck, der für jedes Listenelement und ein aus einem vorhergehenden Schritt stammendes Element ausgeführt wird und ein geändertes Element zurückgibt. Dieses Object wird dann im Dictionary als Value verwendet.", IsOptional = false)]
                [LambdaArgumentDefinition("BaseApiDefinition_ToDictionaryValuePlaceHolder")]
            Func<E, V> valueMaker
            );

        /// <summary>
        /// Call by key maker for each iteration of the ToDictionary brick.
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ToDictionary\nPlaceHolder\nKey", Description = "", DescriptionDe = "Element aus der Liste zur Umwandlung in einen Dictionary-Key.",
            InitFunction = typeof(FunctionLambdaPlaceHolder),
            ReturnDescription = "", ReturnDescriptionDe = "Element aus der an ToDictionary übergebenen Liste.")]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Control = BrickUiControl.CmdPlaceHolder, Side = WebExecutionSide.Both, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object ToDictionaryKeyPlaceHolder(IAppContext env);

        /// <summary>
        /// Call by value maker for each iteration of the ToDictionary brick.
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ToDictionary\nPlaceHolder\nValue", Description = "", DescriptionDe = "Element aus der Liste zur Umwandlung in einen Dictionary-Value.",
            InitFunction = typeof(FunctionLambdaPlaceHolder),
            ReturnDescription = "", ReturnDescriptionDe = "Element aus der an ToDictionary übergebenen Liste.")]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Control = BrickUiControl.CmdPlaceHolder, Side = WebExecutionSide.Both, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object ToDictionaryValuePlaceHolder(IAppContext env);

        #endregion

        #region UnitedDictionaryBricks
        /// <summary>
        /// Keys are string and values object, and pairs is a params array. ExecutionArgument yields
        /// KeyValuePair&lt;string, object&gt;, so its output fits here as well as into the
        /// ExecuteRule argument lists.
        /// </summary>
        [ApiFunction(DisplayName = "KeyValuePairsToDictionary",
            Description = "Creates a dictionary based on key-value pairs. Keys have to be unique.",
            DescriptionDe = "Erstellt ein Dictionary basierend auf Schlüssel-Wert-Paaren. Jeder Schlüssel darf nur einmal vorkommen.",
            ReturnDescription = "The dictionary",
            ReturnDescriptionDe = "Das Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<string, object> KeyValuePairsToDictionary(IAppContext env, [ArgInfo("pairs", "Key-Value pairs", "Schlüssel-Wert Paare")] params KeyValuePair<string, object>[] pairs);

        /// <summary>
        /// dicts is a params array of Dictionary&lt;K, V&gt;, so all inputs must share one key and
        /// one value type.
        /// </summary>
        [ApiFunction(DisplayName = "MergeDictionaries",
            Description = "Merges dictionaries. Keys have to be unique.",
            DescriptionDe = "Führt Dictionary-Objekte zusammen.",
            ReturnDescription = "The merged dictionary",
            ReturnDescriptionDe = "Das zusammengeführte Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<K, V> MergeDictionaries<K, V>(IAppContext env, 
            [ArgInfo("dictionary", "", "Dictionary-Objekte, die zusammengeführt werden sollen", IsOptional = false)] params Dictionary<K, V>[] dicts);
        #endregion

        #region MakeDictionary

        /// <summary>
        /// Supplies an empty dictionary of the given key and value types.
        /// </summary>
        [ApiFunction(DisplayName = "EmptyDictionary", Description = "",
            DescriptionDe = "Erstellt ein leeres Dictionary basierend auf den eingestellten Typen.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Ein leeres Dictionary",
            IsCustomLiteral = true,
            InitFunction = typeof(FunctionCustomLiteral))]
        object EmptyDictionary(IAppContext env,
            string keyTypeString,
            string valueTypeString);


        /// <summary>
        /// Returns the dictionary it was given, typed Dictionary&lt;K, V&gt;, so a further
        /// DictionarySetValue or DictionaryGetValue can be chained onto the output.
        /// </summary>
        [ApiFunction(DisplayName = "DictionarySetValue", Description = "",
            DescriptionDe = "Setter-Funktion für das gegebene Dictionary.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Das veränderte Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<K, V> DictionarySetValue<K, V>(IAppContext env,
            [ArgInfo("dictionary", "", "Dictionary in dem ein Value zu einem Key gesetzt werden soll.", IsOptional = false)] Dictionary<K, V> dict,
            [ArgInfo("key", "", "Key unter dem der gegebenen Value gesetzt werden soll.", IsOptional = false)] K key,
            [ArgInfo("value", "", "Value zu dem gegebenen Key.", IsOptional = false)] V value);

        /// <summary>
        /// The return type is V. When V is a value type such as int, the result cannot be null,
        /// whatever the texts say about a missing key.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryGetValue", Description = "",
            DescriptionDe = "Getter-Funktion für das gegebene Dictionary, gibt null zurück falls Key nicht vorhanden.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Der Value zum gegebene Key falls gefunden, sonst null.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        V DictionaryGetValue<K, V>(IAppContext env,
            [ArgInfo("dictionary", "", "Dictionary in dem ein Value zu einem Key erfragt werden soll.", IsOptional = false)] Dictionary<K, V> dict,
            [ArgInfo("key", "", "Key zu dem der gegebenen Value erfragt werden soll.", IsOptional = false)] K key);

        /// <summary>
        /// Takes the same dictionary and key as DictionaryGetValue and returns bool. It can test
        /// for a key before a get.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryContainsKey", Description = "",
            DescriptionDe = "Prüft ob der gegebene Key im gegebenen Dictionary enthalten ist.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Gibt wahr zurück falls der Key vorhanden ist, sonst falsch.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        bool DictionaryContainsKey<K, V>(IAppContext env,
            [ArgInfo("dictionary", "", "Dictionary in dem die Existenz eines Key erfragt werden soll.", IsOptional = false)] Dictionary<K, V> dict,
            [ArgInfo("key", "", "Key dessen Existenz erfragt werden soll.", IsOptional = false)] K key);

        /// <summary>
        /// Returns the dictionary typed Dictionary&lt;K, V&gt;, so the result can be passed
        /// straight on to the other dictionary bricks.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryRemoveKey", Description = "",
            DescriptionDe = "Entfernt einen Key und den zugehörigen Wert aus dem gegebenen Dictionary.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Das veränderte Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<K, V> DictionaryRemoveKey<K, V>(IAppContext env,
            [ArgInfo("dictionary", "", "Dictionary aus dem ein Key und dessen Value entfernt werden soll.", IsOptional = false)] Dictionary<K, V> dict,
            [ArgInfo("key", "", "Key der entfernt werden soll.", IsOptional = false)] K key);

        /// <summary>
        /// Takes only the dictionary and returns it as Dictionary&lt;K, V&gt;.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryClear", Description = "",
            DescriptionDe = "Entfernt alle Einträge aus dem gegebenen Dictionary.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Das veränderte Dictionary",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        Dictionary<K, V> DictionaryClear<K, V>(IAppContext env, [ArgInfo("dictionary", "", "Dictionary das geleert werden soll.", IsOptional = false)] Dictionary<K, V> dict);

        /// <summary>
        /// Returns IList&lt;K&gt; rather than the dictionary's key collection type. The keys can
        /// then feed list bricks such as ListGetMember or GenericWhere.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryKeys", Description = "",
            DescriptionDe = "Gibt die Sammlung der Schlüssel des gegebenen Dictionary zurück.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Die Sammlung der Schlüssel des gegebenen Dictionary.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        IList<K> DictionaryKeys<K, V>(IAppContext env, [ArgInfo("dictionary", "", "Dictionary dessen Schlüsselsammlung erfragt werden soll.", IsOptional = false)] Dictionary<K, V> dict);

        /// <summary>
        /// Returns IList&lt;V&gt;, the counterpart of DictionaryKeys, for use with the generic list
        /// bricks.
        /// </summary>
        [ApiFunction(DisplayName = "DictionaryValues", Description = "",
            DescriptionDe = "Gibt die Sammlung der Werte des gegebenen Dictionary zurück.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Die Sammlung der Werte des gegebenen Dictionary.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        IList<V> DictionaryValues<K, V>(IAppContext env, [ArgInfo("dictionary", "", "Dictionary dessen Wertesammlung erfragt werden soll.", IsOptional = false)] Dictionary<K, V> dict);

        #endregion


        #region MakeKeyValuePair

        /// <summary>
        /// Supplies a generic KeyValuePair based on the given key and value.
        /// </summary>
        [ApiFunction(DisplayName = "MakeGenericKeyValuePair", Description = "",
            DescriptionDe = "Erstellt ein generisches KeyValuePair basierend auf den eingegebenen Argumenten",
            ReturnDescription = "",
            ReturnDescriptionDe = "Ein generisches KeyValuePair",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        KeyValuePair<K, V> MakeGenericKeyValuePair<K, V>(IAppContext env,
            [ArgInfo("key", "", "Key des KeyValuePairs", IsOptional = false)] K key,
            [ArgInfo("value", "", "Value des KeyValuePairs", IsOptional = false)] V value);
        #endregion


        #region MakeTuple

        /// <summary>
        /// Supplies a basic tuple of the given types.
        /// <para>Up to 5 reference or custom types are supported by this method.</para>
        /// </summary>
        /// <typeparam name="A">Type of first value.</typeparam>
        /// <typeparam name="B">Type of second value.</typeparam>
        /// <typeparam name="C">Type of third value.</typeparam>
        /// <typeparam name="D">Type of fourth value.</typeparam>
        /// <typeparam name="E">Type of fifth value.</typeparam>
        /// <param name="env">The running API environment.</param>
        /// <param name="a">First item in tuple.</param>
        /// <param name="b">Second item in tuple.</param>
        /// <param name="c">Third item in tuple.</param>
        /// <param name="d">Fourth item in tuple.</param>
        /// <param name="e">Fifth item in tuple.</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "MakeTuple", Description = "",
            DescriptionDe = "Erstellt ein neues 5-Tupel basierend auf den eingestellten Typen.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Ein neues 5-Tupel",
            InitFunction = typeof(FunctionTuple))]
        CustomTuple<A, B, C, D, E> MakeTuple<A, B, C, D, E>(IAppContext env,
            [ArgInfo("value1", "", "Erster Wert im Tupel", IsOptional = true)] object a,
            [ArgInfo("value2", "", "Zweiter Wert im Tupel", IsOptional = true)] object b,
            [ArgInfo("value3", "", "Dritter Wert im Tupel", IsOptional = true)] object c,
            [ArgInfo("value4", "", "Vierter Wert im Tupel", IsOptional = true)] object d,
            [ArgInfo("value5", "", "Fünfter Wert im Tupel", IsOptional = true)] object e);

        /// <summary>
        /// Returns the value of a Tuple at the selected position.
        /// <para>Supported for up to 5 reference or custom types.</para>
        /// </summary>
        /// <typeparam name="A">Type of first tuple entry.</typeparam>
        /// <typeparam name="B">Type of second tuple entry.</typeparam>
        /// <typeparam name="C">Type of third tuple entry.</typeparam>
        /// <typeparam name="D">Type of fourth tuple entry.</typeparam>
        /// <typeparam name="E">Type of fifth tuple entry.</typeparam>
        /// <param name="env">Current running API environment.</param>
        /// <param name="tuple">Tuple to get value from.</param>
        /// <returns>The value from the given tuple on the selected position.</returns>
        [ApiFunction(DisplayName = "GetTupleValue", Description = "",
            DescriptionDe = "Gibt den Wert des Tupels an der angegebenen Stelle mit dem korrekten Typ zurück.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Der typisierte Wert an der angegebenen Stelle im Tupel.",
            InitFunction = typeof(FunctionTupleGetSet))]
        object GetTupleValue<A, B, C, D, E>(IAppContext env,
            [ArgInfo("tuple", "", "Tupel dessen Wert abgefragt werden soll.", IsOptional = false)] CustomTuple<A, B, C, D, E> tuple);

        /// <summary>
        /// Sets the value of a Tuple at the selected position.
        /// <para>Supported for up to 5 reference or custom types.</para>
        /// </summary>
        /// <typeparam name="A">Type of first tuple entry.</typeparam>
        /// <typeparam name="B">Type of second tuple entry.</typeparam>
        /// <typeparam name="C">Type of third tuple entry.</typeparam>
        /// <typeparam name="D">Type of fourth tuple entry.</typeparam>
        /// <typeparam name="E">Type of fifth tuple entry.</typeparam>
        /// <param name="env">Current running API environment.</param>
        /// <param name="tuple">Tuple to set value in.</param>
        /// <param name="value">Value to set into tuple.</param>
        /// <returns>The tuple with value set in it.</returns>
        [ApiFunction(DisplayName = "SetTupleValue", Description = "",
            DescriptionDe = "Setzt einen Wert in einem gegebenen Tupel.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Das gegebene Tupel mit dem gegebenen Wert an der eingestellten Stelle.",
            InitFunction = typeof(FunctionTupleGetSet))]
        object SetTupleValue<A, B, C, D, E>(IAppContext env,
            [ArgInfo("tuple", "", "Tupel dessen Wert gesetzt werden soll.", IsOptional = false)] CustomTuple<A, B, C, D, E> tuple,
            [ArgInfo("value", "", "Wert der gesetzt werden soll.", IsOptional = false)] object value);
        #endregion


        #region Loop Control Bricks

        /// <summary>
        /// Takes only the context and returns bool; no BrickDefinition is declared.
        /// </summary>
        [ApiFunction(DisplayName = "Break", Description = "Ends a current loop, mainly used with ForEach or While.",
            DescriptionDe = "Beendet die aktuelle Schleifenausführung vorzeitig.",
            ReturnDescription = "True, if successfull",
            ReturnDescriptionDe = "True, falls erfolgreich.")]
        bool Break(IAppContext env);

        /// <summary>
        /// Same shape as Break: context only, bool result.
        /// </summary>
        [ApiFunction(DisplayName = "Continue", Description = "Skips the current element",
            DescriptionDe = "Überspringt das setzen des aktuellen Feldwertes.",
            ReturnDescription = "True, if successfull",
            ReturnDescriptionDe = "True, falls erfolgreich.")]
        bool Continue(IAppContext env);

        /// <summary>
        /// Named by ForEach through "BaseApiDefinition_ForEachPlaceHolder". It uses the
        /// CmdPlaceHolder control, Side Both and is hidden from the category tree.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ForEach PlaceHolder", Description = "ForEach current placeholder",
            DescriptionDe = "ForEach aktueller Wert",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object ForEachPlaceHolder(IAppContext env);

        /// <summary>
        /// A placeholder with the same brick settings as ForEachPlaceHolder, returning object.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Select PlaceHolder", Description = "Select current placeholder",
            DescriptionDe = "Select aktueller Wert",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object SelectPlaceHolder(IAppContext env);

        /// <summary>
        /// Named by GenericWhere's predicate. It returns object although the predicate is typed
        /// Func&lt;T, bool&gt;.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Where PlaceHolder", Description = "Where current placeholder",
            DescriptionDe = "Where aktueller Wert",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object WherePlaceHolder(IAppContext env);

        /// <summary>
        /// Same placeholder settings, for the current item of a distinct operation, with
        /// FunctionLambdaPlaceHolder.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Distinct PlaceHolder", Description = "Distinct current item",
            DescriptionDe = "Distinct aktueller Wert",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object DistinctPlaceHolder(IAppContext env);

        /// <summary>
        /// Bound to index 1 of AggregateList's lambda, the second Func argument of type T.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Aggregate PlaceHolder - Current", Description = "Current item of the iteration",
            DescriptionDe = "Aktuelles Element der Iteration",
            InitFunction = typeof(FunctionLambdaPlaceHolder),
            ReturnDescription = "Current item of the iteration",
            ReturnDescriptionDe = "Aktuelles Element der Iteration")]
        object AggregateCurrentStepPlaceHolder(IAppContext env);

        /// <summary>
        /// Bound to the unindexed first lambda argument of AggregateList, the previous result of
        /// type K.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Aggregate PlaceHolder - Last", Description = "Result of the last iterationstep",
            DescriptionDe = "Resultat des letzten Iterationsschritts",
            InitFunction = typeof(FunctionLambdaPlaceHolder),
            ReturnDescription = "Result of the last iterationstep",
            ReturnDescriptionDe = "Resultat des letzten Iterationsschritts")]
        object AggregateLastStepPlaceHolder(IAppContext env);

        /// <summary>
        /// Named by SpecialTryCatch's try block and by SpecialLet, both with HasParameter = false.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "PlaceHolder", Description = "placeholder for lambdafunction",
           DescriptionDe = "Lambdafunktion aktueller Wert",
           InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object LambdaPlaceHolder(IAppContext env);

        /// <summary>
        /// The only placeholder declaring a concrete return type, Exception. SpecialTryCatch names
        /// it for its catch block.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ExceptionPlaceHolder", Description = "placeholder for exception",
            DescriptionDe = "Exception aktueller Wert",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        Exception ExceptionPlaceHolder(IAppContext env);

        /// <summary>
        /// Unlike the other placeholders, it has Side None. It is the brick LetVariableSet expects
        /// as its localVar argument.
        /// </summary>
        [BrickDefinition(
            Side = WebExecutionSide.None,
            Control = BrickUiControl.CmdPlaceHolder,
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Let PlaceHolder", Description = "Let variable placeholder",
            DescriptionDe = "Let Variable",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object LetPlaceHolder(IAppContext env);

        #endregion

        #region Execution Bricks

        /// <summary>
        /// argumentName defaults to VFMAPI_ArgumentPicker from another module. The value comes back
        /// as object.
        /// </summary>
        [ApiFunction(DisplayName = "Argument", Description = "Returns the argument of a rule from the current context. The input is usually from the ArgumentPicker",
            DescriptionDe = "Liest ein benanntes Argument aus dem aktuellen Kontext der Regel",
            ReturnDescription = "Value of argument", ReturnDescriptionDe = "Wert des Arguments")]
        object Argument(IAppContext env,
            [ArgInfo("argumentName", "ID", "Argumentname", "VFMAPI_ArgumentPicker")]
            string argumentName);

        /// <summary>
        /// securityToken sits between the rule name and the params arguments, because C# requires
        /// the params array to be last.
        /// </summary>
        [ApiFunction(DisplayName = "ExecuteRuleWithSession",
            Description = "Executes another rule from the running rule with a different session (user)",
            DescriptionDe = "Führt eine Regel im Kontext der Benutzer-Sitzung mit dem angegebenen SecurityToken aus.",
            ReturnDescription = "Return value of rule",
            ReturnDescriptionDe = "Rückgabewert der Regel.")]
        object ExecuteRuleWithSession(IAppContext env,
            [ArgInfo("rulename", "Full name of rule", "Name der Regel, die ausgeführt werden soll.",
                 "BaseApiDefinition_GetSubScript")] 
            string ruleName,
             [ArgInfo("securityToken", "The securityToken to run the rule with", "securityToken, des Kontexts in dem die Regel ausgeführt werden soll.")] string securityToken,
            [ArgInfo("optionale ArgumentWert", "Zusätzliche Argumente für die Ausführung", "Argumente, die an die Regel übergeben werden sollen.", "BaseApiDefinition_ExecutionArgument",
                 IsOptional = true)]
                params KeyValuePair<string, object>[] arguments);

        /// <summary>
        /// The arguments are a params array of KeyValuePair&lt;string, object&gt;, each defaulting
        /// to the ExecutionArgument brick. With no arguments the array is empty.
        /// </summary>
        [ApiFunction(DisplayName = "ExecuteRule", Description = "Executes another rule",
            DescriptionDe = "Führt eine Regel aus.", 
            ReturnDescription = "Return value of executed rule", 
            ReturnDescriptionDe = "Rückgabewert der ausgeführten Regel")]
        object ExecuteRule(IAppContext env,
            [ArgInfo("rulename", "Full name of rule", "Regelname mit vollständigem Aufrufpfad", "BaseApiDefinition_GetSubScript")]
            string ruleName,
            [ArgInfo("namedargument", "Optional named argument of rule", "Optionales benanntes Argument, das an die Regel übergeben wird", "BaseApiDefinition_ExecutionArgument",
                IsOptional = true)]
                params KeyValuePair<string, object>[] arguments);

        /// <summary>
        /// Same parameter layout and default bricks as ExecuteRule; only the method and display
        /// names differ.
        /// </summary>
        [ApiFunction(DisplayName = "ExecuteCallbackRule",
            Description = "Ruft eine Regel aus einer anderen auf, dieser zuvor als String reingereicht wurde",
            DescriptionDe = "Führt eine andere Regel aus.",
            ReturnDescription = "Returnvalue of executed rule.",
            ReturnDescriptionDe = "Rückgabewert der ausgeführten Regel.")]
        object ExecuteCallbackRule(IAppContext env,
            [ArgInfo("rulename", "Full name of rule", "Regelname mit vollständigem Aufrufpfad", "BaseApiDefinition_GetSubScript")]
            string ruleName,
            [ArgInfo("OptionalArgument", "Zusätzliche Argumente für die Ausführung", "Argumente, das an die Regel übergeben wird",
                 "BaseApiDefinition_ExecutionArgument",
                 IsOptional = true)]
                params KeyValuePair<string, object>[] arguments
        );

        #region Async

        /// <summary>
        /// Takes a RuleWaitHandle, which has no ArgInfo, and sets no ContextUse.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Async" })]
        [ApiFunction(DisplayName = "IsFinished", Description = "Checks if the given waithandle is already finished",
            DescriptionDe = "Prüft ob das WaitHandle bereits fertig ist",
            ReturnDescription = "True if the wait handle is finished",
            ReturnDescriptionDe = "Rückgabewert der ausgeführten Regel")]
        bool IsFinished(IAppContext env,
        RuleWaitHandle handle);

        /// <summary>
        /// timeOut is an optional int in milliseconds, so 1000 means one second.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Async" })]
        [ApiFunction(DisplayName = "WaitFor", Description = "Waits till the given wait handle is finished",
            DescriptionDe = "Wartet bis das WaitHandle ausgeführt ist",
            ReturnDescription = "True when the handle is finished",
            ReturnDescriptionDe = "True falls das WaitHandle fertig ist")]
        bool WaitFor(
            IAppContext env,
            RuleWaitHandle handle,
            [ArgInfo("timeout", "Timeout in ms", "Timeout in ms", IsOptional = true)] 
            int timeOut
        );

        /// <summary>
        /// Takes the same RuleWaitHandle as IsFinished and WaitFor and returns object.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Async" })]
        [ApiFunction(DisplayName = "Result", Description = "Returns the result of the finished rule",
           DescriptionDe = "Gibt das Ergebnis der asynchronen Regel zurück, falls diese fertig ist",
            ReturnDescription = "True when the handle is finished",
            ReturnDescriptionDe = "True falls das WaitHandle fertig ist")]
        object AsyncResult(
            IAppContext env,
            RuleWaitHandle handle);

        #endregion

        #region Serverrules

        /// <summary>
        /// Declared Side Client and hidden; its rule name and arguments are shaped like
        /// ExecuteRule.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Categories = new[] { "Coding.Structures" }, Side = WebExecutionSide.Client, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "ExecuteRuleOnServer",
            Description = "Executes another rule on server",
            DescriptionDe = "Führt eine Regel auf dem Server aus",
            ReturnDescription = "Return value of executed rule",
            ReturnDescriptionDe = "Rückgabewert der ausgeführten Regel")]
        object ExecuteRuleOnServer(IAppContext env,
             [ArgInfo("rulename", "Full name of rule", "Regelname mit vollständigem Aufrufpfad",
                 "BaseApiDefinition_GetSubScript")] string ruleName,
             [ArgInfo("optionale ArgumentWert", "Optional arguments", "Optionale Argumente, die an die Regel übergeben werden",
                 "BaseApiDefinition_ExecutionArgument",
                 IsOptional = true)]
                params KeyValuePair<string, object>[] arguments);

        /// <summary>
        /// Returns bool, not a RuleWaitHandle, so its output cannot be passed to IsFinished,
        /// WaitFor or AsyncResult.
        /// </summary>
        [ApiFunction(DisplayName = "ExecuteRuleOnServerAsync",
            Description = "Executes a rule on the server but returns before execution is finished",
            DescriptionDe = "Führt eine Regel auf dem Server aus, kehrt aber zurück, bevor die Regel beendet ist",
            ReturnDescription = "true if rule would be executable, false else",
            ReturnDescriptionDe = "true, wenn die Regel ausführbar wäre, fals wenn nicht")]
        [BrickDefinition(Scope = BrickScope.Gui, Categories = new[] { "Coding.Structures" }, Side = WebExecutionSide.None, IsVisibleInCategoryTree = false)]
        bool ExecuteRuleOnServerAsync(IAppContext env,
            [ArgInfo("rulename", "Full name of rule", "Regelname mit vollständigem Aufrufpfad",
                "BaseApiDefinition_GetSubScript")] string ruleName,
            [ArgInfo("optionale ArgumentWert", "Optional arguments", "Optionale Argumente, die an die Regel übergeben werden",
                "BaseApiDefinition_ExecutionArgument",
                IsOptional = true)]
        params KeyValuePair<string, object>[] arguments);

        #endregion


        #region Internal Use

        /// <summary>
        /// The rule name defaults to VFMAPI_SubRulePicker rather than GetSubScript, because the
        /// name is given relative to the running rule.
        /// </summary>
        [ApiFunction(DisplayName = "ExecuteSubRule", Description = "Executes another rule from the running rule with it's path relative to the running rule's",
            DescriptionDe = "Führt eine Regel aus, die im selben Ordner liegt", ReturnDescription = "Return value of executed rule", ReturnDescriptionDe = "Rückgabewert der ausgeführten Regel")]
        object ExecuteSubRule(IAppContext env,
            [ArgInfo("rulename", "Relative name of rule", "Regelname im selben Ordner", "VFMAPI_SubRulePicker")
            ] string ruleName,
            [ArgInfo("optionales ArgumentWert", "Optional arguments", "Optionale Argumente, die an die Regel übergeben werden", "BaseApiDefinition_ExecutionArgument",
                 IsOptional = true)]
                params KeyValuePair<string, object>[] arguments);
        #endregion

        /// <summary>
        /// argumentName defaults to a String literal brick, and the value is object. Its result
        /// type matches the params arrays of the rule-execution bricks.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ExecutionArgument", Description = "Creates an argument for rule",
            DescriptionDe = "Erstellt ein benanntes Argument für die Übergabe an einen Regelaufruf",
            ReturnDescription = "Execution argument ", ReturnDescriptionDe = "Argument zur Übergabe an einen Regelaufruf")]
        KeyValuePair<string, object> ExecutionArgument(IAppContext env,
            [ArgInfo("Name", "Name of argument", "Der Name des benannten Arguments", "BaseApiDefinition_LiteralString")] string argumentName,
            [ArgInfo("Wert", "Value of argument", "Der Wert des Arguments")] object argumentInstance);

        #endregion

        #region New Bricks

        /// <summary>
        /// Takes the id as a plain string without ArgInfo and is declared with Side None.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.None, Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "RuleExists",
            Description = "Determines if a rule of the given id exists or not",
            DescriptionDe =
                "Ermittelt ob es zu einer gegebenen Id eine Regel gibt oder nicht",
            ReturnDescription = "return value",
            ReturnDescriptionDe = "")]
        bool RuleExists(IAppContext env, string id);

        #region Switch Bricks

        /// <summary>
        /// elseOutput is placed before switchCases because a params array must come last. The
        /// optional else is therefore positional and sits between value and the cases.
        /// </summary>
        [ApiFunction(DisplayName = "Switch", Description = "Compares a value with multiple case conditions and executes the corresponding expression",
            DescriptionDe = "Vergleicht einen Entscheidungswert mit mehreren Vergleichswerten und führt einen dem passenden Vergleichswert zugeordneten Ausdruck aus",
            ReturnDescription = "Return value of last executed expression",
            ReturnDescriptionDe = "Rückgabewert des zuletzt ausgeführten Ausdrucks",
            InitFunction = typeof(FunctionSwitch))]
        object SpecialSwitch(IAppContext env, [ArgInfo("value", "The value which is checked against the conditionExpression", "Entscheidungswert, der mit den Vergleichswerten verglichen wird")] object value,
            [ArgInfo("elseExpression", "The expression executed if none of the conditions are met", "Alternativer Ausdruck, der ausgeführt wird falls kein Vergleichswert zutrifft", IsOptional = true)] object elseOutput,
            [ArgInfo("switchCases", "The different case conditions", "Verschiedene Vergleichswerte")] params object[] switchCases);


        /// <summary>
        /// A hidden meta function with InternName "Regionize" and Side Both. It takes one object
        /// and returns object.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Categories = new[] { "Coding.Structures" }, Side = WebExecutionSide.Both, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Region", Description = "", InternName = "Regionize", IsMetaFunction = true)]
        object SpecialRegion(IAppContext env, [ArgInfo("value", "", "")] object value);

        /// <summary>
        /// A meta function with InternName "Plug" and FunctionPlug. It takes only the context and
        /// has no BrickDefinition.
        /// </summary>
        [ApiFunction(DisplayName = "Plug", Description = "", InternName = "Plug", InitFunction = typeof(FunctionPlug), IsMetaFunction = true)]
        object SpecialPlug(IAppContext env);
        #endregion



        /// <summary>
        /// Declared Side Client. The optional o is the value to return when no base rule exists.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Categories = new[] { "Coding.Structures" }, Side = WebExecutionSide.Client)]
        [ApiFunction(DisplayName = "Base",
            Description = "Calls the overridden base script",
            DescriptionDe = "Führt die Basis-Regel zur aktuellen Regel aus",
            ReturnDescription = "Return value of base rule",
            ReturnDescriptionDe = "Rückgabewert der Basis-Regel")]
        object CallBaseScript(IAppContext env, [ArgInfo("return",
                "Value to return, if no base rule exists", "Rückgabewert, falls keine Basis-Regel existiert",
                IsOptional = true)]
            object o);

        /// <summary>
        /// Takes only the context and returns object; it is declared Side Client under
        /// "Coding.Structures".
        /// </summary>
        [ApiFunction(DisplayName = "SkipPackageRules",
            Description = "Stops the subsequent calls of Packages the current Package depends upon",
            DescriptionDe = "Verhindert den Aufruf von überladenen Regeln aus übergeordneten Paketen",
            ReturnDescription = "Null",
            ReturnDescriptionDe = "Null")]
        [BrickDefinition(Scope = BrickScope.Gui, Categories = new[] { "Coding.Structures" }, Side = WebExecutionSide.Client)]
        object StopDependencyProgression(IAppContext env);

        /// <summary>
        /// A params object array run by FunctionSequence. Zero expressions is a legal call at the
        /// signature level.
        /// </summary>
        [ApiFunction(
            DisplayName = "Sequence", Description = "Executes a sequence of bricks",
            DescriptionDe = "Führt mehrere Ausdrücke der Reihe nach aus",
            ReturnDescription = "Return value of last executed expression",
            ReturnDescriptionDe = "Rückgabewert des zuletzt ausgeführten Ausdrucks",
            InitFunction = typeof(FunctionSequence))]
        object Sequence(IAppContext env, [ArgInfo("expression", "Expression to execute", "Ausdruck zum Ausführen")] params object[] expressions);


        #region Typed-Collections
        /// <summary>
        /// firstmember is separate from the params array, so at least one element must be given.
        /// The result is a non-generic IList built by FunctionTypedCollection.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "List", Description = "Creates a typed collection",
            DescriptionDe = "Erstellt eine typisierte Liste mit den angegebenen Elementen.",
            ReturnDescription = "Newly created list.",
            ReturnDescriptionDe = "Neu erstellte Liste.",
            InitFunction = typeof(FunctionTypedCollection))]
        IList TypedCollection(IAppContext env,
            [ArgInfo("member", "member of collection", "Element, das in die Liste aufgenommen werden soll.")] object firstmember,
            [ArgInfo("member", "member of collection", "Element, das in die Liste aufgenommen werden soll.")] params object[] memberCollection
        );

        /// <summary>
        /// A custom literal whose element type arrives as the typename string. It returns a
        /// non-generic IList.
        /// </summary>
        [ApiFunction(DisplayName = "EmptyList", Description = "Creates an empty typed collection",
            DescriptionDe = "Erstellt eine leere typisierte Liste.",
            ReturnDescription = "Newly created list.",
            ReturnDescriptionDe = "Neu erstellte Liste.",
            IsCustomLiteral = true,
            InitFunction = typeof(FunctionCustomLiteral))]
        IList EmptyTypedCollection(IAppContext env, string typename);

        /// <summary>
        /// Works on a non-generic IList with TypedCollectionInsertHelper as TypeChecker and is
        /// hidden. It shares its German description with GenericTypedCollectionInsert, which uses
        /// IList&lt;T&gt;.
        /// </summary>
        [ApiFunction(DisplayName = "ListInsertOld", Description = "",
           DescriptionDe = "Fügt das angegebene Element an der angegebenen Indexposition zur angegebenen typisierten Liste hinzu.",
           ReturnDescription = "List with added member.",
           ReturnDescriptionDe = "Neue Liste mit dem hinzugefügten Element.",
           InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionInsertHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionInsert(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList memberCollection,
        [ArgInfo("index", "index", "Indexposition an der das Element in die Liste eingefügt wird.", IsOptional = true)] int index,
        [ArgInfo("NewMember", "item to insert", "Element, das zur Liste hinzugefügt werden soll.")] object newMember);

        /// <summary>
        /// index is optional. The list is a non-generic IList checked by
        /// TypedCollectionRemoveHelper.
        /// </summary>
        [ApiFunction(DisplayName = "ListRemoveOld", Description = "",
            DescriptionDe = "Löscht das Element an der angegebenen Index-Position aus der angegebenen typisierten Liste.",
            ReturnDescription = "List with deleted element.",
            ReturnDescriptionDe = "Neue Liste ohne das gelöschte Element.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionRemoveHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionRemoveAt(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der ein Element entfernt werden soll.")] IList memberCollection,
            [ArgInfo("index", "index", "Indexposition des zu entfernenden Elements.", IsOptional = true)] int index);

        /// <summary>
        /// Non-generic counterpart of GenericTypedCollectionAdd, checked by
        /// TypedCollectionAddHelper and hidden from the tree.
        /// </summary>
        [ApiFunction(DisplayName = "ListAddOld", Description = "",
            DescriptionDe = "Fügt das angegebene Element am Ende der angegebenen typisierten Liste hinzu.",
            ReturnDescription = "List with added member.",
            ReturnDescriptionDe = "Neue Liste mit dem hinzugefügten Element.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionAddHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionAdd(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList memberCollection,
            [ArgInfo("NewMember", "item to insert", "Element, das zur Liste hinzugefügt werden soll.")] object newMember);

        /// <summary>
        /// Takes only the list and returns object, with TypedCollectionClearHelper as TypeChecker.
        /// </summary>
        [ApiFunction(DisplayName = "ListClearOld", Description = "",
            DescriptionDe = "Leert die gegebene typisierte Liste.",
            ReturnDescription = "List with added member.",
            ReturnDescriptionDe = "Leere Liste des gegebenen Typs.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionClearHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionClear(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList memberCollection);
        
        /// <summary>
        /// text comes first and args is a params object array. A call with just a text passes an
        /// empty args array.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "Exit Rule", Description = "Exit rule",
            DescriptionDe = "Bricht die Ausführung der aktuellen Regel sofort ab und zeigt eine Fehlermeldung.",
            ReturnDescription = "No return value",
            ReturnDescriptionDe = "Kein Rückgabewert")]
        object ExitScript(IAppContext env, [ArgInfo("text", "reason for the exit (language ids are supported)", "Grund für den Abbruch")] string text,
            [ArgInfo("args", "list of arguments that will be displayed with the text", "Argumente, die mit dem Abbruchgrund angezeigt werden")] params object[] args);

        /// <summary>
        /// Non-generic get by index, checked by TypedCollectionGetHelper. It returns object, while
        /// GenericTypedCollectionGetMember returns T.
        /// </summary>
        [ApiFunction(DisplayName = "ListGetMemberOld", Description = "",
            DescriptionDe = "Erfragt das Element an der angegebenen Indexposition in der angegebenen typisierten Liste.",
            ReturnDescription = "Member of list if index in range, otherwise null.",
            ReturnDescriptionDe = "Listenelement an Position .",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionGetHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionGetMember(IAppContext env,  [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der das Element abgefragt werden soll.")] IList memberCollection,
            [ArgInfo("index", "index", "Indexposition an der das Element gesucht wird.")] int index);

        /// <summary>
        /// The value parameter has no ArgInfo, unlike the list and the index.
        /// TypedCollectionSetHelper checks it.
        /// </summary>
        [ApiFunction(DisplayName = "ListSetMemberOld", Description = "",
            DescriptionDe = "Erfragt das Element an der angegebenen Indexposition in der angegebenen typisierten Liste.",
            ReturnDescription = "Member of list if index in range, otherwise null.",
            ReturnDescriptionDe = "Listenelement an Position .",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionSetHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        object TypedCollectionSetMember(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der das Element abgefragt werden soll.")] IList memberCollection,
            [ArgInfo("index", "index", "Indexposition an der das Element gesucht wird.")] int index, object value);

        /// <summary>
        /// compareItem is object, so the TypeChecker TypedCollectionContainsHelper is what relates
        /// it to the list's element type.
        /// </summary>
        [ApiFunction(DisplayName = "ListContainsOld", Description = "",
            DescriptionDe = "Bestimmt, ob das gegebene Element in der Liste ist.",
            ReturnDescription = "",
            ReturnDescriptionDe = "True falls ein Element gefunden wird, ansonsten False",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionContainsHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        bool TypedCollectionContains(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, die auf das Element geprüft werden soll.")] IList memberCollection,
            [ArgInfo("item", "item to search", "Element, das in der Liste gesucht werden soll.")] object compareItem);

        /// <summary>
        /// The comparer is a Func&lt;object, bool&gt; bound to ContainsItemPlaceholder. Elements
        /// are therefore seen as object inside the lambda.
        /// </summary>
        [ApiFunction(DisplayName = "ListContainsUsingLambdafunctionOld", Description = "",
            DescriptionDe = "Bestimmt, ob das gegebene Element in der Liste ist, indem es die gegebene Lambdafunktion benutzt um die Elemente zu vergleichen.",
            ReturnDescription = "",
            ReturnDescriptionDe = "True falls ein Element gefunden wird, ansonsten False",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, TypeChecker = typeof(TypedCollectionContainsUsingLambdafunctionHelper), Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All, IsVisibleInCategoryTree = false)]
        bool TypedCollectionContainsUsingLambdafunction(IAppContext env,
            [ArgInfo("collection", "collection of items", "Typisierte Liste, die auf das Element geprüft werden soll.")]
            IList memberCollection,
            [ArgInfo("comparer", "comparefunction to identify the searched item", "Lambdafunktion zur Identifizierung des gesuchten Objects.")]
                [LambdaArgumentDefinition("BaseApiDefinition_ContainsItemPlaceholder")]
            Func<object, bool> comparer);

        /// <summary>
        /// The reference string "BaseApiDefinition_ContainsItemPlaceholder" matches this method's
        /// spelling with a lowercase "holder". Unlike the other placeholders, it is filed under
        /// "Coding.IO".
        /// </summary>
        [BrickDefinition(
            Control = BrickUiControl.CmdPlaceHolder,
            Side = WebExecutionSide.Both, 
            Categories = new[] { "Coding.IO" },
            IsVisibleInCategoryTree = false,
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ContainsItem", Description = "Current item placeholder",
            InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object ContainsItemPlaceholder(IAppContext env);

        /// <summary>
        /// The comparer is Func&lt;T, T, int&gt;. The First placeholder has no index and binds the
        /// first T, the Second has index 1 and binds the second. Both comparer and sortDescending
        /// are optional.
        /// </summary>
        [ApiFunction(DisplayName = "ListSort", Description = "",
            DescriptionDe = "Sortiert die gegbene Liste.",
            ReturnDescription = "",
            ReturnDescriptionDe = "Eine neue Liste die die Elemente der alten Liste sortiert enthält.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> TypedCollectionSort<T>(IAppContext env,
            [ArgInfo("collection", "collection of items", "Typisierte Liste, die sortiert werden soll.")] IList<T> memberCollection,
            [ArgInfo("sortDescending", "if set to true, the sorting will be done in descending order", "falls auf True gesetzt, wird die Anordnung in absteigender Reihenfolge sortiert", IsOptional = true)] bool sortDescending,
            [ArgInfo("comparer", "lambda-function to compare pairs of items, returns 0 for equal items, -1 for the second item being greater and 1 for the first being greater", "Lambda-Funktion um Paare von Elementen zu vergleichen, ergibt 0 für gleichwertige Elemente, -1 falls das zweite Element das größere ist und 1 falls das erste Element das größere ist.", IsOptional = true)] 
                [LambdaArgumentDefinition("BaseApiDefinition_TypedCollectionSortFirstElementPlaceHolder")]
                [LambdaArgumentDefinition("BaseApiDefinition_TypedCollectionSortSecondElementPlaceHolder", 1)]
                Func<T, T, int> comparer);

        /// <summary>
        /// Bound to the first argument of TypedCollectionSort's comparer, the unindexed
        /// LambdaArgumentDefinition.
        /// </summary>
        [BrickDefinition(Control = BrickUiControl.CmdPlaceHolder, Side = WebExecutionSide.Both, Categories = new[] { "Coding.Structures" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ListSort PlaceHolder - First", Description = "First item to compare", DescriptionDe = "Erstes Element des Paar-Vergleichs",
            InitFunction = typeof(FunctionLambdaPlaceHolder), ReturnDescription = "First item to compare", ReturnDescriptionDe = "Erstes Element des Paar-Vergleichs")]
        object TypedCollectionSortFirstElementPlaceHolder(IAppContext env);

        /// <summary>
        /// Bound to index 1 of TypedCollectionSort's comparer. Its attributes are in reverse order
        /// to the First placeholder, which has no effect in C#.
        /// </summary>
        [ApiFunction(DisplayName = "ListSort PlaceHolder - Second", Description = "Second item to compare", DescriptionDe = "Zweites Element des Paar-Vergleichs",
            InitFunction = typeof(FunctionLambdaPlaceHolder), ReturnDescription = "Second item to compare", ReturnDescriptionDe = "Zweites Element des Paar-Vergleichs")]
        [BrickDefinition(Control = BrickUiControl.CmdPlaceHolder, Side = WebExecutionSide.Both, Categories = new[] { "Coding.Structures" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        object TypedCollectionSortSecondElementPlaceHolder(IAppContext env);

        #endregion


        #region Let+++


        /// <summary>
        /// The localVar argument is expected to be a LetPlaceHolder. It uses
        /// FunctionPlaceHolderSetter and Side Both.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Both, Categories = new[] { "Coding.Structures" }, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "LetPlaceHolderSet", Description = "Set the value of a Let's placeholder",
            DescriptionDe = "Erlaubt das Ändern des Wertes eines Let Placeholders", ReturnDescription = "", ReturnDescriptionDe = "",
            InitFunction = typeof(FunctionPlaceHolderSetter))]
        object LetVariableSet(IAppContext env, [ArgInfo("Let-PlaceHoler", "A Let placeholder", "Ein von einem Let erzeugter Platzhalter")] object localVar,
            [ArgInfo("value", "the new value", "Der neue Wert für den Platzhalter")] object value);

        #endregion

        #region Code-Debugging

        /// <summary>
        /// Sets no Side or Scope. input is the connected brick's result and logString is a text
        /// written before the context values.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ContextLogger", Description = "Logs all Values in the context all SubContexts")]
        object ContextLogger(IAppContext env, [ArgInfo("input", "The next brick connected for its return value", "")] object input, [ArgInfo("logString", "Info text to set in the log-file before the context values", "")] string logString);

        #endregion

        #region More Flow Redirection

        /// <summary>
        /// Uses FunctionDisable; the single branch argument is object.
        /// </summary>
        [ApiFunction(DisplayName = "Disable", Description = "This brick stops the execution of its underlying subtree, serving as a way to 'remark' code",
            DescriptionDe = "Baustein zum Ein- oder Ausschalten eines Ausdrucks.",
            ReturnDescription = "Null", ReturnDescriptionDe = "Null",
            InitFunction = typeof(FunctionDisable))]
        object Disable(IAppContext env, [ArgInfo("disabledBranch", "Disabled expression", "Ausdruck, der ausgeschaltet werden soll")] 
            object branch);

        /// <summary>
        /// The target type is not a parameter. The brick is a meta function with InternName
        /// "ForcedCast" and FunctionForcedCast as its init type.
        /// </summary>
        [ApiFunction(DisplayName = "ForcedCast", Description = "Forcible casts a given object, will throw an exception if cast is not possible",
            DescriptionDe = "Wandelt ein object in den gegebenen Typ um wenn möglich, wirft eine Exception falls nicht.",
            ReturnDescription = "The given object now cast to the given type.",
            ReturnDescriptionDe = "Das gegebene Objekt in umgewandelt in den angegebenen Typ.",
            IsMetaFunction = true,
            InternName = "ForcedCast",
            InitFunction = typeof(FunctionForcedCast))]
        object SpecialForcedCast(IAppContext env, [ArgInfo("disabledBranch", "Disabled expression", "Ausdruck, der ausgeschaltet werden soll")]
            object branch);

        /// <summary>
        /// typeName is marked IsHiddenParameter, so the type comes from the brick's setup rather
        /// than a visible input. It uses FunctionCustomCall.
        /// </summary>
        [ApiFunction(DisplayName = "IsType", Description = "Tests wheter a given object is an instance of the selected type.",
            DescriptionDe = "Testet ob das gegebene Objekt eine Instanz von dem eingestellten Typ ist.",
            ReturnDescription = "True if the given object is an instance of the selected type, false if not",
            ReturnDescriptionDe = "True falls das gegebene Objekt eine Instanz von dem eingestellten Typ ist, andernfalls false",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionCustomCall))]
        bool IsType(IAppContext env,
            [ArgInfo("object", "object to type-test", "Objekt dessen Typ getestet werden soll")]
            object objectToType, [ArgInfo("type", "", "", IsHiddenParameter = true)] string typeName);

        /// <summary>
        /// Same hidden typeName and FunctionCustomCall as IsType; only the method name and texts
        /// differ.
        /// </summary>
        [ApiFunction(DisplayName = "IsAssignable", Description = "Tests wheter a given object is compatible with the selected type.",
            DescriptionDe = "Testet ob das gegebene Objekt mit dem eingestellten Typ kompatibel ist.",
            ReturnDescription = "True if the given object is compatible with the selected type, false if not",
            ReturnDescriptionDe = "True falls das gegebene Objekt mit dem eingestellten Typ kompatibel ist, andernfalls false",
            IsMetaFunction = true,
            InitFunction = typeof(FunctionCustomCall))]
        bool IsAssignable(IAppContext env, 
            [ArgInfo("object", "object to test for type-compatibility", "Objekt dessen Typ-Kompatibilität getestet werden soll")] object objectToType, [ArgInfo("type", "", "", IsHiddenParameter = true)] string typeName);
        #endregion

        #region ListInsert Bricks

        /// <summary>
        /// index is optional, newMember is typed T and the result is IList&lt;T&gt;, so the element
        /// type is kept through chained list bricks.
        /// </summary>
        [ApiFunction(DisplayName = "ListInsert", Description = "",
           DescriptionDe = "Fügt das angegebene Element an der angegebenen Indexposition zur angegebenen typisierten Liste hinzu.",
           ReturnDescription = "List with added member.",
           ReturnDescriptionDe = "Neue Liste mit dem hinzugefügten Element.",
           InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> GenericTypedCollectionInsert<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList<T> memberCollection,
        [ArgInfo("index", "index", "Indexposition an der das Element in die Liste eingefügt wird.", IsOptional = true)] int index,
        [ArgInfo("NewMember", "item to insert", "Element, das zur Liste hinzugefügt werden soll.")] T newMember);
        #endregion

        #region ListRemove Bricks

        /// <summary>
        /// Generic remove by index. It returns IList&lt;T&gt; and has an optional index like the
        /// non-generic version.
        /// </summary>
        [ApiFunction(DisplayName = "ListRemove", Description = "",
            DescriptionDe = "Löscht das Element an der angegebenen Index-Position aus der angegebenen typisierten Liste.",
            ReturnDescription = "List with deleted element.",
            ReturnDescriptionDe = "Neue Liste ohne das gelöschte Element.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> GenericTypedCollectionRemoveAt<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der ein Element entfernt werden soll.")] IList<T> memberCollection,
            [ArgInfo("index", "index", "Indexposition des zu entfernenden Elements.", IsOptional = true)] int index);
        #endregion

        #region ListAdd Bricks

        /// <summary>
        /// Appends a T and returns IList&lt;T&gt;. Unlike TypedCollectionAdd it needs no
        /// TypeChecker, since the generic signature carries the type.
        /// </summary>
        [ApiFunction(DisplayName = "ListAdd", Description = "",
            DescriptionDe = "Fügt das angegebene Element am Ende der angegebenen typisierten Liste hinzu.",
            ReturnDescription = "List with added member.",
            ReturnDescriptionDe = "Neue Liste mit dem hinzugefügten Element.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server,  Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> GenericTypedCollectionAdd<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList<T> memberCollection,
            [ArgInfo("NewMember", "item to insert", "Element, das zur Liste hinzugefügt werden soll.")] T newMember);
        #endregion

        #region ListClear Bricks

        /// <summary>
        /// Takes only the IList&lt;T&gt; and returns it with the same type parameter.
        /// </summary>
        [ApiFunction(DisplayName = "ListClear", Description = "",
            DescriptionDe = "Leert die gegebene typisierte Liste.",
            ReturnDescription = "List with added member.",
            ReturnDescriptionDe = "Leere Liste des gegebenen Typs.",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> GenericTypedCollectionClear<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, der das Element hinzugefügt werden soll.")] IList<T> memberCollection);
        #endregion

        #region ListGetMember Bricks

        /// <summary>
        /// Returns T directly. When T is a value type such as int, the result cannot be null.
        /// </summary>
        [ApiFunction(DisplayName = "ListGetMember", Description = "",
            DescriptionDe = "Erfragt das Element an der angegebenen Indexposition in der angegebenen typisierten Liste.",
            ReturnDescription = "Member of list if index in range, otherwise null.",
            ReturnDescriptionDe = "Listenelement an Position .",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server,  Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        T GenericTypedCollectionGetMember<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der das Element abgefragt werden soll.")] IList<T> memberCollection,
            [ArgInfo("index", "index", "Indexposition an der das Element gesucht wird.")] int index);
        #endregion

        #region ListSetMember Bricks

        /// <summary>
        /// value has no ArgInfo. The result is the list as IList&lt;T&gt;, not the stored element.
        /// </summary>
        [ApiFunction(DisplayName = "ListSetMember", Description = "",
            DescriptionDe = "Erfragt das Element an der angegebenen Indexposition in der angegebenen typisierten Liste.",
            ReturnDescription = "Member of list if index in range, otherwise null.",
            ReturnDescriptionDe = "Listenelement an Position .",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server,  Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        IList<T> GenericTypedCollectionSetMember<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, aus der das Element abgefragt werden soll.")] IList<T> memberCollection,
            [ArgInfo("index", "index", "Indexposition an der das Element gesucht wird.")] int index, T value);
        #endregion

        #region ListContains Bricks

        /// <summary>
        /// Collection first, then a T to look for: the reverse order to ContainsInt.
        /// </summary>
        [ApiFunction(DisplayName = "ListContains", Description = "",
            DescriptionDe = "Bestimmt, ob das gegebene Element in der Liste ist.",
            ReturnDescription = "",
            ReturnDescriptionDe = "True falls ein Element gefunden wird, ansonsten False",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server,  Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        bool GenericTypedCollectionContains<T>(IAppContext env, [ArgInfo("collection", "collection of items", "Typisierte Liste, die auf das Element geprüft werden soll.")] IList<T> memberCollection,
            [ArgInfo("item", "item to search", "Element, das in der Liste gesucht werden soll.")] T compareItem);
        #endregion

        #region ListContainsUsingLambdafunction Bricks

        /// <summary>
        /// The comparer is Func&lt;T, bool&gt; bound to the same ContainsItemPlaceholder as the
        /// non-generic version, so one placeholder serves both.
        /// </summary>
        [ApiFunction(DisplayName = "ListContainsUsingLambdafunction", Description = "",
            DescriptionDe = "Bestimmt, ob das gegebene Element in der Liste ist, indem es die gegebene Lambdafunktion benutzt um die Elemente zu vergleichen.",
            ReturnDescription = "",
            ReturnDescriptionDe = "True falls ein Element gefunden wird, ansonsten False",
            InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server,  Categories = new[] { "Coding.Lists" }, ContextUse = ContextUseFlag.All)]
        bool GenericTypedCollectionContainsUsingLambdafunction<T>(IAppContext env,
            [ArgInfo("collection", "collection of items", "Typisierte Liste, die auf das Element geprüft werden soll.")]
            IList<T> memberCollection,
            [ArgInfo("comparer", "comparefunction to identify the searched item", "Lambdafunktion zur Identifizierung des gesuchten Objects.")]
            [LambdaArgumentDefinition("BaseApiDefinition_ContainsItemPlaceholder")]
            Func<T, bool> comparer);
        #endregion

        #region Collection Helpers
        /// <summary>
        /// Returns a non-generic ArrayList and is hidden under "Coding.Collections". AddToArray,
        /// GetValueFromArray and RemoveFromArray take that ArrayList.
        /// </summary>
        [ApiFunction(DisplayName = "CreateArrayList", Description = "creates a modifable array",
            DescriptionDe = "Erstellt ein leeres Array", ReturnDescription = "Array", ReturnDescriptionDe = "Leeres Array")]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, Categories = new []{ "Coding.Collections" }, ContextUse = ContextUseFlag.All)]
        ArrayList CreateArrayList(IAppContext env);

        /// <summary>
        /// Returns the ArrayList type it took, so the result can chain into further array bricks.
        /// </summary>
        [ApiFunction(DisplayName = "AddToArray", Description = "adds value to the array",
            DescriptionDe = "Fügt dem Array ein Objekt als Element hinzu.", ReturnDescription = "Array", ReturnDescriptionDe = "Array")]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Collections" }, ContextUse = ContextUseFlag.All)]
        ArrayList AddToArray(IAppContext env, [ArgInfo("array", "Array", "Array, zu dem hinzugefügt werden soll")] ArrayList array, [ArgInfo("object", "Object to add", "Element das dem Array hinzugefügt werden soll")] object value);
        /// <summary>
        /// The index is an int and the result is object, since ArrayList elements are untyped.
        /// </summary>
        [ApiFunction(DisplayName = "GetValueFromArray", Description = "gets an element from the array",
            DescriptionDe = "Liest das Element mit dem angegebenen Index aus einem Array aus.", ReturnDescription = "Array", ReturnDescriptionDe = "Array")]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Collections" }, ContextUse = ContextUseFlag.All)]
        object GetValueFromArray(IAppContext env, [ArgInfo("array", "Array", "Array")] ArrayList array, [ArgInfo("index", "Index", "Index")] int index);
        /// <summary>
        /// Neither parameter has ArgInfo, unlike the other array bricks. It returns the ArrayList
        /// for chaining.
        /// </summary>
        [ApiFunction(DisplayName = "RemoveFromArray", Description = "removes a value from the array",
            DescriptionDe = "Entfernt das Element mit dem angegebenen Index aus dem Array.", ReturnDescription = "Array", ReturnDescriptionDe = "Array")]
        [BrickDefinition(Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Collections" }, ContextUse = ContextUseFlag.All)]
        ArrayList RemoveFromArray(IAppContext env, ArrayList array, int index);
        #endregion
        #endregion

        #region Special Bricks

        #region Start Bricks

        /// <summary>
        /// Marked not deleteable, without output, shown with the CmdStart control and listed under
        /// "Program". The input is the rule's entry value.
        /// </summary>
        [ApiFunction(DisplayName = "Start", Description = "Start function", IsMetaFunction = true,
            InitFunction = typeof(FunctionStart))]
        [BrickDefinition(IsDeleteable = false, HasOutput = false, Control = BrickUiControl.CmdStart, IsVisibleInCategoryTree = false, Categories = new[] { "Program" }, Side = WebExecutionSide.Both, ContextUse = ContextUseFlag.All)]
        object SpecialStart(IAppContext env,
            [ArgInfo("input", "Input", "")] object input);

        /// <summary>
        /// Uses the CmdArgumentPicker control and FunctionStartArgument, with Side Both and hidden
        /// from the tree.
        /// </summary>
        [BrickDefinition(Control = BrickUiControl.CmdArgumentPicker, 
            Side = WebExecutionSide.Both, 
            IsVisibleInCategoryTree = false,
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "StartArgumentPlaceholder", Description = "Start argument placeholder", InitFunction = typeof(FunctionStartArgument))]
        object StartArgumentPlaceHolder(IAppContext env);
        #endregion

        #region Typecast Bricks

        /// <summary>
        /// InternName equals the method name and the display texts are empty. Like the cast bricks
        /// that follow, it is hidden and server-side.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDateTimeToDouble", DisplayName = "", Description = "")]
        double CastDateTimeToDouble(IAppContext env, DateTime input);

        /// <summary>
        /// Reverse of CastDateTimeToDouble, with the same hidden, server-side settings.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToDateTime", DisplayName = "", Description = "")]
        DateTime CastDoubleToDateTime(IAppContext env, double input);

        /// <summary>
        /// Converting decimal to double can lose digits, since double holds about 15 to 17
        /// significant digits and decimal up to 28 or 29.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDecimalToDouble", DisplayName = "", Description = "")]
        double CastDecimalToDouble(IAppContext env, decimal input);

        /// <summary>
        /// The reverse of CastDecimalToDouble. A double beyond decimal's range of roughly 7.9e28
        /// cannot be represented as a decimal.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToDecimal", DisplayName = "", Description = "")]
        decimal CastDoubleToDecimal(IAppContext env, double input);

        /// <summary>
        /// Converts a double to bool; its companion CastBoolToDouble goes the other way.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToBool", DisplayName = "", Description = "")]
        bool CastDoubleToBool(IAppContext env, double input);

        /// <summary>
        /// The inverse of CastDoubleToBool, with the same empty texts and InternName equal to the
        /// method name.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastBoolToDouble", DisplayName = "", Description = "")]
        double CastBoolToDouble(IAppContext env, bool input);

        /// <summary>
        /// The display name and description are numbered text entries, unlike the empty texts on
        /// the neighbouring casts.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToString", DisplayName = "1275#Umwandlung Zahl zu String",
            Description = "1276#Wandelt eine Nummer in einen String um")]
        string CastDoubleToString(IAppContext env, double input);

        /// <summary>
        /// Visible under "Coding.Casts", unlike the hidden InternName casts. The input is a string.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "StringToInt", Description = "Returns the integer passed as a string or 0 if string does not represent an integer",
            DescriptionDe = "Wandelt einen String in eine Int-Zahl.",
            ReturnDescription = "Int or 0",
            ReturnDescriptionDe = "Integer-Zahl des Strings oder 0")]
        int ExplicitCastStringToInt(IAppContext env,
            [ArgInfo("input", "string to cast as integer", "String zum Umwandeln")]
            string input);

        /// <summary>
        /// Takes the input as object and an optional cultureInfo defaulting to null. Both ArgInfo
        /// entries are named "input", so only position separates them.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "StringToDoubleOld", Description = "Returns the double passed as a string or 0 if string does not represent an integer. Decimal sign is '.'",
            DescriptionDe = "Wandelt einen String in eine Double-Zahl.",
            ReturnDescription = "Double or 0.0",
            ReturnDescriptionDe = "Double-Zahl des Strings oder 0.0")]
        double ExplicitCastStringToDouble(IAppContext env,
            [ArgInfo("input", "string to cast as double.", "String zum Umwandeln")]
             object input, [ArgInfo("input", "string to set the language to use (de, en etc.)", "String zur Angabe der Sprache bei der Formatierung (de, en usw.)", IsOptional = true)] string cultureInfo = null);

        /// <summary>
        /// Same as the version above but with a string input; this one is visible in the category
        /// tree.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "StringToDouble", Description = "Returns the double passed as a string or 0 if string does not represent an integer. Decimal sign is '.'",
            DescriptionDe = "Wandelt einen String in eine Double-Zahl.",
            ReturnDescription = "Double or 0.0",
            ReturnDescriptionDe = "Double-Zahl des Strings oder 0.0")]
        double ExplicitCastStringToDoubleNew(IAppContext env,
        [ArgInfo("input", "string to cast as double.", "String zum Umwandeln")]
            string input, [ArgInfo("input", "string to set the language to use (de, en etc.)", "String zur Angabe der Sprache bei der Formatierung (de, en usw.)", IsOptional = true)] string cultureInfo = null);

        /// <summary>
        /// Double to int. A double outside -2147483648 to 2147483647 has no int representation.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DoubleToInt", Description = "Returns the integer passed as a double",
            DescriptionDe = "Wandelt eine Double-Zahl in eine Int-Zahl.",
            ReturnDescription = "Int",
            ReturnDescriptionDe = "Int-Zahl")]
        int ExplicitCastDoubleToInt(IAppContext env,
            [ArgInfo("input", "double to cast to integer", "Double zum Umwandeln")]
            double input);

        /// <summary>
        /// Decimal to int. Values beyond the int range cannot be represented.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DecimalToInt", Description = "Returns the integer passed as a decimal, possibly removing decimals without rounding",
            DescriptionDe = "Wandelt eine Decimal-Zahl in eine Int-Zahl.",
            ReturnDescription = "Int",
            ReturnDescriptionDe = "Int-Zahl")]
        int ExplicitCastDecimalToInt(IAppContext env,
            [ArgInfo("input", "decimal to cast to integer", "Decimal zum Umwandeln")]
            decimal input);

        /// <summary>
        /// Sets no Scope, unlike the other visible cast bricks, and uses InternName
        /// CastIntToString.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIntToString", DisplayName = "IntToString", Description = "1278#Wandelt einen String in eine Nummer um, falls möglich",
            DescriptionDe = "Wandelt eine Int-Zahl in einen String.",
            ReturnDescription = "String",
            ReturnDescriptionDe = "String")]
        string CastIntToString(IAppContext env,
            [ArgInfo("input", "Integer to cast to string", "Int-Zahl zum Umwandeln")]
            int input);

        /// <summary>
        /// Takes a long and is hidden. Its ArgInfo texts match CastIntToString.
        /// </summary>
        [ApiFunction(InternName = "CastLongToString", DisplayName = "LongToString", Description = "1278#Wandelt einen String in eine Nummer um, falls möglich",
            DescriptionDe = "Wandelt eine Int-Zahl in einen String.",
            ReturnDescription = "String",
            ReturnDescriptionDe = "String")]
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Casts" },
            ContextUse = ContextUseFlag.All)]
        string CastLongToString(IAppContext env,
            [ArgInfo("input", "Integer to cast to string", "Int-Zahl zum Umwandeln")]
            long input);

        /// <summary>
        /// Reverse of CastBoolToString; the input string has no ArgInfo.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastStringToBool", DisplayName = "Umwandlung String zu Bool",
            Description = "Wandelt einen String in eine Boolean um, falls möglich")]
        bool CastStringToBool(IAppContext env, string input);

        /// <summary>
        /// Bool to string with InternName CastBoolToString, hidden under "Coding.Misc".
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastBoolToString", DisplayName = "Umwandlung Bool zu String",
            Description = "Wandelt einen Boolean in eine String um, falls möglich")]
        string CastBoolToString(IAppContext env, bool input);

        /// <summary>
        /// Takes the Guid struct, so no null can be passed; visible under "Coding.Casts".
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "GuidToString", Description = "Converts a guid into a string",
            DescriptionDe = "Wandelt eine Guid in einen String um.",
            ReturnDescription = "The guid as string",
            ReturnDescriptionDe = "Der String der Guid")]
        string ExplicitCastGuidToString(IAppContext env,
            [ArgInfo("input", "guid to cast into string", "Guid zum Umwandeln")]
            Guid input);

        /// <summary>
        /// The reverse of GuidToString.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "StringToGuid", Description = "Returns the Guid passed as a string or Guid.Empty if string does not represent a Guid",
            DescriptionDe = "Wandelt einen String in eine Guid.",
            ReturnDescription = "Guid or empty",
            ReturnDescriptionDe = "Guid oder Empty")]
        Guid ExplicitCastStringToGuid(IAppContext env,
            [ArgInfo("input", "string to cast as Guid", "String zum Umwandeln")]
            string input);

        /// <summary>
        /// Bool to int; its counterpart is CastIntToBool.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastBoolToInt", DisplayName = "", Description = "")]
        int CastBoolToInt(IAppContext env, bool b);

        /// <summary>
        /// Int to bool, the inverse of CastBoolToInt.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIntToBool", DisplayName = "", Description = "")]
        bool CastIntToBool(IAppContext env, int i);

        /// <summary>
        /// Bool to long; its inverse is CastLongToBool.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastBoolToLong", DisplayName = "", Description = "")]
        long CastBoolToLong(IAppContext env, bool b);

        /// <summary>
        /// The inverse of CastBoolToLong.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastLongToBool", DisplayName = "", Description = "")]
        bool CastLongToBool(IAppContext env, long i);

        /// <summary>
        /// Returns a non-nullable DateTime, unlike CastObjectToNullableDateTime, which can return
        /// null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToDateTime", DisplayName = "", Description = "")]
        DateTime CastObjectToDateTime(IAppContext env, object o);

        /// <summary>
        /// The DateTime? result can hold null, where CastObjectToDateTime's result cannot.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableDateTime", DisplayName = "", Description = "")]
        DateTime? CastObjectToNullableDateTime(IAppContext env, object o);

        /// <summary>
        /// Narrows DateTime? to DateTime. A non-nullable DateTime cannot carry null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastNullableDateTimeToDateTime", DisplayName = "", Description = "")]
        DateTime CastNullableDateTimeToDateTime(IAppContext env, DateTime? o);

        /// <summary>
        /// Returns the Intervall struct directly; the nullable version follows.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToInterval", DisplayName = "", Description = "")]
        Intervall CastObjectToInterval(IAppContext env, object o);

        /// <summary>
        /// Returns Intervall?, which can hold null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableInterval", DisplayName = "", Description = "")]
        Intervall? CastObjectToNullableInterval(IAppContext env, object o);

        /// <summary>
        /// Object to SysError. The result type matches CastRuleExceptionToSysError.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToSysError", DisplayName = "", Description = "")]
        SysError CastObjectToSysError(IAppContext env, object o);

        /// <summary>
        /// Object to IList&lt;SysError&gt;, the type the cancel bricks accept.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToSysErrorList", DisplayName = "", Description = "")]
        IList<SysError> CastObjectToSysErrorList(IAppContext env, object o);

        /// <summary>
        /// Double to int, with numbered texts in its display name and description.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToInt", DisplayName = "1279#Umwandlung von Zahl zu Ganzzahl", Description = "1280#Rundet eine Zahl zu eine natürlichen Zahl")]
        int CastDoubleToInt(IAppContext env, double value);

        /// <summary>
        /// Int to double. Every int converts to double exactly.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIntToDouble", DisplayName = "1281#Umwandlung von Ganzzahl zu Zahl", Description = "1282#Erweitert eine natürliche Zahl zu einer reellen Zahl")]
        double CastIntToDouble(IAppContext env, int value);

        /// <summary>
        /// Double to long, with the same numbered texts as CastDoubleToInt.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDoubleToLong", DisplayName = "1279#Umwandlung von Zahl zu Ganzzahl", Description = "1280#Rundet eine Zahl zu eine natürlichen Zahl")]
        long CastDoubleToLong(IAppContext env, double value);

        /// <summary>
        /// Long to double. Longs above 2^53 may lose precision.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastLongToDouble", DisplayName = "1281#Umwandlung von Ganzzahl zu Zahl", Description = "1282#Erweitert eine natürliche Zahl zu einer reellen Zahl")]
        double CastLongToDouble(IAppContext env, long value);

        /// <summary>
        /// Object to string, with empty texts and InternName equal to the method name.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToString", DisplayName = "", Description = "")]
        string CastObjectToString(IAppContext env, object value);

        /// <summary>
        /// Object to int. The nullable version follows as CastObjectToNullableInt.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToInt", DisplayName = "1281#Umwandlung von Ganzzahl zu Zahl", Description = "1282#Erweitert eine natürliche Zahl zu einer reellen Zahl")]
        int CastObjectToInt(IAppContext env, object o);

        /// <summary>
        /// Object to int? so null can be represented.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableInt", DisplayName = "", Description = "")]
        int? CastObjectToNullableInt(IAppContext env, object value);

        /// <summary>
        /// Object to long.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToLong", DisplayName = "1281#Umwandlung von Ganzzahl zu Zahl", Description = "1282#Erweitert eine natürliche Zahl zu einer reellen Zahl")]
        long CastObjectToLong(IAppContext env, object o);

        /// <summary>
        /// Object to long?, which can hold null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableLong", DisplayName = "", Description = "")]
        long? CastObjectToNullableLong(IAppContext env, object value);

        /// <summary>
        /// Object to decimal. The nullable version follows.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToDecimal", DisplayName = "", Description = "")]
        decimal CastObjectToDecimal(IAppContext env, object value);

        /// <summary>
        /// Object to decimal?, which can hold null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableDecimal", DisplayName = "", Description = "")]
        decimal? CastObjectToNullableDecimal(IAppContext env, object value);

        /// <summary>
        /// Object to bool. Its display name and description use numbered text entries.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToBool", DisplayName = "3108#Umwandlung von Objekt zu Bool",
            Description = "3109#Erweitert eine Objekt zu einer Bool ")]
        bool CastObjectToBool(IAppContext env, object o);

        /// <summary>
        /// Object to bool?, which can hold null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableBool", DisplayName = "", Description = "")]
        bool? CastObjectToNullableBool(IAppContext env, object o);

        /// <summary>
        /// Object to double.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToDouble", DisplayName = "1281#Umwandlung von Ganzzahl zu Zahl",
            Description = "1282#Erweitert eine natürliche Zahl zu einer reellen Zahl")]
        double CastObjectToDouble(IAppContext env, object value);

        /// <summary>
        /// Object to Guid; the nullable version follows.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToGuid", DisplayName = "", Description = "")]
        Guid CastObjectToGuid(IAppContext env, object o);

        /// <summary>
        /// Object to Guid?, which can hold null.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToNullableGuid", DisplayName = "", Description = "")]
        Guid? CastObjectToNullableGuid(IAppContext env, object o);
        #endregion

        #region Other Casts

        /// <summary>
        /// Object to the non-generic IEnumerable that ForEach and Sum take.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToIEnumerable", DisplayName = "", Description = "")]
        IEnumerable CastObjectToIEnumerable(IAppContext env, object o);

        /// <summary>
        /// Object to string, visible under "Coding.Casts". It is separate from the hidden
        /// CastObjectToString.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "ObjectToString", Description = "Returns the string representation of the object",
            DescriptionDe = "Wandelt ein Objekt in einen String.",
            ReturnDescription = "String",
            ReturnDescriptionDe = "Stringdarstellung des Objekts")]
        string ExplicitCastObjectToString(IAppContext env,
            [ArgInfo("input", "object to cast as string", "Objekt zum Umwandeln")]
            object input);

        /// <summary>
        /// Declares only an InternName, with no display name or descriptions. It returns byte[].
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToByteArray")]
        byte[] CastObjectToByteArray(IAppContext env,
            [ArgInfo("input", "object to cast as Byte[]", "Objekt zum Umwandeln")]
            object input);

        /// <summary>
        /// RuleException to SysError.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Casts" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastRuleExceptionToSysError", DisplayName = "CastRuleExceptionToSysError", Description = "Returns the SysError",
            DescriptionDe = "Wandelt eine RuleException in einen SysError.",
            ReturnDescription = "SysError",
            ReturnDescriptionDe = "SysError")]
        SysError CastRuleExceptionToSysError(IAppContext env, [ArgInfo("rex", "ruleexception to cast as syserror", "RuleException zum Umwandeln")] RuleException rex);


        /// <summary>
        /// Object to ArrayList, the type the array bricks take.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToArrayList", DisplayName = "", Description = "")]
        ArrayList CastObjectToArrayList(IAppContext env, object o);

        /// <summary>
        /// Object to KeyValuePair&lt;string, string&gt;.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToKeyValuePairStrStr", DisplayName = "", Description = "")]
        KeyValuePair<string, string> CastObjectToKeyValuePairStrStr(IAppContext env, object o);

        /// <summary>
        /// Object to KeyValuePair&lt;string, object&gt;, the type used for rule arguments.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastObjectToKeyValuePairStrObj", DisplayName = "", Description = "")]
        KeyValuePair<string, object> CastObjectToKeyValuePairStrObj(IAppContext env, object o);

        /// <summary>
        /// Converts a string-object pair to a string-string pair; its inverse follows.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastKeyValuePairStrObjToKeyValuePairStrStr", DisplayName = "", Description = "")]
        KeyValuePair<string, string> CastKeyValuePairStrObjToKeyValuePairStrStr(IAppContext env,
            KeyValuePair<string, object> o);

        /// <summary>
        /// The inverse of CastKeyValuePairStrObjToKeyValuePairStrStr.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastKeyValuePairStrStrToKeyValuePairStrObj", DisplayName = "", Description = "")]
        KeyValuePair<string, object> CastKeyValuePairStrStrToKeyValuePairStrObj(IAppContext env,
            KeyValuePair<string, string> o);

        /// <summary>
        /// Converts a string-Guid pair to a string-object pair.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastKeyValuePairStrGuidToKeyValuePairStrObj", DisplayName = "", Description = "")]
        KeyValuePair<string, object> CastKeyValuePairStrGuidToKeyValuePairStrObj(IAppContext env,
            KeyValuePair<string, Guid> o);

        /// <summary>
        /// The list form of the string-object to string-string pair cast.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIListKeyValuePairStrObjToIListKeyValuePairStrStr", DisplayName = "",
            Description = "")]
        IList<KeyValuePair<string, string>> CastIListKeyValuePairStrObjToIListKeyValuePairStrStr(IAppContext env,
            IList<KeyValuePair<string, object>> o);

        /// <summary>
        /// The list form of the string-string to string-object pair cast.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIListKeyValuePairStrStrToIListKeyValuePairStrObj", DisplayName = "",
            Description = "")]
        IList<KeyValuePair<string, object>> CastIListKeyValuePairStrStrToIListKeyValuePairStrObj(IAppContext env,
            IList<KeyValuePair<string, string>> o);

        /// <summary>
        /// The list form of the string-Guid to string-object pair cast.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj", DisplayName = "",
            Description = "")]
        IList<KeyValuePair<string, object>> CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj(IAppContext env,
            IList<KeyValuePair<string, Guid>> o);

        /// <summary>
        /// Converts a Dictionary&lt;string, string&gt; into a list of string-object pairs.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastDictionaryStrStrToIListKeyValuePairStrObj", DisplayName = "", Description = "")]
        IList<KeyValuePair<string, object>> CastDictionaryStrStrToIListKeyValuePairStrObj(IAppContext env,
            Dictionary<string, string> o);

        /// <summary>
        /// Converts a non-generic IEnumerable to IList&lt;object&gt;.
        /// </summary>
        [BrickDefinition(IsVisibleInCategoryTree = false,
            Side = WebExecutionSide.Server,
            Categories = new[] { "Coding.Misc" },
            ContextUse = ContextUseFlag.All)]
        [ApiFunction(InternName = "CastEnumerableToListOfObject", DisplayName = "", Description = "")]
        IList<object> CastEnumerableToListOfObject(IAppContext env, IEnumerable o);
        #endregion
        #endregion


        /// <summary>
        /// arg1 has a DefaultContextSource of -1, and arg2 has no attributes.
        /// </summary>
        [ApiFunction(DisplayName = "TestDefaultContextBrick", Description = "")]
        [BrickDefinition(IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Misc" }, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        bool TestDefaultContextBrick(IAppContext env, [DefaultContextSource(typeof(int), -1)] int arg1, string arg2);

        /// <summary>
        /// Takes executionPath as object and has no German texts.
        /// </summary>
        [ApiFunction(DisplayName = "Fail", Description = "Fails")]
        [BrickDefinition(Categories = new[] { "Coding.Structures" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.All)]
        object Fail(IAppContext env, object executionPath);

        /// <summary>
        /// Same parameters and default brick as Add, but declared Side None, hidden and with an
        /// icon type name.
        /// </summary>
        [BrickDefinition(
            ControlIconTypeName = "CyroTix.Process.UI.Icon.IconAdd, cyrotix.process.ui",
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Math" },
            Icon = "math_plus",
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.None,
            ContextUse = ContextUseFlag.All
        )]
        [ApiFunction(DisplayName = "ServerAdd", Description = "Returns the sum of all added numbers")]
        double ServerAdd(IAppContext context,
            [ArgInfo("summand1", "First summand", "", "BaseApiDefinition_LiteralDouble")] double summand1,
            [ArgInfo("summands", "summand", "")] params double[] summand2);



        /// <summary>
        /// Same parameters as Sub, but declared Side Client and hidden, with no ContextUse.
        /// </summary>
        [BrickDefinition(
            ControlIconTypeName = "CyroTix.Process.UI.Icon.IconSubtract, cyrotix.process.ui",
            IsVisibleInCategoryTree = false,
            Categories = new[] { "Coding.Math" },
            Icon = "math_minus",
            Scope = BrickScope.Gui,
            Side = WebExecutionSide.Client
        )]
        [ApiFunction(DisplayName = "ClientSub", Description = "Returns the difference of two numbers")]
        double ClientSub(IAppContext context,
            [ArgInfo("minuend", "Minuend", "")] double minuend,
            [ArgInfo("subtrahend", "Subtrahend", "")] double subtrahend);

        /// <summary>
        /// The value is optional and may be null. The variable name is the string arg1.
        /// </summary>
        [ApiFunction(DisplayName = "SetValue", Description = "Saves a given named value",
            DescriptionDe = "Erstellt eine globale Variable mit dem Variablenname und weist ihr den Wert zu.",
            ReturnDescription = "True, if successfull",
            ReturnDescriptionDe = "True, wenn Wert zugewiesen werden konnte")]
        object SetValue(IAppContext env, [ArgInfo("Valuename", "Name of value to save", "Name")] string arg1,
            [ArgInfo("Value", "Value to be saved, can be null", "Wert, der der Variablen zugewiesen werden soll", IsOptional = true)]
            object arg2);

        /// <summary>
        /// Reads the value stored by SetValue under the name arg1 and returns it as object.
        /// </summary>
        [ApiFunction(DisplayName = "GetValue", Description = "Recalls a previously saved named value",
            DescriptionDe = "Liest den Wert einer globalen Variable mit dem angegebenen Variablennamen.",
            ReturnDescription = "Value of variable or false",
            ReturnDescriptionDe = "Wert der Variable oder False")]
        object GetValue(IAppContext env, [ArgInfo("Valuename", "Name of value to recall", "Variablenname")] string arg1);


        /// <summary>
        /// Generic over T, with an int and a params array of Dictionary&lt;string, int&gt;. It
        /// returns IList&lt;T&gt; and is hidden.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Misc" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DummyBrick", Description = "A dummy to maintain the existence of the IEnumerable<int32> type", InitFunction = typeof(FunctionGenericCall))]
        IList<T> DummyBrick<T>(IAppContext env, T input1, int input2, params Dictionary<string, int>[] vieleKleineDictionarys);

        /// <summary>
        /// The second object parameter carries two LambdaArgumentDefinitions for SumPlaceHolder,
        /// one at index 1 and one without an index, and the first parameter carries a third.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Misc" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DummyBrickVonTom", Description = "ein test einer dummen Idee")]
        IList<int> DummyBrickJan(IAppContext env, [LambdaArgumentDefinition("BaseApiDefinition_SumPlaceHolder")] object isnix, [LambdaArgumentDefinition("BaseApiDefinition_SumPlaceHolder", 1)][LambdaArgumentDefinition("BaseApiDefinition_SumPlaceHolder")] object iswas);


        /// <summary>
        /// Takes a string and a params object array, so it can be called with no trailing
        /// arguments.
        /// </summary>
        [BrickDefinition(Categories = new[] { "Coding.Misc" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.All)]
        [ApiFunction(DisplayName = "DummyBrickParamsArrayTest", Description = "")]
        string DummyBrickParamsArrayTest(IAppContext env, string str, params object[] args);
    }
}
