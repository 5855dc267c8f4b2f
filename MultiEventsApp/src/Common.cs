using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Collections.Generic;

namespace MultiEventsApp
{
    /// <summary>
    /// Shared app-wide state plus date and password helpers.
    /// </summary>
    public static class Common
    {
        public static BQUser newUser;
        public static List<BQStore> stores;
        public static string selectedMenuItem = "";
        public static MasterDetailPage menuPage = null;

        //boolean to check if UserProfile Screen is visible
        public static bool isUserProfileScreenVisible = true;

        #region "Utility"

        /// <summary>
        /// Length, an uppercase letter and a digit are checked. The lookahead .{8,16} needs at least
        /// 8 characters somewhere but sets no upper bound, since the leading .* lets it match
        /// further in. Null text is treated as empty and fails.
        /// </summary>
        static public bool isPasswordValid(Entry txtFld)
        {
            var newText = txtFld.Text ?? "";
            var validate = new Regex("^.*(?=.{8,16})(?=.*[A-Z])(?=.*[0-9]).*$");
            if (validate.Match(newText).Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static int DaysBetween(DateTime startDate, DateTime endDate)
        {
            // Truncates toward zero: 1.9 days gives 1, and an end before the start gives a
            // negative result.
            return (int)endDate.Subtract(startDate).TotalDays;
        }

        /// <summary>
        /// Tries a day-first (en-GB) parse first, then fixed day-first and month-first formats.
        /// Day-first wins: "03/04/2020" reads as 3 April. If every attempt fails, it returns
        /// DateTime.MinValue rather than throwing.
        /// </summary>
        public static DateTime getDateFromString(String strDate)
        {
            DateTime dt = new DateTime();

            try
            {
                dt = DateTime.Parse(strDate, new System.Globalization.CultureInfo("en-GB"));
            }
            catch (Exception)
            {
                try
                {
                    dt = DateTime.ParseExact(strDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        dt = DateTime.ParseExact(strDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            dt = DateTime.ParseExact(strDate, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                dt = DateTime.ParseExact(strDate, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    dt = DateTime.ParseExact(strDate, "d-M-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Shifts a UTC time to local time using the base offset plus one hour when DST is in
        /// effect at _date. Example: with a base offset of +0, 10:00 on a summer date becomes
        /// 11:00.
        /// </summary>
        public static DateTime ConvertTime(DateTime _date)
        {
            TimeZoneInfo timeZone = TimeZoneInfo.Local;
            TimeSpan currentOffset = timeZone.BaseUtcOffset;
            DateTime newdate = _date.Add(currentOffset.Add(TimeSpan.FromHours(timeZone.IsDaylightSavingTime(DateTime.SpecifyKind(_date, DateTimeKind.Utc)) ? 1 : 0)));

            return newdate;
        }

        public static string ConvertDateTimeToString(DateTime _date)
        {
            TimeZoneInfo timeZone = TimeZoneInfo.Local;
            TimeSpan currentOffset = timeZone.BaseUtcOffset;
            DateTime newdate = _date.Add(currentOffset.Add(TimeSpan.FromHours(timeZone.IsDaylightSavingTime(DateTime.SpecifyKind(_date, DateTimeKind.Utc)) ? 1 : 0)));

            return newdate.ToString();
        }


        /// <summary>
        /// Turns a UTC time into a rough relative label using the same offset shift. Years and
        /// months round up, and a month counts as 30 days, so 31 days gives "2 months" and 366 days
        /// gives "2 years". Any difference of up to 5 seconds, including a future time, gives "just
        /// now".
        /// </summary>
        public static string TimeAgo(DateTime utcTime)
        {
            TimeZoneInfo timeZone = TimeZoneInfo.Local;
            TimeSpan currentOffset = timeZone.BaseUtcOffset;
            DateTime newdate = utcTime.Add(currentOffset.Add(TimeSpan.FromHours(timeZone.IsDaylightSavingTime(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc)) ? 1 : 0)));

            //Note that month considered 30, no matter what the actual number of day
            TimeSpan tsTimeDifference = DateTime.Now - newdate;
            if (tsTimeDifference.Days > 365)
            {
                int iYear = tsTimeDifference.Days / 365;
                if (tsTimeDifference.Days % 365 != 0)
                    iYear++;
                return string.Format("{0} {1} ago", iYear, iYear == 1 ? "year" : "years");
            }
            if (tsTimeDifference.Days > 30)
            {
                int iMonth = tsTimeDifference.Days / 30;
                if (tsTimeDifference.Days % 30 != 0)
                    iMonth++;
                return string.Format("{0} {1} ago", iMonth, iMonth == 1 ? "month" : "months");
            }
            if (tsTimeDifference.Days > 0)
                return string.Format("{0} {1} ago", tsTimeDifference.Days, tsTimeDifference.Days == 1 ? "day" : "days");
            if (tsTimeDifference.Hours > 0)
                return string.Format("{0} {1} ago", tsTimeDifference.Hours, tsTimeDifference.Hours == 1 ? "hr" : "hrs");
            if (tsTimeDifference.Minutes > 0)
                return string.Format("{0} {1} ago", tsTimeDifference.Minutes, tsTimeDifference.Minutes == 1 ? "min" : "mins");
            if (tsTimeDifference.Seconds > 5)
                return string.Format("{0} secs ago", tsTimeDifference.Seconds);
            if (tsTimeDifference.Seconds <= 5)
                return "just now";
            return string.Empty;
        }
        #endregion
    }
}
