/*
 * Stops every job in a sequence of data push jobs. The sequence is copied to a list before the
 * loop, a null sequence does nothing, null entries are skipped, and Stop is called on each
 * remaining entry.
 */
using Privotec.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Jalsavan.Sdk
{
    public static class PushJobsExtension
    {
        /// <summary>
        /// 将所有job任务停止
        /// </summary>
        /// <param name="push_jobs"></param>
        public static void Stop(this IEnumerable<DataPushJob> push_jobs)
        {
            if (push_jobs != null)
            {
                push_jobs.ToList().ForEach(job =>
                {
                    if (job != null)
                    {
                        job.Stop();
                    }
                });
            }
        }
    }
}
