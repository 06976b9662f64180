using System;

namespace PelmeRia.Definitions 
{
    public class PelmeRiaHoliday 
    {
        public DateTime Date;

        public PelmeRiaHoliday(DateTime date) 
        {
            Date = date;
        }

        /// <summary>
        /// Declared without override, so it is used only through a PelmeRiaHoliday reference.
        /// </summary>
        public string ToString() 
        {
            return "Holiday = " + Date.ToString("dd.MM.yyyy");
        }
    }
}
