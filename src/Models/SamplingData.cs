using System;
using System.Collections.Generic;


namespace Dchecker.Models
{
    /// <summary>
    /// One sample: the reply bytes of each command key, stamped yyyyMMddHHmmss.
    /// </summary>
    [Serializable]
    public class SamplingData
    {
        public string Timestamp;
        public SortedDictionary<int, byte[]> Data;

        public SamplingData(string timestamp, SortedDictionary<int, byte[]> data) {
            Timestamp = timestamp;
            Data = data;
        }

        public SamplingData Clone() {
            var data = new SortedDictionary<int, byte[]>();
            if (Data != null) {
                foreach (var pair in Data) {
                    data.Add(pair.Key, (byte[])pair.Value?.Clone());
                }
            }
            return new SamplingData(Timestamp, data);
        }
    }
}
