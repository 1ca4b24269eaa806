using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ExcelDataReader;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using ZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;

namespace Dchecker.Models
{
    /// <summary>
    /// The program's storage under its home folder (the working directory at start): the system
    /// settings, customers and their recordings in DATA_FOLDER, the label library in CONV_FOLDER
    /// and the logger's working area in COMM_FOLDER.
    /// Customer: DATA_FOLDER\&lt;id&gt;\CustomerInfo.dat. Recording:
    /// DATA_FOLDER\&lt;id&gt;\&lt;DataKey&gt;\SamplingInfo.dat, samples in hour folders
    /// yyyyMMdd-HH\yyyyMMddHHmmss_SamplingData.dat and one pack per hour beside them.
    /// An owner passed in is the window a call is made for; the storage shows nothing of its own.
    /// </summary>
    public class FileIO
    {
        public const string TIMESTAMP_FORMAT = "yyyyMMddHHmmss";
        public const string DISPLAY_FORMAT = "yyyy/MM/dd HH:mm:ss";
        public const string SAMPDATA_FILE = "_SamplingData.dat";
        public const string SAMPPACK_FILE = "_SamplingDataPack.dat";

        static FileIO singleton = null;

        public static FileIO GetInstance()
        {
            if (singleton == null)
            {
                singleton = new FileIO();
            }
            return singleton;
        }

        public string HOME_FOLDER { get; }
        public string DATA_FOLDER { get; }
        public string CONV_FOLDER { get; }
        public string COMM_FOLDER { get; }
        public DateTime DateTime_SafeMinValue { get; } = new DateTime(1980, 1, 1);
        public SystemSettings SysSettings { get; private set; }

        private FileIO()
        {
            HOME_FOLDER = Directory.GetCurrentDirectory();
            DATA_FOLDER = HOME_FOLDER + "\\Storage\\DataModule\\Data";
            CONV_FOLDER = HOME_FOLDER + "\\Storage\\DataModule\\Conv";
            COMM_FOLDER = HOME_FOLDER + "\\Storage\\CommModule";
            SysSettings = readObject(HOME_FOLDER + "\\" + SystemSettings.FILENAME) as SystemSettings ?? new SystemSettings();
            // Recordings made without a customer (REC_ONLY) are kept under this customer.
            if (ReadCustomerInfo("(REC_ONLY)") == null)
            {
                WriteCustomerInfo(new CustomerInfo("(REC_ONLY)"));
            }
        }

        public void SaveSystemSettings(SystemSettings ss)
        {
            ss.LastUpdate = DateTime.Now;
            if (writeObject(HOME_FOLDER + "\\" + SystemSettings.FILENAME, ss))
            {
                SysSettings = ss;
            }
        }

