using System;
using System.Collections.Generic;

namespace SOLRANEX.Data
{
    /// <summary>
    /// Helpers that turn a MoveNext/Current pair of delegates into a sequence.
    /// </summary>
    public static class DataReaderExtension
    {
        /// <summary>
        /// Convert the function MoveNext and Current in a IEnumerable
        /// </summary>
        /// <typeparam name="T">Type of the return</typeparam>
        /// <param name="moveNext">Function MoveNext</param>
        /// <param name="current">Function for the current item</param>
        /// <returns>IEnumerable</returns>
        private static IEnumerable<T> BuildEnumerable<T>(Func<bool> moveNext, Func<T> current)
        {
            // Lazy: neither delegate runs until the result is enumerated. Each step calls
            // moveNext, then current.
            EnumeratorWrapper<T> wrapper = new EnumeratorWrapper<T>(moveNext, current);
            foreach (T item in wrapper)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Wrapper for an IEnumerator
        /// </summary>
        /// <typeparam name="T">Type of the item returns</typeparam>
        public class EnumeratorWrapper<T>
        {
            private readonly Func<bool> moveNext;
            private readonly Func<T> current;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="moveNext">Function MoveNext</param>
            /// <param name="current">Function Current</param>
            public EnumeratorWrapper(Func<bool> moveNext, Func<T> current)
            {
                this.moveNext = moveNext;
                this.current = current;
            }

            /// <summary>
            /// Returning this lets foreach use the pattern-based GetEnumerator/MoveNext/Current
            /// without IEnumerable. Position lives in the delegates' source, so re-enumerating does
            /// not restart it.
            /// </summary>
            public EnumeratorWrapper<T> GetEnumerator()
            {
                return this;
            }

            public bool MoveNext()
            {
                return this.moveNext();
            }

            public T Current
            {
                // current is invoked on every read, and nothing is cached.
                get { return this.current(); }
            }
        }


    }
}
