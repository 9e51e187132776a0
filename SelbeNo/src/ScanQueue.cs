using System.Collections.Generic;

namespace SelbeNo
{
    /// <summary>
    /// The queue of scans waiting for the active screen (GlobalInfo.gblScans). The scanner driver
    /// adds to it, possibly from its own thread, and the screen drains it on the UI thread, so
    /// every member takes the same lock.
    /// </summary>
    public class ScanQueue<T>
    {
        private readonly Queue<T> Scans = new Queue<T>();

        public void AddToQueue(T Scan)
        {
            lock (Scans)
            {
                Scans.Enqueue(Scan);
            }
        }

        public int Count
        {
            get
            {
                lock (Scans)
                {
                    return Scans.Count;
                }
            }
        }

        /// <summary>
        /// Takes the oldest scan; callers check Count first.
        /// </summary>
        public T Dequeue()
        {
            lock (Scans)
            {
                return Scans.Dequeue();
            }
        }
    }
}
