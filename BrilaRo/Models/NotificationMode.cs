/*
 * Tells MachineProxy whether to poll for notifications, and at what interval, or to use a socket
 * receiver.
 */
using System;

namespace BrilaRo.Models
{
    public class NotificationMode
    {
        public NotificationMode(bool usePolling, TimeSpan pollingInterval)
        {
            UsePolling = usePolling;
            PollingInterval = pollingInterval;
        }

        public bool UsePolling { get; private set; }

        public TimeSpan PollingInterval { get; private set; }
    }
}