        #region serialize
        public static MemoryStream SerializeToStream(object obj, bool isCompress)
        {
            MemoryStream ms = new MemoryStream();
            if (isCompress)
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    new BinaryFormatter().Serialize(gz, obj);
                }
            }
            else
            {
                new BinaryFormatter().Serialize(ms, obj);
            }
            ms.Position = 0;
            return ms;
        }

        public static object DeserializeFromStream(Stream st, bool isCompress)
        {
            st.Position = 0;
            BinaryFormatter bf = new BinaryFormatter { Binder = new AllowAllAssemblyVersionsDeserializationBinder() };
            if (isCompress)
            {
                using (GZipStream gz = new GZipStream(st, CompressionMode.Decompress, true))
                {
                    return bf.Deserialize(gz);
                }
            }
            return bf.Deserialize(st);
        }

        private static object readObject(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        return DeserializeFromStream(fs, true);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static bool writeObject(string path, object obj)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (MemoryStream ms = SerializeToStream(obj, true))
                {
                    File.WriteAllBytes(path, ms.ToArray());
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

        #region customer
        public string GetCustomerFolder(string custId)
        {
            return DATA_FOLDER + "\\" + custId;
        }

        public CustomerInfo[] GetCustomerList()
        {
            List<CustomerInfo> list = new List<CustomerInfo>();
            if (Directory.Exists(DATA_FOLDER))
            {
                foreach (string dir in Directory.GetDirectories(DATA_FOLDER).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                {
                    CustomerInfo ci = ReadCustomerInfo(Path.GetFileName(dir));
                    if (ci != null)
                    {
                        list.Add(ci);
                    }
                }
            }
            return list.ToArray();
        }

        public CustomerInfo ReadCustomerInfo(string custId)
        {
            if (string.IsNullOrEmpty(custId))
            {
                return null;
            }
            return readObject(GetCustomerFolder(custId) + "\\" + CustomerInfo.FILENAME) as CustomerInfo;
        }

        public bool WriteCustomerInfo(CustomerInfo ci)
        {
            return writeObject(GetCustomerFolder(ci.Id) + "\\" + CustomerInfo.FILENAME, ci);
        }

        public void RemoveCustomer(string custId)
        {
            string folder = GetCustomerFolder(custId);
            if (!string.IsNullOrEmpty(custId) && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
        #endregion

        #region recording
        /// <summary>
        /// The data keys of the customer's recordings.
        /// </summary>
        public string[] GetSampDataList(CustomerInfo ci)
        {
            string folder = GetCustomerFolder(ci.Id);
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetDirectories(folder)
                .Where(d => File.Exists(d + "\\" + SamplingInfo.FILENAME))
                .Select(d => Path.GetFileName(d)).OrderBy(d => d).ToArray();
        }

        public string GetSampInfoFolder(SamplingInfo si)
        {
            return GetCustomerFolder(si.CustomerInfo?.Id) + "\\" + si.DataKey;
        }

        public SamplingInfo ReadSampInfo(CustomerInfo ci, string dataKey)
        {
            if (ci == null || string.IsNullOrEmpty(dataKey))
            {
                return null;
            }
            SamplingInfo si = ReadSampInfo(GetCustomerFolder(ci.Id) + "\\" + dataKey);
            if (si != null)
            {
                // The customer's own file is newer than the copy the recording was saved with.
                si.CustomerInfo = ci;
            }
            return si;
        }

        public SamplingInfo ReadSampInfo(string basePath)
        {
            return readObject(basePath + "\\" + SamplingInfo.FILENAME) as SamplingInfo;
        }

        public bool WriteSampInfo(SamplingInfo si, string basePath = "")
        {
            // A new recording gets its key when it is first written.
            if (string.IsNullOrEmpty(si.DataKey))
            {
                si.DataKey = SafeDateTimeToTimeStampString(DateTime.Now, true);
            }
            if (string.IsNullOrEmpty(basePath))
            {
                basePath = GetSampInfoFolder(si);
            }
            return writeObject(basePath + "\\" + SamplingInfo.FILENAME, si);
        }

        private static string hourFolder(string timestamp)
        {
            return timestamp.Substring(0, 8) + "-" + timestamp.Substring(8, 2);
        }

        public SamplingData ReadSampData(SamplingInfo si, string timestamp, string filePath = "")
        {
            if (string.IsNullOrEmpty(filePath))
            {
                if (timestamp == null || timestamp.Length < TIMESTAMP_FORMAT.Length)
                {
                    return null;
                }
                filePath = GetSampInfoFolder(si) + "\\" + hourFolder(timestamp) + "\\" + timestamp + SAMPDATA_FILE;
            }
            return readObject(filePath) as SamplingData;
        }

        public void WriteSampData(SamplingInfo si, SamplingData sd, string basePath = "")
        {
            if (string.IsNullOrEmpty(basePath))
            {
                basePath = GetSampInfoFolder(si);
            }
            writeObject(basePath + "\\" + hourFolder(sd.Timestamp) + "\\" + sd.Timestamp + SAMPDATA_FILE, sd);
        }

        /// <summary>
        /// The pack of the hour that holds timestamp, by sample time; null when that hour has none.
        /// </summary>
        public SortedList<string, SamplingData> ReadSampDataPack(SamplingInfo si, string timestamp)
        {
            if (timestamp == null || timestamp.Length < TIMESTAMP_FORMAT.Length)
            {
                return null;
            }
            return readObject(packPath(GetSampInfoFolder(si) + "\\" + hourFolder(timestamp))) as SortedList<string, SamplingData>;
        }

        private static string packPath(string hourDir)
        {
            return hourDir + "\\" + Path.GetFileName(hourDir).Replace("-", "") + SAMPPACK_FILE;
        }

        /// <summary>
        /// Packs the single samples of every hour up to the hour of lastTime into that hour's pack,
        /// and returns the timestamps packed.
        /// </summary>
        public List<string> PackingSampData(SamplingInfo si, string lastTime)
        {
            List<string> packed = new List<string>();
            string folder = GetSampInfoFolder(si);
            if (!Directory.Exists(folder) || lastTime == null || lastTime.Length < TIMESTAMP_FORMAT.Length)
            {
                return packed;
            }
            foreach (string hourDir in Directory.GetDirectories(folder))
            {
                if (string.CompareOrdinal(Path.GetFileName(hourDir), hourFolder(lastTime)) > 0)
                {
                    continue;
                }
                string[] files = Directory.GetFiles(hourDir, "*" + SAMPDATA_FILE);
                if (files.Length == 0)
                {
                    continue;
                }
                string path = packPath(hourDir);
                SortedList<string, SamplingData> pack = readObject(path) as SortedList<string, SamplingData> ?? new SortedList<string, SamplingData>();
                foreach (string file in files)
                {
                    if (readObject(file) is SamplingData sd && !pack.ContainsKey(sd.Timestamp))
                    {
                        pack.Add(sd.Timestamp, sd);
                        packed.Add(sd.Timestamp);
                    }
                }
                writeObject(path, pack);
            }
            return packed;
        }

        /// <summary>
        /// The timestamps of every sample in the recording folder, packed or single, in time order
        /// unless sort is false.
        /// </summary>
        public List<string> SamplingDataList(SamplingInfo si, string folder, bool sort = true)
        {
            HashSet<string> list = new HashSet<string>();
            if (Directory.Exists(folder))
            {
                foreach (string hourDir in Directory.GetDirectories(folder))
                {
                    if (readObject(packPath(hourDir)) is SortedList<string, SamplingData> pack)
                    {
                        list.UnionWith(pack.Keys);
                    }
                    foreach (string file in Directory.GetFiles(hourDir, "*" + SAMPDATA_FILE))
                    {
                        list.Add(Path.GetFileName(file).Substring(0, TIMESTAMP_FORMAT.Length));
                    }
                }
            }
            return sort ? list.OrderBy(s => s, StringComparer.Ordinal).ToList() : list.ToList();
        }

        /// <summary>
        /// With compress, the single samples are packed and then dropped; otherwise the samples
        /// are deleted, and with dataOnly false the whole recording too.
        /// </summary>
        public void RemoveSamplingData(SamplingInfo si, bool dataOnly = true, bool compress = false)
        {
            string folder = GetSampInfoFolder(si);
            if (!Directory.Exists(folder))
            {
                return;
            }
            if (compress)
            {
                PackingSampData(si, SafeDateTimeToTimeStampString(DateTime.MaxValue));
                foreach (string hourDir in Directory.GetDirectories(folder))
                {
                    foreach (string file in Directory.GetFiles(hourDir, "*" + SAMPDATA_FILE))
                    {
                        File.Delete(file);
                    }
                }
            }
            else if (dataOnly)
            {
                foreach (string hourDir in Directory.GetDirectories(folder))
                {
                    Directory.Delete(hourDir, true);
                }
            }
            else
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Removes the customer's recordings that can't be read or hold no sample.
        /// </summary>
        public void RemoveSamplingData(string custId)
        {
            CustomerInfo ci = ReadCustomerInfo(custId);
            if (ci == null)
            {
                return;
            }
            foreach (string dir in Directory.GetDirectories(GetCustomerFolder(custId)))
            {
                SamplingInfo si = ReadSampInfo(ci, Path.GetFileName(dir));
                if (si == null || SamplingDataList(si, dir, false).Count == 0)
                {
                    Directory.Delete(dir, true);
                }
            }
        }
        #endregion

        #region date and time
        public static string SafeDateTimeToTimeStampString(DateTime dt, bool withMillis = false)
        {
            return dt.ToString(withMillis ? TIMESTAMP_FORMAT + "fff" : TIMESTAMP_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The time of a timestamp (its first 14 digits); DateTime_SafeMinValue when it has none.
        /// </summary>
        public static DateTime GetDateTime(string timestamp)
        {
            DateTime dt;
            if (timestamp != null && timestamp.Length >= TIMESTAMP_FORMAT.Length &&
                DateTime.TryParseExact(timestamp.Substring(0, TIMESTAMP_FORMAT.Length), TIMESTAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
            return GetInstance().DateTime_SafeMinValue;
        }

        /// <summary>
        /// A timestamp in the displayed form yyyy/MM/dd HH:mm:ss; "" when it is none.
        /// </summary>
        public static string DateTimeFormatter(string timestamp)
        {
            DateTime dt;
            if (timestamp != null && DateTime.TryParseExact(timestamp, TIMESTAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt.ToString(DISPLAY_FORMAT, CultureInfo.InvariantCulture);
            }
            return "";
        }

        public static string DateTimeFormatterReverse(string displayed)
        {
            DateTime dt;
            if (displayed != null && DateTime.TryParseExact(displayed, DISPLAY_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return SafeDateTimeToTimeStampString(dt);
            }
            return "";
        }

        /// <summary>
        /// Free space of the home folder's drive in MB.
        /// </summary>
        public static long GetCurrentDriveFreeSpace()
        {
            return new DriveInfo(Path.GetPathRoot(Directory.GetCurrentDirectory())).AvailableFreeSpace / (1024 * 1024);
        }
        #endregion

        /// <summary>
        /// Drops the characters a file name or a label-text field can't hold.
        /// </summary>
        public static string RemoveNgChar(string str)
        {
            return new string(str.Where(c => "\\/:*?\"<>|,\t\r\n".IndexOf(c) < 0).ToArray());
        }

        /// <summary>
        /// A folder of the earlier program's data (its customer.txt and recordings) is not read: null.
        /// </summary>
        public bool? ImportOldDcheckerData(string path, object owner, string encoding, bool overwrite)
        {
            return null;
        }

        #region archives
        /// <summary>
        /// Zips the folder src into dst, its entries under the folder name (or name when given);
        /// the archive's comment marks its kind.
        /// </summary>
        public static void Compress(string src, string dst, object owner, string kind, string name = null)
        {
            string top = string.IsNullOrEmpty(name) ? Path.GetFileName(src.TrimEnd('\\', '/')) : name;
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(dst)))
            {
                zip.SetComment(kind);
                foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
                {
                    string entry = top + "/" + file.Substring(src.Length).TrimStart('\\', '/').Replace('\\', '/');
                    zip.PutNextEntry(new ZipEntry(entry) { DateTime = File.GetLastWriteTime(file) });
                    byte[] buf = File.ReadAllBytes(file);
                    zip.Write(buf, 0, buf.Length);
                }
            }
        }

        /// <summary>
        /// Extracts zip into dst. True when done; false for an archive of another kind or with no
        /// file; null when it can't be read. topFolder is the first entry's top folder.
        /// </summary>
        public static bool? ZipDecompress(string zip, string dst, object owner, string kind, out string topFolder, bool overwrite = true, bool deleteArchive = false)
        {
            topFolder = "";
            try
            {
                using (ZipFile zf = new ZipFile(zip))
                {
                    if (zf.ZipFileComment != kind || zf.Count == 0)
                    {
                        return false;
                    }
                    topFolder = zf[0].Name.Split('/')[0];
                    foreach (ZipEntry entry in zf)
                    {
                        if (entry.IsFile)
                        {
                            using (Stream st = zf.GetInputStream(entry))
                            {
                                extractEntry(st, dst, entry.Name, overwrite);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            if (deleteArchive)
            {
                File.Delete(zip);
            }
            return true;
        }

        /// <summary>
        /// Extracts a .tgz into dst, as ZipDecompress; a tar has no kind mark.
        /// </summary>
        public static bool? TgzDecompress(string tgz, string dst, object owner, string kind, bool overwrite = true, bool deleteArchive = false)
        {
            int count = 0;
            try
            {
                using (TarInputStream tar = new TarInputStream(new GZipInputStream(File.OpenRead(tgz)), null))
                {
                    TarEntry entry;
                    while ((entry = tar.GetNextEntry()) != null)
                    {
                        if (!entry.IsDirectory)
                        {
                            extractEntry(tar, dst, entry.Name, overwrite);
                            count++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            if (count == 0)
            {
                return false;
            }
            if (deleteArchive)
            {
                File.Delete(tgz);
            }
            return true;
        }

        private static void extractEntry(Stream st, string dst, string name, bool overwrite)
        {
            string path = dst + "\\" + name.Replace('/', '\\');
            if (!overwrite && File.Exists(path))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                st.CopyTo(fs);
            }
        }

        /// <summary>
        /// The cells of a sheet: columnCount cells from startColumn of every row from startRow.
        /// </summary>
        public static List<List<string>> ExcelFileReader(string path, int sheetIndex, int startRow, int startColumn, int columnCount)
        {
            List<List<string>> rows = new List<List<string>>();
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(fs))
            {
                for (int sheet = 0; sheet < sheetIndex; sheet++)
                {
                    reader.NextResult();
                }
                for (int row = 0; reader.Read(); row++)
                {
                    if (row < startRow)
                    {
                        continue;
                    }
                    List<string> cells = new List<string>();
                    for (int col = startColumn; col < startColumn + columnCount; col++)
                    {
                        cells.Add(col < reader.FieldCount ? Convert.ToString(reader.GetValue(col), CultureInfo.InvariantCulture) : "");
                    }
                    rows.Add(cells);
                }
            }
            return rows;
        }
        #endregion

        #region locale
        private static readonly string[] LOC_STRINGS = { "en-US", "en-US", "de-DE", "fr-FR", "es-ES", "it-IT", "ja-JP", "ja-JP", "zh-CN", "zh-CN", "en-AU", "en-AU", "en-AU", "en-AU" };
        private static readonly string[] REGIONS = { "EN", "EN", "DE", "FR", "ES", "IT", "JA", "JA", "ZH", "ZH", "AU(F)", "AU(F)", "AU(S)", "AU(S)" };
        private static readonly string[] ADDITIONAL = { "", "_App", "", "", "", "", "", "_App", "", "_App", "_AUF", "_AUF_App", "_AUS", "_AUS_App" };
        /// <summary>Label-library groups, the ones whose additional string ends another first.</summary>
        private static readonly LocaleIdent[] GROUPS = { LocaleIdent.AuFullShort, LocaleIdent.AuSimpShort, LocaleIdent.EnShort, LocaleIdent.AuFull, LocaleIdent.AuSimp };

        /// <summary>
        /// The culture name of a locale; it names the locale's folder in the label library.
        /// </summary>
        public static string GetLocStringFromLocaleIdent(LocaleIdent ident)
        {
            return ident == LocaleIdent.Unknown ? "" : LOC_STRINGS[(int)ident];
        }

        /// <summary>
        /// The locale of an ident name, culture name or region; fullOrSimple ("F"/"S") picks the
        /// AU variant.
        /// </summary>
        public static LocaleIdent GetLocaleIdentFromLocString(string locString, string fullOrSimple)
        {
            if (!string.IsNullOrEmpty(fullOrSimple) && (locString ?? "").StartsWith("AU", StringComparison.OrdinalIgnoreCase))
            {
                if (fullOrSimple.StartsWith("F", StringComparison.OrdinalIgnoreCase)) return LocaleIdent.AuFull;
                if (fullOrSimple.StartsWith("S", StringComparison.OrdinalIgnoreCase)) return LocaleIdent.AuSimp;
            }
            foreach (LocaleIdent ident in Enum.GetValues(typeof(LocaleIdent)))
            {
                if (ident != LocaleIdent.Unknown && (string.Equals(locString, ident.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(locString, LOC_STRINGS[(int)ident], StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(locString, REGIONS[(int)ident], StringComparison.OrdinalIgnoreCase)))
                {
                    return ident;
                }
            }
            return LocaleIdent.Unknown;
        }

        /// <summary>
        /// The region a label definition is filed under (EN, AU(F) ...); shortForm gives its first
        /// two letters (AU).
        /// </summary>
        public static string GetRegionFromLocaleIdent(LocaleIdent ident, bool shortForm)
        {
            string region = ident == LocaleIdent.Unknown ? "" : REGIONS[(int)ident];
            return shortForm && region.Length > 2 ? region.Substring(0, 2) : region;
        }

        /// <summary>
        /// What tells a label-library group's folders and archives from the main group's.
        /// </summary>
        public static string GetAdditionalStringForLabelEditor(LocaleIdent ident)
        {
            return ident == LocaleIdent.Unknown ? "" : ADDITIONAL[(int)ident];
        }

        /// <summary>
        /// The label-library group a path lies in, told by a folder that ends with the group's
        /// additional string; En when none does.
        /// </summary>
        public static LocaleIdent GetLocaleIdentFromPathString(string path)
        {
            string[] folders = splitPath(path);
            foreach (LocaleIdent ident in GROUPS)
            {
                if (folders.Take(folders.Length - 1).Any(f => f.EndsWith(ADDITIONAL[(int)ident], StringComparison.OrdinalIgnoreCase)))
                {
                    return ident;
                }
            }
            return LocaleIdent.En;
        }

        /// <summary>
        /// True for a path in a group whose definitions are kept as label text (.txt).
        /// </summary>
        public static bool IsAppLocaleIdent(string path)
        {
            return GetAdditionalStringForLabelEditor(GetLocaleIdentFromPathString(path)).EndsWith("_App");
        }

        /// <summary>
        /// The protocol of a definition path ...\&lt;protocol&gt;\&lt;locale&gt;\&lt;name&gt;, its locale folder into locale.
        /// </summary>
        public static string GetProtocolFromPathString(string path, ref string locale)
        {
            string[] folders = splitPath(path);
            if (folders.Length < 3)
            {
                return "";
            }
            locale = folders[folders.Length - 2];
            return folders[folders.Length - 3];
        }

        private static string[] splitPath(string path)
        {
            return (path ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The label-library folder of a locale's group, and with protocol and locString the folder
        /// of its definitions.
        /// </summary>
        public string GetConvFolderForLabelEditor(LocaleIdent ident, string protocol, string locString)
        {
            string folder = HOME_FOLDER + "\\Storage" + GetAdditionalStringForLabelEditor(ident) + "\\DataModule\\Conv";
            if (protocol != null)
            {
                folder += "\\" + protocol + "\\" + locString;
            }
            return folder;
        }
        #endregion
    }
}
