/*
 * Holds global static settings and a random helper that reseeds System.Random on every call.
 */
using System;
using UnityEngine;
using SLua;

public class GamePlugin
{
    public static int RoadsId = 0;
    public static int BarriersId = 0;
    public static int BuildingsId = 0;

    public static bool UnDead = false;
    public static bool TragShow = false;

    private static int RandSeed = 0;

    public static int Random(int minValue, int maxValue)
    {
        if (minValue > maxValue)
        {
            return 0;
        }
        // The first call seeds from the seconds since 1970 by the local clock; later calls add
        // one, so two calls in the same second still get different seeds, and reaching
        // Int32.MaxValue reseeds from the clock.
        if (RandSeed <= 0 || RandSeed >= Int32.MaxValue)
        {
            TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0);
            long lSeed = (long)ts.TotalSeconds;
            RandSeed = (int)lSeed;
        }
        else
        {
            RandSeed++;
        }
        System.Random ran = new System.Random(RandSeed);
        // maxValue is exclusive: Random(1, 5) yields 1 to 4, and Random(3, 3) yields 3.
        return ran.Next(minValue, maxValue);
    }

    public GamePlugin()  
    {
    }

}
