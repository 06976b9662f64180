/*
 * Holds one date; ToString renders it as "Holiday = " followed by two-digit day, two-digit month
 * and four-digit year, separated by dots.
 */
using PelmeRia.Manager;
using System;

namespace PelmeRia
{
    public class PelmeRiaHoliday
    {
        public DateTime Date;

        public PelmeRiaHoliday(DateTime date) => Date = date;

        public string ToString() => "Holiday = " + Date.ToString("dd.MM.yyyy");
    }
}
