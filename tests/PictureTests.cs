/*
 * Exercises the pictures view against a simulated phone. Open presses the pictures button and
 * reads back the folder the desktop requests. SendList writes a raw MD_PICTURES_THUMBNAIL_LIST
 * packet straight to the stream, and the tests then check list contents, thumbnail pixels, folder
 * navigation, cancelling, copying a large file onto the phone and the picture viewer. Tests that
 * touch files run inside InPhoneDir, so the phone's My Pictures folder is a new temp folder.
 * Private handlers and fields are reached through reflection, and all UI access goes through
 * Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalvoVik.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// The word sent after each thumbnail: CONTINUE keeps the list going, and CANCEL must stop
        /// it after that thumbnail, as the cancel test checks.
        /// </summary>
        const int CONTINUE = ClientHandler.MD_PICTURES_PIC_LOAD_CONTINUE, CANCEL = ClientHandler.MD_PICTURES_PIC_LOAD_CANCEL;

        /// <summary>
        /// Clicks the pictures button and returns the view and the folder the desktop asked for.
        /// </summary>
        static PicturesView Open(Phone phone, out string path)
        {
            Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
            // Button index 5 opens the pictures view; the desktop then asks for the thumbnail
            // path, and Open returns that path through its out parameter.
            Ui.Run(() => phone.Win.PressButton(5));
            path = Phone.FromBytes<IMG_FOLDER>(phone.Expect(ClientHandler.MD_PICTURES_GET_THUMBNAIL_PATH)).folder_name;
            return phone.Win.picturesView1;
        }

        /// <summary>
        /// Encodes a name as UTF-16 into a fixed, zero-padded 520-byte field; a name of more than
        /// 260 characters does not fit, and GetBytes then throws.
        /// </summary>
        static byte[] Name(string name)
        {
            var b = new byte[520];
            Encoding.Unicode.GetBytes(name, 0, name.Length, b, 0);
            return b;
        }

        /// <summary>
        /// MD_PICTURES_THUMBNAIL_LIST announcing count thumbnails: the folders, then each picture
        /// (top half red, bottom half blue, rows bottom-up BGR) followed by its word in after.
        /// </summary>
        static void SendList(Phone phone, string[] folders, int count, string[] pictures, int[] after)
        {
            var data = new List<byte>();
            // The header is the packet code, then a size of count entries of 520 name bytes plus
            // 30000 pixel bytes each, then the byte length of the folder names. For example, two
            // entries give 2 × 30520 = 61040. The size uses count, not pictures.Length, so a test
            // can announce more thumbnails than it sends.
            data.AddRange(BitConverter.GetBytes(ClientHandler.MD_PICTURES_THUMBNAIL_LIST));
            data.AddRange(BitConverter.GetBytes(count * (520 + 30000)));
            data.AddRange(BitConverter.GetBytes(folders.Length * 520));
            foreach (var f in folders) data.AddRange(Name(f));
            for (int i = 0; i < pictures.Length; i++)
            {
                data.AddRange(Name(pictures[i]));
                // Each thumbnail is 10000 three-byte pixels, read back as a 100 by 100 image. Rows
                // are stored bottom-up, so the first 5000 pixels in memory are the bottom half,
                // which the assertions expect in blue.
                for (int p = 0; p < 10000; p++)
                    data.AddRange(p < 5000 ? new byte[] { 255, 0, 0 } : new byte[] { 0, 0, 255 });
                data.AddRange(BitConverter.GetBytes(after[i]));
            }
            phone.Stream.Write(data.ToArray(), 0, data.Count);
        }

        static string[] Texts(PicturesView view)
        {
            // Folders are marked with a trailing slash when their Tag equals true; every item,
            // pictures included, needs a non-null Tag, or the Equals call throws.
            return Ui.Run(() => view.ThumbListView.Items.Cast<ListViewItem>().Select(i => i.Text + (i.Tag.Equals(true) ? "/" : "")).ToArray());
        }

        [Fact]
        public void ThumbnailListPutsFoldersThenPicturesWithImagesAndEndsLoading()
        {
            using (var phone = new Phone())
            {
                string path;
                var view = Open(phone, out path);
                Assert.Equal(@"\My Documents\My Pictures\", path);
                // While the list loads, the first outlook bar button is disabled, and it is
                // enabled again once loading ends.
                Assert.False(Ui.Run(() => phone.Win.outlookBar1.Buttons[0].Enabled));

                SendList(phone, new[] { "Holiday", "Work" }, 2, new[] { "a.jpg", "b.png" }, new[] { CONTINUE, CONTINUE });
                Assert.True(Ui.WaitFor(() => !view.thumbsLoading));
                // The parent entry ../ comes first, then the folders in packet order, then the
                // pictures.
                Assert.Equal(new[] { "../", "Holiday/", "Work/", "a.jpg", "b.png" }, Texts(view));
                // Item 4 is b.png; pixel (50,10) lies in its top half and pixel (50,90) in its
                // bottom half.
                var thumb = Ui.Run(() => (Bitmap)view.ThumbImageList.Images[view.ThumbListView.Items[4].ImageIndex]);
                Assert.Equal(Color.Red.ToArgb(), thumb.GetPixel(50, 10).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), thumb.GetPixel(50, 90).ToArgb());
                Assert.True(Ui.Run(() => view.ThumbListView.Visible && phone.Win.outlookBar1.Buttons[0].Enabled));
            }
        }

        [Fact]
        public void EnteringAFolderTheComboListsAsksForItOnce()
        {
            using (var phone = new Phone())
            {
                string path;
                var view = Open(phone, out path);
                // Selects an item and double-clicks it through the protected OnMouseDoubleClick,
                // checks the folder that is requested, then answers with a listing that holds only
                // the given folders.
                Action<int, string, string[]> enter = (index, folder, folders) =>
                {
                    Ui.Run(() =>
                    {
                        view.ThumbListView.Items[index].Selected = true;
                        typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(view.ThumbListView, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                    });
                    Assert.Equal(folder, Phone.FromBytes<IMG_FOLDER>(phone.Expect(ClientHandler.MD_PICTURES_GET_THUMBNAIL_PATH)).folder_name);
                    SendList(phone, folders, 0, new string[0], new int[0]);
                    Assert.True(Ui.WaitFor(() => !view.thumbsLoading));
                };
                SendList(phone, new[] { "A" }, 0, new string[0], new int[0]);
                Assert.True(Ui.WaitFor(() => !view.thumbsLoading));
                // Index 1 is folder A below ../, and index 0 is ../, which leads back to the
                // starting path.
                enter(1, path + @"A\", new string[0]);
                enter(0, path, new[] { "A" });
                enter(1, path + @"A\", new string[0]);
                // No path request may follow the three entries, so each entry must have asked for
                // its folder exactly once.
                for (int i = 0; i < 5; i++)
                    Assert.NotEqual(ClientHandler.MD_PICTURES_GET_THUMBNAIL_PATH, phone.Request().Key);
            }
        }

        /// <summary>
        /// Runs body with TALVOVIK_PHONE_DIR set to a new folder holding \My Documents\My Pictures.
        /// </summary>
        static void InPhoneDir(Action<string> body)
        {
            // The earlier value is restored and the folder deleted even when body throws.
            string old = Environment.GetEnvironmentVariable("TALVOVIK_PHONE_DIR");
            string dir = Path.Combine(Path.GetTempPath(), "pictests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "My Documents", "My Pictures"));
            Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", dir);
            try { body(dir); }
            finally
            {
                Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", old);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CancelStartsTheClientAndTheListStopsAfterTheCancelledThumbnail()
        {
            InPhoneDir(dir =>
            {
                using (var phone = new Phone())
                {
                    string path;
                    var view = Open(phone, out path);
                    // Pressing Cancel must add a tab-prefixed cancel_img_load entry to the
                    // .processes file in the phone folder.
                    Ui.Run(() => ((Button)view.Controls["btnCancel"]).PerformClick());
                    Assert.Contains("\tcancel_img_load", File.ReadAllText(Path.Combine(dir, ".processes")));

                    // Three thumbnails are announced but only one is sent, and it ends with
                    // CANCEL; loading must still finish, with only that picture listed.
                    SendList(phone, new string[0], 3, new[] { "a.jpg" }, new[] { CANCEL });
                    Assert.True(Ui.WaitFor(() => !view.thumbsLoading));
                    Assert.Equal(new[] { "../", "a.jpg" }, Texts(view));
                }
            });
        }

        [Fact]
        public void CopyProgressOfAFileOver42MBNeverFallsBack()
        {
            InPhoneDir(dir =>
            {
                string name = "big" + Guid.NewGuid().ToString("N") + ".bin";
                string file = Path.Combine(Path.GetTempPath(), name);
                // SetLength sizes the file to 45,000,000 bytes without writing its contents.
                using (var f = File.Create(file)) f.SetLength(45000000);
                try
                {
                    using (var phone = new Phone())
                    {
                        string path;
                        var view = Open(phone, out path);
                        SendList(phone, new string[0], 0, new string[0], new int[0]);
                        Assert.True(Ui.WaitFor(() => !view.thumbsLoading));
                        // copy_dlg is a private field, so reflection fetches the dialog that the
                        // view uses to copy dropped files.
                        var dlg = (CeCopyDialog)typeof(PicturesView).GetField("copy_dlg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                        // Subscribed after the view, so each value is read once the view has set it.
                        var seen = new List<int>();
                        // Records the bar value on each in-progress event; the check below
                        // requires these values never to decrease and to end at 100.
                        dlg.ce_copy.OnDataCopying += (o, e) => { if (e.copy_event == CeCopyEvent.CopyInProgress) seen.Add(Ui.Run(() => dlg.progressBar1.Value)); };
                        var args = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                        Ui.Run(() => typeof(PicturesView).GetMethod("ThumbListView_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { view, args }));
                        // Waits up to a minute for the dialog to finish before checking that the
                        // full length arrived in My Pictures.
                        Assert.True(Ui.WaitFor(() => !dlg.IsBusy(), 60000));
                        Assert.Equal(45000000, new FileInfo(Path.Combine(dir, "My Documents", "My Pictures", name)).Length);
                        for (int i = 1; i < seen.Count; i++)
                            Assert.True(seen[i] >= seen[i - 1], seen[i - 1] + " then " + seen[i]);
                        Assert.Equal(100, seen[seen.Count - 1]);
                    }
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }

        [Fact]
        public void ViewerCopiesThePictureFromThePhone()
        {
            InPhoneDir(dir =>
            {
                string name = "v" + Guid.NewGuid().ToString("N") + ".png";
                string file = Path.Combine(dir, "My Documents", "My Pictures", name);
                using (var bmp = new Bitmap(8, 8)) bmp.Save(file);
                using (var phone = new Phone())
                {
                    string path;
                    var view = Open(phone, out path);
                    SendList(phone, new string[0], 1, new[] { name }, new[] { CONTINUE });
                    Assert.True(Ui.WaitFor(() => !view.thumbsLoading));

                    // View shows the dialog modally, so it is clicked from a thread of its own.
                    var click = new Thread(() => Ui.Run(() =>
                    {
                        // Item 1 is the only picture, and the first entry of the context menu
                        // opens the viewer.
                        view.ThumbListView.Items[1].Selected = true;
                        view.ThumbListView.ContextMenuStrip.Items[0].PerformClick();
                    }));
                    click.Start();
                    // Finds the viewer by looking for a control named pictureBox in any open
                    // PictureShowDialog; the wait also requires its Image to be set.
                    Func<PictureBox> box = () => Application.OpenForms.OfType<PictureShowDialog>().Select(d => (PictureBox)d.Controls.Find("pictureBox", true)[0]).FirstOrDefault();
                    bool shown = Ui.WaitFor(() => box() != null && box().Image != null);
                    // The viewer copies the picture to the temp folder under the same name; the
                    // copy is read while the dialog is still open.
                    byte[] copied = shown ? File.ReadAllBytes(Path.Combine(Path.GetTempPath(), name)) : null;
                    // Closes every viewer before the assertions run, so the click thread is
                    // released and no dialog stays open when an assertion fails.
                    Ui.Run(() => { foreach (var d in Application.OpenForms.OfType<PictureShowDialog>().ToList()) d.Close(); });
                    click.Join(5000);
                    Assert.True(shown);
                    Assert.Equal(File.ReadAllBytes(file), copied);
                }
            });
        }
    }
}
