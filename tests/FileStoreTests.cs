/*
 * Tests the phone file store. TALVOVIK_PHONE_DIR points it at a fresh temp folder, so phone paths
 * such as \Docs\ land under that folder. Each test also gets its own desk folder. The tests cover
 * CeBrowser listing, sorting and navigation, CeCopy deletes and copies in both directions,
 * cancelling through CeCopyDialog, and ShellDataObject giving local copies when a drag ends. xUnit
 * builds a new instance for every test, so the constructor and Dispose bracket each test with its
 * own pair of folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalvoVik.Tests
{
    /// <summary>
    /// The phone's file store through the RAPI stand-in, on a phone folder each test makes.
    /// </summary>
    public class FileStoreTests : IDisposable
    {
        /// <summary>
        /// GUID names keep the folders of one run apart from those of another.
        /// </summary>
        readonly string phone = Path.Combine(Path.GetTempPath(), "phonefs_" + Guid.NewGuid().ToString("N"));
        readonly string desk = Path.Combine(Path.GetTempPath(), "desk_" + Guid.NewGuid().ToString("N"));

        public FileStoreTests()
        {
            Directory.CreateDirectory(phone);
            Directory.CreateDirectory(desk);
            // Set before any browser or copier is created in the test, so they all see this test's
            // folder.
            Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", phone);
        }

        public void Dispose()
        {
            // Recursive delete clears whatever the test copied.
            Directory.Delete(phone, true);
            Directory.Delete(desk, true);
        }

        static void Write(string path, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Bytes count 0..255 and wrap around, so a copy written at the wrong offset fails the
            // byte-for-byte comparisons.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
        }

        [Fact]
        public void BrowserListsFoldersFirstWithSizesAndUp()
        {
            Write(phone + "/Docs/b.txt", 1536);
            Write(phone + "/Docs/a.bin", 100);
            Directory.CreateDirectory(phone + "/Docs/Sub");
            // A CeBrowser shown at the root lists only the folder Docs, with no ".." row.
            var form = Ui.Run(() => { var f = new Form(); f.Controls.Add(new CeBrowser()); f.Show(); return f; });
            try
            {
                var rows = Ui.Run(() =>
                {
                    var b = (CeBrowser)form.Controls[0];
                    var root = b.fileListView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Assert.Equal(new[] { "Docs" }, root);
                    b.current_folder = @"\Docs\";
                    // Items are cleared first, so the rows read next come only from the \Docs\
                    // listing.
                    b.fileListView.Items.Clear();
                    b.GetFileListFromDevice(b.current_folder + "*.*");
                    return b.fileListView.Items.Cast<ListViewItem>()
                        .Select(i => i.Text + (i.SubItems.Count > 1 ? " " + i.SubItems[1].Text : "")).ToArray();
                });
                // Order is "..", then folders, then files by name. Files under 1 KB show bytes,
                // such as "100B"; 1536 bytes shows 1.5 formatted with ".##" plus "K", so the
                // decimal separator follows the current culture.
                Assert.Equal(new[] { "..", "Sub", "a.bin 100B", "b.txt " + 1.5f.ToString(".##") + "K" }, rows);
            }
            finally { Ui.Run(() => form.Dispose()); }
        }

        [Fact]
        public void BrowserSortsSizeAndDateByValueBothWays()
        {
            var files = new[] { "a 300 2021-03-14", "b 700 2024-02-29", "c 900 2018-05-30", "d 1536 2023-11-02",
                "e 5120 2019-07-04", "f 12000 2020-12-25", "g 2400000 2022-01-09" };
            foreach (var f in files.Select(l => l.Split(' ')))
            {
                Write(phone + "/Docs/" + f[0], int.Parse(f[1]));
                // Noon UTC keeps each file's date the same in any time zone.
                File.SetLastWriteTimeUtc(phone + "/Docs/" + f[0], DateTime.Parse(f[2]).AddHours(12));
            }
            Directory.CreateDirectory(phone + "/Docs/Sub");
            var form = Ui.Run(() => { var f = new Form(); f.Controls.Add(new CeBrowser()); f.Show(); return f; });
            try
            {
                var orders = Ui.Run(() =>
                {
                    var b = (CeBrowser)form.Controls[0];
                    b.current_folder = @"\Docs\";
                    b.fileListView.Items.Clear();
                    b.GetFileListFromDevice(b.current_folder + "*.*");
                    // OnColumnClick is protected; column 1 is clicked twice and then column 2
                    // twice.
                    var click = typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    return new[] { 1, 1, 2, 2 }.Select(column =>
                    {
                        click.Invoke(b.fileListView, new object[] { new ColumnClickEventArgs(column) });
                        // ".." is written as ^ and every other row as its first letter.
                        return string.Concat(b.fileListView.Items.Cast<ListViewItem>().Select(i => i.Text == ".." ? "^" : i.Text.Substring(0, 1)));
                    }).ToArray();
                });
                // Size ascending runs 300 < 700 < … < 2400000, giving abcdefg, and the second
                // click reverses it. Date ascending runs 2018 c, 2019 e, 2020 f, 2021 a, 2022 g,
                // 2023 d, 2024 b, giving cefagdb, then the reverse. The ".." and Sub rows stay
                // first either way.
                Assert.Equal(new[] { "^Sabcdefg", "^Sgfedcba", "^Scefagdb", "^Sbdgafec" }, orders);
            }
            finally { Ui.Run(() => form.Dispose()); }
        }

        [Fact]
        public void PathHistoryRootListsNoUpAndATextDropIsIgnored()
        {
            Directory.CreateDirectory(phone + "/Docs");
            var form = Ui.Run(() => { var f = new Form(); f.Controls.Add(new CeBrowser()); f.Show(); return f; });
            try
            {
                Ui.Run(() =>
                {
                    var b = (CeBrowser)form.Controls[0];
                    var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    b.fileListView.Items[0].Selected = true;
                    // At the root Items[0] is Docs, so the double click opens it.
                    typeof(Control).GetMethod("OnMouseDoubleClick", flags).Invoke(b.fileListView, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
                    Assert.Equal(@"\Docs\", b.current_folder);
                    var combo = (ComboBox)typeof(CeBrowser).GetField("pathCombo", flags).GetValue(b);
                    // The path combo remembers visited folders. Picking "\" goes back, and the
                    // root listing again has no "..".
                    combo.SelectedIndex = combo.Items.IndexOf(@"\");
                    Assert.Equal(@"\", b.current_folder);
                    Assert.Equal(new[] { "Docs" }, b.fileListView.Items.Cast<ListViewItem>().Select(i => i.Text));

                    var text = new DragEventArgs(new DataObject(DataFormats.Text, "hello"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                    // A drop carrying only text: the test passes as long as the handler does not
                    // throw.
                    typeof(CeBrowser).GetMethod("fileListView_DragDrop", flags).Invoke(b, new object[] { b.fileListView, text });
                });
            }
            finally { Ui.Run(() => form.Dispose()); }
        }

        [Fact]
        public void DeleteDirectoryRemovesTheWholeTree()
        {
            Write(phone + "/Tree/a.txt", 10);
            Write(phone + "/Tree/Sub/b.txt", 20);
            Directory.CreateDirectory(phone + "/Tree/Sub/Empty");
            Directory.CreateDirectory(phone + "/Keep");
            // Returns 0 here, and the whole tree is gone, empty nested folders included, while
            // Keep stays.
            Assert.Equal(0, CeCopy.DeleteDirectory(@"\Tree"));
            Assert.Equal(new[] { Path.Combine(phone, "Keep") }, Directory.GetFileSystemEntries(phone));
        }
        [Fact]
        public void TreeCopiedToThePhoneAndBack()
        {
            Write(desk + "/Album/one.jpg", 150000);
            Write(desk + "/Album/Sub/two.txt", 7);
            Directory.CreateDirectory(phone + "/Card");
            // AutoResetEvent resets after each WaitOne, so one event serves both copies.
            var ended = new AutoResetEvent(false);
            var copy = new CeCopy();
            copy.OnDataCopying += (o, e) => { if (e.copy_event == CeCopyEvent.CopyEnd) ended.Set(); };

            // The folder itself is copied into \Card, giving \Card\Album\… on the phone; one.jpg
            // is larger than one 100,000-byte chunk.
            copy.CopyToDevice(new[] { desk + "/Album" }, @"\Card");
            Assert.True(ended.WaitOne(10000));
            Assert.Equal(File.ReadAllBytes(desk + "/Album/one.jpg"), File.ReadAllBytes(phone + "/Card/Album/one.jpg"));
            Assert.Equal(File.ReadAllBytes(desk + "/Album/Sub/two.txt"), File.ReadAllBytes(phone + "/Card/Album/Sub/two.txt"));

            Directory.CreateDirectory(desk + "/Back");
            copy.CopyFromDevice(new[] { @"\Card\Album" }, desk + "/Back", false);
            Assert.True(ended.WaitOne(10000));
            Assert.Equal(File.ReadAllBytes(desk + "/Album/one.jpg"), File.ReadAllBytes(desk + "/Back/Album/one.jpg"));
            Assert.Equal(File.ReadAllBytes(desk + "/Album/Sub/two.txt"), File.ReadAllBytes(desk + "/Back/Album/Sub/two.txt"));
        }

        /// <summary>
        /// Cancel on the copy dialog, then on the progress window it shows, stops a copy from the
        /// phone after the current 100,000-byte chunk; the next copy runs whole with its progress.
        /// </summary>
        [Fact]
        public void CancelledCopyFromThePhoneStopsAndTheNextOneRunsWhole()
        {
            // 1,000,000 bytes makes ten chunks of 100,000.
            Write(phone + "/big.bin", 1000000);
            Write(phone + "/small.bin", 10);
            var dlg = Ui.Run(() => new CeCopyDialog());
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // btnCancel is private and OnClick protected, so both are reached through reflection.
            Action<CeCopyDialog> cancel = f => typeof(Button).GetMethod("OnClick", flags)
                .Invoke(typeof(CeCopyDialog).GetField("btnCancel", flags).GetValue(f), new object[] { EventArgs.Empty });
            // the progress window CeCopy shows on a thread of its own, which adds it to OpenForms
            Func<CeCopyDialog> progress = () =>
            {
                // OpenForms can change while another thread enumerates it, which throws
                // InvalidOperationException, so the scan retries until it completes.
                while (true)
                    try { return Application.OpenForms.OfType<CeCopyDialog>().FirstOrDefault(f => f != dlg && f.Visible); }
                    catch (InvalidOperationException) { }
            };
            var ended = new AutoResetEvent(false);
            Action<int> onChunk = null;
            int chunk = 0;
            dlg.ce_copy.OnDataCopying += (o, e) =>
            {
                // Counts chunks per copy; onChunk runs on the copy thread, not the UI thread.
                if (e.copy_event == CeCopyEvent.CopyInProgress) onChunk(++chunk);
                if (e.copy_event == CeCopyEvent.CopyEnd) ended.Set();
            };
            Func<string, string[], string> copy = (to, items) =>
            {
                chunk = 0;
                Directory.CreateDirectory(desk + to);
                dlg.CopyItemsFromDevice(items, desk + to);
                Assert.True(ended.WaitOne(10000));
                // Waits for the progress window to close, so the next round does not find the old
                // one.
                Assert.True(SpinWait.SpinUntil(() => progress() == null, 5000));
                return string.Join(" ", Directory.GetFiles(desk + to).Select(f => Path.GetFileName(f) + ":" + new FileInfo(f).Length));
            };

            onChunk = n =>
            {
                // Each cancelling round acts only on the first chunk.
                if (n > 1) return;
                Assert.True(SpinWait.SpinUntil(() => progress() != null, 5000));
                Ui.Run(() => cancel(dlg));
            };
            // Cancelling on the dialog leaves big.bin at its first chunk and never starts
            // small.bin.
            Assert.Equal("big.bin:100000", copy("/1", new[] { @"\big.bin", @"\small.bin" }));

            onChunk = n =>
            {
                if (n > 1) return;
                Assert.True(SpinWait.SpinUntil(() => progress() != null, 5000));
                // This time Cancel is clicked on the progress window itself, and the copy thread
                // stays in this handler for half a second afterwards.
                cancel(progress());
                Thread.Sleep(500);
            };
            Assert.Equal("big.bin:100000", copy("/2", new[] { @"\big.bin", @"\small.bin" }));

            bool shown = false;
            // With no cancel, the test checks at chunk 2 that the progress window names big.bin,
            // and the file arrives whole.
            onChunk = n => { if (n == 2) shown = SpinWait.SpinUntil(() => progress() != null && progress().lblFileName.Text.EndsWith("big.bin"), 5000); };
            Assert.Equal("big.bin:1000000", copy("/3", new[] { @"\big.bin" }));
            Assert.True(shown);
        }

        [Fact]
        public void DragOutGivesLocalCopiesAtTheDrop()
        {
            Write(phone + "/Pics/a.jpg", 3000);
            Write(phone + "/Pics/Trip/b.jpg", 50);
            var data = new ShellDataObject();
            data.SetData(DataFormats.FileDrop, new[] { @"\Pics\a.jpg", @"\Pics\Trip" });
            // While InShellDragLoop is 1, GetData returns the phone paths unchanged.
            data.SetData("InShellDragLoop", 1);
            Assert.Equal(new[] { @"\Pics\a.jpg", @"\Pics\Trip" }, (string[])data.GetData(DataFormats.FileDrop));

            data.SetData("InShellDragLoop", 0);
            // Once it is 0, GetData copies the items to the desktop, folders with their contents,
            // and returns the local paths.
            var local = Ui.Run(() => (string[])data.GetData(DataFormats.FileDrop));
            try
            {
                Assert.Equal(new[] { "a.jpg", "Trip" }, local.Select(Path.GetFileName));
                Assert.Equal(File.ReadAllBytes(phone + "/Pics/a.jpg"), File.ReadAllBytes(local[0]));
                Assert.Equal(File.ReadAllBytes(phone + "/Pics/Trip/b.jpg"), File.ReadAllBytes(local[1] + "/b.jpg"));
            }
            finally { Directory.Delete(Path.GetDirectoryName(local[0]), true); }
        }
    }
}
