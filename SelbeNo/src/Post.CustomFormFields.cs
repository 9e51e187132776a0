using System.Collections.Generic;
using System.Globalization;

namespace SelbeNo
{
    /// <summary>
    /// Writes custom form fields of orders, jobs and other records on the server (EDITCF).
    /// </summary>
    public static partial class Post
    {
        private struct CFFWrite
        {
            public string CFFType;
            public string CFFName;
            public string Info;
            public string[] Keys;
        }

        private static List<CFFWrite> DelayedCFF = new List<CFFWrite>();

        /// <summary>
        /// While set, WriteCFF only queues its fields; WriteDelayedCFF writes them all in one post.
        /// Clear does not touch the queue.
        /// </summary>
        public static bool WriteCFFDelayed;

        public static bool WriteCFF(string CFFType, string CFFName, string Info, string Key)
        {
            return WriteCFF(CFFType, CFFName, Info, new string[] { Key });
        }

        public static bool WriteCFF(string CFFType, string CFFName, decimal Info, string[] Keys)
        {
            return WriteCFF(CFFType, CFFName, Info.ToString(CultureInfo.InvariantCulture), Keys);
        }

        /// <summary>
        /// Writes the field CFFName of the CFFType record found by Keys (an order and its line, a
        /// job...).
        /// </summary>
        public static bool WriteCFF(string CFFType, string CFFName, string Info, string[] Keys)
        {
            CFFWrite w = new CFFWrite();
            w.CFFType = CFFType;
            w.CFFName = CFFName;
            w.Info = Info;
            w.Keys = Keys;
            DelayedCFF.Add(w);
            if (WriteCFFDelayed)
                return true;
            return WriteDelayedCFF();
        }

        /// <summary>
        /// Writes the queued fields and ends the delay.
        /// </summary>
        public static bool WriteDelayedCFF()
        {
            WriteCFFDelayed = false;
            if (DelayedCFF.Count == 0)
                return true;
            gclsXML x = new gclsXML("CustomFormFields");
            AddDevice(x);
            foreach (CFFWrite w in DelayedCFF)
            {
                x.AddLevel("CustomFormField");
                x.AddTag("CFFType", w.CFFType);
                x.AddTag("CFFName", w.CFFName);
                foreach (string Key in w.Keys)
                    x.AddTag("Key", Key);
                x.AddTag("Info", w.Info);
                x.EndLevel();
            }
            x.Close();
            DelayedCFF.Clear();
            return Send("EDITCF", EndParameters(StartParameters()), x.XMLString);
        }
    }
}
