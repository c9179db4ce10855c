/*
 * Computes the edit distance between two strings, counting an insertion, deletion, substitution or
 * swap of adjacent characters as one step each. It fills a (length1+1) by (length2+1) table in
 * which cell [i, j] holds the distance between the first i characters of one string and the first
 * j of the other. It returns the bottom-right cell. The extension method is a shorthand for the
 * static one.
 */
using System;

namespace Renrotix.Nucleo.Componentes
{
    public static class DamerauLevenshtein
    {
        public static int DamerauLevenshteinDistanceTo(this string @string, string targetString)
        {
            return DamerauLevenshteinDistance(@string, targetString);
        }

        public static int DamerauLevenshteinDistance(string string1, string string2)
        {

            // if string length is 0, then return other string length.
            if (string.IsNullOrEmpty(string1))
            {
                // Null and empty count alike, so a null or empty string against "abc" gives 3 and
                // two empty strings give 0.
                return string.IsNullOrEmpty(string2) ? 0 : string2.Length;
            }

            if (string.IsNullOrEmpty(string2))
            {
                return string.IsNullOrEmpty(string1) ? 0 : string1.Length;
            }

            var length1 = string1.Length;
            var length2 = string2.Length;

            // get array of costs
            var costs = new int[length1 + 1, length2 + 1];

            // initialize
            for (var index = 0; index <= costs.GetUpperBound(0); index++)
            {
                // The first column and the first row hold the cost of deleting or inserting every
                // character up to that index.
                costs[index, 0] = index;
            }


            for (var index = 0; index <= costs.GetUpperBound(1); index++)
            {
                costs[0, index] = index;
            }


            // calculate edit distance 
            for (var i = 1; i <= costs.GetUpperBound(0); i++)
            {
                for (var j = 1; j <= costs.GetUpperBound(1); j++)
                {
                    int cost;
                    if (string1[i - 1] == string2[j - 1])
                    {
                        cost = 0;
                    }
                    else
                    {
                        cost = 1;
                    }

                    var deletionCost = costs[i - 1, j] + 1;
                    var insertionCost = costs[i, j - 1] + 1;
                    var substituionCostRaw = costs[i - 1, j - 1] + cost;

                    costs[i, j] = Math.Min(deletionCost, Math.Min(insertionCost, substituionCostRaw));

                    // A transposition needs two characters on each side, so the first row and
                    // column skip it.
                    if (i <= 1 || j <= 1)
                    {
                        continue;
                    }

                    if (string1[i - 1] != string2[j - 2] || string1[i - 2] != string2[j - 1])
                    {
                        continue;
                    }
                    // Applies only when the last two characters appear swapped, e.g. "ab" against
                    // "ba": cell [2,2] falls from 2 to costs[0,0] + 1 = 1. This is the restricted
                    // form, in which a swapped pair is not edited again.
                    var transpositionCost = costs[i - 2, j - 2] + cost;
                    costs[i, j] = Math.Min(costs[i, j], transpositionCost);
                }
            }


            // return distance 
            return costs[costs.GetUpperBound(0), costs.GetUpperBound(1)];
        }
    }
}
