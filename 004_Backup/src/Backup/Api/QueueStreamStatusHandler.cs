/*
 * Status handler that carries a queue of files and always reports a count of zero.
 */
using System;
using System.Collections.Generic;

namespace Backup.Api
{
    public class QueueStreamStatusHandler : StatusHandler
    {
        private QueueStream<ApiFile> queue;

        public QueueStreamStatusHandler(TimeSpan updateInterval)
            : base(updateInterval)
        {
            Queue = new QueueStream<ApiFile>();
        }

        public QueueStream<ApiFile> Queue
        {
            get { return queue; }
            set { queue = value; }
        }

        public override double Count
        {
            get
            {
                return 0;
            }
            // The setter ignores assignments, so callers such as Restore that set Count have no
            // effect here.
            internal set //to overwrite access
            {
            }
        }
    }
}
