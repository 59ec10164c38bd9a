using BookingPluginForOffice2.Enums;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Email recipient.
    /// </summary>
    public class EmailRecipient {
        /// <summary>
        /// User Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// User Email Address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Recipient Type
        /// </summary>
        public EnumEmailRecipientType RecipientType { get; set; }
    }
}
