// Phone stand-in, screen part: the phone's status (title bar, system and device info, from
// data files in \Windows\Data) and its screen, a 240x320 16 bpp (5-5-5) frame drawn from the
// stand-in's state: the title bar, the application last run, the text typed and the last pen
// strokes. Pen and key events from the desktop change that state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TalvoVik;

partial class Phone
{
    /// <summary>
    /// Handlers for desktop requests and for pen and key events only change the fields below and
    /// set dirty. SendFrame redraws through Draw and Render only when dirty is set or the clock
    /// text differs from drawn_clock; otherwise it sleeps 10 ms and sends nothing. The first frame
    /// goes out whole as MD_DESK_PIC and is kept in shown. Each later frame is compared with shown,
    /// its changed pixels are grouped into runs, and Rle packs that list into MD_DESK_PIC_PART. The
    /// title, system, device and app data are reread from their files on each request, so editing
    /// those files changes the next answer.
    /// </summary>
    const int SCREEN_W = 240, SCREEN_H = 320;

    TITLE_BAR_INFO title;
    MLINK_APP? running_app;
    StringBuilder typed_text = new StringBuilder();
    /// <summary>The last pen strokes, each from pen down to pen up.</summary>
    List<List<Point>> strokes = new List<List<Point>>();
    /// <summary>The frame the desktop has, bottom-up rows; null before the first.</summary>
    ushort[] shown;
    bool dirty = true;
    string drawn_clock;

    partial void RegisterScreen()
    {
        LoadTitle();
        handlers[ClientHandler.MD_TITLEBARINFO_GET_DATA] = delegate
        {
            LoadTitle();
            TITLE_BAR_INFO t = title;
            t.time = Clock();
            SendStructs(ClientHandler.MD_TITLEBARINFO_DATA, t);
        };
        handlers[ClientHandler.MD_INFO_GET_SYSTEM_INFO_DATA] = delegate
        {
            Dictionary<string, string> v = ReadValues("sysinfo.txt");
            MD_SYSTEM_INFO s = new MD_SYSTEM_INFO();
            s.processor = Value(v, "processor");
            s.memory_total_kb = (uint)Number(v, "memory_total_kb");
            s.memory_free_kb = (uint)Number(v, "memory_free_kb");
            s.storage_total_kb = (uint)Number(v, "storage_total_kb");
            s.storage_free_kb = (uint)Number(v, "storage_free_kb");
            s.storage_card_total_kb = (uint)Number(v, "storage_card_total_kb");
            s.storage_card_free_kb = (uint)Number(v, "storage_card_free_kb");
            SendStructs(ClientHandler.MD_INFO_SYSTEM_INFO_DATA, s);
        };
        handlers[ClientHandler.MD_GET_DEV_INFO] = delegate
        {
            Dictionary<string, string> v = ReadValues("devinfo.txt");
            DEV_INFO d = new DEV_INFO();
            d.device_name = Value(v, "device_name");
            d.manufacturer = Value(v, "manufacturer");
            d.model = Value(v, "model");
            d.os_version = Value(v, "os_version");
            d.imei = Value(v, "imei");
            SendStructs(ClientHandler.MD_DEV_INFO, d);
        };
        handlers[ClientHandler.MD_MLINK_GET_APP_LIST] = delegate
        {
            List<MLINK_APP> apps = new List<MLINK_APP>();
            foreach (string[] row in ReadData("apps.txt"))
            {
                MLINK_APP app = new MLINK_APP();
                app.name = row[0];
                app.path = row.Length > 1 ? row[1] : "";
                apps.Add(app);
            }
            SendStructs(ClientHandler.MD_MLINK_APP_LIST, apps.ToArray());
        };
        handlers[ClientHandler.MD_MLINK_RUN_APP_CMD] = data =>
        {
            running_app = FromBytes<MLINK_APP>(data);
            Console.WriteLine("running " + running_app.Value.name + " (" + running_app.Value.path + ")");
            dirty = true;
        };
        handlers[ClientHandler.MD_DESK_GET_RES] = delegate
        {
            Send(ClientHandler.MD_DESK_RES, Ints(SCREEN_W, SCREEN_H));
        };
        handlers[ClientHandler.MD_DESK_INPUT_DATA] = Input;
        handlers[ClientHandler.MD_DESK_GET_PIC] = delegate { SendFrame(); };
    }

