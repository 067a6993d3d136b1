/*
 * Exercises PalmUsb by opening it, exchanging bytes and closing it, using the same constructor
 * arguments in each test. One test collects bytes through the DataReceived event. Another reads on
 * the test thread while a background thread writes. The last checks that reads with nothing sent
 * return zero without long stalls. Each test checks IsTreo before Open, and the last two close in
 * finally so a failed assertion still releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
                // The handler runs on the listening thread, so got is locked here and again where
                // the test compares it.
                lock (got) for (int i = 0; i < n; i++) got.Add(buf[i]);
                // Bytes may arrive over several events, so the signal waits until all five are
                // collected rather than firing on the first call.
                if (got.Count >= 5) done.Set();
            };
            var sent = new byte[] { 1, 2, 0, 254, 255 };
            Assert.Equal(5, usb.Write(sent, sent.Length));
            // A lost byte fails the test after five seconds instead of hanging it.
            Assert.True(done.WaitOne(5000));
            lock (got) Assert.Equal(sent, got.ToArray());

            usb.Close();
            Assert.False(usb.ConnectionOpen());
        }

        [Fact]
        public void ReadOnAnotherThreadWhileTheListenerBuffersKeepsEveryByte()
        {
            var usb = new PalmUsb(IntPtr.Zero, 0x54616c56);
            Assert.True(usb.IsTreo());
            // nothing handles DataReceived: the listening thread buffers whenever the test has read all
            usb.Open();
            // the listener of an instance closed just before may still be in its last receive
            Thread.Sleep(200);
            try
            {
                var sent = new byte[20000];
                // Varies the bytes so that a dropped or reordered byte changes the comparison; for
                // example, i = 251 gives (1757 + 1) mod 256 = 222.
                for (int i = 0; i < sent.Length; i++) sent[i] = (byte)(i * 7 + i / 251);
                // Forty writes of 500 bytes each, running alongside the reads below.
                var writer = new Thread(() => { for (int i = 0; i < sent.Length; i += 500) usb.Write(sent.Skip(i).Take(500).ToArray(), 500); });
                writer.IsBackground = true;
                writer.Start();
                var got = new List<byte>();
                var buf = new byte[1 << 20];
                var end = DateTime.Now.AddSeconds(20);
                // Stops after twenty seconds, so a lost byte ends in a failed comparison rather
                // than an endless loop.
                while (got.Count < sent.Length && DateTime.Now < end)
                {
                    int n = usb.Read(buf, 500);
                    for (int i = 0; i < n; i++) got.Add(buf[i]);
                }
                Assert.Equal(sent, got.ToArray());
            }
            finally { usb.Close(); }
        }

        [Fact]
        public void ReadsOnTheCallersThreadWithNothingSentEachWaitAboutTheReadTimeout()
        {
            var usb = new PalmUsb(IntPtr.Zero, 0x54616c56);
            Assert.True(usb.IsTreo());
            usb.Open();
            try
            {
                // each Read waits for the listener's receive in progress and then its own (50 ms each);
                // the short pause before each is when an unfair lock let the listener keep it for seconds
                var buf = new byte[64];
                var watch = System.Diagnostics.Stopwatch.StartNew();
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(10);
                    Assert.Equal(0, usb.Read(buf, 4));
                }
                // Ten reads of about 100 ms each finish near one second, so the five-second bound
                // catches the long stalls.
                Assert.True(watch.ElapsedMilliseconds < 5000, watch.ElapsedMilliseconds + " ms");
            }
            finally { usb.Close(); }
        }
    }
}
