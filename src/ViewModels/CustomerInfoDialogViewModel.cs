/*
 * Backs a dialog that adds or edits one customer record. The caller sets ProcMode, and
 * WorkingCustId or WorkingCustInfo, before calling Initialize. Initialize loads the record through
 * FileIO and copies its fields into change-notifying properties that the view binds to. Save
 * builds a new CustomerInfo from those properties, fills in the system fields and stamps the time,
 * and writes it when asked; a successful write marks ProcResult OK. IsChanged calls Save without
 * writing, so it can compare the screen with the last loaded or saved record.
 */
using System.IO;

using Dchecker.Models;

namespace Dchecker.ViewModels
{
    public class CustomerInfoDialogViewModel : Livet.ViewModel
    {
        private DataProcModel dataProc = DataProcModel.GetInstance();
        #region Proccess Mode
        /// <summary>
        /// In any mode other than ADD, Initialize reads the record for WorkingCustId. In ADD mode
        /// the read is skipped, and IsValidId rejects Ids that already have a record.
        /// </summary>
        public enum Mode { ADD, EDIT, }
        public Mode ProcMode { set; get; }
        #endregion
        #region Return Value
        /// <summary>
        /// ProcResult is set to NG by Initialize and becomes OK only after a successful file write
        /// in Save. The caller can use it to tell whether anything was stored.
        /// </summary>
        public enum Result { OK,NG, }
        public Result ProcResult { set; get; }
        #endregion

        #region Working Properties
        public string WorkingCustId { set; get; }
        /// <summary>
        /// WorkingCustInfo is the baseline that IsChanged compares against and that supplies the
        /// system fields. It is either the loaded record, a template the caller supplies for ADD,
        /// or a copy of the last saved record.
        /// </summary>
        public CustomerInfo WorkingCustInfo { set; get; }
        #endregion

        #region Initialize
        public void Initialize()
        {
            // ファイルからユーザー情報テキストを取得する。
            if (ProcMode != Mode.ADD)
            {
                // If ReadCustomerInfo gives null here, the null check below skips filling the
                // fields, and the dialog starts empty.
                WorkingCustInfo = FileIO.GetInstance().ReadCustomerInfo(WorkingCustId);
            }
            if (WorkingCustInfo != null)
            {
                // 各画面プロパティにセット
                Id = WorkingCustInfo.Id;
                Name = WorkingCustInfo.Name;
                Section = WorkingCustInfo.Section;
                Person = WorkingCustInfo.PersonName;
                Address = WorkingCustInfo.Address;
                Phone = WorkingCustInfo.Phone;
                Fax = WorkingCustInfo.Fax;
                Mail = WorkingCustInfo.Mail;
                Remarks = WorkingCustInfo.Remarks;
                // The "G" format is the current culture's short date plus long time, so the shown
                // text depends on the machine's locale.
                LastUpdate = WorkingCustInfo.LastUpdate.ToString("G");
            }

            // This is set after loading, so a dialog closed without a successful save reports NG.
            ProcResult = Result.NG;
        }
        #endregion
        #region ID変更通知プロパティ
        private string _Id;

        public string Id
        {
            get { return _Id; }
            set
            { 
                if (_Id == value)
                    return;
                _Id = value;
                RaisePropertyChanged("Id");
                // IsValidId depends only on Id, so its notification is raised here for the bound
                // save control to re-evaluate.
                RaisePropertyChanged("IsValidId");
            }
        }

