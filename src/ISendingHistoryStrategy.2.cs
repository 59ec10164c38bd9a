/*
 * Contract that decides whether a PostModel counts as already sent, checked against a concurrent
 * queue of earlier posts.
 */
using System.Collections.Concurrent;

using BookingPluginForOffice2.Models;

public interface ISendingHistoryStrategy
{
    bool IsSent(ConcurrentQueue<PostModel> _sendingHistory, PostModel postModel);
}
