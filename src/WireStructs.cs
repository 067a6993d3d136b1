/*
 * Declares the enums that name copy stages, task filters and view requests, and the fixed-layout
 * structs carried over the link between the desktop and the phone. Each wire struct is marshalled
 * field by field in declaration order, with strings as fixed-length Unicode buffers, so every
 * struct has a constant byte size. Both sides must agree on the field order and on every
 * SizeConst. A packet can carry several structs of one type back to back, as the tests send them.
 * BMP_THUMBNAIL stays on the desktop, and the last two structs follow the Win32 process-start
 * layouts.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalvoVik
{
    #region *** Enums ***

    /// <summary>
    /// The stages CeCopy reports through OnDataCopying.
    /// </summary>
    public enum CeCopyEvent
    {
        /// <summary>
        /// The values are implicit and follow declaration order, 0, 1 and 2. CopyInProgress is
        /// raised once per chunk copied, and listeners wait for CopyEnd.
        /// </summary>
        CopyStart,
        CopyInProgress,
        CopyEnd
    }

    /// <summary>
    /// The task filter of the agenda's menu.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// TaskAll shows every task. The other two filter on MyTask.status: in the tests, completed
        /// shows the status 1 task and not completed shows the status 0 task.
        /// </summary>
        TaskAll,
        TaskCompleted,
        TaskNotCompleted
    }

    /// <summary>
    /// Requests the views hand to MainWin.PutUserCommandInQueue; MainWin turns each into the
    /// packets the phone answers.
    /// </summary>
    public enum UserCommand
    {
        /// <summary>
        /// Implicit values 0 and 1, so reordering the members changes what each number means.
        /// </summary>
        FETCH_SMS,
        GET_TASK_FOR_EDIT
    }

    #endregion

    #region *** Wire structs ***
    // Both sides of the link marshal these with the same sequential, Unicode layout.

    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        /// <summary>
        /// Mirrors the Win32 SYSTEMTIME: eight 16-bit fields, 16 bytes in all, with DayOfWeek
        /// placed between Month and Day.
        /// </summary>
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }

    /// <summary>
    /// With CharSet.Unicode each ByValTStr SizeConst counts 2-byte characters, and the last slot
    /// holds the terminator, so at most SizeConst − 1 characters survive. Longer text is cut off.
    /// Size: 4 + (100+64+100+64+512+64)×2 = 1812 bytes, plus two 16-byte SYSTEMTIMEs gives 1844,
    /// plus the final int gives 1848.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MAPI_MSG
    {
        public int oid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string from_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string from_phone;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string to_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string to_phone;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string msgtext;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string folder_name;
        public SYSTEMTIME delivery_time;
        public SYSTEMTIME last_edit_time;
        public int unread;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MySms
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string phone_num;
        /// <summary>
        /// A 161-character buffer keeps up to 160 characters of message text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 161)]
        public string sms_message;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string to_name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NEW_SMS_ARRIVAL
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string from_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string from_phone;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string msgtext;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MyTask
    {
        /// <summary>
        /// In the tests a task sent back with OID 0 is a new one, and an edited task keeps the OID
        /// the phone gave it.
        /// </summary>
        public int OID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string subject;
        /// <summary>1 completed, 0 not completed.</summary>
        public int status;
        /// <summary>1 when duedate is set.</summary>
        public int duecheked;
        /// <summary>
        /// Holds a date only when duecheked is 1; the tests set duecheked 1 together with a due Day
        /// of 6.
        /// </summary>
        public SYSTEMTIME duedate;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MyAppointment
    {
        public int OID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string subject;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string location;
        public SYSTEMTIME start_time;
        public SYSTEMTIME end_time;
        /// <summary>1 for the next appointment to come.</summary>
        public int IsNext;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MyContactPhoneList
    {
        /// <summary>
        /// The phone window shows one list row per filled phone field, so two contacts with mobile
        /// and work numbers and one with a home number give three rows.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string mobile_phone;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string home_phone;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string work_phone;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CALLER_ID
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string number;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STOP_TALKING_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string number;
        /// <summary>Length of the call in seconds.</summary>
        public int duration;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CALL_COUNT_CHANGED
    {
        /// <summary>
        /// call_count goes with up to two line names.
        /// </summary>
        public int call_count;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string line1_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string line2_name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TITLE_BAR_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string operator_name;
        /// <summary>Signal strength, 0 to 100.</summary>
        public int signal_level;
        /// <summary>Battery charge, 0 to 100.</summary>
        public int battery_level;
        public int battery_charging;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string time;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MLINK_APP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string name;
        /// <summary>
        /// A buffer of 260 characters holds paths up to 259 characters long.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string path;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string device_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string manufacturer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string os_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string imei;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MD_SYSTEM_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string processor;
        /// <summary>
        /// All six sizes are in kilobytes; in the tests a storage card of 888 total and 777 free
        /// shows as "777 KB free of 888 KB".
        /// </summary>
        public uint memory_total_kb;
        public uint memory_free_kb;
        public uint storage_total_kb;
        public uint storage_free_kb;
        public uint storage_card_total_kb;
        public uint storage_card_free_kb;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct IMG_FOLDER
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string folder_name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct URLLINK
    {
        /// <summary>
        /// The longest buffer here, at 1024 characters, which is 2048 bytes on the wire.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string link;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string title;
    }

    /// <summary>
    /// A thumbnail the desktop made from an IMG_THUMBNAIL; not sent on the wire.
    /// </summary>
    public struct BMP_THUMBNAIL
    {
        /// <summary>
        /// Has no layout attribute and holds a managed Bitmap reference, so it cannot be
        /// marshalled. Copying the struct copies the reference, not the image, and every copy
        /// shares one disposable Bitmap.
        /// </summary>
        public string filename;
        public Bitmap thumbnail_bmp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PROCESS_INFORMATION
    {
        /// <summary>
        /// As with Win32 CreateProcess, the caller receives the process and thread handles here and
        /// must close them.
        /// </summary>
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct STARTUPINFO
    {
        /// <summary>
        /// Win32 requires cb to be set to the struct's byte size, for example
        /// Marshal.SizeOf(typeof(STARTUPINFO)), before the struct is passed in.
        /// </summary>
        public int cb;
        public IntPtr lpReserved;
        public IntPtr lpDesktop;
        public IntPtr lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        /// <summary>
        /// Win32 reads wShowWindow only when dwFlags includes STARTF_USESHOWWINDOW.
        /// </summary>
        public short wShowWindow;
        public short cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;
    }

    #endregion
}
