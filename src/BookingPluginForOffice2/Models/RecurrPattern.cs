/*
 * Plain settable copy of the fields of an Outlook recurrence pattern. It uses the Interop enum
 * types for the weekday mask and the recurrence type.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace BookingPluginForOffice2.Models {
    public class RecurrPattern {
        public int DayOfMonth { get; set; }
        /// <summary>
        /// OlDaysOfWeek is a flags enum, so several days can be combined in this one mask.
        /// </summary>
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int Duration { get; set; }
        public DateTime EndTime { get; set; }
        public int Interval { get; set; }
        public int MonthOfYear { get; set; }
        public bool NoEndDate { get; set; }
        public int Occurrences { get; set; }
        public DateTime PatternEndDate { get; set; }
        public DateTime PatternStartDate { get; set; }
        public OlRecurrenceType RecurrenceType { get; set; }
        public DateTime StartTime { get; set; }
    }
}
