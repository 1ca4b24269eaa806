/*
 * Turns the raw bytes behind a LabelDefine into a value to display: a boxed double, a string, a
 * Color or null, chosen by define.ConvId. Convert is the one entry point. It first serves marker
 * and colour ids that need no bytes. It then builds little- or big-endian 16-bit values through
 * getUnsignedValue and getSignedValue, and either scales them or maps them to fixed or resource
 * strings through the convertTableNNN helpers. Most numeric results are also kept in dblData and
 * read through DoubleValue. The refrigerant-name conversions store a selection in RType or
 * RTypeIU, and the later pressure conversions on the same instance read it to pick one of seven
 * polynomials, so the selecting row must be converted first. PrintfToStringFormat is a separate
 * static helper that turns a printf-style spec into a String.Format pattern plus a unit suffix.
 */
using System;
using System.Linq;

using Dchecker.ViewModels;

using System.Globalization;
using System.IO;
using System.Drawing;

using System.Diagnostics;

namespace Dchecker.Models
{
    /// <summary>
    /// Holds state that lasts between Convert calls: the last numeric value and the outdoor and
    /// indoor refrigerant selections. The same instance has to be reused across related rows, or
    /// the pressure conversions will not see the selection made by an earlier row.
    /// </summary>
    class LabelConverter
    {
        public const string CONST_NEXT = "#$Next";
        /// <summary>
        /// Marker strings that the indoor and grid conversions return in place of a measured value.
        /// </summary>
        public const string CONST_INDOOR = "#$NextIndoor$#";
        public const string CONST_GRID = "#$NextDataGrid$#";
        /// <summary>
        /// Returned when a raw reading equals a sentinel, when a lookup table marks a code invalid,
        /// when ConvId matches no case, and when any exception is caught during conversion.
        /// </summary>
        public const string INVALID_DATA = "---";

        /// <summary>
        /// Last numeric value produced. Convert seeds it with the first data byte, or NaN for null
        /// or empty data, before it picks a conversion. String conversions that never assign it
        /// therefore leave DoubleValue reporting that raw byte.
        /// </summary>
        private double dblData = 0;
        /// <summary>
        /// The unselected outdoor state. While RType holds it, convertPress2Temp matches no
        /// refrigerant and returns NaN.
        /// </summary>
        private const int DEFAULT_RTYPE = (int)Conv.TableStringAll;
        /// <summary>
        /// Outdoor refrigerant selection. Only the refrigerant-name cases of Convert write it, and
        /// every pressure-to-temperature conversion reads it.
        /// </summary>
        private int RType = DEFAULT_RTYPE;
        private const int DEFAULT_RTYPE_IU = (int)Conv.TableStringIUAll;
        /// <summary>
        /// Indoor refrigerant selection. It overrides RType only for rows that have an indoor-unit
        /// address, and only once it differs from DEFAULT_RTYPE_IU.
        /// </summary>
        private int RTypeIU = DEFAULT_RTYPE_IU;

/// <summary>呼び出し時の double 型の値を保持しておく変数</summary>
        public double DoubleValue
        {
            // Read after Convert to get the numeric form of the result. For table strings it may
            // hold the raw code or the first data byte rather than a scaled value.
            get { return dblData; }
        }

        /// <summary>
        /// Dispatches on define.ConvId in two switches. The first serves ids that need no bytes, so
        /// it also works when data is null. The second is reached only with non-null data and
        /// decodes the bytes. The type of the result differs by case (boxed double, string, Color
        /// or null), so callers must test it. define is passed by ref so that the marker cases can
        /// clear LabelStr on the caller's copy.
        /// </summary>
        public object Convert(ref LabelDefine define, byte[] data)
        {
            // The length decides how getUnsignedValue reads: a single byte is taken as it is, and
            // two or more bytes form a 16-bit value from the first two only.
            int datasize = (data == null) ? 0 : data.Length;
            string strconvert = "";

