/*
 * Holds a date range to delete from, plus the ids to keep.
 */
using System;

namespace BookingPluginForOffice2.Models {
    public class SyncDeleteHelperModel {
        public DateTime DeleteFrom { get; set; }

        public DateTime DeleteTo { get; set; }

        public String[] IdsToKeep { get; set; }
    }
}
