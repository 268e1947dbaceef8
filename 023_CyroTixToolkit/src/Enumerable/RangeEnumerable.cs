/*
 * Enumerates every integer from Start to End, with both ends included, as boxed objects through
 * the non-generic IEnumerable interface.
 */
using System.Collections;

namespace CyroTix.Toolkit.Enumerable
{
    public sealed class RangeEnumerable : IEnumerable
    {
        public RangeEnumerable(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; }

        public int End { get; }

        public IEnumerator GetEnumerator()
        {
            // Each enumeration gets its own enumerator, so one range can be walked several times.
            return new RangeEnumerator(Start, End);
        }

        public class RangeEnumerator : IEnumerator
        {
            private int _current;
            private readonly int _start;
            private readonly int _end;

            public RangeEnumerator(int start, int end)
            {
                _start = start;
                // Starts one below start, so the first MoveNext lands on start. For start 1 and
                // end 3 it yields 1, 2 and 3, and the fourth call returns false.
                _current = start - 1;
                _end = end;
            }

            public object Current => _current;

            public bool MoveNext()
            {
                // If start is greater than end, the first call already fails, so the range is
                // empty.
                if (_current >= _end)
                {
                    return false;
                }
                _current++;
                return true;
            }

            public void Reset()
            {
                // Returns to the state before the first MoveNext, one below start.
                _current = _start - 1;
            }
        }
    }
}
