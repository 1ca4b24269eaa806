/*
 * Hosts a data view that runs either in ONLINE monitoring mode or OFFLINE analysis mode, sharing
 * one DataViewWindowViewModel taken from the DataContext. On load it hides the controls the other
 * mode does not use, hands the view model to the chart and grid controls, and checks that a label
 * definition can be loaded; if none can, it removes the stored sampling data and closes. A
 * background task closes the window after sixty idle minutes, and almost every user action
 * restarts vm.IdleTimer to postpone that. Tab buttons, function keys and tab selection all route
 * through TabMain_SelectionChanged. Window_Closing saves settings and stops sampling before the
 * window goes away.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dchecker.Models;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Dchecker.ViewModels;

namespace Dchecker.Views
{
    /// <summary>
    /// DataViewWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DataViewWindow : Window
    {
        /// <summary>
        /// Shared view model, read from DataContext in the constructor; every handler assumes it is
        /// not null.
        /// </summary>
        public DataViewWindowViewModel vm;
        /// <summary>
        /// Tab handled by the last completed TabMain_SelectionChanged, used to detect re-entry and
        /// to know which tab is being left.
        /// </summary>
        private TabItem selectingTabItem = null;
        /// <summary>
        /// Created in Window_Loaded and cancelled in Window_Closing so the idle-watch loop exits
        /// without closing the window a second time.
        /// </summary>
        private CancellationTokenSource autoReloadTaskTokenSource;
        /// <summary>
        /// When true, Window_Closing skips the guard that keeps the window open while recording or
        /// editing the map; nothing here sets it back to false.
        /// </summary>
        private bool forceTerminate = false;
        /// <summary>
        /// Only the most recent diagnosis window is tracked; ButtonDiag_Click closes an older one
        /// before replacing it.
        /// </summary>
        private DiagnosisWindow diagResultWin = null;    //< 診断結果画面

        public DataViewWindow()
        {
            InitializeComponent();
            vm = DataContext as DataViewWindowViewModel;
            // The lambda reads the vm field when ContentRendered fires, so Initialize runs after
            // the first render, which comes after Window_Loaded.
            ContentRendered += (sender, e) => vm.Initialize();
            Debug.Assert(vm != null);
        }

        /// <summary>
        /// ロード
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Appends the customer id so several data views can be told apart by title.
            Title += " (" + vm.WorkingCustId + ")";

            // ONLINE hides the cursor tabs and OFFLINE hides the live data tabs; the F3/F4 key
            // mapping in Window_PreviewKeyDown relies on this split.
            if (vm.ProcMode == DataViewWindowViewModel.PMode.OFFLINE)
            {
                // オフライン分析表示なら
                StackPanelElapsedTime.Visibility = Visibility.Hidden;    // [保存時間]非表示
                TabItemOpDataAll.Visibility = Visibility.Hidden;        // [運転データ画面/外気温]非表示
                TabItemOpDataSel.Visibility = Visibility.Hidden;        // [運転データ画面/選択温度]非表示
                ButtonRecSetting.Visibility = Visibility.Hidden;        // [保存設定]ボタン非表示
                ButtonRecStart.Visibility = Visibility.Hidden;          // [保存開始／停止]ボタン非表示
            }
            else
            {
                // オンライン分析表示なら
                StackPanelCursorTimeA.Visibility = Visibility.Hidden;    // [カーソル時刻]非表示
                StackPanelCursorTimeB.Visibility = Visibility.Hidden;    // [カーソル時刻]非表示
                TabItemCursorA.Visibility = Visibility.Hidden;           // [カーソル画面]非表示
                TabItemCursorAB.Visibility = Visibility.Hidden;          // [範囲画面]非表示
            }

            // The chart gets the view model in both modes; the grids below are wired only for the
            // tabs that stay visible.
            Chart.SetParentViewModel(vm);

            // 画面の初期化状態描画
            if (vm.ProcMode == DataViewWindowViewModel.PMode.OFFLINE)
            {
                // オフライン分析表示なら
                GridCursorA.SetParentViewModel(vm, GridSingleViewUserControl.VMode.SHOW_ALL);
                GridCursorAB.SetParentViewModel(vm);
                GridIndoorUnitA.SetParentViewModel(vm);
                GridBoostUnitA.SetParentViewModel(vm);
                StackPanelElapsedTime.Visibility = Visibility.Hidden;    // [保存時間]非表示
            }
            else
            {
                // オンライン分析表示なら
                GridOpDataAll.SetParentViewModel(vm, GridSingleViewUserControl.VMode.SHOW_ALL);
                GridOpDataSel.SetParentViewModel(vm, GridSingleViewUserControl.VMode.SHOW_SELECTED);
                GridIndoorUnitAll.SetParentViewModel(vm);
                GridBoostUnitAll.SetParentViewModel(vm);
            }
            // The edit-mode grid is shared by both modes, so it is wired outside the mode branch.
            GridEditMode.SetParentViewModel(vm, GridSingleViewUserControl.VMode.EDIT_MODE);

            // These column names are hidden only on the SHOW_ALL grid of the current mode.
            string[] hideColumns = new string[] { "Selected", "ShowChart", "YAxis", "DataKind" };
            if (vm.ProcMode == DataViewWindowViewModel.PMode.OFFLINE)
            {
                GridCursorA.SetColumnsHide(hideColumns);
            }
            else
            {
                GridOpDataAll.SetColumnsHide(hideColumns);
            }
            // Works on a clone of the system settings so the conversion model cannot alter the
            // shared instance.
            SystemSettings syss = FileIO.GetInstance().SysSettings.Clone();
            CustomerInfo custInfo = FileIO.GetInstance().ReadCustomerInfo(vm.WorkingCustId);
            SamplingInfo sampInfo = FileIO.GetInstance().ReadSampInfo(custInfo, vm.WorkingMapKey);
            // If no stored sampling info exists for the map key, a new one built from the key is
            // used so the label definition name can still be resolved.
            if (sampInfo == null)
            {
                sampInfo = new SamplingInfo(vm.WorkingMapKey);
            }
            string sampFolder = FileIO.GetInstance().GetSampInfoFolder(sampInfo);
            string ldPath = sampFolder + "\\" + sampInfo.LabelDefineName;
            // A throwaway conversion model is built only to test whether the label definition
            // loads.
            DataConvModel convMd = new DataConvModel(sampInfo, syss);
            // Tries the file in the sampling folder first and then the bare name; loading fails
            // only when both attempts return null.
            bool hasErr = convMd.LoadLabelDefine(ldPath, syss.LocaleString) == null &&
                          convMd.LoadLabelDefine(sampInfo.LabelDefineName, syss.LocaleString) == null;
            if (hasErr)
            {
                // とりあえず，回避
                MessageBoxEx mbox = new MessageBoxEx();
                // The dialog blocks until dismissed, and then the sampling data for this customer
                // is removed before the window closes.
                mbox.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg028);
                mbox.Owner = Window.GetWindow(this);
                mbox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mbox.Button = MessageBoxButton.OK;
                mbox.Image = MessageBoxImage.Exclamation;
                mbox.Result = MessageBoxResult.OK;
                mbox.ShowDialog();
                // 保存データが壊れているので，強制的に削除
                FileIO.GetInstance().RemoveSamplingData(vm.WorkingCustId);
                // Close here runs Window_Closing; the idle-watch task is never started on this
                // path, so its token source is still null there.
                Close();
                return;
            }

            // １時間以上無操作の場合，データビューを閉じ，StartMonitoringWindowに戻る
            autoReloadTaskTokenSource = new CancellationTokenSource();
            // The token is passed to StartNew, so a cancellation before the task starts means it
            // never runs.
            Task.Factory.StartNew(() => { autoReloadTask(); }, autoReloadTaskTokenSource.Token);
        }

        /// <summary>
        /// 操作を１時間行わなかったら，画面を閉じる
        /// </summary>
        private void autoReloadTask()
        {
            // Idle limit in minutes, compared against vm.IdleTimer.
            int downTime = 60;
            while (true)
            {
                // Only ONLINE mode times out; in OFFLINE mode the loop ends only through
                // cancellation.
                if (vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
                {
                    // The comparison is strict, so at exactly 60.0 idle minutes the loop keeps
                    // waiting, and at 60.5 minutes it breaks on the next pass.
                    if (vm.IdleTimer.Elapsed.TotalMinutes > downTime)
                    {
                        break;
                    }
                }
                if (autoReloadTaskTokenSource.Token.IsCancellationRequested)
                {
                    break;
                }
                Thread.Sleep(980); // 上記のダウンタイム判定時刻を作るために少しずつ短いタイムアウト値としている。
            }
            // Cancellation means Window_Closing has already run, so closing again is skipped;
            // otherwise the idle timeout was reached.
            if (!autoReloadTaskTokenSource.Token.IsCancellationRequested)
            {
                // Set before Close so Window_Closing does not cancel the close because recording
                // or map editing is in progress.
                forceTerminate = true;
                // Runs on a pool thread, so Close is marshalled to the UI thread; Invoke blocks
                // until the close has run at ApplicationIdle priority.
                Dispatcher.Invoke(new Action(() => { Close(); }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// アンロード
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the hosted controls; each is checked for null before Dispose is called.
            if (NetMap != null) NetMap.Dispose();
            if (Chart != null) Chart.Dispose();
            if (GridCursorA != null) GridCursorA.Dispose();
            if (GridCursorAB != null) GridCursorAB.Dispose();
            if (GridOpDataAll != null) GridOpDataAll.Dispose();
            if (GridOpDataSel != null) GridOpDataSel.Dispose();
            if (GridEditMode != null) GridEditMode.Dispose();
            if (GridIndoorUnitA != null) GridIndoorUnitA.Dispose();
            if (GridBoostUnitA != null) GridBoostUnitA.Dispose();
            if (GridIndoorUnitAll != null) GridIndoorUnitAll.Dispose();
            if (GridBoostUnitAll != null) GridBoostUnitAll.Dispose();
        }

        /// <summary>
        /// このウィンドウが閉じられる直前の時に発生するイベント
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Without a view model or sampling info nothing below runs: settings are not saved,
            // tasks are not cancelled, and the close goes ahead.
            if (vm == null || vm.WorkingSampInfo == null)
            {
                return;
            }

            // 強制終了判定
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Holding Ctrl and Shift together while closing forces the close even during
                // recording or map editing.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    forceTerminate = true;
                }
            }

            if (!forceTerminate)
            {
                // 計測中・マップ編集中は終了しない
                if (vm.Recording || vm.NetMapEditting)
                {
                    // Cancelling here keeps the window open, so the timeout task keeps running and
                    // the steps below are not taken.
                    e.Cancel = true;
                    return;
                }
            }

            // 診断結果画面を閉じる
            if (diagResultWin != null)
            {
                // ForceClose is set before Close so the diagnosis window accepts the close instead
                // of refusing it.
                diagResultWin.ForceClose = true;
                diagResultWin.Close();
            }


            // グラフ描画設定保存
            vm.SaveGraphSetting(true, true);

            // ラベル定義を更新
            vm.UpdateLabelDefine(true);

            // ラベル定義保存
            vm.SaveLabelDefine();

            // ウインドウ状態(大きさ)を親ウインドウに渡す
            this.Owner.WindowState = this.WindowState;

            // ウィンドウを閉じられる直前

            if (autoReloadTaskTokenSource != null)
            {
                // The idle-watch loop sees this within about one second and exits without calling
                // Close.
                autoReloadTaskTokenSource.Cancel();
            }
            if (vm.MonitorTaskTokenSource != null)
            {
                // Stops the view model's monitoring task.
                vm.MonitorTaskTokenSource.Cancel();
            }

            // 保存計測中なら1周期が終わるまで閉じられない
            if (vm.Recording)
            {
                // While a recording cycle is running, this window's tasks are cancelled above, but
                // sampling is not stopped and the logger keeps its session: the caller reopens the
                // data view while DataProcModel still reports Logging.
                if (vm.WorkingSampInfo.LogCounter > 0 && vm.WorkingSampInfo.LoggingDone == false)
                {
                    // Returning here skips StopSampling and SaveSamplingInfo, but e.Cancel stays
                    // false, so the window still closes.
                    return;
                }
            }

            // 計測モニターを進行中であれば、中断を指示する
            // また、データ取得が中断される旨を送信する。
            vm.StopSampling();
            // The edited interval and period are copied into the sampling info so that
            // SaveSamplingInfo stores them.
            vm.WorkingSampInfo.LogInterval = vm.LogInterval;
            vm.WorkingSampInfo.LogPeriod = vm.LogPeriod;
            // サンプリング設定を保存する
            vm.SaveSamplingInfo();
        }

        /// <summary>
        /// 閉じるボタン押下
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Goes through Window_Closing, which can cancel the close.
            Close();
        }

        #region ButtonsForTabs

        /// <summary>
        /// Each tab button below first selects its tab; that raises TabMain_SelectionChanged, which
        /// calls the same handler again, and the inequality check stops that inner call from
        /// recursing further.
        /// </summary>
        private void ButtonMapView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemNetMap)
            {
                TabMain.SelectedItem = TabItemNetMap;
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonChartView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemChart)
            {
                TabMain.SelectedItem = TabItemChart;
            }
            // Marks the chart as shown; F11 diagnosis is allowed only while this is true, and
            // every tab change clears it first.
            vm.IsChartDisp = true;
            // The chart tab sets 1 and every grid tab sets 3.
            vm.MaxGrids = 1;
            // The chart is redrawn only when a flag, set for example after leaving the edit tab,
            // asks for it; the handler is called directly with the property name it reacts to.
            if (vm.NeedChartRefresh)
            {
                Chart.DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonCursorADataView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemCursorA)
            {
                TabMain.SelectedItem = TabItemCursorA;
            }
            vm.MaxGrids = 3;
            // As with the chart, the grid is refreshed only when NeedGridRefresh is set.
            if (vm.NeedGridRefresh)
            {
                GridCursorA.DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonCursorABDataView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemCursorAB)
            {
                TabMain.SelectedItem = TabItemCursorAB;
            }
            vm.MaxGrids = 3;
            // Unlike the other grid tabs, the range grid is refreshed every time, with no flag
            // check.
            GridCursorAB.DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonAllDataView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemOpDataAll)
            {
                TabMain.SelectedItem = TabItemOpDataAll;
            }
            vm.MaxGrids = 3;
            if (vm.NeedGridRefresh)
            {
                GridOpDataAll.DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonSelectedDataView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemOpDataSel)
            {
                TabMain.SelectedItem = TabItemOpDataSel;
            }
            vm.MaxGrids = 3;
            if (vm.NeedGridRefresh)
            {
                GridOpDataSel.DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        private void ButtonEditLabelView_Click(object sender, RoutedEventArgs e)
        {
            if (TabMain.SelectedItem != TabItemEditMode)
            {
                TabMain.SelectedItem = TabItemEditMode;
            }
            vm.MaxGrids = 3;

            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        #endregion

        #region ButtonsForCRUD

        /// <summary>
        /// 保存設定ボタン押下
        /// </summary>
        private void ButtonRecSetting_Click(object sender, RoutedEventArgs e)
        {
            // 保存設定ウィンドウ
            OptionsWindow optionsWin = new OptionsWindow();
            // Sampling mode makes the options dialog show the recording settings.
            OptionsWindowViewModel optionsVm = (OptionsWindowViewModel)optionsWin.DataContext;
            optionsVm.IsSamplingMode = true;

            // Current vm values are pushed into the sampling info first so the dialog opens with
            // them.
            vm.WorkingSampInfo.LogInterval = vm.LogInterval;
            vm.WorkingSampInfo.LogPeriod = vm.LogPeriod;
            // The dialog edits a clone, so Cancel leaves the working sampling info unchanged.
            optionsVm.WorkingSampInfo = vm.WorkingSampInfo.Clone();
            optionsWin.Owner = Window.GetWindow(this);
            optionsWin.ShowDialog();
            // 保存設定完了
            if (optionsVm.ProcResult == OptionsWindowViewModel.Result.OK)
            {
                // On OK only the interval and period are copied back into the vm; the period is
                // cast to int.
                vm.LogInterval = optionsVm.WorkingSampInfo.LogInterval;
                vm.LogPeriod = (int)optionsVm.WorkingSampInfo.LogPeriod;
            }

            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        /// <summary>
        /// マップ編集ボタン押下
        /// </summary>
        private void ButtonInput_Click(object sender, RoutedEventArgs e)
        {
            // The hidden editor opens only with left Shift, left Ctrl and D held together; the
            // right-side modifier keys do not count here.
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
            {
                // ラベル定義編集画面(隠し機能)
                LabelDefineEditWindow ldeWin = new LabelDefineEditWindow();
                LabelDefineEditWindowViewModel ldeVm = (LabelDefineEditWindowViewModel)ldeWin.DataContext;
                ldeVm.WorkingProtocol = vm.WorkingSampInfo.Protocol;
                ldeVm.WorkingRegion = FileIO.GetInstance().SysSettings.LocaleString;
                ldeVm.WorkingLabelDefineName = vm.WorkingSampInfo.LabelDefineName;
                // The editor file path is the sampling folder plus the label definition name with
                // ".ldd" added.
                ldeVm.WorkingFilePath = FileIO.GetInstance().GetSampInfoFolder(vm.WorkingSampInfo) + "\\" + ldeVm.WorkingLabelDefineName + ".ldd";
                ldeWin.Owner = Window.GetWindow(this);
                ldeWin.WindowState = this.WindowState;
                // Opened non-modally; the return skips the idle-timer restart.
                ldeWin.Show();
                return;
            }
            else
            {
                // マップタブの入力モードボタン処理
                vm.NetMapEditting = !vm.NetMapEditting;
                if (vm.NetMapEditting)
                {
                    // 編集ボタンの文言変更
                    ((TextBlock)ButtonInput.Content).Text = Dchecker.Properties.Resources.BtnNMVInputEnd;
                }
                else
                {
                    ((TextBlock)ButtonInput.Content).Text = Dchecker.Properties.Resources.BtnNMVInput;
                    // 編集された文字列をメモリに登録
                    vm.WorkingSampInfo = NetMap.UpdateSamplingInfo(vm.WorkingSampInfo);
                }
                // The map control is switched to match the new state in both branches.
                NetMap.SetInputMode(vm.NetMapEditting);
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        /// <summary>
        /// リストア
        /// </summary>
        private void ButtonRestore_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxEx messagebox = new MessageBoxEx();
            messagebox.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg024);
            messagebox.Owner = Window.GetWindow(this);
            messagebox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            messagebox.Button = MessageBoxButton.OKCancel;
            messagebox.Image = MessageBoxImage.Asterisk;
            messagebox.Result = MessageBoxResult.OK;
            // RestoreAllLabelName runs only when the dialog reports OK.
            messagebox.ShowDialog();
            if (messagebox.Result == MessageBoxResult.OK)
            {
                vm.RestoreAllLabelName();
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        /// <summary>
        /// 保存開始／停止ボタン押下
        /// </summary>
        private void ButtonRecStart_Click(object sender, RoutedEventArgs e)
        {
            // One button both starts and stops logging, and which one happens depends on
            // vm.Recording.
            if (!vm.Recording)
            {
                MessageBoxEx messagebox = new MessageBoxEx();
                string message = Dchecker.Properties.Resources.DlgMsg009;
                message += "\n ";
                message += Dchecker.Properties.Resources.LblSampRate + " : " + vm.LogInterval.ToString() + " " + Dchecker.Properties.Resources.LblOptSS;
                // A period of 0 means logging runs until it is stopped by hand.
                if (vm.LogPeriod == 0)
                {
                    message += "\n " + Dchecker.Properties.Resources.LblManuStop;
                }
                else
                {
                    message += "\n " + Dchecker.Properties.Resources.LblSampTime + " :";
                    // The period is in seconds; for example, 90061 s gives 1 day, 1 hour and 1
                    // minute, and the leftover 1 second is not shown.
                    message += " " + new TimeSpan(0, 0, vm.LogPeriod).Days.ToString() + " " + Dchecker.Properties.Resources.LblOptDD;
                    message += " " + new TimeSpan(0, 0, vm.LogPeriod).Hours.ToString() + " " + Dchecker.Properties.Resources.LblOptHH;
                    message += " " + new TimeSpan(0, 0, vm.LogPeriod).Minutes.ToString() + " " + Dchecker.Properties.Resources.LblOptMM;
                }

                messagebox.TextBlock.Inlines.Add(message);
                messagebox.Owner        = this;
                messagebox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                messagebox.Button       = MessageBoxButton.OKCancel;
                messagebox.Image        = MessageBoxImage.Question;
                // The preset result is No, so logging starts only after an explicit OK.
                messagebox.Result       = MessageBoxResult.No;
                messagebox.ShowDialog();
                if (messagebox.Result == MessageBoxResult.OK)
                {
                    // 保存計測開始
                    vm.StartLogging();
                }
            }
            else
            {
                MessageBoxEx dg = new MessageBoxEx();
                dg.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg010);
                dg.Owner   = this;
                dg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dg.Button  = MessageBoxButton.OKCancel;
                dg.Image   = MessageBoxImage.Question;
                dg.Result  = MessageBoxResult.No;
                dg.ShowDialog();
                // Logging stops only after the user confirms with OK.
                if (dg.Result == MessageBoxResult.OK)
                {
                    // 定期保存中断
                    vm.StopLogging();
                }
            }
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        /// <summary>
        /// 印刷ボタン押下
        /// </summary>
        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            // Passes this window as both arguments of PrintScreen.
            MainWindow.PrintScreen(this, this);
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        #endregion

        #region ButtonsForDiag

        /// <summary>
        /// 診断ボタン押下
        /// </summary>
        private void ButtonDiag_Click(object sender, RoutedEventArgs e)
        {
            // ONLINE mode has no cursor to pick a time from, so the user is told and can back out
            // with Cancel.
            if (vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
            {
                // オンラインモニターでの診断はカーソル指定できないので、カーソルの時刻がないことを説明する。
                MessageBoxEx messagebox = new MessageBoxEx();
                messagebox.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg030);
                messagebox.Owner = Window.GetWindow(this);
                messagebox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                messagebox.Button = MessageBoxButton.OKCancel;
                messagebox.Image = MessageBoxImage.Asterisk;
                messagebox.Result = MessageBoxResult.OK;
                messagebox.ShowDialog();
                if (messagebox.Result != MessageBoxResult.OK)
                {
                    return;
                }
            }
            // カーソルIDのリセット
            vm.CursorTimeCString = String.Empty;
            // 診断結果ウィンドウ: Window_Closing closes only the one held here, so an earlier
            // one is closed before it is replaced.
            if (diagResultWin != null)
            {
                diagResultWin.ForceClose = true;
                diagResultWin.Close();
            }
            diagResultWin = new DiagnosisWindow();
            (diagResultWin.DataContext as DiagnosisWindowViewModel).ParentViewModel = vm;
            // With no owner, the diagnosis window is not closed by WPF along with this one;
            // ParentWindow holds the link, and Window_Closing closes it explicitly.
            diagResultWin.Owner = null;
            diagResultWin.ParentWindow = this;
            diagResultWin.Show();
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        #endregion

        /// <summary>
        /// Central tab switch logic: the tab buttons and function keys end up here whenever the
        /// selection actually changes.
        /// </summary>
        private void TabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores calls whose sender is not TabMain or that have nothing selected.
            if (!(sender is TabControl)) return;
            TabControl tabControl = sender as TabControl;
            if (tabControl != TabMain) return;
            if (tabControl.SelectedItem == null) return;

            // Leaving the map tab while editing puts the selection back to the map; setting the
            // same item again changes nothing, and the handler stops here.
            if (selectingTabItem == TabItemNetMap && vm.NetMapEditting)
            {
                TabMain.SelectedItem = selectingTabItem; // マップ編集中はタブ切り替え不可
                return;
            }

            TabItem selectedTab = tabControl.SelectedItem as TabItem;
            // Stops the nested call made when a tab button handler itself sets SelectedItem.
            if (selectingTabItem == selectedTab)
            {
                return; // 既に切り替わっている
            }
            // Cleared before dispatch; ButtonChartView_Click sets it again when the chart tab is
            // chosen.
            vm.IsChartDisp = false;

            // グラフ表示なら
            if (selectedTab == TabItemChart)
            {
                // マウスカーソルを砂時計表示に
                Mouse.OverrideCursor = Cursors.Wait;
            }
            if (Chart != null)
            {
                // Charts are rebuilt on every tab change, with the flag telling whether the map
                // tab is the target.
                Chart.ReInstanceCharts(selectedTab == TabItemNetMap);
            }
            // When UpdateLabelDefine(false) returns false, a full blocking collection of all
            // generations is forced.
            if (vm.UpdateLabelDefine(false) == false)
            { 
                //ガベージコレクタ呼び出し
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }

            // 「表編集あり」且つ「以前が表編集」以外のタブに切り替わっていた場合は、
            // 表編集の結果をグラフと data grid ビューに反映した状態+表編集=なしにする。
            if (selectingTabItem == TabItemEditMode)
            {
                // 表編集あり状態から、他の画面に移る時は表更新も実施する
                vm.NeedChartRefresh = true;     //SamplingInfoのこの回の表示結果を反映。
                vm.NeedGridRefresh = true;      //SamplingInfoのこの回の表示結果を反映。
            }

            if (selectedTab == TabItemNetMap)
            {
                // Index values: map 0, chart 1, cursor and live-data grids 2, edit 3, and the
                // range tab -1.
                vm.SelectedTabIndex = 0;
            }
            else if (selectedTab == TabItemChart)
            {
                vm.SelectedTabIndex = 1;
                // The button handler is called for its refresh and MaxGrids side effects; the tab
                // is already selected, so it does not select it again.
                ButtonChartView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            else if (selectedTab == TabItemCursorA)
            {
                vm.SelectedTabIndex = 2;
                ButtonCursorADataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            else if (selectedTab == TabItemCursorAB)
            {
                vm.SelectedTabIndex = -1;
                ButtonCursorABDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            else if (selectedTab == TabItemOpDataAll)
            {
                vm.SelectedTabIndex = 2;
                ButtonAllDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            else if (selectedTab == TabItemOpDataSel)
            {
                vm.SelectedTabIndex = 2;
                ButtonSelectedDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            else if (selectedTab == TabItemEditMode)
            {
                // 色選択の更新
                vm.SetupUsedColorTable(true);
                vm.SelectedTabIndex = 3;
                ButtonEditLabelView_Click(this, new RoutedEventArgs(Button.ClickEvent));
            }
            // 状態のコピー
            if (selectedTab == TabItemNetMap)
            {
                vm.IsMapMode = true;
            }
            else
            {
                vm.IsDataMode = true;
            }

            if (selectedTab == TabItemEditMode)
            {
                vm.LabelEditting = true;

                // Grid data is rebuilt for label editing when the edit tab is entered.
                vm.BuildGridData(true);
            }
            else
            {
                vm.LabelEditting = false;
            }

            // 履歴更新
            selectingTabItem = selectedTab;
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }

        /// <summary>
        /// Maps function and paging keys to the same handlers as the buttons; e.Handled is never
        /// set, so the keys keep routing after this.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ファンクションキー
            switch (e.Key)
            {
                case Key.F1:
                    ButtonMapView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F2:
                    ButtonChartView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    break;
                // F3 and F4 choose the tab that exists in the current mode, because Window_Loaded
                // hides the other mode's tabs.
                case Key.F3:
                    if (vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
                    {
                        ButtonAllDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    }
                    else
                    {
                        ButtonCursorADataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F4:
                    if (vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
                    {
                        ButtonSelectedDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    }
                    else
                    {
                        ButtonCursorABDataView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F5:
                    ButtonEditLabelView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F6:
                    // When not editing labels, F6 shows the map and toggles map editing; when
                    // editing labels, it runs Restore instead.
                    if (vm.NotLabelEditting && ButtonInput.IsEnabled)
                    {
                        ButtonMapView_Click(this, new RoutedEventArgs(Button.ClickEvent));
                        // RaiseEvent with ClickEvent runs the button's Click handlers.
                        ButtonInput.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if (vm.LabelEditting && ButtonRestore.IsEnabled)
                    {
                        ButtonRestore.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F7:
                    // Recording keys work only ONLINE, where these buttons are visible.
                    if (ButtonRecSetting.IsEnabled && vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
                    {
                        ButtonRecSetting.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F8:
                    if (ButtonRecStart.IsEnabled && vm.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
                    {
                        ButtonRecStart.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F9:
                    if (ButtonPrint.IsEnabled)
                    {
                        ButtonPrint.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                // F10は使用不可
                case Key.F11:
                    // Diagnosis by key is allowed only while the chart is shown.
                    if (vm.IsChartDisp)
                    {
                        ButtonDiag_Click(this, new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;

                case Key.PageDown:  // 上向きグレイ矢印
                    // A throwaway Button carries the name that the chart's scroll handler receives
                    // as its sender; PageDown uses the left name and PageUp the right one.
                    Button leftScrollButton = new Button();
                    leftScrollButton.Name = "LeftScrollButton";
                    if (Chart != null)
                    {
                        Chart.Button_MouseScrollButtonDown(leftScrollButton, new RoutedEventArgs());
                    }
                    break;
                case Key.PageUp:    // 下向きグレイ矢印
                    Button rightScrollButton = new Button();
                    rightScrollButton.Name = "RightScrollButton";
                    if (Chart != null)
                    {
                        Chart.Button_MouseScrollButtonDown(rightScrollButton, new RoutedEventArgs());
                    }
                    break;
                case Key.Escape:
                    if (ButtonCancel.IsEnabled)
                    {
                        // Escape closes the window through the Cancel button, which goes through
                        // Window_Closing.
                        ButtonCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                default:
                    break;
            }
        }        

        /// <summary>
        /// サイズ変更開始イベント
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // DataViewWindowのタイマー時間をリセット
            vm.IdleTimer.Restart();
        }
    }
}
