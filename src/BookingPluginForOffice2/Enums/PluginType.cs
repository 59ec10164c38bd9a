/*
 * Lists the Office hosts for the add-in, implicitly numbered 0 to 3.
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
