using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace TalvoVik.Tests
{
    public class PalmUsbTests
    {
        [Fact]
        public void BytesWrittenToTheDeviceComeBackThroughDataReceived()
        {
            var usb = new PalmUsb(IntPtr.Zero, 0x54616c56);
            Assert.True(usb.IsTreo());
            usb.Open();
            Assert.True(usb.ConnectionOpen());

            var got = new List<byte>();
            var done = new ManualResetEvent(false);
            usb.DataReceived += (o, e) =>
            {
                var buf = new byte[64];
                int n = usb.Read(buf, 5);
                lock (got) for (int i = 0; i < n; i++) got.Add(buf[i]);
                if (got.Count >= 5) done.Set();
            };
            var sent = new byte[] { 1, 2, 0, 254, 255 };
            Assert.Equal(5, usb.Write(sent, sent.Length));
            Assert.True(done.WaitOne(5000));
            lock (got) Assert.Equal(sent, got.ToArray());

            usb.Close();
            Assert.False(usb.ConnectionOpen());
        }
    }
}
