/*
 * Compares arrays by content, so arrays with the same elements in the same order count as one key
 * in a dictionary or set.
 */
using System;
using System.Collections.Generic;

namespace FusionLogic.Helper
{
    public class HashCompareHelper<T> : IEqualityComparer<T[]>
    {
        static readonly EqualityComparer<T> elementComparer
            = EqualityComparer<T>.Default;

        public bool Equals(T[] first, T[] second)
        {
            if (first == second) return true;
            if (first == null || second == null) return false;
            if (first.Length != second.Length) return false;

            for (int i = 0; i < first.Length; ++i)
                if (!elementComparer.Equals(first[i], second[i])) return false;
            return true;
        }

        public int GetHashCode(T[] array)
        {
            if (array == null) return 0;
            // Uses the seed 17 and the factor 31, so the ints {1, 2} give 17*31+1=528, then
            // 528*31+2=16370; an empty array hashes to 17.
            int hash = 17;
            foreach (T element in array)
                hash = hash * 31 + elementComparer.GetHashCode(element);
            return hash;
        }
    }
}
