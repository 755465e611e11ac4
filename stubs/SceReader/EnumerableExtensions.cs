// Stand-in for the Microsoft.SceReader framework: the one element of a sequence that matches a predicate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SceReader
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Throws unless exactly one element matches.
        /// </summary>
        public static T FirstAndOnly<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Single(predicate);
        }
    }
}
