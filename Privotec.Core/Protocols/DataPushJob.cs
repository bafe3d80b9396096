namespace Privotec.Core.Protocols
{
    /// <summary>
    /// A subscription of the quote data centre. Each push raises <see cref="Pushed"/> until the job
    /// is stopped. The id is a 36-character GUID text.
    /// </summary>
    public class DataPushJob
    {
        /// <summary>A job with a new id, whose subclass does the unsubscribing in <see cref="Stop"/>.</summary>
        public DataPushJob()
        {
            ID = Guid.NewGuid().ToString("D");
        }

        /// <summary>A job with the given id; an empty id makes a bad job, which never pushes.</summary>
        protected DataPushJob(string id)
        {
            ID = id;
        }

        public string ID { get; }

        /// <summary>A job without an id never pushes.</summary>
        public bool IsBad => string.IsNullOrEmpty(ID);

        private bool IsStopped { get; set; }

        public event Action<DataPushJob, DataResponse> Pushed;

        /// <summary>Hands a push to the subscribers; a stopped or bad job drops it.</summary>
        public void Push(DataResponse response)
        {
            if (IsStopped || IsBad)
                return;
            Pushed?.Invoke(this, response);
        }

        /// <summary>Ends the subscription; later pushes are dropped. Stopping twice does nothing.</summary>
        public virtual void Stop()
        {
            if (IsStopped)
                return;
            IsStopped = true;
        }
    }
}
