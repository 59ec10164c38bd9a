/*
 * Reports a post as sent when any entry in the history queue equals it.
 */
using BookingPluginForOffice2.Models;
using System.Collections.Concurrent;
using System.Linq;

public sealed class BaseSendingHistoryStrategy : ISendingHistoryStrategy
{
    public bool IsSent(ConcurrentQueue<PostModel> _sendingHistory, PostModel postModel)
    {
        // An empty history returns false.
        if (_sendingHistory.Any(x => x.Equals(postModel)))
        {
            return true;
        }

        return false;
    }
}
