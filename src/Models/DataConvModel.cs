/*
 * Turns raw sampled byte blocks into display strings driven by label definitions, and loads,
 * expands, lists and saves those definitions. GetConvertedValue finds a definition's bytes by a
 * key built from its data id and unit address, hands them to a LabelConverter, applies optional
 * temperature or pressure unit conversion from SystemSettings, formats the text, and adds
 * protection-control messages to a list shared across calls. For the "@" and "I" protocols, group
 * counts from block 0 (or from ConvId 996 definitions) place every "0x3*" definition, so those
 * return null until a 0x00 definition has been converted. Definitions come from compressed .ldd
 * files or comma-separated text, where #FOR/#END blocks and address-255 templates are repeated per
 * unit address.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Dchecker.Properties;

namespace Dchecker.Models
{
    public class DataConvModel
    {
        /// <summary>
        /// Encoding name used both to read comma-separated definition text and to write it in
        /// SaveLabelDefine.
        /// </summary>
        public const string ENCODING = "utf-8";
        public const string DEFAULT_NAME = "DEFAULT";
        public const string TEXT_EXT = ".txt";
        /// <summary>
        /// LoadLabelDefine replaces whatever extension it is given with this one, so only the
        /// compressed form is ever loaded there.
        /// </summary>
        public const string DATA_EXT = ".ldd";
        /// <summary>
        /// Display prefixes used by GetLabelFileList: "*" when a custom file has the same name as a
        /// built-in one, "+" when the name exists only in the custom folder.
        /// </summary>
        public const string CUSTOMIZED_MARK = "*";
        public const string IMPORTED_MARK = "+";
        /// <summary>
        /// Placeholder in label text that is replaced by the decimal unit address when definitions
        /// are repeated per address.
        /// </summary>
        private const string IndoorAdrNUM = "$NUM";
        /// <summary>
        /// A definition with this address is a template that setupLoopDefines copies once per
        /// connected unit; a #FOR line with all-zero fields also yields this address.
        /// </summary>
        private const byte IndoorAdr255 = 255;
        /// <summary>
        /// Control data ids that open and close a block of definitions repeated over an address
        /// range in EmbeddingIndoorAdr.
        /// </summary>
        private const string LOOP_START = "#FOR";
        private const string LOOP_END = "#END";
        /// <summary>
        /// Searched case-insensitively in a label when a text line has no data type column: a match
        /// here sets DataType 1, a match in pressUnitStr sets DataType 2.
        /// </summary>
        private string[] temperUnitStr = new string[] { "(℃)", "(C)", "(F)" };
        private string[] pressUnitStr = new string[] { "(kg/cm2)", "(kgcm2)", "(MPa)", "(bar)", "(psi)" };
        /// <summary>
        /// Protocol folder (conversion folder plus protocol name); it stays null if building it
        /// throws in the constructor.
        /// </summary>
        private string _targetPath = null;
        private LabelConverter _labelCnv = new LabelConverter();
        /// <summary>
        /// Counts read from the first eight bytes of block 0; InvCnt to SvlCnt are the group sizes
        /// used to place 0x3* data and can also be set by ConvId 996 definitions.
        /// </summary>
        public int SnsCnt = 0;
        public int InvCnt = 0;
        public int StdCnt = 0;
        public int FanCnt = 0;
        public int EvlCnt = 0;
        public int S20Cnt = 0;
        public int CchCnt = 0;
        public int SvlCnt = 0;
        /// <summary>
        /// Set once block 0 has supplied the counts; it gates 0x3* definitions and stops block 0
        /// being read again.
        /// </summary>
        private bool _processed0x00 = false;
        private SamplingInfo _sampInfo = null;
        private SystemSettings _sysSetting = null;

        /// <summary>
        /// Messages accumulate across every conversion on this instance; each message is added at
        /// most once and nothing here clears the list.
        /// </summary>
        public List<string> ProtectionControlStatus = new List<string>();

        public DataConvModel(SamplingInfo si)
        {
            // The sampling info is stored before the path is built, so it is available even if
            // building the path fails.
            _sampInfo = si;
            try
            {
                // Any exception here is only written to debug output, leaving _targetPath null.
                _targetPath = FileIO.GetInstance().CONV_FOLDER + "\\" + _sampInfo.Protocol;
            }
            catch (Exception ex)
            {
                StackFrame sf = new StackFrame(true);
                Debug.WriteLine(Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message);
            }
        }

        /// <summary>
        /// Without SystemSettings the unit converters return false, so values stay in °C and kg/cm2
        /// but still get the "(C)" or "(kgcm2)" label.
        /// </summary>
        public DataConvModel(SamplingInfo si, SystemSettings ss) : this(si)
        {
            _sysSetting = ss;
        }

        /// <summary>
        /// Do conversion and set converted string to LabelDefine.
        /// </summary>
        /// <param name="define">LabelDefine</param>
        /// <param name="data">SamplingData</param>
        /// <returns>Converted object (must be cast to each type expected). When 'null' returned, need to display 'N/A'.</returns>
        public object GetConvertedValue(ref LabelDefine define, SamplingData data, bool forCSV = false)
        {
            // For these protocols a "0x3*" id is a placeholder whose real block and offset depend
            // on the group counts, so it cannot be resolved until block 0 is processed.
            if (_sampInfo.Protocol.Equals("@") || _sampInfo.Protocol.Equals("I"))
            {
                // StartsWith is literal, so only ids still spelled with "*" are recomputed; a
                // rewritten id such as "0x31" or "0x3x" is left alone on later calls with the same
                // definition.
                if (define.DataId.StartsWith("0x3*")) // 4x series data (compute index in pixel table)
                {
                    if (!_processed0x00)
                    {
                        return null;
                    }
                    // Rewrites the definition's DataId and Offset through ref, or disables it when
                    // its offset is beyond its group's count.
                    recalcDefine0x3X(ref define);
                }
            }

            // Disabled definitions, including those just disabled by recalcDefine0x3X, produce no
            // value.
            if (!define.Enabled)
            {
                return null;
            }
            // Null when the block is missing, too short or its enable bit is clear; conversion
            // still goes ahead with null so the converter decides what to show.
            byte[] byteArr = getTargetData(define, data);

            if (byteArr != null && !_processed0x00)
            {
                if (_sampInfo.Protocol.Equals("@") || _sampInfo.Protocol.Equals("I"))
                {
                    // The counts are read from block 0 directly, not through this definition's key
                    // and offset.
                    if (define.DataId.StartsWith("0x00"))
                    {
                        byte[] arr;
                        data.Data.TryGetValue(0, out arr);
                        // Fewer than eight bytes leaves _processed0x00 false, so the next 0x00
                        // definition tries again; counts set by a 996 definition before this point
                        // are overwritten here.
                        if (arr.Length >= 8)
                        {
                            SnsCnt = arr[0];
                            InvCnt = arr[1];
                            StdCnt = arr[2];
                            FanCnt = arr[3];
                            EvlCnt = arr[4];
                            S20Cnt = arr[5];
                            CchCnt = arr[6];
                            SvlCnt = arr[7];
                            _processed0x00 = true;
                        }
                    }
                }
            }

            // A 996 definition carries no value: its Bytes field overrides one group count chosen
            // by its Offset.
            if (define.ConvId == 996)    // conv engine name definition
            {
                overridesBy996(define);
                return null; // stop to hold converted value
            }

            string additionalLabel = "";
            string unitLabel = "";

            // The converter's numeric result is kept first; it is replaced below when a unit
            // conversion runs.
            object editValue = _labelCnv.Convert(ref define, byteArr);
            define.DoubleValue = _labelCnv.DoubleValue;

            // Unit conversion applies only when the converter returned a double; other result
            // types keep no unit label from here.
            if (define.DataType > 0)
            {
                if (editValue != null && editValue.GetType() == typeof(Double))
                {
                    if (define.DataType == 1) // Temperature
                    {
                        TemperatureConvert(ref editValue, out additionalLabel, _sysSetting);
                    }
                    else if (define.DataType == 2) // Pressure
                    {
                        PressureConvert(ref editValue, out additionalLabel, _sysSetting);
                    }
                    else if (define.DataType == 3) // Temperature difference
                    {
                        TempDiffConvert(ref editValue, out additionalLabel, _sysSetting);
                    }
                    // Keeps the number in the chosen unit so the protection check below and
                    // callers see the displayed value.
                    define.DoubleValue = (double)editValue;
                }
            }

            // The printf-style format becomes a .NET composite format; any unit text it held is
            // returned separately and used only when no conversion label was produced.
            string formatString = LabelConverter.PrintfToStringFormat(define.FormatStr, out unitLabel);
            define.ConvertedValue = String.Format(formatString, editValue);
            // For CSV the unit text is appended to LabelStr, otherwise to the value after a space,
            // e.g. "77.0" becomes "77.0 (F)".
            if (additionalLabel != "")
            {
                if (forCSV)
                {
                    define.LabelStr += additionalLabel;
                }
                else
                {
                    define.ConvertedValue += " " + additionalLabel;
                }
            }
            else
            {
                if (unitLabel != "")
                {
                    if (forCSV)
                    {
                        define.LabelStr += unitLabel;
                    }
                    else
                    {
                        define.ConvertedValue += " " + unitLabel;
                    }
                }
            }

            // write status of protection control
            if (define.Enabled && !String.IsNullOrEmpty(define.ConvertedValue) && !define.DoubleValue.Equals(double.NaN))
            {
                // Runs only for a non-empty value whose double is not NaN (Double.Equals treats
                // NaN as equal to NaN).
                GetProtectionControlStatus(_sampInfo.Protocol, define);
            }

            // A missing block returns null only when no value text was produced; otherwise the
            // formatted text is returned.
            if (byteArr == null)
            {
                if (define.ConvertedValue == null)
                {
                    return null;
                }
            }
            return define.ConvertedValue;
        }

        /// <summary>
        /// Each condition is identified by block id, byte offset and conversion id; for "@"/"I" a
        /// nonzero value in block 0x10 adds its message, for "M" any value other than 0xFF in block
        /// 0x06 does.
        /// </summary>
        private void GetProtectionControlStatus(string protocol, LabelDefine define)
        {
            List<string> eventList = ProtectionControlStatus;
            //以下のプロテクト制御状態を判断してイベント表示
            //①インバータ温度リミット
            //②インバータ過負荷リミット
            //③段数制御：制約あり
            //④段数制御：制約あり（圧縮機1-3）
            //⑤段数制御：制約あり（圧縮機4-6）
            if (protocol.Equals("@") || protocol.Equals("I"))
            {
                // Offset 10 with ConvId 307 gives message 01 and with 303 message 02; offset 11
                // gives 03 and 04; offset 12 with 307 gives 05.
                if (define.DataId == "0x10")
                {
                    if (define.Offset == 10 && define.ConvId == 307 && define.DoubleValue != 0 && !eventList.Contains(Resources.ProtectStatus01))
                    {
                        eventList.Add(Resources.ProtectStatus01);
                    }
                    if (define.Offset == 10 && define.ConvId == 303 && define.DoubleValue != 0 && !eventList.Contains(Resources.ProtectStatus02))
                    {
                        eventList.Add(Resources.ProtectStatus02);
                    }
                    if (define.Offset == 11 && define.ConvId == 307 && define.DoubleValue != 0 && !eventList.Contains(Resources.ProtectStatus03))
                    {
                        eventList.Add(Resources.ProtectStatus03);
                    }
                    if (define.Offset == 11 && define.ConvId == 303 && define.DoubleValue != 0 && !eventList.Contains(Resources.ProtectStatus04))
                    {
                        eventList.Add(Resources.ProtectStatus04);
                    }
                    if (define.Offset == 12 && define.ConvId == 307 && define.DoubleValue != 0 && !eventList.Contains(Resources.ProtectStatus05))
                    {
                        eventList.Add(Resources.ProtectStatus05);
                    }
                }
            }
            else if (protocol.Equals("M"))
            {
                if (define.DataId == "0x06") // MT protocol
                {
                    // Offsets 4, 5, 2, 3 and 6 map to messages 01, 02, 06, 07 and 08 respectively.
                    if (define.Offset == 4 && define.ConvId == 152 && define.DoubleValue != 0xFF && !eventList.Contains(Resources.ProtectStatus01))
                    {
                        eventList.Add(Resources.ProtectStatus01);
                    }
                    if (define.Offset == 5 && define.ConvId == 152 && define.DoubleValue != 0xFF && !eventList.Contains(Resources.ProtectStatus02))
                    {
                        eventList.Add(Resources.ProtectStatus02);
                    }
                    if (define.Offset == 2 && define.ConvId == 152 && define.DoubleValue != 0xFF && !eventList.Contains(Resources.ProtectStatus06))
                    {
                        eventList.Add(Resources.ProtectStatus06);
                    }
                    if (define.Offset == 3 && define.ConvId == 152 && define.DoubleValue != 0xFF && !eventList.Contains(Resources.ProtectStatus07))
                    {
                        eventList.Add(Resources.ProtectStatus07);
                    }
                    if (define.Offset == 6 && define.ConvId == 152 && define.DoubleValue != 0xFF && !eventList.Contains(Resources.ProtectStatus08))
                    {
                        eventList.Add(Resources.ProtectStatus08);
                    }
                }
            }
        }

        /// <summary>
        /// Offset 1 to 7 picks the group and Bytes is the new count, e.g. Offset 3 with Bytes 4
        /// sets FanCnt to 4; other offsets change nothing, so SnsCnt cannot be set this way.
        /// </summary>
        private void overridesBy996(LabelDefine define)
        {
            switch (define.Offset)
            {
                case 1:
                    InvCnt = define.Bytes;
                    break;
                case 2:
                    StdCnt = define.Bytes;
                    break;
                case 3:
                    FanCnt = define.Bytes;
                    break;
                case 4:
                    EvlCnt = define.Bytes;
                    break;
                case 5:
                    S20Cnt = define.Bytes;
                    break;
                case 6:
                    CchCnt = define.Bytes;
                    break;
                case 7:
                    SvlCnt = define.Bytes;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Expects a boxed double in °C; with no settings it returns false and leaves the value and
        /// the "(C)" label.
        /// </summary>
        public static bool TemperatureConvert(ref object value, out string unitString, SystemSettings ss)
        {
            unitString = "(C)";
            if (ss == null)
            {
                return false;
            }
            if (ss.TemperatureUnit == SystemSettings.C_OR_F.F)
            {
                // A value that rounds to 16.0 °C is set to exactly 60.0, whereas the formula would
                // give 60.8.
                if (Math.Round((double)value, 1, MidpointRounding.AwayFromZero) == 16.0)
                {
                    value = 60.0;
                }
                else
                {
                    // Other values use C × 9/5 + 32 rounded to one decimal away from zero, e.g.
                    // 25.0 gives 77.0 and 36.65 gives 97.97, shown as 98.0.
                    value = (double)value * 9.0 / 5.0 + 32.0;
                    value = Math.Round((double)value, 1, MidpointRounding.AwayFromZero);
                }
                unitString = "(F)";
            }
            return true;
        }

        /// <summary>
        /// A difference is scaled without the +32 offset, e.g. 5.0 °C difference becomes 9.0 °F;
        /// with no settings it returns false and keeps "(C)".
        /// </summary>
        public static bool TempDiffConvert(ref object value, out string unitString, SystemSettings ss)
        {
            unitString = "(C)";
            if (ss == null)
            {
                return false;
            }
            if (ss.TemperatureUnit == SystemSettings.C_OR_F.F)
            {
                value = (double)value * 9.0 / 5.0;
                value = Math.Round((double)value, 1, MidpointRounding.AwayFromZero);
                unitString = "(F)";
            }
            return true;
        }

        /// <summary>
        /// Expects a boxed double in kg/cm2; 10.0 becomes 142.23 psi, 9.81 bar or 0.98 MPa, and no
        /// rounding is applied.
        /// </summary>
        public static bool PressureConvert(ref object value, out string unitString, SystemSettings ss)
        {
            unitString = "(kgcm2)";
            if (ss == null)
            {
                return false;
            }
            if (ss.PressureUnit == SystemSettings.PRESS_UNIT.PSI_G)
            {
                value = (double)value * 14.223;
                unitString = "(psi)";
            }
            else if (ss.PressureUnit == SystemSettings.PRESS_UNIT.BAR_G)
            {
                value = (double)value * 0.981;
                unitString = "(bar)";
            }
            else if (ss.PressureUnit == SystemSettings.PRESS_UNIT.MPA)
            {
                value = (double)value * 0.098;
                unitString = "(MPa)";
            }
            // Any other unit setting leaves the value unchanged with the "(kgcm2)" label.
            return true;
        }

        /// <summary>
        /// Groups 0 to 6 follow the packing order used by recalcDefine0x3X; any other group gives
        /// 0, which makes that method disable the definition.
        /// </summary>
        private int getSensorCntByGroup(int group)
        {
            switch (group)
            {
                case 0: // INV(Convert to pack)
                    return InvCnt;
                case 1: // STD system
                    return StdCnt;
                case 2: // Fan system
                    return FanCnt;
                case 3: // EVL and others
                    return EvlCnt;
                case 4: // S20 system
                    return S20Cnt;
                case 5: // CCH system
                    return CchCnt;
                case 6: // Sub system
                    return SvlCnt;
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// The key is the id byte shifted left eight bits plus the unit address byte, e.g. "0x10"
        /// at address 3 gives 0x1003 (4099).
        /// </summary>
        private int makeDataKey(LabelDefine define)
        {
            int dataKey = 0;
            if (define.DataId.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // A hex id that does not parse as one byte is logged and contributes 0 to the
                    // high byte.
                    dataKey = Convert.ToByte(define.DataId.Substring(2), 16);
                }
                catch (Exception ex)
                {
                    StackFrame sf = new StackFrame(1, true);
                    Debug.WriteLine(Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message);
                }
            }
            else
            {
                // A non-hex id uses its first ASCII character, e.g. "A" gives 0x41 and key 0x4100
                // when the address is negative.
                byte[] asciiByteArr = new ASCIIEncoding().GetBytes(define.DataId);
                if (asciiByteArr != null && asciiByteArr.Length > 0)
                {
                    dataKey = asciiByteArr[0];
                }
            }
            dataKey <<= 8;

            // A negative address leaves the low byte 0, so such definitions read the block stored
            // without an address.
            if ((define.IndoorUnitAdr) >= 0) // Indoor/Outdoor
            {
                try
                {
                    dataKey += (byte)(define.IndoorUnitAdr);
                }
                catch (Exception ex)
                {
                    StackFrame sf = new StackFrame(1, true);
                    Debug.WriteLine(Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message);
                }
            }

            return dataKey;
        }

        /// <summary>
        /// Returns a copy of Bytes bytes starting at Offset, or null when the block is missing, the
        /// range overruns it, or the enable bit is clear.
        /// </summary>
        private byte[] getTargetData(LabelDefine define, SamplingData data)
        {
            int defOffset = define.Offset;
            int defBytes = define.Bytes;
            int key = makeDataKey(define);
            byte[] byteDataArr = null;
            data.Data.TryGetValue(key, out byteDataArr);
            if (byteDataArr != null)
            {
                // The range must fit, e.g. a 20-byte block with Offset 18 and Bytes 4 gives null.
                if (defOffset + defBytes > byteDataArr.Length)
                {
                    return null;
                }
                // BitPos 0 to 15 names an enable flag in the block's first two bytes; other values
                // skip the check.
                if (define.BitPos >= 0 && define.BitPos < 16)
                {
                    if (!isEnabledData(byteDataArr, define.BitPos))
                    {
                        return null;
                    }
                }
                byte[] subByteDataArr = new byte[defBytes];
                Array.Copy(byteDataArr, defOffset, subByteDataArr, 0, defBytes);
                return subByteDataArr;
            }
            return null;
        }

        /// <summary>
        /// Bytes 0 and 1 are read little-endian, e.g. data[0] = 0x04, data[1] = 0x00 and bitPos 2
        /// returns true.
        /// </summary>
        private bool isEnabledData(byte[] data, int bitPos)
        {
            UInt16 i16 = (UInt16)((data[1] << 8) | data[0]);
            UInt16 bitpattern = (UInt16)(1 << bitPos);
            if ((i16 & bitpattern) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entries of groups 0 to 6 are packed in that order into a stream cut into 20-byte blocks
        /// 0x30, 0x31 and so on; this finds the definition's byte position in that stream.
        /// </summary>
        private void recalcDefine0x3X(ref LabelDefine define) // for 4x series data
        {
            int group = define.Group;
            int ofset = define.Offset;
            int sensorCnt = getSensorCntByGroup(group);

            if (group == 3)
            {// EVL & other 
                // Group 3 offsets count bytes at two per entry, so EvlCnt 3 allows offsets 0 to 5.
                sensorCnt *= 2;
            }

            // An offset beyond the group's count disables the definition and drops the "*" so it
            // is not recalculated.
            if (sensorCnt == 0 || ofset > (sensorCnt - 1))
            {
                define.Enabled = false;
                define.DataId = "0x3x";
                return; // not enabled
            }

            int all_ofset = 0;
            // Only groups before the target add their size, because the loop breaks at the target
            // group.
            for (int i = 0; i <= 6; i++)
            {
                if (group != i)
                {
                    switch (i)
                    {
                        case 0:
                        case 2:
                        default:
                            // Groups 0 and 2 take one byte per entry.
                            all_ofset += getSensorCntByGroup(i);
                            break;
                        case 3: // EVL & other
                            // A group 3 entry is two bytes; when the position is odd and the group
                            // would run past the block end it moves one byte forward.
                            if (all_ofset % 2 == 1 && ((all_ofset % 20) + getSensorCntByGroup(i) * 2) > 20)
                            {
                                all_ofset++;
                            }
                            all_ofset += getSensorCntByGroup(i) * 2;
                            break;
                        case 1:
                        case 4:
                        case 5:
                        case 6:
                            // Bit groups take one bit per entry rounded up to whole bytes, e.g. 10
                            // entries take (10 + 7) / 8 = 2 bytes.
                            all_ofset += ((getSensorCntByGroup(i) + 7) / 8);
                            break;
                    }
                }
                else
                {
                    switch (i)
                    {
                        case 0:
                        case 2:
                        default:
                            all_ofset += ofset;
                            break;
                        case 3: // EVL & other
                            // E.g. position 19 and offset 0: 19 is odd and 19 + 2 > 20, so the
                            // position becomes 20, giving block "0x31" offset 0.
                            if (all_ofset % 2 == 1 && ((all_ofset % 20) + (ofset + 2)) > 20)
                            {
                                all_ofset++;
                            }
                            all_ofset += ofset;
                            break;
                        case 1:
                        case 4:
                        case 5:
                        case 6:
                            // The definition's Offset is added as it stands, in every group.
                            all_ofset += ofset;
                            break;
                    }
                    break; // found ofset
                }
            } // compute pack ofset

            // E.g. InvCnt 3, StdCnt 10, group 2 offset 1: 3 + 2 + 1 = 6, giving "0x30" offset 6; a
            // position of 45 gives "0x32" offset 5.
            int index = (all_ofset / 20);
            define.DataId = "0x3" + index.ToString("X");
            define.Offset = all_ofset % 20;
            return;
        }

        /// <summary>
        /// A bare file name is looked for under _targetPath\locStr and any extension becomes .ldd,
        /// e.g. "ABC.txt" becomes "&lt;target&gt;\&lt;loc&gt;\ABC.ldd"; a missing file gives null.
        /// </summary>
        public LabelDefine[] LoadLabelDefine(string fileName, string locStr, SamplingInfo si = null)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }

            string filePath = fileName;
            LabelDefine[] ldArr = null;
            if (String.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
            {
                filePath = _targetPath + "\\" + locStr + "\\" + filePath;
            }

            filePath = Path.GetDirectoryName(filePath) + "\\" + Path.GetFileNameWithoutExtension(filePath) + DATA_EXT;

            if (File.Exists(filePath))
            {
                ldArr = DeserializeLabelDefine(filePath);
            }
            if (ldArr != null)
            {
                Hashtable disphash = new Hashtable();
                for (int i = 0; i < ldArr.Length; i++)
                {
                    // Indexes are renumbered from 1 in file order.
                    ldArr[i].Index = i + 1;
                    // Among enabled definitions with a data kind and a graph slot, the first
                    // holder of each kind and slot pair keeps it and later duplicates get -1, e.g.
                    // a second "A" with slot 2.
                    if (ldArr[i].Enabled && ldArr[i].DataKind != "" && ldArr[i].IsDispGraph >= 0)
                    {
                        string key = ldArr[i].DataKind + ldArr[i].IsDispGraph;
                        if (disphash.ContainsKey(key))
                        {
                            ldArr[i].IsDispGraph = -1;
                        }
                        else
                        {
                            disphash.Add(key, null);
                        }
                    }
                }
            }

            if (si != null)
            {
                // With sampling info, address-255 templates are repeated per unit and a null array
                // becomes an empty array.
                ldArr = setupLoopDefines(ldArr, si);
            }

            return ldArr;
        }

        /// <summary>
        /// Keeps only the definitions that come before the first template; templates are cloned
        /// once per indoor address and then per boost address, numbered after the last kept index.
        /// </summary>
        private LabelDefine[] setupLoopDefines(LabelDefine[] ldArr, SamplingInfo si)
        {
            List<LabelDefine> lds = new List<LabelDefine>();

            if (ldArr == null)
            {
                return lds.ToArray();
            }

            // idx starts at the last definition's Index and is moved to each kept one's Index, so
            // clones follow on from the kept definitions.
            int idx = ldArr[ldArr.Length - 1].Index;
            List<LabelDefine> loops = new List<LabelDefine>();
            foreach (LabelDefine ldef in ldArr)
            {
                if (ldef.IndoorUnitAdr == IndoorAdr255)
                {
                    loops.Add(ldef);
                }
                else if (loops.Count == 0)
                {
                    idx = ldef.Index;
                    lds.Add(ldef);
                }
            }

            List<byte> adrlist = new List<byte>();
            adrlist.AddRange(si.IndoorUnitAdr);
            adrlist.AddRange(si.BoostUnitAdr);
            // Addresses are the outer loop, e.g. kept indexes 1 to 10, two templates and addresses
            // 1 and 2 give clones 11, 12 for address 1 and 13, 14 for address 2.
            foreach (byte id in adrlist)
            {
                foreach (LabelDefine def in loops)
                {
                    LabelDefine newDef = def.Clone();
                    newDef.Index = ++idx;
                    newDef.IndoorUnitAdr = id;
                    // Both the label and the original label get the decimal address in place of
                    // the placeholder.
                    newDef.LabelStr = newDef.LabelStr.Replace(IndoorAdrNUM, id.ToString());
                    newDef.OriginalLabelStr = newDef.OriginalLabelStr.Replace(IndoorAdrNUM, id.ToString());
                    lds.Add(newDef);
                }
            }

            return lds.ToArray();
        }

        /// <summary>
        /// Returns (name, display) pairs of upper-cased names without extension; names starting
        /// with "_" are skipped, and null is returned when the protocol folder is missing even if
        /// custom files exist.
        /// </summary>
        public List<KeyValuePair<string, string>> GetLabelFileList(string customPath = "", string locStr = "")
        {
            List<string> customFiles = new List<string>();
            if (!String.IsNullOrEmpty(customPath) && Directory.Exists(customPath))
            {
                // Only .ldd files count from the custom folder, while every file in the protocol
                // folder counts.
                customFiles.AddRange(Directory.GetFiles(customPath, "*" + DATA_EXT));
            }

            string targetPath = _targetPath;
            if (locStr != "")
            {
                targetPath = _targetPath + "\\" + locStr;
            }

            if (!Directory.Exists(targetPath))
            {
                return null;
            }
            List<string> allFiles = new List<string>(Directory.GetFiles(targetPath));
            List<KeyValuePair<string, string>> datNameList = new List<KeyValuePair<string, string>>();
            foreach (string fullPath in allFiles)
            {
                string fileName = Path.GetFileName(fullPath);
                if (fileName.StartsWith("_")) // reserved
                {
                    continue;
                }

                string data = Path.GetFileNameWithoutExtension(fileName).ToUpper();
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(data, data);
                // Files differing only in extension, such as ABC.txt and ABC.ldd, give a single
                // entry.
                if (!datNameList.Contains(pair))
                {
                    datNameList.Add(pair);
                }
            }

            if (customFiles != null)
            {
                foreach (string fullPath in customFiles)
                {
                    string fileName = Path.GetFileName(fullPath);

                    if (fileName.StartsWith("_")) // reserved
                    {
                        continue;
                    }

                    string data = Path.GetFileNameWithoutExtension(fileName).ToUpper();
                    string displayStr = data;
                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>(data, displayStr);
                    // A custom file matching a built-in name marks that entry "*"; otherwise it is
                    // inserted at the front with "+", so imported names list first in reverse
                    // order of discovery.
                    if (datNameList.Contains(pair))
                    {
                        int index = datNameList.IndexOf(pair);
                        datNameList[index] = new KeyValuePair<string, string>(data, DataConvModel.CUSTOMIZED_MARK + data);
                    }
                    else
                    {
                        datNameList.Insert(0, new KeyValuePair<string, string>(data, DataConvModel.IMPORTED_MARK + data));
                    }
                }
            }
            return datNameList;
        }

        /// <summary>
        /// Each line is split on every comma and turned into a definition with a 0-based index,
        /// then #FOR/#END blocks are expanded; a missing file gives null.
        /// </summary>
        public LabelDefine[] ReadLabelDefine(string fileName, string encoding = ENCODING)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            List<LabelDefine> labelDef = new List<LabelDefine>();
            using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(encoding)))
            {
                int index = 0;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    List<string> strArr = new List<string>(line.Split(','));
                    labelDef.Add(LabelDefine.ConvertFromArray(index++, strArr));
                }
            }
            return EmbeddingIndoorAdr(labelDef.ToArray());
        }

        /// <summary>
        /// Definitions between #FOR and #END are not emitted themselves; at #END a clone of each is
        /// written per address in the range, and each control line is also kept.
        /// </summary>
        public LabelDefine[] EmbeddingIndoorAdr(LabelDefine[] ldArr)
        {
            int lpStart = 0;
            int lpEnd = 0;
            int lpUnit = 1;
            bool lpFlg = false;
            ArrayList lstLd = new ArrayList();
            ArrayList txtLd = new ArrayList();

            foreach (LabelDefine ld in ldArr)
            {
                if (ld.DataId.StartsWith("#"))
                {// control
                    if (ld.DataId.StartsWith(LOOP_START, StringComparison.OrdinalIgnoreCase))
                    {
                        // #FOR takes start from Offset, exclusive end from Bytes and step from
                        // ConvId, e.g. 1, 4, 1 gives addresses 1, 2 and 3.
                        lpStart = ld.Offset;
                        lpEnd = ld.Bytes;
                        lpUnit = ld.ConvId;
                        // All-zero fields give the range 255 to 256, one copy at address 255 that
                        // setupLoopDefines later repeats per unit.
                        if (lpStart == 0 && lpEnd == 0 && lpUnit == 0)
                        {
                            lpStart = IndoorAdr255;
                            lpEnd = (IndoorAdr255 + 1);
                            lpUnit = 1;
                        }
                        lpFlg = true;
                    }
                    else if (ld.DataId.StartsWith(LOOP_END, StringComparison.OrdinalIgnoreCase))
                    {
                        for (int i = lpStart; i < lpEnd; i += lpUnit)
                        {
                            foreach (LabelDefine ldLoopElmnt in lstLd)
                            {
                                LabelDefine ldAdr = ldLoopElmnt.Clone();
                                if (i < IndoorAdr255) // 時刻判定用CloneでIndir.Adrは置き換えられてしまうので
                                {
                                    // Copies at 255 keep the placeholder, so setupLoopDefines can
                                    // put in each real address later.
                                    ldAdr.LabelStr = ldAdr.LabelStr.Replace(IndoorAdrNUM, i.ToString());
                                }
                                ldAdr.IndoorUnitAdr = i;
                                txtLd.Add(ldAdr);
                            }
                        }
                        lpFlg = false;
                        // The block is cleared so the next #FOR starts with an empty set.
                        lstLd.Clear();
                    }

                    if (ld != null)
                    {
                        txtLd.Add(ld.Clone());
                    }
                }
                else if (lpFlg)
                {// regular data
                    lstLd.Add(ld);
                }
                else
                {// common data
                    if (ld != null)
                    {
                        txtLd.Add(ld.Clone());
                    }
                }
            }
            return ((LabelDefine[])txtLd.ToArray(typeof(LabelDefine)));
        }

        /// <summary>
        /// Reads the whole file into a memory stream and passes it to the compressed deserializer;
        /// a missing file or null result gives null.
        /// </summary>
        public static LabelDefine[] DeserializeLabelDefine(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] buf = File.ReadAllBytes(fileName);
                ms.Write(buf, 0, buf.Length);
                LabelDefine[] defs = (LabelDefine[])FileIO.DeserializeFromStream(ms, isCompress: true);
                if (defs != null)
                {
                    return defs;
                }
            }
            return null;
        }

        /// <summary>
        /// The folder defaults to _targetPath and is created when missing; ".ldd" is added only
        /// when the name has no extension, and an existing file is replaced.
        /// </summary>
        public bool SerializeLabelDefine(string fileName, LabelDefine[] defines, bool force = false, string folder = null)
        {
            try
            {
                if (folder == null)
                {
                    folder = _targetPath;
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                string filePath = folder + "\\" + fileName;
                if (!Path.HasExtension(fileName))
                {
                    filePath += DATA_EXT;
                }

                using (MemoryStream ms = FileIO.SerializeToStream(defines, isCompress: true))
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    {
                        // GetBuffer may be longer than the data, so only Length bytes are written.
                        fs.Write(ms.GetBuffer(), 0, (int)ms.Length);
                        fs.Close();
                    }
                    ms.Close();
                }

                return true;
            }
            catch(Exception ex)
            {
                StackFrame sf = new StackFrame(1, true);
                Debug.WriteLine(Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Writes the comma-separated text form. A #FOR/#END line writes only its Offset, Bytes and
        /// ConvId (empty when all are zero), padded with empty fields. Commas inside a label are
        /// not escaped.
        /// </summary>
        public bool SaveLabelDefine(string fileName, LabelDefine[] defines, bool force = false, string folder = null)
        {
            try
            {
                if (folder == null)
                {
                    folder = _targetPath;
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // ".txt" is added only when the name has no extension; the file is overwritten.
                string filePath = folder + "\\" + fileName;
                if (!Path.HasExtension(fileName))
                {
                    filePath += TEXT_EXT;
                }

                StringBuilder sb = new StringBuilder();
                foreach (LabelDefine l in defines)
                {
                    sb.Append(l.DataId);
                    sb.Append(",");
                    // This check is case-sensitive, so a lowercase "#for" id is written with all
                    // columns.
                    if (l.DataId.StartsWith(LOOP_START) ||
                        l.DataId.StartsWith(LOOP_END))
                    {
                        if (l.Offset == 0 && l.Bytes == 0 && l.ConvId == 0)
                        {
                            // Both loop forms give 18 fields, enough for ParseLabelDefineLine's
                            // minimum of 16.
                            sb.Append(",,,,,,,,,,,,,,,,");
                        }
                        else
                        {
                            sb.Append(l.Offset + "," + l.Bytes + "," + l.ConvId + ",,,,,,,,,,,,,,");
                        }
                    }
                    else
                    {
                        // Columns follow the order ParseLabelDefineLine reads, and a trailing
                        // comma ends the line.
                        sb.Append(l.Offset);
                        sb.Append(",");
                        sb.Append(l.Bytes);
                        sb.Append(",");
                        sb.Append(l.ConvId);
                        sb.Append(",");
                        sb.Append(l.FormatStr);
                        sb.Append(",");
                        sb.Append(l.DataKind);
                        sb.Append(",");
                        sb.Append((l.Enabled ? "1" : "0"));
                        sb.Append(",");
                        sb.Append((l.IsDisplay ? "1" : "0"));
                        sb.Append(",");
                        sb.Append((l.IsDispLog ? "1" : "0"));
                        sb.Append(",");
                        sb.Append(l.LabelStr);
                        sb.Append(",");
                        sb.Append(l.IsDispGraph);
                        sb.Append(",");
                        sb.Append(l.IsGraphLog);
                        sb.Append(",");
                        sb.Append(l.YAxis);
                        sb.Append(",");
                        sb.Append(l.IndoorUnitAdr);
                        sb.Append(",");
                        sb.Append(l.BitPos);
                        sb.Append(",");
                        sb.Append(l.Group);
                        sb.Append(",");
                        sb.Append(l.DataType);
                        sb.Append(",");
                        sb.Append(l.MobFld1);
                        sb.Append(",");
                        sb.Append(l.DiagType);
                        sb.Append(",");
                    }
                    sb.Append(Environment.NewLine);
                }

                using (StreamWriter sw = new StreamWriter(filePath, append: false, encoding: Encoding.GetEncoding(ENCODING)))
                {
                    sw.Write(sb);
                    sw.Close();
                }
                return true;
            }
            catch(Exception ex)
            {
                StackFrame sf = new StackFrame(1, true);
                Debug.WriteLine(Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Lines with fewer than 16 comma-separated fields give null; numeric fields that fail to
        /// parse become 0.
        /// </summary>
        public LabelDefine ParseLabelDefineLine(string line)
        {
            string[] items = line.Split(',');
            if (items.Length < 16)
            {// mandatory at least 16
                return null;
            }
            LabelDefine define = new LabelDefine("");
            define.DataId = items[0];
            int.TryParse(items[1], out define.Offset);
            int.TryParse(items[2], out define.Bytes);
            int.TryParse(items[3], out define.ConvId);
            define.FormatStr = items[4];
            define.DataKind = items[5];
            define.Enabled = (items[6] == "1" ? true : false);
            define.IsDisplay = (items[7] == "1" ? true : false);
            define.IsDispLog = (items[8] == "1" ? true : false);
            define.LabelStr = items[9];
            int.TryParse(items[10], out define.IsDispGraph);
            // A graph slot is kept only for enabled "D" or "A" definitions; otherwise it is set to
            // -1.
            if (define.Enabled && (define.DataKind == "D" || define.DataKind == "A"))
            {
            }
            else
            {
                define.IsDispGraph = -1;
            }
            int.TryParse(items[11], out define.IsGraphLog);
            int.TryParse(items[12], out define.YAxis);
            // A Y axis is kept only for enabled "A" definitions.
            if (!(define.Enabled && define.DataKind == "A"))
            {
                define.YAxis = -1;
            }
            int.TryParse(items[13], out define.IndoorUnitAdr);
            int.TryParse(items[14], out define.BitPos);
            int.TryParse(items[15], out define.Group);
            define.DataType = -1;
            // Column 16, when present, sets DataType directly; columns 17 and 18 are read only
            // when they exist.
            if (items.Length > 16)
            {
                int.TryParse(items[16], out define.DataType);

                if (items.Length > 17)
                {
                    int.TryParse(items[17], out define.MobFld1);
                }

                if (items.Length > 18)
                {
                    int.TryParse(items[18], out define.DiagType);
                }
            }
            else
            {// check unit in column string
                // Without that column the label text decides, e.g. "Temp(℃)" gives 1, "Press(MPa)"
                // gives 2, and anything else stays -1.
                foreach (string tempStr in temperUnitStr)
                {
                    if (define.LabelStr.IndexOf(tempStr, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        define.DataType = 1;
                        break;
                    }
                }
                if (define.DataType == -1)
                {
                    foreach (string pressStr in pressUnitStr)
                    {
                        if (define.LabelStr.IndexOf(pressStr, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            define.DataType = 2;
                            break;
                        }
                    }
                }
            }
            define.LabelId = -1;

            // The original label is filled from the parsed label only when it is still empty.
            if (String.IsNullOrEmpty(define.OriginalLabelStr))
            {
                define.OriginalLabelStr = define.LabelStr;
            }

            return define.Clone();
        }
    }
}
