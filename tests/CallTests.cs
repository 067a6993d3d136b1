/*
 * Tests the phone view and the call dialogs. Phone packets fill the contact list or open the
 * incoming-call and talking dialogs, and user actions are checked by the packets they put on the
 * wire. Forms are found through Application.OpenForms and polled until they appear or close.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalvoVik.Tests
{
    public class CallTests
    {
        static T Open<T>() where T : Form
        {
            // Returns null while no form of that type is open, so WaitFor can wait for a dialog
            // either to open or to close.
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        [Fact]
        public void ContactListReachesThePhoneWindow()
        {
            using (var phone = new Phone())
            {
                phone.SendStructs(ClientHandler.MD_PHONE_CONTACT_LIST,
                    new MyContactPhoneList { name = "Anna", mobile_phone = "555-01", work_phone = "555-02" },
                    new MyContactPhoneList { name = "Bob", home_phone = "555-03" });
                var view = phone.Win.phoneWindow1;
                Assert.True(Ui.WaitFor(() => view.contactsListView.Items.Count == 3));
                // contact_list keeps one entry per contact, while the list view has one row per
                // number. Row 1 is the first contact's work number, labelled "Work".
                Assert.Equal(2, Ui.Run(() => view.contact_list.Count));
                Assert.Equal(new[] { "Anna", "Work", "555-02" },
                    Ui.Run(() => view.contactsListView.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()));
            }
        }

        [Fact]
        public void DialPutsTheNumberOnTheWireButNotAnEmptyOne()
        {
            using (var phone = new Phone())
            {
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                var view = phone.Win.phoneWindow1;
                Ui.Run(() => phone.Win.PressButton(1));
                // The blank number is dialed first. If it had put a packet on the wire, the
                // MD_CALL_NUMBER read below would be expected to carry it instead of "555 0199".
                Ui.Run(() => { view.numberTextBox.Text = "  "; view.dialButton.PerformClick(); });
                Ui.Run(() => { view.numberTextBox.Text = "555 0199"; view.dialButton.PerformClick(); });
                // The dialed number travels inside a CALLER_ID with an empty name.
                var cid = Phone.FromBytes<CALLER_ID>(phone.Expect(ClientHandler.MD_CALL_NUMBER));
                Assert.Equal("555 0199", cid.number);
            }
        }

        [Fact]
        public void IncomingCallOpensTheDialogAndAnswerSendsItsCommand()
        {
            using (var phone = new Phone())
            {
                phone.SendStructs(ClientHandler.MD_PHONE_NEW_INCOMING_CALL, new CALLER_ID { name = "Anna", number = "555-01" });
                IncomingCallDialog dlg = null;
                Assert.True(Ui.WaitFor(() => (dlg = Open<IncomingCallDialog>()) != null));
                // The label joins the name and the number with two spaces.
                Assert.Contains("Anna  555-01", Ui.Run(() => dlg.callerLabel.Text));
                Ui.Run(() => dlg.answerButton.PerformClick());
                phone.Expect(ClientHandler.MD_PHONE_ANSWER_INCOMING_CALL);
                Assert.True(Ui.WaitFor(() => Open<IncomingCallDialog>() == null));
            }
        }

        [Fact]
        public void TalkingDialogHoldFollowsThePhone()
        {
            using (var phone = new Phone())
            {
                phone.SendStructs(ClientHandler.MD_PHONE_START_TALKING, new CALLER_ID { name = "Bob", number = "555-03" });
                TalkingDialog dlg = null;
                Assert.True(Ui.WaitFor(() => (dlg = Open<TalkingDialog>()) != null));
                // The hold state is a 4-byte int: 1 checks the box and 0 clears it.
                phone.Send(ClientHandler.MD_PHONE_ONHOLD_ACTIVATED, BitConverter.GetBytes(1));
                Assert.True(Ui.WaitFor(() => dlg.holdCheckBox.Checked));
                phone.Send(ClientHandler.MD_PHONE_ONHOLD_ACTIVATED, BitConverter.GetBytes(0));
                Assert.True(Ui.WaitFor(() => !dlg.holdCheckBox.Checked));
                // Stopping the call closes the talking dialog; duration is in seconds, so 65 is
                // 1:05.
                phone.SendStructs(ClientHandler.MD_PHONE_STOP_TALKING, new STOP_TALKING_INFO { name = "Bob", duration = 65 });
                Assert.True(Ui.WaitFor(() => Open<TalkingDialog>() == null));
            }
        }
    }
}
