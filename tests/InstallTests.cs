using System;
using System.IO;
using System.Reflection;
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
            var args = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0,
                DragDropEffects.Copy, DragDropEffects.Copy);
            Ui.Run(() => typeof(InstallCabWindow).GetMethod("install_panel_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(panel, new object[] { panel, args }));
        }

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
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE"))
                key.SetValue("", Path.Combine(build, "ceappmgr.exe"));
            string cabs = TempDir(), phone = TempDir();
            string cab = Path.Combine(cabs, "Game.cab");
            File.WriteAllBytes(cab, new byte[] { 0x4d, 0x53, 0x43, 0x46, 1, 2, 3 });
            string installed = Path.Combine(phone, "Windows", "AppMgr", "Install", "Game.cab");

            string old = Environment.GetEnvironmentVariable("TALVOVIK_PHONE_DIR");
            Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", phone);
            try
            {
                var panel = Ui.Run(() => new InstallCabWindow());
                Drop(panel, cab);
                Assert.True(Ui.WaitFor(() => File.Exists(installed), 15000));
                System.Threading.Thread.Sleep(200);
                Assert.Equal(File.ReadAllBytes(cab), File.ReadAllBytes(installed));
                Assert.True(File.Exists(Path.Combine(cabs, "mdesktop.ini")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALVOVIK_PHONE_DIR", old);
                Directory.Delete(cabs, true);
                Directory.Delete(phone, true);
            }
        }

        [Fact]
        public void DroppedUrlFileGoesToPhoneAsFavorite()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "Debian News.url");
            File.WriteAllText(file, "[InternetShortcut]\r\nURL=https://www.debian.org/News/\r\nIconIndex=0\r\n");
            try
            {
                using (var phone = new Phone())
                {
                    Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                    Drop(phone.Win.installCabWindow1, file);
                    var url = Phone.FromBytes<URLLINK>(phone.Expect(ClientHandler.MD_ADD_URL_LINK_TO_FAVORITES));
                    Assert.Equal("https://www.debian.org/News/", url.link);
                    Assert.Equal("Debian News", url.title);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
