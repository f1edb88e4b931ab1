using System;
using UnityEngine;

public class LoginTimeModel
{
    public int Year;
    public int Month;
    public int Day;

    public int ContinuousDay;//0.第１天 1.第二天 2.第三天
    public void UpdateTime()
    {
        Year = DateTime.Now.Year;
        Month = DateTime.Now.Month;
        // Day holds the day of the year, not the day of the month.
        Day = DateTime.Now.DayOfYear;
    }
    /// <summary>
    /// True only when the stored date is the previous day in the same year and month.
    /// </summary>
    public bool CheckTime()
    {
        if ((DateTime.Now.Year == Year) && (DateTime.Now.Month == Month) && (DateTime.Now.DayOfYear - Day == 1))
        {
            return true;
        }
        return false;
    }
}
