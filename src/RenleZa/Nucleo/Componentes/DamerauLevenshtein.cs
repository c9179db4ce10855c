/*
 * Computes the fewest single-character insertions, deletions, substitutions and adjacent swaps
 * that turn one string into the other, filling a table row by row.
 */
using System;


namespace RenleZa.Nucleo.Componentes;

public static class DamerauLevenshtein
{
    /// <summary>
    /// https://en.wikipedia.org/wiki/Damerau%E2%80%93Levenshtein_distance
    /// Levenshtein distance, including transpositions
    /// </summary>
    public static int DamerauLevenshteinDistanceTo(this string @string, string targetString)
    {
        return DamerauLevenshteinDistance(@string, targetString);
    }

    public static int DamerauLevenshteinDistance(string string1, string string2)
    {
        // Null counts as empty, so one empty side yields the other's length and two empty sides
        // yield 0.
        if (string.IsNullOrEmpty(string1))
        {
            if (!string.IsNullOrEmpty(string2))
                return string2.Length;

            return 0;
        }

        if (string.IsNullOrEmpty(string2))
        {
            if (!string.IsNullOrEmpty(string1))
                return string1.Length;

            return 0;
        }

        var length1 = string1.Length;
        var length2 = string2.Length;


        // d[i, j] holds the distance between the first i characters of string1 and the first j of
        // string2.
        var d = new int[length1 + 1, length2 + 1];

        for (int i = 0; i <= d.GetUpperBound(0); i++)
            d[i, 0] = i;

        for (int i = 0; i <= d.GetUpperBound(1); i++)
            d[0, i] = i;

        for (int i = 1; i <= d.GetUpperBound(0); i++)
        for (int j = 1; j <= d.GetUpperBound(1); j++)
        {
            int cost;
            if (string1[i - 1] == string2[j - 1])
                cost = 0;
            else
                cost = 1;

            int vDeletion = d[i - 1, j] + 1;
            int vInsertion = d[i, j - 1] + 1;
            int vSubstitution = d[i - 1, j - 1] + cost;

            d[i, j] = Math.Min(vDeletion, Math.Min(vInsertion, vSubstitution));
            // Adjacent swap: for "ab" against "ba" both checks match and cost is 1, so d[2,2] =
            // d[0,0] + 1 = 1 instead of 2.
            if (i > 1 && j > 1 && string1[i - 1] == string2[j - 2] && string1[i - 2] == string2[j - 1])
                d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + cost);
        }

        return d[d.GetUpperBound(0), d.GetUpperBound(1)];
    }
}
