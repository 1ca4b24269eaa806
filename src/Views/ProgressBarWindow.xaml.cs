using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Dchecker.ViewModels;

namespace Dchecker.Views
{
	/// <summary>
	/// ProgressBarWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class ProgressBarWindow : Window
	{
		private BackgroundWorker _backgroundWorker = new BackgroundWorker();
		private Action _action;

		private TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ProgressBarWindow(string message, Action action)
		{
			InitializeComponent();
			// A null action does nothing, and the window closes as soon as the worker completes.
			_action = action;

			// The message string itself is the binding source for the XAML.
			DataContext = message;
			this.Title = message;

			//バックグラウンド処理でやりたいこと
			_backgroundWorker.DoWork += _backgroundWorker_DoWork;
			//バックグラウンドの処理が終わった後にやりたいこと
			_backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;

			//バックグラウンド処理させます
			_backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// バックグラウンド作業スレッド処理。</br>
		/// コンストラクタで指定した処理を呼び出す。
		/// </summary>
		private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (_action != null)
			{
				// コンストラクタで指定した処理を呼び出す
				_action.Invoke();
			}
		}

		/// <summary>
		/// 作業スレッド処理が終了時に行われるイベント
		/// </summary>
		private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			//ウインドウを閉じます
			// While the dialog is up, its result tells the caller whether the action ran through
			// (ShowDialog gives true) or threw (false); once closed by the user it stays closed.
			if (this.IsVisible) this.DialogResult = (e.Error == null);
			else this.Close();
		}
	}
}
