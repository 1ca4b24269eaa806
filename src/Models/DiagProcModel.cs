// No thresholds of the 37 diagnosis logics are kept here: a label whose value is missing ("---" or
// empty) fails, any value present passes.
using System;
using System.Collections.Generic;
using Dchecker.Properties;

namespace Dchecker.Models
{
    /// <summary>
    /// Diagnoses the labels of one sample. A label takes part when its DiagType is above 0; the
    /// label editor keeps DiagType unique within a definition, so it names the logic (1..37) the
    /// label feeds.
    /// </summary>
    public class DiagProcModel : IDisposable
    {
        /// <summary>
        /// One label's result. DiagName stays empty for the caller to fill from the label, and
        /// prevResult is kept by the caller.
        /// </summary>
        public class DiagResult
        {
            public int LogicId;
            public int DataIndex;
            public string DiagName;
            public string DiagTime;
            public string ValStr;
            public bool Judge;
            public string JudgeCond;
            public string JudgeCond2;
            public int Count;
            public DiagResult prevResult;
        }

        public DiagProcModel(SystemSettings settings, SamplingInfo samplingInfo)
        {
        }

        /// <summary>
        /// One result per label with DiagType above 0, stamped with dateStr. The conditions are the
        /// texts DiagCond and DiagRemarks of the logic; a logic without such a text shows none.
        /// </summary>
        public List<DiagResult> Diagnosis(string dateStr, List<LabelDefine> labels)
        {
            List<DiagResult> results = new List<DiagResult>();
            foreach (LabelDefine ld in labels)
            {
                if (ld.DiagType <= 0) continue;
                results.Add(new DiagResult
                {
                    LogicId = ld.DiagType,
                    DataIndex = ld.Index,
                    DiagName = String.Empty,
                    DiagTime = dateStr,
                    ValStr = ld.ConvertedValue,
                    Judge = !String.IsNullOrEmpty(ld.ConvertedValue) && ld.ConvertedValue != "---",
                    JudgeCond = Resources.ResourceManager.GetString("DiagCond" + ld.DiagType, Resources.Culture) ?? String.Empty,
                    JudgeCond2 = Resources.ResourceManager.GetString("DiagRemarks" + ld.DiagType, Resources.Culture) ?? String.Empty,
                    Count = 1
                });
            }
            return results;
        }

        public void Dispose()
        {
        }
    }
}
