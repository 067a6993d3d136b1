/*
 * Checks the remote screen path of the main window. Resolution and frame packets must become
 * deskPicture pixels, a mouse press on the picture must become an input packet, title bar data
 * must fill two labels, and a disconnect must return the window to waiting for the next phone.
 * Units packs 16-bit values into a byte array in machine order, which is the form the frame
 * payloads take.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalvoVik.Tests
{
    public class ScreenTests
    {
        static byte[] Units(params ushort[] units)
        {
            var data = new byte[units.Length * 2];
            Buffer.BlockCopy(units, 0, data, 0, data.Length);
            return data;
        }

        [Fact]
        public void FullFrameThenPartialFrameGiveTheExpectedPixels()
        {
            using (var phone = new Phone())
            {
                // The resolution payload is four 16-bit units; 4, 0, 2, 0 must give a 4 by 2
                // picture.
                phone.Send(ClientHandler.MD_DESK_RES, Units(4, 0, 2, 0));
                // 4x2, bottom-up: the first row in memory (red) is the picture's bottom line
                phone.Send(ClientHandler.MD_DESK_PIC, Units(0x7C00, 0x7C00, 0x7C00, 0x7C00, 0, 0, 0, 0));
                Func<int, int, int> pixel = (x, y) => ((Bitmap)phone.Win.deskPicture.Image).GetPixel(x, y).ToArgb();
                Assert.True(Ui.WaitFor(() => phone.Win.deskPicture.Image != null));
                Ui.Run(() =>
                {
                    Assert.Equal(new Size(4, 2), phone.Win.deskPicture.Size);
                    Assert.Equal(Color.Red.ToArgb(), pixel(0, 1));
                    Assert.Equal(Color.Black.ToArgb(), pixel(1, 0));
                });
                // one run: pixel 5 (top line, x 1) becomes blue; units equal to 1 go out as runs
                phone.Send(ClientHandler.MD_DESK_PIC_PART, Units(1, 1, 1, 5, 0, 1, 1, 1, 0, 0x001F));
                // Index 5 is one past the 4-pixel first memory row, so it lands at x 1 of the top
                // line; its neighbours at (2,0) and (1,1) must stay unchanged.
                Assert.True(Ui.WaitFor(() => pixel(1, 0) == Color.Blue.ToArgb()));
                Ui.Run(() =>
                {
                    Assert.Equal(Color.Black.ToArgb(), pixel(2, 0));
                    Assert.Equal(Color.Red.ToArgb(), pixel(1, 1));
                });
            }
        }

        [Fact]
        public void PenDownOnTheScreenReachesThePhoneAsInputData()
        {
            using (var phone = new Phone())
            {
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                // OnMouseDown is protected, so reflection raises it directly with the left button
                // at (12,34).
                Ui.Run(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(phone.Win.deskPicture, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 12, 34, 0) }));
                var data = phone.Expect(ClientHandler.MD_DESK_INPUT_DATA);
                // The input payload is four 32-bit integers: the pen-down code, x, y and a zero.
                Assert.Equal(new[] { MainWin.INPUT_PEN_DOWN, 12, 34, 0 },
                    new[] { 0, 4, 8, 12 }.Select(i => BitConverter.ToInt32(data, i)));
            }
        }

        [Fact]
        public void TitleBarDataReachesTheStatusLineAndInfoPanel()
        {
            using (var phone = new Phone())
            {
                phone.SendStructs(ClientHandler.MD_TITLEBARINFO_DATA, new TITLE_BAR_INFO
                    { operator_name = "TestNet", signal_level = 40, battery_level = 90, time = "12:34" });
                // The status line joins the operator, the signal percent, the battery percent and
                // the time, with two spaces between fields.
                Assert.True(Ui.WaitFor(() => phone.Win.titleBarLabel.Text == "TestNet  signal 40%  battery 90%  12:34"
                    && phone.Win.infoLabel.Text.Contains("TestNet")));
            }
        }

        [Fact]
        public void DisconnectLeavesTheWindowDisconnectedAndAcceptingAgain()
        {
            using (var phone = new Phone())
            {
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                phone.Send(ClientHandler.MD_DISCONNECT);
                Assert.True(Ui.WaitFor(() => !phone.Win.ConnectedState
                    && phone.Win.connectionStatusLabel.Text.StartsWith("Waiting")));
                // After the disconnect, reading from the old stream must fail with an IOException.
                Assert.ThrowsAny<IOException>(() => phone.ReadExactly(1));
                // the next phone is served once the last one's thread has ended
                for (int i = 0; ; i++)
                {
                    // Connecting is tried up to 21 times, 100 ms apart: the filter catches
                    // failures while i is 0 to 19, so a failure on the attempt with i equal to 20
                    // escapes. A phone that is served is first asked for title bar data.
                    try
                    {
                        phone.Connect();
                        Assert.Equal(ClientHandler.MD_TITLEBARINFO_GET_DATA, phone.Request().Key);
                        break;
                    }
                    catch (IOException) when (i < 20)
                    {
                        phone.Client.Close();
                        Thread.Sleep(100);
                    }
                }
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
            }
        }
    }
}
