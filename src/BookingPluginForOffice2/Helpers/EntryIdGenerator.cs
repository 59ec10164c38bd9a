/*
 * Builds an id for an Outlook mail item from its trimmed ConversationID and EntryID, URI-escaping
 * each so characters such as ':' or spaces become percent codes (e.g. "a b" gives "a%20b"). When
 * both are blank it returns a temp_ GUID that differs on every call.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace BookingPluginForOffice2.Helpers
{
	internal static class EntryIdGenerator
	{
		public static string CreateForEmail(MailItem mailItem)
		{
			// mail might not have valid message-id, sender and recipients
			// to workaround this create mail id using conversationID
			// and entryID
			string conversationId = mailItem.ConversationID?.Trim() ?? "";
			string entryId = mailItem.EntryID?.Trim() ?? "";
			if (String.IsNullOrWhiteSpace(conversationId) &&
			    String.IsNullOrWhiteSpace(entryId))
			{
				// no usable data in mail item
				return $"temp_{Guid.NewGuid()}";
			}
			string escapedConversationId = Uri.EscapeDataString(conversationId);
			string escapedEntryId = Uri.EscapeDataString(entryId);
			return $"email_convid:{escapedConversationId}_entryid:{escapedEntryId}";
		}
	}
}
