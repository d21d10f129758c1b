using System;
using System.Collections.Generic;

namespace Simulator.ServiceClasses {
    public static class ListExtensions {
        /// <summary>
        /// Fisher–Yates shuffle in place: each step swaps position n with a random index from 0 to
        /// n inclusive, so an element may stay where it is.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list) {
            int n = list.Count;
            while (n > 1) {
                n--;
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// One Random instance is shared by all calls, so consecutive shuffles draw from the same
        /// sequence.
        /// </summary>
        private static Random random = new Random();
    }
}
