/*
 * Buffers heartbeat messages in a bounded FIFO queue and delivers them one at a time on a single
 * background worker, with a growing pause after failures. Producers call Enqueue and then
 * SendHeartbeatsFromQueue; the latter starts DoWork on the thread pool only when the _pending flag
 * shows no worker running. DoWork takes one message per pass and re-queues it when the send fails
 * or throws. It exits once the queue is empty or the pause has grown past 60 seconds. Queue access
 * and the _pending flag are guarded by _locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Client.Models.Logging;

namespace LanviTro.Auth.Client.Web.Code.Logging
{
    public class ProcessingHeartbeatQueue
    {
        /// <summary>
        /// Progress and error sink supplied by the owner; every diagnostic in this class goes
        /// through it.
        /// </summary>
        private readonly Action<string, Exception> _logAction;
        private readonly int _maxQueueSize;
        private readonly object _locker = new object();
        private readonly IClientLoggingService _clientLoggingService;
        private readonly Queue<HeartbeatMessage> _queue;
        /// <summary>
        /// True while a DoWork worker is active; it is set and cleared only under _locker, so at
        /// most one worker runs at a time.
        /// </summary>
        private bool _pending;
        /// <summary>
        /// Starts unsignaled, is reset when a worker starts and is set when that worker exits.
        /// </summary>
        private readonly ManualResetEvent _pendingEvent = new ManualResetEvent(false);
        /// <summary>
        /// Optional callback run after a worker exits, given the number of send attempts that
        /// returned; AddSendFinishedAction replaces it rather than adding to it.
        /// </summary>
        private Action<int> _sendFinishedAction;

        public ProcessingHeartbeatQueue(Action<string, Exception> logAction, int maxQueueSize, IClientLoggingService clientLoggingService)
        {
            _logAction = logAction;

            _maxQueueSize = maxQueueSize;
            _clientLoggingService = clientLoggingService;
            _queue = new Queue<HeartbeatMessage>();
        }

        public int Count
        {
            get
            {
                lock (_locker)
                {
                    return _queue.Count;
                }
            }
        }

        public void AddSendFinishedAction(Action<int> action)
        {
            _sendFinishedAction = action;
        }

        /// <summary>
        /// When the queue already holds _maxQueueSize items, the oldest is dropped first so the
        /// size stays at the cap; with a cap of 100, the 101st message evicts the first one queued.
        /// </summary>
        public void Enqueue(HeartbeatMessage heartbeat)
        {
            lock (_locker)
            {
                if (_queue.Count >= _maxQueueSize)
                {
                    _queue.Dequeue();
                    _logAction($"Queue contains more then {_maxQueueSize} items. Dequeue one item before Enqueue!", null);
                }

                _queue.Enqueue(heartbeat);
            }
        }

        /// <summary>
        /// Removes and returns up to numOfItems messages in FIFO order under one lock. A shorter
        /// queue yields fewer messages and an empty queue an empty list, never null.
        /// </summary>
        public IEnumerable<HeartbeatMessage> DequeueList(int numOfItems)
        {
            lock (_locker)
            {
                var heartbeatMessages = new List<HeartbeatMessage>();
                var numOfItemsToDequeue = numOfItems;

                if (_queue.Count < numOfItems)
                {
                    numOfItemsToDequeue = _queue.Count;
                }

                for (var i = 0; i < numOfItemsToDequeue; i++)
                {
                    var message = _queue.Dequeue();
                    heartbeatMessages.Add(message);
                }

                return heartbeatMessages;
            }
        }

        /// <summary>
        /// Starts a worker only when none is pending. Calls made while one runs have no effect and
        /// rely on that worker to drain the queue.
        /// </summary>
        public void SendHeartbeatsFromQueue()
        {
            try
            {
                lock (_locker)
                {
                    if (!_pending)
                    {
                        _pendingEvent.Reset();
                        _pending = true;
                        ThreadPool.QueueUserWorkItem(DoWork);
                    }
                }
            }
            catch (Exception ex)
            {
                _logAction($"SendMessagesFromQueue throwed exception!", ex);
            }
        }

        /// <summary>
        /// Worker loop. waitTime is the pause between passes: it is reset to 1000 ms after a
        /// successful send and multiplied by 1.5 after each failure. Starting from 1000, ten
        /// consecutive failures give pauses of 1500, 2250, 3375, 5062, 7593, 11389, 17083, 25624,
        /// 38436 and 57654 ms. The eleventh failure makes it 86481, which is above 60000, so the
        /// loop exits with the message still queued.
        /// </summary>
        public void DoWork(object state)
        {
            var waitTime = 1000; //1s
            var queueName = "HearbeatQueue";
            var totalProcessedItems = 0;

            while (true)
            {
                try
                {
                    var messages = DequeueList(1);

                    // An empty queue yields no message; waitTime then stays unchanged and the
                    // empty check below ends the loop.
                    if (messages != null && messages.Count() == 1)
                    {
                        var isUploaded = false;
                        var heartbeatMessage = messages.ElementAt(0);

                        try
                        {
                            isUploaded = _clientLoggingService.SendHeartbeatMessage(heartbeatMessage);
                            // Counted once the call returns, whether it reported success or not; a
                            // throw skips the count.
                            totalProcessedItems++;
                        }
                        catch (Exception ex)
                        {
                            var exMessage = ex.Message;
                            if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                            {
                                exMessage += ", " + ex.InnerException.Message;
                            }

                            isUploaded = false;
                            _logAction(queueName + " trowed an exception! Message: " + exMessage, null);
                        }

                        // A failed message goes to the back of the queue, behind any newer ones,
                        // and Enqueue may evict it when the queue is full.
                        if (!isUploaded)
                        {
                            Enqueue(heartbeatMessage);

                            //lets wait between 1-60s for each failure
                            waitTime = (int) (waitTime*1.5);
                        }
                        else
                        {
                            //reset time to min
                            waitTime = 1000;
                        }
                    }

                    var timesUp = waitTime > 60000;

                    if (Count == 0 || timesUp)
                    {
                        if (timesUp)
                        {
                            _logAction(queueName + " timesUp reached!", null);
                        }

                        if(Count == 0)
                        {
                            _logAction(queueName + " no more items in queue!", null);
                        }

                        // _pending is cleared under the same lock that SendHeartbeatsFromQueue
                        // checks, so the next trigger after this point starts a new worker.
                        lock (_locker)
                        {
                            _pending = false;
                            _pendingEvent.Set();
                            break;
                        }
                    }

                    // The log line comes after the sleep and uses integer seconds, so a 1500 ms
                    // wait is reported as 1 s.
                    Thread.Sleep(waitTime);
                    _logAction(queueName + " waiting: " + (waitTime / 1000) + " s", null);
                }
                catch (Exception ex)
                {
                    // An exception in one pass is logged, and the loop continues with the next
                    // pass.
                    _logAction(queueName + " DoWork throwed excpetion!", ex);
                }
            } 

            // Reached only after the loop has exited through the break above.
            if (_sendFinishedAction != null)
            {
                _logAction(queueName + " finished!", null);
                _sendFinishedAction(totalProcessedItems);
            }
        }
    }
}
