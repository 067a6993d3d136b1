/*
 * Runs the desktop side of a connection to a remote device over one TcpClient. A worker thread
 * reads framed packets, each an 8-byte header (Int32 type, Int32 payload length) followed by the
 * payload. It marshals the payloads into structs and hands them to the MainWin form through
 * Invoke. Outgoing requests use the same framing and wait in the form's shared command_queue; the
 * device polls with MD_REQUEST_COMMAND and gets one queued entry, or MD_IDLE, per poll. Desktop
 * screen images live in a 16-bit GDI DIB section: full frames replace it and partial updates patch
 * it in place. Construct, then call Start; Stop ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace TalvoVik
{
    /// <summary>
    /// Represents a client handler (Desktop) for a specific socket client.
    /// Also contains the interface between the GUI and the connected device
    /// </summary>
    public class ClientHandler
    {
        #region *** Constants ***

        /// <summary>
        /// Each value is written as the first Int32 of the 8-byte packet header in both directions.
        /// The Process switch dispatches on it and PutCommandInQueue writes it, so these numbers
        /// are the shared vocabulary between the two ends of the link.
        /// </summary>
        public const int MD_DESK_PIC = 1; //Desktop APP: contains one screen capture of the remote device screen; Server->Client
        public const int MD_PHONE_GET_CONTACT_LIST = 2; //The desktop application wants to get the list of contacts. Client->Server
        public const int MD_PHONE_CONTACT_LIST = 3; //Provides a list of contacts. Server->Client
        public const int MD_GET_DEV_INFO = 4; //The desktop wants to get device info. Client->Server
        public const int MD_DEV_INFO = 5; //Contains device info. Server->Client
        public const int MD_SMS_SENDSMS = 6; //Contains desktop's request to send the specified SMS
        public const int MD_DESK_INPUT_DATA = 7; //Contains input data (pen, keyboard). Client->Server
        public const int MD_IDLE = 8; //The server is idle. Server->Client
        public const int MD_RINGTONES_GET_LIST = 9; //Get the ringtone list. Client->Server
        public const int MD_RINGTONES_DATA_LIST = 10; //Contains ringtones data list. Server->Client 
        public const int MD_BACKUP_GET_DATA = 11; //Get the backup data. Client->Server
        public const int MD_BACKUP_DATA = 12; //Contains the backup data. Server->Client
        public const int MD_REQUEST_COMMAND = 13; //Request a command from the server.
        public const int MD_DESK_GET_PIC = 14; //Request a client's desktop full image (server->client).
        public const int MD_DESK_GET_RES = 15; //Request a client's desktop resolution (uint x, uint y).
        public const int MD_DESK_RES = 16; //Contains desktop's resolution as reply to MD_DESK_GET_RES.
        public const int MD_SMS_SENDSMS_REPLY = 17; //Contains the result of sending an SMS. Server->Client
        public const int MD_DESK_PIC_PART = 18; //Working variant of comparing 2 screenshots and returning difference.
        public const int MD_DISCONNECT = 19; //Send this if you're disconnecting from remote device.
        public const int MD_AGENDA_GET_APPOINTMENTS = 20; //Get the list of appointments
        public const int MD_AGENDA_GET_TASKS = 21; //Get the list of tasks
        public const int MD_AGENDA_APPOINTMENTS = 22; //Contains appointments list
        public const int MD_AGENDA_TASKS = 23; //Contains tasks list
        public const int MD_INFO_GET_SYSTEM_INFO_DATA = 24;
        public const int MD_INFO_SYSTEM_INFO_DATA = 25;
        public const int MD_RUN_CMD = 26;
        public const int MD_MLINK_GET_APP_LIST = 27;
        public const int MD_MLINK_APP_LIST = 28;
        public const int MD_MLINK_RUN_APP_CMD = 29;
        public const int MD_CALL_NUMBER = 30;
        public const int MD_CALL_NUMBER_REPLY = 31;
        public const int MD_SMSVIEW_GET_ALL_MSG = 32;               //desktop apps wants to get all sms & emails
        public const int MD_SMSVIEW_GET_INBOX_MSG = 33;             //desktop apps wants to get inbox messages
        public const int MD_SMSVIEW_GET_SENT_MSG = 34;              //desktop apps wants to get sent messages
        public const int MD_SMSVIEW_GET_DRAFTS_MSG = 35;            //desktop apps wants to get drafts messages
        public const int MD_SMSVIEW_GET_OUTBOX_MSG = 36;            //desktop apps wants to get outbox messages
        public const int MD_SMSVIEW_GET_DELETED_MSG = 37;           //desktop apps wants to get deleted messages
        public const int MD_SMSVIEW_ALL_MSG = 38;                   //all sms & emails
        public const int MD_SMSVIEW_INBOX_MSG = 39;                 //inbox messages
        public const int MD_SMSVIEW_SENT_MSG = 40;                  //sent messages
        public const int MD_SMSVIEW_DRAFTS_MSG = 41;                //drafts messages
        public const int MD_SMSVIEW_OUTBOX_MSG = 42;                //outbox messages
        public const int MD_SMSVIEW_DELETED_MSG = 43;               //deleted messages
        public const int MD_DESK_RESOLUTION_CHANGED = 44;
        public const int MD_AGENDA_NEWTASK = 45;                    //Contains new task data
        public const int MD_AGENDA_NEWAPPOINTMENT = 46;             //Contains new appointment data
        public const int MD_PICTURES_GET_THUMBNAIL_PATH = 47;       //Contains path for pictures/thumbnails search action
        public const int MD_PICTURES_THUMBNAIL_LIST = 48;           //Contains list of thumbnails
        public const int MD_PICTURES_FOLDER_LIST = 49;              //Contains list of photo directories
        public const int MD_MDESKTOP_IS_CONNECT_OK = 50;            //Requests desktop software to check if we can accept connections
        public const int MD_MDESKTOP_CONNECT_OK = 51;               //I can accept connections & show remote host UI
        public const int MD_PHONE_NEW_INCOMING_CALL = 52;           //Someone has called, show dialog
        public const int MD_PHONE_INCOMING_CALL_ABORT = 53;         //Hide incoming call dialog
        public const int MD_PHONE_ANSWER_INCOMING_CALL = 54;        //Answer/accept incoming call
        public const int MD_PHONE_IGNORE_INCOMING_CALL = 55;        //Decline incoming call
        public const int MD_PHONE_START_TALKING = 56;               //Msg contains CALLER_ID info 
        public const int MD_PHONE_STOP_TALKING = 57;                //A call has been ended
        public const int MD_PHONE_MUTE_ACTIVE_CALL = 58;            //Mute/unmute a call
        public const int MD_PHONE_ENABLE_SPEAKERPHONE = 59;         //Send this to activate /deactivate speakerphone
        public const int MD_PHONE_PUT_ON_HOLD = 60;                 //Send this to put active call on hold/resume
        public const int MD_PHONE_DROP_CALL = 61;                   //Send this to end the active call
        public const int MD_PHONE_ACTIVECALL_COUNT_CHANGED = 62;    //Desktop is notified when there is a 3-way call situation
        public const int MD_PHONE_LINE1_SELECTED = 63;              //A line has been selected in a multi-call situation
        public const int MD_PHONE_LINE2_SELECTED = 64;              //A line has been selected in a multi-call situation
        public const int MD_PHONE_SPEAKERPHONE_ACTIVATED = 65;      //Speakerphone has been activated/deactivated
        public const int MD_PHONE_ONHOLD_ACTIVATED = 66;            //Hold has been activated/deactivated
        public const int MD_TITLEBARINFO_GET_DATA = 67;             //Contains the request for getting title bar info
        public const int MD_TITLEBARINFO_DATA = 68;                 //Contains the title data: name of the operator, signal level etc
        public const int MD_PHONE_NEW_OUTGOING_CALL = 69;           //A call has been initiated, show dialog
        public const int MD_PHONE_OUTGOING_CALL_ABORT = 70;         //End call initialization (probably the call has been answered/number is busy etc)
        public const int MD_SMSVIEW_SEND_SMS = 71;                  //Send sms
        public const int MD_AGENDA_GET_APPOINTMENT_BY_OID = 72;          
        public const int MD_AGENDA_GET_TASK_BY_OID = 73;
        public const int MD_AGENDA_SINGLE_APPOINTMENT = 74;
        public const int MD_AGENDA_SINGLE_TASK = 75;
        public const int MD_AGENDA_UPDATE_TASK = 76;                //Server side want desktop UI to update the task list
        public const int MD_AGENDA_UPDATE_APPOINTMENT = 77;         //Server side want desktop UI to update the appointment list
        public const int MD_NEW_SMS_ARRIVED = 78;                   //A new sms has arrived. Start showing the sms & ringtone/vibration/notification
        public const int MD_ADD_URL_LINK_TO_FAVORITES = 79;         //Add favorite link to home page (server->client)
        public const int MD_SMSVIEW_UPDATE_SINGLE_MAPI_MSG = 80;        //Contains single updated MAPI msg because of inbox monitor
        public const int MD_PICTURES_PIC_LOAD_CONTINUE = 81;        //Contains desire to continue receiving pic file, because client has finished processing current pic thumbnail
        public const int MD_PICTURES_PIC_LOAD_CANCEL = 82;          //Contains desire to cancel pic file (thumb) loading, because user has pressed "Cancel" button on client side

        #endregion

        #region *** Public Members ***

        /// <summary>
        /// Thumbnail pixels are 24-bit and 100 by 100, so each thumbnail carries 3 * 100 * 100 =
        /// 30000 bytes. Both the IMG_THUMBNAIL pixel array size and the thumbnail DIB header are
        /// derived from these three values.
        /// </summary>
        public const int THUMBPIC_BYTES_PERPIXEL = 3;
        public const int THUMBPIC_WIDTH = 100;
        public const int THUMBPIC_HEIGHT = 100;
        public TcpClient ClientSocket;//holds a reference to the client's socket

        /// <summary>
        /// These GDI calls build DIB sections whose pixel memory the code writes directly through
        /// the returned ppvBits pointer. Handles are released with DeleteObject once a managed
        /// Bitmap has been made from them, or when the next full frame replaces them.
        /// </summary>
        [DllImport("gdi32.dll")] 
        static extern IntPtr CreateDIBSection(IntPtr hdc,[In] ref BITMAPINFO pbmi,uint iUsage,out IntPtr ppvBits,IntPtr hSection,uint dwOffset); 
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Mirrors the 40-byte BITMAPINFOHEADER field for field, which is why biSize is set to 40,
        /// followed by one Int32 in the place of the first color table entry. A struct's default
        /// sequential layout keeps this field order when it is passed by ref to CreateDIBSection.
        /// </summary>
        struct BITMAPINFO 
        { 
            public int biSize; 
            public int biWidth; 
            public int biHeight; 
            public Int16 biPlanes; 
            public Int16 biBitCount; 
            public int biCompression; 
            /// <summary>
            /// Byte count of the pixel data: the full 30000 bytes for a thumbnail, and the received
            /// payload length for a desktop frame.
            /// </summary>
            public int biSizeImage; 
            public int biXPelsPerMeter; 
            public int biYPelsPerMeter; 
            public int biClrUsed; 
            public int biClrImportant; 
            public Int32 colors;
        } 

        /// <summary>
        /// Handle of the current desktop DIB section. It lives across loop iterations so
        /// MD_DESK_PIC_PART can patch the last full frame, and it is deleted only when the next
        /// MD_DESK_PIC arrives.
        /// </summary>
        IntPtr m_hBitmap = IntPtr.Zero; 
        /// <summary>
        /// Pointer to the pixel memory of m_hBitmap, valid only while that handle exists; partial
        /// updates write into it at byte offsets bounded by m_dib_size.
        /// </summary>
        IntPtr m_ppvBits = IntPtr.Zero;

        #endregion
        #region *** Private Members ***

        /// <summary>
        /// Loop flag read by Process only between packets. Start sets it; Stop or an MD_DISCONNECT
        /// packet clears it. Clearing it does not interrupt a read that is already blocked.
        /// </summary>
        private bool ContinueProcess;
        private System.Threading.Thread ClientThread;
        /// <summary>
        /// Held as Form but cast to MainWin throughout, so the object passed to the constructor has
        /// to be a MainWin. Its Invoke carries every UI update from the worker thread.
        /// </summary>
        private Form m_main;
        /// <summary>
        /// Last resolution reported by MD_DESK_RES or MD_DESK_RESOLUTION_CHANGED. The DIB built for
        /// each full frame uses these dimensions, and they stay 0 until a resolution packet has
        /// arrived.
        /// </summary>
        private int m_pic_width, m_pic_height;
        /// <summary>
        /// Byte size of the current DIB's pixel memory, computed from the resolution with 4-byte
        /// row alignment. It caps the full-frame copy and bounds every partial write, and it is 0
        /// whenever no section has been created for the current frame.
        /// </summary>
        private long m_dib_size;
        
        #endregion

        #region *** Constructor / Run / Stop Methods ***
        /// <summary>
        /// Creates and starts the client handler thread
        /// </summary>
        /// <param name="ClientSocket">the client's socket</param>
        /// <param name="main">Main application form</param>
        public ClientHandler(TcpClient ClientSocket, Form main)
        {
            // The constructor only stores its arguments; no thread or network activity begins
            // until Start is called.
            m_main = main;
            this.ClientSocket = ClientSocket;
        }

        /// <summary>
        /// Starts the thread to process the tcp traffic.
        /// </summary>
        public void Start()
        {
            // The as-cast yields null if the form is not a MainWin, and the ConnectedState write
            // below would then throw before any thread starts.
            MainWin m = m_main as MainWin;

            //start the thread that processes data
            ContinueProcess = true;
            m.ConnectedState = true;
            // The thread runs Process until its loop ends. ContinueProcess was set to true just
            // above, so the loop's first test passes.
            ClientThread = new System.Threading.Thread(new System.Threading.ThreadStart(Process));
            ClientThread.Start();
        }

        #endregion
        #region *** Main Processing ***

        /// <summary>
        /// Expands a run-length coded stream of 16-bit words. Any word other than 0x0001 is copied
        /// as is; 0x0001 is followed by a count and a value and stands for count copies of that
        /// value. Example in the machine's byte order: words 5, 1, 3, 7 decode to 5, 7, 7, 7, which
        /// is 8 output bytes. An odd input length, or a marker within the last four bytes, makes
        /// BitConverter throw, and Process's general catch then ends the session.
        /// </summary>
        public byte[] RLE_Decompress16BitArray(byte[] compressed)
        {
            ushort RLE_CHAR = 0x0001;

            List<ushort> result = new List<ushort>();

            for (int i = 0; i < compressed.Length; i = i + 2)
            {
                // get the char
                ushort c = BitConverter.ToUInt16(compressed, i);

                // if it is not a RLE char, just add it and continue checking
                if (c != RLE_CHAR)
                {
                    result.Add(c);
                }
                else
                {
                    // If it IS a RLE_CHAR, then, we need to
                    // 1 - get the length value
                    // 2 - get the desired char that it should be repeated
                    // 3 - repeat it "len" times

                    ushort len = BitConverter.ToUInt16(compressed, i + 2);
                    ushort value = BitConverter.ToUInt16(compressed, i + 4);

                    // A count of 0 adds nothing, so a marker with zero length simply drops out of
                    // the output.
                    for (int j = 0; j < len; j++) result.Add(value);

                    // Skips the count and value words; together with the loop's own +2, the index
                    // moves 6 bytes past the marker.
                    i = i + 4;

                }
            }

            // The decoded words are copied back to bytes in one block so the caller can read them
            // with BitConverter at byte offsets.
            byte[] data = new byte[result.Count * 2];
            Buffer.BlockCopy(result.ToArray(), 0, data, 0, data.Length);
            return data;
        }
        /// <summary>
        /// Monitors activity on the client's socket
        /// </summary>
        private void Process()
        {
            //turn the Nagel algorithm off to maximize speed
            ClientSocket.NoDelay = true;

            //get a reference net worl stream
            NetworkStream networkStream = ClientSocket.GetStream();

            //set the disconnect timeout
            ClientSocket.ReceiveTimeout = 15000;

            // These initial requests are queued before the loop starts, so they go out in this
            // order on the device's first polls. The resolution request goes ahead of any frame
            // request, which the desktop DIB needs for its dimensions. A ReceiveTimeout of 15000
            // ms applies to every read that follows.
            PutCommandInQueue(MD_TITLEBARINFO_GET_DATA, null, 0);
            PutCommandInQueue(MD_INFO_GET_SYSTEM_INFO_DATA, null, 0);
            PutCommandInQueue(MD_DESK_GET_RES, null, 0);

            PutCommandInQueue(MD_AGENDA_GET_APPOINTMENTS, null, 0);
            PutCommandInQueue(MD_AGENDA_GET_TASKS, null, 0);
            
            //request remote device send the contact list
            PutCommandInQueue(MD_PHONE_GET_CONTACT_LIST, null, 0);

            //request remote device send the messages
            PutCommandInQueue(MD_SMSVIEW_GET_INBOX_MSG, null, 0);
            PutCommandInQueue(MD_SMSVIEW_GET_SENT_MSG, null, 0);
            PutCommandInQueue(MD_SMSVIEW_GET_DRAFTS_MSG, null, 0);
            PutCommandInQueue(MD_SMSVIEW_GET_DELETED_MSG, null, 0);
            PutCommandInQueue(MD_SMSVIEW_GET_OUTBOX_MSG, null, 0);

            // Asks the device to confirm it accepts the connection; the MD_MDESKTOP_CONNECT_OK
            // reply is what calls OnConnectOk on the form.
            PutCommandInQueue(MD_MDESKTOP_IS_CONNECT_OK, null, 0);
            
            //process traffic
            while (ContinueProcess)
            {
                // Any exception while handling one packet ends the whole session through the
                // catches below; there is no per-packet recovery.
                try
                {
                    // Each pass moves at most one queued input item into the command queue, so a
                    // burst of input drains at a rate of one item per received packet.
                    ProcessInput();
                    // A frame request is queued on every pass. PutCommandInQueue drops it once the
                    // queue holds more than 50 entries, which stops requests from piling up faster
                    // than the device's polls consume them.
                    PutCommandInQueue(MD_DESK_GET_PIC, null, 0);
                    
                    // Every incoming packet starts with the same 8 bytes: an Int32 type, then an
                    // Int32 payload length, read in the machine's byte order.
                    byte[] packet_header = new byte[2 * sizeof(int)];
                    int header_size = 2 * sizeof(int);
                    // ReceivePacket returns false only when the stream reports end of data,
                    // meaning the device closed the connection. A read that exceeds ReceiveTimeout
                    // surfaces as an IOException instead.
                    if (!ReceivePacket(ref packet_header, ref header_size, ref networkStream)) break;//client pressed disconnect
                    int packet_type = BitConverter.ToInt32(packet_header, 0);
                    int data_size = BitConverter.ToInt32(packet_header, 4);
                    

                    // Packet types not listed here have their payload left unread, so the next
                    // header read would start inside that payload.
                    switch (packet_type)
                    {
                        // The device polls with this packet. Every poll is answered with exactly
                        // one packet: either the oldest queued command or an empty MD_IDLE header.
                        case MD_REQUEST_COMMAND:

                            //if there is a command to send, do it.
                            if (((MainWin)m_main).command_queue.Count > 0)
                            {
                                // The removal and the write happen under the queue's SyncRoot so
                                // that the head entry is taken and sent as one step.
                                lock (((System.Collections.ICollection)((MainWin)m_main).command_queue).SyncRoot)
                                {
                                    byte[] buffer = ((MainWin)m_main).command_queue[0];
                                    ((MainWin)m_main).command_queue.RemoveAt(0);
                                    networkStream.Write(buffer, 0, buffer.Length);
                                }
                            }
                            else //just say the client was idle
                            {
                                // An idle reply is just the 8-byte header, with type MD_IDLE and
                                // length 0.
                                byte[] buffer = new byte[2 * sizeof(int)];
                                Buffer.BlockCopy(BitConverter.GetBytes(MD_IDLE), 0, buffer, 0, sizeof(int));
                                Buffer.BlockCopy(BitConverter.GetBytes(0), 0, buffer, sizeof(int), sizeof(int));
                                networkStream.Write(buffer, 0, buffer.Length);
                            }
                            break;

                        // All six mailbox replies share one layout, an array of MAPI_MSG structs;
                        // only the folder name passed to UpdateSMSView differs.
                        case MD_SMSVIEW_ALL_MSG:
                        case MD_SMSVIEW_INBOX_MSG:
                        case MD_SMSVIEW_SENT_MSG:
                        case MD_SMSVIEW_DELETED_MSG:
                        case MD_SMSVIEW_DRAFTS_MSG:
                        case MD_SMSVIEW_OUTBOX_MSG:

                            // The buffer is sized from the header's length field; ReceivePacket
                            // takes data_size by ref but leaves it unchanged.
                            byte[] data_bytes1 = new byte[data_size];
                            ReceivePacket(ref data_bytes1, ref data_size, ref networkStream);

                            // The struct count is the payload length divided by the marshaled size
                            // of MAPI_MSG, rounded down; leftover bytes are ignored.
                            MAPI_MSG[] msg_buffer = GetStructArrayFromByteData<MAPI_MSG>(ref data_bytes1);

                            // Invoke runs the form method on the UI thread and blocks this worker
                            // until it returns, so the next packet is not read before the view has
                            // been updated.
                            UpdateMapiMessagesDelegate m1 = new UpdateMapiMessagesDelegate(((MainWin)m_main).UpdateSMSView);

                            if (packet_type == MD_SMSVIEW_ALL_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "All" });
                            }
                            else if (packet_type == MD_SMSVIEW_SENT_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "Sent" });
                            }
                            else if (packet_type == MD_SMSVIEW_INBOX_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "Inbox" });
                            }
                            else if (packet_type == MD_SMSVIEW_DELETED_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "Deleted" });
                            }
                            else if (packet_type == MD_SMSVIEW_DRAFTS_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "Drafts" });
                            }
                            else if (packet_type == MD_SMSVIEW_OUTBOX_MSG)
                            {
                                m_main.Invoke(m1, new object[] { msg_buffer, "Outbox" });
                            }
                            break;

                        // Reply to the MD_MDESKTOP_IS_CONNECT_OK request queued at start; it
                        // carries no payload.
                        case MD_MDESKTOP_CONNECT_OK:
                            ConnectOkDelegate connect_ok = new ConnectOkDelegate(((MainWin)m_main).OnConnectOk);
                            m_main.Invoke(connect_ok);
                            break;

                        case MD_SMSVIEW_UPDATE_SINGLE_MAPI_MSG:
                            byte[] single_msg_bytes = new byte[data_size];
                            ReceivePacket(ref single_msg_bytes, ref data_size, ref networkStream);

                            MAPI_MSG[] single_msg =
                            GetStructArrayFromByteData<MAPI_MSG>(ref single_msg_bytes);

                            UpdateMapiSingleMessage update_msg = new UpdateMapiSingleMessage(((MainWin)m_main).UpdateMapiSingleMsg);
                            // Only the first struct of the payload is passed on. An empty payload
                            // gives a zero-length array, indexing it throws, and the general catch
                            // then ends the session.
                            m_main.Invoke(update_msg, new object[] { single_msg[0] });

                            break;

                        // Incoming, outgoing and talking packets each carry CALLER_ID structs, of
                        // which only the first is passed to the form.
                        case MD_PHONE_NEW_INCOMING_CALL:

                            byte[] ui_buffer1 = new byte[data_size];

                            ReceivePacket(ref ui_buffer1, ref data_size, ref networkStream);

                            CALLER_ID[] caller_info = GetStructArrayFromByteData<CALLER_ID>(ref ui_buffer1);

                            ShowIncomingDlgDelegate delegate1 =
                                new ShowIncomingDlgDelegate(((MainWin)m_main).ShowIncomingCallDlg);
                            m_main.Invoke(delegate1, new object[] { caller_info[0] });
                            break;

                        // A new SMS notice carries NEW_SMS_ARRIVAL structs; the first one goes to
                        // ShowIncomingSMSDlg.
                        case MD_NEW_SMS_ARRIVED:
                            byte[] data_bytes5 = new byte[data_size];

                            ReceivePacket(ref data_bytes5, ref data_size, ref networkStream);

                            NEW_SMS_ARRIVAL[] new_sms_arrived = GetStructArrayFromByteData<NEW_SMS_ARRIVAL>(ref data_bytes5);

                            ShowIncomingSMSDelegate delegate20 =
                                new ShowIncomingSMSDelegate(((MainWin)m_main).ShowIncomingSMSDlg);
                            m_main.Invoke(delegate20, new object[] { new_sms_arrived[0] });
                            break;

                        // Abort packets carry no payload, so nothing is read after the header.
                        case MD_PHONE_INCOMING_CALL_ABORT:

                            HideIncomingDlgDelegate delegate2 =
                                new HideIncomingDlgDelegate(((MainWin)m_main).HideIncomingCallDlg);
                            m_main.Invoke(delegate2);

                            break;

                        case MD_PHONE_NEW_OUTGOING_CALL:

                            byte[] data_bytes6 = new byte[data_size];

                            ReceivePacket(ref data_bytes6, ref data_size, ref networkStream);

                            CALLER_ID[] caller_info2 = GetStructArrayFromByteData<CALLER_ID>(ref data_bytes6);

                            ShowOutgoingDlgDelegate delegate3 =
                                new ShowOutgoingDlgDelegate(((MainWin)m_main).ShowOutgoingCallDlg);
                            m_main.Invoke(delegate3, new object[] { caller_info2[0] });

                            break;

                        case MD_PHONE_OUTGOING_CALL_ABORT:

                            HideOutgoingDlgDelegate delegate4 =
                                new HideOutgoingDlgDelegate(((MainWin)m_main).HideOutgoingCallDlg);
                            m_main.Invoke(delegate4);

                            break;

                        case MD_PHONE_START_TALKING:

                            byte[] data_bytes7 = new byte[data_size];

                            ReceivePacket(ref data_bytes7, ref data_size, ref networkStream);
                            CALLER_ID[] caller_info3 = GetStructArrayFromByteData<CALLER_ID>(ref data_bytes7);

                            ShowTalkingDlgDelegate delegate5 =
                                new ShowTalkingDlgDelegate(((MainWin)m_main).ShowTalkingDlg);
                            m_main.Invoke(delegate5, new object[] { caller_info3[0] });

                            break;

                        // The stop packet carries STOP_TALKING_INFO, which HideTalkingDlg receives
                        // to close the talking dialog.
                        case MD_PHONE_STOP_TALKING:

                            byte[] data_bytes8 = new byte[data_size];

                            ReceivePacket(ref data_bytes8, ref data_size, ref networkStream);
                            STOP_TALKING_INFO[] close_info1 = GetStructArrayFromByteData<STOP_TALKING_INFO>(ref data_bytes8);

                            HideTalkingDlgDelegate delegate6 =
                                new HideTalkingDlgDelegate(((MainWin)m_main).HideTalkingDlg);
                            m_main.Invoke(delegate6, new object[] { close_info1[0] });

                            break;

                        // Sent when the number of active calls changes; the first
                        // CALL_COUNT_CHANGED struct goes to ActiveCallCountChanged.
                        case MD_PHONE_ACTIVECALL_COUNT_CHANGED:

                            byte[] data_bytes9 = new byte[data_size];

                            ReceivePacket(ref data_bytes9, ref data_size, ref networkStream);
                            CALL_COUNT_CHANGED[] call_count = GetStructArrayFromByteData<CALL_COUNT_CHANGED>(ref data_bytes9);

                            CallCountChangedDelegate delegate7 =
                                new CallCountChangedDelegate(((MainWin)m_main).ActiveCallCountChanged);
                            m_main.Invoke(delegate7, new object[] { call_count[0] });

                            break;

                        // Hold and speakerphone state each arrive as one Int32 flag in the first
                        // four bytes of the payload, passed to the form unchanged.
                        case MD_PHONE_ONHOLD_ACTIVATED:
                            byte[] ui_buffer31 = new byte[data_size];
                            ReceivePacket(ref ui_buffer31, ref data_size, ref networkStream);

                            int hold_enabled = BitConverter.ToInt32(ui_buffer31, 0);

                            OnHoldActivatedDelegate ohad =
                                new OnHoldActivatedDelegate(((MainWin)m_main).OnHoldActivated);
                            m_main.Invoke(ohad, new object[] { hold_enabled });

                            break;

                        case MD_PHONE_SPEAKERPHONE_ACTIVATED:
                            byte[] ui_buffer41 = new byte[data_size];
                            ReceivePacket(ref ui_buffer41, ref data_size, ref networkStream);

                            int speakerphone_enabled = BitConverter.ToInt32(ui_buffer41, 0);

                            OnSpeakerphoneActivatedDelegate ospad =
                                new OnSpeakerphoneActivatedDelegate(((MainWin)m_main).OnSpeakerphoneActivated);
                            m_main.Invoke(ospad, new object[] { speakerphone_enabled });
                            break;

                        // Reply to the MD_TITLEBARINFO_GET_DATA request queued at start.
                        case MD_TITLEBARINFO_DATA:

                            byte[] data_bytes10 = new byte[data_size];

                            ReceivePacket(ref data_bytes10, ref data_size, ref networkStream);

                            TITLE_BAR_INFO[] title_info = GetStructArrayFromByteData<TITLE_BAR_INFO>(ref data_bytes10);

                            UpdateTitleBarDelegate delegate8 =
                                new UpdateTitleBarDelegate(((MainWin)m_main).UpdateTitleBar);
                            m_main.Invoke(delegate8, new object[] { title_info[0] });

                            break;

                        // Unpacks MLINK_APP structs by hand, in the same way as
                        // GetStructArrayFromByteData. The buffer is pinned so its address stays
                        // fixed while each struct is copied out. A payload of three and a half
                        // structs yields 3 apps, and the trailing bytes are ignored.
                        case MD_MLINK_APP_LIST:
                            byte[] data_bytes11 = new byte[data_size];
                            ReceivePacket(ref data_bytes11, ref data_size, ref networkStream);

                            int nStructSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MLINK_APP));
                            int nStructCount = data_size / nStructSize;

                            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(data_bytes11, System.Runtime.InteropServices.GCHandleType.Pinned);
                            MLINK_APP[] apps_array = new MLINK_APP[nStructCount];

                            for (int i = 0; i < nStructCount; i++)
                            {
                                System.IntPtr ArrayStructPointer = new System.IntPtr(handle.AddrOfPinnedObject().ToInt64() + i * nStructSize);
                                apps_array[i] = (MLINK_APP)System.Runtime.InteropServices.Marshal.PtrToStructure(ArrayStructPointer, typeof(MLINK_APP));
                            }

                            // The pin is released right after copying, because PtrToStructure has
                            // already built managed copies.
                            handle.Free();

                            CreateMLinkTabsDelegate dd = new CreateMLinkTabsDelegate(((MainWin)m_main).CreateMLinkTabs);
                            m_main.Invoke(dd, new object[] { apps_array });

                            break;

                        // Reply to the MD_PHONE_GET_CONTACT_LIST request queued at start.
                        case MD_PHONE_CONTACT_LIST:

                            byte[] contact_bytes = new byte[data_size];

                            ReceivePacket(ref contact_bytes, ref data_size, ref networkStream);

                            MyContactPhoneList[] phone_contacts =
                            GetStructArrayFromByteData<MyContactPhoneList>(ref contact_bytes);

                            UpdateContactListDelegate n = new UpdateContactListDelegate(((MainWin)m_main).UpdateContactList);
                            m_main.Invoke(n, new object[] { phone_contacts });

                            break;

                        // Device info is a single struct read directly from the start of the
                        // pinned payload, not an array.
                        case MD_DEV_INFO:
                            byte[] dev_info_bytes = new byte[data_size];
                            ReceivePacket(ref dev_info_bytes, ref data_size, ref networkStream);
                            System.Runtime.InteropServices.GCHandle handle1 = System.Runtime.InteropServices.GCHandle.Alloc(dev_info_bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
                            DEV_INFO dev_info = (DEV_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(handle1.AddrOfPinnedObject(), typeof(DEV_INFO));
                            handle1.Free();
                           
                            UpdateDevInfoDelegate e = new UpdateDevInfoDelegate(((MainWin)m_main).UpdateDevInfo);
                            m_main.Invoke(e, new object[] { dev_info });
                            break;

                        // Appointments and tasks arrive as arrays. The single-item variants below
                        // take only the first struct and open an edit dialog instead.
                        case MD_AGENDA_APPOINTMENTS:
                            //ui buffer
                            byte[] data_bytes13 = new byte[data_size];

                            //receive the packet
                            ReceivePacket(ref data_bytes13, ref data_size, ref networkStream);

                            MyAppointment[] myAppointments =
                            GetStructArrayFromByteData<MyAppointment>(ref data_bytes13);

                            UpdateAppointmentsDelegate r = new UpdateAppointmentsDelegate(((MainWin)m_main).UpdateAppointments);
                            m_main.Invoke(r, new object[] { myAppointments });

                            break;

                        case MD_AGENDA_TASKS:

                            byte[] data_bytes14 = new byte[data_size];

                            ReceivePacket(ref data_bytes14, ref data_size, ref networkStream);

                            MyTask[] myTasks = GetStructArrayFromByteData<MyTask>(ref data_bytes14);

                            UpdateTasksDelegate t = new UpdateTasksDelegate(((MainWin)m_main).UpdateTasks);
                            m_main.Invoke(t, new object[] { myTasks });

                            break;

                        case MD_AGENDA_SINGLE_TASK:

                            byte[] data_bytes16 = new byte[data_size];

                            ReceivePacket(ref data_bytes16, ref data_size, ref networkStream);

                            MyTask[] single_task = GetStructArrayFromByteData<MyTask>(ref data_bytes16);

                            ShowTaskEditDialogDelegate t2 = new ShowTaskEditDialogDelegate(((MainWin)m_main).ShowTaskEditDialog);
                            m_main.Invoke(t2, new object[] { single_task[0] });

                            break;

                        case MD_AGENDA_SINGLE_APPOINTMENT:
                            byte[] data_bytes15 = new byte[data_size];

                            ReceivePacket(ref data_bytes15, ref data_size, ref networkStream);

                            MyAppointment[] single_appointment = GetStructArrayFromByteData<MyAppointment>(ref data_bytes15);

                            ShowAppointmentEditDialogDelegate t3 = new ShowAppointmentEditDialogDelegate(((MainWin)m_main).ShowAppointmentEditDialog);
                            m_main.Invoke(t3, new object[] { single_appointment[0] });

                            break;

                        // Same single-struct unpacking, used for the reply to
                        // MD_INFO_GET_SYSTEM_INFO_DATA.
                        case MD_INFO_SYSTEM_INFO_DATA:
                            byte[] sys_info_bytes = new byte[data_size];
                            ReceivePacket(ref sys_info_bytes, ref data_size, ref networkStream);
                            System.Runtime.InteropServices.GCHandle handle2 = System.Runtime.InteropServices.GCHandle.Alloc(sys_info_bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
                            MD_SYSTEM_INFO sys_info = (MD_SYSTEM_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(handle2.AddrOfPinnedObject(), typeof(MD_SYSTEM_INFO));
                            handle2.Free();
                            
                            UpdateSystemInfoDelegate p = new UpdateSystemInfoDelegate(((MainWin)m_main).UpdateSystemInfo);
                            m_main.Invoke(p, new object[] { sys_info});
                            break;

                        case MD_SMS_SENDSMS_REPLY:

                            //read the data and convert it to an integer
                            byte[] ui_buffer2 = new byte[data_size];
                            ReceivePacket(ref ui_buffer2, ref data_size, ref networkStream);
                            // Only the value 1 counts as success; any other Int32 is reported as a
                            // failed send.
                            int result = BitConverter.ToInt32(ui_buffer2, 0);

                            //tell the app that sending the sms is complete
                            ((MainWin)m_main).smsSending = false;

                            // smsSending is cleared from this worker thread just before the result
                            // is reported to the UI.
                            UpdateSMSResultDelegate ussrd =
                                new UpdateSMSResultDelegate(((MainWin)m_main).UpdateSmsResult);

                            Boolean result_sent = false;
                            if (result == 1) result_sent = true;

                            m_main.Invoke(ussrd, new object[] { result_sent });
                            break;

                        case MD_CALL_NUMBER_REPLY:

                            //read the data
                            byte[] ui_buffer3 = new byte[data_size];

                            ReceivePacket(ref ui_buffer3, ref data_size, ref networkStream);

                            //respond if the desktop wants to show the remote UI buttons
                            int ui_on = BitConverter.ToInt32(ui_buffer3, 0);

                            // Only a value of 1 presses button index 0 on the form; any other
                            // value does nothing.
                            if (ui_on == 1)
                            {
                                PressButtonDelegate pbd =
                                    new PressButtonDelegate(((MainWin)m_main).PressButton);

                                m_main.Invoke(pbd, new object[] { 0 });
                            }
                            break;

                        // Both the reply and the change notice carry width then height as two
                        // Int32s. Storing them here sets the layout of every following full frame,
                        // and the form gets its own copy of both values.
                        case MD_DESK_RES:
                        case MD_DESK_RESOLUTION_CHANGED:
                            byte[] ui_buffer8 = new byte[data_size];
                            int ui_offset1 = 0;
                            ReceivePacket(ref ui_buffer8, ref data_size, ref networkStream);
                            m_pic_width = BitConverter.ToInt32(ui_buffer8, ui_offset1);
                            ui_offset1 += sizeof(int);
                            m_pic_height = BitConverter.ToInt32(ui_buffer8, ui_offset1);
                            ((MainWin)m_main).m_pic_width = m_pic_width;
                            ((MainWin)m_main).m_pic_height = m_pic_height;
                            break;

                        // Clearing ContinueProcess ends the loop after this pass. The cleanup
                        // after the loop then runs and calls UpdateDisconnection a second time.
                        case MD_DISCONNECT:

                            //the client requested that the connection be closed
                            UpdateConnectionDisconnectedDelegate udd =
                                new UpdateConnectionDisconnectedDelegate(((MainWin)m_main).UpdateDisconnection);

                            //tell the main form the connection is lost.
                            m_main.Invoke(udd);

                            //stop processing
                            ContinueProcess = false;
                            break;

                        // A thumbnail list arrives in three parts: a 4-byte length, that many
                        // bytes of IMG_FOLDER structs, then the thumbnails themselves.
                        // ReceivePicturePackets reads the thumbnails one by one, using the
                        // header's length.
                        case MD_PICTURES_THUMBNAIL_LIST:

                            //first, receive the size of the folder data
                            int img_folders_count_size = 4;
                            byte[] img_folders_count_buffer = new byte[img_folders_count_size];
                            ReceivePacket(ref img_folders_count_buffer, ref img_folders_count_size, ref networkStream);
                            // This value is a byte count, not a folder count;
                            // GetStructArrayFromByteData divides it by the struct size.
                            int img_folders_size = BitConverter.ToInt32(img_folders_count_buffer, 0);

                            //second, receive folders
                            int img_folders_bytes_size = img_folders_size;
                            byte[] img_folders_bytes_buffer = new byte[img_folders_bytes_size];
                            ReceivePacket(ref img_folders_bytes_buffer, ref img_folders_bytes_size, ref networkStream);
                            IMG_FOLDER[] img_folders = GetStructArrayFromByteData<IMG_FOLDER>(ref img_folders_bytes_buffer);
                            

                            //third, receive the thumbnails
                            byte[] thumbs_bytes_buffer = ReceivePicturePackets(ref data_size, ref networkStream);
                            // The thumbnail bytes can be shorter than the header promised if the
                            // device cancelled the load, so the array holds only the thumbnails
                            // actually received.
                            IMG_THUMBNAIL[] img_thumbs = GetStructArrayFromByteData<IMG_THUMBNAIL>(ref thumbs_bytes_buffer);
                            
                            //convert to bitmaps, create main deskop thumbnail buffer
                            BMP_THUMBNAIL[] bmps = new BMP_THUMBNAIL[img_thumbs.Length];

                            //create bitmap header
                            BITMAPINFO bmp_header = new BITMAPINFO();
                            // 40 is the size of the header fields alone. A positive biHeight gives
                            // a bottom-up DIB, so the first row of each pixel block is the bottom
                            // row of the picture.
                            bmp_header.biSize = 40;
                            bmp_header.biWidth = THUMBPIC_WIDTH;
                            bmp_header.biHeight = THUMBPIC_HEIGHT;
                            // 3 * 100 * 100 = 30000. A 24-bit row of 100 pixels is 300 bytes,
                            // already a multiple of 4, so no row padding is needed and the
                            // received bytes copy straight in.
                            bmp_header.biSizeImage = THUMBPIC_BYTES_PERPIXEL * THUMBPIC_WIDTH * THUMBPIC_HEIGHT;
                            bmp_header.biCompression = 0; //BI_RGB
                            bmp_header.biPlanes = 1;
                            bmp_header.biBitCount = 24;

                            //create bitmaps
                            for (int i = 0; i < img_thumbs.Length; i++)
                            {
                                IntPtr thumb_pvBits = IntPtr.Zero;
                                // Each thumbnail gets its own DIB section, whose pixel memory is
                                // filled from the struct's byte array before a managed Bitmap is
                                // made from the handle.
                                IntPtr thumb_hBitmap = CreateDIBSection(new System.IntPtr(0), ref bmp_header, 0, out thumb_pvBits, new IntPtr(0), 0);
                                System.Runtime.InteropServices.Marshal.Copy(img_thumbs[i].pic, 0, thumb_pvBits, bmp_header.biSizeImage);
                                System.Drawing.Bitmap temp_bmp = System.Drawing.Image.FromHbitmap(thumb_hBitmap);
                                bmps[i].thumbnail_bmp = temp_bmp;
                                bmps[i].filename = img_thumbs[i].filename;
                                // Image.FromHbitmap makes a separate GDI+ copy, so deleting the
                                // GDI handle here leaves the Bitmap stored in bmps usable.
                                DeleteObject(thumb_hBitmap);
                            }

                            //notify main interface
                            UpdateThumbnailsPicDelegate utpd = new UpdateThumbnailsPicDelegate(((MainWin)m_main).UpdateThumbnailsPic);
                            // Thumbnails and folders are handed to the form together in one call.
                            m_main.Invoke(utpd, new object[] { bmps, img_folders });

                            break;

                        // A full frame replaces the previous DIB outright: the old handle is
                        // deleted and a new section at the current resolution receives the
                        // payload.
                        case MD_DESK_PIC:

                            //delete old bitmap bytes (if any)
                            if (m_hBitmap != IntPtr.Zero)
                            {
                                DeleteObject(m_hBitmap);
                                m_hBitmap = IntPtr.Zero;
                            }
                            // Reset so that m_dib_size never describes a deleted section; it stays
                            // 0 if the new section cannot be created.
                            m_dib_size = 0;

                            //read the data from the socket
                            byte[] data_bytes = new byte[data_size];
                            ReceivePacket(ref data_bytes, ref data_size, ref networkStream);

                            //struct that describes the bitmap header data
                            BITMAPINFO bmi = new BITMAPINFO();
                            bmi.biSize = 40;
                            bmi.biWidth = m_pic_width;
                            bmi.biHeight = m_pic_height;
                            // The payload is raw 16-bit pixel rows at the last reported
                            // resolution. biSizeImage takes the payload length, while the actual
                            // copy is limited by the computed section size.
                            bmi.biSizeImage = data_size;
                            bmi.biCompression = 0; //BI_RGB
                            bmi.biPlanes = 1;
                            // biCompression 0 with 16 bits per pixel selects GDI's plain 5-5-5 RGB
                            // pixel format.
                            bmi.biBitCount = 16;

                            //for 16 bit non-compressed device bitmaps
                            m_hBitmap = CreateDIBSection(new System.IntPtr(0), ref bmi, 0, out m_ppvBits, new IntPtr(0), 0);
                            // m_dib_size is set only when the section exists. The copy below then
                            // moves min(payload, section size) bytes, so an oversized payload is
                            // cut off and a short one leaves the rest of the section as it was
                            // created.
                            if (m_hBitmap != IntPtr.Zero)
                            {
                                // GDI rows are padded to a multiple of 4 bytes. Width 240 gives
                                // (240 * 16 + 31) / 32 * 4 = 480 bytes per row, and height 320
                                // then gives 153600 bytes; width 241 gives 484 bytes per row, not
                                // 482. Math.Abs covers negative dimensions, which describe
                                // top-down layouts.
                                long stride = ((Math.Abs((long)m_pic_width) * 16 + 31) / 32) * 4;
                                m_dib_size = stride * Math.Abs((long)m_pic_height);
                            }

                            //copy the image data to the bitmap
                            System.Runtime.InteropServices.Marshal.Copy(data_bytes, 0, m_ppvBits, (int)Math.Min((long)data_size, m_dib_size));

                            //get a bitmap from the handle       
                            System.Drawing.Bitmap bmp = System.Drawing.Image.FromHbitmap(m_hBitmap);

                            //update the desktop image
                            UpdatePicDelegate upd = new UpdatePicDelegate(((MainWin)m_main).UpdateDeskPic);

                            // Only exceptions thrown by Invoke or by the form's handler are caught
                            // here, and the loop then goes on with the next packet.
                            try
                            {
                                m_main.Invoke(upd, new object[] { bmp });
                            }
                            catch //odd shutdown or bad pointer error.
                            {
                            }
                            break;

                        // A partial frame patches the existing DIB in place. The payload is
                        // RLE-decoded and then read as a UInt16 group count, followed by groups of
                        // an Int32 start value, an Int32 pixel count and that many 16-bit pixels.
                        case MD_DESK_PIC_PART:

                            //read the data from the socket
                            byte[] data_bytes2 = new byte[data_size];
                            ReceivePacket(ref data_bytes2, ref data_size, ref networkStream);
                            byte[] data_bytes3 = RLE_Decompress16BitArray(data_bytes2);

                            UInt16 nLines = BitConverter.ToUInt16(data_bytes3, 0);
                            int offset1 = 2;

                            for (int header_cnt1 = 0; header_cnt1 < nLines; header_cnt1++)
                            {
                                // The start value is used as a pixel index into the DIB memory,
                                // not multiplied by the row stride. The byte offset is start * 2 +
                                // k * 2, so start 480 with 3 pixels writes bytes 960, 962 and 964.
                                int line = BitConverter.ToInt32(data_bytes3, offset1);
                                offset1 += 4;

                                int pixel_count = BitConverter.ToInt32(data_bytes3, offset1);
                                offset1 += 4;

                                for (int changed_pixel = 0; changed_pixel < pixel_count; changed_pixel++)
                                {
                                    Int16 pixel = BitConverter.ToInt16(data_bytes3, offset1);
                                    long pixel_pos = (long)line * 2 + (long)changed_pixel * 2;
                                    // A write is skipped when no DIB pointer exists or the offset
                                    // would fall outside m_dib_size, but offset1 still advances so
                                    // the following groups stay aligned.
                                    if (m_ppvBits != IntPtr.Zero && pixel_pos >= 0 && pixel_pos + 2 <= m_dib_size)
                                    {
                                        System.Runtime.InteropServices.Marshal.WriteInt16(m_ppvBits, (int)pixel_pos, pixel);
                                    }
                                    offset1 += 2;
                                }
                            }

                            // A fresh Bitmap copy is taken from the patched section each time, so
                            // the form never shares the memory that later patches write into.
                            System.Drawing.Bitmap bmp2 = System.Drawing.Image.FromHbitmap(m_hBitmap);
                            UpdatePicDelegate upd2 = new UpdatePicDelegate(((MainWin)m_main).UpdateDeskPic);

                            try
                            {
                                m_main.Invoke(upd2, new object[] { bmp2 });
                            }
                            catch //odd shutdown or bad pointer error.
                            {
                            }

                            break;

                    }
                }
                catch (System.IO.IOException) //client died
                {
                    // IOException covers both a dropped connection and a read that exceeded
                    // ReceiveTimeout; either way the loop ends and cleanup follows.
                    break;
                }
                catch (SocketException)
                {
                    // The message box is shown from this worker thread and blocks it until
                    // dismissed, so cleanup waits for the user.
                    MessageBox.Show("SocketException server");
                    //client died
                    break;
                }
                catch (Exception) //the window has gone, or a packet could not be handled
                {
                    // This also catches failures from Invoke once the form is gone, and from
                    // malformed payloads such as indexing an empty struct array.
                    break;
                }

            }

            //update the main form of the connection status
            ((MainWin)m_main).ConnectedState = false;

            //close the tcp link
            networkStream.Close();
            // The socket is closed whichever way the loop ended, after ConnectedState has been
            // cleared.
            ClientSocket.Close();

            // The disconnection notice is best effort: if Invoke throws because the form is gone,
            // that exception is ignored.
            try
            {
                UpdateConnectionDisconnectedDelegate udd =
                    new UpdateConnectionDisconnectedDelegate(((MainWin)m_main).UpdateDisconnection);

                m_main.Invoke(udd);
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Stops all socket processing
        /// </summary>
        public void Stop()
        {
            // Stop only signals the loop. A Process thread blocked in a read keeps running until
            // data arrives or the receive timeout raises an IOException, and the Join below waits
            // at most 50 ms.
            ContinueProcess = false;
            MainWin m = m_main as MainWin;
            m.ConnectedState = false;
            if (ClientThread != null && ClientThread.IsAlive) ClientThread.Join(50);
        }

        /// <summary>
        /// True while the Process thread is running, including the time after Stop until the loop
        /// notices the cleared flag.
        /// </summary>
        public bool Alive
        {
            get
            {
                return ClientThread != null && ClientThread.IsAlive;
            }
        }

        #endregion
        #region *** Vector Processing Methods ***
        /// <summary>
        /// Reads exactly data_size bytes into data_bytes from offset 0, looping because one Read
        /// may return fewer bytes than asked. It returns false if the stream ends first, leaving
        /// the buffer partly filled. A data_size of 0 returns true without reading. Neither ref
        /// parameter is reassigned.
        /// </summary>
        public bool ReceivePacket(ref byte[] data_bytes, ref int data_size, ref NetworkStream networkStream)
        {
            int nOffset = 0;
            while (nOffset < data_size)
            {
                int byte_read = networkStream.Read(data_bytes, nOffset, (data_size - nOffset));
                if (byte_read == 0)
                {
                    //client pressed disconnect
                    return false;
                }

                nOffset += byte_read;
            }

            return true;
        }

        /// <summary>
        /// Reads thumbnails one at a time. The header's length divided by the IMG_THUMBNAIL size
        /// gives the expected count, and after each struct the device sends a 4-byte command.
        /// MD_PICTURES_PIC_LOAD_CANCEL stops the loop early; any other value continues it. For
        /// example, a length of twice the struct size expects two thumbnails, and a cancel after
        /// the first returns only the first.
        /// </summary>
        public byte[] ReceivePicturePackets(ref int data_size, ref NetworkStream networkStream)
        {
            // With a 260-character Unicode ByValTStr and a 30000-byte pixel array, one struct
            // takes 520 + 30000 bytes.
            int img_thumbnail_size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(IMG_THUMBNAIL));
            int img_thumbnails_count = data_size / img_thumbnail_size;
            List<byte> result_bytelist = new List<byte>();

            Byte[] command_buffer = new byte[sizeof(int)];
            int command_size = sizeof(int);
            Byte[] processed_buffer = new Byte[img_thumbnail_size];

            for (int thumb_idx = 0; thumb_idx < img_thumbnails_count; thumb_idx++)
            {
                ReceivePacket(ref processed_buffer, ref img_thumbnail_size, ref networkStream);
                // The same buffer is reused for every thumbnail, so its bytes are appended to the
                // list before the next read overwrites them.
                result_bytelist.AddRange(processed_buffer);

                ReceivePacket(ref command_buffer, ref command_size, ref networkStream);
                int command = BitConverter.ToInt32(command_buffer, 0);
                if (command == MD_PICTURES_PIC_LOAD_CANCEL)
                {
                    break;
                }
            }

            return result_bytelist.ToArray();
        }

        /// <summary>
        /// Converts a byte buffer into as many T structs as fit, pinning the buffer and marshaling
        /// each struct from consecutive offsets of Marshal.SizeOf bytes. Leftover bytes at the end
        /// are ignored, and a buffer shorter than one struct yields an empty array. T's marshaled
        /// layout has to match the bytes the device sends.
        /// </summary>
        public T[] GetStructArrayFromByteData<T>(ref Byte[] data_bytes) where T : new()
        {
            // An instance is created only so that Marshal.SizeOf can measure T's unmanaged size.
            T packet = new T();
            int nStructSize = System.Runtime.InteropServices.Marshal.SizeOf(packet);
            int nStructCount = data_bytes.Length / nStructSize;

            System.Runtime.InteropServices.GCHandle handle =
                System.Runtime.InteropServices.GCHandle.Alloc(data_bytes,
                System.Runtime.InteropServices.GCHandleType.Pinned);

            T[] result_array = new T[nStructCount];

            for (int i = 0; i < nStructCount; i++)
            {
                System.IntPtr ArrayStructPointer = new System.IntPtr(
                  handle.AddrOfPinnedObject().ToInt64() + i * nStructSize);

                result_array[i] = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(
                  ArrayStructPointer, typeof(T));
            }

            // Freed after the loop, since the structs in result_array are independent managed
            // copies.
            handle.Free();
            return result_array;
        }

        /// <summary>
        /// Add a give packet to the command queue
        /// </summary>
        public void PutCommandInQueue(int packet_type, Byte[] data, int data_size)
        {
            //get a reference default and convert to MainWin
            MainWin m = m_main as MainWin;
            // Frame requests are dropped once more than 50 commands are waiting, that is from 51
            // entries on; every other command type is always queued.
            if (packet_type == MD_DESK_GET_PIC)
            {
                if (m.command_queue.Count > 50) return;
            }

            // Each entry is a complete wire packet: Int32 type, Int32 length, then data_size bytes
            // of payload. With null data the payload bytes stay zero, which is why callers passing
            // null also pass a length of 0.
            Byte[] buf = new byte[sizeof(int) + sizeof(int) + data_size];
            Buffer.BlockCopy(BitConverter.GetBytes(packet_type), 0, buf, 0, sizeof(int));
            Buffer.BlockCopy(BitConverter.GetBytes(data_size), 0, buf, sizeof(int), sizeof(int));
            if (data != null) Buffer.BlockCopy(data, 0, buf, 2 * sizeof(int), data_size);

            //always put these buttons into front
            if (packet_type == MD_DESK_INPUT_DATA)
            {
                // Input packets go to the head so the next poll sends them ahead of queued frame
                // and data requests. Several inputs inserted before a poll therefore leave in
                // reverse order of arrival.
                m.command_queue.Insert(0, buf);
            }
            else
            {
                m.command_queue.Add(buf);
            }
        }

        /// <summary>
        /// Extracts input data from the main window's queue and send it
        /// </summary>
        public void ProcessInput()
        {
            // Moves at most one item per call from the form's input_queue into the command queue,
            // as an MD_DESK_INPUT_DATA packet whose payload is the item's bytes unchanged.
            MainWin m = m_main as MainWin;
            if (m.input_queue.Count > 0)
            {
                Byte[] buf = m.input_queue.Dequeue();
                PutCommandInQueue(MD_DESK_INPUT_DATA, buf, buf.Length);
            }
        }
        #endregion

        #region *** Delegate methods ***
        /// <summary>
        /// These delegate types give Invoke a typed target; each one matches the signature of the
        /// MainWin method bound to it in Process.
        /// </summary>
        public delegate void UpdatePicDelegate(Bitmap picture);

        public delegate void UpdateDevInfoDelegate(DEV_INFO input);

        public delegate void UpdateContactListDelegate(MyContactPhoneList[] input);

        public delegate void UpdateAppointmentsDelegate(MyAppointment[] appointments);

        public delegate void UpdateTasksDelegate(MyTask[] tasks);
        
        public delegate void ShowTaskEditDialogDelegate(MyTask edit_task);

        public delegate void ShowAppointmentEditDialogDelegate(MyAppointment edit_appointment);

        public delegate void UpdateSystemInfoDelegate(MD_SYSTEM_INFO sys_info);
       
        public delegate void UpdateSMSResultDelegate(Boolean smssent);

        public delegate void PressButtonDelegate(int btn_index);
        /// <summary>
        /// Call this delegate when connection is lost.
        /// </summary>
        public delegate void UpdateConnectionDisconnectedDelegate();
        /// <summary>
        /// Called when an error occurs when attempting to close the connection.
        /// </summary>
        public delegate void OnDisconnectError();

        public delegate void ShowIncomingSMSDelegate(NEW_SMS_ARRIVAL smsData);

        public delegate void ShowIncomingDlgDelegate(CALLER_ID cid);

        public delegate void HideIncomingDlgDelegate();

        public delegate void ShowOutgoingDlgDelegate(CALLER_ID cid);

        public delegate void HideOutgoingDlgDelegate();

        public delegate void ShowTalkingDlgDelegate(CALLER_ID cid);

        public delegate void HideTalkingDlgDelegate(STOP_TALKING_INFO close_info);

        public delegate void ShowSMSControlDelegate();

        public delegate void CallCountChangedDelegate(CALL_COUNT_CHANGED call_count_info);

        public delegate void OnHoldActivatedDelegate(Int32 hold_enabled);

        public delegate void OnSpeakerphoneActivatedDelegate(Int32 speakerphone_enabled);

        public delegate void UpdateTitleBarDelegate(TITLE_BAR_INFO title_data);

        public delegate void CreateMLinkTabsDelegate(MLINK_APP[] apps_array);

        /// <summary>
        /// folder_type receives one of the fixed names chosen in Process: All, Sent, Inbox,
        /// Deleted, Drafts or Outbox.
        /// </summary>
        public delegate void UpdateMapiMessagesDelegate(MAPI_MSG[] msg_array, String folder_type);

        public delegate void UpdateMapiSingleMessage(MAPI_MSG notifyMsg);

        public delegate void ConnectOkDelegate();

        public delegate void UpdateThumbnailsPicDelegate(BMP_THUMBNAIL[] thumbs_array, IMG_FOLDER[] folder_array);
        #endregion

        #region *** Public structs ***
        /// <summary>
        /// Wire layout of one thumbnail as the device sends it: a fixed 260-character UTF-16 file
        /// name, which takes 520 bytes, followed by the raw 24-bit pixels.
        /// GetStructArrayFromByteData can split the stream correctly only if this layout matches
        /// the device exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct IMG_THUMBNAIL
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string filename;

            /// <summary>
            /// Sized from the THUMBPIC constants so that it equals the biSizeImage copied into each
            /// thumbnail DIB.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (THUMBPIC_BYTES_PERPIXEL * THUMBPIC_WIDTH * THUMBPIC_HEIGHT))]
            public byte[] pic;
        };
        #endregion
    }
}
