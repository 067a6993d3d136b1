/*
 * Tests the socket exchange at connect time and the packet reader. On connect the desktop sends a
 * fixed run of requests and then asks for the picture. Packets are framed as a type int and a
 * length int followed by the data, and they must be read whole even when they arrive in pieces.
 * The RLE decoder is tested on its own, with no connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
                // Exactly twelve startup requests in a fixed order. The picture request comes only
                // after the connect-OK request.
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
        public void PacketsArrivingInPiecesAreReadWhole()
        {
            using (var phone = new Phone())
            {
                // Turns off Nagle coalescing, so each Write below goes out as its own segment and
                // the reader really sees partial packets.
                phone.Client.NoDelay = true;
                // the header's two ints apart, then the data in two halves
                Action<int, object[]> send = (type, items) =>
                {
                    // StructToByteArray is also given plain ints: MD_DESK_RES carries 240 and 320
                    // as 8 bytes.
                    var data = items.SelectMany(i => phone.Win.StructToByteArray(i)).ToArray();
                    var buf = BitConverter.GetBytes(type).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
                    // Example: with 10 data bytes, buf is 18 bytes and cuts is {0, 4, 13, 18}. The
                    // writes are then 4 bytes of type, 9 bytes of length plus the first 5 data
                    // bytes, and the last 5 bytes.
                    int[] cuts = { 0, 4, 8 + data.Length / 2, buf.Length };
                    for (int i = 0; i < 3; i++)
                    {
                        phone.Stream.Write(buf, cuts[i], cuts[i + 1] - cuts[i]);
                        // The pause gives the reader time to receive each piece before the next
                        // one arrives.
                        Thread.Sleep(100);
                    }
                };
                send(ClientHandler.MD_DEV_INFO, new object[] { new DEV_INFO { device_name = "Kaisa", imei = "356938035643809" } });
                send(ClientHandler.MD_INFO_SYSTEM_INFO_DATA, new object[] { new MD_SYSTEM_INFO { processor = "ARM", storage_card_total_kb = 888, storage_card_free_kb = 777 } });
                send(ClientHandler.MD_DESK_RES, new object[] { 240, 320 });
                send(ClientHandler.MD_MLINK_APP_LIST, new object[] { new MLINK_APP { name = "Calc" }, new MLINK_APP { name = "Notes" } });
                // appsStrip is private, so reflection reads it; one MLINK_APP_LIST packet of two
                // structs gives two buttons in order.
                var apps = (ToolStrip)typeof(MainWin).GetField("appsStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(phone.Win);
                Assert.True(Ui.WaitFor(() => apps.Items.Count == 2 && apps.Items[1].Text == "Notes"));
                Ui.Run(() =>
                {
                    Assert.Contains("IMEI: 356938035643809", phone.Win.infoLabel.Text);
                    Assert.Contains("Storage card: 777 KB free of 888 KB", phone.Win.infoLabel.Text);
                    Assert.Equal(new[] { 240, 320 }, new[] { phone.Win.m_pic_width, phone.Win.m_pic_height });
                });
            }
        }

        [Fact]
        public void RleExpandsRunsAndPassesOtherUnitsThrough()
        {
            // The decoder needs no connection, so the handler is built with nulls.
            var handler = new ClientHandler(null, null);
            // 0x0007, a run of three 0x1234, then 0x0002
            var packed = new byte[] { 7, 0, 1, 0, 3, 0, 0x34, 0x12, 2, 0 };
            // Units are 16-bit little-endian. Trace: 0x0007 is copied; 0x0001 is followed by count
            // 3 and value 0x1234, which become three copies; 0x0002 is copied. The result is 10
            // bytes.
            var expanded = handler.RLE_Decompress16BitArray(packed);
            Assert.Equal(new byte[] { 7, 0, 0x34, 0x12, 0x34, 0x12, 0x34, 0x12, 2, 0 }, expanded);
        }
    }
}
