#pragma warning disable 1591

namespace Dchecker.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索する、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dchecker.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BtnA {
            get {
                return ResourceManager.GetString("BtnA", resourceCulture);
            }
        }
        
        public static string BtnAuto {
            get {
                return ResourceManager.GetString("BtnAuto", resourceCulture);
            }
        }
        
        public static string BtnCDataCancel {
            get {
                return ResourceManager.GetString("BtnCDataCancel", resourceCulture);
            }
        }
        
        public static string BtnCDataCompress {
            get {
                return ResourceManager.GetString("BtnCDataCompress", resourceCulture);
            }
        }
        
        public static string BtnCDataDataOut {
            get {
                return ResourceManager.GetString("BtnCDataDataOut", resourceCulture);
            }
        }
        
        public static string BtnCDataDelete {
            get {
                return ResourceManager.GetString("BtnCDataDelete", resourceCulture);
            }
        }
        
        public static string BtnCDataEdit {
            get {
                return ResourceManager.GetString("BtnCDataEdit", resourceCulture);
            }
        }
        
        public static string BtnCDataOpDisp {
            get {
                return ResourceManager.GetString("BtnCDataOpDisp", resourceCulture);
            }
        }
        
        public static string BtnChartApplyChange {
            get {
                return ResourceManager.GetString("BtnChartApplyChange", resourceCulture);
            }
        }
        
        public static string BtnCustInfAdd {
            get {
                return ResourceManager.GetString("BtnCustInfAdd", resourceCulture);
            }
        }
        
        public static string BtnCustInfCancel {
            get {
                return ResourceManager.GetString("BtnCustInfCancel", resourceCulture);
            }
        }
        
        public static string BtnCustInfDelete {
            get {
                return ResourceManager.GetString("BtnCustInfDelete", resourceCulture);
            }
        }
        
        public static string BtnCustInfEdit {
            get {
                return ResourceManager.GetString("BtnCustInfEdit", resourceCulture);
            }
        }
        
        public static string BtnCustInfExport {
            get {
                return ResourceManager.GetString("BtnCustInfExport", resourceCulture);
            }
        }
        
        public static string BtnCustInfImport {
            get {
                return ResourceManager.GetString("BtnCustInfImport", resourceCulture);
            }
        }
        
        public static string BtnCustInfRecOnly {
            get {
                return ResourceManager.GetString("BtnCustInfRecOnly", resourceCulture);
            }
        }
        
        public static string BtnCustInfSelect {
            get {
                return ResourceManager.GetString("BtnCustInfSelect", resourceCulture);
            }
        }
        
        public static string BtnDiagClear {
            get {
                return ResourceManager.GetString("BtnDiagClear", resourceCulture);
            }
        }
        
        public static string BtnDiagClose {
            get {
                return ResourceManager.GetString("BtnDiagClose", resourceCulture);
            }
        }
        
        public static string BtnDiagResultView {
            get {
                return ResourceManager.GetString("BtnDiagResultView", resourceCulture);
            }
        }
        
        public static string BtnDiagStart {
            get {
                return ResourceManager.GetString("BtnDiagStart", resourceCulture);
            }
        }
        
        public static string BtnDiagStop {
            get {
                return ResourceManager.GetString("BtnDiagStop", resourceCulture);
            }
        }
        
        public static string BtnDlgBack {
            get {
                return ResourceManager.GetString("BtnDlgBack", resourceCulture);
            }
        }
        
        public static string BtnDlgCancel {
            get {
                return ResourceManager.GetString("BtnDlgCancel", resourceCulture);
            }
        }
        
        public static string BtnDlgNO {
            get {
                return ResourceManager.GetString("BtnDlgNO", resourceCulture);
            }
        }
        
        public static string BtnDlgOK {
            get {
                return ResourceManager.GetString("BtnDlgOK", resourceCulture);
            }
        }
        
        public static string BtnDlgPrint {
            get {
                return ResourceManager.GetString("BtnDlgPrint", resourceCulture);
            }
        }
        
        public static string BtnDlgSave {
            get {
                return ResourceManager.GetString("BtnDlgSave", resourceCulture);
            }
        }
        
        public static string BtnDlgYES {
            get {
                return ResourceManager.GetString("BtnDlgYES", resourceCulture);
            }
        }
        
        public static string BtnI {
            get {
                return ResourceManager.GetString("BtnI", resourceCulture);
            }
        }
        
        public static string BtnM {
            get {
                return ResourceManager.GetString("BtnM", resourceCulture);
            }
        }
        
        public static string BtnMenu1 {
            get {
                return ResourceManager.GetString("BtnMenu1", resourceCulture);
            }
        }
        
        public static string BtnMenu2 {
            get {
                return ResourceManager.GetString("BtnMenu2", resourceCulture);
            }
        }
        
        public static string BtnMenu3 {
            get {
                return ResourceManager.GetString("BtnMenu3", resourceCulture);
            }
        }
        
        public static string BtnMenu35 {
            get {
                return ResourceManager.GetString("BtnMenu35", resourceCulture);
            }
        }
        
        public static string BtnMenu4 {
            get {
                return ResourceManager.GetString("BtnMenu4", resourceCulture);
            }
        }
        
        public static string BtnMenu5 {
            get {
                return ResourceManager.GetString("BtnMenu5", resourceCulture);
            }
        }
        
        public static string BtnMenuExit {
            get {
                return ResourceManager.GetString("BtnMenuExit", resourceCulture);
            }
        }
        
        public static string BtnNMapCancel {
            get {
                return ResourceManager.GetString("BtnNMapCancel", resourceCulture);
            }
        }
        
        public static string BtnNMapDelete {
            get {
                return ResourceManager.GetString("BtnNMapDelete", resourceCulture);
            }
        }
        
        public static string BtnNMapEdit {
            get {
                return ResourceManager.GetString("BtnNMapEdit", resourceCulture);
            }
        }
        
        public static string BtnNMapNew {
            get {
                return ResourceManager.GetString("BtnNMapNew", resourceCulture);
            }
        }
        
        public static string BtnNMapPlay {
            get {
                return ResourceManager.GetString("BtnNMapPlay", resourceCulture);
            }
        }
        
        public static string BtnNMapRecord {
            get {
                return ResourceManager.GetString("BtnNMapRecord", resourceCulture);
            }
        }
        
        public static string BtnNMapSelect {
            get {
                return ResourceManager.GetString("BtnNMapSelect", resourceCulture);
            }
        }
        
        public static string BtnNMVDataView {
            get {
                return ResourceManager.GetString("BtnNMVDataView", resourceCulture);
            }
        }
        
        public static string BtnNMVEditLabels {
            get {
                return ResourceManager.GetString("BtnNMVEditLabels", resourceCulture);
            }
        }
        
        public static string BtnNMVInput {
            get {
                return ResourceManager.GetString("BtnNMVInput", resourceCulture);
            }
        }
        
        public static string BtnNMVInputEnd {
            get {
                return ResourceManager.GetString("BtnNMVInputEnd", resourceCulture);
            }
        }
        
        public static string BtnNMVMapView {
            get {
                return ResourceManager.GetString("BtnNMVMapView", resourceCulture);
            }
        }
        
        public static string BtnNMVRecSetting {
            get {
                return ResourceManager.GetString("BtnNMVRecSetting", resourceCulture);
            }
        }
        
        public static string BtnNMVRecStart {
            get {
                return ResourceManager.GetString("BtnNMVRecStart", resourceCulture);
            }
        }
        
        public static string BtnNMVRecStop {
            get {
                return ResourceManager.GetString("BtnNMVRecStop", resourceCulture);
            }
        }
        
        public static string BtnNMVRestoreAllLabel {
            get {
                return ResourceManager.GetString("BtnNMVRestoreAllLabel", resourceCulture);
            }
        }
        
        public static string BtnOptImport {
            get {
                return ResourceManager.GetString("BtnOptImport", resourceCulture);
            }
        }
        
        public static string BtnS {
            get {
                return ResourceManager.GetString("BtnS", resourceCulture);
            }
        }
        
        public static string BtnSelectRangeAll {
            get {
                return ResourceManager.GetString("BtnSelectRangeAll", resourceCulture);
            }
        }
        
        public static string Conv01 {
            get {
                return ResourceManager.GetString("Conv01", resourceCulture);
            }
        }
        
        public static string Conv02 {
            get {
                return ResourceManager.GetString("Conv02", resourceCulture);
            }
        }
        
        public static string Conv03 {
            get {
                return ResourceManager.GetString("Conv03", resourceCulture);
            }
        }
        
        public static string Conv04 {
            get {
                return ResourceManager.GetString("Conv04", resourceCulture);
            }
        }
        
        public static string Conv05 {
            get {
                return ResourceManager.GetString("Conv05", resourceCulture);
            }
        }
        
        public static string Conv06 {
            get {
                return ResourceManager.GetString("Conv06", resourceCulture);
            }
        }
        
        public static string Conv07 {
            get {
                return ResourceManager.GetString("Conv07", resourceCulture);
            }
        }
        
        public static string Conv08 {
            get {
                return ResourceManager.GetString("Conv08", resourceCulture);
            }
        }
        
        public static string Conv09 {
            get {
                return ResourceManager.GetString("Conv09", resourceCulture);
            }
        }
        
        public static string Conv10 {
            get {
                return ResourceManager.GetString("Conv10", resourceCulture);
            }
        }
        
        public static string Conv11 {
            get {
                return ResourceManager.GetString("Conv11", resourceCulture);
            }
        }
        
        public static string Conv12 {
            get {
                return ResourceManager.GetString("Conv12", resourceCulture);
            }
        }
        
        public static string Conv13 {
            get {
                return ResourceManager.GetString("Conv13", resourceCulture);
            }
        }
        
        public static string Conv14 {
            get {
                return ResourceManager.GetString("Conv14", resourceCulture);
            }
        }
        
        public static string Conv15 {
            get {
                return ResourceManager.GetString("Conv15", resourceCulture);
            }
        }
        
        public static string Conv16 {
            get {
                return ResourceManager.GetString("Conv16", resourceCulture);
            }
        }
        
        public static string Conv17 {
            get {
                return ResourceManager.GetString("Conv17", resourceCulture);
            }
        }
        
        public static string Conv18 {
            get {
                return ResourceManager.GetString("Conv18", resourceCulture);
            }
        }
        
        public static string Conv19 {
            get {
                return ResourceManager.GetString("Conv19", resourceCulture);
            }
        }
        
        public static string Conv20 {
            get {
                return ResourceManager.GetString("Conv20", resourceCulture);
            }
        }
        
        public static string Conv21 {
            get {
                return ResourceManager.GetString("Conv21", resourceCulture);
            }
        }
        
        public static string Conv22 {
            get {
                return ResourceManager.GetString("Conv22", resourceCulture);
            }
        }
        
        public static string Conv23 {
            get {
                return ResourceManager.GetString("Conv23", resourceCulture);
            }
        }
        
        public static string Conv24 {
            get {
                return ResourceManager.GetString("Conv24", resourceCulture);
            }
        }
        
        public static string Conv25 {
            get {
                return ResourceManager.GetString("Conv25", resourceCulture);
            }
        }
        
        public static string Conv26 {
            get {
                return ResourceManager.GetString("Conv26", resourceCulture);
            }
        }
        
        public static string Conv27 {
            get {
                return ResourceManager.GetString("Conv27", resourceCulture);
            }
        }
        
        public static string Conv28 {
            get {
                return ResourceManager.GetString("Conv28", resourceCulture);
            }
        }
        
        public static string Conv29 {
            get {
                return ResourceManager.GetString("Conv29", resourceCulture);
            }
        }
        
        public static string Conv30 {
            get {
                return ResourceManager.GetString("Conv30", resourceCulture);
            }
        }
        
        public static string Conv31 {
            get {
                return ResourceManager.GetString("Conv31", resourceCulture);
            }
        }
        
        public static string Conv32 {
            get {
                return ResourceManager.GetString("Conv32", resourceCulture);
            }
        }
        
        public static string Conv33 {
            get {
                return ResourceManager.GetString("Conv33", resourceCulture);
            }
        }
        
        public static string Conv34 {
            get {
                return ResourceManager.GetString("Conv34", resourceCulture);
            }
        }
        
        public static string Conv35 {
            get {
                return ResourceManager.GetString("Conv35", resourceCulture);
            }
        }
        
        public static string Conv36 {
            get {
                return ResourceManager.GetString("Conv36", resourceCulture);
            }
        }
        
        public static string Conv37 {
            get {
                return ResourceManager.GetString("Conv37", resourceCulture);
            }
        }
        
        public static string Conv38 {
            get {
                return ResourceManager.GetString("Conv38", resourceCulture);
            }
        }
        
        public static string Conv39 {
            get {
                return ResourceManager.GetString("Conv39", resourceCulture);
            }
        }
        
        public static string Conv40 {
            get {
                return ResourceManager.GetString("Conv40", resourceCulture);
            }
        }
        
        public static string Conv41 {
            get {
                return ResourceManager.GetString("Conv41", resourceCulture);
            }
        }
        
        public static string Conv42 {
            get {
                return ResourceManager.GetString("Conv42", resourceCulture);
            }
        }
        
        public static string Conv43 {
            get {
                return ResourceManager.GetString("Conv43", resourceCulture);
            }
        }
        
        public static string Conv44 {
            get {
                return ResourceManager.GetString("Conv44", resourceCulture);
            }
        }
        
        public static string Conv45 {
            get {
                return ResourceManager.GetString("Conv45", resourceCulture);
            }
        }
        
        public static string Conv46 {
            get {
                return ResourceManager.GetString("Conv46", resourceCulture);
            }
        }
        
        public static string Conv47 {
            get {
                return ResourceManager.GetString("Conv47", resourceCulture);
            }
        }
        
        public static string Conv48 {
            get {
                return ResourceManager.GetString("Conv48", resourceCulture);
            }
        }
        
        public static string Conv49 {
            get {
                return ResourceManager.GetString("Conv49", resourceCulture);
            }
        }
        
        public static string Conv50 {
            get {
                return ResourceManager.GetString("Conv50", resourceCulture);
            }
        }
        
        public static string Conv51 {
            get {
                return ResourceManager.GetString("Conv51", resourceCulture);
            }
        }
        
        public static string Conv52 {
            get {
                return ResourceManager.GetString("Conv52", resourceCulture);
            }
        }
        
        public static string Conv53 {
            get {
                return ResourceManager.GetString("Conv53", resourceCulture);
            }
        }
        
        public static string Conv54 {
            get {
                return ResourceManager.GetString("Conv54", resourceCulture);
            }
        }
        
        public static string Conv55 {
            get {
                return ResourceManager.GetString("Conv55", resourceCulture);
            }
        }
        
        public static string Conv56 {
            get {
                return ResourceManager.GetString("Conv56", resourceCulture);
            }
        }
        
        public static string Conv57 {
            get {
                return ResourceManager.GetString("Conv57", resourceCulture);
            }
        }
        
        public static string Conv58 {
            get {
                return ResourceManager.GetString("Conv58", resourceCulture);
            }
        }
        
        public static string Conv59 {
            get {
                return ResourceManager.GetString("Conv59", resourceCulture);
            }
        }
        
        public static string Conv60 {
            get {
                return ResourceManager.GetString("Conv60", resourceCulture);
            }
        }
        
        public static string Conv61 {
            get {
                return ResourceManager.GetString("Conv61", resourceCulture);
            }
        }
        
        public static string Conv62 {
            get {
                return ResourceManager.GetString("Conv62", resourceCulture);
            }
        }
        
        public static string Conv63 {
            get {
                return ResourceManager.GetString("Conv63", resourceCulture);
            }
        }
        
        public static string Conv64 {
            get {
                return ResourceManager.GetString("Conv64", resourceCulture);
            }
        }
        
        public static string Conv65 {
            get {
                return ResourceManager.GetString("Conv65", resourceCulture);
            }
        }
        
        public static string Conv66 {
            get {
                return ResourceManager.GetString("Conv66", resourceCulture);
            }
        }
        
        public static string Conv67 {
            get {
                return ResourceManager.GetString("Conv67", resourceCulture);
            }
        }
        
        public static string Conv68 {
            get {
                return ResourceManager.GetString("Conv68", resourceCulture);
            }
        }
        
        public static string Conv69 {
            get {
                return ResourceManager.GetString("Conv69", resourceCulture);
            }
        }
        
        public static string Conv70 {
            get {
                return ResourceManager.GetString("Conv70", resourceCulture);
            }
        }
        
        public static string Conv71 {
            get {
                return ResourceManager.GetString("Conv71", resourceCulture);
            }
        }
        
        public static string Conv72 {
            get {
                return ResourceManager.GetString("Conv72", resourceCulture);
            }
        }
        
        public static string Conv73 {
            get {
                return ResourceManager.GetString("Conv73", resourceCulture);
            }
        }
        
        public static string Conv74 {
            get {
                return ResourceManager.GetString("Conv74", resourceCulture);
            }
        }
        
        public static string Conv75 {
            get {
                return ResourceManager.GetString("Conv75", resourceCulture);
            }
        }
        
        public static string Conv76 {
            get {
                return ResourceManager.GetString("Conv76", resourceCulture);
            }
        }
        
        public static string Conv77 {
            get {
                return ResourceManager.GetString("Conv77", resourceCulture);
            }
        }
        
        public static string Conv78 {
            get {
                return ResourceManager.GetString("Conv78", resourceCulture);
            }
        }
        
        public static string Conv79 {
            get {
                return ResourceManager.GetString("Conv79", resourceCulture);
            }
        }
        
        public static string Conv80 {
            get {
                return ResourceManager.GetString("Conv80", resourceCulture);
            }
        }
        
        public static string Conv81 {
            get {
                return ResourceManager.GetString("Conv81", resourceCulture);
            }
        }
        
        public static string Conv82 {
            get {
                return ResourceManager.GetString("Conv82", resourceCulture);
            }
        }
        
        public static string Conv83 {
            get {
                return ResourceManager.GetString("Conv83", resourceCulture);
            }
        }
        
        public static string Conv84 {
            get {
                return ResourceManager.GetString("Conv84", resourceCulture);
            }
        }
        
        public static string Conv85 {
            get {
                return ResourceManager.GetString("Conv85", resourceCulture);
            }
        }
        
        public static string Conv86 {
            get {
                return ResourceManager.GetString("Conv86", resourceCulture);
            }
        }
        
        public static string Conv87 {
            get {
                return ResourceManager.GetString("Conv87", resourceCulture);
            }
        }
        
        public static string Conv88 {
            get {
                return ResourceManager.GetString("Conv88", resourceCulture);
            }
        }
        
        public static string Conv89 {
            get {
                return ResourceManager.GetString("Conv89", resourceCulture);
            }
        }
        
        public static string Conv90 {
            get {
                return ResourceManager.GetString("Conv90", resourceCulture);
            }
        }
        
        public static string Conv91 {
            get {
                return ResourceManager.GetString("Conv91", resourceCulture);
            }
        }
        
        public static string Conv92 {
            get {
                return ResourceManager.GetString("Conv92", resourceCulture);
            }
        }
        
        public static string Conv93 {
            get {
                return ResourceManager.GetString("Conv93", resourceCulture);
            }
        }
        
        public static string Conv94 {
            get {
                return ResourceManager.GetString("Conv94", resourceCulture);
            }
        }
        
        public static string Conv95 {
            get {
                return ResourceManager.GetString("Conv95", resourceCulture);
            }
        }
        
        public static string Conv96 {
            get {
                return ResourceManager.GetString("Conv96", resourceCulture);
            }
        }
        
        public static string DiagCond1 {
            get {
                return ResourceManager.GetString("DiagCond1", resourceCulture);
            }
        }
        
        public static string DiagCond10 {
            get {
                return ResourceManager.GetString("DiagCond10", resourceCulture);
            }
        }
        
        public static string DiagCond11a {
            get {
                return ResourceManager.GetString("DiagCond11a", resourceCulture);
            }
        }
        
        public static string DiagCond11b {
            get {
                return ResourceManager.GetString("DiagCond11b", resourceCulture);
            }
        }
        
        public static string DiagCond11c {
            get {
                return ResourceManager.GetString("DiagCond11c", resourceCulture);
            }
        }
        
        public static string DiagCond12 {
            get {
                return ResourceManager.GetString("DiagCond12", resourceCulture);
            }
        }
        
        public static string DiagCond13 {
            get {
                return ResourceManager.GetString("DiagCond13", resourceCulture);
            }
        }
        
        public static string DiagCond14 {
            get {
                return ResourceManager.GetString("DiagCond14", resourceCulture);
            }
        }
        
        public static string DiagCond15 {
            get {
                return ResourceManager.GetString("DiagCond15", resourceCulture);
            }
        }
        
        public static string DiagCond16 {
            get {
                return ResourceManager.GetString("DiagCond16", resourceCulture);
            }
        }
        
        public static string DiagCond17 {
            get {
                return ResourceManager.GetString("DiagCond17", resourceCulture);
            }
        }
        
        public static string DiagCond18 {
            get {
                return ResourceManager.GetString("DiagCond18", resourceCulture);
            }
        }
        
        public static string DiagCond19 {
            get {
                return ResourceManager.GetString("DiagCond19", resourceCulture);
            }
        }
        
        public static string DiagCond2 {
            get {
                return ResourceManager.GetString("DiagCond2", resourceCulture);
            }
        }
        
        public static string DiagCond20 {
            get {
                return ResourceManager.GetString("DiagCond20", resourceCulture);
            }
        }
        
        public static string DiagCond21 {
            get {
                return ResourceManager.GetString("DiagCond21", resourceCulture);
            }
        }
        
        public static string DiagCond22 {
            get {
                return ResourceManager.GetString("DiagCond22", resourceCulture);
            }
        }
        
        public static string DiagCond23 {
            get {
                return ResourceManager.GetString("DiagCond23", resourceCulture);
            }
        }
        
        public static string DiagCond24 {
            get {
                return ResourceManager.GetString("DiagCond24", resourceCulture);
            }
        }
        
        public static string DiagCond25 {
            get {
                return ResourceManager.GetString("DiagCond25", resourceCulture);
            }
        }
        
        public static string DiagCond26 {
            get {
                return ResourceManager.GetString("DiagCond26", resourceCulture);
            }
        }
        
        public static string DiagCond27 {
            get {
                return ResourceManager.GetString("DiagCond27", resourceCulture);
            }
        }
        
        public static string DiagCond28 {
            get {
                return ResourceManager.GetString("DiagCond28", resourceCulture);
            }
        }
        
        public static string DiagCond29 {
            get {
                return ResourceManager.GetString("DiagCond29", resourceCulture);
            }
        }
        
        public static string DiagCond3 {
            get {
                return ResourceManager.GetString("DiagCond3", resourceCulture);
            }
        }
        
        public static string DiagCond30 {
            get {
                return ResourceManager.GetString("DiagCond30", resourceCulture);
            }
        }
        
        public static string DiagCond31 {
            get {
                return ResourceManager.GetString("DiagCond31", resourceCulture);
            }
        }
        
        public static string DiagCond32 {
            get {
                return ResourceManager.GetString("DiagCond32", resourceCulture);
            }
        }
        
        public static string DiagCond33 {
            get {
                return ResourceManager.GetString("DiagCond33", resourceCulture);
            }
        }
        
        public static string DiagCond34 {
            get {
                return ResourceManager.GetString("DiagCond34", resourceCulture);
            }
        }
        
        public static string DiagCond35 {
            get {
                return ResourceManager.GetString("DiagCond35", resourceCulture);
            }
        }
        
        public static string DiagCond36 {
            get {
                return ResourceManager.GetString("DiagCond36", resourceCulture);
            }
        }
        
        public static string DiagCond37 {
            get {
                return ResourceManager.GetString("DiagCond37", resourceCulture);
            }
        }
        
        public static string DiagCond4 {
            get {
                return ResourceManager.GetString("DiagCond4", resourceCulture);
            }
        }
        
        public static string DiagCond5 {
            get {
                return ResourceManager.GetString("DiagCond5", resourceCulture);
            }
        }
        
        public static string DiagCond6 {
            get {
                return ResourceManager.GetString("DiagCond6", resourceCulture);
            }
        }
        
        public static string DiagCond7 {
            get {
                return ResourceManager.GetString("DiagCond7", resourceCulture);
            }
        }
        
        public static string DiagCond8 {
            get {
                return ResourceManager.GetString("DiagCond8", resourceCulture);
            }
        }
        
        public static string DiagCond8p {
            get {
                return ResourceManager.GetString("DiagCond8p", resourceCulture);
            }
        }
        
        public static string DiagCond9 {
            get {
                return ResourceManager.GetString("DiagCond9", resourceCulture);
            }
        }
        
        public static string DiagItemNameI01 {
            get {
                return ResourceManager.GetString("DiagItemNameI01", resourceCulture);
            }
        }
        
        public static string DiagItemNameI02 {
            get {
                return ResourceManager.GetString("DiagItemNameI02", resourceCulture);
            }
        }
        
        public static string DiagItemNameI03 {
            get {
                return ResourceManager.GetString("DiagItemNameI03", resourceCulture);
            }
        }
        
        public static string DiagItemNameI04 {
            get {
                return ResourceManager.GetString("DiagItemNameI04", resourceCulture);
            }
        }
        
        public static string DiagItemNameI05 {
            get {
                return ResourceManager.GetString("DiagItemNameI05", resourceCulture);
            }
        }
        
        public static string DiagItemNameI06 {
            get {
                return ResourceManager.GetString("DiagItemNameI06", resourceCulture);
            }
        }
        
        public static string DiagItemNameI07 {
            get {
                return ResourceManager.GetString("DiagItemNameI07", resourceCulture);
            }
        }
        
        public static string DiagItemNameO01 {
            get {
                return ResourceManager.GetString("DiagItemNameO01", resourceCulture);
            }
        }
        
        public static string DiagItemNameO11 {
            get {
                return ResourceManager.GetString("DiagItemNameO11", resourceCulture);
            }
        }
        
        public static string DiagItemNameO12 {
            get {
                return ResourceManager.GetString("DiagItemNameO12", resourceCulture);
            }
        }
        
        public static string DiagItemNameO13 {
            get {
                return ResourceManager.GetString("DiagItemNameO13", resourceCulture);
            }
        }
        
        public static string DiagItemNameO21 {
            get {
                return ResourceManager.GetString("DiagItemNameO21", resourceCulture);
            }
        }
        
        public static string DiagItemNameO41 {
            get {
                return ResourceManager.GetString("DiagItemNameO41", resourceCulture);
            }
        }
        
        public static string DiagItemNameO51 {
            get {
                return ResourceManager.GetString("DiagItemNameO51", resourceCulture);
            }
        }
        
        public static string DiagItemNameO52 {
            get {
                return ResourceManager.GetString("DiagItemNameO52", resourceCulture);
            }
        }
        
        public static string DiagItemNameO61 {
            get {
                return ResourceManager.GetString("DiagItemNameO61", resourceCulture);
            }
        }
        
        public static string DiagItemNameO62 {
            get {
                return ResourceManager.GetString("DiagItemNameO62", resourceCulture);
            }
        }
        
        public static string DiagItemNameO63 {
            get {
                return ResourceManager.GetString("DiagItemNameO63", resourceCulture);
            }
        }
        
        public static string DiagRemarks1 {
            get {
                return ResourceManager.GetString("DiagRemarks1", resourceCulture);
            }
        }
        
        public static string DiagRemarks10 {
            get {
                return ResourceManager.GetString("DiagRemarks10", resourceCulture);
            }
        }
        
        public static string DiagRemarks11 {
            get {
                return ResourceManager.GetString("DiagRemarks11", resourceCulture);
            }
        }
        
        public static string DiagRemarks12 {
            get {
                return ResourceManager.GetString("DiagRemarks12", resourceCulture);
            }
        }
        
        public static string DiagRemarks13 {
            get {
                return ResourceManager.GetString("DiagRemarks13", resourceCulture);
            }
        }
        
        public static string DiagRemarks14 {
            get {
                return ResourceManager.GetString("DiagRemarks14", resourceCulture);
            }
        }
        
        public static string DiagRemarks15 {
            get {
                return ResourceManager.GetString("DiagRemarks15", resourceCulture);
            }
        }
        
        public static string DiagRemarks16 {
            get {
                return ResourceManager.GetString("DiagRemarks16", resourceCulture);
            }
        }
        
        public static string DiagRemarks17 {
            get {
                return ResourceManager.GetString("DiagRemarks17", resourceCulture);
            }
        }
        
        public static string DiagRemarks18 {
            get {
                return ResourceManager.GetString("DiagRemarks18", resourceCulture);
            }
        }
        
        public static string DiagRemarks19 {
            get {
                return ResourceManager.GetString("DiagRemarks19", resourceCulture);
            }
        }
        
        public static string DiagRemarks2 {
            get {
                return ResourceManager.GetString("DiagRemarks2", resourceCulture);
            }
        }
        
        public static string DiagRemarks20 {
            get {
                return ResourceManager.GetString("DiagRemarks20", resourceCulture);
            }
        }
        
        public static string DiagRemarks21 {
            get {
                return ResourceManager.GetString("DiagRemarks21", resourceCulture);
            }
        }
        
        public static string DiagRemarks22 {
            get {
                return ResourceManager.GetString("DiagRemarks22", resourceCulture);
            }
        }
        
        public static string DiagRemarks23 {
            get {
                return ResourceManager.GetString("DiagRemarks23", resourceCulture);
            }
        }
        
        public static string DiagRemarks24 {
            get {
                return ResourceManager.GetString("DiagRemarks24", resourceCulture);
            }
        }
        
        public static string DiagRemarks25 {
            get {
                return ResourceManager.GetString("DiagRemarks25", resourceCulture);
            }
        }
        
        public static string DiagRemarks26 {
            get {
                return ResourceManager.GetString("DiagRemarks26", resourceCulture);
            }
        }
        
        public static string DiagRemarks27 {
            get {
                return ResourceManager.GetString("DiagRemarks27", resourceCulture);
            }
        }
        
        public static string DiagRemarks28 {
            get {
                return ResourceManager.GetString("DiagRemarks28", resourceCulture);
            }
        }
        
        public static string DiagRemarks29 {
            get {
                return ResourceManager.GetString("DiagRemarks29", resourceCulture);
            }
        }
        
        public static string DiagRemarks3 {
            get {
                return ResourceManager.GetString("DiagRemarks3", resourceCulture);
            }
        }
        
        public static string DiagRemarks30 {
            get {
                return ResourceManager.GetString("DiagRemarks30", resourceCulture);
            }
        }
        
        public static string DiagRemarks31 {
            get {
                return ResourceManager.GetString("DiagRemarks31", resourceCulture);
            }
        }
        
        public static string DiagRemarks32 {
            get {
                return ResourceManager.GetString("DiagRemarks32", resourceCulture);
            }
        }
        
        public static string DiagRemarks33 {
            get {
                return ResourceManager.GetString("DiagRemarks33", resourceCulture);
            }
        }
        
        public static string DiagRemarks34 {
            get {
                return ResourceManager.GetString("DiagRemarks34", resourceCulture);
            }
        }
        
        public static string DiagRemarks35 {
            get {
                return ResourceManager.GetString("DiagRemarks35", resourceCulture);
            }
        }
        
        public static string DiagRemarks36 {
            get {
                return ResourceManager.GetString("DiagRemarks36", resourceCulture);
            }
        }
        
        public static string DiagRemarks37 {
            get {
                return ResourceManager.GetString("DiagRemarks37", resourceCulture);
            }
        }
        
        public static string DiagRemarks4 {
            get {
                return ResourceManager.GetString("DiagRemarks4", resourceCulture);
            }
        }
        
        public static string DiagRemarks5 {
            get {
                return ResourceManager.GetString("DiagRemarks5", resourceCulture);
            }
        }
        
        public static string DiagRemarks6 {
            get {
                return ResourceManager.GetString("DiagRemarks6", resourceCulture);
            }
        }
        
        public static string DiagRemarks7 {
            get {
                return ResourceManager.GetString("DiagRemarks7", resourceCulture);
            }
        }
        
        public static string DiagRemarks8 {
            get {
                return ResourceManager.GetString("DiagRemarks8", resourceCulture);
            }
        }
        
        public static string DiagRemarks8p {
            get {
                return ResourceManager.GetString("DiagRemarks8p", resourceCulture);
            }
        }
        
        public static string DiagRemarks9 {
            get {
                return ResourceManager.GetString("DiagRemarks9", resourceCulture);
            }
        }
        
        public static string DlgMsg000 {
            get {
                return ResourceManager.GetString("DlgMsg000", resourceCulture);
            }
        }
        
        public static string DlgMsg001 {
            get {
                return ResourceManager.GetString("DlgMsg001", resourceCulture);
            }
        }
        
        public static string DlgMsg002 {
            get {
                return ResourceManager.GetString("DlgMsg002", resourceCulture);
            }
        }
        
        public static string DlgMsg003 {
            get {
                return ResourceManager.GetString("DlgMsg003", resourceCulture);
            }
        }
        
        public static string DlgMsg004 {
            get {
                return ResourceManager.GetString("DlgMsg004", resourceCulture);
            }
        }
        
        public static string DlgMsg005 {
            get {
                return ResourceManager.GetString("DlgMsg005", resourceCulture);
            }
        }
        
        public static string DlgMsg006 {
            get {
                return ResourceManager.GetString("DlgMsg006", resourceCulture);
            }
        }
        
        public static string DlgMsg007 {
            get {
                return ResourceManager.GetString("DlgMsg007", resourceCulture);
            }
        }
        
        public static string DlgMsg008 {
            get {
                return ResourceManager.GetString("DlgMsg008", resourceCulture);
            }
        }
        
        public static string DlgMsg009 {
            get {
                return ResourceManager.GetString("DlgMsg009", resourceCulture);
            }
        }
        
        public static string DlgMsg010 {
            get {
                return ResourceManager.GetString("DlgMsg010", resourceCulture);
            }
        }
        
        public static string DlgMsg011 {
            get {
                return ResourceManager.GetString("DlgMsg011", resourceCulture);
            }
        }
        
        public static string DlgMsg012 {
            get {
                return ResourceManager.GetString("DlgMsg012", resourceCulture);
            }
        }
        
        public static string DlgMsg013 {
            get {
                return ResourceManager.GetString("DlgMsg013", resourceCulture);
            }
        }
        
        public static string DlgMsg014 {
            get {
                return ResourceManager.GetString("DlgMsg014", resourceCulture);
            }
        }
        
        public static string DlgMsg015 {
            get {
                return ResourceManager.GetString("DlgMsg015", resourceCulture);
            }
        }
        
        public static string DlgMsg016 {
            get {
                return ResourceManager.GetString("DlgMsg016", resourceCulture);
            }
        }
        
        public static string DlgMsg017 {
            get {
                return ResourceManager.GetString("DlgMsg017", resourceCulture);
            }
        }
        
        public static string DlgMsg018 {
            get {
                return ResourceManager.GetString("DlgMsg018", resourceCulture);
            }
        }
        
        public static string DlgMsg019 {
            get {
                return ResourceManager.GetString("DlgMsg019", resourceCulture);
            }
        }
        
        public static string DlgMsg020 {
            get {
                return ResourceManager.GetString("DlgMsg020", resourceCulture);
            }
        }
        
        public static string DlgMsg021 {
            get {
                return ResourceManager.GetString("DlgMsg021", resourceCulture);
            }
        }
        
        public static string DlgMsg022 {
            get {
                return ResourceManager.GetString("DlgMsg022", resourceCulture);
            }
        }
        
        public static string DlgMsg023 {
            get {
                return ResourceManager.GetString("DlgMsg023", resourceCulture);
            }
        }
        
        public static string DlgMsg024 {
            get {
                return ResourceManager.GetString("DlgMsg024", resourceCulture);
            }
        }
        
        public static string DlgMsg025 {
            get {
                return ResourceManager.GetString("DlgMsg025", resourceCulture);
            }
        }
        
        public static string DlgMsg026 {
            get {
                return ResourceManager.GetString("DlgMsg026", resourceCulture);
            }
        }
        
        public static string DlgMsg027 {
            get {
                return ResourceManager.GetString("DlgMsg027", resourceCulture);
            }
        }
        
        public static string DlgMsg028 {
            get {
                return ResourceManager.GetString("DlgMsg028", resourceCulture);
            }
        }
        
        public static string DlgMsg029 {
            get {
                return ResourceManager.GetString("DlgMsg029", resourceCulture);
            }
        }
        
        public static string DlgMsg030 {
            get {
                return ResourceManager.GetString("DlgMsg030", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap error {
            get {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string GridClmHeadCount {
            get {
                return ResourceManager.GetString("GridClmHeadCount", resourceCulture);
            }
        }
        
        public static string GridClmHeadCustomerId {
            get {
                return ResourceManager.GetString("GridClmHeadCustomerId", resourceCulture);
            }
        }
        
        public static string GridClmHeadCustomerName {
            get {
                return ResourceManager.GetString("GridClmHeadCustomerName", resourceCulture);
            }
        }
        
        public static string GridClmHeadDataLabel {
            get {
                return ResourceManager.GetString("GridClmHeadDataLabel", resourceCulture);
            }
        }
        
        public static string GridClmHeadDataLabelEdit {
            get {
                return ResourceManager.GetString("GridClmHeadDataLabelEdit", resourceCulture);
            }
        }
        
        public static string GridClmHeadDataLabelOriginal {
            get {
                return ResourceManager.GetString("GridClmHeadDataLabelOriginal", resourceCulture);
            }
        }
        
        public static string GridClmHeadDataValue {
            get {
                return ResourceManager.GetString("GridClmHeadDataValue", resourceCulture);
            }
        }
        
        public static string GridClmHeadDiagLogic {
            get {
                return ResourceManager.GetString("GridClmHeadDiagLogic", resourceCulture);
            }
        }
        
        public static string GridClmHeadGraph {
            get {
                return ResourceManager.GetString("GridClmHeadGraph", resourceCulture);
            }
        }
        
        public static string GridClmHeadItem {
            get {
                return ResourceManager.GetString("GridClmHeadItem", resourceCulture);
            }
        }
        
        public static string GridClmHeadJudge {
            get {
                return ResourceManager.GetString("GridClmHeadJudge", resourceCulture);
            }
        }
        
        public static string GridClmHeadLogTime {
            get {
                return ResourceManager.GetString("GridClmHeadLogTime", resourceCulture);
            }
        }
        
        public static string GridClmHeadMapName {
            get {
                return ResourceManager.GetString("GridClmHeadMapName", resourceCulture);
            }
        }
        
        public static string GridClmHeadModel {
            get {
                return ResourceManager.GetString("GridClmHeadModel", resourceCulture);
            }
        }
        
        public static string GridClmHeadPeriod {
            get {
                return ResourceManager.GetString("GridClmHeadPeriod", resourceCulture);
            }
        }
        
        public static string GridClmHeadProtocol {
            get {
                return ResourceManager.GetString("GridClmHeadProtocol", resourceCulture);
            }
        }
        
        public static string GridClmHeadRecEnded {
            get {
                return ResourceManager.GetString("GridClmHeadRecEnded", resourceCulture);
            }
        }
        
        public static string GridClmHeadRecStarted {
            get {
                return ResourceManager.GetString("GridClmHeadRecStarted", resourceCulture);
            }
        }
        
        public static string GridClmHeadRemarks {
            get {
                return ResourceManager.GetString("GridClmHeadRemarks", resourceCulture);
            }
        }
        
        public static string GridClmHeadSSName {
            get {
                return ResourceManager.GetString("GridClmHeadSSName", resourceCulture);
            }
        }
        
        public static string GridClmHeadSSPerson {
            get {
                return ResourceManager.GetString("GridClmHeadSSPerson", resourceCulture);
            }
        }
        
        public static string GridClmHeadSystemName {
            get {
                return ResourceManager.GetString("GridClmHeadSystemName", resourceCulture);
            }
        }
        
        public static string GridClmHeadTimestamp {
            get {
                return ResourceManager.GetString("GridClmHeadTimestamp", resourceCulture);
            }
        }
        
        public static string GridClmHeadValue {
            get {
                return ResourceManager.GetString("GridClmHeadValue", resourceCulture);
            }
        }
        
        public static string GridValueNG {
            get {
                return ResourceManager.GetString("GridValueNG", resourceCulture);
            }
        }
        
        public static string GridValueOK {
            get {
                return ResourceManager.GetString("GridValueOK", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap important {
            get {
                object obj = ResourceManager.GetObject("important", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap IU_white {
            get {
                object obj = ResourceManager.GetObject("IU_white", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LblAddress {
            get {
                return ResourceManager.GetString("LblAddress", resourceCulture);
            }
        }
        
        public static string LblClosing {
            get {
                return ResourceManager.GetString("LblClosing", resourceCulture);
            }
        }
        
        public static string LblCommLog {
            get {
                return ResourceManager.GetString("LblCommLog", resourceCulture);
            }
        }
        
        public static string LblComPort {
            get {
                return ResourceManager.GetString("LblComPort", resourceCulture);
            }
        }
        
        public static string LblCursorTimeA {
            get {
                return ResourceManager.GetString("LblCursorTimeA", resourceCulture);
            }
        }
        
        public static string LblCursorTimeB {
            get {
                return ResourceManager.GetString("LblCursorTimeB", resourceCulture);
            }
        }
        
        public static string LblCustId {
            get {
                return ResourceManager.GetString("LblCustId", resourceCulture);
            }
        }
        
        public static string LblCustName {
            get {
                return ResourceManager.GetString("LblCustName", resourceCulture);
            }
        }
        
        public static string LblDetecting {
            get {
                return ResourceManager.GetString("LblDetecting", resourceCulture);
            }
        }
        
        public static string LblDiagInterval {
            get {
                return ResourceManager.GetString("LblDiagInterval", resourceCulture);
            }
        }
        
        public static string LblDiagOption1 {
            get {
                return ResourceManager.GetString("LblDiagOption1", resourceCulture);
            }
        }
        
        public static string LblDiagOption2 {
            get {
                return ResourceManager.GetString("LblDiagOption2", resourceCulture);
            }
        }
        
        public static string LblDiagOptString1 {
            get {
                return ResourceManager.GetString("LblDiagOptString1", resourceCulture);
            }
        }
        
        public static string LblDiagOptString2 {
            get {
                return ResourceManager.GetString("LblDiagOptString2", resourceCulture);
            }
        }
        
        public static string LblDiagOptString3 {
            get {
                return ResourceManager.GetString("LblDiagOptString3", resourceCulture);
            }
        }
        
        public static string LblDiagOptString4 {
            get {
                return ResourceManager.GetString("LblDiagOptString4", resourceCulture);
            }
        }
        
        public static string LblDiagOptString5 {
            get {
                return ResourceManager.GetString("LblDiagOptString5", resourceCulture);
            }
        }
        
        public static string LblDiagOptString6 {
            get {
                return ResourceManager.GetString("LblDiagOptString6", resourceCulture);
            }
        }
        
        public static string LblDiagRange {
            get {
                return ResourceManager.GetString("LblDiagRange", resourceCulture);
            }
        }
        
        public static string LblDiagSection1 {
            get {
                return ResourceManager.GetString("LblDiagSection1", resourceCulture);
            }
        }
        
        public static string LblDiagSection2 {
            get {
                return ResourceManager.GetString("LblDiagSection2", resourceCulture);
            }
        }
        
        public static string LblDiagSection3 {
            get {
                return ResourceManager.GetString("LblDiagSection3", resourceCulture);
            }
        }
        
        public static string LblDiagSection4 {
            get {
                return ResourceManager.GetString("LblDiagSection4", resourceCulture);
            }
        }
        
        public static string LblElapsedTime {
            get {
                return ResourceManager.GetString("LblElapsedTime", resourceCulture);
            }
        }
        
        public static string LblEnableBTSC {
            get {
                return ResourceManager.GetString("LblEnableBTSC", resourceCulture);
            }
        }
        
        public static string LblExporting {
            get {
                return ResourceManager.GetString("LblExporting", resourceCulture);
            }
        }
        
        public static string LblFax {
            get {
                return ResourceManager.GetString("LblFax", resourceCulture);
            }
        }
        
        public static string LblGraphSetting {
            get {
                return ResourceManager.GetString("LblGraphSetting", resourceCulture);
            }
        }
        
        public static string LblGraphStartTime {
            get {
                return ResourceManager.GetString("LblGraphStartTime", resourceCulture);
            }
        }
        
        public static string LblGraphTimeRange {
            get {
                return ResourceManager.GetString("LblGraphTimeRange", resourceCulture);
            }
        }
        
        public static string LblImporting {
            get {
                return ResourceManager.GetString("LblImporting", resourceCulture);
            }
        }
        
        public static string LblInitLabelDef {
            get {
                return ResourceManager.GetString("LblInitLabelDef", resourceCulture);
            }
        }
        
        public static string LblLabelDef {
            get {
                return ResourceManager.GetString("LblLabelDef", resourceCulture);
            }
        }
        
        public static string LblLastUpd {
            get {
                return ResourceManager.GetString("LblLastUpd", resourceCulture);
            }
        }
        
        public static string LblLocale {
            get {
                return ResourceManager.GetString("LblLocale", resourceCulture);
            }
        }
        
        public static string LblLocation {
            get {
                return ResourceManager.GetString("LblLocation", resourceCulture);
            }
        }
        
        public static string LblMail {
            get {
                return ResourceManager.GetString("LblMail", resourceCulture);
            }
        }
        
        public static string LblManuStop {
            get {
                return ResourceManager.GetString("LblManuStop", resourceCulture);
            }
        }
        
        public static string LblMapName {
            get {
                return ResourceManager.GetString("LblMapName", resourceCulture);
            }
        }
        
        public static string LblModel {
            get {
                return ResourceManager.GetString("LblModel", resourceCulture);
            }
        }
        
        public static string LblOptDD {
            get {
                return ResourceManager.GetString("LblOptDD", resourceCulture);
            }
        }
        
        public static string LblOptHH {
            get {
                return ResourceManager.GetString("LblOptHH", resourceCulture);
            }
        }
        
        public static string LblOptMM {
            get {
                return ResourceManager.GetString("LblOptMM", resourceCulture);
            }
        }
        
        public static string LblOptSS {
            get {
                return ResourceManager.GetString("LblOptSS", resourceCulture);
            }
        }
        
        public static string LblPerson {
            get {
                return ResourceManager.GetString("LblPerson", resourceCulture);
            }
        }
        
        public static string LblPhone {
            get {
                return ResourceManager.GetString("LblPhone", resourceCulture);
            }
        }
        
        public static string LblPreparing {
            get {
                return ResourceManager.GetString("LblPreparing", resourceCulture);
            }
        }
        
        public static string LblProcessing {
            get {
                return ResourceManager.GetString("LblProcessing", resourceCulture);
            }
        }
        
        public static string LblProtocol {
            get {
                return ResourceManager.GetString("LblProtocol", resourceCulture);
            }
        }
        
        public static string LblRecFinish {
            get {
                return ResourceManager.GetString("LblRecFinish", resourceCulture);
            }
        }
        
        public static string LblRefrigerantType {
            get {
                return ResourceManager.GetString("LblRefrigerantType", resourceCulture);
            }
        }
        
        public static string LblRemarks {
            get {
                return ResourceManager.GetString("LblRemarks", resourceCulture);
            }
        }
        
        public static string LblSampledTime {
            get {
                return ResourceManager.GetString("LblSampledTime", resourceCulture);
            }
        }
        
        public static string LblSampRate {
            get {
                return ResourceManager.GetString("LblSampRate", resourceCulture);
            }
        }
        
        public static string LblSampTime {
            get {
                return ResourceManager.GetString("LblSampTime", resourceCulture);
            }
        }
        
        public static string LblSection {
            get {
                return ResourceManager.GetString("LblSection", resourceCulture);
            }
        }
        
        public static string LblSSName {
            get {
                return ResourceManager.GetString("LblSSName", resourceCulture);
            }
        }
        
        public static string LblSSPerson {
            get {
                return ResourceManager.GetString("LblSSPerson", resourceCulture);
            }
        }
        
        public static string LblSysName {
            get {
                return ResourceManager.GetString("LblSysName", resourceCulture);
            }
        }
        
        public static string LblUnitAddress {
            get {
                return ResourceManager.GetString("LblUnitAddress", resourceCulture);
            }
        }
        
        public static string LblUnitNum {
            get {
                return ResourceManager.GetString("LblUnitNum", resourceCulture);
            }
        }
        
        public static string LblUnitSystem {
            get {
                return ResourceManager.GetString("LblUnitSystem", resourceCulture);
            }
        }
        
        public static string LblUnselected {
            get {
                return ResourceManager.GetString("LblUnselected", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap logo_dorritor {
            get {
                object obj = ResourceManager.GetObject("logo_dorritor", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string MsgDVMapWarning {
            get {
                return ResourceManager.GetString("MsgDVMapWarning", resourceCulture);
            }
        }
        
        public static string MsgDVOpeGuide1 {
            get {
                return ResourceManager.GetString("MsgDVOpeGuide1", resourceCulture);
            }
        }
        
        public static string MsgDVOpeGuide2 {
            get {
                return ResourceManager.GetString("MsgDVOpeGuide2", resourceCulture);
            }
        }
        
        public static string MsgDVOpeGuide3 {
            get {
                return ResourceManager.GetString("MsgDVOpeGuide3", resourceCulture);
            }
        }
        
        public static string MsgDVOpeGuide4 {
            get {
                return ResourceManager.GetString("MsgDVOpeGuide4", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap OU_white {
            get {
                object obj = ResourceManager.GetObject("OU_white", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ProtectStatus00 {
            get {
                return ResourceManager.GetString("ProtectStatus00", resourceCulture);
            }
        }
        
        public static string ProtectStatus01 {
            get {
                return ResourceManager.GetString("ProtectStatus01", resourceCulture);
            }
        }
        
        public static string ProtectStatus02 {
            get {
                return ResourceManager.GetString("ProtectStatus02", resourceCulture);
            }
        }
        
        public static string ProtectStatus03 {
            get {
                return ResourceManager.GetString("ProtectStatus03", resourceCulture);
            }
        }
        
        public static string ProtectStatus04 {
            get {
                return ResourceManager.GetString("ProtectStatus04", resourceCulture);
            }
        }
        
        public static string ProtectStatus05 {
            get {
                return ResourceManager.GetString("ProtectStatus05", resourceCulture);
            }
        }
        
        public static string ProtectStatus06 {
            get {
                return ResourceManager.GetString("ProtectStatus06", resourceCulture);
            }
        }
        
        public static string ProtectStatus07 {
            get {
                return ResourceManager.GetString("ProtectStatus07", resourceCulture);
            }
        }
        
        public static string ProtectStatus08 {
            get {
                return ResourceManager.GetString("ProtectStatus08", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap question {
            get {
                object obj = ResourceManager.GetObject("question", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TabItemChart {
            get {
                return ResourceManager.GetString("TabItemChart", resourceCulture);
            }
        }
        
        public static string TabItemCursorA {
            get {
                return ResourceManager.GetString("TabItemCursorA", resourceCulture);
            }
        }
        
        public static string TabItemCursorAB {
            get {
                return ResourceManager.GetString("TabItemCursorAB", resourceCulture);
            }
        }
        
        public static string TabItemEditMode {
            get {
                return ResourceManager.GetString("TabItemEditMode", resourceCulture);
            }
        }
        
        public static string TabItemNetMap {
            get {
                return ResourceManager.GetString("TabItemNetMap", resourceCulture);
            }
        }
        
        public static string TabItemOpDataAll {
            get {
                return ResourceManager.GetString("TabItemOpDataAll", resourceCulture);
            }
        }
        
        public static string TabItemOpDataSel {
            get {
                return ResourceManager.GetString("TabItemOpDataSel", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap warning {
            get {
                object obj = ResourceManager.GetObject("warning", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string WinSubTitleMain {
            get {
                return ResourceManager.GetString("WinSubTitleMain", resourceCulture);
            }
        }
        
        public static string WinTitleCustomerDataSelect {
            get {
                return ResourceManager.GetString("WinTitleCustomerDataSelect", resourceCulture);
            }
        }
        
        public static string WinTitleCustomerInfo {
            get {
                return ResourceManager.GetString("WinTitleCustomerInfo", resourceCulture);
            }
        }
        
        public static string WinTitleCustomerSelect {
            get {
                return ResourceManager.GetString("WinTitleCustomerSelect", resourceCulture);
            }
        }
        
        public static string WinTitleDataView {
            get {
                return ResourceManager.GetString("WinTitleDataView", resourceCulture);
            }
        }
        
        public static string WinTitleDiagHistory {
            get {
                return ResourceManager.GetString("WinTitleDiagHistory", resourceCulture);
            }
        }
        
        public static string WinTitleDiagRealtime {
            get {
                return ResourceManager.GetString("WinTitleDiagRealtime", resourceCulture);
            }
        }
        
        public static string WinTitleMain {
            get {
                return ResourceManager.GetString("WinTitleMain", resourceCulture);
            }
        }
        
        public static string WinTitleNetMapSelect {
            get {
                return ResourceManager.GetString("WinTitleNetMapSelect", resourceCulture);
            }
        }
        
        public static string WinTitleNetMapWindow {
            get {
                return ResourceManager.GetString("WinTitleNetMapWindow", resourceCulture);
            }
        }
        
        public static string WinTitleOptions {
            get {
                return ResourceManager.GetString("WinTitleOptions", resourceCulture);
            }
        }
        
        public static string WinTitleSamplingInfo {
            get {
                return ResourceManager.GetString("WinTitleSamplingInfo", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
