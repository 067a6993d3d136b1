using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.IO;
using Microsoft.Win32;
using System.Diagnostics;




namespace TalvoVik
{
    public partial class InstallCabWindow : UserControl
    {

        public InstallCabWindow()
        {
            InitializeComponent();
        }

        private void install_panel_Resize(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// open file dialog 
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Title = "Select";
            openFileDialog1.InitialDirectory = @"c:\";
            openFileDialog1.Filter = "Cab files (*.cab)|*.cab";
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
               CreateIniFileForCab(openFileDialog1.FileName);
            }
        }


        /// <summary>
        /// Create a mdesktop.ini file to be passed to the CE application manager
        /// </summary>
        /// <param name="cab_file"></param>
        private void CreateIniFileForCab(string cab_file)
        {
            string directory, cab_name;
            int i;

            //parse file name from selected file;
            i = cab_file.LastIndexOf(Path.DirectorySeparatorChar);
            // Example: "C:\apps\foo.cab" gives i = 7, directory "C:\apps\" and cab_name "foo.cab"
            // ("/home/x/foo.cab" under Mono on Linux, where the separator is "/").
            directory = cab_file.Remove(i + 1, cab_file.Length - i - 1);
            cab_name = cab_file.Substring(i + 1, cab_file.Length - i - 1);

            // The cab is listed by bare name, so the ini is written into the cab's own folder;
            // CreateText overwrites any mdesktop.ini already there.
            FileInfo info = new FileInfo(directory + "mdesktop.ini");
            StreamWriter sw = info.CreateText();

            sw.WriteLine("[CEAppManager]");
            sw.WriteLine("Version      = 1.0");
            sw.WriteLine("Component    = mDesktop");
            sw.WriteLine("");
            sw.WriteLine("[mDesktop]");
            sw.WriteLine("CabFiles     = " + cab_name);

            sw.Close();


            // The default value of this App Paths key holds the full path of the app manager
            // executable, which GetValue(null) reads. Without the key (no app manager installed)
            // nothing is started.
            RegistryKey appPathsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE");
            if (appPathsKey == null)
            {
                MessageBoxEx.Show(this, "The application manager is not installed, so the cab cannot be installed.", "mDesktop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string path = appPathsKey.GetValue(null) as string;
            appPathsKey.Close();
            // The ini path is quoted so that a folder with spaces arrives as one argument.
            Process.Start(path, "\"" + directory + "mdesktop.ini\"");
            return;
        }

        private string GetUrlFromURLFile(string  file)
        {
            string url = string.Empty;
            StreamReader sr = File.OpenText(file);
            string s = sr.ReadToEnd();
            sr.Close();
            int index  = s.IndexOf("URL=",0);
            if(index != -1)
            {
                // The URL runs to the end of its line (CRLF or LF) or of the file.
                int index2 =  s.IndexOf('\n',index);
                if(index2 == -1)
                    index2 = s.Length;
                index = index + 4;
                url = s.Substring(index,index2 - index).TrimEnd('\r');
            }
            return url;
        }
        /// <summary>
        /// check and see if the drop effect is cab
        /// </summary>
        private void install_panel_DragDrop(object sender, DragEventArgs e)
        {
            //check for cab file
            Array dataArray = e.Data.GetData("FileDrop") as Array;
            string[] dataArrayStr = dataArray as string[];
            if (dataArrayStr != null)
            {
                // Effect is Copy only if DragEnter accepted the drag. Only the first dropped file
                // is looked at.
                if (e.Effect == DragDropEffects.Copy) 
                {
                    if (dataArrayStr[0].EndsWith(".cab", true, null))
                    {
                        CreateIniFileForCab(dataArrayStr[0]);
                        return;
                    }
                    // It is possible that the URL .Shortcut file can be drag and dropped too, in this case
                    // the url is saved into file systems, we need to create a shortcut for it in the 
                    // favorite folder
                    if (dataArrayStr[0].EndsWith(".url", true, null))
                    {
                        string url = GetUrlFromURLFile(dataArrayStr[0]);
                        if(url != string.Empty)
                        {
                            // Strip the folder and the four-character ".url" to get the title,
                            // e.g. "C:\x\News.url" becomes "News".
                            int i = dataArrayStr[0].LastIndexOf(Path.DirectorySeparatorChar);
                            dataArrayStr[0] = dataArrayStr[0].Substring(i + 1, dataArrayStr[0].Length - i - 1);
                            dataArrayStr[0] = dataArrayStr[0].Remove(dataArrayStr[0].Length - 4);
                            URLLINK n_url = default(URLLINK);

                            n_url.link = url;
                            n_url.title = dataArrayStr[0];
                            MainWin p = this.ParentForm as MainWin;
                            p.ProcessUrlLinkShortcut(n_url);
                            return;
                        }


                    }


                }
            }
            else if(e.Effect == DragDropEffects.Copy)
            {
                MemoryStream URLstrm;
                URLstrm = (MemoryStream)e.Data.GetData("UniformResourceLocator",true);
                // The link and the title are null-terminated; what follows the null is dropped.
                string link = System.Text.Encoding.ASCII.GetString(URLstrm.ToArray()).Split('\0')[0];

                 /* it appears that the shortcut title starts from the 76th byte of the file group descriptor*/
                
                // A drag with a link but no file group descriptor takes the link as its title.
                MemoryStream stream = (MemoryStream)e.Data.GetData("FileGroupDescriptor",true);
                string  descriptor_name =  stream == null ? link : System.Text.Encoding.ASCII.GetString(stream.ToArray(), 76, stream.ToArray().Length - 76).Split('\0')[0];
                // Replace is case-sensitive, so only ".url" and ".URL" are removed; a mixed-case
                // ".Url" stays in the title.
                string title = descriptor_name.Replace(".url", "");
                title = title.Replace(".URL", "");
                URLLINK url = default(URLLINK);
   
                url.link = link;
                url.title = title;
                MainWin mainwin = this.ParentForm  as MainWin ;
                mainwin.ProcessUrlLinkShortcut(url);
            }
        }

        /// <summary>
        /// Check to see if the drop effect is .cab file
        /// </summary>
        private void install_panel_DragEnter(object sender, DragEventArgs e)
        {
            Array dataArray = e.Data.GetData("FileDrop") as Array;
            string[] dataArrayStr = dataArray as string[];
            if (dataArrayStr != null)
            {
                // Case-insensitive match, so ".CAB" and ".Url" are accepted as well.
                if (dataArrayStr[0].EndsWith(".cab", true, null) ||
                    dataArrayStr[0].EndsWith(".url", true, null))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
                return;
            }
            // url shortcut
            MemoryStream URLstrm;
            // Uses "as" so that a drag without this format gets None instead of throwing.
            URLstrm = e.Data.GetData("UniformResourceLocator", true) as MemoryStream;
            string temp = URLstrm != null ? System.Text.Encoding.ASCII.GetString(URLstrm.ToArray()) : string.Empty;
            if (temp != string.Empty)
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        

       
    }
}
