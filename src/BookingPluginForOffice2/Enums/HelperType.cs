/*
 * Gives each tracked source an explicit, non-contiguous number: values run 8 to 17, then jump to
 * 20, so any new member needs its own chosen number.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum HelperType
    {
        ArcGIS = 8,
        Word = 9,
        Excel = 10,
        OutlookDesktopEmail = 11,
        OutlookDesktopAgendaEvent = 12,
        OutlookDesktopTask = 13,
        OutlookDesktopNote = 14,
        OutlookDesktopCommunication = 15,
        OutlookDesktopContact = 16,
        OutlookDesktopInboxEmail = 17,
        PowerPoint = 20
    }
}
