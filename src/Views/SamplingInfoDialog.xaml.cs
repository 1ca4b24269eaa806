using Dchecker.CommModule;
using Dchecker.Properties;
using Dchecker.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dchecker.Views
{
    /// <summary>
    /// SamplingInfoDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SamplingInfoDialog : Window
    {
        #region 変数・プロパティー

        /// <summary>
        /// ViewModel
        /// </summary>
        private SamplingInfoDialogViewModel vm;

        #endregion

        #region 初期化・開放

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SamplingInfoDialog()
        {
            this.InitializeComponent();

            // Relies on InitializeComponent having set DataContext to a
            // SamplingInfoDialogViewModel; otherwise vm is null and the subscriptions below throw.
            this.vm = this.DataContext as SamplingInfoDialogViewModel;
            // WPF raises Loaded before ContentRendered, so the flags set in Window_Loaded are
            // applied before Initialize runs.
            ContentRendered += (sender, e) => vm.Initialize();
            // A messenger close goes through Window_Closing like any other close, so it can still
            // be cancelled while the controls are disabled.
            vm.Messenger.Raised += (sender, message) => { if (message.MessageKey == "Close") Close(); };
        }

        #endregion

        #region イベント処理

        /// <summary>
        /// 画面ロードイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 同定ボタン可否状態設定
            if (this.vm.ProcMode != SamplingInfoDialogViewModel.Mode.EDIT)
            {
                // Any mode other than EDIT enables the detect buttons. In EDIT mode they are both
                // disabled and collapsed.
                this.vm.EnableDetectButtons = true;
            }
            // ペアリング時は非表示
            else
            {
                this.vm.EnableDetectButtons = false;
                this.ButtonAuto.Visibility = Visibility.Collapsed;
                this.ButtonA.Visibility = Visibility.Collapsed;
                this.ButtonM.Visibility = Visibility.Collapsed;
                this.ButtonS.Visibility = Visibility.Collapsed;
                this.ButtonI.Visibility = Visibility.Collapsed;
            }
            // コントロール可否状態設定
            this.vm.EnableControls = true;
            // 省エネ測定機能追加可否設定
            this.vm.EnableBTSC = false;
            // 図面番号初期フォーカス設定
            this.TextBoxMapName.Focus();
        }

        /// <summary>
        /// Windowクローズイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 受信同定の時は受信特定可否を設定する
            if (this.vm.ProcMode == SamplingInfoDialogViewModel.Mode.REC)
            {
                // In REC mode, the close is never cancelled. A verifying detection with the view
                // model's Protocol runs first, and ProcResult is set to OK only on success.
                // detectProc shows no error dialog in this mode, so a failure closes silently.
                if (this.detectProc(this.vm.Protocol, true))
                {
                    this.vm.ProcResult = SamplingInfoDialogViewModel.Result.OK;
                }

                return;
            }

            // コントロールを操作中はクローズしない
            if (!this.vm.EnableControls)
            {
                // EnableControls is false only while detectProc is running, so this blocks closing
                // during a detection.
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// 「キャンセル」ボタンイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // データが更新されている場合は保存確認
            if (this.vm.IsChanged())
            {
                // MSG002:この画面の変更を破棄して画面を閉じます。よろしいですか？
                MessageBoxEx dlg = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg002 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OKCancel,
                    Image = MessageBoxImage.Question,
                    Result = MessageBoxResult.No
                };
                // The result is preset to No, so only an explicit OK goes on to close; dismissing
                // the dialog any other way keeps this window open.
                dlg.ShowDialog();
                if (dlg.Result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            // 画面を閉じる
            this.Close();
        }

        /// <summary>
        /// 「OK」ボタンイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // ユニット同定プロトコルファイルが選択されていない時はそのまま処理を抜ける
            if (string.IsNullOrEmpty(this.vm.LabelDefFile))
            {
                // With no label definition file, OK does nothing and shows no message.
                return;
            }

            // ラベル定義の初期化要求あり
            this.vm.Save(true, this.CheckBoxInitLabelDef.IsChecked == true);
            // Save is always called with true; the second argument mirrors the initialize
            // checkbox. An empty LabelDefineName afterwards means no matching definition was
            // found, so the dialog stays open and is reset instead of closing.
            if (string.IsNullOrEmpty(this.vm.WorkingSampInfo.LabelDefineName))
            {
                #region ラベル定義コンボボックスに有効な項目なし
                // MSG019:指定されたユニットの同定プロトコルに該当する
                //        ラベル定義ファイルは存在しません。
                MessageBoxEx dlg = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg019 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Exclamation,
                    Result = MessageBoxResult.OK
                };
                dlg.ShowDialog();

                // ValueModelを初期化して「初期化チェックボックス」を解除する
                this.vm.Initialize();
                // Setting IsChecked to false raises Unchecked, not Checked, so
                // CheckBoxInitLabelDef_Checked does not run again here.
                this.CheckBoxInitLabelDef.IsChecked = false;
                #endregion
            }
            else
            {
                // 画面を閉じる
                this.Close();
            }
        }

        /// <summary>
        /// 「AUTO」ボタンイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAuto_Click(object sender, RoutedEventArgs e)
        {
            // 特定できなかった時はValueModelを初期化する
            if (!detectProc(""))
            {
                // An empty protocol string selects communication-based detection, as detectProc's
                // own comment describes; a failed attempt resets the view model.
                this.vm.Initialize();
            }
        }

        /// <summary>
        /// 「A」ボタンてイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonA_Click(object sender, RoutedEventArgs e)
        {
            // 特定できなかった時はValueModelを初期化する
            if (!detectProc("@"))
            {
                // The A button passes "@" rather than "A" as its protocol string.
                this.vm.Initialize();
            }

            // デバッグ:Shift + Ctrl + D AプロトコルファイルをXMLで書き出し確認用
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
            {
                // The key state is read at click time: holding Left Shift, Left Ctrl and D writes
                // a default-constructed configuration to a relative path, which resolves against
                // the current working directory. The same pattern is repeated for M, S and I.
                CommProtocolConfigA cpc = new CommProtocolConfigA();

                cpc.WriteXml("A_Protocol.xml");
            }
        }

        /// <summary>
        /// 「M」ボタンてイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonM_Click(object sender, RoutedEventArgs e)
        {
            // 特定できなかった時はValueModelを初期化する
            if (!detectProc("M"))
            {
                this.vm.Initialize();
            }

            // デバッグ:Shift + Ctrl + D MプロトコルファイルをXMLで書き出し
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
            {
                // Mプロトコルは必ずファイルで持つ
                CommProtocolConfigM cpc = new CommProtocolConfigM();

                cpc.WriteXml("M_Protocol.xml");
            }
        }

        /// <summary>
        /// 「S」ボタンてイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonS_Click(object sender, RoutedEventArgs e)
        {
            // 特定できなかった時はValueModelを初期化する
            if (!detectProc("S"))
            {
                this.vm.Initialize();
            }

            // デバッグ:Shift + Ctrl + D SプロトコルファイルをXMLで書き出し
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
            {
                CommProtocolConfigS cpc = new CommProtocolConfigS();

                cpc.WriteXml("S_Protocol.xml");
            }
        }

        /// <summary>
        /// 「I」ボタンてイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonI_Click(object sender, RoutedEventArgs e)
        {
            // 特定できなかった時はValueModelを初期化する
            if (!detectProc("I"))
            {
                this.vm.Initialize();
            }

            // デバッグ:Shift + Ctrl + D IプロトコルファイルをXMLで書き出し
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.D))
            {
                CommProtocolConfigI cpc = new CommProtocolConfigI();

                cpc.WriteXml("I_Protocol.xml");
            }
        }

        #region ユニット同定処理

        /// <summary>
        /// ユニット同定
        /// <br />
        /// protocol に空文字を渡した場合は通信同定で、
        /// 未定は強制同定で同定する
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="verify"></param>
        /// <returns>true:同定成功 false:同定失敗</returns>
        private bool detectProc(string protocol, bool verify = false)
        {
            // Disabling the controls for the whole detection also makes Window_Closing refuse to
            // close outside REC mode.
            this.vm.EnableControls = false;

            // ユニット同定実行
            bool detectResult = false;
            Mouse.OverrideCursor = Cursors.Wait;
            // ShowDialog blocks until the progress window finishes, and detectResult is assigned
            // inside the captured action. It is therefore read only after the window returns.
            new ProgressBarWindow(Properties.Resources.LblDetecting, new Action(() =>
            {
                detectResult = this.vm.Detect(protocol, verify);
            }))
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();
            Mouse.OverrideCursor = null;

            // 失敗時はメッセージを表示する
            if (this.vm.ProcMode != SamplingInfoDialogViewModel.Mode.REC)
            {
                if (!detectResult)
                {
                    #region 同定エラーメッセージ
                    // MSG005:ユニット同定に失敗しました。
                    //        指定しているCOMポートまたはユニットのバルブが
                    //        間違っている可能性があります。
                    MessageBoxEx dlg = new MessageBoxEx
                    {
                        TextBlock = { Inlines = { Properties.Resources.DlgMsg005 } },
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Error,
                        Result = MessageBoxResult.No
                    };
                    dlg.ShowDialog();
                    #endregion
                }
            }

            // VMの設定データからラベル定義コンボボックスの項目セットアップ
            this.vm.SetupLabelDefCombo();

            // Controls are re-enabled whatever the result, after the combo has been rebuilt from
            // the view model's current data.
            this.vm.EnableControls = true;

            // バーを閉じた後にウィンドウがアクティブ状態にならないので設定する
            this.Focus();

            // 同定成功可否を返す
            return detectResult;
        }

        #endregion

        /// <summary>
        /// キー押下イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each key fires the matching button's Click handler only when that button is enabled.
            // e.Handled is never set, so the key still reaches the focused control.
            switch (e.Key)
            {
                #region キー処理
                case Key.Escape:
                    if (this.ButtonCancel.IsEnabled)
                    {
                        this.ButtonCancel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F1:
                    if (this.ButtonOK.IsEnabled)
                    {
                        this.ButtonOK.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F2:
                    if (this.ButtonAuto.IsEnabled)
                    {
                        this.ButtonAuto.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F3:
                    if (this.ButtonA.IsEnabled)
                    {
                        this.ButtonA.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F4:
                    if (this.ButtonM.IsEnabled)
                    {
                        this.ButtonM.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F5:
                    if (this.ButtonS.IsEnabled)
                    {
                        this.ButtonS.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                case Key.F6:
                    if (this.ButtonI.IsEnabled)
                    {
                        this.ButtonI.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    break;
                #endregion
            }
        }

        #endregion

        private void CheckBoxInitLabelDef_Checked(object sender, RoutedEventArgs e)
        {
            // SetupLabelDefCombo(true) returns 0 when no label definition file is available. The
            // checkbox is then unchecked right away, which raises Unchecked, and a warning is
            // shown.
            if (this.vm.SetupLabelDefCombo(true) == 0)
            {
                this.CheckBoxInitLabelDef.IsChecked = false;
                // メッセージ:ラベル定義ファイルがありません
                MessageBoxEx dlg = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg023 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Warning,
                    Result = MessageBoxResult.OK
                };
                dlg.ShowDialog();
                return;
            }
        }

        private void CheckBoxEnableBTSC_Click(object sender, RoutedEventArgs e)
        {
            // A three-state null counts as false. Window_Loaded sets EnableBTSC to false before
            // the user can click.
            vm.EnableBTSC = CheckBoxEnableBTSC.IsChecked == true;

        }
    }
}
