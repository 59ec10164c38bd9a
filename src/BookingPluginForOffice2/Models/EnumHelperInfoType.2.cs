/*
 * Kinds of item information. Only Other has an explicit value (0), and the rest count up in
 * declared order, so ResponseStatus is 25. Inserting a member anywhere shifts every number after
 * it.
 */
namespace BookingPluginForOffice2.Models
{
    public enum EnumHelperInfoType
    {
        Other = 0,
        Name,
        Description,
        Version,
        Status,
        Subject,
        Body,
        Recipient,
        Attendee,
        FileName,
        Hidden,
        RevisionNr,
        FilePath,
        Sender,
        RecipientName,
        SenderName,
        CustomField1,
        Number,
        RecipientTo,
        RecipientNameTo,
        RecipientCc,
        RecipientNameCc,
        Sensitivity,
        AttendeeOptional,
        IsOnlineMeeting,
        ResponseStatus
    }
}
