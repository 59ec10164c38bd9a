/*
 * Builds a list of recipients from an Outlook recipient collection and returns their addresses or
 * names as joined strings, optionally filtered by recipient type. The constructor reads everything
 * from Outlook up front, so GetEmails, GetNames and Equals work only on the copied list. Equality
 * compares the full joined address string, so the same addresses in a different order are not
 * equal, and names and types are ignored.
 */
#nullable enable
using BookingPluginForOffice2.Enums;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Email recipient list class.
    /// </summary>
    public class EmailRecipientList : IEquatable<EmailRecipientList> {
        private List<EmailRecipient> Items { get; set; }
        public EmailRecipientList(IEnumerable recipients) {
            Items = new List<EmailRecipient>();
            // Any failure while reading recipients is swallowed and leaves the list empty. Items
            // is replaced only after ToList has run the whole lazy query, so a failure partway
            // through never leaves a partial list.
            try {
                if (recipients == null) return;
                IEnumerable<EmailRecipient> result = recipients
                .Cast<Recipient>()
                .Select(x => {
                    var accessor = x.PropertyAccessor;
                    // The address is the string form of a MAPI property read through the
                    // PropertyAccessor. Single quotes are stripped from display names, and a null
                    // or empty name becomes an empty string.
                    return new EmailRecipient {
                        EmailAddress = accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString(),
                        Name = !string.IsNullOrEmpty(x.Name) ? x.Name.Replace("'", "") : string.Empty,
                        RecipientType = ConvertRecipientType(x.Type)
                    };
                });
                if (result != null) {
                    Items = result.ToList();
                }

            }
            catch {
            }
        }
        /// <summary>
        /// CC and BCC codes map to their own values. Every other code becomes To.
        /// </summary>
        private EnumEmailRecipientType ConvertRecipientType(int type) {
            switch (type) {
                case (int)OlMailRecipientType.olCC:
                    return EnumEmailRecipientType.Cc;
                case (int)OlMailRecipientType.olBCC:
                    return EnumEmailRecipientType.Bcc;
                default:
                    return EnumEmailRecipientType.To;
            }
        }

        /// <summary>
        /// Retrive email addresses of specified Type or from the entire list
        /// </summary>
        /// <param name="type"></param>
        /// <returns>All Email Addresses divided by separator ',' </returns>
        public string GetEmails(EnumEmailRecipientType? type = null) {
            // An empty list gives an empty string. Entries are joined with a comma and a space,
            // for example "a@x, b@y".
            if (Items == null || !Items.Any()) return "";

            if (type == null) {
                return string.Join(", ", Items.Select(x => x.EmailAddress));
            }
            // If no entry has the requested type, the result is an empty string.
            return string.Join(", ", Items.Where(x => x.RecipientType == type).Select(x => x.EmailAddress));
        }

        /// <summary>
        /// Retrive Display names of specified Type or from the entire list
        /// </summary>
        /// <param name="type"></param>
        /// <returns>All display names divided by separator ',' </returns>
        public string GetNames(EnumEmailRecipientType? type = null) {
            if (Items == null || !Items.Any()) return "";

            if (type == null) {
                return string.Join(", ", Items.Select(x => x.Name));
            }
            return string.Join(", ", Items.Where(x => x.RecipientType == type).Select(x => x.Name));
        }

        public bool Equals(EmailRecipientList? other) {
            if (other is null) return false;
            return GetEmails() == other.GetEmails();
        }
    }
}
