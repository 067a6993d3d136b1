using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

// Every test class opens a MainWin on the one port and some set TALVOVIK_PHONE_DIR: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalvoVik.Tests
{
    /// <summary>
    /// Runs the program's forms on one UI thread with a message loop, as Application.Run does.
    /// </summary>
    public static class Ui
    {
        static Control marshal;

        static Ui()
        {
            // The UI thread must not touch Ui's statics while this constructor runs.
            var ready = new ManualResetEvent(false);
            Control control = null;
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            marshal = control;
        }

        public static T Run<T>(Func<T> f)
        {
            return (T)marshal.Invoke(f);
        }

        public static void Run(Action a)
        {
            marshal.Invoke(a);
        }

        /// <summary>
        /// Polls cond on the UI thread until it holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> cond, int ms = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                if (Run(cond)) return true;
                Thread.Sleep(20);
            }
            return false;
        }
    }

    /// <summary>
    /// A shown MainWin and a test playing the phone on a loopback socket.
    /// </summary>
    public class Phone : IDisposable
    {
        public MainWin Win;
        public TcpClient Client;
        public NetworkStream Stream;

        public Phone(bool connect = true)
        {
            Win = Ui.Run(() => { var w = new MainWin(); w.Show(); return w; });
            if (connect) Connect();
        }

        public void Connect()
        {
            Client = new TcpClient("127.0.0.1", MainWin.LISTEN_PORT);
            Client.ReceiveTimeout = 10000;
            Stream = Client.GetStream();
        }

        public void Send(int type, byte[] data = null)
        {
            data = data ?? new byte[0];
            var buf = new byte[8 + data.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(type), 0, buf, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, buf, 4, 4);
            Buffer.BlockCopy(data, 0, buf, 8, data.Length);
            Stream.Write(buf, 0, buf.Length);
        }

        public void SendStructs<T>(int type, params T[] items)
        {
            int size = Marshal.SizeOf(typeof(T));
            var data = new byte[size * items.Length];
            IntPtr p = Marshal.AllocHGlobal(size);
            for (int i = 0; i < items.Length; i++)
            {
                Marshal.StructureToPtr(items[i], p, false);
                Marshal.Copy(p, data, i * size, size);
            }
            Marshal.FreeHGlobal(p);
            Send(type, data);
        }

        public static T FromBytes<T>(byte[] data, int offset = 0)
        {
            var h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject() + offset, typeof(T)); }
            finally { h.Free(); }
        }

        public byte[] ReadExactly(int n)
        {
            var buf = new byte[n];
            int off = 0;
            while (off < n)
            {
                int r = Stream.Read(buf, off, n - off);
                if (r == 0) throw new System.IO.EndOfStreamException();
                off += r;
            }
            return buf;
        }

        /// <summary>
        /// Sends MD_REQUEST_COMMAND and reads the command the desktop answers with.
        /// </summary>
        public KeyValuePair<int, byte[]> Request()
        {
            Send(ClientHandler.MD_REQUEST_COMMAND);
            var header = ReadExactly(8);
            int size = BitConverter.ToInt32(header, 4);
            return new KeyValuePair<int, byte[]>(BitConverter.ToInt32(header, 0), ReadExactly(size));
        }

        /// <summary>
        /// Requests commands until the desktop sends one of the given type; returns its data.
        /// </summary>
        public byte[] Expect(int type, int tries = 2000)
        {
            for (int i = 0; i < tries; i++)
            {
                var c = Request();
                if (c.Key == type) return c.Value;
            }
            throw new Exception("command " + type + " never came");
        }

        public void Dispose()
        {
            if (Client != null) Client.Close();
            Ui.Run(() => { Win.Close(); Win.Dispose(); });
        }
    }
}
