using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// ViewModel of the configuration settings dialog
    /// </summary>
    public class CfgSettingsMainViewModel : ObservableRecipient
    {
        /// <summary>
        /// User action enumeration on Save changes dialog.
        /// </summary>
        public enum NotifyAction
        {
            /// <summary>
            /// Apply all changes and close the dialog
            /// </summary>
            Save,
            /// <summary>
            /// Revert all changes and close the dialog
            /// </summary>
            Revert
        }


        #region -  fields  -

        public class SetSaveableMessage : ValueChangedMessage<bool>
        {
            public bool Saveable { get; set; }
            public SetSaveableMessage(bool value) : base(value)
            {
                Saveable = value;
            }
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// The OK Command executed when the user close the dialog by pressing OK button
        /// </summary>
        public ICommand OK { get; private set; }
        /// <summary>
        /// The Cancel Command executed when the user close the dialog by pressing Cancel button
        /// </summary>
        public ICommand Cancel { get; private set; }

        /// <summary>
        /// The Command. When the user close the dialog by pressing the system close button, the handler is executed
        /// </summary>
        public ICommand Closing { get; private set; }

        /// <summary>
        /// Used to determined if all entries are OK. If not, the user is not allowed to click "OK"
        /// </summary>
        public bool IsSaveable { get; private set; } = true;
        #endregion

        #region -  constructor  -
        /// <summary>
        ///  Constructor.
        /// </summary>
        public CfgSettingsMainViewModel()
        {
            OK = new RelayCommand<object>(OnOK);
            Cancel = new RelayCommand<object>(OnCancel);
            Closing = new RelayCommand<CancelEventArgs>(OnClosing);

            // Tabs report whether their entries are valid; the last report received decides
            // IsSaveable.
            Messenger.Register<SetSaveableMessage>(this, (r, m) => OnSetSaveable(m));
        }
        #endregion

        #region   -  methods  -
        /// <summary>
        /// Invoked when the window is closed by clicking OK button
        /// </summary>
        /// <param name="obj">the window object</param>
        private void OnOK(object obj)
        {
            // Every tab saves before the window closes, so all values are written while the tab
            // view models are still alive.
            Messenger.Send(new CfgSettingsNotifyActionMessage(NotifyAction.Save));

            if (obj is Window)
            {
                (obj as Window).Close();
            }
        }

        /// <summary>
        /// Invoked when the window is closed by clicking Cancel button
        /// </summary>
        private void OnCancel(object obj)
        {
            Messenger.Send(new CfgSettingsNotifyActionMessage(NotifyAction.Revert));

            if (obj is Window)
            {
                (obj as Window).Close();
            }
        }

        private void OnClosing(CancelEventArgs e)
        {
            // Passes this view model, not a window, so OnCancel reverts without calling Close
            // again while the window is already closing.
            OnCancel(this);
            if (e.IsNotNull())
            {
                // The close is always let through; closing by the system button acts like Cancel.
                e.Cancel = false;
            }
        }

        private void OnSetSaveable(SetSaveableMessage m)
        {
            IsSaveable = m.Saveable;
            // IsSaveable has a private setter and no notification of its own, so the change is
            // raised by hand.
            OnPropertyChanged("IsSaveable");
        }
        #endregion

        #region -  properties  -
        public string Title
        {
            get
            {
                return "Configuration Options";
            }
        }
        #endregion

    }
}
