using System;
using System.Collections.Generic;
using Xunit;

namespace TalvoVik.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void PhoneGetsTheStartupRequestsInOrderThenPictureRequests()
        {
            using (var phone = new Phone())
            {
                var got = new List<int>();
                for (int i = 0; i < 12; i++) got.Add(phone.Request().Key);
                Assert.Equal(new[] {
                    ClientHandler.MD_TITLEBARINFO_GET_DATA, ClientHandler.MD_INFO_GET_SYSTEM_INFO_DATA,
                    ClientHandler.MD_DESK_GET_RES, ClientHandler.MD_AGENDA_GET_APPOINTMENTS,
                    ClientHandler.MD_AGENDA_GET_TASKS, ClientHandler.MD_PHONE_GET_CONTACT_LIST,
                    ClientHandler.MD_SMSVIEW_GET_INBOX_MSG, ClientHandler.MD_SMSVIEW_GET_SENT_MSG,
                    ClientHandler.MD_SMSVIEW_GET_DRAFTS_MSG, ClientHandler.MD_SMSVIEW_GET_DELETED_MSG,
                    ClientHandler.MD_SMSVIEW_GET_OUTBOX_MSG, ClientHandler.MD_MDESKTOP_IS_CONNECT_OK }, got);
                Assert.Equal(ClientHandler.MD_DESK_GET_PIC, phone.Request().Key);
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
            }
        }

        [Fact]
        public void RleExpandsRunsAndPassesOtherUnitsThrough()
        {
            var handler = new ClientHandler(null, null);
            // 0x0007, a run of three 0x1234, then 0x0002
            var packed = new byte[] { 7, 0, 1, 0, 3, 0, 0x34, 0x12, 2, 0 };
            var expanded = handler.RLE_Decompress16BitArray(packed);
            Assert.Equal(new byte[] { 7, 0, 0x34, 0x12, 0x34, 0x12, 0x34, 0x12, 2, 0 }, expanded);
        }
    }
}
