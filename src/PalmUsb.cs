/*
 * Wraps the native usbport.dll Palm USB API in one object that opens a device port, gathers
 * incoming bytes into a buffer and writes outgoing bytes. The constructor registers a device
 * interface for a window handle. IsTreo passes m_portName as the device-list buffer, and Open
 * opens the port named by its contents, sets timeouts and starts the listening thread. That thread
 * loops in ListenForData, pulling bytes through BufferData into m_rBuffer and raising DataReceived
 * once enough are held, while Read drains m_rBuffer under the same lock. Close clears the port
 * handle, which ends the listening loop at its next check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace TalvoVik
{
	class PalmUsb
	{
		#region Error Code Definitions
		/// <summary>
		/// Status codes returned by the DLL calls; BufferData treats only UsbNoError and
		/// UsbErrRecvTimedOut as results to keep reading after.
		/// </summary>
		public const uint UsbNoError = 0x0;
		public const uint UsbErrUnknown = 0x1;
		public const uint UsbErrSendTimedOut = 0x2;
		public const uint UsbErrRecvTimedOut = 0x3;
		public const uint UsbErrPortNotOpen = 0x4;
		public const uint UsbErrIOError = 0x5;
		public const uint UsbErrPortBusy = 0x6;
		public const uint UsbErrNotSupported = 0x7;
		public const uint UsbErrBufferTooSmall = 0x8;
		public const uint UsbErrNoAttachedDevices = 0x9;
		public const uint UsbErrDontMatchFilter = 0x10;
		#endregion

        /// <summary>
        /// Sequential layout lets the struct pass by ref to PalmUsbSetTimeouts and
        /// PalmUsbGetTimeouts; Open sets both fields to 50.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USB_TIMEOUTS
		{
			public int readTimeout;
			public int writeTimeout;
		}

		/// Return Type: DWORD->unsigned int
		///pDeviceName: LPCTSTR->TCHAR*
		///pFriendlyName: LPTSTR->TCHAR*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbGetDeviceFriendlyName")]
        public static extern uint PalmUsbGetDeviceFriendlyName(StringBuilder pDeviceName, StringBuilder pFriendlyName);

		/// Return Type: DWORD->unsigned int
		///pDeviceCount: DWORD_PTR->unsigned int
		///pBuffer: LPTSTR->TCHAR*
		///pBufferSize: DWORD_PTR->unsigned int
        [DllImport("usbport.dll", EntryPoint = "PalmUsbGetAttachedDevices")]
        public static extern uint PalmUsbGetAttachedDevices(out uint pDeviceCount, StringBuilder pBuffer, out uint pBufferSize);

		/// Return Type: HANDLE->IDevInt*
		///parentWinHandle: HANDLE->void*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbRegisterDeviceInterface")]
        public static extern System.IntPtr PalmUsbRegisterDeviceInterface(System.IntPtr winHandle);

		/// Return Type: void
		///pDevInt: HANDLE->IDevInt*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbUnRegisterDeviceInterface")]
        public static extern void PalmUsbUnRegisterDeviceInterface(System.IntPtr pDevInt);

		/// Return Type: BOOL->int
		///EventLPARAM: LPARAM->LONG_PTR
		///PalmAppCID: DWORD->unsigned int
		///portName: LPTSTR->TCHAR*
		///GUID: PUINT_PTR->UINT_PTR*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbIsPalmOSDeviceNotification")]
        public static extern int PalmUsbIsPalmOSDeviceNotification(System.IntPtr EventLPARAM, uint PalmAppCID, StringBuilder portName, out System.IntPtr GUID);

		/// Return Type: HANDLE->void*
		///portName: LPCTSTR->TCHAR*
		///PalmAppCID: DWORD->unsigned int
        [DllImport("usbport.dll", EntryPoint = "PalmUsbOpenPort")]
        public static extern System.IntPtr PalmUsbOpenPort([In()] [MarshalAs(UnmanagedType.LPStr)] string portName, uint PalmAppCID);

		/// Return Type: BOOL->int
		///portHandle: HANDLE->void*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbClosePort")]
        public static extern bool PalmUsbClosePort(System.IntPtr portHandle);

		/// Return Type: DWORD->unsigned int
		///portHandle: HANDLE->void*
		///lpBuffer: LPVOID->void*
		///numBytesToRead: DWORD->unsigned int
		///lpNumberOfBytesRead: LPDWORD->DWORD*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbReceiveBytes")]
        public static extern uint PalmUsbReceiveBytes(System.IntPtr portHandle, [System.Runtime.InteropServices.OutAttribute()] byte[] lpBuffer, uint numBytesToRead, out uint numBytesRead);

		/// Return Type: DWORD->unsigned int
		///portHandle: HANDLE->void*
		///lpBuffer: LPCVOID->void*
		///numBytesToSend: DWORD->unsigned int
		///lpNumberOfBytesSent: LPDWORD->DWORD*
        [DllImport("usbport.dll", EntryPoint = "PalmUsbSendBytes")]
        public static unsafe extern uint PalmUsbSendBytes(System.IntPtr portHandle, Byte* lpBuffer, uint numBytesToSend, out uint numBytesSent);

		/// Return Type: DWORD->unsigned int
		///portHandle: HANDLE->void*
		///timeouts: LPUSB_TIMEOUTS->LPUSB_TIMEOUTS
        [DllImport("usbport.dll", EntryPoint = "PalmUsbSetTimeouts")]
        public static extern uint PalmUsbSetTimeouts(System.IntPtr portHandle, ref USB_TIMEOUTS timeouts);

		/// Return Type: DWORD->unsigned int
		///portHandle: HANDLE->void*
		///timeouts: LPUSB_TIMEOUTS->LPUSB_TIMEOUTS
        [DllImport("usbport.dll", EntryPoint="PalmUsbGetTimeouts")]
        public static extern uint PalmUsbGetTimeouts(System.IntPtr portHandle, ref USB_TIMEOUTS timeouts);


		/// <summary>
		/// Handlers run on the listening thread, not on the thread that called Open.
		/// </summary>
		public delegate void USBDataReceivedEventHandler(object o, System.EventArgs e);
		private USBDataReceivedEventHandler DataReceivedEvent;
		public event USBDataReceivedEventHandler DataReceived
		{
			// Synchronized accessors lock on the instance while the delegate chain is combined or
			// removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				DataReceivedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				DataReceivedEvent -= value;
			}
		}

		private IntPtr m_hDevInterface = IntPtr.Zero;
		private IntPtr m_portHandle = IntPtr.Zero;
		private List<byte> m_rBuffer;
		private StringBuilder m_portName;
		private uint m_kPalmAppCID;

        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Static, so every PalmUsb instance shares this lock and the m_waitingReads count.
        /// </summary>
        private static readonly object m_Sync = new object();
        // Reads waiting for m_Sync; the listening thread lets them in before its next pass.
        private static int m_waitingReads;

		private Thread DataReceivingThread;

		private byte[] m_tmpBuffer;
		/// <summary>
		/// Size of m_tmpBuffer and the largest byte count asked for in one receive call.
		/// </summary>
		const int BS = 1048576;

		/// <summary>
		/// Threshold for raising DataReceived; the listener buffers up to this many bytes before
		/// firing.
		/// </summary>
		int _MinBytesForOnDataReceivedEvent = 1;
		public int MinBytesForOnDataReceivedEvent
		{
			get
			{
				return _MinBytesForOnDataReceivedEvent;
			}
			set
			{
				// Interlocked.Exchange publishes the new threshold to the listening thread.
				System.Threading.Interlocked.Exchange(
					ref _MinBytesForOnDataReceivedEvent,
					value);
			}
		}

		public PalmUsb(IntPtr parentWinHandle, uint PalmAppCID)
		{
			m_hDevInterface = PalmUsbRegisterDeviceInterface(parentWinHandle);
			// A zero handle fails construction, so the finalizer only unregisters a handle that
			// was obtained.
			if (m_hDevInterface == IntPtr.Zero)
			{
				throw new Exception("PalmUsbRegisterDeviceInterface returned null handle");
			}

			m_kPalmAppCID = PalmAppCID;
			m_rBuffer = new List<byte>();
			m_tmpBuffer = new byte[BS];
			m_portName = new StringBuilder(1280);
			// Created here but started only by Open once a port handle is held.
			DataReceivingThread = new Thread(new ThreadStart(ListenForData));
		}

		public void Open()
		{
			if (m_portHandle == IntPtr.Zero)
			{
				// Uses whatever name IsTreo last left in m_portName.
				m_portHandle = PalmUsbOpenPort(m_portName.ToString(), m_kPalmAppCID);
				// An invalid-handle result is folded into zero so ConnectionOpen reports the port
				// as closed.
				if (m_portHandle == INVALID_HANDLE_VALUE)
				{
					m_portHandle = IntPtr.Zero;
				}

				if (m_portHandle != IntPtr.Zero)
				{
					USB_TIMEOUTS usbTmos = new USB_TIMEOUTS();
					usbTmos.readTimeout = 50;
					usbTmos.writeTimeout = 50;
					PalmUsbSetTimeouts(m_portHandle, ref usbTmos);
					DataReceivingThread.Start();
				}
			}
		}

		public void Close()
		{
			if (m_portHandle != IntPtr.Zero)
			{
				PalmUsbClosePort(m_portHandle);
				// Zeroing the handle makes ConnectionOpen false, so ListenForData and BufferData
				// stop at their next check.
				m_portHandle = IntPtr.Zero;
			}
		}

		~PalmUsb()
		{
			// The device interface registered by the constructor lives as long as the object.
			if (m_hDevInterface != IntPtr.Zero)
				PalmUsbUnRegisterDeviceInterface(m_hDevInterface);
		}

		protected void ListenForData()
		{
			// Each pass either tops m_rBuffer up to the threshold or raises DataReceived; while
			// the buffer holds at least the threshold, the event fires on every pass until a
			// handler drains it with Read.
			while (ConnectionOpen())
            {
				// Mono's lock is not fair: without this wait the next pass could take m_Sync again
				// before a Read waiting on another thread wakes, any number of times.
				while (Thread.VolatileRead(ref m_waitingReads) > 0)
				{
					// Polls every millisecond until each waiting Read has entered m_Sync and
					// decremented the count.
					Thread.Sleep(1);
				}

				if (m_rBuffer.Count < MinBytesForOnDataReceivedEvent)
				{
					BufferData(MinBytesForOnDataReceivedEvent);
				}

				else
                {
                    OnDataReceived(new System.EventArgs());
                }
			}
		}

		public int Read(byte[] buffer, int count)
		{
			// The listening thread fills m_rBuffer in BufferData; both hold m_Sync while they use it.
			Interlocked.Increment(ref m_waitingReads);
			// Monitor locks are reentrant, so BufferData can take m_Sync again inside this block.
			lock (m_Sync)
			{
				Interlocked.Decrement(ref m_waitingReads);
				// Tops the buffer up toward count, then returns everything buffered, including
				// bytes the listener already gathered.
				BufferData(count);

				int ncopy = m_rBuffer.Count;
				// The caller's buffer must be at least ncopy bytes long.
				Array.Copy(m_rBuffer.ToArray(), buffer, ncopy);
				m_rBuffer.RemoveRange(0, ncopy);

				return ncopy;
			}
        }

		protected void BufferData(int minBytes)
		{
			lock (m_Sync)
			if (ConnectionOpen())
			{
                // A minBytes of -1 means keep reading until a receive yields no bytes or fails.
                while (minBytes == -1 || m_rBuffer.Count < minBytes)
                {
                    uint nb = 0;
                    // With minBytes 10 and 4 bytes buffered, c is 6; the -1 case wraps to a huge
                    // value and is clamped to BS below.
                    uint c = (uint)(minBytes - m_rBuffer.Count);
                    uint max = BS;
                    if (c > max || minBytes == -1)
                        c = max;

                    uint res = PalmUsbReceiveBytes(m_portHandle, m_tmpBuffer, c, out nb);
                    // A timeout still keeps any bytes it delivered; only other errors or an empty
                    // receive end the loop.
                    if (res != UsbNoError && res != UsbErrRecvTimedOut)
                        break;
                    if (nb == 0)
                        break;

                    // Copies only the nb bytes this call delivered out of the reused m_tmpBuffer.
                    for (int i = 0; i < nb; i++)
                    {
                        m_rBuffer.Add(m_tmpBuffer[i]);
                    }
                }
			}
		}

		public unsafe int Write(byte[] sendBuffer, int count)
		{
			uint rc = 0;
			uint retry = 0;

            if (ConnectionOpen())
            {
                // Sends the remaining bytes from offset rc each pass; with count 10 and 6 sent
                // first, the next pass sends 4 from b+6, and at most 100 passes are made.
                while (rc < count && retry < 100)
                {
                    uint s = 0;
                    retry++;

                    // Pins sendBuffer so the native call gets a stable pointer; count must not
                    // exceed its length.
                    fixed (byte* b = sendBuffer)
                    {
                        PalmUsbSendBytes(m_portHandle, b + (int)rc, (uint)count - rc, out s);
                    }

                    // The call's status is not checked; only the reported byte count advances rc.
                    rc += s;
                }
            }

			return (int)rc;
		}

		protected void OnDataReceived(EventArgs e)
		{
            if (DataReceivedEvent != null)
            {
                DataReceivedEvent(this, e);
            }
		}

		public bool IsTreo()
		{
			uint ndev = 0;
			uint lbuf = (uint)m_portName.Capacity;
			PalmUsbGetAttachedDevices(out ndev, m_portName, out lbuf);

			// True when the DLL reports at least one attached device.
			return ndev > 0;
		}

		public bool ConnectionOpen()
		{
			// Read, Write, BufferData and the listening loop all use this one check of the port
			// handle.
			if (Object.Equals(m_portHandle, IntPtr.Zero))
			{
				return false;
			}

			return true;
		}
    }
}
