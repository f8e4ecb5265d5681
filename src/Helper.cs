using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Helper
{
    /// <summary>
    /// Draws count distinct items of the list with the given random.
    /// </summary>
    public static List<T> RandomFromList<T>(List<T> list, int count, System.Random random)
    {
        var pool = new List<T>(list);
        var result = new List<T>();
        for (int i = 0; i < count; i++)
        {
            int index = random.Next(0, pool.Count);
            result.Add(pool[index]);
            pool.RemoveAt(index);
        }
        return result;
    }

    /// <summary>
    /// 1234 gives "1.23K"; then M and B. Rounding to 6 places first keeps a whole amount such as
    /// 2300 (2.3 x 100 = 229.99999999999997) from losing a hundredth before the cut.
    /// </summary>
    public static string GetNumForUI(double num)
    {
        string[] units = { "", "K", "M", "B" };
        int unit = 0;
        while (num >= 1000 && unit < units.Length - 1)
        {
            num /= 1000;
            unit++;
        }
        return (System.Math.Floor(System.Math.Round(num * 100, 6)) / 100).ToString("0.##", CultureInfo.InvariantCulture) + units[unit];
    }

    public static Vector2 InsideUnitCircle()
    {
        return Random.insideUnitCircle;
    }
}
