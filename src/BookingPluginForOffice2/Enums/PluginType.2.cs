/*
 * Office host kinds numbered 0 to 3 in declared order: Word, Excel, Outlook, then PowerPoint.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum PluginType
    {
        Word,

        Excel,

        Outlook,

        PowerPoint
    }
}