        // saveできるかのチェック
        public bool IsValidId
        {
            get
            {
                // 文字数チェック
                if (string.IsNullOrEmpty(Id))
                    return false;

                // 文字チェック
                if (Id.StartsWith("_"))
                    return false;
                // Rejects any character that the platform does not allow in a file name, such as a
                // slash.
                if (Id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return false;
                // "(REC_ONLY)" is the fixed customer Id that the sampling dialog uses in REC_ONLY
                // mode, so it cannot be taken by a customer.
                if (Id.Equals("(REC_ONLY)"))
                    return false;

                // 新規登録のとき内容が登録済でないことをチェック
                if (ProcMode == Mode.ADD)
                {
                    // In ADD mode, an Id for which ReadCustomerInfo returns a record is treated as
                    // a duplicate. This file read runs every time the getter is evaluated, which
                    // includes after each Id change.
                    if (FileIO.GetInstance().ReadCustomerInfo(Id) != null)
                        return false;
                }

                return true;
            }
        }
        #endregion
        #region Name変更通知プロパティ
        private string _Name;

        public string Name
        {
            get
            { return _Name; }
            set
            { 
                if (_Name == value)
                    return;
                _Name = value;
                RaisePropertyChanged("Name");
            }
        }
        #endregion
        #region Section変更通知プロパティ
        private string _Section;

        public string Section
        {
            get
            { return _Section; }
            set
            { 
                if (_Section == value)
                    return;
                _Section = value;
                RaisePropertyChanged("Section");
            }
        }
        #endregion
        #region Person変更通知プロパティ
        private string _Person;

        public string Person
        {
            get
            { return _Person; }
            set
            { 
                if (_Person == value)
                    return;
                _Person = value;
                RaisePropertyChanged("Person");
            }
        }
        #endregion
        #region Address変更通知プロパティ
        private string _Address;

        public string Address
        {
            get
            { return _Address; }
            set
            { 
                if (_Address == value)
                    return;
                _Address = value;
                RaisePropertyChanged("Address");
            }
        }
        #endregion
        #region Phone変更通知プロパティ
        private string _Phone;

        public string Phone
        {
            get
            { return _Phone; }
            set
            { 
                if (_Phone == value)
                    return;
                _Phone = value;
                RaisePropertyChanged("Phone");
            }
        }
        #endregion
        #region Fax変更通知プロパティ
        private string _Fax;

        public string Fax
        {
            get
            { return _Fax; }
            set
            { 
                if (_Fax == value)
                    return;
                _Fax = value;
                RaisePropertyChanged("Fax");
            }
        }
        #endregion
        #region Mail変更通知プロパティ
        private string _Mail;

        public string Mail
        {
            get
            { return _Mail; }
            set
            { 
                if (_Mail == value)
                    return;
                _Mail = value;
                RaisePropertyChanged("Mail");
            }
        }
        #endregion
        #region Remarks変更通知プロパティ
        private string _Remarks;

        public string Remarks
        {
            get
            { return _Remarks; }
            set
            { 
                if (_Remarks == value)
                    return;
                _Remarks = value;
                RaisePropertyChanged("Remarks");
            }
        }
        #endregion
        #region LastUpdate変更通知プロパティ
        private string _LastUpdate;

        public string LastUpdate
        {
            get
            { return _LastUpdate; }
            set
            { 
                if (_LastUpdate == value)
                    return;
                _LastUpdate = value;
                RaisePropertyChanged("LastUpdate");
            }
        }
        #endregion

        #region Save
        public CustomerInfo Save(bool saveToFile=true)
        {
            // With no Id, nothing is built or written, and ProcResult keeps its current value.
            if (string.IsNullOrEmpty(Id))
                return null;

            // A new object is built on every call, so the returned record never shares an instance
            // with WorkingCustInfo.
            CustomerInfo custInfo = new CustomerInfo("");

            // プロパティ情報を CustomerInfo にセット
            custInfo.Id = Id;
            custInfo.Name = Name;
            custInfo.Section = Section;
            custInfo.PersonName = Person;
            custInfo.Address = Address;
            custInfo.Phone = Phone;
            custInfo.Fax = Fax;
            custInfo.Mail = Mail;
            custInfo.Remarks = Remarks;

            // 保存するシステムの情報をセット
            if (WorkingCustInfo != null)
            {
                // SSPerson and SSName come from the baseline record when there is one. If either
                // ends up empty, both are replaced from system settings below, so the pair always
                // comes from a single source. For example, a baseline with SSPerson set but SSName
                // empty takes both values from the settings.
                custInfo.SSPerson = WorkingCustInfo.SSPerson;
            }
            if (WorkingCustInfo != null)
            {
                custInfo.SSName = WorkingCustInfo.SSName;
            }
            if (string.IsNullOrEmpty(custInfo.SSPerson) || string.IsNullOrEmpty(custInfo.SSName))
            {
                SystemSettings sysSettings = FileIO.GetInstance().SysSettings.Clone();
                custInfo.SSPerson = sysSettings.SSPerson;
                custInfo.SSName = sysSettings.SSName;
            }

            // The time is stamped on every call, including the compare-only call from IsChanged.
            // The displayed LastUpdate text is not refreshed here.
            custInfo.LastUpdate = System.DateTime.Now;

            // When saveToFile is false, the write is skipped by short-circuit evaluation. A failed
            // write leaves WorkingCustInfo and ProcResult unchanged, but the built record is still
            // returned.
            if (saveToFile && FileIO.GetInstance().WriteCustomerInfo(custInfo))
            {
                // The baseline keeps its own clone, so a caller that modifies the returned object
                // does not change what IsChanged compares against.
                WorkingCustInfo = custInfo.Clone();
                ProcResult = Result.OK;
            }

            // return は保存したものをそのまま返す
            return custInfo.Clone();
        }
        #endregion

        /// <summary>
        /// Returns false when no record is loaded, including an ADD without a template. Otherwise
        /// it compares the current fields with the last loaded or saved record; a cleared Id is a
        /// change.
        /// </summary>
        public bool IsChanged()
        {
            if (WorkingCustInfo == null)
                return false;
            // Save(false) builds the record from the screen without writing it; a null result
            // means the Id was cleared.
            CustomerInfo current = Save(false);
            return current == null || current.IsChanged(WorkingCustInfo);
        }

        /// <summary>
        /// Nothing is released here; the shared DataProcModel instance is left as it is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
