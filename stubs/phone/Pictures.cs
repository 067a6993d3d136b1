// Stand-in for the phone client's pictures part: a host this machine lacks. It answers
// MD_PICTURES_GET_THUMBNAIL_PATH with the subfolders of that folder of the phone folder and a
// 100x100 24 bpp thumbnail of each picture in it (jpg, jpeg, png, bmp, gif), and stops after the
// current thumbnail once the desktop has run the client with "cancel_img_load".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using TalvoVik;

partial class Phone
{
    static readonly string[] picture_extensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

    /// <summary>Set by "cancel_img_load"; cleared when a thumbnail list ends.</summary>
    bool cancel_img_load;

    partial void RegisterPictures()
    {
        handlers[ClientHandler.MD_PICTURES_GET_THUMBNAIL_PATH] = data => SendThumbnails(FromBytes<IMG_FOLDER>(data).folder_name);
        process_args["cancel_img_load"] = () => cancel_img_load = true;
    }

    /// <summary>
    /// MD_PICTURES_THUMBNAIL_LIST as ClientHandler reads it: the header's size is the bytes of
    /// all IMG_THUMBNAILs; then an int with the bytes of the IMG_FOLDER records, the records, and
    /// each IMG_THUMBNAIL followed by an int MD_PICTURES_PIC_LOAD_CONTINUE, or
    /// MD_PICTURES_PIC_LOAD_CANCEL after which nothing more follows.
    /// </summary>
    void SendThumbnails(string device_path)
    {
        string dir = Local(device_path);
        List<IMG_FOLDER> folders = new List<IMG_FOLDER>();
        List<string> pictures = new List<string>();
        if (Directory.Exists(dir))
        {
            string[] dirs = Directory.GetDirectories(dir);
            string[] files = Directory.GetFiles(dir);
            Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string d in dirs)
            {
                IMG_FOLDER folder = new IMG_FOLDER();
                folder.folder_name = Path.GetFileName(d);
                folders.Add(folder);
            }
            foreach (string f in files)
                if (Array.IndexOf(picture_extensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
                    pictures.Add(f);
        }
        Console.WriteLine("pictures of " + device_path + ": " + folders.Count + " folders, " + pictures.Count + " pictures");

        int thumb_size = Marshal.SizeOf(typeof(ClientHandler.IMG_THUMBNAIL));
        byte[] folder_bytes = ToBytes(folders.ToArray());
        // The desktop reads the 8-byte header with one Read, so it goes out in one piece.
        byte[] head = new byte[12 + folder_bytes.Length];
        Buffer.BlockCopy(BitConverter.GetBytes(ClientHandler.MD_PICTURES_THUMBNAIL_LIST), 0, head, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(pictures.Count * thumb_size), 0, head, 4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(folder_bytes.Length), 0, head, 8, 4);
        Buffer.BlockCopy(folder_bytes, 0, head, 12, folder_bytes.Length);
        lock (write_lock)
        {
            Write(head);
            foreach (string picture in pictures)
            {
                ClientHandler.IMG_THUMBNAIL thumb = new ClientHandler.IMG_THUMBNAIL();
                thumb.filename = Path.GetFileName(picture);
                thumb.pic = Thumbnail(picture);
                Write(ToBytes(thumb));
                PollProcesses();
                Write(BitConverter.GetBytes(cancel_img_load ? ClientHandler.MD_PICTURES_PIC_LOAD_CANCEL : ClientHandler.MD_PICTURES_PIC_LOAD_CONTINUE));
                if (cancel_img_load)
                {
                    Console.WriteLine("picture loading cancelled after " + thumb.filename);
                    break;
                }
            }
        }
        cancel_img_load = false;
    }

    void Write(byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// The picture scaled to fit 100x100, keeping its aspect, centred on white: the bits of a
    /// 24 bpp bottom-up DIB (BGR, rows of 300 bytes).
    /// </summary>
    static byte[] Thumbnail(string file)
    {
        int side = ClientHandler.THUMBPIC_WIDTH, row = side * ClientHandler.THUMBPIC_BYTES_PERPIXEL;
        byte[] bits = new byte[row * side];
        using (Image image = Image.FromFile(file))
        using (Bitmap canvas = new Bitmap(side, side, PixelFormat.Format24bppRgb))
        {
            using (Graphics g = Graphics.FromImage(canvas))
            {
                float scale = Math.Min((float)side / image.Width, (float)side / image.Height);
                int w = Math.Max(1, (int)(image.Width * scale)), h = Math.Max(1, (int)(image.Height * scale));
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, (side - w) / 2, (side - h) / 2, w, h);
            }
            BitmapData locked = canvas.LockBits(new Rectangle(0, 0, side, side), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < side; y++)
                Marshal.Copy(new IntPtr(locked.Scan0.ToInt64() + (long)y * locked.Stride), bits, (side - 1 - y) * row, row);
            canvas.UnlockBits(locked);
        }
        return bits;
    }
}
