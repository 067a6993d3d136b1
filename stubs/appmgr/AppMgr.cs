// Stand-in for ActiveSync's application manager, CEAPPMGR.EXE: a host this machine lacks.
// The install panel (InstallCabWindow) writes mdesktop.ini and starts the program it finds
// under the App Paths\CEAPPMGR.EXE registry key with the ini's path. This stand-in reads the
// ini's CabFiles (names relative to the ini's folder, or full paths, comma-separated) and puts
// each .cab into the phone folder under \Windows\AppMgr\Install\, as the device would receive it.
// Usage: mono ceappmgr.exe "<dir>/mdesktop.ini"   (install the cabs it names)
//        mono ceappmgr.exe --register             (write its path under App Paths\CEAPPMGR.EXE)
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

static class AppMgr
{
    const string AppPathKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE";

    /// <summary>
    /// The folder that stands for the phone's storage: TALVOVIK_PHONE_DIR, or stubs/phonefs
    /// beside the build folder.
    /// </summary>
    static string PhoneFolder()
    {
        string dir = Environment.GetEnvironmentVariable("TALVOVIK_PHONE_DIR");
        if (string.IsNullOrEmpty(dir))
            dir = Path.Combine(Path.GetDirectoryName(typeof(AppMgr).Assembly.Location), "..", "stubs", "phonefs");
        return dir;
    }

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: ceappmgr.exe <mdesktop.ini> | --register");
            return 2;
        }
        if (args[0] == "--register")
        {
            string self = Path.GetFullPath(typeof(AppMgr).Assembly.Location);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AppPathKey))
                key.SetValue("", self);
            Console.WriteLine(@"HKEY_LOCAL_MACHINE\" + AppPathKey + " = " + self);
            return 0;
        }

        string ini = Path.GetFullPath(args[0]);
        if (!File.Exists(ini))
        {
            Console.Error.WriteLine("ceappmgr: no such ini file: " + ini);
            return 1;
        }

        // Every CabFiles entry of the ini, names resolved against the ini's folder.
        List<string> cabs = new List<string>();
        foreach (string line in File.ReadAllLines(ini))
        {
            int eq = line.IndexOf('=');
            if (eq < 0 || !line.Substring(0, eq).Trim().Equals("CabFiles", StringComparison.OrdinalIgnoreCase))
                continue;
            foreach (string name in line.Substring(eq + 1).Split(','))
                if (name.Trim().Length > 0)
                    cabs.Add(Path.Combine(Path.GetDirectoryName(ini), name.Trim()));
        }
        if (cabs.Count == 0)
        {
            Console.Error.WriteLine("ceappmgr: " + ini + " names no CabFiles");
            return 1;
        }

        // Nothing is copied unless every cab is there.
        List<string> missing = cabs.FindAll(c => !File.Exists(c));
        if (missing.Count > 0)
        {
            foreach (string c in missing)
                Console.Error.WriteLine("ceappmgr: cab not found: " + c);
            Console.Error.WriteLine("ceappmgr: nothing installed");
            return 1;
        }

        string target = Path.Combine(PhoneFolder(), "Windows", "AppMgr", "Install");
        Directory.CreateDirectory(target);
        foreach (string c in cabs)
        {
            File.Copy(c, Path.Combine(target, Path.GetFileName(c)), true);
            Console.WriteLine(@"ceappmgr: " + c + @" -> \Windows\AppMgr\Install\" + Path.GetFileName(c));
        }
        return 0;
    }
}
