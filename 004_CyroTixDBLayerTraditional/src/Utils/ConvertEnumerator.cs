/*
 * Wraps an enumerator and converts its items lazily: the converter runs on every read of Current,
 * not once per element, while MoveNext and Reset are passed straight through. Dispose disposes the
 * wrapped enumerator and drops the reference to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroTix.DBLayer.Traditional.Utils
{
    public class ConvertEnumerator<T, TItem> : IEnumerator<TItem>
    {
        private readonly Func<T, TItem> _converter;

        private IEnumerator<T> _origEnumerator;

        public ConvertEnumerator(IEnumerator<T> origEnumerator, Func<T, TItem> converter)
        {
            _converter = converter;
            _origEnumerator = origEnumerator;
        }

        public TItem Current => _converter(_origEnumerator.Current);

        public void Dispose()
        {
            _origEnumerator.Dispose();
            _origEnumerator = null;
        }

        object IEnumerator.Current => _converter(_origEnumerator.Current);

        public bool MoveNext()
        {
            return _origEnumerator.MoveNext();
        }

        public void Reset()
        {
            _origEnumerator.Reset();
        }
    }
}
