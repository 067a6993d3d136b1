// Stand-in for the phone and the small client program it runs: a host this machine lacks.
// It connects to the desktop program over TCP and speaks the protocol ClientHandler reads:
// it asks for a command with MD_REQUEST_COMMAND, acts on the answer and sends its reply
// packets. Its data comes from text files in the phone folder (README, "Phone stand-in").
// Usage: mono PhoneStub.exe [host] [port]; commands typed on standard input (quit, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using TalvoVik;

partial class Phone
{
    /// <summary>
    /// The folder that stands for the phone's storage, shared with the RAPI stand-in.
    /// </summary>
    public static string Folder
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("TALVOVIK_PHONE_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetDirectoryName(typeof(Phone).Assembly.Location), "..", "stubs", "phonefs");
            return dir;
        }
    }

    /// <summary>
    /// A device path such as \Windows\Data\x.txt under the phone folder.
    /// </summary>
    public static string Local(string device_path)
    {
        return Path.Combine(Folder, device_path.Replace('\\', '/').TrimStart('/'));
    }

    /// <summary>
    /// The lines of a data file under \Windows\Data, without blank lines and # comments.
    /// </summary>
    public static List<string[]> ReadData(string name)
    {
        List<string[]> rows = new List<string[]>();
        string path = Local(@"\Windows\Data\" + name);
        if (!File.Exists(path))
            return rows;
        foreach (string line in File.ReadAllLines(path))
        {
            if (line.Trim().Length == 0 || line.StartsWith("#"))
                continue;
            rows.Add(line.Split('\t'));
        }
        return rows;
    }

    NetworkStream stream;
    readonly object write_lock = new object();
    /// <summary>Handlers of the desktop's commands, by packet type.</summary>
    readonly Dictionary<int, Action<byte[]>> handlers = new Dictionary<int, Action<byte[]>>();
    /// <summary>Handlers of commands typed on standard input, by their first word.</summary>
    readonly Dictionary<string, Action<string[]>> typed = new Dictionary<string, Action<string[]>>();
    /// <summary>Handlers of the arguments CeCreateProcess hands to the client program.</summary>
    readonly Dictionary<string, Action> process_args = new Dictionary<string, Action>();
    volatile bool running = true;

    static int Main(string[] args)
    {
        string host = args.Length > 0 ? args[0] : "127.0.0.1";
        int port = args.Length > 1 ? int.Parse(args[1]) : MainWin.LISTEN_PORT;
        TcpClient client = null;
        while (client == null)
        {
            try { client = new TcpClient(host, port); }
            catch (SocketException) { Thread.Sleep(1000); }
        }
        Console.WriteLine("connected to " + host + ":" + port + ", phone folder " + Folder);
        Phone phone = new Phone();
        phone.stream = client.GetStream();
        client.NoDelay = true;
        phone.Run();
        client.Close();
        return 0;
    }

    partial void RegisterScreen();
    partial void RegisterCalls();
    partial void RegisterMessages();
    partial void RegisterAgenda();
    partial void RegisterPictures();
    partial void RegisterFavorites();

    void Run()
    {
        handlers[ClientHandler.MD_MDESKTOP_IS_CONNECT_OK] = delegate { Send(ClientHandler.MD_MDESKTOP_CONNECT_OK, null); };
        typed["quit"] = delegate { Send(ClientHandler.MD_DISCONNECT, null); running = false; };
        RegisterScreen();
        RegisterCalls();
        RegisterMessages();
        RegisterAgenda();
        RegisterPictures();
        RegisterFavorites();

        Thread input = new Thread(ReadTyped);
        input.IsBackground = true;
        input.Start();

        try
        {
            while (running)
            {
                PollProcesses();
                Send(ClientHandler.MD_REQUEST_COMMAND, null);
                byte[] header = ReadExactly(8);
                int type = BitConverter.ToInt32(header, 0);
                byte[] data = ReadExactly(BitConverter.ToInt32(header, 4));
                Action<byte[]> handler;
                if (type == ClientHandler.MD_IDLE)
                    Thread.Sleep(30);
                else if (handlers.TryGetValue(type, out handler))
                    lock (this) handler(data);
            }
        }
        catch (IOException)
        {
            if (running)
                Console.WriteLine("the desktop closed the link");
        }
    }

    void ReadTyped()
    {
        string line;
        while (running && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Action<string[]> action;
            if (words.Length == 0)
                continue;
            if (typed.TryGetValue(words[0], out action))
                lock (this) action(words);
            else
                Console.WriteLine("commands: " + string.Join(", ", new List<string>(typed.Keys).ToArray()));
        }
    }

    /// <summary>
    /// Runs what the RAPI stand-in's CeCreateProcess handed over: one line per start,
    /// "program TAB arguments", in the file .processes of the phone folder.
    /// </summary>
    public void PollProcesses()
    {
        string path = Path.Combine(Folder, ".processes");
        if (!File.Exists(path))
            return;
        string[] lines = File.ReadAllLines(path);
        File.Delete(path);
        foreach (string line in lines)
        {
            string[] parts = line.Split('\t');
            string arguments = parts.Length > 1 ? parts[1].Trim() : "";
            Action action;
            Console.WriteLine("started: " + line.Replace('\t', ' '));
            if (process_args.TryGetValue(arguments, out action))
                action();
        }
    }

    byte[] ReadExactly(int n)
    {
        byte[] buf = new byte[n];
        int off = 0;
        while (off < n)
        {
            int r = stream.Read(buf, off, n - off);
            if (r == 0)
                throw new IOException("closed");
            off += r;
        }
        return buf;
    }

    /// <summary>
    /// Sends one packet: int type, int size, then the data.
    /// </summary>
    public void Send(int type, byte[] data)
    {
        data = data ?? new byte[0];
        byte[] buf = new byte[8 + data.Length];
        Buffer.BlockCopy(BitConverter.GetBytes(type), 0, buf, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, buf, 4, 4);
        Buffer.BlockCopy(data, 0, buf, 8, data.Length);
        lock (write_lock)
            stream.Write(buf, 0, buf.Length);
    }

    public static byte[] ToBytes<T>(params T[] items)
    {
        int size = Marshal.SizeOf(typeof(T));
        byte[] data = new byte[size * items.Length];
        IntPtr p = Marshal.AllocHGlobal(size);
        for (int i = 0; i < items.Length; i++)
        {
            Marshal.StructureToPtr(items[i], p, false);
            Marshal.Copy(p, data, i * size, size);
        }
        Marshal.FreeHGlobal(p);
        return data;
    }

    public static T FromBytes<T>(byte[] data)
    {
        GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
        try { return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(T)); }
        finally { h.Free(); }
    }

    public void SendStructs<T>(int type, params T[] items)
    {
        Send(type, ToBytes(items));
    }
}
