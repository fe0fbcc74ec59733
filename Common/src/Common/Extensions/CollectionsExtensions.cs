/*
 * Checks whether two collections hold the same items the same number of times, ignoring order. It
 * counts the items of the first collection and decrements that count for each item of the second.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.Extensions {

    public static class CollectionsExtensions {
        public static bool UnorderedEqual<T>(this ICollection<T> a, ICollection<T> b) {
            if (a == null && b == null)
                return true;

            // When exactly one side is null, a null count is compared with a real count and the
            // method returns false. For example, [1,1,2] against [1,2,2] fails when the second 2
            // finds a count of zero.
            if (a?.Count != b?.Count)
                return false;

            var cnt = new Dictionary<T, int>();

            foreach (var s in a) {
                if (cnt.TryGetValue(s, out var count)) {
                    cnt[s] = count + 1;
                } else {
                    cnt.Add(s, 1);
                }
            }

            foreach (var s in b) {
                if (cnt.TryGetValue(s, out var count)) {
                    if (count == 0) {
                        return false;
                    }

                    cnt[s] = count - 1;
                } else {
                    return false;
                }
            }

            return cnt.Values.All(c => c == 0);
        }
    }
}
