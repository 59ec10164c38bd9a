/*
 * Helper kinds with fixed numbers. Unset members count on from 8, so Word is 9, Excel 10 and
 * OutlookDesktopAgendaEvent 12.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum HelperType
    {
        ArcGIS = 8,
        Word,
        Excel,
        OutlookDesktopEmail,
        OutlookDesktopAgendaEvent,
        OutlookDesktopInboxEmail = 17,
        PowerPoint = 20
    }
}
