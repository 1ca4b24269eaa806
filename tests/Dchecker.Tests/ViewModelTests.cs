using System;
using System.Collections.Generic;
using System.IO;
using Dchecker.Models;
using Dchecker.ViewModels;
using Xunit;

namespace Dchecker.Tests
{
    /// <summary>The view models' rules, as the windows use them (they hold DataProcModel).</summary>
    [Collection("DataProc")]
    public class ViewModelTests
    {
        [Fact]
        public void CustomerIdIsCheckedAndANewCustomerIsSaved()
        {
            var vm = new CustomerInfoDialogViewModel { ProcMode = CustomerInfoDialogViewModel.Mode.ADD };
            vm.Initialize();
            foreach (string id in new[] { "", "_A", "(REC_ONLY)", "A/B" })
            {
                vm.Id = id;
                Assert.False(vm.IsValidId, id);
            }

            vm.Id = "VM-CUST";
            vm.Name = "New customer";
            Assert.True(vm.IsValidId);
            vm.Save();

            Assert.Equal(CustomerInfoDialogViewModel.Result.OK, vm.ProcResult);
            Assert.Equal("New customer", FileIO.GetInstance().ReadCustomerInfo("VM-CUST").Name);
            // Now it is taken.
            Assert.False(vm.IsValidId);
            // Clearing the Id of the saved record is a change.
            vm.Id = "";
            Assert.True(vm.IsChanged());
        }

        [Theory]
        [InlineData(SamplingInfoDialogViewModel.Mode.NEW, "VM-MAP")]
        [InlineData(SamplingInfoDialogViewModel.Mode.REC_ONLY, "(REC_ONLY)")]
        public void ANewMapIsDetectedAndSavedUnderANewKey(SamplingInfoDialogViewModel.Mode mode, string custId)
        {
            SystemSettings ss = FileIO.GetInstance().SysSettings.Clone();
            ss.ComPort = "TCP//127.0.0.1:" + RecordingTests.StartUnit();
            FileIO.GetInstance().SaveSystemSettings(ss);
            if (mode == SamplingInfoDialogViewModel.Mode.NEW)
                FileIO.GetInstance().WriteCustomerInfo(new CustomerInfo(custId));

            // As SamplingInfoDialog does: Initialize when shown, M, the label list, a label, OK.
            var vm = new SamplingInfoDialogViewModel { ProcMode = mode, WorkingCustId = custId };
            vm.Initialize();
            Assert.True(vm.Detect("M"));
            Assert.True(vm.SetupLabelDefCombo() > 0);
            vm.LabelDefFile = vm.LabelDefines[0].Key;
            vm.RefrigerantType = "802";
            vm.Save(true, false);

            Assert.Equal(SamplingInfoDialogViewModel.Result.OK, vm.ProcResult);
            Assert.NotEmpty(vm.WorkingSampInfo.DataKey);
            Assert.Contains(vm.WorkingSampInfo.DataKey, FileIO.GetInstance().GetSampDataList(FileIO.GetInstance().ReadCustomerInfo(custId)));
            // The chosen refrigerant goes into the map's own copy of its labels.
            Assert.True(File.Exists(FileIO.GetInstance().GetSampInfoFolder(vm.WorkingSampInfo) + "\\" + vm.WorkingSampInfo.LabelDefineName + ".ldd"));
        }

        [Fact]
        public void AUnitGridKeepsAValueOfALaterUnitWhenAnEarlierUnitLacksTheLabel()
        {
            var vm = new DataViewWindowViewModel { WorkingSampInfo = new SamplingInfo("") { Protocol = "M" } };
            vm.WorkingSampInfo.IndoorUnitAdr.AddRange(new byte[] { 1, 2, 3 });
            var labels = new List<LabelDefine>
            {
                new LabelDefine("0x40") { IndoorUnitAdr = 1, LabelStr = "[1] Temp", ConvertedValue = "20.0" },
                new LabelDefine("0x40") { IndoorUnitAdr = 3, LabelStr = "[3] Temp", ConvertedValue = "23.0" },
            };
            Assert.True(vm.BuildMultiUnitData(labels, new List<int> { 1, 2, 3 }));
            Assert.Equal(new object[] { "Temp", "20.0", DBNull.Value, "23.0" }, vm.DataTableIndoorUnit.Rows[0].ItemArray);
        }

        [Fact]
        public void OptionsAreNotSavedWithAnAxisMaximumNotAboveItsMinimumOrARateAboveTheDuration()
        {
            var vm = new OptionsWindowViewModel { ProcMode = OptionsWindowViewModel.Mode.NORMAL, ComPort = "COM1", SamplingRate = 10, Y1Max = 100, Y2Max = 100, Y3Max = 100 };
            Assert.NotNull(vm.SaveSettings(false));

            vm.Y2Min = 100;
            Assert.Null(vm.SaveSettings());
            Assert.NotEqual(100, FileIO.GetInstance().SysSettings.DefaultGraphSetting.YAxisMinVal[1]);

            // Refused after every value is taken: the settings in memory stay as they were.
            vm.Y2Min = 0;
            vm.SamplingRate = 300;
            vm.SamplingTimeMins = 1;
            Assert.Null(vm.SaveSettings());
            Assert.NotEqual(300, FileIO.GetInstance().SysSettings.SamplingRate);
            Assert.NotEqual(100, FileIO.GetInstance().SysSettings.DefaultGraphSetting.YAxisMaxVal[1]);
        }
    }
}
