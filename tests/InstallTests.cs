/*
 * Drives the install panel through simulated file drops and checks where each dropped item ends
 * up. Drop builds DragEventArgs and runs the panel's private drop handler on the UI thread through
 * Ui.Run, as happens after DragEnter accepted the drop. The two cab tests set the phone folder
 * through the TALVOVIK_PHONE_DIR environment variable and the app manager through the App Paths
 * registry key, and restore both when they finish. The URL test uses a connected Phone and decodes
 * the favorite packet the window sends to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TalvoVik.Tests
{
    public class InstallTests
    {
        /// <summary>
        /// Drops files on the install panel as Windows Forms does after DragEnter accepted them.
        /// </summary>
        static void Drop(InstallCabWindow panel, string file)
        {
            Drop(panel, new DataObject(DataFormats.FileDrop, new[] { file }));
        }

        /// <summary>
        /// Both effect arguments are Copy, so the handler sees an accepted copy. Reflection is
        /// needed because install_panel_DragDrop is private, and MethodInfo.Invoke wraps anything
        /// the handler throws in a TargetInvocationException.
        /// </summary>
        static void Drop(InstallCabWindow panel, IDataObject data)
        {
            var args = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            Ui.Run(() => typeof(InstallCabWindow).GetMethod("install_panel_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(panel, new object[] { panel, args }));
        }

        /// <summary>
        /// Each call makes a new folder under the temp path with a GUID suffix, so repeated runs
        /// never share files; callers delete the folder in their finally blocks.
        /// </summary>
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "talvovik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void DroppedCabReachesPhoneFolderThroughRegisteredAppManager()
        {
            string build = Path.GetDirectoryName(typeof(InstallTests).Assembly.Location);
            // Registers ceappmgr.exe from the test's build folder as the app manager under HKLM,
            // which needs write access to the machine hive; the key is not removed afterwards.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE"))
                key.SetValue("", Path.Combine(build, "ceappmgr.exe"));
            string cabs = TempDir(), phone = TempDir();
            string cab = Path.Combine(cabs, "Game.cab");
            File.WriteAllBytes(cab, new byte[] { 0x4d, 0x53, 0x43, 0x46, 1, 2, 3 });
            // The expected target: the cab keeps its name and lands under Windows\AppMgr\Install
            // in the phone folder.
            string installed = Path.Combine(phone, "Windows", "AppMgr", "Install", "Game.cab");

            string old = Environment.GetEnvironmentVariable("TALVOVIK_PHONE_DIR");
            Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", phone);
            try
            {
                var panel = Ui.Run(() => new InstallCabWindow());
                Drop(panel, cab);
                // Waits up to 15 seconds for the file to appear, then pauses briefly before the
                // byte comparison, since the file can exist before it is completely written.
                Assert.True(Ui.WaitFor(() => File.Exists(installed), 15000));
                System.Threading.Thread.Sleep(200);
                Assert.Equal(File.ReadAllBytes(cab), File.ReadAllBytes(installed));
                // Besides the copy, the install must leave an mdesktop.ini beside the source cab.
                Assert.True(File.Exists(Path.Combine(cabs, "mdesktop.ini")));
            }
            finally
            {
                // Restores the earlier value; a null value removes the variable, so later tests
                // see the environment as it was.
                Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", old);
                Directory.Delete(cabs, true);
                Directory.Delete(phone, true);
            }
        }

        [Fact]
        public void CabWithoutAppManagerKeyIsReportedNotThrown()
        {
            const string name = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE";
            object saved;
            // Saves the default value so the finally block can recreate the key; when the key was
            // absent, saved is null and nothing is restored.
            using (var key = Registry.LocalMachine.OpenSubKey(name))
                saved = key == null ? null : key.GetValue("");
            // The false argument means no exception is thrown when the key does not exist.
            Registry.LocalMachine.DeleteSubKeyTree(name, false);
            string cabs = TempDir();
            string cab = Path.Combine(cabs, "Game.cab");
            File.WriteAllBytes(cab, new byte[] { 0x4d, 0x53, 0x43, 0x46 });
            try
            {
                var panel = Ui.Run(() => new InstallCabWindow());
                // The message box is modal, so the drop runs on a thread of its own.
                Exception error = null;
                var drop = new Thread(() => { try { Drop(panel, cab); } catch (Exception ex) { error = ex; } });
                drop.Start();
                // The report is found as an open form titled mDesktop; the wait also ends early if
                // the drop thread caught an exception instead.
                Func<Form> box = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "mDesktop");
                Assert.True(Ui.WaitFor(() => error != null || box() != null));
                Assert.Null(error);
                // Closing the box releases the blocked drop thread, and Join then checks that the
                // handler finished within five seconds.
                Ui.Run(() => box().Close());
                Assert.True(drop.Join(5000));
            }
            finally
            {
                if (saved != null)
                    using (var key = Registry.LocalMachine.CreateSubKey(name))
                        key.SetValue("", saved);
                Directory.Delete(cabs, true);
            }
        }

        [Fact]
        public void DroppedUrlFileGoesToPhoneAsFavorite()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "Debian News.url");
            // A minimal Internet shortcut file; the expected title is the file name without its
            // .url extension.
            File.WriteAllText(file, "[InternetShortcut]\r\nURL=https://www.debian.org/News/\r\nIconIndex=0\r\n");
            try
            {
                using (var phone = new Phone())
                {
                    Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                    Drop(phone.Win.installCabWindow1, file);
                    // The favorite reaches the phone as an MD_ADD_URL_LINK_TO_FAVORITES payload,
                    // decoded here as a URLLINK.
                    var url = Phone.FromBytes<URLLINK>(phone.Expect(ClientHandler.MD_ADD_URL_LINK_TO_FAVORITES));
                    Assert.Equal("https://www.debian.org/News/", url.link);
                    Assert.Equal("Debian News", url.title);

                    // A link dragged without a file group descriptor is titled by the link itself.
                    var link = new DataObject();
                    // The link is ASCII and ends in a NUL byte; the assertions below show that the
                    // NUL is kept out of both the link and the title.
                    link.SetData("UniformResourceLocator", new MemoryStream(Encoding.ASCII.GetBytes("https://www.debian.org/\0")));
                    Drop(phone.Win.installCabWindow1, link);
                    url = Phone.FromBytes<URLLINK>(phone.Expect(ClientHandler.MD_ADD_URL_LINK_TO_FAVORITES));
                    Assert.Equal("https://www.debian.org/", url.link);
                    Assert.Equal("https://www.debian.org/", url.title);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
