using System;
using System.Collections.Generic;
using System.Linq;


namespace Dchecker.Models
{
    /// <summary>
    /// One recording (map) of a customer: the detected system, its units and the logging progress.
    /// </summary>
    [Serializable]
    public class SamplingInfo
    {
        [NonSerialized]
        public const String FILENAME = "SamplingInfo.dat";

        public string DataKey;
        public string MapName;
        public string SystemName;
        public string Protocol;
        public string LabelDefineName;
        public string OutdoorUnitModel;
        public string OutdoorUnitLoc;
        public CustomerInfo CustomerInfo;
        public GraphSetting GraphSetting;

        public int LogInterval;
        public long LogPeriod;
        public int LogCounter;
        public string LogStartTime;
        public string LogEndTime;
        public bool LoggingDone;
        public bool BlnSoftVerChk;
        public bool OldDchecker;

        public int IndoorUnitMax;
        public int IndoorUnitNum;
        public List<byte> IndoorUnitAdr;
        public List<string> IndoorUnitModel;
        public List<string> IndoorUnitLoc;
        public int BoostUnitMax;
        public int BoostUnitNum;
        public List<byte> BoostUnitAdr;
        public List<string> BoostUnitModel;
        public List<string> BoostUnitLoc;

        public SamplingInfo(string dataKey) {
            DataKey = dataKey;
            MapName = "";
            SystemName = "";
            Protocol = "";
            LabelDefineName = "";
            OutdoorUnitModel = "";
            OutdoorUnitLoc = "";
            CustomerInfo = null;
            GraphSetting = new GraphSetting();
            IndoorUnitAdr = new List<byte>();
            IndoorUnitModel = new List<string>();
            IndoorUnitLoc = new List<string>();
            BoostUnitAdr = new List<byte>();
            BoostUnitModel = new List<string>();
            BoostUnitLoc = new List<string>();
            Reset();
        }

        /// <summary>
        /// Clears the logging progress, so a new recording starts from its first sample.
        /// </summary>
        public void Reset() {
            LogCounter = 0;
            LogStartTime = "";
            LogEndTime = "";
            LoggingDone = false;
        }

        /// <summary>
        /// True when a freshly detected info describes the same system: the same units at the same
        /// addresses.
        /// </summary>
        public Boolean Verify(SamplingInfo si) {
            if (si == null) return false;
            if (this.IndoorUnitNum != si.IndoorUnitNum) return false;
            if (this.BoostUnitNum != si.BoostUnitNum) return false;
            if (!this.IndoorUnitAdr.SequenceEqual(si.IndoorUnitAdr)) return false;
            if (!this.BoostUnitAdr.SequenceEqual(si.BoostUnitAdr)) return false;
            return true;
        }

        public Boolean IsChanged(SamplingInfo si) {
            if (si == null) return true;
            if (this.DataKey != si.DataKey) return true;
            if (this.MapName != si.MapName) return true;
            if (this.SystemName != si.SystemName) return true;
            if (this.Protocol != si.Protocol) return true;
            if (this.LabelDefineName != si.LabelDefineName) return true;
            if (this.OutdoorUnitModel != si.OutdoorUnitModel) return true;
            if (this.OutdoorUnitLoc != si.OutdoorUnitLoc) return true;
            if (this.LogInterval != si.LogInterval) return true;
            if (this.LogPeriod != si.LogPeriod) return true;
            if (this.LogCounter != si.LogCounter) return true;
            if (this.LogStartTime != si.LogStartTime) return true;
            if (this.LogEndTime != si.LogEndTime) return true;
            if (this.LoggingDone != si.LoggingDone) return true;
            if (!Verify(si)) return true;
            if (!this.IndoorUnitModel.SequenceEqual(si.IndoorUnitModel)) return true;
            if (!this.IndoorUnitLoc.SequenceEqual(si.IndoorUnitLoc)) return true;
            if (!this.BoostUnitModel.SequenceEqual(si.BoostUnitModel)) return true;
            if (!this.BoostUnitLoc.SequenceEqual(si.BoostUnitLoc)) return true;
            if ((this.GraphSetting == null) != (si.GraphSetting == null)) return true;
            if (this.GraphSetting != null && this.GraphSetting.IsChanged(si.GraphSetting)) return true;
            return false;
        }

        public SamplingInfo Clone() {
            SamplingInfo si = (SamplingInfo)MemberwiseClone();
            si.CustomerInfo = CustomerInfo?.Clone();
            si.GraphSetting = GraphSetting?.Clone();
            si.IndoorUnitAdr = new List<byte>(IndoorUnitAdr);
            si.IndoorUnitModel = new List<string>(IndoorUnitModel);
            si.IndoorUnitLoc = new List<string>(IndoorUnitLoc);
            si.BoostUnitAdr = new List<byte>(BoostUnitAdr);
            si.BoostUnitModel = new List<string>(BoostUnitModel);
            si.BoostUnitLoc = new List<string>(BoostUnitLoc);
            return si;
        }
    }
}
