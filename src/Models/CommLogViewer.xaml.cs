/*
 * Shows a live communication log in a window, with keyboard shortcuts for copying and selecting
 * lines. The constructor turns logging on in the comm model and starts a 300 ms timer. Each tick
 * drains GetCommLog into the bound list, trims it, scrolls to the newest line and closes the
 * window when RequestClose is set. Closing stops the timer and turns logging off again.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Dchecker.Models {
	/// <summary>
	/// CommLogViewer.xaml の相互作用ロジック
	/// </summary>
	public partial class CommLogViewer : Window {
		CommModelBase _comm;

		DispatcherTimer _timer1 = new DispatcherTimer();

		private ObservableCollection<string> _logMsgArr = new ObservableCollection<string>();

		public ObservableCollection<string> LogMsgArr {
			get {
				return _logMsgArr;
			}
		}

		/// <summary>
		/// Other code sets this flag, and the window closes on the next timer tick, which runs on
		/// the dispatcher thread.
		/// </summary>
		public bool RequestClose {
			get;
			set;
		}

		public CommLogViewer(CommModelBase comm) {	
			InitializeComponent();
			
			LogListBox.DataContext = this;
			LogListBox.ItemsSource = LogMsgArr;

			_comm = comm;

			RequestClose = false;
			
			_timer1.Interval = new TimeSpan(0, 0, 0, 0, 300);
			_timer1.Tick += new EventHandler(Timer1_Tick);
			_timer1.Start();
			
			_comm.CommLogEnabled = true;
		}

		void Timer1_Tick(object sender, EventArgs e) {
			if (_comm == null) return;
				
			while (_logMsgArr.Count > 10000) _logMsgArr.RemoveAt(0);

			var arr = _comm.GetCommLog();

			if (arr.Count > 0) {
				string last = "";
				foreach (string str in arr) {
					_logMsgArr.Add(str);
					last = str;
				}
				// Scrolls to the last line added in this batch so the view follows new traffic.
				LogListBox.ScrollIntoView(last);
			}

			if (RequestClose) this.Close();
		}

		private void Window_Closed(object sender, EventArgs e) {
			_timer1.Stop();
			_comm.CommLogEnabled = false;
		}

		private void LogListBox_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.C) {
				StringBuilder sb = new StringBuilder();
				foreach (string str in LogListBox.SelectedItems) {
					sb.AppendLine(str);
				}
				Clipboard.SetText(sb.ToString());
			}
			else if (e.Key == Key.A) {
				LogListBox.SelectAll();
			}
			else if (e.Key == Key.S) {
				LogListBox.UnselectAll();
				for (int i=0; i<=LogListBox.Items.Count-1; i++) {
					// Selects lines whose two characters starting at index 13 are "S "; the R
					// branch below does the same with "R ".
					if (LogListBox.Items[i].ToString().Substring(13, 2).Equals("S ")) {
						LogListBox.SelectedItems.Add(LogListBox.Items[i]);
					}
				}
			}
			else if (e.Key == Key.R) {
				LogListBox.UnselectAll();
				for (int i=0; i<=LogListBox.Items.Count-1; i++) {
						if (LogListBox.Items[i].ToString().Substring(13, 2).Equals("R ")) {
							LogListBox.SelectedItems.Add(LogListBox.Items[i]);
						}
				}
			}
		}
	}
}
