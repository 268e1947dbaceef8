/*
 * Three time units, declared coarsest first, so Second is 0 and Microsecond is 2.
 */
namespace ZalroNor.Profiler
{
    public enum TimeUnit { Second, Millisecond, Microsecond };
}
