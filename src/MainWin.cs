using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OutlookStyleControls;

namespace TalvoVik
{
    /// <summary>
    /// The main window: the outlook bar on the left switches the panel on the right, and the
    /// phone's client connects to LISTEN_PORT, where a ClientHandler serves it.
    /// </summary>
    public partial class MainWin : Form
    {
        #region *** Constants ***

        /// <summary>
        /// The TCP port the phone's client connects to.
        /// </summary>
        public const int LISTEN_PORT = 7438;

        /// <summary>
        /// Where the phone's client program lives on the phone; CeCreateProcess starts it with
        /// commands such as "cancel_img_load".
        /// </summary>
        public static string mDesktopClientInstallPath = @"\Program Files\TalvoVik\client.exe";

        #endregion

        #region *** Public Members ***

        /// <summary>
        /// Commands waiting for the phone's next MD_REQUEST_COMMAND; ClientHandler sends them in
        /// order.
        /// </summary>
        public List<byte[]> command_queue = new List<byte[]>();

        /// <summary>
        /// Pen and key events for the phone; ClientHandler.ProcessInput sends them as
        /// MD_DESK_INPUT_DATA.
        /// </summary>
        public Queue<byte[]> input_queue = new Queue<byte[]>();

        public int m_pic_width, m_pic_height;
        public bool smsSending;
        public bool pic_tab_cliked;

        #endregion

        #region *** Private Members ***

        private TcpListener listener;
        private ClientHandler client_handler;
        private bool connected;
        private bool closing;
        private Control[] panels;

        #endregion

        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeCreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, int bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, IntPtr lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        public MainWin()
        {
            InitializeComponent();

            picturesView1 = new PicturesView(this);
            picturesView1.Dock = DockStyle.Fill;
            contentPanel.Controls.Add(picturesView1);
            InitScreen();

            // Panel i belongs to outlook button i.
            panels = new Control[] { screenPanel, phoneWindow1, smsView1, dayview1, ceBrowser1, picturesView1, installCabWindow1, infoPanel };
            ShowPanel(0);
            ShowConnectedState();
        }

        #region *** Connection ***

        /// <summary>
        /// Set by ClientHandler from its own thread; the window shows it on its own thread.
        /// </summary>
        public bool ConnectedState
        {
            get { return connected; }
            set
            {
                connected = value;
                if (IsHandleCreated && !closing)
                {
                    try { BeginInvoke(new MethodInvoker(ShowConnectedState)); }
                    catch (InvalidOperationException) { }
                }
            }
        }

        private void ShowConnectedState()
        {
            connectionStatusLabel.Text = connected ? "Phone connected" : "Waiting for the phone on port " + LISTEN_PORT;
        }

        private void MainWin_Load(object sender, EventArgs e)
        {
            listener = new TcpListener(IPAddress.Any, LISTEN_PORT);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            listener.BeginAcceptTcpClient(new AsyncCallback(OnAccept), null);
        }

        private void OnAccept(IAsyncResult ar)
        {
            TcpClient client;
            try
            {
                client = listener.EndAcceptTcpClient(ar);
            }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { return; }

            try
            {
                Invoke(new MethodInvoker(delegate { StartClient(client); }));
                listener.BeginAcceptTcpClient(new AsyncCallback(OnAccept), null);
            }
            catch (InvalidOperationException) { client.Close(); }
        }

        /// <summary>
        /// Serves one phone at a time: a second connection while one is alive is closed.
        /// </summary>
        private void StartClient(TcpClient client)
        {
            if (client_handler != null && client_handler.Alive)
            {
                client.Close();
                return;
            }
            lock (((System.Collections.ICollection)command_queue).SyncRoot)
            {
                command_queue.Clear();
            }
            input_queue.Clear();
            client_handler = new ClientHandler(client, this);
            client_handler.Start();
        }

        /// <summary>
        /// Called when the phone has gone, by its MD_DISCONNECT or a closed link.
        /// </summary>
        public void UpdateDisconnection()
        {
            connected = false;
            ShowConnectedState();
            ShowPhoneGone();
        }

        private void MainWin_FormClosing(object sender, FormClosingEventArgs e)
        {
            closing = true;
            if (listener != null)
                listener.Stop();
            if (client_handler != null)
            {
                client_handler.Stop();
                client_handler.ClientSocket.Close();
            }
        }

        /// <summary>
        /// Queues a packet for the phone, if one is connected.
        /// </summary>
        public void PutCommandInQueue(int packet_type, byte[] data)
        {
            if (client_handler == null || !connected)
                return;
            lock (((System.Collections.ICollection)command_queue).SyncRoot)
            {
                client_handler.PutCommandInQueue(packet_type, data, data == null ? 0 : data.Length);
            }
        }

        /// <summary>
        /// Turns a view's request (a UserCommand) into the packets the phone answers.
        /// </summary>
        public void PutUserCommandInQueue(int command, byte[] data, int data_size)
        {
            byte[] payload = null;
            if (data != null)
            {
                payload = new byte[data_size];
                Buffer.BlockCopy(data, 0, payload, 0, data_size);
            }

            switch ((UserCommand)command)
            {
                case UserCommand.FETCH_SMS:
                    PutCommandInQueue(ClientHandler.MD_SMSVIEW_GET_INBOX_MSG, null);
                    PutCommandInQueue(ClientHandler.MD_SMSVIEW_GET_SENT_MSG, null);
                    PutCommandInQueue(ClientHandler.MD_SMSVIEW_GET_DRAFTS_MSG, null);
                    PutCommandInQueue(ClientHandler.MD_SMSVIEW_GET_DELETED_MSG, null);
                    PutCommandInQueue(ClientHandler.MD_SMSVIEW_GET_OUTBOX_MSG, null);
                    break;
                case UserCommand.GET_TASK_FOR_EDIT:
                    PutCommandInQueue(ClientHandler.MD_AGENDA_GET_TASK_BY_OID, payload);
                    break;
            }
        }

        #endregion

        #region *** Panels ***

        private void outlookBar1_ButtonClicked(object sender, OutlookBarButtonClickEventArgs e)
        {
            ShowPanel(e.Index);
        }

        /// <summary>
        /// Selects outlook button btn_index and shows its panel, as a click would.
        /// </summary>
        public void PressButton(int btn_index)
        {
            outlookBar1.SelectButton(btn_index);
        }

        private void ShowPanel(int index)
        {
            for (int i = 0; i < panels.Length; i++)
                panels[i].Visible = (i == index);
            panels[index].BringToFront();
            OnPanelShown(index);
        }

        #endregion

        #region *** Helpers ***

        /// <summary>
        /// The bytes of a struct (or a boxed int) as it goes on the wire.
        /// </summary>
        public byte[] StructToByteArray(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] result = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, result, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }

        public static DateTime ConvertSystemTimeToDateTime(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }

        #endregion
    }
}
