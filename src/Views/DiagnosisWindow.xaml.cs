/*
 * Runs diagnosis sessions and shows their results in thirteen result grids, keeping the buttons in
 * step with each session. Start disables the controls, clears old results and starts DiagProc on a
 * task, plus DispProc in offline mode. Online, DiagProc repeats realtime diagnosis at each
 * interval; offline, it runs one history diagnosis and then stops itself. Both workers watch the
 * view model's cancel flag and ForceClose. Display work goes through Dispatcher.Invoke to
 * ShowResults, which fills the grids under LockObj, and StopDiagnosis sets the flag and restores
 * the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Dchecker.Models.DiagProcModel;
using Dchecker.ViewModels;
using System.Threading.Tasks;

namespace Dchecker.Views
{
	/// <summary>
	/// DiagnosisWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class DiagnosisWindow : Window
	{
		/// <summary>
		/// Taken from the XAML DataContext in the constructor; every handler assumes it is a
		/// DiagnosisWindowViewModel.
		/// </summary>
		private DiagnosisWindowViewModel vm;
		/// <summary>
		/// Both worker loops and Window_Closing check this flag; setting it ends a run and allows
		/// the window to close mid-run.
		/// </summary>
		public bool ForceClose;
		private DataViewWindow parentWindow;
		/// <summary>
		/// Kept so that ButtonDiagStart_Click can refuse to start while the previous worker is
		/// still running.
		/// </summary>
		private Task diagTask;
		/// <summary>
		/// Must be set before the window loads, because Window_Loaded calls ButtonDiagClear_Click,
		/// which uses parentWindow.vm. It is also forwarded to the view model once that exists.
		/// </summary>
		public DataViewWindow ParentWindow { set { parentWindow = value; if (vm != null) vm.ParentWindow = value; } }

	    /// <summary>
		/// 診断動作中チェック
		/// </summary>
		/// <returns>true:診断動作中、false:動作停止中</returns>
		public bool IsProcessing()
		{
			// Start disables the close button and StopDiagnosis enables it again, so its state
			// works as the running flag.
			return !ButtonDiagClose.IsEnabled;
		}

		#region Privete method

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DiagnosisWindow()
		{
			InitializeComponent();
			vm = this.DataContext as DiagnosisWindowViewModel;
			// Initialize is put off until the window content has rendered for the first time.
			ContentRendered += (sender, e) => vm.Initialize();
		}

		/// <summary>
		/// (イベント)画面初期化
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Window_Closing sets this back to true.
			vm.ParentViewModel.IsNotDiagDisp = false;
			// The mode is known only here, once the opener has set ParentViewModel.
			if (vm.IsOnlineMode)
				Title = Properties.Resources.WinTitleDiagRealtime;
			else
				Title = Properties.Resources.WinTitleDiagHistory;
			Title += " (" + vm.ParentViewModel.WorkingCustId + ")";
			
			// 診断結果の表示コントロールを初期化する
			DiagResult_11.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString1);
			DiagResult_12.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString2);
			DiagResult_13.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString3);
		
			DiagResult_21.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString1);
			DiagResult_22.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString4);
			DiagResult_23.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString5);
			DiagResult_24.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString6);

			DiagResult_31.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString1);
			DiagResult_32.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString4);
			DiagResult_33.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString5);
			DiagResult_34.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString6);
			DiagResult_35.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString2);

			DiagResult_41.SetupDiagResultUserControl(vm, Properties.Resources.LblDiagOptString1);

			// Index 0 selects the first interval choice, which the Start handler parses as the
			// online period in seconds.
			ComboBoxInterval.SelectedIndex = 0;
			LabelDiagStatus.Visibility = Visibility.Hidden;
			// Clearing here also collapses every grid, because ShowTable(null) leaves them empty.
			ButtonDiagClear_Click(sender, e);
		}

		/// <summary>
		/// (イベント)すべて選択ボタン押下
		/// </summary>
		private void ButtonSelectRangeAll_Click(object sender, RoutedEventArgs e)
		{
			// Selecting the first start entry and the last end entry covers the whole range.
			DiagStartTimeList.SelectedIndex = 0;
			DiagEndTimeList.SelectedIndex = DiagEndTimeList.Items.Count - 1;

			// アイドルタイマをリスタート
			parentWindow.vm.IdleTimer.Restart();
		}

		/// <summary>
		/// (イベント)診断開始ボタン押下
		/// </summary>
		private void ButtonDiagStart_Click(object sender, RoutedEventArgs e)
		{
			// A stopped run's worker may still be inside its diagnosis call; a new run starts only
			// once it has ended, since both would share the cancel flag and the results.
			if (diagTask != null && !diagTask.IsCompleted) return;
			ButtonDiagClear_Click(sender, e);
			DiagStartTimeList.IsEnabled = false; // 開始日時リスト
			DiagEndTimeList.IsEnabled = false; // 終了日時リスト
			ButtonSelectRangeAll.IsEnabled = false; // すべて選択ボタン
			ButtonDiagStart.IsEnabled = false; // 診断開始ボタン
			ButtonDiagClear.IsEnabled = false; // 表示クリアボタン
			ButtonDiagStop.IsEnabled = true; // 診断中断ボタン
			ButtonDiagClose.IsEnabled = false; // 閉じるボタン
			LabelDiagStatus.Visibility = Visibility.Visible;

			// The flag is reset before the tasks start; if it were still true from the last stop,
			// both loops would exit at once.
			vm.DiagProcessCancelRequest = false;
			vm.ClearResultData();

			if (vm.IsOnlineMode)
				ComboBoxInterval.IsEnabled = false;

			int intInterval;
			// A value that fails to parse leaves intInterval at 0, so the online loop then
			// diagnoses on every 100 ms poll.
			Int32.TryParse((string)ComboBoxInterval.SelectedValue, out intInterval);
			diagTask = new Task(DiagProc, intInterval);
			diagTask.Start();

			if (vm.IsOfflineMode)
			{
				// While the single history diagnosis is still filling results, this task redraws
				// the grids every 3 seconds.
				var dispTask = new Task(DispProc, 3);
				dispTask.Start();
			}
			
			// アイドルタイマをリスタート
			parentWindow.vm.IdleTimer.Restart();
		}

		/// <summary>
		/// (イベント)診断中止ボタン押下
		/// </summary>
		private void ButtonDiagStop_Click(object sender, RoutedEventArgs e)
		{
			// 診断停止処理
			StopDiagnosis();

			// アイドルタイマをリスタート
			parentWindow.vm.IdleTimer.Restart();
		}

		/// <summary>
		/// (イベント)表示クリアボタン押下
		/// </summary>
		private void ButtonDiagClear_Click(object sender, RoutedEventArgs e)
		{
			vm.ClearResultData();

			 // Uses the same lock as ShowResults, so clearing and redrawing never overlap.
			 lock (vm.LockObj)
			{
				// 診断結果の表示コントロールをクリアする
				DiagResult_11.ShowTable(null);
				DiagResult_12.ShowTable(null);
				DiagResult_13.ShowTable(null);

				DiagResult_21.ShowTable(null);
				DiagResult_22.ShowTable(null);
				DiagResult_23.ShowTable(null);
				DiagResult_24.ShowTable(null);

				DiagResult_31.ShowTable(null);
				DiagResult_32.ShowTable(null);
				DiagResult_33.ShowTable(null);
				DiagResult_34.ShowTable(null);
				DiagResult_35.ShowTable(null);

				DiagResult_41.ShowTable(null);
			}

			 // アイドルタイマをリスタート
			 parentWindow.vm.IdleTimer.Restart();
		}

		/// <summary>
		/// (イベント)閉じるボタン押下
		/// </summary>
		private void ButtonDiagClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// 診断処理を行うメソッドです。
		/// </summary>
		/// <param name="interval">データ表示間隔(秒)</param>
		private void DiagProc(object interval)
		{
			// Dispatcher.Invoke runs these actions on the UI thread and blocks this worker until
			// they finish.
			var showResultsAction = new Action(ShowResults);
			var stopDiagnosisAction = new Action(StopDiagnosis);
            // Starting at MinValue makes the first online pass diagnose at once.
            var nextTime = DateTime.MinValue;
			var chkInterval = (int)interval;

			while (!vm.DiagProcessCancelRequest && !ForceClose)
			{
				if (vm.IsOnlineMode)
				{
					// (Online)
                    var now = DateTime.Now;
                    // nextTime is set from the start of each diagnosis. With an interval of 5, a
                    // run at t=0 sets nextTime to 5, and the next run comes at the first 100 ms
                    // poll after t=5. A diagnosis longer than the interval is followed by the next
                    // one straight away.
                    if (now.CompareTo(nextTime) > 0)
                    {
                        // 指定時間を経過した場合、
                        nextTime = now.AddSeconds(chkInterval);
                        // ステージ1～ステージ4を順に診断する
                        vm.DiagnosisRealtimeData();
                        // 画面更新
				        Dispatcher.Invoke(showResultsAction);
                    }
                    System.Threading.Thread.Sleep(100);
                }
				else
				{
					// (Offline)
					vm.DiagnosisHistoryData();
	   				// 画面更新
					Dispatcher.Invoke(showResultsAction);
					// スレッドを終了させる
					Dispatcher.Invoke(stopDiagnosisAction);

					// By now StopDiagnosis has set the cancel flag, so the offline branch runs
					// only once per start.
					System.Threading.Thread.Sleep(10);
				}
			}
		}

		/// <summary>
		/// 診断表示処理を行うメソッドです。
		/// </summary>
		/// <param name="interval">データ表示間隔(秒)</param>
		private void DispProc(object interval)
		{
			// 発電所と発電機が異なるだけで、同じ時刻になった場合、
			// キャンセルが効かずに表示が止まらなくなることを防ぐ対応
			// (表示動作時に同じ時刻かどうか比較するが、このチェックは一回だけ実施する)
			var waitStopChecked = vm.ChkBoxWaitStop_Checked;

			var showResultsAction = new Action(ShowResults);
			var nextTime = DateTime.Now;
			var chkInterval = (int)interval;

			while (!vm.DiagProcessCancelRequest && !ForceClose)
			{
				if (vm.IsOnlineMode)
				{
					// (Online)
					System.Threading.Thread.Sleep(100);
				}
				else
				{
					// (Offline)
					var now = DateTime.Now;
					if (now.CompareTo(nextTime) > 0)
					{
						// 指定時間を経過した場合、
						// 画面更新
						Dispatcher.Invoke(showResultsAction);
						// nextTime moves on from its old value, not from now, so redraws keep a
						// fixed 3 s schedule. For example, if a redraw due at 6 returns at t=10,
						// nextTime becomes 9, and the next poll redraws again at once to catch up.
						nextTime = nextTime.AddSeconds(chkInterval);
					}
					System.Threading.Thread.Sleep(100);
				}
			}

			// 何も診断結果がない場合アラート表示する
			if (vm.IsOfflineMode && vm.DiagResultCount() == 0)
			{
				// The dialog runs on the UI thread and Invoke blocks until the user closes it, so
				// the restore below waits for that.
				Dispatcher.Invoke(new Action(() =>
				{
					var uiMessageBox = new MessageBoxEx();
					uiMessageBox.TextBlock.Inlines.Add(Properties.Resources.DlgMsg029);
					uiMessageBox.Owner = Window.GetWindow(this);
					uiMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					uiMessageBox.Button = MessageBoxButton.OK;
					uiMessageBox.Image = MessageBoxImage.Warning;
					uiMessageBox.Result = MessageBoxResult.OK;
					uiMessageBox.ShowDialog();
				}));
			}

			vm.ChkBoxWaitStop_Checked = waitStopChecked;
	    }

		/// <summary>
		/// 診断結果表示処理
		/// </summary>
		private void ShowResults()
		{
			// 排他制御
			lock (vm.LockObj)
			{
				// 診断結果を表示コントロールに反映する
				DiagResult_11.ShowTable(vm.ResultData11);
				DiagResult_12.ShowTable(vm.ResultData12);
				DiagResult_13.ShowTable(vm.ResultData13);

				DiagResult_21.ShowTable(vm.ResultData21);
				DiagResult_22.ShowTable(vm.ResultData22);
				DiagResult_23.ShowTable(vm.ResultData23);
				DiagResult_24.ShowTable(vm.ResultData24);

				DiagResult_31.ShowTable(vm.ResultData31);
				DiagResult_32.ShowTable(vm.ResultData32);
				DiagResult_33.ShowTable(vm.ResultData33);
				DiagResult_34.ShowTable(vm.ResultData34);
				DiagResult_35.ShowTable(vm.ResultData35);

				DiagResult_41.ShowTable(vm.ResultData41);
			}
		}

		/// <summary>
		/// 診断処理中止
		/// </summary>
		private void StopDiagnosis()
		{
			// The worker loops check the flag between 100 ms sleeps, and the 500 ms wait gives
			// them time to see it before the buttons come back. A diagnosis call already in
			// progress is not interrupted, which is why Start also checks diagTask. When DiagProc
			// calls this through Invoke, the worker is also blocked here.
			vm.DiagProcessCancelRequest = true;
			System.Threading.Thread.Sleep(500);

			DiagStartTimeList.IsEnabled = true; // 開始日時リスト
			DiagEndTimeList.IsEnabled = true; // 終了日時リスト
			ButtonSelectRangeAll.IsEnabled = true; // すべて選択ボタン
			ButtonDiagStart.IsEnabled = true; // 診断開始ボタン
			ButtonDiagClear.IsEnabled = true; // 表示クリアボタン
			ButtonDiagStop.IsEnabled = false; // 診断中断ボタン
			ButtonDiagClose.IsEnabled = true; // 閉じるボタン
			ComboBoxInterval.IsEnabled = true;
			LabelDiagStatus.Visibility = Visibility.Hidden;
		}

		#region PreviewKeyDown

		/// <summary>
		/// (イベント)ウィンドウのキー押下時
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Enter is marked handled, so it never reaches the focused control.
				case Key.Return:
					e.Handled = true;
					break;

				case Key.F1: //診断開始
					// Each key raises Click only when its button is enabled, so the keys follow
					// the same rules as the mouse.
					if (ButtonDiagStart.IsEnabled)
						ButtonDiagStart.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case Key.F2: //診断中止
					if (ButtonDiagStop.IsEnabled)
						ButtonDiagStop.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case Key.F3: //表示クリア
					if (ButtonDiagClear.IsEnabled)
						ButtonDiagClear.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case Key.Escape: // 終了
					if (ButtonDiagClose.IsEnabled)
						ButtonDiagClose.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case Key.F5: // すべて選択
					if (ButtonSelectRangeAll.IsEnabled)
						ButtonSelectRangeAll.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;
			}
		}

		#endregion
        
        /// <summary>
		/// (イベント)ウィンドウを閉じる前
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The start button is disabled only during a run, so closing is refused then unless
			// ForceClose is set.
			if (!ButtonDiagStart.IsEnabled && !ForceClose)
			{
				// 診断中は閉じない
				e.Cancel = true;
				return;
			}
			
			// Reverses the false value set in Window_Loaded.
			vm.ParentViewModel.IsNotDiagDisp = true;
		}

		#endregion
	}
}
