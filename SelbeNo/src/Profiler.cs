/*
 * Times named code sections between Start and Finish. For each name it keeps a sample count,
 * total, minimum, maximum and a list of single durations, and Close writes these as a summary log.
 * Names are upper-cased, so "load" and "LOAD" share one record. Open must come first to set the
 * file name. Close rewrites that file with the summary, or deletes it when Finish was never
 * called, and then drops every record. Durations are DateTime ticks (100-nanosecond units) held as
 * doubles.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;





namespace SelbeNo

{
    public class Profiler
    {
     
        private const int bufferSize = 1000;

        /// <summary>
        /// This struct lives in an array, so assignments through mvarProfileLogs[i] change the
        /// stored element, not a copy.
        /// </summary>
        private struct profileStructure
        {
            public double timeStart;
            public double timeEnd;
            public double sumTime;
            public double minTime;
            public double maxTime;
            public StringBuilder timeRecords;
            public int samples;
            public string profileName;
        }
        private profileStructure[] mvarProfileLogs;
        private string mvarFileName;
        private bool mvarHasContent;

        /// <summary>
        /// A repeated Start before Finish just moves the start time.
        /// </summary>
        public void Start(string eModule)
        {
            int i = 0;

            i = Find(eModule);
            mvarProfileLogs[i].timeStart = DateTime.Now.Ticks;
        }

        public void Finish(string eModule)
        {
            double nTime = 0;
            string csTime = null;
            int i = 0;

            i = Find(eModule);
            mvarProfileLogs[i].timeEnd = DateTime.Now.Ticks;
            // The duration runs from the latest Start of this name; Finish on a new name with no
            // Start measures from tick zero.
            nTime = mvarProfileLogs[i].timeEnd - mvarProfileLogs[i].timeStart;
            mvarProfileLogs[i].samples = mvarProfileLogs[i].samples + 1;
            mvarProfileLogs[i].sumTime = mvarProfileLogs[i].sumTime + nTime;

            if (nTime > mvarProfileLogs[i].maxTime)
                mvarProfileLogs[i].maxTime = nTime;

            if (nTime < mvarProfileLogs[i].minTime)
                mvarProfileLogs[i].minTime = nTime;

            // Single durations are appended only while the text is more than 8 characters below
            // the builder's capacity, which starts at bufferSize. A duration of 12345 ticks is
            // written as "12345.000".
            if (mvarProfileLogs[i].timeRecords.Length < mvarProfileLogs[i].timeRecords.Capacity - 8)
            {
                csTime = nTime.ToString("00.000");

                if (mvarProfileLogs[i].timeRecords.Length > 0)
                    mvarProfileLogs[i].timeRecords.Append(", ");

                mvarProfileLogs[i].timeRecords.Append(csTime);
            }

            mvarHasContent = true;
        }

        /// <summary>
        /// Builds the name as fileName, an underscore, a 14-digit local timestamp and ".log". It
        /// replaces any existing file and writes a creation line.
        /// </summary>
        public void Open(string fileName)
        {
            string dtTime = null;

            dtTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            mvarFileName = fileName + "_" + dtTime + ".log";

            var fi = new FileInfo(mvarFileName);
            if (fi.Exists)
            {
                fi.Delete();
            }

            using (StreamWriter sw = new StreamWriter(mvarFileName, false))
            {
                sw.WriteLine("Created at: " + Convert.ToString(DateTime.Now));
                sw.WriteLine(string.Empty);
                sw.Close();
            }
            // Only a later Finish marks the log as worth keeping.
            mvarHasContent = false;
        }

        public void Close()
        {
            int i = 0;
            string tStr = null;
            double qualifiedTime = 0;

            if (mvarHasContent)
            {
                // Opened with append false, so the summary replaces the header written by Open.
                using (StreamWriter sw = new StreamWriter(mvarFileName, false))
                {
                    sw.WriteLine(string.Empty);
                    sw.WriteLine("SUMMARY:");
                    sw.WriteLine(string.Empty);

                    for (i = 0; i < mvarProfileLogs.Length; i++)
                    {
                        sw.WriteLine(mvarProfileLogs[i].profileName + ":");
                        sw.WriteLine(" Samples: " + Convert.ToString(mvarProfileLogs[i].samples));

                        if (mvarProfileLogs[i].samples > 0)
                        {
                            sw.WriteLine("   Single: " + mvarProfileLogs[i].timeRecords.ToString());
                            tStr = mvarProfileLogs[i].minTime.ToString("00.000");
                            sw.WriteLine("   Minimum: " + Convert.ToString(tStr));
                            tStr = mvarProfileLogs[i].maxTime.ToString("00.000");
                            sw.WriteLine("   Maximum: " + Convert.ToString(tStr));
                            qualifiedTime = mvarProfileLogs[i].sumTime / mvarProfileLogs[i].samples;
                            tStr = qualifiedTime.ToString("00.000");

                            // With more than two samples, one maximum and one minimum are removed
                            // from the total. Durations 10, 20, 30 and 100 give an average of 40
                            // and a qualified average of (160 - 100 - 10) / 2 = 25.
                            if (mvarProfileLogs[i].samples > 2)
                            {
                                sw.WriteLine(" Average: " + Convert.ToString(tStr));

                                mvarProfileLogs[i].sumTime = mvarProfileLogs[i].sumTime - mvarProfileLogs[i].maxTime;
                                mvarProfileLogs[i].sumTime = mvarProfileLogs[i].sumTime - mvarProfileLogs[i].minTime;
                                qualifiedTime = mvarProfileLogs[i].sumTime / (mvarProfileLogs[i].samples - 2);
                                tStr = qualifiedTime.ToString("00.000");
                                sw.WriteLine(" Qualified Average: " + Convert.ToString(tStr));
                            }
                            else
                            {
                                sw.WriteLine(" Average: " + Convert.ToString(tStr));
                            }
                        }
                    }

                    sw.WriteLine(string.Empty);
                    sw.Close();
                }
            }
            else
            {
                var fi = new FileInfo(mvarFileName);
                if (fi.Exists)
                {
                    fi.Delete();
                }
            }
            // Records are dropped so later timings start a new set; the file name is kept.
            mvarProfileLogs = null;
        }

        /// <summary>
        /// Searches linearly by upper-cased name. A new name grows the array by one, and after a
        /// full loop i equals the old length, which becomes the new index.
        /// </summary>
        private int Find(string eModule)
        {
            int i = 0;
            string eViewStr = null;

            if (mvarProfileLogs == null)
            {
                mvarProfileLogs = new profileStructure[1];
                Create(0, eModule.ToUpper());
                return 0;
            }


            eViewStr = eModule.ToUpper();
            for (i = 0; i < mvarProfileLogs.Length; i++)
            {
                if (mvarProfileLogs[i].profileName == eViewStr)
                    return i;
            }

            Array.Resize(ref mvarProfileLogs, i + 1);
            Create(i, eModule.ToUpper());
            return i;
        }

        private void Create(int index, string name)
        {
            mvarProfileLogs[index].profileName = name.ToUpper();
            mvarProfileLogs[index].maxTime = 0;
            // MaxValue and 0 make the first sample become both the minimum and the maximum.
            mvarProfileLogs[index].minTime = double.MaxValue;
            mvarProfileLogs[index].samples = 0;
            mvarProfileLogs[index].sumTime = 0;
            mvarProfileLogs[index].timeRecords = new StringBuilder(bufferSize);
        }
    }


}
