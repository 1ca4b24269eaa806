/*
 * Mirrors the shared DataProcModel error message into the bindable ErrorMessage property by
 * polling it on a background task that Initialize starts.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System.Threading.Tasks;
using System.Threading;
using Dchecker.Models;

namespace Dchecker.ViewModels
{
    public class MainWindowViewModel : Livet.ViewModel
    {
        private DataProcModel dataProc = DataProcModel.GetInstance();

        private CancellationTokenSource tokenSource;

        public void Initialize()
        {
            tokenSource = new CancellationTokenSource();

            // Every 300 ms the task copies the model's message if it is non-empty and differs from
            // the shown one, so an empty message in the model never clears the display. The loop
            // runs until tokenSource is cancelled, and a second call to Initialize starts another
            // loop with a new source.
            Task.Factory.StartNew(() =>
            {
                while (!tokenSource.IsCancellationRequested)
                {
                    // エラーメッセージ更新
                    if (!string.IsNullOrEmpty(dataProc.ErrorMessage) && ErrorMessage != dataProc.ErrorMessage)
                        ErrorMessage = dataProc.ErrorMessage;

                    Thread.Sleep(300);
                }
            }, tokenSource.Token);
        }

        #region ErrorMessage変更通知プロパティ
        private string _ErrorMessage;

        public string ErrorMessage
        {
            get
            { return _ErrorMessage; }
            set
            { 
                if (_ErrorMessage == value)
                    return;
                _ErrorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }
        #endregion

    }
}
