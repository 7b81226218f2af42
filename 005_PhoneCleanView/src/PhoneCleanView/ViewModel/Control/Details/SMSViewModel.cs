using PhoneCleanView.View.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Privacy;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// Detail view of the messages found on the device (DeviceSMSJunk): the chat list and the
    /// messages of the chosen chat, as the deleted-message view shows them.
    /// </summary>
    public class SMSViewModel : SMSDeleteViewModel
    {
        public SMSControl DetailInstance;

        public CheckBox _allCheckBox;

        public new void CreateInitData()
        {
            if (this.ParentItemVM == null)
            {
                return;
            }
            _smsChatList = this.ParentItemVM.DeviceItemJunk.SmsChatList;
            base.CreateInitData();
        }

        /// <summary>
        /// Called when the chat list is scrolled to its end; every chat is already listed by
        /// CreateInitData, so there is nothing more to load.
        /// </summary>
        public void ChangeChatListData()
        {
        }

        /// <summary>
        /// Called when the message list is scrolled to its end; GetContactMessages lists every
        /// message of the chat at once, so there is nothing more to load.
        /// </summary>
        public void ChangeMessageListData()
        {
        }
    }
}
