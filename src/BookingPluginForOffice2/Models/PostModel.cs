#nullable enable
using BookingPluginForOffice2.Enums;
using System;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// A single time booking sent to the service.
    /// </summary>
    public class PostModel : IEquatable<PostModel> {
        /// <summary>
        /// Helper Id.
        /// </summary>
        public long HelperId { get; set; }

        /// <summary>
        /// Amount of time to be reported.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Date of the activity.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Extended information.
        /// </summary>
        public string? HelperInfo1 { get; set; }

        /// <summary>
        /// Extended information.
        /// </summary>
        public string? HelperInfo2 { get; set; }

        /// <summary>
        /// Extended information.
        /// </summary>
        public string? HelperInfo3 { get; set; }

        /// <summary>
        /// Helper Type.
        /// </summary>
        public HelperType HelperType { get; set; }

        /// <summary>
        /// External Object Id.
        /// </summary>
        public string? ExternalId { get; set; }

        /// <summary>
        /// Session Id.
        /// </summary>
        public Guid? SessionId { get; set; }

        /// <summary>
        /// Flag indicating wich ones of the additional informations should be reported.
        /// </summary>
        public HelperInfoModel[] HelperInformation { get; set; }
        /// <summary>
        /// Copy of an Outlook recurrence pattern so a booking can carry it without holding a COM
        /// object.
        /// </summary>
        public RecurrPattern? RecurrencePattern { get; set; }
        public int? RecurrenceState { get; set; }
        /// <summary>
        /// Equality ignores HelperId, SessionId, the recurrence fields and ExternalClientInfo, so
        /// two bookings that differ only there count as equal. Passing null throws.
        /// </summary>
        public bool Equals(PostModel other) {
            return
                Amount == other.Amount
                && Date == other.Date
                && HelperInfo1 == other.HelperInfo1
                && HelperInfo2 == other.HelperInfo2
                && HelperInfo3 == other.HelperInfo3
                && HelperType == other.HelperType
                && ExternalId == other.ExternalId;
        }

        public string? ExternalClientInfo { get; set; }
    }
}
