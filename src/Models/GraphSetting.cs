/*
 * Stores serializable chart axis limits: a minimum and maximum for three Y axes, an X axis range
 * and a begin time. IsChanged compares the settings without LastUpdate, and Clone copies the
 * arrays so the copy and the original can be edited separately.
 */
using System;


namespace Dchecker.Models
{
    [Serializable]
    public class GraphSetting
    {
        [NonSerialized]
        public const int YAxisCount = 3;

        /// <summary>
        /// Index 0 is %RH, 1 is hPa and 2 is ppmV, as set in the constructor. The limits for one
        /// axis share the same index in both arrays.
        /// </summary>
        public double[] YAxisMinVal = new double[YAxisCount];
        public double[] YAxisMaxVal = new double[YAxisCount];
        public double XAxisRange;
        public DateTime BeginTime;
        public DateTime LastUpdate;

        public GraphSetting() {
            YAxisMinVal[0] = 0; YAxisMaxVal[0] = 100; //%RH
            YAxisMinVal[1] = 0; YAxisMaxVal[1] = 1000; //hPa
            YAxisMinVal[2] = 0; YAxisMaxVal[2] = 10000; //ppmV
            XAxisRange = 10; // %

            // Used as the default begin time for the chart.
            BeginTime = new DateTime(1980, 1, 1);

            LastUpdate = DateTime.Now;
        }

        public Boolean IsChanged(GraphSetting gs) {
            if (this.YAxisMinVal[0] != gs.YAxisMinVal[0]) return true;
            if (this.YAxisMaxVal[0] != gs.YAxisMaxVal[0]) return true;
            if (this.YAxisMinVal[1] != gs.YAxisMinVal[1]) return true;
            if (this.YAxisMaxVal[1] != gs.YAxisMaxVal[1]) return true;
            if (this.YAxisMinVal[2] != gs.YAxisMinVal[2]) return true;
            if (this.YAxisMaxVal[2] != gs.YAxisMaxVal[2]) return true;
            if (this.XAxisRange != gs.XAxisRange) return true;
            if (this.BeginTime != gs.BeginTime) return true;
            return false;
        }

        public GraphSetting Clone() {
            // MemberwiseClone copies only the array references, so both arrays are cloned below to
            // keep the copy's limits separate.
            GraphSetting gs = (GraphSetting) MemberwiseClone();
            gs.YAxisMinVal = (double[]) YAxisMinVal.Clone();
            gs.YAxisMaxVal = (double[]) YAxisMaxVal.Clone();
            return gs;
        }
    }
}
