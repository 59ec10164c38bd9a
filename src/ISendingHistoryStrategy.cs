/*
 * Decides whether a post counts as sent, given a concurrent sending history queue.
 */
using BookingPluginForOffice2.Models;
using System.Collections.Concurrent;

public interface ISendingHistoryStrategy
{
    bool IsSent(ConcurrentQueue<PostModel> _sendingHistory, PostModel postModel);
}
