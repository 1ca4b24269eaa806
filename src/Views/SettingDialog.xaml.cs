/*
 * A settings dialog with two import actions and a way to open the label definition window, each
 * also reachable by a function key. The first import extracts a chosen zip archive into the
 * application start folder. It then has the shared view model rebuild the database and clean
 * folders, and sets the static NeedVaccum flag. The second import reads rows from an Excel file
 * inside a progress window, registers them in LabelNamesDB and refreshes the view model's
 * last-update value. Both imports map a null result to the "no response" message and false to the
 * "unexpected" message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Dchecker.ViewModels;
using Dchecker.Models;

namespace Dchecker.Views
{
	/// <summary>
	/// ダイアログ
	/// </summary>
	public partial class SettingDialog : Window
	{
        // databaseの最適化
        public static bool NeedVaccum = false;

        /// <summary>
        /// The view model is created with the dialog and disposed when the window closes, by the
        /// cancel button or the title bar.
        /// </summary>
        private LabelDefineSelectWindowViewModel vm = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingDialog()
		{
			InitializeComponent();
			vm = new LabelDefineSelectWindowViewModel();
			// Both import handlers use vm, so it stays alive until the window has closed.
			Closed += (sender, e) => vm.Dispose();
		}

		/// <summary>
		/// ロードされた時に実行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// キャセルボタン(リソースとしては使わない)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

        /// <summary>
        /// 初期データの取り込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonImport1_Click(object sender, RoutedEventArgs e)
		{
			string zipFilePath = "";

			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			dialog.FilterIndex = 0;
			dialog.Filter = "zip file(.zip)|*.zip|All Files (*.*)|*.*";

			// ShowDialog returns a nullable bool, and null is treated the same as a dismissed
			// dialog.
			if (dialog.ShowDialog() ?? false)
			{
				// If the chosen file no longer exists, nothing happens apart from the cursor reset
				// at the end.
				if (File.Exists(dialog.FileName))
				{
					zipFilePath = dialog.FileName;

					// 再データベース登録
					bool? ret = false;
					// The wait cursor covers only the extraction and is cleared before any message
					// box, so messages appear with the normal cursor.
					Mouse.OverrideCursor = Cursors.Wait;

					string applicationPath = System.Windows.Forms.Application.StartupPath;
					string topFolder = "";
					// The result is read as three-way: null for cancelled, false for failed, true
					// to go on with the rebuild.
					ret = FileIO.ZipDecompress(zipFilePath, applicationPath, this, "Dchecker3_resources", out topFolder, true, false);

					Mouse.OverrideCursor = null;

					// A cancelled or failed extraction shows its message and returns; only a
					// successful one is followed by the rebuild and the cleaning below.
					if (ret == null)
					{
						// キャンセル
						MessageBoxEx box = new MessageBoxEx
						{
							TextBlock = {
								Inlines = {
									Dchecker.Properties.Resources.DlgMsg017		// 正常応答がありません
								}
							},
							Owner = GetWindow(this),
							WindowStartupLocation = WindowStartupLocation.CenterOwner,
							Button = MessageBoxButton.OK,
							Image = MessageBoxImage.Asterisk,
							Result = MessageBoxResult.OK
						};
						box.ShowDialog();
						// Returning here skips the rebuild, folder cleaning and NeedVaccum; the
						// cursor was already cleared above.
						return;
					}
					else if (ret == false)
					{
						// 失敗
						MessageBoxEx box = new MessageBoxEx
						{
							TextBlock = {
								Inlines = {
									Dchecker.Properties.Resources.DlgMsg018		// 想定外
								}
							},
							Owner = GetWindow(this),
							WindowStartupLocation = WindowStartupLocation.CenterOwner,
							Button = MessageBoxButton.OK,
							Image = MessageBoxImage.Asterisk,
							Result = MessageBoxResult.OK
						};
						box.ShowDialog();
						return;
					}
					// 再読込み
					vm.RebuildDatabase(this, false);

					// フォルダを整理する
					vm.CleaningFolder();

					// サイズ調整する
					NeedVaccum = true;
				}
			}

			// Also runs when the file dialog was dismissed or the file was missing, where the
			// cursor was never changed.
			Mouse.OverrideCursor = null;
		}

        /// <summary>
        /// 言語のExcelファイル取り込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonImport2_Click(object sender, RoutedEventArgs e)
        {
            // Stays null only when the file dialog is dismissed, in which case no message is
            // shown.
            bool? ret = null;
            string filePath = "";
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            dialog.FilterIndex = 0;
            dialog.Filter = "xlsx file(.xlsx)|*.xlsx";

            if (dialog.ShowDialog() ?? false)
            {
                // 選択したファイルを取得
                filePath = dialog.FileName;

                // マウスカーソルを、砂時計カーソルに切り替える
                Mouse.OverrideCursor = Cursors.Wait;

                // Set to false before the work starts, so an empty sheet or a partial registration
                // both end in the failure message.
                ret = false;
                // The lambda writes ret and vm.LastUpdateLanguageResource, both of which this
                // method reads after ShowDialog returns.
                var window = new ProgressBarWindow(Dchecker.Properties.Resources.LblImporting, () =>
                {
                    // 受付開始
                    string ext = Path.GetExtension(filePath).ToLower();
                    // An empty result skips the database entirely and leaves ret false.
                    List<List<string>> datas = FileIO.ExcelFileReader(filePath, 0, 2, 0, 11);
                    if (datas.Count > 0)
                    {
                        // データベースへの登録
                        LabelNamesDB db = new LabelNamesDB();
                        // Runs before RegistData, so the rows are registered into prepared tables.
                        db.InitializeTables(false);

                        // 最終更新日時はファイルの更新日時とする
                        DateTime fileLastUpdate = File.GetLastWriteTime(filePath);
                        // Succeeds only when every row read is registered; for example, 120 rows
                        // read and 119 registered gives false.
                        ret = (db.RegistData(datas, fileLastUpdate) == datas.Count);
                        // Refreshed from the database after registration, whether or not all rows
                        // were accepted.
                        vm.LastUpdateLanguageResource = db.GetLastUpdate();
                    }
                })
                {
                    // Owning the progress window makes it center on this dialog.
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                window.ShowDialog();

                // マウスカーソルを元に戻す
                Mouse.OverrideCursor = null;

                // Cancel and failure show the same style of message box, differing only in their
                // text.
                if (ret == null)
                {
                    // キャンセル
                    MessageBoxEx box = new MessageBoxEx
                    {
                        TextBlock = {
                            Inlines = {
                                Dchecker.Properties.Resources.DlgMsg017		// 正常応答がありません
                            }
                        },
                        Owner = GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Asterisk,
                        Result = MessageBoxResult.OK
                    };
                    box.ShowDialog();
                }
                else if (ret == false)
                {
                    // 失敗
                    MessageBoxEx box = new MessageBoxEx
                    {
                        TextBlock = {
                            Inlines = {
                                Dchecker.Properties.Resources.DlgMsg018		// 想定外
                            }
                        },
                        Owner = GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Asterisk,
                        Result = MessageBoxResult.OK
                    };
                    box.ShowDialog();
                }
            }

            // マウスカーソルを元に戻す
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// ラベル定義表示画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            // Opens modally, owned by this dialog's window, and takes its WindowState, so a
            // maximized dialog opens a maximized config window.
            LabelDefineConfigWindow winLabelDefineConfigWindow = new LabelDefineConfigWindow();

            winLabelDefineConfigWindow.Owner = Window.GetWindow(this);
            winLabelDefineConfigWindow.WindowState = this.WindowState;
            winLabelDefineConfigWindow.ShowDialog();
        }

        /// <summary>
        /// キーが押下された時に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Handled in the preview phase, so the keys reach this switch before the focused
            // control sees them; a disabled button makes its key do nothing.
            switch(e.Key)
            {
            case Key.Escape:        // Cancel
                if (!buttonCancel.IsEnabled)
                {
                    break;
                }
                // Raising ClickEvent runs the button's Click handlers as a real click would, so
                // Escape closes the dialog and disposes vm.
                buttonCancel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                break;
            case Key.F1:            // 定義情報
                if (!buttonConfig.IsEnabled)
                {
                    break;
                }
                // F1 opens the label definition window through the same handler as the button.
                buttonConfig.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                break;
            case Key.F2:            // 初期化
                if (!buttonImport1.IsEnabled)
                {
                    break;
                }
                // F2 starts the zip import through buttonImport1's handler, including its file
                // dialog.
                buttonImport1.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                break;
            case Key.F3:            // 取込み
                if (!buttonImport2.IsEnabled)
                {
                    break;
                }
                // F3 starts the Excel import through buttonImport2's handler.
                buttonImport2.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                break;
            }
        }
    }
}
