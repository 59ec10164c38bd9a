/*
 * Reports a post as sent only when it equals the newest queued history entry of the Outlook
 * desktop agenda event helper type.
 */
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using System.Collections.Concurrent;
using System.Linq;

public sealed class OutlookDesktopAgendaEventSendingHistoryStrategy : ISendingHistoryStrategy
{
    public bool IsSent(ConcurrentQueue<PostModel> _sendingHistory, PostModel postModel)
    {
        // A null history or no matching entry leaves entry null, giving false.
        var entry = _sendingHistory?.LastOrDefault(x => x.HelperType == HelperType.OutlookDesktopAgendaEvent);

        if (entry != null)
        {
            if (entry.Equals(postModel))
            {
                return true;
            }
        }

        return false;   
    }
}
