using System;
using System.Collections.Generic;


namespace Dchecker.Models
{
    /// <summary>
    /// One label of a label definition: where its bytes sit in a sample (DataId, unit address,
    /// Offset, Bytes), how they convert (ConvId, FormatStr), how it is shown, and its last value.
    /// </summary>
    [Serializable]
    public class LabelDefine
    {
        public int Index;
        public string DataId;
        public int Offset;
        public int Bytes;
        public int ConvId;
        public string FormatStr;
        public string DataKind;
        public bool Enabled;
        public bool IsDisplay;
        public bool IsDispLog;
        public string LabelStr;
        public string OriginalLabelStr;
        public int IsDispGraph;
        public int IsGraphLog;
        public int YAxis;
        public int IndoorUnitAdr;
        public int BitPos;
        public int Group;
        public int DataType;
        public int MobFld1;
        public int DiagType;
        public int LabelId;
        public string ConvertedValue;
        public double DoubleValue;

        public LabelDefine(string dataId) {
            Index = 0;
            DataId = dataId;
            FormatStr = "";
            DataKind = "";
            Enabled = true;
            IsDisplay = true;
            LabelStr = "";
            OriginalLabelStr = "";
            IsDispGraph = -1;
            YAxis = -1;
            IndoorUnitAdr = -1;   // outdoor unit
            BitPos = -1;
            DataType = -1;
            LabelId = -1;
            ConvertedValue = "";
            DoubleValue = double.NaN;
        }

        /// <summary>
        /// A line of the label-text file split at its commas (the fields SaveLabelDefine writes),
        /// numbered with index.
        /// </summary>
        public static LabelDefine ConvertFromArray(int index, List<string> items) {
            LabelDefine ld = new DataConvModel(new SamplingInfo("")).ParseLabelDefineLine(string.Join(",", items))
                             ?? new LabelDefine(items.Count > 0 ? items[0] : "");
            ld.Index = index;
            return ld;
        }

        public static string RemoveNgChar(string str) {
            return FileIO.RemoveNgChar(str);
        }

        public Boolean IsChanged(LabelDefine ld) {
            if (ld == null) return true;
            if (this.DataId != ld.DataId) return true;
            if (this.Offset != ld.Offset) return true;
            if (this.Bytes != ld.Bytes) return true;
            if (this.ConvId != ld.ConvId) return true;
            if (this.FormatStr != ld.FormatStr) return true;
            if (this.DataKind != ld.DataKind) return true;
            if (this.Enabled != ld.Enabled) return true;
            if (this.IsDisplay != ld.IsDisplay) return true;
            if (this.IsDispLog != ld.IsDispLog) return true;
            if (this.LabelStr != ld.LabelStr) return true;
            if (this.IsDispGraph != ld.IsDispGraph) return true;
            if (this.IsGraphLog != ld.IsGraphLog) return true;
            if (this.YAxis != ld.YAxis) return true;
            if (this.IndoorUnitAdr != ld.IndoorUnitAdr) return true;
            if (this.BitPos != ld.BitPos) return true;
            if (this.Group != ld.Group) return true;
            if (this.DataType != ld.DataType) return true;
            if (this.MobFld1 != ld.MobFld1) return true;
            if (this.DiagType != ld.DiagType) return true;
            if (this.LabelId != ld.LabelId) return true;
            return false;
        }

        /// <summary>
        /// Takes every member of ld, so this entry reads as ld wherever it is shared.
        /// </summary>
        public void MemberCopy(LabelDefine ld) {
            this.Index = ld.Index;
            this.DataId = ld.DataId;
            this.Offset = ld.Offset;
            this.Bytes = ld.Bytes;
            this.ConvId = ld.ConvId;
            this.FormatStr = ld.FormatStr;
            this.DataKind = ld.DataKind;
            this.Enabled = ld.Enabled;
            this.IsDisplay = ld.IsDisplay;
            this.IsDispLog = ld.IsDispLog;
            this.LabelStr = ld.LabelStr;
            this.OriginalLabelStr = ld.OriginalLabelStr;
            this.IsDispGraph = ld.IsDispGraph;
            this.IsGraphLog = ld.IsGraphLog;
            this.YAxis = ld.YAxis;
            this.IndoorUnitAdr = ld.IndoorUnitAdr;
            this.BitPos = ld.BitPos;
            this.Group = ld.Group;
            this.DataType = ld.DataType;
            this.MobFld1 = ld.MobFld1;
            this.DiagType = ld.DiagType;
            this.LabelId = ld.LabelId;
            this.ConvertedValue = ld.ConvertedValue;
            this.DoubleValue = ld.DoubleValue;
        }

        public LabelDefine Clone() {
            return (LabelDefine)MemberwiseClone();
        }
    }
}
