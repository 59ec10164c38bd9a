/*
 * Starts queued request tasks one at a time, in the order they were added, on a single background
 * consumer. Start does not wait, so the requests then run concurrently. RunTaskQueue must be
 * called before FinishTaskQueue, and AddTask throws once FinishTaskQueue has run.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace BookingPluginForOffice2.Infrastructure
{
    public class TaskQueue
    {
        private readonly BlockingCollection<SendToApiTask> _taskQueue = new BlockingCollection<SendToApiTask>();

        private Task _mainTask;

        public void AddTask(SendToApiTask task)
        {
            _taskQueue.Add(task);
        }

        public void RunTaskQueue()
        {
            _mainTask = Task.Run(() =>
            {
                foreach (var task in _taskQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        // Start throws if the task was already started or was not created
                        // unstarted; that error is reported through the task's failure event.
                        task.Task.Start();
                    }
                    catch (Exception ex)
                    {
                        task.FireFailureEvent(ex.Message);
                    }
                }
            });
        }

        public void FinishTaskQueue()
        {
            try
            {
                _taskQueue.CompleteAdding();
                _mainTask.Wait();
            }
            catch 
            {
                // ignored
            }
        }
    }
}