    #region *** Data files ***

    /// <summary>
    /// A data file of "name TAB value" rows.
    /// </summary>
    static Dictionary<string, string> ReadValues(string name)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string[] row in ReadData(name))
            if (row.Length > 1)
                values[row[0].Trim()] = row[1].Trim();
        return values;
    }

    static string Value(Dictionary<string, string> values, string name)
    {
        string v;
        return values.TryGetValue(name, out v) ? v : "";
    }

    static int Number(Dictionary<string, string> values, string name)
    {
        int n;
        int.TryParse(Value(values, name), out n);
        return n;
    }

    void LoadTitle()
    {
        Dictionary<string, string> v = ReadValues("titlebar.txt");
        title.operator_name = Value(v, "operator");
        title.signal_level = Number(v, "signal");
        title.battery_level = Number(v, "battery");
        title.battery_charging = Number(v, "charging");
        title.time = Value(v, "time");
        dirty = true;
    }

    /// <summary>
    /// The time of titlebar.txt, or the clock's when the file gives none.
    /// </summary>
    string Clock()
    {
        return title.time.Length > 0 ? title.time : DateTime.Now.ToString("HH:mm");
    }

    static byte[] Ints(params int[] values)
    {
        byte[] data = new byte[values.Length * 4];
        Buffer.BlockCopy(values, 0, data, 0, data.Length);
        return data;
    }

    #endregion

    #region *** Input ***

    /// <summary>
    /// One MD_DESK_INPUT_DATA event: int type, x, y, key (MainWin.INPUT_*).
    /// </summary>
    void Input(byte[] data)
    {
        int type = BitConverter.ToInt32(data, 0);
        Point p = new Point(BitConverter.ToInt32(data, 4), BitConverter.ToInt32(data, 8));
        char key = (char)BitConverter.ToInt32(data, 12);
        if (type == MainWin.INPUT_PEN_DOWN)
        {
            strokes.Add(new List<Point>());
            if (strokes.Count > 5)
                strokes.RemoveAt(0);
        }
        if (type == MainWin.INPUT_PEN_DOWN || type == MainWin.INPUT_PEN_MOVE)
        {
            if (strokes.Count > 0)
                strokes[strokes.Count - 1].Add(p);
        }
        else if (type == MainWin.INPUT_KEY)
        {
            if (key == '\b' && typed_text.Length > 0)
                typed_text.Length--;
            else if (key == '\r')
                typed_text.Append('\n');
            else if (key >= ' ')
                typed_text.Append(key);
        }
        dirty = true;
    }

    #endregion

    #region *** Screen ***

    void Draw(Graphics g)
    {
        g.Clear(Color.White);
        using (Font small = new Font("DejaVu Sans", 8))
        using (Font big = new Font("DejaVu Sans", 13, FontStyle.Bold))
        {
            // title bar: operator, signal bars, battery, time
            g.FillRectangle(Brushes.Navy, 0, 0, SCREEN_W, 20);
            g.DrawString(title.operator_name, small, Brushes.White, 2, 4);
            for (int i = 0; i < 4; i++)
                if (title.signal_level > i * 25)
                    g.FillRectangle(Brushes.White, 120 + i * 4, 14 - i * 3, 3, 3 + i * 3);
            g.DrawRectangle(Pens.White, 142, 6, 22, 9);
            g.FillRectangle(title.battery_charging != 0 ? Brushes.LightGreen : Brushes.White, 144, 8, 19 * Math.Min(100, title.battery_level) / 100, 6);
            g.DrawString(Clock(), small, Brushes.White, 200, 4);

            // the application last run, or the start screen
            g.DrawString(running_app == null ? "Today" : running_app.Value.name, big, Brushes.Navy, 6, 28);
            g.DrawString(running_app == null ? DateTime.Now.ToString("dddd, d MMMM yyyy") : running_app.Value.path, small, Brushes.Gray, 8, 54);

            // what was typed
            g.DrawRectangle(Pens.Gray, 6, 200, SCREEN_W - 12, 80);
            g.DrawString(typed_text.ToString(), small, Brushes.Black, new RectangleF(8, 202, SCREEN_W - 16, 76));

            // the last pen strokes, the newest with its point
            using (Pen pen = new Pen(Color.Red, 2))
                foreach (List<Point> stroke in strokes)
                {
                    g.DrawEllipse(pen, stroke[0].X - 4, stroke[0].Y - 4, 8, 8);
                    if (stroke.Count > 1)
                        g.DrawLines(pen, stroke.ToArray());
                }
            g.FillRectangle(Brushes.LightGray, 0, 300, SCREEN_W, 20);
            if (strokes.Count > 0)
            {
                List<Point> last = strokes[strokes.Count - 1];
                g.DrawString("tap " + last[0].X + "," + last[0].Y, small, Brushes.Black, 4, 304);
            }
        }
    }

    /// <summary>
    /// The screen as 16 bpp 5-5-5 pixels, bottom-up rows (SCREEN_W is even: no row padding).
    /// </summary>
    ushort[] Render()
    {
        int[] argb = new int[SCREEN_W * SCREEN_H];
        using (Bitmap bmp = new Bitmap(SCREEN_W, SCREEN_H, PixelFormat.Format32bppArgb))
        {
            using (Graphics g = Graphics.FromImage(bmp))
                Draw(g);
            BitmapData bits = bmp.LockBits(new Rectangle(0, 0, SCREEN_W, SCREEN_H), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < SCREEN_H; y++)
                Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), argb, y * SCREEN_W, SCREEN_W);
            bmp.UnlockBits(bits);
        }
        ushort[] frame = new ushort[argb.Length];
        for (int y = 0; y < SCREEN_H; y++)
            for (int x = 0; x < SCREEN_W; x++)
            {
                int c = argb[y * SCREEN_W + x];
                frame[(SCREEN_H - 1 - y) * SCREEN_W + x] = (ushort)((((c >> 19) & 0x1F) << 10) | (((c >> 11) & 0x1F) << 5) | ((c >> 3) & 0x1F));
            }
        return frame;
    }

    /// <summary>
    /// Answers MD_DESK_GET_PIC: the whole frame the first time, then the changed pixels
    /// (MD_DESK_PIC_PART), or nothing when nothing changed.
    /// </summary>
    void SendFrame()
    {
        if (!dirty && Clock() == drawn_clock)
        {
            Thread.Sleep(10);
            return;
        }
        ushort[] frame = Render();
        dirty = false;
        drawn_clock = Clock();
        if (shown == null)
        {
            byte[] data = new byte[frame.Length * 2];
            Buffer.BlockCopy(frame, 0, data, 0, data.Length);
            Send(ClientHandler.MD_DESK_PIC, data);
            shown = frame;
            return;
        }

        // [ushort runs][int start pixel, int count, count pixels]...; unchanged gaps under
        // 16 pixels join two runs (so there are fewer than 65536 runs).
        List<ushort> units = new List<ushort>();
        units.Add(0);
        int runs = 0;
        for (int i = 0; i < frame.Length; )
        {
            if (frame[i] == shown[i])
            {
                i++;
                continue;
            }
            int end = i + 1;
            for (int j = end; j < frame.Length && j - end < 16; j++)
                if (frame[j] != shown[j])
                    end = j + 1;
            units.AddRange(new ushort[] { (ushort)i, (ushort)(i >> 16), (ushort)(end - i), (ushort)((end - i) >> 16) });
            for (int j = i; j < end; j++)
                units.Add(frame[j]);
            runs++;
            i = end;
        }
        if (runs == 0)
        {
            Thread.Sleep(10);
            return;
        }
        units[0] = (ushort)runs;
        Send(ClientHandler.MD_DESK_PIC_PART, Rle(units));
        shown = frame;
    }

    /// <summary>
    /// The form RLE_Decompress16BitArray expands: 0x0001, length, value for a run; a unit
    /// equal to 0x0001 always goes out as a run.
    /// </summary>
    static byte[] Rle(List<ushort> units)
    {
        List<ushort> packed = new List<ushort>();
        for (int i = 0; i < units.Count; )
        {
            int j = i + 1;
            while (j < units.Count && units[j] == units[i] && j - i < ushort.MaxValue)
                j++;
            if (j - i >= 4 || units[i] == 1)
                packed.AddRange(new ushort[] { 1, (ushort)(j - i), units[i] });
            else
                for (int k = i; k < j; k++)
                    packed.Add(units[i]);
            i = j;
        }
        byte[] data = new byte[packed.Count * 2];
        Buffer.BlockCopy(packed.ToArray(), 0, data, 0, data.Length);
        return data;
    }

    #endregion
}