            // An IndoorUnitAdr of -1 marks a row with no indoor unit. Any other value lets
            // convertPress2Temp prefer the indoor refrigerant selection.
            bool forIU = (define.IndoorUnitAdr != -1);
            try
            {
                // TableString211 and every string table that never assigns dblData depend on this
                // seed. For data {0x19}, DoubleValue reads 25 after the call.
                this.dblData = (data == null || datasize == 0) ? double.NaN : (double)data[0];
            }
            catch (Exception ec)
            {
                StackFrame sf = new StackFrame(1, true);
                string lnFile = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ec.Message;
            }
            // Every conversion runs inside this try. An index past the end of a short array, a
            // null FormatStr or any other exception therefore ends in INVALID_DATA instead of
            // propagating to the caller.
            try
            {
                // These ids are handled before the null check on data, so they still return their
                // marker or colour when no bytes were read.
                switch (define.ConvId)
                {
                    case (int)Conv.TableStringSpace:
                        // dblData is zeroed because the result is a layout marker, not a
                        // measurement. LabelStr is cleared so the caller's define carries no label
                        // text, and a single space is returned.
                        this.dblData = 0;
                        define.LabelStr = "";
                        return " ";

                    case (int)Conv.TableStringIndoor:
                        this.dblData = 0;
                        define.LabelStr = "";
                        // Returns the CONST_INDOOR marker rather than a value, again with dblData
                        // zeroed and the label text cleared.
                        return CONST_INDOOR;

                    case (int)Conv.TableStringColor:
                        this.dblData = 0;
                        // FormatStr must start with lowercase "0x" and have at least six
                        // characters after it. Each pair of characters is parsed as hex for red,
                        // green and blue, and a pair that fails to parse leaves that channel at 0.
                        // "0x20A0FF" gives R=32, G=160, B=255, and any characters after the eighth
                        // are ignored.
                        if (define.FormatStr.StartsWith("0x") && define.FormatStr.Length >= 8)
                        {
                            int r;
                            int g;
                            int b;
                            int.TryParse(define.FormatStr.Substring(2, 2), NumberStyles.HexNumber, null, out r);
                            int.TryParse(define.FormatStr.Substring(4, 2), NumberStyles.HexNumber, null, out g);
                            int.TryParse(define.FormatStr.Substring(6, 2), NumberStyles.HexNumber, null, out b);
                            // The three-argument FromArgb gives a fully opaque colour. Each
                            // channel is 0-255 because it comes from two hex digits.
                            return Color.FromArgb(r, g, b);
                        }
                        else
                        {
                            // Without a usable colour spec, the boxed 0 just stored in dblData is
                            // returned instead of a Color.
                            return dblData;
                        }

                    case (int)Conv.TableStringColor_dataonly:
                        // Returns null without touching dblData, so DoubleValue still holds the
                        // first data byte or NaN.
                        return null;

                    case (int)Conv.TableStringGrid:
                        this.dblData = 0;
                        define.LabelStr = "";
                        return CONST_GRID;
                }
                // Every remaining conversion needs bytes, so null data gives null. This also skips
                // the refrigerant-name cases, which leaves RType and RTypeIU unchanged. An empty
                // but non-null array goes on, and most cases then fail on indexing and end in
                // INVALID_DATA.
                if (data == null) return null;
                switch (define.ConvId)
                {
                    case (int)Conv.StringOwn:                    //100
                        // Each byte becomes one char with the same code, 0-255, so zero bytes stay
                        // in the string. An empty array gives an empty string.
                        for (int i = 0; i < datasize; i++)
                        {
                            strconvert += System.Convert.ToChar(data[i]).ToString();
                        }
                        return strconvert;
                    case (int)Conv.s8ByteHex:                      //101
                        // Flag 0 reads data[0] as the low byte. {0xFE, 0xFF} forms 0xFFFE, which
                        // getSignedValue turns into -2.
                        dblData = (double)getSignedValue(data, datasize, 0);
                        return dblData;
                    case (int)Conv.u8ByteHex:                      //102
                        // Flag 1 reads data[0] as the high byte, so {0x01, 0x2C} gives 300.
                        dblData = (double)getSignedValue(data, datasize, 1);
                        return dblData;
                    case (int)Conv.s8ByteHexPer100:                //103
                        // Dividing by 256 treats the low byte as a fraction: raw 0x0180 (384)
                        // gives 1.5.
                        dblData = (double)getSignedValue(data, datasize, 0) / 256;
                        return dblData;
                    case (int)Conv.u8ByteHexPer100:
                        dblData = (double)getSignedValue(data, datasize, 1) / 256;
                        return dblData;
                    case (int)Conv.s8Byte:
                        // Scales by one tenth: raw 235 gives 23.5 and raw -50 gives -5.0.
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return dblData;
                    case (int)Conv.u8Byte:
                        dblData = (double)getSignedValue(data, datasize, 1) * 0.1;
                        return dblData;
                    case (int)Conv.s8ByteMod:
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        // Raw 0x8000 decodes to -32768. Times 0.1 this equals the literal -3276.8
                        // exactly, because multiplying by a power of two is exact in binary
                        // floating point. That reading is reported as INVALID_DATA. With flag 0
                        // the sentinel bytes are {0x00, 0x80}.
                        if (dblData == -3276.8)
                        {
                            return INVALID_DATA;
                        }
                        return dblData;
                    case (int)Conv.u8ByteMod:
                        dblData = (double)getSignedValue(data, datasize, 1) * 0.1;
                        // Same sentinel test as the case above, but with flag 1 the sentinel bytes
                        // are {0x80, 0x00}.
                        if (dblData == -3276.8)
                        {
                            return INVALID_DATA;
                        }
                        return dblData;
                        
                    case (int)Conv.s8ByteDrvInv:
                        // Dividing by 256 and then doubling is the same as dividing by 128: raw
                        // 384 gives 3.0.
                        dblData = (double)getSignedValue(data, datasize, 0) / 256 * 2;
                        return dblData;

					case (int)Conv.u8ByteDrvInv:
						dblData = (double)getSignedValue(data, datasize, 1) / 256 * 2;
						return dblData;

                    case (int)Conv.u8ByteInvCurrent:
                        // Halves the big-endian raw value: {0x00, 0x64} (100) gives 50.
                        dblData = (double)getSignedValue(data, datasize, 1) / 2;
                        return dblData;

                    case (int)Conv.u8ByteInvCurrentSC:
                       // Subtracts an offset of 64 before halving. Raw 100 gives 18, and raw
                       // values below 64 come out negative.
                       dblData = ((double)getSignedValue(data, datasize, 1) - 64) / 2;
                       return dblData;

                    case (int)Conv.u8ByteInvCurrentChokeOnlyMod:
                       // Quarters the big-endian raw value: raw 10 gives 2.5.
                       dblData = (double)getSignedValue(data, datasize, 1) / 4;
                       return dblData;	

					case (int)Conv.s8ByteDrvInvMod:
                       // Reads data[1] directly, so at least two bytes are needed; a shorter array
                       // throws and ends as INVALID_DATA. The bytes {0x00, 0x80}, which form the
                       // word 0x8000, are the invalid-reading sentinel.
                       if (data[0] == 0 && data[1] == 128)
                       {
                           return INVALID_DATA;
                       }
                       // Little-endian 16-bit word, with data[1] as the high byte.
                       ushort wSrc = (ushort)(data[1] * 256);
                       wSrc |= data[0];
                       if ((data[1] & 0x80) != 0)	// マイナスの値
                       {
                          // Subtracting one and then inverting undoes two's complement. This
                          // leaves the magnitude in wSrc, and the sign is put back at the end from
                          // data[1]. {0x00, 0xFF} forms 0xFF00, which becomes 0xFEFF and then
                          // 0x0100.
                          wSrc = (ushort)(wSrc - 1);
                          wSrc = (ushort)~wSrc;
                       }
                       // The high byte is the integer part and the low byte counts 256ths, and the
                       // sum is then multiplied by ten. {0x80, 0x01} gives 1 + 128/256 = 1.5, then
                       // 15.0. The negative example above gives 1.0, then 10, then -10.
                       dblData = (double)((wSrc & 0x0000ff00) >> 8);		// 上位バイト
                       dblData += (double)(wSrc & 0x000000ff) / 256;		// 下位バイト
                       dblData *= 10;									// 制御データが0.1A単位なので
                       if ((data[1] & 0x80) != 0)	// マイナスの値
                       {
                          dblData = dblData * -1;
                       }

                       return dblData;

					case (int)Conv.s8ByteOpenDeg:
						// Divides by 2560: raw 25600 gives 10.0.
						dblData = (double)getSignedValue(data, datasize, 0) / 2560;
						return dblData;

					case (int)Conv.u8ByteOpenDeg:
						dblData = (double)getSignedValue(data, datasize, 1) / 2560;
						return dblData;

					case (int)Conv.s8ByteFanRev:
						// Scales by one hundredth: raw 1234 gives 12.34.
						dblData = (double)getSignedValue(data, datasize, 0) * 0.01;
						return dblData;
					
					case (int)Conv.u8ByteFanRev:
						dblData = (double)getSignedValue(data, datasize, 1) * 0.01;
						return dblData;

                    case (int)Conv.s8ByteInvFanMod:    // s8ByteInvFanModがないので、新しく定義
                       // Needs two bytes, like s8ByteDrvInvMod, and uses the same 0x8000 sentinel.
                       if (data[0] == 0 && data[1] == 128)
                       {
                           return INVALID_DATA;
                       }
                       ushort wInvFanSrc = (ushort)(data[1] * 256);
                       // Bit 7 of the low byte is cleared before the bytes are combined, while the
                       // high byte is used unmasked, and the result is never negated. {0x40, 0x02}
                       // gives 2 + 64/256 = 2.25, and {0xC0, 0x02} gives the same value.
                       wInvFanSrc |= (ushort)(data[0] & 0x7f);  // マイナスは取る。データがプラスのみと解釈
                       // Unlike s8ByteDrvInvMod, this case applies no tenfold scaling.
                       dblData = (double)((wInvFanSrc & 0x0000ff00) >> 8);		// 上位バイト
                       dblData += (double)(wInvFanSrc & 0x000000ff) / 256;		// 下位バイト
                       return dblData;


                        //service data以下のUnsigned(s:1 => u:0)
                    case (int)Conv.uChar:    //151
                        // getUnsignedValue does no sign handling, so {0xFF, 0xFF} gives 65535 here
                        // rather than -1. Flag 0 reads the bytes little-endian.
                        dblData = (double)getUnsignedValue(data, datasize, 0);
                        return dblData;
                    case (int)Conv.uReverse:    //152
                        // Flag 1 makes data[0] the high byte, so {0x01, 0x00} gives 256.
                        dblData = (double)getUnsignedValue(data, datasize, 1);
                        return dblData;
                    case (int)Conv.uDivide256:    //153
                        // Unsigned 256ths: raw 640 gives 2.5.
                        dblData = ((double)getUnsignedValue(data, datasize, 0)) / 256;
                        return dblData;
                    case (int)Conv.uReverseDivide256:    //154
                        dblData = ((double)getUnsignedValue(data, datasize, 1)) / 256;
                        return dblData;
                    case (int)Conv.uDivide10:    //155
                        // Unsigned tenths: raw 65000 gives 6500.0, a value the signed cases would
                        // read as negative.
                        dblData = (double)getUnsignedValue(data, datasize, 0) * 0.1;
                        return dblData;
                    case (int)Conv.uReverseDivide10:    //156
                        dblData = (double)getUnsignedValue(data, datasize, 1) * 0.1;
                        return dblData;
                    case (int)Conv.uDivide256Times2:    //157
                        // Dividing by 256 and doubling is the same as dividing by 128: raw 640
                        // gives 5.0.
                        dblData = ((double)getUnsignedValue(data, datasize, 0)) / 256 * 2;
                        return dblData;
                    case (int)Conv.uReverseDivide256Times2:    //158
                        dblData = ((double)getUnsignedValue(data, datasize, 1)) / 256 * 2;
                        return dblData;

                    case (int)Conv.uReverseDivide2:    //161
                        dblData = (double)getUnsignedValue(data, datasize, 1) / 2;
                        return dblData;
                    case (int)Conv.uReverseDivide2Sub64:    //162
                        // Raw values below 64 give negative results even though the decoding is
                        // unsigned: raw 10 gives -27.
                        dblData = ((double)getUnsignedValue(data, datasize, 1) - 64) / 2;
                        return dblData;
                    case (int)Conv.uReverseDivide4:    //163
                        dblData = (double)getUnsignedValue(data, datasize, 1) / 4;
                        return dblData;
					case (int)Conv.uReverseTime5:	//164
						// Multiplies by five: raw 12 gives 60.
						dblData = (double)getUnsignedValue(data, datasize, 1) * 5;
						return dblData;

                    case (int)Conv.uSpace:    //165
                        // Keeps only the low 14 bits of the little-endian value. {0x23, 0xC1}
                        // forms 0xC123, which becomes 0x0123 (291).
                        dblData = (double)(getUnsignedValue(data, datasize, 0) & 0x3fff);
                        return dblData;

                    case (int)Conv.TableString200:      //200
                        // The table conversions from here on return display strings. Helpers that
                        // do not assign dblData leave DoubleValue at the first data byte.
                        strconvert = convertTable200(data);
                        return strconvert;
                    case (int)Conv.TableString201:      //201
                        // Only tables 201, 217 and 218 receive a combined value. For them a
                        // two-byte reading is big-endian (flag 1), and the raw code is also stored
                        // in dblData.
                        strconvert = convertTable201(getUnsignedValue(data, datasize, 1));
                        return strconvert;
                    case (int)Conv.TableString202:      //202
                        strconvert = convertTable202(data);
                        return strconvert;
                    case (int)Conv.TableString203:      //203
                        strconvert = convertTable203(data);
                        return strconvert;
                    case (int)Conv.TableString204:      //204
                        strconvert = convertTable204(data);
                        return strconvert;
                    case (int)Conv.TableString205:      //205
                        strconvert = convertTable205(data);
                        return strconvert;
                    case (int)Conv.TableString206:      //206
                        strconvert = convertTable206(data);
                        return strconvert;
                    case (int)Conv.TableString207:      //207
                        strconvert = convertTable207(data);
                        return strconvert;
                    case (int)Conv.TableString208:      //208
                        strconvert = convertTable208(data);
                        return strconvert;
                    case (int)Conv.TableString209:      //209
                        strconvert = convertTable209(data);
                        return strconvert;
                    case (int)Conv.TableString210:      //210
                        strconvert = convertTable210(data);
                        return strconvert;
                    case (int)Conv.TableString211:      //211
						// Uses dblData as seeded from data[0] rather than decoding the bytes, so
						// only the first byte matters: 0 gives "OFF" and 30 gives "30".
						if (dblData == 0)
						{
							strconvert = "OFF";
						}
						else
						{
							strconvert = String.Format("{0:F0}", dblData);
						}
                        return strconvert;
                    case (int)Conv.TableString212:      //212
                        strconvert = convertTable212(data);
                        return strconvert;
                    case (int)Conv.TableString213:      //213
                        strconvert = convertTable213(data);
                        return strconvert;
                    case (int)Conv.TableString214:      //214
                        strconvert = convertTable214(data);
                        return strconvert;
                    case (int)Conv.TableString215:      //215
                        strconvert = convertTable215(data);
                        return strconvert;
                    case (int)Conv.TableString216:      //216
                        strconvert = convertTable216(data);
                        return strconvert;
                    case (int)Conv.TableString217:      //217
                        strconvert = convertTable217(getUnsignedValue(data, datasize, 1));
                        return strconvert;
					case (int)Conv.TableString218:      //218
						strconvert = convertTable218(getUnsignedValue(data, datasize, 1));
                        return strconvert;
					case (int)Conv.TableString219:      //219
						strconvert = convertTable219(data);
						return strconvert;
					case (int)Conv.TableString220:      //220
						strconvert = convertTable220(data);
						return strconvert;
                    case (int)Conv.TableString300rev:   //300固定
                    case (int)Conv.TableString301rev:   //301固定
                    case (int)Conv.TableString302rev:   //302固定
                    case (int)Conv.TableString303rev:   //303固定
                    case (int)Conv.TableString304rev:   //304固定
                    case (int)Conv.TableString305rev:   //305固定
                    case (int)Conv.TableString306rev:   //306固定
                    case (int)Conv.TableString307rev:   //307固定
                        // One helper serves all eight ids. It tests the bit chosen by the last
                        // decimal digit of the id.
                        strconvert = convertTable300(data, define.ConvId);
                        return strconvert;

                    //↓テーブル300
                    case (int)Conv.TableString310:     //300固定の例外
                        strconvert = convertTable310(data);
                        return strconvert;
					case (int)Conv.TableString311:
						strconvert = convertTable311(data);
						return strconvert;
                    case (int)Conv.TableString312:
                        // Returns a signed double rather than a string; convertTable312 also
                        // stores it in dblData.
                        dblData = convertTable312(data);
                        return dblData;
					case (int)Conv.TableString313:      //0-7
						strconvert = convertTable313(data);
						return strconvert;
					case (int)Conv.TableString314:      //2バイト
						strconvert = convertTable314(data);
						return strconvert;
					case (int)Conv.TableString315:      //0-7の7～4ビット
						strconvert = convertTable315(data);
						return strconvert;
					case (int)Conv.TableString316:      //0-2   ※EXV制御 => 34:-4
						strconvert = convertTable316(data);
						return strconvert;

					case (int)Conv.TableString317:      //0-5   ※プラズマ制御
						// Each id reads a two-bit window of data[0]. Mask 3 with shift 0 covers
						// bits 1-0, mask 6 with shift 1 covers bits 2-1, and so on up to mask 192
						// with shift 6 for bits 7-6. The windows overlap, each starting one bit
						// higher than the one before.
						strconvert = convertTable317_330(data, 3, 0, false);
						return strconvert;
					case (int)Conv.TableString318:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 6, 1, false);
						return strconvert;
					case (int)Conv.TableString319:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 12, 2, false);
						return strconvert;
					case (int)Conv.TableString320:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 24, 3, false);
						return strconvert;
					case (int)Conv.TableString321:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 48, 4, false);
						return strconvert;
					case (int)Conv.TableString322:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 96, 5, false);
						return strconvert;
					case (int)Conv.TableString323:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 192, 6, false);
						return strconvert;

					case (int)Conv.TableString324:      //0-5   ※プラズマ制御
						// Same windows as the ids above, but reverseBitOrder2 swaps the two bits.
						strconvert = convertTable317_330(data, 3, 0, true);
						return strconvert;
					case (int)Conv.TableString325:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 6, 1, true);
						return strconvert;
					case (int)Conv.TableString326:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 12, 2, true);
						return strconvert;
					case (int)Conv.TableString327:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 24, 3, true);
						return strconvert;
					case (int)Conv.TableString328:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 48, 4, true);
						return strconvert;
					case (int)Conv.TableString329:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 96, 5, true);
						return strconvert;
					case (int)Conv.TableString330:      //0-5   ※プラズマ制御
						strconvert = convertTable317_330(data, 192, 6, true);
						return strconvert;

					case (int)Conv.TableString331:      //0-5   ※プラズマ制御
						// Three-bit windows. Mask 7 with shift 0 covers bits 2-0, each following
						// mask moves the window up one bit, and mask 224 with shift 5 covers bits
						// 7-5.
						strconvert = convertTable331_342(data, 7, 0, false);
						return strconvert;
					case (int)Conv.TableString332:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 14, 1, false);
						return strconvert;
					case (int)Conv.TableString333:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 28, 2, false);
						return strconvert;
					case (int)Conv.TableString334:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 56, 3, false);
						return strconvert;
					case (int)Conv.TableString335:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 112, 4, false);
						return strconvert;
					case (int)Conv.TableString336:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 224, 5, false);
						return strconvert;

					case (int)Conv.TableString337:      //0-5   ※プラズマ制御
						// Same windows as the ids above, but reverseBitOrder3 mirrors the three
						// bits.
						strconvert = convertTable331_342(data, 7, 0, true);
						return strconvert;
					case (int)Conv.TableString338:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 14, 1, true);
						return strconvert;
					case (int)Conv.TableString339:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 28, 2, true);
						return strconvert;
					case (int)Conv.TableString340:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 56, 3, true);
						return strconvert;
					case (int)Conv.TableString341:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 112, 4, true);
						return strconvert;
					case (int)Conv.TableString342:      //0-5   ※プラズマ制御
						strconvert = convertTable331_342(data, 224, 5, true);
						return strconvert;

                    //↓テーブル800
                    case (int)Conv.TableStringAll:
                        // Resets the outdoor selection to unselected. After this, pressure
                        // conversions on this instance return NaN unless an indoor selection
                        // applies. The label text comes from the resource file.
                        RType = DEFAULT_RTYPE;
                        strconvert = Properties.Resources.LblUnselected;
                        return strconvert;
                    case (int)Conv.TableStringR410A:
                        // Records the selection for later pressure conversions and returns its
                        // display name. The bytes are never read, but data must be non-null to
                        // reach this case.
                        RType = (int)Conv.TableStringR410A;
                        strconvert = "R410A";
                        return strconvert;
                    case (int)Conv.TableStringR32:
                        RType = (int)Conv.TableStringR32;
                        strconvert = "R32";
                        return strconvert;
                    case (int)Conv.TableStringR22:
                        RType = (int)Conv.TableStringR22;
                        strconvert = "R22";
                        return strconvert;
                    case (int)Conv.TableStringR744:
                        RType = (int)Conv.TableStringR744;
                        strconvert = "R744";
                        return strconvert;
                    case (int)Conv.TableStringR134a:
                        RType = (int)Conv.TableStringR134a;
                        strconvert = "R134a";
                        return strconvert;
					case (int)Conv.TableStringR290:
						RType = (int)Conv.TableStringR290;
						strconvert = "R290";
						return strconvert;
					case (int)Conv.TableStringR454C:
						RType = (int)Conv.TableStringR454C;
						strconvert = "R454C";
						return strconvert;

                        //IU
                    case (int)Conv.TableStringIUAll:
                        // Resets the indoor selection, so convertPress2Temp falls back to RType
                        // even for indoor rows.
                        RTypeIU = DEFAULT_RTYPE_IU;
                        strconvert = Properties.Resources.LblUnselected;
                        return strconvert;
                    case (int)Conv.TableStringIUR410A:
                        // Indoor counterpart of the outdoor selection above. It takes effect only
                        // for rows that have an indoor-unit address.
                        RTypeIU = (int)Conv.TableStringIUR410A;
                        strconvert = "R410A";
                        return strconvert;
                    case (int)Conv.TableStringIUR32:
                        RTypeIU = (int)Conv.TableStringIUR32;
                        strconvert = "R32";
                        return strconvert;
                    case (int)Conv.TableStringIUR22:
                        RTypeIU = (int)Conv.TableStringIUR22;
                        strconvert = "R22";
                        return strconvert;
                    case (int)Conv.TableStringIUR744:
                        RTypeIU = (int)Conv.TableStringIUR744;
                        strconvert = "R744";
                        return strconvert;
                    case (int)Conv.TableStringIUR134a:
                        RTypeIU = (int)Conv.TableStringIUR134a;
                        strconvert = "R134a";
                        return strconvert;
					case (int)Conv.TableStringIUR290:
						RTypeIU = (int)Conv.TableStringIUR290;
						strconvert = "R290";
						return strconvert;
					case (int)Conv.TableStringIUR454C:
						RTypeIU = (int)Conv.TableStringIUR454C;
						strconvert = "R454C";
						return strconvert;

                    case (int)Conv.TableStringR801:
                        // These ids decode signed little-endian tenths and apply one fixed
                        // polynomial directly, ignoring RType and RTypeIU. Raw 0 gives 0.0, so the
                        // result is that polynomial's constant term.
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return convertTable801(dblData);
                    case (int)Conv.TableStringR802:
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return convertTable802(dblData);
                    case (int)Conv.TableStringR803:
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return convertTable803(dblData);
                    case (int)Conv.TableStringR804:
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return convertTable804(dblData);
                    case (int)Conv.TableStringR805:
                        dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                        return convertTable805(dblData);
                    // An id that no case matches leaves the switch here and reaches the final
                    // return of INVALID_DATA. The cases written after default are still matched,
                    // because the order of cases has no effect in C#.
                    default:
                        break;

                    //圧力追加分
                    case (int)Conv.s8ByteP2T:
                        // Each P2T case scales the raw value the same way as its non-P2T
                        // counterpart and then hands it to convertPress2Temp, which picks the
                        // polynomial from the stored selection. This case passes the signed raw
                        // integer unscaled.
                        dblData = getSignedValue(data, datasize, 0);
                        return convertPress2Temp(dblData, forIU);

                    case (int)Conv.u8ByteP2T:
                        dblData = getSignedValue(data, datasize, 1);
                        return convertPress2Temp(dblData, forIU);

                    case (int)Conv.s8ByteDrvInvP2T:
                        dblData = (double)getSignedValue(data, datasize, 0) / 256;
                        return convertPress2Temp(dblData, forIU);

                    case (int)Conv.u8ByteDrvInvP2T:
                        dblData = (double)getSignedValue(data, datasize, 1) / 256;
                        return convertPress2Temp(dblData, forIU);

					case (int)Conv.s8Byte0_1P2T:
                           dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                           return convertPress2Temp(dblData, forIU);

					case (int)Conv.u8Byte0_1P2T:
                           dblData = (double)getSignedValue(data, datasize, 1) * 0.1;
                           return convertPress2Temp(dblData, forIU);	

                    case (int)Conv.s8ByteP2TMod:
                       dblData = (double)getSignedValue(data, datasize, 0) * 0.1;
                       // The sentinel is checked before the polynomial, so raw 0x8000 gives
                       // INVALID_DATA instead of a computed temperature.
                       if (dblData == -3276.8)
                       {
                           return INVALID_DATA;
                       }
                       return convertPress2Temp(dblData, forIU);

                    case (int)Conv.u8ByteP2TMod:
                       dblData = (double)getSignedValue(data, datasize, 1) * 0.1;
                       if (dblData == -3276.8)
                       {
                           return INVALID_DATA;
                       }
                       return convertPress2Temp(dblData, forIU);

                    case (int)Conv.s8ByteDrvInvP2TMod:
                       dblData = (double)getSignedValue(data, datasize, 0) / 256 * 2;
                       return convertPress2Temp(dblData, forIU);

					case (int)Conv.u8ByteDrvInvP2TMod:
						dblData = (double)getSignedValue(data, datasize, 1) / 256 * 2;
						return convertPress2Temp(dblData, forIU);

					case (int)Conv.u8ByteInvCurrentP2T:
                        dblData = (double)getSignedValue(data, datasize, 1) / 2;
                        return convertPress2Temp(dblData, forIU);

                    case (int)Conv.u8ByteInvCurrentSCP2T:
                       dblData = ((double)getSignedValue(data, datasize, 1) - 64) / 2;
                       return convertPress2Temp(dblData, forIU);

                    case (int)Conv.u8ByteInvCurrentChokeOnlyModP2T:
                       dblData = (double)getSignedValue(data, datasize, 1) / 4;
                       return convertPress2Temp(dblData, forIU);	

					case (int)Conv.s8ByteDrvInvModP2T:
                       // Same decoding as s8ByteDrvInvMod, with the same two-byte requirement and
                       // sentinel; only the final polynomial step differs.
                       if (data[0] == 0 && data[1] == 128)
                       {
                           return INVALID_DATA;
                       }
                       // wSrc is the variable declared in the s8ByteDrvInvMod case. All sections
                       // of a switch share one scope, so it is reused here without a new
                       // declaration.
                       wSrc = (ushort)(data[1] * 256);
                       wSrc |= data[0];
                       if ((data[1] & 0x80) != 0)	// マイナスの値
                       {
                          wSrc = (ushort)(wSrc - 1);
                          wSrc = (ushort)~wSrc;
                       }
                       dblData = (double)((wSrc & 0x0000ff00) >> 8);		// 上位バイト
                       dblData += (double)(wSrc & 0x000000ff) / 256;		// 下位バイト
                       dblData *= 10;									// 制御データが0.1A単位なので
                       if ((data[1] & 0x80) != 0)	// マイナスの値
                       {
                          dblData = dblData * -1;
                       }
                       return convertPress2Temp(dblData, forIU);

					case (int)Conv.s8ByteOpenDegP2T:
						dblData = (double)getSignedValue(data, datasize, 0) / 2560;
						return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.u8ByteOpenDegP2T:
						dblData = (double)getSignedValue(data, datasize, 1) / 2560;
						return convertPress2Temp(dblData, forIU);

					case (int)Conv.s8ByteFanRevP2T:
						dblData = (double)getSignedValue(data, datasize, 0) * 0.01;
						return convertPress2Temp(dblData, forIU);

					case (int)Conv.u8ByteFanRevP2T:
						dblData = (double)getSignedValue(data, datasize, 1) * 0.01;
						return convertPress2Temp(dblData, forIU);


                    //↓圧力追加分：service data以下のUnsigned(s:1 => u:0)
                    case (int)Conv.uCharP2T:	//451
                        // Unsigned P2T variants. The raw value gets no sign handling before the
                        // polynomial, so {0xFF, 0xFF} passes in 65535.
                        dblData = (double)getUnsignedValue(data, datasize, 0);
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseP2T:    //452
                        dblData = (double)getUnsignedValue(data, datasize, 1);
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uDivide256P2T:    //453
                        dblData = ((double)getUnsignedValue(data, datasize, 0)) / 256;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide256P2T:    //454
                        dblData = ((double)getUnsignedValue(data, datasize, 1)) / 256;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uDivide10P2T:    //455
                        dblData = (double)getUnsignedValue(data, datasize, 0) * 0.1;
						return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide10P2T:    //456
                        dblData = (double)getUnsignedValue(data, datasize, 1) * 0.1;
						return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uDivide256Times2P2T:    //457
                        dblData = ((double)getUnsignedValue(data, datasize, 0)) / 256 * 2;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide256Times2P2T:    //458
                        dblData = ((double)getUnsignedValue(data, datasize, 1)) / 256 * 2;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide2P2T:    //461
                        dblData = (double)getUnsignedValue(data, datasize, 1) / 2;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide2Sub64P2T:    //462
                        dblData = ((double)getUnsignedValue(data, datasize, 1) - 64) / 2;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseDivide4P2T:    //463
                        dblData = (double)getUnsignedValue(data, datasize, 1) / 4;
                        return convertPress2Temp(dblData, forIU);
					
					case (int)Conv.uReverseTime5P2T:	//464
						dblData = (double)getUnsignedValue(data, datasize, 1) * 5;
                        return convertPress2Temp(dblData, forIU);

                    case (int)Conv.uSpaceP2T:    //465
                        dblData = (double)(getUnsignedValue(data, datasize, 0) & 0x3fff);
                        return convertPress2Temp(dblData, forIU);

                }
            }
            catch (Exception ec)
            {
                StackFrame sf = new StackFrame(1, true);
                string lnFile = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ec.Message;
            }
            // Also reached when ConvId matches no case in either switch.
            return INVALID_DATA;
        }
