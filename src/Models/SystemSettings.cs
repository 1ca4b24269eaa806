/*
 * Holds the application's serializable settings: serial port, units, sampling, staff names, locale
 * and a default chart setting. The constructor fills in defaults. IsChanged compares the editable
 * values field by field, including the axis limits of the nested GraphSetting. Clone copies the
 * nested GraphSetting so that editing a copy leaves the original untouched.
 */
using System;


namespace Dchecker.Models
{
    [Serializable]
    public class SystemSettings
    {
        [NonSerialized]
        public const String FILENAME = "SystemSettings.dat";

        /// <summary>Values of TemperatureUnit.</summary>
        public static class C_OR_F
        {
            public const int C = 0;
            public const int F = 1;
        }

        /// <summary>Values of PressureUnit; 0 is kg/cm2, the unit the labels carry.</summary>
        public static class PRESS_UNIT
        {
            public const int MPA = 1;
            public const int BAR_G = 2;
            public const int PSI_G = 3;
        }

        public String ComPort;
        public int TemperatureUnit;
        public int PressureUnit;
        public int SamplingRate;
        public int SamplingTime;
        public Boolean ManualStop;
        public String SSPerson;
        public String SSName;
        public GraphSetting DefaultGraphSetting;
        public String LocaleString;
        public DateTime LastUpdate;

       public SystemSettings() {
           // The port is stored as text, starting as "1".
           ComPort = "1";
           TemperatureUnit = C_OR_F.C;
           PressureUnit = 0;
           // With 10 s between samples and 300 for SamplingTime, the defaults follow the product
           // rule in the next comment.
           SamplingRate = 10; //s
           SamplingTime = 300; // sample time = sampling count * samping rate
           ManualStop = true;
           SSPerson = "";
           SSName = "";
           //graph_setting
           DefaultGraphSetting = new GraphSetting();

           // The default locale is the string FileIO gives for LocaleIdent.En.
           LocaleString = FileIO.GetLocStringFromLocaleIdent(LocaleIdent.En);

           LastUpdate = DateTime.Now;
        }

        public Boolean IsChanged(SystemSettings ss) {
            // A missing earlier copy counts as changed, so a first save always goes ahead.
            if (ss == null) return true;
            if (this.ComPort != ss.ComPort) return true;
            if (this.TemperatureUnit != ss.TemperatureUnit) return true;
            if (this.PressureUnit != ss.PressureUnit) return true;
            if (this.SamplingRate != ss.SamplingRate) return true;
            if (this.SamplingTime != ss.SamplingTime) return true;
            if (this.ManualStop != ss.ManualStop) return true;
            if (this.SSPerson != ss.SSPerson) return true;
            if (this.SSName != ss.SSName) return true;
            // Both objects need a non-null DefaultGraphSetting here. Only XAxisRange and the Y
            // limits are compared, so a change to the nested BeginTime alone reports no change.
            if (this.DefaultGraphSetting.XAxisRange != ss.DefaultGraphSetting.XAxisRange) return true;
            if (this.DefaultGraphSetting.XAxisRange != ss.DefaultGraphSetting.XAxisRange) return true;
            if (this.DefaultGraphSetting.YAxisMinVal[0] != ss.DefaultGraphSetting.YAxisMinVal[0]) return true;
            if (this.DefaultGraphSetting.YAxisMaxVal[0] != ss.DefaultGraphSetting.YAxisMaxVal[0]) return true;
            if (this.DefaultGraphSetting.YAxisMinVal[1] != ss.DefaultGraphSetting.YAxisMinVal[1]) return true;
            if (this.DefaultGraphSetting.YAxisMaxVal[1] != ss.DefaultGraphSetting.YAxisMaxVal[1]) return true;
            if (this.DefaultGraphSetting.YAxisMinVal[2] != ss.DefaultGraphSetting.YAxisMinVal[2]) return true;
            if (this.DefaultGraphSetting.YAxisMaxVal[2] != ss.DefaultGraphSetting.YAxisMaxVal[2]) return true;
            if (this.LocaleString != ss.LocaleString) return true;
            return false;
        }

        public SystemSettings Clone() {
            SystemSettings ss = (SystemSettings)MemberwiseClone();
            // The null-conditional call leaves the copy's DefaultGraphSetting null when the
            // original has none. Otherwise the copy gets its own GraphSetting with separate axis
            // arrays.
            ss.DefaultGraphSetting = DefaultGraphSetting?.Clone();
            return ss;
        }
    }
}
