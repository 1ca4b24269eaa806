/*
 * Backs a settings dialog for the connection port, units, sampling rate and length, default graph
 * axis ranges, labels, locale and a log viewer flag. At construction it clones the shared system
 * settings as a baseline. Initialize runs after ProcMode (and, for SAMPLING, WorkingSampInfo) is
 * set: it builds the port, sampling rate and culture lists, then LoadSettings copies the baseline
 * into the bound properties. SaveSettings turns the properties back into a SystemSettings after
 * validating them, and either writes it through FileIO or, with saveToFile false, only returns it.
 * IsChanged uses that second path to compare against the baseline. In SAMPLING mode only sampling
 * rate and time are edited, and they are also written into WorkingSampInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Livet;
using Livet.Messaging;
using Livet.Messaging.Windows;

using Dchecker.Models;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows;
using Dchecker.Views;
using System.Net;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Input;

namespace Dchecker.ViewModels
{
    public class OptionsWindowViewModel : ViewModel
    {
        #region Declaration
        public enum Mode { NORMAL, SAMPLING }
        public enum Result { OK, NG }

        public Mode ProcMode { get; set; }
        /// <summary>
        /// Set to NG by Initialize and switched to OK only after SaveSettings writes to file, so
        /// closing without a successful save reports NG.
        /// </summary>
        public Result ProcResult { get; set; }

        private DataProcModel dataProc = DataProcModel.GetInstance();

        /// <summary>
        /// Snapshot taken when the view model is created. LoadSettings reads from it and, in
        /// SAMPLING mode, overwrites its rate, time and manual-stop values; IsChanged compares
        /// against it.
        /// </summary>
        private SystemSettings _savedSystemSettings = FileIO.GetInstance().SysSettings.Clone();

        /// <summary>
        /// Read by LoadSettings and written by SaveSettings only in SAMPLING mode; it must be
        /// assigned before Initialize for its values to be loaded.
        /// </summary>
        public SamplingInfo WorkingSampInfo { get; set; }
        #endregion

        #region Initializer
        public void Initialize()
        {
            this.ProcResult = Result.NG;

            Mouse.OverrideCursor = Cursors.Wait;

            bool existRpi = false;
            // GetConnectedSSID also fills InterfaceName through the ref argument. An empty result
            // means no Wi-Fi link, and the loopback address then becomes the default IP.
            _APName = CommModelBase.GetConnectedSSID(ref InterfaceName);
            if (string.IsNullOrEmpty(_APName)) // not connected Wi-Fi
            {
                this.IpAddress = "127.0.0.1";  // for "TCP//127.0.0.1"
            }
            // When connected to this exact access point, the IP address comes from the RPi lookup.
            if ("NextChecker_RPi".Equals(_APName))
            {
                this._IpAddress = CommModelBase.GetNextCheckerRPiIpAddress();
            }

            ComPortItems = new ObservableCollection<ComPortItem>();
            string[] ports = SerialPort.GetPortNames();
            // Sorted with PortNamesCompare, so COM10 follows COM9 instead of COM1.
            Array.Sort(ports, new Comparison<string>(PortNamesCompare));
            foreach (var port in ports)
            {
                this.ComPortItems.Add(new ComPortItem()
                {
                    Value = port,
                    Text = port
                });
            }

            // A prefix match with a reported interface puts the RPi entry first and sets existRpi.
            // That flag stops LoadSettings from adding saved TCP entries and later forces the
            // selected port to this entry.
            if (!string.IsNullOrEmpty(InterfaceName) && this._APName.StartsWith("NextChecker_RPi"))
            {
                existRpi = true;
                this.ComPortItems.Insert(0, new ComPortItem() { Value = "TCP//" + _IpAddress, Text = "NC_RPi" });
            }

            List<SamplingRateItem> samplingRates = new List<SamplingRateItem>();
            samplingRates.Add(new SamplingRateItem() { Value = 5, Text = "5sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 10, Text = "10sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 20, Text = "20sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 30, Text = "30sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 60, Text = "60sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 120, Text = "120sec" });
            samplingRates.Add(new SamplingRateItem() { Value = 300, Text = "300sec" });
            this.SamplingRateItems = new ObservableCollection<SamplingRateItem>();
            foreach (var samplingRate in samplingRates)
            {
                // In SAMPLING mode only rates whose milliseconds reach
                // CommTimers.AirconSamplingInterval are offered. For example, with an interval of
                // 10000 ms, 5sec is dropped and 10sec is kept.
                if (ProcMode == Mode.SAMPLING)
                {
                    if (samplingRate.Value * 1000 >=
                        CommTimers.AirconSamplingInterval) // if SR >= AirconSamplingInterval
                    {
                        this.SamplingRateItems.Add(samplingRate);
                    }
                }
                else
                {
                    this.SamplingRateItems.Add(samplingRate);
                }
            }

            // The culture list is filled before LoadSettings sets the saved locale.
            this.loadCultures();

            this.LoadSettings(existRpi);

            // If every entry so far is a COM port (also true for an empty list), Wi-Fi and 3G TCP
            // entries with the current IP are appended. When LoadSettings or the RPi branch
            // already added a non-COM entry, this is skipped, so the TCP entries are not doubled.
            bool onlyCOMs = true;
            foreach (var item in this.ComPortItems)
            {
                if (!item.Text.StartsWith("COM"))
                {
                    onlyCOMs = false;
                    break;
                }
            }
            if (onlyCOMs)
            {
                this.ComPortItems.Add(new ComPortItem() { Value = "TCP//" + _IpAddress, Text = "TCP/IP(Wi-Fi)" });
                this.ComPortItems.Add(new ComPortItem() { Value = "TCP[3G]//" + _IpAddress, Text = "TCP/IP(3G)" });
            }
            // Applied after LoadSettings so the RPi connection overrides the saved port.
            if (existRpi)
            {
                this.ComPort = "TCP//" + _IpAddress;
            }

            Mouse.OverrideCursor = null;
        }
        #endregion

        #region [Interface] Mode
        public bool IsNormalMode
        {
            get { return this.ProcMode == Mode.NORMAL; }
            // Any assigned value, including false, selects NORMAL. Both flags are notified so the
            // paired bindings stay opposite.
            set { this.ProcMode = Mode.NORMAL; this.RaisePropertyChanged("IsNormalMode"); this.RaisePropertyChanged("IsSamplingMode"); }
        }

        public bool IsSamplingMode
        {
            get { return this.ProcMode == Mode.SAMPLING; }
            set { this.ProcMode = Mode.SAMPLING; this.RaisePropertyChanged("IsNormalMode"); this.RaisePropertyChanged("IsSamplingMode"); }
        }
        #endregion

        #region [Interface] COM Port & IP address
        private ObservableCollection<ComPortItem> _ComPortItems;
        public ObservableCollection<ComPortItem> ComPortItems
        {
            get { return this._ComPortItems; }
            set
            {
                if (this._ComPortItems == value)
                    return;
                this._ComPortItems = value;
                this.RaisePropertyChanged("ComPortItems");
            }
        }
        /// <summary>
        /// Strips "COM" and left-pads the rest to three characters so ordinal comparison follows
        /// the number: "COM3" becomes "  3" and "COM10" becomes " 10", and a space sorts before a
        /// digit. Longer numbers or names without the COM prefix compare as plain text.
        /// </summary>
        public static int PortNamesCompare(string x, string y)
        {
            x = x.Replace("COM", "").PadLeft(3);
            y = y.Replace("COM", "").PadLeft(3);

            return x.CompareTo(y);
        }

        /// <summary>
        /// Holds only the port number for serial ports (e.g. "3" for COM3), or only the transport
        /// prefix for TCP (e.g. "TCP//" or "TCP[3G]//"). The address itself is kept in _IpAddress.
        /// </summary>
        private string _ComPort = "1";
        private string _IpAddress = "127.0.0.1";

        /// <summary>
        /// Filled through the ref argument of GetConnectedSSID in Initialize.
        /// </summary>
        public string InterfaceName = "";
        private string _APName = "";
        public string ComPort
        {
            // A leading digit marks a serial port, so a stored "3" reads back as "COM3". Anything
            // else, such as "TCP//", is returned as stored, without the address.
            get
            {
                if(this.dataProc == null)
                    return "COM1";
                if (Regex.IsMatch(this._ComPort, @"^\d"))
                    return "COM" + this._ComPort;
                return this._ComPort;
            }
            set
            {
                if (value.StartsWith("COM") || Regex.IsMatch(value, @"^\d"))
                {
                    this._ComPort = value.Replace("COM", "");
                }
                else
                {
                    string[] values = value.Split('/');
                    this._ComPort = values[0] + "//";
                }
                this.RaisePropertyChanged("ComPort");
                this.RaisePropertyChanged("IpAddress");
                this.RaisePropertyChanged("IpAddressVisibility");
                this.RaisePropertyChanged("IpAddressEnabled");
                this.RaisePropertyChanged("APName");
                this.RaisePropertyChanged("APNameVisibility");
            }
        }

        public string IpAddress
        {
            // Empty for serial ports. The stored address is kept and shows again when a TCP entry
            // is selected.
            get
            {
                if (Regex.IsMatch(this._ComPort, @"^\d"))
                    return "";
                return this._IpAddress;
            }
            set
            {
                this._IpAddress = value;
                this.RaisePropertyChanged("IpAddressEnabled");
            }
        }
        public Visibility IpAddressVisibility
        {
            get
            {
                if (Regex.IsMatch(this._ComPort, @"^\d"))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public bool IpAddressEnabled
        {
            get
            {
                // Editable only for a TCP port in NORMAL mode while not connected to the RPi
                // access point, whose address comes from the RPi lookup.
                if (ComPort.StartsWith("TCP") && !"NextChecker_RPi".Equals(this.APName) && IsNormalMode)
                    return true;
                return false;
            }
        }
        public string APName
        {
            get
            {
                if (Regex.IsMatch(this._ComPort, @"^\d"))
                    return "";
                return this._APName;
            }
            set
            {
                this._APName = value;
            }
        }
        public Visibility APNameVisibility
        {
            get
            {
                if (Regex.IsMatch(this._ComPort, @"^\d"))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        #endregion

        #region Interface - Units

        private int _UnitSystem;
        public int UnitSystem
        {
            get { return this._UnitSystem; }
            set
            {
                if (this._UnitSystem == value)
                    return;
                this._UnitSystem = value;
                this.RaisePropertyChanged("UnitSystem");
            }
        }

        private int _TemperUnit;
        public int TemperUnit
        {
            get { return this._TemperUnit; }
            set
            {
                if (this._TemperUnit == value)
                    return;
                this._TemperUnit = value;
                this.RaisePropertyChanged("TemperUnit");
            }
        }
        private int _PressUnit;
        public int PressUnit
        {
            get { return this._PressUnit; }
            set
            {
                if (this._PressUnit == value)
                    return;
                this._PressUnit = value;
                this.RaisePropertyChanged("PressUnit");
            }
        }
        #endregion

        #region Interface - Sampling
        private ObservableCollection<SamplingRateItem> _SamplingRateItems;
        public ObservableCollection<SamplingRateItem> SamplingRateItems
        {
            get { return this._SamplingRateItems; }
            set
            {
                if (this._SamplingRateItems == value)
                    return;
                this._SamplingRateItems = value;
                this.RaisePropertyChanged("SamplingRateItems");
            }
        }

        private int _SamplingRate;
        public int SamplingRate
        {
            get { return this._SamplingRate; }
            set
            {
                if (this._SamplingRate == value)
                    return;
                this._SamplingRate = value;
                this.RaisePropertyChanged("SamplingRate");
            }
        }

        private bool _SamplingTimeEnabled;
        public bool SamplingTimeEnabled
        {
            get { return this._SamplingTimeEnabled; }
            set
            {
                if (this._SamplingTimeEnabled == value)
                    return;
                // Enabling is refused while days, hours and minutes sum to zero; the flag stays
                // false and nothing is raised, so fixed-length recording needs a nonzero length.
                if (value == true && this._SamplingTimeDays + this._SamplingTimeHours + this._SamplingTimeMins == 0)
                {
                    this.SamplingTimeEnabled = false;
                    return;
                }
                this._SamplingTimeEnabled = value;
                this.RaisePropertyChanged("SamplingTimeEnabled");
                this.RaisePropertyChanged("SamplingTimeDisabled");      // for auto-setting [Disable : Enable]
            }
        }

        /// <summary>
        /// The inverse of the same flag, for the opposite control. Its setter writes the field
        /// directly, bypassing the zero-length check and the change notifications of
        /// SamplingTimeEnabled.
        /// </summary>
        public bool SamplingTimeDisabled
        {
            get { return !this._SamplingTimeEnabled; }
            set { this._SamplingTimeEnabled = !value; }
        }

        private int _SamplingTimeDays;
        public int SamplingTimeDays
        {
            get { return this._SamplingTimeDays; }
            set
            {
                if (this._SamplingTimeDays == value)
                    return;
                this._SamplingTimeDays = value;
                this.setAutoOrManual();
                this.RaisePropertyChanged("SamplingTimeDays");
            }
        }

        private int _SamplingTimeHours;
        public int SamplingTimeHours
        {
            get { return this._SamplingTimeHours; }
            set
            {
                if (this._SamplingTimeHours == value)
                    return;
                this._SamplingTimeHours = value;
                this.setAutoOrManual();
                this.RaisePropertyChanged("SamplingTimeHours");
            }
        }

        private int _SamplingTimeMins;
        public int SamplingTimeMins
        {
            get { return this._SamplingTimeMins; }
            set
            {
                if (this._SamplingTimeMins == value)
                    return;
                this._SamplingTimeMins = value;
                this.setAutoOrManual();
                this.RaisePropertyChanged("SamplingTimeMins");
            }
        }

        /// <summary>
        /// Switches to fixed-length mode as soon as the entered length is nonzero, e.g. 0 d 0 h 30
        /// min. A zero length leaves the flag as it is rather than clearing it.
        /// </summary>
        private void setAutoOrManual()
        {
            TimeSpan ts = new TimeSpan(this.SamplingTimeDays, this.SamplingTimeHours,
                this.SamplingTimeMins, 0);
            if (ts.TotalSeconds != 0d)
            {
                this.SamplingTimeEnabled = true;
            }

        }
        #endregion

        #region Interface - Default Graph Setting
        /// <summary>
        /// Default graph axis bounds. SaveSettings refuses to write to file unless each max is
        /// strictly above its min.
        /// </summary>
        private double _Y1Max;
        public double Y1Max
        {
            get { return _Y1Max; }
            set
            {
                if (_Y1Max == value)
                    return;
                _Y1Max = value;
                this.RaisePropertyChanged("Y1Max");
            }
        }

        private double _Y1Min;
        public double Y1Min
        {
            get { return _Y1Min; }
            set
            {
                if (_Y1Min == value)
                    return;
                _Y1Min = value;
                this.RaisePropertyChanged("Y1Min");
            }
        }

        private double _Y2Max;
        public double Y2Max
        {
            get { return _Y2Max; }
            set
            {
                if (_Y2Max == value)
                    return;
                _Y2Max = value;
                this.RaisePropertyChanged("Y2Max");
            }
        }

        private double _Y2Min;
        public double Y2Min
        {
            get { return _Y2Min; }
            set
            {
                if (_Y2Min == value)
                    return;
                _Y2Min = value;
                this.RaisePropertyChanged("Y2Min");
            }
        }

        private double _Y3Max;
        public double Y3Max
        {
            get { return _Y3Max; }
            set
            {
                if (_Y3Max == value)
                    return;
                _Y3Max = value;
                this.RaisePropertyChanged("Y3Max");
            }
        }

        private double _Y3Min;
        public double Y3Min
        {
            get { return _Y3Min; }
            set
            {
                if (_Y3Min == value)
                    return;
                _Y3Min = value;
                this.RaisePropertyChanged("Y3Min");
            }
        }

        /// <summary>
        /// Held in the form GraphTimeRangeConverter.Convert produces from the stored range, and
        /// turned back with ConvertBack on save.
        /// </summary>
        private int _XAxisRange;
        public int XAxisRange
        {
            get { return _XAxisRange; }
            set
            {
                if (_XAxisRange == value)
                    return;
                _XAxisRange = value;
                this.RaisePropertyChanged("XAxisRange");
            }
        }
        #endregion

        #region Interface - Labels
        private string _SSName;
        public string SSName
        {
            get { return _SSName; }
            set
            {
                if (_SSName == value)
                    return;
                _SSName = value;
                this.RaisePropertyChanged("SSName");
            }
        }

        private string _SSPerson;
        public string SSPerson
        {
            get { return _SSPerson; }
            set
            {
                if (_SSPerson == value)
                    return;
                _SSPerson = value;
                this.RaisePropertyChanged("SSPerson");
            }
        }
        #endregion

        #region Interface - Locale String

        private ObservableCollection<LocaleStringItem> _LocaleStringItems;
        public ObservableCollection<LocaleStringItem> LocaleStringItems
        {
            get { return this._LocaleStringItems; }
            set
            {
                if (this._LocaleStringItems == value)
                    return;
                this._LocaleStringItems = value;
                this.RaisePropertyChanged("LocaleStringItems");
            }
        }

        private string _LocaleString;
        public string LocaleString
        {
            get { return this._LocaleString; }
            set
            {
                // A null value is ignored. Any other new value switches the application culture at
                // once through CultureResources, before anything is saved.
                if (value == null || _LocaleString == value)
                    return;
                this._LocaleString = value;

                CultureResources.ChangeCulture(new CultureInfo(value));
                this.RaisePropertyChanged("LocaleString");
            }
        }

        /// <summary>
        /// Each entry's Value is the culture name that LocaleString takes, and Text is its English
        /// display name.
        /// </summary>
        private void loadCultures()
        {
            List<CultureInfo> cults = CultureResources.SupportedCultures;

            this.LocaleStringItems = new ObservableCollection<LocaleStringItem>();
            foreach (CultureInfo culture in cults)
            {
                this.LocaleStringItems.Add(new LocaleStringItem() {
                    Value = culture.Name,
                    Text = culture.EnglishName
                });
            }
        }
        #endregion

        #region Interface - Diagnostics
        private bool _LogViewer;
        public bool LogViewer
        {
            get { return this._LogViewer; }
            set
            {
                if (this._LogViewer == value)
                    return;
                this._LogViewer = value;
                this.RaisePropertyChanged("LogViewer");
            }
        }
        #endregion

        #region Load & Save settings
        /// <summary>
        /// Copies the baseline snapshot into the bound properties. It relies on the port and rate
        /// lists built earlier in Initialize; existRpi tells it whether an RPi port entry was
        /// already added.
        /// </summary>
        public void LoadSettings(bool existRpi)
        {
            SystemSettings sysSettings = this._savedSystemSettings;

            if (!existRpi && sysSettings.ComPort.StartsWith("TCP"))
            {
                if (!this.ComPortItems.Contains(new ComPortItem() { Value = "TCP//", Text = "TCP/IP(Wi-Fi)" }))
                {
                    string[] values = sysSettings.ComPort.Split(new char[] { '/', ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 1)
                    {
                        this._IpAddress = values[1];
                    }
                    this.ComPortItems.Add(new ComPortItem() { Value = "TCP//", Text = "TCP/IP(Wi-Fi)" });
                    this.ComPortItems.Add(new ComPortItem() { Value = "TCP[3G]//", Text = "TCP/IP(3G)" });
                }
            }

            this.ComPort = sysSettings.ComPort;

            this.TemperUnit = sysSettings.TemperatureUnit;
            this.PressUnit = sysSettings.PressureUnit;
            // Derives the combined unit choice from the saved pair: (0,1)→1, (0,2)→2, (1,3)→3,
            // (0,3)→4. Any other pair resets the pressure unit to 0 and does not assign
            // UnitSystem.
            if (TemperUnit == 0 && PressUnit == 1)
            {
                UnitSystem = 1;
            }
            else if (TemperUnit == 0 && PressUnit == 2)
            {
                UnitSystem = 2;
            }
            else if (TemperUnit == 1 && PressUnit == 3)
            {
                UnitSystem = 3;
            }
            else if (TemperUnit == 0 && PressUnit == 3)
            {
                UnitSystem = 4;
            }
            else
            {
                PressUnit = 0;
            }

            this.SamplingRate = sysSettings.SamplingRate;
            // Seconds are split into days, hours and minutes, and leftover seconds are dropped:
            // 93780 s gives 1 d 2 h 3 min. Setting these can auto-enable fixed length, so the
            // saved ManualStop is applied after them and has the last word, subject to the
            // zero-length rule.
            TimeSpan samplingTime = new TimeSpan(0, 0, sysSettings.SamplingTime);
            this.SamplingTimeDays = samplingTime.Days;
            this.SamplingTimeHours = samplingTime.Hours;
            this.SamplingTimeMins = samplingTime.Minutes;
            this.SamplingTimeEnabled = !(sysSettings.ManualStop);

            this.Y1Max = sysSettings.DefaultGraphSetting.YAxisMaxVal[0];
            this.Y1Min = sysSettings.DefaultGraphSetting.YAxisMinVal[0];
            this.Y2Max = sysSettings.DefaultGraphSetting.YAxisMaxVal[1];
            this.Y2Min = sysSettings.DefaultGraphSetting.YAxisMinVal[1];
            this.Y3Max = sysSettings.DefaultGraphSetting.YAxisMaxVal[2];
            this.Y3Min = sysSettings.DefaultGraphSetting.YAxisMinVal[2];

            GraphTimeRangeConverter converter = new GraphTimeRangeConverter();
            this.XAxisRange = (int)converter.Convert(sysSettings.DefaultGraphSetting.XAxisRange, null, null, null);

            this.SSName = sysSettings.SSName;
            this.SSPerson = sysSettings.SSPerson;
            this.LocaleString = sysSettings.LocaleString;

            // Values of the recording being worked on replace the defaults, and an interval below
            // 5 s is raised to 5, the smallest offered rate. These values also go into the
            // baseline, so IsChanged compares against the recording rather than the system
            // defaults.
            if (this.ProcMode == Mode.SAMPLING && this.WorkingSampInfo != null)
            {
                // Take the values of the working sampling data
                SamplingRate = this.WorkingSampInfo.LogInterval < 5 ? 5 : this.WorkingSampInfo.LogInterval;

                // Set before the day, hour and minute fields. If the old fields are all zero the
                // enable is refused here, but nonzero fields set next turn it on through
                // setAutoOrManual.
                this.SamplingTimeEnabled = (this.WorkingSampInfo.LogPeriod > 0) ? true : false;
                TimeSpan ts = new TimeSpan(0, 0, (int)this.WorkingSampInfo.LogPeriod);
                this.SamplingTimeDays = ts.Days;
                this.SamplingTimeHours = ts.Hours;
                this.SamplingTimeMins = ts.Minutes;

                // Save original SamplingRate & SamplingTime
                this._savedSystemSettings.SamplingRate = SamplingRate;
                this._savedSystemSettings.SamplingTime = (int)ts.TotalSeconds;
                this._savedSystemSettings.ManualStop = SamplingTimeDisabled;
            }
        }

        /// <summary>
        /// Returns null when input is rejected: an axis min not below its max when saving to file,
        /// an unparseable TCP address, or a sampling rate longer than a nonzero sampling time.
        /// Otherwise it returns a clone of the built settings, after saving another clone through
        /// FileIO when saveToFile is true.
        /// </summary>
        public SystemSettings SaveSettings(bool saveToFile = true)
        {
            SystemSettings saveSettings = null;

            if (this.ProcMode == Mode.NORMAL)
            {
                // A fresh object, so a refused save leaves the shared settings as they were.
                saveSettings = new SystemSettings();

                if (saveToFile == true)
                {
                    // Axis checks run only when saving to file, so IsChanged can still compare
                    // while an axis pair is invalid.
                    if (this.Y1Max <= this.Y1Min
                        || this.Y2Max <= this.Y2Min
                        || this.Y3Max <= this.Y3Min)
                    {
                        return null;
                    }
                }

                if (!ComPort.StartsWith("COM"))    // NOTE:"TCP"
                {
                    IPAddress ipAddress;
                    if (string.IsNullOrEmpty(IpAddress) || !IPAddress.TryParse(IpAddress, out ipAddress))
                    {
                        return null;
                    }

                    if (ComPort.Contains("[3G]"))
                        saveSettings.ComPort = "TCP[3G]//" + IpAddress;
                    else
                        saveSettings.ComPort = "TCP//" + IpAddress;
                }
                else
                    saveSettings.ComPort = this._ComPort;

                // Inverse of the mapping in LoadSettings, where any other choice stores 0 for both
                // units. The pair is also written back into TemperUnit and PressUnit.
                if (this.UnitSystem == 1)
                {
                    this.TemperUnit = 0;
                    this.PressUnit = 1;
                }
                else if (this.UnitSystem == 2)
                {
                    this.TemperUnit = 0;
                    this.PressUnit = 2;
                }
                else if (this.UnitSystem == 3)
                {
                    this.TemperUnit = 1;
                    this.PressUnit = 3;
                }
                else if (this.UnitSystem == 4)
                {
                    this.TemperUnit = 0;
                    this.PressUnit = 3;
                }
                else
                {
                    this.TemperUnit = 0;
                    this.PressUnit = 0;
                }

                saveSettings.TemperatureUnit = this.TemperUnit;
                saveSettings.PressureUnit = this.PressUnit;

                saveSettings.SamplingRate = this.SamplingRate;
                TimeSpan samplingTime = new TimeSpan(this.SamplingTimeDays, this.SamplingTimeHours, this.SamplingTimeMins, 0);
                saveSettings.SamplingTime = (int)samplingTime.TotalSeconds;
                // Manual stop is stored when fixed length is off or the length is zero.
                saveSettings.ManualStop = (saveSettings.SamplingTime == 0 ||
                                            this.SamplingTimeDisabled) ? true : false;

                saveSettings.DefaultGraphSetting.YAxisMaxVal[0] = this.Y1Max;
                saveSettings.DefaultGraphSetting.YAxisMinVal[0] = this.Y1Min;
                saveSettings.DefaultGraphSetting.YAxisMaxVal[1] = this.Y2Max;
                saveSettings.DefaultGraphSetting.YAxisMinVal[1] = this.Y2Min;
                saveSettings.DefaultGraphSetting.YAxisMaxVal[2] = this.Y3Max;
                saveSettings.DefaultGraphSetting.YAxisMinVal[2] = this.Y3Min;

                GraphTimeRangeConverter converter = new GraphTimeRangeConverter();
                saveSettings.DefaultGraphSetting.XAxisRange = (double)converter.ConvertBack(this.XAxisRange, null, null, null);

                saveSettings.SSName = this.SSName;
                saveSettings.SSPerson = this.SSPerson;

                saveSettings.LocaleString = this.LocaleString;
            }
            else if (this.ProcMode == Mode.SAMPLING && this.WorkingSampInfo != null)
            {
                // SAMPLING mode starts from a clone of the shared settings and changes only rate
                // and time. The same values go into WorkingSampInfo even when saveToFile is false,
                // as happens in IsChanged.
                saveSettings = FileIO.GetInstance().SysSettings.Clone();

                this.WorkingSampInfo.LogInterval = SamplingRate;         // For logging info
                saveSettings.SamplingRate = SamplingRate;                // For C/M comm.

                if (this.SamplingTimeEnabled)
                {
                    TimeSpan ts = new TimeSpan(this.SamplingTimeDays, this.SamplingTimeHours, this.SamplingTimeMins, 0);
                    this.WorkingSampInfo.LogPeriod = (int)ts.TotalSeconds;   // For logging info
                    saveSettings.SamplingTime = (int)ts.TotalSeconds;        // For C/M comm.
                }
                else
                {
                    this.WorkingSampInfo.LogPeriod = 0;
                    saveSettings.SamplingTime = 0;
                }


            }

            // Rejects a rate longer than the length. The length moves in whole minutes, so a 120 s
            // or 300 s rate with a 1 min (60 s) length returns null, while a length of 0 (manual
            // stop) passes.
            if (saveSettings.SamplingTime != 0 && saveSettings.SamplingRate > saveSettings.SamplingTime)
                return null;

            if (saveToFile == true)
            {
                FileIO.GetInstance().SaveSystemSettings(saveSettings.Clone());
                // ProcResult becomes OK only on this path.
                ProcResult = Result.OK;
            }

            return saveSettings.Clone();
        }
        #endregion

        #region IsChanged checker
        public bool IsChanged()
        {
            // Builds the would-be settings without writing them, though in SAMPLING mode
            // WorkingSampInfo is still updated. The result can be null when an address or
            // rate/time check fails.
            SystemSettings checkSettings = this.SaveSettings(false);

            return this._savedSystemSettings.IsChanged(checkSettings);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
        }
    }

    public class ComPortItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    public class SamplingRateItem
    {
        /// <summary>
        /// Interval in seconds, compared in milliseconds against CommTimers.AirconSamplingInterval
        /// by Initialize.
        /// </summary>
        public int Value { get; set; }
        public string Text { get; set; }
    }

    public class LocaleStringItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
