/*
 * Shortens a numeric string into a readable amount with a suffix. The suffix rises by steps of
 * 1000: k, m, b, t, aa, ab, ac, ad, ae. The string is parsed as `BigInteger`, so values beyond
 * `long` still compare correctly, and anything above 10^30 returns a fixed cap.
 */
using System.Numerics;
using UnityEngine;

public static class MathChange
{
    public static string OnChangeGlodNumber(string strTotal)
    {
        // `BigInteger.Parse` throws `FormatException` on non-numeric input. A negative total is
        // only logged and then returned as plain digits.
        BigInteger total = BigInteger.Parse(strTotal);
        if (total < 0)
        {
            Debug.Log(strTotal + "<color=red>=====金币单次为  总数==================</color>" + total);
        }

        // Each threshold test is strict, so an exact power such as 1000 falls to the next lower
        // branch.
        if (total > BigInteger.Parse("1000000000000000000000000000000"))
        {
            return "999.9ae";
        }
        else if (total > BigInteger.Parse("1000000000000000000000000000"))
        {
            // `_number` is the count of digits left of the decimal point, found by subtracting
            // (threshold digits − 1) from the total's length. A dot is inserted there, and one
            // digit after it is kept by truncation, not rounding.
            int _number = total.ToString().Length - ("1000000000000000000000000000".Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "ae";
        }
        else if (total > BigInteger.Parse("1000000000000000000000000"))
        {
            int _number = total.ToString().Length - ("1000000000000000000000000".Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "ad";
        }
        else if (total > BigInteger.Parse("1000000000000000000000"))
        {
            int _number = total.ToString().Length - ("1000000000000000000000".Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "ac";
        }
        else if (total > 1000000000000000000)
        {
            int _number = total.ToString().Length - (1000000000000000000.ToString().Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "ab";
        }
        else if (total > 1000000000000000)
        {
            int _number = total.ToString().Length - (1000000000000000.ToString().Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "aa";
        }
        else if (total > 1000000000000)
        {
            int _number = total.ToString().Length - (1000000000000.ToString().Length - 1);

            return total.ToString().Insert(_number, ".").Substring(0, _number + 2) + "t";
        }
        else if (total > 1000000000)
        {
            int _number = total.ToString().Length - (1000000000.ToString().Length - 1);

            return (total.ToString().Insert(_number, ".")).Substring(0, _number + 2) + "b";
        }
        else if (total > 1000000)
        {
            int _number = total.ToString().Length - (1000000.ToString().Length - 1);

            return (total.ToString().Insert(_number, ".")).Substring(0, _number + 2) + "m";
        }
        else if (total > 1000)
        {
            // Example: 12345 has 5 digits and 1000 has 4, so `_number` = 5 − 3 = 2. `"12.345"` is
            // cut to `"12.3"`, giving `"12.3k"`. Exactly 1000000 lands here as `"1000.0k"`.
            int _number = total.ToString().Length - (1000.ToString().Length-1);    

            return (total.ToString().Insert(_number,".")).Substring(0, _number+2) + "k";
        }


        // Reached for totals of 1000 or less, including negatives, which are returned unformatted.
        return total.ToString();
    }
}
