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
    /// True only when the stored date is the previous day.
    /// </summary>
    public bool CheckTime()
    {
        DateTime yesterday = DateTime.Now.AddDays(-1);
        if ((yesterday.Year == Year) && (yesterday.Month == Month) && (yesterday.DayOfYear == Day))
        {
            return true;
        }
        return false;
    }
}
