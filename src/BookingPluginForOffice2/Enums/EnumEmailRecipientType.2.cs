/*
 * Recipient kinds numbered 1 to 3, matching the numbers OlMailRecipientType uses for To, CC and
 * BCC.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum EnumEmailRecipientType
    {
        To = 1,
        Cc = 2,
        Bcc = 3
    }
}
