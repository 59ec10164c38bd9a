/*
 * Numbers each kind of email recipient from one, so zero matches no member.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum EnumEmailRecipientType
    {
        To = 1,
        Cc = 2,
        Bcc = 3,
    }
}
