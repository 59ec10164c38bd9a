/*
 * Labels the kind of information attached to a tracked item. Other is fixed at zero and the rest
 * follow implicitly, Name being 1 and ResponseStatus 25, so inserting a member mid-list renumbers
 * everything after it.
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
