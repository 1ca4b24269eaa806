/*
 * Edits or creates one customer's information through a view model taken from the XAML
 * DataContext. The view model's ProcMode decides whether the ID field is locked. Escape and F1
 * route to the cancel and save buttons. Cancel asks for confirmation only when the view model
 * reports changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dchecker.ViewModels;

namespace Dchecker.Views
{
	/// <summary>
	/// CustomerInfoDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class CustomerInfoDialog : Window
	{
		#region member
		private CustomerInfoDialogViewModel vm;
		#endregion

		#region constructer

		/// <summary>
		/// 得意先情報ダイアログフォームクラスのデフォルトコンストラクタです。
		/// </summary>
		public CustomerInfoDialog()
		{
			this.InitializeComponent();
			vm = this.DataContext as CustomerInfoDialogViewModel;
			// Initialize runs after the first render, so the view model's ProcMode should be set
			// before the dialog is shown.
			ContentRendered += (sender, e) => vm.Initialize();
		}
		#endregion

		/// <summary>
		/// 画面ロードイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// In EDIT mode the ID cannot be changed, so focus starts on the name field; in other
			// modes the ID is entered first.
			if (vm.ProcMode == CustomerInfoDialogViewModel.Mode.EDIT)
			{
				TextBoxId.IsReadOnly = true;
				TextBoxName.Focus();
			}
			else
			{
				TextBoxId.Focus();
			}
		}

		/// <summary>
		/// 戻るボタン押下時のイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			if (vm.IsChanged())
			{
				// 前の画面に戻る前に確認
				MessageBoxEx dialog = new MessageBoxEx();
				dialog.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg002);
				dialog.Owner = Window.GetWindow(this);
				dialog.WindowStartupLocation =
					System.Windows.WindowStartupLocation.CenterOwner;
				dialog.Button = System.Windows.MessageBoxButton.OKCancel;
				dialog.Image = System.Windows.MessageBoxImage.Question;
				// Preset to No so that closing the confirmation any way other than OK keeps this
				// dialog open with its edits.
				dialog.Result = MessageBoxResult.No;
				dialog.ShowDialog();

				if (dialog.Result != MessageBoxResult.OK)
				{
					return;
				}
			}
			this.Close();
		}

		/// <summary>
		/// 画面キー押下イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Neither key is marked handled, so the event still reaches the focused control.
				case Key.Escape:
					if (buttonCancel.IsEnabled)
					{
						this.buttonCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
					break;

				case Key.F1:
					if (buttonSave.IsEnabled)
					{
						this.buttonSave.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// 保存ボタン押下時のイベントです
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void buttonSave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The window closes right after Save returns, whatever Save did.
			vm.Save(true);
			this.Close();
		}

	}
}
