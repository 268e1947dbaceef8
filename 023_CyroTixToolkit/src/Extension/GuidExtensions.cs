using System;

namespace CyroTix.Toolkit.Extension
{
    public static class GuidExtensions
    {
        private static int _nextId;

        /// <summary>
        /// Builds sequential Guids whose last group is the counter padded to 12 digits; 1 gives
        /// 00000000-0000-0000-0000-000000000001. The static counter is not thread safe.
        /// </summary>
        public static Guid NextGuid()
        {
            _nextId++;
            return Guid.Parse($"00000000-0000-0000-0000-{_nextId.ToString("00000000000#")}");
        }
    }
}
