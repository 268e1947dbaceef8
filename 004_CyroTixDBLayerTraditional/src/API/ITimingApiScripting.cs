/*
 * Declares, as one attributed interface, the timing functions that scripts can call: three
 * local-to-UTC converters for day, hour and minute, five schedule checks (Cron, Hourly, Daily,
 * Weekly, Monthly, Yearly) and one hidden placeholder. No logic lives here; each method carries
 * only its signature plus attribute metadata with its category, execution side and bilingual
 * texts, so behaviour comes from whatever class implements the interface. Every method takes an
 * IAppContext first. The schedule methods share one shape: a required uniqueId, optional time
 * fields, then a params list of rule names. Their descriptions say they return true when the
 * following functions may run and that they only work inside a System.Server.Beat rule.
 */
using System;

using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;

using CyroTix.BrickSDK1.Attr;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// The module attribute gives the whole interface one key, "TimingApi", and a display name, so
    /// every method below is grouped under that module. Renaming the key changes how the module is
    /// identified, not just how it is labelled.
    /// </summary>
    [ZalroNor.Attr.APIModuleAttribute("TimingApi", "Timing API")]
    public interface ITimingApiScripting
    {

        #region LocalDayToUTC

        /// <summary>
        /// Every server brick in this interface repeats the same three settings: category
        /// "Modules.Server", BrickScope.ServerSide and WebExecutionSide.Server. The
        /// ArgInfoAttribute on the parameter passes, in order, a name, an English text and a German
        /// text. Here the English slot repeats the name "localDay" instead of holding a sentence.
        /// The German description says the given local day is converted to the current UTC day, so
        /// the result is a day number, not a full date.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "LocalDayToUTC", Description = "converts local time to utc", DescriptionDe = "Wandelt den angegebenen Tag der lokalen Zeitzone in den aktuellen Tag der UTC um.", ReturnDescription = "Day in UTC.", ReturnDescriptionDe = "Tag in UTC.")]
        int LocalDayToUTC(IAppContext env, [ArgInfoAttribute("localDay", "localDay", "Tag der lokalen Zeitzone.")]
        int localDay);

        #endregion LocalDayToUTC;

        #region LocalHourToUTC

        /// <summary>
        /// Same shape as LocalDayToUTC, converting an hour value. The argument name is "localhour"
        /// in lower case while the C# parameter is localHour. The texts speak of hours of the local
        /// time zone becoming current UTC hours. The exact offset rule, including what happens when
        /// the shift crosses midnight, depends on the implementation, since the int return carries
        /// no day.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "LocalHourToUTC", Description = "converts local time to utc", DescriptionDe = "Wandelt die angegebenen Stunden der lokalen Zeitzone in die aktuellen Stunden der UTC um.", ReturnDescription = "Hour in UTC.", ReturnDescriptionDe = "Stunden in UTC.")]
        int LocalHourToUTC(IAppContext env, [ArgInfoAttribute("localhour", "Local hours", "Stunden der lokalen Zeitzone.")]
        int localHour);

        #endregion LocalHourToUTC

        #region LocalMinuteToUTC

        /// <summary>
        /// Minute counterpart of the two converters above. Only time zones whose offset is not a
        /// whole number of hours can change the minute part, and this signature reports just that
        /// part, with no carry into the hour.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "LocalMinuteToUTC", Description = "converts local time to utc", DescriptionDe = "Wandelt die angegebenen Minuten der lokalen Zeitzone in die aktuellen Minuten der UTC um.", ReturnDescription = "Minutes in UTC.", ReturnDescriptionDe = "Minuten in UTC.")]
        int LocalMinuteToUTC(IAppContext env, [ArgInfoAttribute("localMinute", "Local minutes", "Minuten der lokalen Zeitzone.")]
        int localMinute);

        #endregion LocalMinuteToUTC

        #region Cron

        /// <summary>
        /// The five schedule fields are strings, not the nullable ints used by Hourly and the
        /// others, and all five are marked IsOptional. Their descriptions give the ranges: minute
        /// 0-59, hour 0-23, day of month 1-31, month 1-12, and day of week 1-7 with 1 as Monday.
        /// Weekly numbers days differently, from 0 for Sunday to 6 for Saturday. Only uniqueId
        /// lacks IsOptional, and its text says it tells different cron definitions apart. ruleNames
        /// is a params array, so a script can list any number of rule names after the fields, and
        /// they run in the order given. The RuleNames ArgInfoAttribute takes a fourth argument that
        /// the other parameters do not have.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Cron", Description = "Returns true if the functions after this brick could be executed by its cron definition. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln zum angegebenen Zeitpunkt aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausdrücke ausgeführt wurden.")]
        bool Cron(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Cron-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Minute", "minute definition (0-59)", "Minute (0-59)", IsOptional = true)]
            string minute,
            [ArgInfoAttribute("Hour", "hour definition (0-23)", "Stunde (0-23)", IsOptional = true)]
            string hour,
            [ArgInfoAttribute("DayOfMonth", "day of month definition (1-31)", "Tag (1-31)", IsOptional = true)]
            string dayOfMonth,
            [ArgInfoAttribute("Month", "month definition (1-12)", "Monat (1-12)", IsOptional = true)]
            string month,
            [ArgInfoAttribute("DayOfWeek", "day of week definition, starts with monday (1-7)", "Wochentag (1-7); 1=Montag...7=Sonntag", IsOptional = true)]
            string dayOfWeek,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
            );

        #endregion Cron

        #region Hourly

        /// <summary>
        /// Its uniqueId text says the brick looks up its last call in the database, so the id has
        /// to stay stable between beats and differ between bricks. Two bricks with the same id
        /// would share one last-call record. minute picks the minute within each hour. callIfMissed
        /// asks for one catch-up run when the previous run was missed, for example while the server
        /// was down. Both are nullable and optional, so what happens when they are null is left to
        /// the implementation.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Hourly", Description = "Returns true if the functions after this brick could be executed hourly. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln stündlich zur angegebenen Minute aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausführung stattgefunden hat.")]
        bool Hourly(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required, since this brick has to do a db lookup for its last call)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Zeit-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Minute", "minute when this tree should be evaluated", "Minute, innerhalb der Stunde.", IsOptional = true)]
            int? minute,
            [ArgInfoAttribute("CallIfMissed", "call tree when last execution was missed (e.g. server was not running)", "Soll die Ausführung nachgeholt werden, wenn die vorherige Ausführung verpasst wurde?", IsOptional = true)]
            bool? callIfMissed,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
        );

        #endregion

        #region Daily

        /// <summary>
        /// This adds an optional hour before minute, and the pair sets the daily run time. The
        /// parameter order uniqueId, hour, minute, callIfMissed, ruleNames is the call order for
        /// positional callers. Inserting or reordering parameters would shift every existing
        /// positional call.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Daily", Description = "Returns true if the functions after this brick could be executed daily. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln täglich zur angegebenen Uhrzeit aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausführung stattgefunden hat.")]
        bool Daily(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required, since this brick has to do a db lookup for its last call)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Zeit-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Hour", "hour when this tree should be evaluated", "Stunde der Uhrzeit.", IsOptional = true)]
            int? hour,
            [ArgInfoAttribute("Minute", "minute when this tree should be evaluated", "Minute der Uhrzeit.", IsOptional = true)]
            int? minute,
            [ArgInfoAttribute("CallIfMissed", "call tree when last execution was missed (e.g. server was not running)", "Soll die Ausführung nachgeholt werden, wenn die vorherige Ausführung verpasst wurde?", IsOptional = true)]
            bool? callIfMissed,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
        );


        #endregion Daily

        #region Weekly

        /// <summary>
        /// weekday comes before hour and minute, and uses 0 for Sunday through 6 for Saturday. That
        /// is the same numbering as System.DayOfWeek, but it differs from Cron's 1 = Monday to 7 =
        /// Sunday. A Wednesday run is therefore weekday 3 here but dayOfWeek "3" in Cron as well,
        /// while Sunday is 0 here and "7" in Cron. The catch-up and last-call rules from Hourly
        /// apply the same way.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Weekly", Description = "Returns true if the functions after this brick could be executed weekly. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln einmal wöchentlich am angegebenen Wochentag zur angegebenen Uhrzeit aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausführung stattgefunden hat.")]
        bool Weekly(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required, since this brick has to do a db lookup for its last call)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Zeit-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Weekday", "weekday when this tree should be evaluated (sunday=0, saturday=6)", "Wochentag (0=Sonntag, 1=Montag, ..., 6=Samstag)", IsOptional = true)]
            int? weekday,
            [ArgInfoAttribute("Hour", "hour when this tree should be evaluated", "Stunde der Uhrzeit.", IsOptional = true)]
            int? hour,
            [ArgInfoAttribute("Minute", "minute when this tree should be evaluated", "Minute der Uhrzeit.", IsOptional = true)]
            int? minute,
            [ArgInfoAttribute("CallIfMissed", "call tree when last execution was missed (e.g. server was not running)", "Soll die Ausführung nachgeholt werden, wenn die vorherige Ausführung verpasst wurde?", IsOptional = true)]
            bool? callIfMissed,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
        );


        #endregion Weekly

        #region Monthly

        /// <summary>
        /// day selects the day of the month, and its ArgInfo text gives only a lower bound of 1.
        /// The German text slots for day, hour and minute are empty strings. Months shorter than a
        /// chosen day, such as day 31 in April, are not covered by this signature and are left to
        /// the implementation.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Monthly", Description = "Returns true if the functions after this brick could be executed monthly. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln einmal monatlich am angegebenen Tag zur angegebenen Uhrzeit aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausführung stattgefunden hat.")]
        bool Monthly(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required, since this brick has to do a db lookup for its last call)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Zeit-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Day", "weekday when this tree should be evaluated (1...)", "", IsOptional = true)]
            int? day,
            [ArgInfoAttribute("Hour", "hour when this tree should be evaluated", "", IsOptional = true)]
            int? hour,
            [ArgInfoAttribute("Minute", "minute when this tree should be evaluated", "", IsOptional = true)]
            int? minute,
            [ArgInfoAttribute("CallIfMissed", "call tree when last execution was missed (e.g. server was not running)", "Soll die Ausführung nachgeholt werden, wenn die vorherige Ausführung verpasst wurde?", IsOptional = true)]
            bool? callIfMissed,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
        );


        #endregion Monthly

        #region Yearly

        /// <summary>
        /// month comes first, then day, hour and minute, all optional nullable ints. Month and day
        /// are said to start at 1. The German text slots of those four parameters are empty here
        /// too. Like the other schedule bricks, it needs a stable uniqueId because of the stored
        /// last call.
        /// </summary>
        [BrickDefinitionAttribute(Categories = new string[] { "Modules.Server" }, Scope = BrickScope.ServerSide, Side = WebExecutionSide.Server)]
        [ApiFunctionAttribute(DisplayName = "Yearly", Description = "Returns true if the functions after this brick could be executed monthly. (Only usable in a System.Server.Beat rule)", DescriptionDe = "Führt die angegebenen Regeln einmal monatlich am angegebenen Tag zur angegebenen Uhrzeit aus.", ReturnDescription = "True, if executed.", ReturnDescriptionDe = "True, wenn die Ausführung stattgefunden hat.")]
        bool Yearly(IAppContext env,
            [ArgInfoAttribute("UniqueId", "unique id for this brick (required, since this brick has to do a db lookup for its last call)", "Eindeutige Kennung zur Unterscheidung von verschiedenen Zeit-Definitionen.")]
            string uniqueId,
            [ArgInfoAttribute("Month", "month when this tree should be evaluated (1...)", "", IsOptional = true)]
            int? month,
            [ArgInfoAttribute("Day", "weekday when this tree should be evaluated (1...)", "", IsOptional = true)]
            int? day,
            [ArgInfoAttribute("Hour", "hour when this tree should be evaluated", "", IsOptional = true)]
            int? hour,
            [ArgInfoAttribute("Minute", "minute when this tree should be evaluated", "", IsOptional = true)]
            int? minute,
            [ArgInfoAttribute("CallIfMissed", "call tree when last execution was missed (e.g. server was not running)", "Soll die Ausführung nachgeholt werden, wenn die vorherige Ausführung verpasst wurde?", IsOptional = true)]
            bool? callIfMissed,
            [ArgInfoAttribute("RuleNames", "list of rules to execute in order.", "Regeln, die zum festgelegten Zeitpunkt nacheinander ausgeführt werden.", "BaseApiDefinition_GetAbsolutScript")]
            params string[] ruleNames
        );

        #endregion Yearly
        #region ForEach PlaceHolder

        /// <summary>
        /// This uses the short attribute names, which C# resolves to the same
        /// BrickDefinitionAttribute and ApiFunctionAttribute types. The settings differ from the
        /// timing bricks: category "Basics", the control set to Hidden, the side set to Backend,
        /// IsVisibleInCategoryTree set to false, and no Scope. InitFunction names
        /// FunctionLambdaPlaceHolder. The method takes only the context and returns object, so the
        /// caller gets the value with no static type.
        /// </summary>
        [BrickDefinition(Categories = new string[] { "Basics" }, Control = BrickUiControl.Hidden, Side = WebExecutionSide.Backend, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "ForEach PlaceHolder", Description = "ForEach Current Placeholder", InitFunction = typeof(CyroTix.Process.Lib.Language.Impl.FunctionLambdaPlaceHolder))]
        object ForEachPlaceHolder(IAppContext env);

        #endregion       
    }

}