///////////////////////////////////////////////////////////////////////////
        /// <summary>printf形式をstring.format形式に変換する</summary>
        /// <summary>　入力：printf形式文字列（printfFormat）</summary>
        /// <summary>　出力：String.Format形式文字列（strFormat）,単位文字列（orgUnitStr）</summary>
        /// <summary>　戻り値：なし</summary>
        public static string PrintfToStringFormat(string printfFormat, out string orgUnitStr)
        {
            string strFormat = "{0}";
            orgUnitStr = "";
            if (printfFormat.StartsWith("%"))
            {
                char[] seps = new char[] { 's', 'd', 'f' };
                // The split stops at the first 's', 'd' or 'f', and the count of 2 keeps any later
                // such letters inside the unit text. A spec with none of these letters, such as
                // "%x", gives one element, no conversion letter and the plain "{0}" pattern.
                string[] specAndUnit = printfFormat.Split(seps, 2);
                // The first 's', 'd' or 'f' is the conversion; the unit text after it is no part
                // of the spec.
                char conv = (specAndUnit.Length > 1) ? printfFormat[specAndUnit[0].Length] : ' ';

                // Only digits and dots are kept, so flags are dropped: "%-3d" becomes "3" and
                // produces "{0,3}", which right-aligns. pf[0] holds the width and pf[1], when
                // present, the precision.
                string[] pf = System.Text.RegularExpressions.Regex.Replace(specAndUnit[0], @"[^0-9.]", "").Split('.');
                if (conv == 's')
                {
                    if(String.IsNullOrEmpty(pf[0]))
                    {
                        strFormat = "{0}";
                    }
                    else
                    {
                        // The width becomes a String.Format alignment: "%8s" gives "{0,8}".
                        strFormat = "{0,"+ pf[0] +"}";
                    }
                }
                else if (conv == 'd')
                {
                    if (String.IsNullOrEmpty(pf[0]))
                    {
                        strFormat = "{0}";
                    }
                    else if (pf[0].StartsWith("0"))
                    {
                        // A leading zero selects zero padding, and the whole digit run becomes the
                        // D precision. "%05d" gives "{0:D05}", which prints 42 as 00042.
                        strFormat = "{0:D" + pf[0] + "}";
                    }
                    else
                    {
                        strFormat = "{0," + pf[0] + "}";
                    }
                }
                else if (conv == 'f')
                {
                    if (pf.Length < 2 || String.IsNullOrEmpty(pf[1]))
                    {
                        // Without a precision, the f specifier uses the culture's default number
                        // of decimals. The width part of a %f spec is never used.
                        strFormat = "{0:f}";
                    }
                    else
                    {
                        strFormat = "{0:f" + pf[1] + "}";
                    }
                }

                if(specAndUnit.Length > 1)
                {
                    // Everything after the conversion letter, spaces included, becomes the unit.
                    orgUnitStr = specAndUnit[1];
                }
            }
            return strFormat;
        }
