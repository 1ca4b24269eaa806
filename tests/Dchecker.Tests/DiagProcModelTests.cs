using System.Collections.Generic;
using Dchecker.Models;
using Dchecker.Properties;
using Xunit;

namespace Dchecker.Tests
{
    public class DiagProcModelTests
    {
        private static LabelDefine Label(int index, int diagType, string value)
        {
            var ld = new LabelDefine("");
            ld.Index = index;
            ld.DiagType = diagType;
            ld.ConvertedValue = value;
            return ld;
        }

        private static List<DiagProcModel.DiagResult> Diagnose(params LabelDefine[] labels)
        {
            using (var model = new DiagProcModel(new SystemSettings(), new SamplingInfo("")))
            {
                return model.Diagnosis("2024/05/01 10:00:00", new List<LabelDefine>(labels));
            }
        }

        [Fact]
        public void LiveLabelsGiveOneResultPerDiagnosedLogicAndMissingValueFails()
        {
            // The live caller passes every label; DiagType 0 takes no part. A value that did not
            // convert (null) fails like a missing one.
            var results = Diagnose(Label(1, 0, "7"), Label(2, 3, "25.5"), Label(3, 12, "---"), Label(4, 5, null));

            Assert.Equal(3, results.Count);
            Assert.False(results[2].Judge);
            DiagProcModel.DiagResult r3 = results[0], r12 = results[1];
            Assert.Equal(new[] { 3, 12 }, new[] { r3.LogicId, r12.LogicId });
            Assert.Equal(new[] { 2, 3 }, new[] { r3.DataIndex, r12.DataIndex });
            Assert.True(r3.Judge);
            Assert.False(r12.Judge);
            Assert.Equal("25.5", r3.ValStr);
            Assert.Equal("2024/05/01 10:00:00", r12.DiagTime);
            Assert.Equal(1, r12.Count);
            Assert.Empty(r12.DiagName);
            Assert.Equal(Resources.DiagCond12, r12.JudgeCond);
            Assert.Equal(Resources.DiagRemarks12, r12.JudgeCond2);
        }
    }
}
