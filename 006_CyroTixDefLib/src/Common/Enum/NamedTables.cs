/*
 * Holds table numbers as int constants under readable names, in no numeric order.
 */
namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Const values are copied into calling assemblies at compile time, so changing a number here
    /// requires those callers to be rebuilt.
    /// </summary>
    public static class NamedTables
    {
        public const int TransLink = 1;
        public const int UTransLink = 2;
        public const int ObjDms = 86;
        /// <summary>
        /// 126 matches NewTables.ObjStaff.
        /// </summary>
        public const int ObjStaff = 126;
        public const int CatColor = 50;
        public const int CatHatches = 51;
        public const int CatMandator = 65;
        public const int TransPersaccess = 10;
        public const int TransPersinstruction = 99;
        public const int TransDmsLink = 349;
        public const int TransDmsRevision = 358;
        public const int DashboardKpi = 364;
        public const int DashboardKpiResult = 363;
        public const int Classification = 233;
        public const int TestStepCatalog = 460;
        public const int TestStepUTrans = 463;
        public const int TestActivity = 450;
        public const int Activity = 6;
        /// <summary>
        /// Weekdays, WeekdayDefinition and Calendar are consecutive, 2072 to 2074.
        /// </summary>
        public const int Weekdays = 2072;
        public const int WeekdayDefinition = 2073;
        public const int Calendar = 2074;
        public const int ClientGroup = 2413;
        public const int ClientGroupLink = 2414;
        public const int ClientGroupToGroupLink = 2628;
    }
}