///////////////////////////////////////////////////////////////////////////

        /// <summary>変換方法が8バイトの戻り値の変換メソッド</summary>
        /// <param name="data">変換前のデータを格納したbyte型配列</param>
        /// <param name="datasize">変換前のデータのサイズ</param>
        /// <param name="cnvflg">変換形式のフラグ(上位バイトの方が重いなら 0,下位の方が重いなら 1)</param>
        /// <returns>変換したshort型の値</returns>
        private short getSignedValue(byte[] data, int datasize, int cnvflg)
        {
            ushort iOutData = getUnsignedValue(data, datasize, cnvflg);
            short iSignedData = (short)iOutData;

            if ((iOutData & 0x8000) != 0)	// マイナスの値
            {
                iOutData = (ushort)~iOutData;
                iOutData++;
                iSignedData = (short)(iOutData * -1);
            }

            return iSignedData;
        }

        /// <summary>
        /// Builds a 16-bit value. With exactly one byte it returns that byte; otherwise it combines
        /// data[0] and data[1] and ignores any further bytes. Flag 0 takes data[1] as the high
        /// byte, and any other flag takes data[0]. {0x34, 0x12} gives 0x1234 (4660) with flag 0 and
        /// 0x3412 (13330) with flag 1. A size of 0 falls into a two-byte branch and throws on
        /// indexing.
        /// </summary>
        private ushort getUnsignedValue(byte[] data, int dataSize, int cnvflg)
        {
            ushort ulData = 0;
            if (dataSize == 1)
            {
                ulData = (ushort)data[0];
            }
            else if (cnvflg == 0)
            {
                ulData = (ushort)((data[1] << 8) | data[0]);     //上位バイトの方が重い
            }
            else
            {
                ulData = (ushort)((data[0] << 8) | data[1]);     //下位バイトの方が重い
            }

            return ulData;
        }

        /// <summary>
        /// Any non-zero first byte counts as ON, and extra bytes are ignored.
        /// </summary>
        private string convertTable200(byte[] data)
        {
            if (data[0] == 0x00) { return "OFF"; }
            return "ON";
        }
        /// <summary>
        /// Maps codes 0 to 0x12 to nineteen consecutive resource strings. Every other value,
        /// including large two-byte values, gets the default resource. dblData receives the raw
        /// code.
        /// </summary>
        private string convertTable201(ushort uVal)
        {
            dblData = uVal;
            switch (uVal)
            {
                case 0x00:      
                    return Dchecker.Properties.Resources.Conv03;    //MAN A
                case 0x01:      
                    return Dchecker.Properties.Resources.Conv04;    //MAN B
                case 0x02:      
                    return Dchecker.Properties.Resources.Conv05;    //MAN C
                case 0x03:      
                    return Dchecker.Properties.Resources.Conv06;    //MAN D
                case 0x04:      
                    return Dchecker.Properties.Resources.Conv07;    //AUTO A-1
                case 0x05:      
                    return Dchecker.Properties.Resources.Conv08;
                case 0x06:      
                    return Dchecker.Properties.Resources.Conv09;
                case 0x07:      
                    return Dchecker.Properties.Resources.Conv10;    //AUTO C-1
                case 0x08:      
                    return Dchecker.Properties.Resources.Conv11;    //AUTO C-2
                case 0x09:      
                    return Dchecker.Properties.Resources.Conv12;    //AUTO D
                case 0x0A:      
                    return Dchecker.Properties.Resources.Conv13;    //AUTO E-1
                case 0x0B:      
                    return Dchecker.Properties.Resources.Conv14;    //AUTO E-2
                case 0x0C:      
                    return Dchecker.Properties.Resources.Conv15;    //MAN A'
                case 0x0D:
                    return Dchecker.Properties.Resources.Conv16;    //MAN B'
                case 0x0E:
                    return Dchecker.Properties.Resources.Conv17;    //AUTO F-1
                case 0x0F:
                    return Dchecker.Properties.Resources.Conv18;    //AUTO F-2
                case 0x10:
                    return Dchecker.Properties.Resources.Conv19;    //AUTO A'-1
                case 0x11:
                    return Dchecker.Properties.Resources.Conv20;    //AUTO A'-2
                case 0x12:
                    return Dchecker.Properties.Resources.Conv21;    //AUTO E'-1

				default:
					return Dchecker.Properties.Resources.Conv22;    //AUTO E'-2
			}
        }
        /// <summary>
        /// Only codes 0-4 and 7 have a text. Codes 5 and 6 and every other code give an empty
        /// string.
        /// </summary>
        private string convertTable202(byte[] data)
        {
            switch(data[0])
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv23;    //MAN A
                case 0x01:
                    return Dchecker.Properties.Resources.Conv24;    //MAN B
                case 0x02:
                    return Dchecker.Properties.Resources.Conv25;    //MAN C
                case 0x03:
                    return Dchecker.Properties.Resources.Conv26;    //AUTO⇔LOW FAN MODE(ALOW)
                case 0x04:
			        return Dchecker.Properties.Resources.Conv27;    //LOW FAN MODE(LOW)
                case 0x07:
                    return Dchecker.Properties.Resources.Conv28;    //QUIET MODE(ECONOMY2)
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Codes 0-3 map to four resource strings, and any other code gives an empty string.
        /// </summary>
        private string convertTable203(byte[] data)
        {
            switch (data[0])
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv29;    //FAN STOP
                case 0x01:
                    return Dchecker.Properties.Resources.Conv30;    //LOW FAN MODE
                case 0x02:
                    return Dchecker.Properties.Resources.Conv31;    //MEDIUM FAN MODE
                case 0x03:
                    return Dchecker.Properties.Resources.Conv32;    //HIGH FAN MODE
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Builds a two-character code: the high nibble picks from TBL1 and the low nibble from
        /// TBL2, so every byte value has a result. 0x21 gives "C1", 0xE4 gives "54", and 0x00 gives
        /// " 0" with a leading space.
        /// </summary>
        private string convertTable204(byte[] data)
        {
            //文字テーブル
            //↓オルタネステートの文字置き換えテーブル
            char[] TBL1 = { ' ', 'A', 'C', 'E', 'H', 'F', 'J', 'L', 'P', 'U', '9', '8', '7', '6', '5', '4' };
            //                +0,+1,+2,+3,+4,+5,+6,+7,+8,+9,+a,+b,+c,+d,+e,+f(上位)
            // (0),  ｷｬﾝｾﾙ
            // (2),  ｱﾛﾜﾅﾅｼ運転
            // (4),  推定冷凍保管
            // (6),  推定除湿保管
            // (8),  推定保管（ファン）
            //(10),  推定保守
            //(12),  運転中
            //(14),  制限中
            //(16),  セットアップ中
            //(18),  試験運転中
            //(20),  ローターオイル回収
            //(22),  No Load Return
            //(24),  自動診断中
            //(26),  オートパージ中
            //(28),  排気ファン強制運転
            //(30)   サービス用
            //↓ステートの文字置き換えテーブル
            char[] TBL2 = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'H', 'C', 'J', 'E', 'F' };
            //                +0,+1,+2,+3,+4,+5,+6,+7,+8,+9,+a,+b,+c,+d,+e,+f(下位)
            // (0),  運転停止
            // (1),  冷房運転中
            // (2),  冷房過負荷補正運転中
            // (3),  オートコントロール
            // (4),  除湿運転中
            // (5),  高出力冷房運転中
            // (6),  除湿過負荷補正運転中
            // (7),  送風運転中
            // (8),  暖房運転中
            // (9),  暖房過負荷補正運転中
            //(10),  暖房低温補正運転中
            //(11),  確認運転中
            //(12),  暖房立ち上げ運転中
            //(13),  暖房運転おやすみ
            //(14),  試験運転中
            //(15),  バックアップ運転中
            string alternate, state, retString;
            int i;
            // Masking after the shift keeps the index within 0-15, which matches the sixteen
            // entries of each table.
            i = ((data[0] >> 4) & 0x0F);
            alternate = TBL1[i].ToString();
            i = data[0] & 0x0F;
            state = TBL2[i].ToString();

            retString = alternate + state;

            return retString;
        }
        /// <summary>
        /// Tells a zero first byte from a non-zero one and returns a different resource string for
        /// each.
        /// </summary>
        private string convertTable205(byte[] data)
        {
            if (data[0] == 0x00) { return Dchecker.Properties.Resources.Conv25; }    //暖房過負荷防止（完全停止）
            return Dchecker.Properties.Resources.Conv24;    //暖房過負荷防止(暖房能力制限運転)
        }
        /// <summary>
        /// Codes 0 to 0x0A map to fixed labels, and any other code gives an empty string.
        /// </summary>
        private string convertTable206(byte[] data)
        {
            switch (data[0])
            {
                case 0x00:
                    return "OFF";
                case 0x01:
                    return "LLLL";
                case 0x02:
                    return "LLL";
                case 0x03:
                    return "LL";
                case 0x04:
                    return "L";
                case 0x05:
			        return "L2";
				
				case 0x06:
					return "M";
				case 0x07:
                    return "M2";
                case 0x08:
                    return "H";
				case 0x09:
					return "H2";
                case 0x0A:
                    return "H3";
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Codes 0-4 become P0-P4 directly, and 5-7 use resource strings. Any other code gives an
        /// empty string.
        /// </summary>
        private string convertTable207(byte[] data)
        {
            switch (data[0])
            {
                case 0x00:
                    return "P0";
                case 0x01:
                    return "P1";
                case 0x02:
                    return "P2";
                case 0x03:
                    return "P3";
                case 0x04:
                    return "P4";
                case 0x05:
                    return Dchecker.Properties.Resources.Conv33;      //P0に固定
                case 0x06:
                    return Dchecker.Properties.Resources.Conv34;      //P1と調整運転
                case 0x07:
                    return Dchecker.Properties.Resources.Conv35;      //P2と調整運転
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Same codes as convertTable207, but codes 5-7 use a different set of resource strings.
        /// </summary>
        private string convertTable208(byte[] data)
        {
            switch (data[0])
            {
                case 0x00:
                    return "P0";
                case 0x01:
                    return "P1";
                case 0x02:
                    return "P2";
                case 0x03:
                    return "P3";
                case 0x04:
                    return "P4";
                case 0x05:
                    return Dchecker.Properties.Resources.Conv36;      //P0に固定
                case 0x06:
                    return Dchecker.Properties.Resources.Conv37;      //P1と調整運転
                case 0x07:
                    return Dchecker.Properties.Resources.Conv38;      //P2と調整運転
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Code 0 maps to a resource string and codes 1-7 to fixed labels; any other code gives an
        /// empty string.
        /// </summary>
        private string convertTable209(byte[] data)
        {
            switch (data[0])
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv39;      //STOP
                case 0x01:
                    return "L";      //L
                case 0x02:
                    return "LM";      //LM
                case 0x03:
                    return "M";      //M
                case 0x04:
                    return "MH";      //MH
                case 0x05:
                    return "H";      //H
                case 0x06:
                    return "H2";      //H2
                case 0x07:
                    return "H3";      //H3
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// Only two codes are valid, and anything else gives an empty string.
        /// </summary>
        private string convertTable210(byte[] data)
        {
            switch(data[0])
            {
                case 0x00:      //インバータユニット上
                    return Dchecker.Properties.Resources.Conv40;
                case 0x01:      //インバータユニット下
                    return Dchecker.Properties.Resources.Conv41;
                default:
                    return "";      //規定外の値はNG
            }
        }
        /// <summary>
        /// 0 is invalid, 0xFB-0xFF map to fixed strings, and every other byte prints as its decimal
        /// value: 0x50 gives "80".
        /// </summary>
        private string convertTable212(byte[] data)
        {
            int cnv = data[0];
            string strHP;
            switch(cnv)
            {
                case 0x00:
                    strHP = INVALID_DATA;
                    break;
                case 0xFB:
                    strHP = "280";
                    break;
                case 0xFC:
                    strHP = "290";
                    break;
                case 0xFD:
                    strHP = "300";
                    break;
                case 0xFE:
                    strHP = "310";
                    break;
                case 0xFF:
                    strHP = "320";
                    break;
                default:
                    strHP = String.Format("{0:D}", cnv);
                    break;
            }
            return strHP;
        }
        /// <summary>
        /// Prints 10-15 as a single hex letter and everything else in decimal: 0x09 gives "9", 0x0C
        /// gives "C" and 0x10 gives "16".
        /// </summary>
        private string convertTable213(byte[] data)
        {
            int cnv = data[0];
            string strHP;
            switch (cnv)
            {
                case 0x0A:
                    strHP = "A";        //グループチェック用
                    break;
                case 0x0B:
                    strHP = "B";
                    break;
                case 0x0C:
                    strHP = "C";
                    break;
                case 0x0D:
                    strHP = "D";
                    break;
                case 0x0E:
                    strHP = "E";
                    break;
                case 0x0F:
                    strHP = "F";
                    break;
                default:
                    strHP = String.Format("{0:D}", cnv);
                    break;
            }
            return strHP;
        }
        /// <summary>
        /// 0 gives a space, 1-24 give the letters A to X, and larger bytes print in decimal: 3
        /// gives "C", 24 gives "X" and 25 gives "25".
        /// </summary>
        private string convertTable214(byte[] data)
        {
            int cnv = data[0];
            string post = "";
            
            if (cnv == 0 )
            {
                post = " ";
            }
            else if ( 0x01 <= cnv && cnv <= 0x18 )
            {
                post = System.Convert.ToChar(0x41 + (cnv - 0x01)).ToString();
            }
            else if(cnv > 0)        //未定義のものはINT型として表示
            {
                post = String.Format("{0:D}", cnv);
            }
            return post;
        }
        /// <summary>
        /// Writes both nibbles as hex digits, high nibble first, so the result always has two
        /// characters: 0x3C gives "3C".
        /// </summary>
        private string convertTable215(byte[] data)
        {
            int cnv1, cnv2;
            cnv1 = data[0] >> 4;
            cnv2 = data[0] & 0x0F;
            return String.Format("{0:X}{1:X}", cnv1, cnv2);
        }
        /// <summary>
        /// Same as convertTable215 with the nibbles swapped: 0x3C gives "C3".
        /// </summary>
        private string convertTable216(byte[] data)
        {
            int cnv1, cnv2;
            cnv1 = data[0] >> 4;
            cnv2 = data[0] & 0x0F;
            return String.Format("{0:X}{1:X}", cnv2, cnv1);
        }
        /// <summary>
        /// Same codes and default as convertTable201, except that codes 5 and 6 map to each other's
        /// resource strings.
        /// </summary>
        private string convertTable217(ushort uVal)
        {
            dblData = uVal;
            switch (uVal)
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv03;    //MAN A
                case 0x01:
                    return Dchecker.Properties.Resources.Conv04;    //MAN B
                case 0x02:
                    return Dchecker.Properties.Resources.Conv05;    //MAN C
                case 0x03:
                    return Dchecker.Properties.Resources.Conv06;    //MAN D
                case 0x04:
                    return Dchecker.Properties.Resources.Conv07;    //AUTO A-1
                case 0x05:
                    return Dchecker.Properties.Resources.Conv09;    //AUTO A-2
                case 0x06:
                    return Dchecker.Properties.Resources.Conv08;    //AUTO B
                case 0x07:
                    return Dchecker.Properties.Resources.Conv10;    //AUTO C-1
                case 0x08:
                    return Dchecker.Properties.Resources.Conv11;    //AUTO C-2
                case 0x09:
                    return Dchecker.Properties.Resources.Conv12;    //AUTO D
                case 0x0A:
                    return Dchecker.Properties.Resources.Conv13;    //AUTO E-1
                case 0x0B:
                    return Dchecker.Properties.Resources.Conv14;    //AUTO E-2
                case 0x0C:
                    return Dchecker.Properties.Resources.Conv15;    //MAN A'
                case 0x0D:
                    return Dchecker.Properties.Resources.Conv16;    //MAN B'
                case 0x0E:
                    return Dchecker.Properties.Resources.Conv17;    //AUTO F-1
                case 0x0F:
                    return Dchecker.Properties.Resources.Conv18;    //AUTO F-2
                case 0x10:
                    return Dchecker.Properties.Resources.Conv19;    //AUTO A'-1
                case 0x11:
                    return Dchecker.Properties.Resources.Conv20;    //AUTO A'-2
                case 0x12:
                    return Dchecker.Properties.Resources.Conv21;    //AUTO E'-1

                default:
                    return Dchecker.Properties.Resources.Conv22;    //AUTO E'-2
            }
        }
        /// <summary>
        /// Codes 0 to 0x1E map to consecutive resource strings. Anything else, including any
        /// two-byte value above 0x1E, gives "???". dblData holds the raw code.
        /// </summary>
        private string convertTable218(ushort uVal)
        {
            dblData = uVal;
            switch (uVal)
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv63;    //IU only
                case 0x01:
                    return Dchecker.Properties.Resources.Conv64;    //OU and IU
                case 0x02:
                    return Dchecker.Properties.Resources.Conv65;    //OU
                case 0x03:
                    return Dchecker.Properties.Resources.Conv66;    //IU不具合情報0
                case 0x04:
                    return Dchecker.Properties.Resources.Conv67;    //IU不具合情報1
                case 0x05:
                    return Dchecker.Properties.Resources.Conv68;    //IU不具合情報2
                case 0x06:
                    return Dchecker.Properties.Resources.Conv69;    //IU不具合情報3
                case 0x07:
                    return Dchecker.Properties.Resources.Conv70;    //IU不具合情報4
                case 0x08:
                    return Dchecker.Properties.Resources.Conv71;    //IU_FAN_AREA
                case 0x09:
                    return Dchecker.Properties.Resources.Conv72;    //IU_CAPA_AREA
                case 0x0A:
                    return Dchecker.Properties.Resources.Conv73;    //AMBIENT_AREA
                case 0x0B:
                    return Dchecker.Properties.Resources.Conv74;    //IU_SKIP_AREA
                case 0x0C:
                    return Dchecker.Properties.Resources.Conv75;    //OU正常通信異常
                case 0x0D:
                    return Dchecker.Properties.Resources.Conv76;    //IU正常通信異常
                case 0x0E:
                    return Dchecker.Properties.Resources.Conv77;    //OU返答通信異常
                case 0x0F:
                    return Dchecker.Properties.Resources.Conv78;    //IU返答通信異常
                case 0x10:
                    return Dchecker.Properties.Resources.Conv79;    //OU AD分配不正検出
                case 0x11:
                    return Dchecker.Properties.Resources.Conv80;    //OU リクエスト不正検出
                case 0x12:
                    return Dchecker.Properties.Resources.Conv81;    //OU アドレス設定不正検出
                case 0x13:
                    return Dchecker.Properties.Resources.Conv82;    //OU 投入不正検出
                case 0x14:
                    return Dchecker.Properties.Resources.Conv83;    //OU 冷媒/機種情報不正検出
                case 0x15:
                    return Dchecker.Properties.Resources.Conv84;    //IU アドレス情報不正検出
                case 0x16:
                    return Dchecker.Properties.Resources.Conv85;    //IU 冷媒/機種情報不正検出
                case 0x17:
                    return Dchecker.Properties.Resources.Conv86;    //IU センサー情報不正検出
                case 0x18:
                    return Dchecker.Properties.Resources.Conv87;    //IU 吐出温度センサー情報不正検出
                case 0x19:
                    return Dchecker.Properties.Resources.Conv88;    //IU 吸入温度センサー情報不正検出
                case 0x1A:
                    return Dchecker.Properties.Resources.Conv89;    //IU 室温センサー情報不正検出
                case 0x1B:
                    return Dchecker.Properties.Resources.Conv90;    //IU 熱交温度センサー情報不正検出
                case 0x1C:
                    return Dchecker.Properties.Resources.Conv91;    //IU チェック不良検出
                case 0x1D:
                    return Dchecker.Properties.Resources.Conv92;    //IU グループ情報異常検出
                case 0x1E:
                    return Dchecker.Properties.Resources.Conv93;    //IU AD分配想定外不正検出
                default:
                    return "???";
            }
        }
        /// <summary>
        /// Looks up specific codes. 0, 0x32 and 0x3F are invalid, and any byte not listed prints in
        /// decimal: 0x2D gives "40" and 0x30 gives "48".
        /// </summary>
        private string convertTable219(byte[] data)
        {
            int cnv = data[0];
            string strSize;
            switch (cnv)
            {
                case 0x00:
                    strSize = INVALID_DATA;
                    break;
                case 0x11:
                    strSize = "15";
                    break;
                case 0x16:
                    strSize = "20";
                    break;
                case 0x1c:
                    strSize = "25";
                    break;
                case 0x24:
                    strSize = "32";
                    break;
                case 0x2d:
                    strSize = "40";
                    break;
                case 0x32:
                    strSize = INVALID_DATA;
                    break;
                case 0x38:
                    strSize = "50";
                    break;
                case 0x3f:
                    strSize = INVALID_DATA;
                    break;
                case 0x47:
                    strSize = "63";
                    break;
                case 0x50:
                    strSize = "71";
                    break;
                case 0x5a:
                    strSize = "80";
                    break;
                case 0x70:
                    strSize = "100";
                    break;
                case 0x7d:
                    strSize = "112";
                    break;
                case 0x8c:
                    strSize = "125";
                    break;
                case 0xa0:
                    strSize = "140";
                    break;
                case 0xb4:
                    strSize = "160";
                    break;
                case 0xe0:
                    strSize = "200";
                    break;
                case 0xFB:
                    strSize = "250";
                    break;
                case 0xFC:
                    strSize = "290";
                    break;
                case 0xFD:
                    strSize = "300";
                    break;
                case 0xFE:
                    strSize = "310";
                    break;
                case 0xFF:
                    strSize = "320";
                    break;
                default:
                    strSize = String.Format("{0:D}", cnv);
                    break;
            }
            return strSize;
        }
        /// <summary>
        /// Uses the same code set as convertTable219 with different strings, and also marks 0x50
        /// invalid: 0x2D gives "15" here.
        /// </summary>
        private string convertTable220(byte[] data)
        {
            int cnv = data[0];
            string strSize;
            switch (cnv)
            {
                case 0x00:
                    strSize = INVALID_DATA;
                    break;
                case 0x11:
                    strSize = "05";
                    break;
                case 0x16:
                    strSize = "07";
                    break;
                case 0x1c:
                    strSize = "09";
                    break;
                case 0x24:
                    strSize = "12";
                    break;
                case 0x2d:
                    strSize = "15";
                    break;
                case 0x32:
                    strSize = INVALID_DATA;
                    break;
                case 0x38:
                    strSize = "18";
                    break;
                case 0x3f:
                    strSize = INVALID_DATA;
                    break;
                case 0x47:
                    strSize = "24";
                    break;
                case 0x50:
                    strSize = INVALID_DATA;
                    break;
                case 0x5a:
                    strSize = "30";
                    break;
                case 0x70:
                    strSize = "36";
                    break;
                case 0x7d:
                    strSize = "42";
                    break;
                case 0x8c:
                    strSize = "48";
                    break;
                case 0xa0:
                    strSize = "54";
                    break;
                case 0xb4:
                    strSize = "60";
                    break;
                case 0xe0:
                    strSize = "72";
                    break;
                case 0xFB:
                    strSize = "96";
                    break;
                case 0xFC:
                    strSize = "290";
                    break;
                case 0xFD:
                    strSize = "300";
                    break;
                case 0xFE:
                    strSize = "310";
                    break;
                case 0xFF:
                    strSize = "320";
                    break;
                default:
                    strSize = String.Format("{0:D}", cnv);
                    break;
            }
            return strSize;
        }

        /// <summary>
        /// Tests one bit of data[0], chosen by tableID % 10: an id ending in 3 builds the mask
        /// 0x08. dblData becomes 1 or 0 to match ON or OFF. A remainder of 8 or 9 shifts the bit
        /// out of the byte, which leaves a zero mask and therefore OFF.
        /// </summary>
        private string convertTable300(byte[] data, int tableID)
        {
            byte flag = 0x01;
            flag <<= tableID % 10;
            if ((data[0] & flag) > 0)
            {
                dblData = 1;
                return "ON";
            }
            else
            {
                dblData = 0;
                return "OFF";
            }
        }
        /// <summary>
        /// Takes bits 6-4 as a number from 0 to 7 and drops bit 7: 0xD5 gives 5.
        /// </summary>
        private string convertTable310(byte[] data)
        {
            byte bUnit = (byte)(data[0] & 0x70);
            bUnit >>= 4;
            dblData = bUnit;
            return String.Format("{0:D}", bUnit);
        }
        /// <summary>
        /// Takes bits 2-0: 0xD5 gives 5.
        /// </summary>
        private string convertTable311(byte[] data)
        {
            byte bUnit = (byte)0x07;
            bUnit &= data[0];
            dblData = bUnit;
            return String.Format("{0:D}", bUnit);
        }
		/// <summary>
		/// Decodes a sign-magnitude fixed-point byte: bits 6-4 are the integer part, bits 3-0 count
		/// sixteenths and bit 7 is the sign. 0xB8 gives 3 + 8/16 = 3.5, which is then negated to
		/// -3.5. 0x80 gives negative zero.
		/// </summary>
		private double convertTable312(byte[] data)
		{
			byte bIntegral = (byte)((byte)(data[0] & 0x70) >> 4);	// 7~4bitの整数部
			byte bFractional = (byte)(data[0] & 0x0F);				// 3~0bitの小数部

			dblData = bIntegral + (bFractional / 16.0);
			if((data[0] & 0x80) > 0) dblData *= -1;				// bit7が符号
			return dblData;
		}
        /// <summary>
        /// The high nibble selects a resource string, and codes above 8 share the text of code 8.
        /// dblData holds the nibble.
        /// </summary>
        private string convertTable313(byte[] data)
        {
            byte bUnit = (byte)(data[0] & 0xF0);
            bUnit >>= 4;
            dblData = bUnit;
            switch (bUnit)
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv42;   //通常溶接
                case 0x01:
                    return Dchecker.Properties.Resources.Conv43;   //低吐出過熱度設定
                case 0x02:
                    return Dchecker.Properties.Resources.Conv44;   //溶接電流4
                case 0x03:
                    return Dchecker.Properties.Resources.Conv45;   //溶接電流3
                case 0x04:
                    return Dchecker.Properties.Resources.Conv46;   //溶接電流2
                case 0x05:
                    return Dchecker.Properties.Resources.Conv47;   //溶接電流1
                case 0x06:
                    return Dchecker.Properties.Resources.Conv48;   //溶接制御Stop(短時間溶接電流)
                case 0x07:
                    return Dchecker.Properties.Resources.Conv49;   //溶接制御Stop(CTからの故障検出)
                case 0x08:
                    return Dchecker.Properties.Resources.Conv50;   //溶接１制御Stop
                default:
                    return Dchecker.Properties.Resources.Conv50;    //未実装は１制御Stop
            }
        }
        /// <summary>
        /// Splits a little-endian 16-bit value into three indices into the comma-separated resource
        /// Conv51: bits 15-11, bits 10-6 and bits 5-0. {0x41, 0x08} forms 0x0841, which gives
        /// indices 1, 1 and 1. An index above 0x20 uses entry 0, and an index past the end of the
        /// table gives "?". Only the third index, with six bits, can exceed 0x20.
        /// </summary>
        private string convertTable314(byte[] data)
        {
            // Checked up front, so a one-byte reading returns INVALID_DATA without raising an
            // exception.
            if(data.Length < 2)
            {
                return INVALID_DATA;
            }
            string[] table = Dchecker.Properties.Resources.Conv51.Split(',');   //多言語対応
            int i, j, k;
            string retStr = "";

            ushort uniData = (ushort)((data[1] << 8) | data[0]);

            i = ((uniData >> 11) & 0x1F);
            j = ((uniData >> 6) & 0x1F);
            k = (uniData & 0x3F);

            if (i > 0x20)
            {
                retStr += table[0];
            }
            else
            {
                retStr += (i < table.Length) ? table[i] : "?";
            }
            if (j > 0x20)
            {
                retStr += table[0];
            }
            else
            {
                retStr += (j < table.Length) ? table[j] : "?";
            }
            if (k > 0x20)
            {
                retStr += table[0];
            }
            else
            {
                retStr += k < table.Length ? table[k] : "?";
            }
            return retStr;
        }
        /// <summary>
        /// The high nibble selects a resource string, and codes above 6 reuse the text of code 3.
        /// dblData holds the nibble.
        /// </summary>
        private string convertTable315(byte[] data)
        {
            byte bUnit = (byte)(data[0] & 0xF0);
            bUnit >>= 4;
            dblData = bUnit;
            switch (bUnit)
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv56;    //正常
                case 0x01:
                    return Dchecker.Properties.Resources.Conv57;    //EVI開度比較
                case 0x02:
                    return Dchecker.Properties.Resources.Conv58;    //EVI通路温度決定
                case 0x03:
                    return Dchecker.Properties.Resources.Conv59;    //制御せず
                case 0x04:
                    return Dchecker.Properties.Resources.Conv60;    //容量停止
                case 0x05:
                    return Dchecker.Properties.Resources.Conv61;    //電気代最小
                case 0x06:
                    return Dchecker.Properties.Resources.Conv62;    //EVI制御停止
                default:
                    return Dchecker.Properties.Resources.Conv59;    //未実装は制御せず
            }
        }
        /// <summary>
        /// Codes 0-2 have their own texts. Higher codes reuse Conv59, the resource convertTable315
        /// uses for its code 3.
        /// </summary>
        private string convertTable316(byte[] data)
        {
            byte bUnit = (byte)(data[0] & 0xF0);
            bUnit >>= 4;
            dblData = bUnit;
            switch (bUnit)
            {
                case 0x00:
                    return Dchecker.Properties.Resources.Conv94;    //正常
                case 0x01:
                    return Dchecker.Properties.Resources.Conv95;    //吐出液インジェクション
                case 0x02:
                    return Dchecker.Properties.Resources.Conv96;    //液インジェクション
                default:
                    return Dchecker.Properties.Resources.Conv59;    //未実装は制御せず
            }
        }
		/// <summary>
		/// Masks a window of data[0], shifts it down to bit 0, and can swap its two bits. Data 0x0C
		/// with mask 6 and shift 1 gives 2, or 1 when reversed. Every mask the callers pass is two
		/// bits wide, so the value before reversal is 0-3.
		/// </summary>
		private string convertTable317_330(byte[] data, byte mask, int shift, bool reverse)
		{
            byte bUnit = (byte)(data[0] & mask);
			bUnit >>= shift;

			if(reverse) bUnit = reverseBitOrder2(bUnit);

            dblData = bUnit;
            return String.Format("{0:D}", bUnit);
		}
		/// <summary>
		/// Three-bit counterpart of convertTable317_330: 0x06 with mask 7 and shift 0 gives 6, or 3
		/// when mirrored.
		/// </summary>
		private string convertTable331_342(byte[] data, byte mask, int shift, bool reverse)
		{
            byte bUnit = (byte)(data[0] & mask);
			bUnit >>= shift;

			if(reverse) bUnit = reverseBitOrder3(bUnit);

            dblData = bUnit;
            return String.Format("{0:D}", bUnit);
		}

		/// <summary>
		/// Mirrors a two-bit value: 1 and 2 swap, while 0 and 3 stay the same. Values above 3 are
		/// returned unchanged.
		/// </summary>
		private byte reverseBitOrder2(byte inByte)
		{
			byte outByte = inByte;

			switch(inByte)
			{
				case 0:
					outByte = 0;
					break;
				case 1:
					outByte = 2;
					break;
				case 2:
					outByte = 1;
					break;
				case 3:
					outByte = 3;
					break;
			}
			return outByte;
		}

		/// <summary>
		/// Mirrors a three-bit value: 1 and 4 swap, 3 and 6 swap, and 0, 2, 5 and 7 stay the same.
		/// Values above 7 are returned unchanged.
		/// </summary>
		private byte reverseBitOrder3(byte inByte)
		{
			byte outByte = inByte;

			switch(inByte)
			{
				case 0:
					outByte = 0;
					break;
				case 1:
					outByte = 4;
					break;
				case 2:
					outByte = 2;
					break;
				case 3:
					outByte = 6;
					break;
				case 4:
					outByte = 1;
					break;
				case 5:
					outByte = 5;
					break;
				case 6:
					outByte = 3;
					break;
				case 7:
					outByte = 7;
					break;
			}
			return outByte;
		}

///////////////////////////////////////////////////////////////////////////
		private double convertPress2Temp(double data, bool forIU = false)
		{
            int rtype = RType;
            if (forIU && (RTypeIU != DEFAULT_RTYPE_IU)) rtype = RTypeIU;
            switch (rtype)
            {
                case (int)Conv.TableStringR410A:
                case (int)Conv.TableStringIUR410A:
                    return convertTable801(data);

                case (int)Conv.TableStringR32:
                case (int)Conv.TableStringIUR32:
                    return convertTable802(data);

                case (int)Conv.TableStringR22:
                case (int)Conv.TableStringIUR22:
                    return convertTable803(data);

                case (int)Conv.TableStringR744:
                case (int)Conv.TableStringIUR744:
                    return convertTable804(data);

                case (int)Conv.TableStringR134a:
                case (int)Conv.TableStringIUR134a:
                    return convertTable805(data);

                case (int)Conv.TableStringR290:
                case (int)Conv.TableStringIUR290:
                    return convertTable806(data);

                case (int)Conv.TableStringR454C:
                case (int)Conv.TableStringIUR454C:
                    return convertTable807(data);

                default:
                    return double.NaN;
            }
		}
		/// <summary>
		/// Evaluates a sixth-degree polynomial of the input by repeated multiplication, stores the
		/// result in dblData and returns it. It is reached both through its own ConvId and through
		/// convertPress2Temp. An input of 1.0 gives about -39.09, and 0 gives the constant term,
		/// about -53.29.
		/// </summary>
		private double convertTable801(double data)
		{
			// 高圧圧力[MPa]から冷媒：R410A時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p38 (R410A飽和温度)
			double temp;

			temp = 	-8.4448460086362E-7 * data*data*data*data*data*data 	// power(x,6)
					+1.12833751855216E-4 * data*data*data*data*data		 	// power(x,5)
					-5.84955138495273E-3 * data*data*data*data 				// power(x,4)
					+0.149130933664499 * data*data*data			 			// power(x,3)
					-1.99373679674187 * data*data							// power(x,2)
					+16.0504901396224 * data 								// power(x,1)
					-53.2854030662239;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable802(double data)
		{
			// 高圧圧力[MPa]から冷媒：R32時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p19 (R32飽和温度)
			double temp;

			// Same form as convertTable801 with other coefficients. An input of 1.0 gives about
			// -39.01, and 0 gives about -51.18.
			temp = 	-2.6989493795556E-7 * data*data*data*data*data*data 	// power(x,6)
					+4.26383417104661E-5 * data*data*data*data*data		 	// power(x,5)
					-2.62978346547749E-3 * data*data*data*data 				// power(x,4)
					+8.05858127503585E-2 * data*data*data			 			// power(x,3)
					-1.31924457284073 * data*data							// power(x,2)
					+13.4157368435437 * data 								// power(x,1)
					-51.1813342993155;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable803(double data)
		{
			// 高圧圧力[MPa]から冷媒：R22時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p30 (R22飽和温度)
			double temp;

			// Same form with other coefficients. An input of 1.0 gives about -26.09, and 0 gives
			// about -42.33.
			temp = 	-5.0232146925414E-6 * data*data*data*data*data*data 		// power(x,6)
					+4.75561916201275E-4 * data*data*data*data*data		 	// power(x,5)
					-1.75087997648461E-2 * data*data*data*data 				// power(x,4)
					+0.318620413943417 * data*data*data			 			// power(x,3)
					-3.0844373741869 * data*data							// power(x,2)
					+19.0217687284902 * data 								// power(x,1)
					-42.3282361912494;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable804(double data)
		{
			// 高圧圧力[MPa]から冷媒：R744時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p40 (R744飽和温度)
			double temp;

			// Same form, with far smaller high-order coefficients. An input of 1.0 gives about
			// -66.19, and 0 gives about -69.94.
			temp = 	-1.0602828001772E-10 * data*data*data*data*data*data 	// power(x,6)
					+4.48029033022151E-8 * data*data*data*data*data		 	// power(x,5)
					-8.87954524680462E-6 * data*data*data*data 				// power(x,4)
					+1.06272045700814E-3 * data*data*data			 		// power(x,3)
					-7.83403045879055E-2 * data*data						// power(x,2)
					+3.82721150267446 * data 								// power(x,1)
					-69.9353653715338;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable805(double data)
		{
			// 高圧圧力[MPa]から冷媒：R134a時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p21 (R134a飽和温度)
			double temp;

			// Same form with other coefficients. An input of 1.0 gives about -11.39, and 0 gives
			// about -25.73.
			temp = 	-1.04905819974313E-6 * data*data*data*data*data*data 	// power(x,6)
					+1.27541586259339E-4 * data*data*data*data*data		 	// power(x,5)
					-6.08728787767479E-3 * data*data*data*data 				// power(x,4)
					+0.145722092658689 * data*data*data			 			// power(x,3)
					-1.89890628883685 * data*data							// power(x,2)
					+16.0983790129582 * data 								// power(x,1)
					-25.7334135825739;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable806(double data)
		{
			// 高圧圧力[MPa]から冷媒：R290時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p23 (R290飽和温度)
			double temp;

			// Same form, reached only through convertPress2Temp. An input of 1.0 gives about
			// -25.82, and 0 gives about -42.11.
			temp = 	-1.73373452709846E-5 * data*data*data*data*data*data 	// power(x,6)
					+1.18902437165032E-3 * data*data*data*data*data		 	// power(x,5)
					-3.2194204631793E-2 * data*data*data*data 				// power(x,4)
					+0.442910932322796 * data*data*data			 			// power(x,3)
					-3.43150068529476 * data*data							// power(x,2)
					+19.3085847168301 * data 								// power(x,1)
					-42.1125546530458;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
		private double convertTable807(double data)
		{
			// 高圧圧力[MPa]から冷媒：R454C時飽和温度[℃]へ計算式①変換(max2.0格下げ計算方法)
			// Vol.5-8.2 p42 (R454C飽和温度)
			double temp;

			// Same form, reached only through convertPress2Temp. An input of 1.0 gives about
			// -47.06, and 0 gives about -67.56.
			temp = 	-2.65442159871898E-6 * data*data*data*data*data*data 	// power(x,6)
					+2.94292353275095E-4 * data*data*data*data*data		 	// power(x,5)
					-1.28230189237382E-2 * data*data*data*data 				// power(x,4)
					+0.280068662832106 * data*data*data			 			// power(x,3)
					-3.29371859298435 * data*data							// power(x,2)
					+23.5255891664304 * data 								// power(x,1)
					-67.5615427749267;										// power(x,0)
	
			dblData = temp;
			return dblData;
		}
///////////////////////////////////////////////////////////////////////////
    }
}
