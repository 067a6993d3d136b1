/*
 * Feeds SMS packets from a simulated phone into the main window and checks the SMS view's threads,
 * its list rows and the sending state. Msg builds MAPI_MSG records on one fixed date and hour, so
 * the minute alone decides which message is newer. Each test waits for the UI thread to process
 * the packets before reading view fields through Ui.Run.
 */
using System;
using Xunit;

namespace TalvoVik.Tests
{
    public class MessageTests
    {
        static MAPI_MSG Msg(int oid, string folder, string from_phone, string to_phone, int minute, string text)
        {
            var t = new SYSTEMTIME { Year = 2024, Month = 5, Day = 2, Hour = 9, Minute = (ushort)minute };
            return new MAPI_MSG { oid = oid, folder_name = folder, from_name = "N" + oid, from_phone = from_phone,
                to_name = "", to_phone = to_phone, msgtext = text, delivery_time = t, last_edit_time = t };
        }

        [Fact]
        public void InboxAndSentPacketsGiveThreadsByTheLastSevenDigits()
        {
            using (var phone = new Phone())
            {
                // The first and third numbers differ in prefix but share the last seven digits
                // 1234567, so they form one thread; with the second number the list has two rows.
                phone.SendStructs(ClientHandler.MD_SMSVIEW_INBOX_MSG,
                    Msg(1, "Inbox", "+46701234567", "", 10, "lunch?"), Msg(2, "Inbox", "+15551230001", "", 20, "slides?"));
                phone.SendStructs(ClientHandler.MD_SMSVIEW_SENT_MSG, Msg(3, "Sent Items", "", "0701234567", 30, "yes"));
                var v = phone.Win.smsView1;
                Assert.True(Ui.WaitFor(() => v.SMSListView.Items.Count == 2));
                Assert.Equal("Inbox", Ui.Run(() => v.FolderCombo.Text));
                // The reply joined Anna's thread and made it the newest.
                Assert.Equal(2, Ui.Run(() => v.threaded_sms_dict["1234567"].Count));
                // Row 0 holds the newest thread, whose newest message is the reply sent at minute
                // 30.
                Assert.Equal("yes", Ui.Run(() => v.SMSListView.Items[0].SubItems[1].Text));
            }
        }

        [Fact]
        public void SendPutsTheSmsOnTheWireAndTheReplyEndsSending()
        {
            using (var phone = new Phone())
            {
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                var sms = new MySms { phone_num = "+15551230001", sms_message = "on my way", to_name = "Ben" };
                Ui.Run(() => phone.Win.ProcessSms(sms));
                // The SMS goes out as an MD_SMS_SENDSMS payload decoded as MySms, and smsSending
                // stays true until the phone answers.
                var sent = Phone.FromBytes<MySms>(phone.Expect(ClientHandler.MD_SMS_SENDSMS));
                Assert.Equal("+15551230001", sent.phone_num);
                Assert.Equal("on my way", sent.sms_message);
                Assert.True(Ui.Run(() => phone.Win.smsSending));
                // A reply payload holding the integer 1 must clear smsSending and set the status
                // label to SMS sent.
                phone.Send(ClientHandler.MD_SMS_SENDSMS_REPLY, BitConverter.GetBytes(1));
                Assert.True(Ui.WaitFor(() => !phone.Win.smsSending && phone.Win.connectionStatusLabel.Text == "SMS sent"));
            }
        }

        [Fact]
        public void SingleUpdatedMessageReplacesItsOldCopy()
        {
            using (var phone = new Phone())
            {
                phone.SendStructs(ClientHandler.MD_SMSVIEW_INBOX_MSG, Msg(5, "Inbox", "+15551230001", "", 10, "old"));
                // An empty Sent packet comes between the full inbox and the single update, so the
                // update arrives after both folder packets.
                phone.Send(ClientHandler.MD_SMSVIEW_SENT_MSG, new byte[0]);
                phone.SendStructs(ClientHandler.MD_SMSVIEW_UPDATE_SINGLE_MAPI_MSG, Msg(5, "Inbox", "+15551230001", "", 10, "new"));
                var v = phone.Win.smsView1;
                // The update carries the same oid 5, so it must replace the stored message instead
                // of adding one, both in InboxMsgList and in the list view.
                Assert.True(Ui.WaitFor(() => v.InboxMsgList.Count == 1 && v.InboxMsgList[0].msgtext == "new"));
                Assert.True(Ui.WaitFor(() => v.SMSListView.Items.Count == 1 && v.SMSListView.Items[0].SubItems[1].Text == "new"));
            }
        }
    }
}
