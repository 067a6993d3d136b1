// Stand-in for the phone's message store (its SMS folders) and its SMS radio.
// Each folder is a data file in \Windows\Data (README, "Phone stand-in: messages"): sms_inbox.txt,
// sms_sent.txt, sms_drafts.txt, sms_outbox.txt, sms_deleted.txt, one message a row:
// oid, from_name, from_phone, to_name, to_phone, date time (yyyy-MM-dd HH:mm, or HH:mm:ss), unread
// (0/1), text (a line break in the text is written \n). A sent SMS is appended to sms_sent.txt;
// typed "sms NUMBER NAME TEXT" (NAME with _ for spaces) appends to sms_inbox.txt as if it had
// arrived. The numbers of both keep only their digits and a leading +, as the network has them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalvoVik;

partial class Phone
{
    static readonly string[] SMS_DATE_FORMATS = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm" };

    /// <summary>The data file and the MAPI folder name of each folder.</summary>
    static readonly string[,] sms_folders = {
        { "sms_inbox.txt", "Inbox" }, { "sms_sent.txt", "Sent Items" }, { "sms_drafts.txt", "Drafts" },
        { "sms_outbox.txt", "Outbox" }, { "sms_deleted.txt", "Deleted Items" } };

    partial void RegisterMessages()
    {
        handlers[ClientHandler.MD_SMSVIEW_GET_INBOX_MSG] = delegate { SendStructs(ClientHandler.MD_SMSVIEW_INBOX_MSG, ReadSmsFolder(0)); };
        handlers[ClientHandler.MD_SMSVIEW_GET_SENT_MSG] = delegate { SendStructs(ClientHandler.MD_SMSVIEW_SENT_MSG, ReadSmsFolder(1)); };
        handlers[ClientHandler.MD_SMSVIEW_GET_DRAFTS_MSG] = delegate { SendStructs(ClientHandler.MD_SMSVIEW_DRAFTS_MSG, ReadSmsFolder(2)); };
        handlers[ClientHandler.MD_SMSVIEW_GET_OUTBOX_MSG] = delegate { SendStructs(ClientHandler.MD_SMSVIEW_OUTBOX_MSG, ReadSmsFolder(3)); };
        handlers[ClientHandler.MD_SMSVIEW_GET_DELETED_MSG] = delegate { SendStructs(ClientHandler.MD_SMSVIEW_DELETED_MSG, ReadSmsFolder(4)); };

        // The desktop's request to send an SMS: refused (0) without a number or text, else
        // stored in Sent Items, answered 1, and the stored message follows.
        handlers[ClientHandler.MD_SMS_SENDSMS] = data =>
        {
            MySms sms = FromBytes<MySms>(data);
            string number = SmsAddress(sms.phone_num ?? "");
            string text = sms.sms_message ?? "";
            if (number.Length == 0 || text.Trim().Length == 0)
            {
                Console.WriteLine("sms refused: no number or no text");
                Send(ClientHandler.MD_SMS_SENDSMS_REPLY, BitConverter.GetBytes(0));
                return;
            }
            MAPI_MSG msg = StoreSms(1, "", "", string.IsNullOrEmpty(sms.to_name) ? number : sms.to_name, number, text, 0);
            Console.WriteLine("sms sent to " + number + ": " + text);
            Send(ClientHandler.MD_SMS_SENDSMS_REPLY, BitConverter.GetBytes(1));
            SendStructs(ClientHandler.MD_SMSVIEW_UPDATE_SINGLE_MAPI_MSG, msg);
        };

        typed["sms"] = words =>
        {
            if (words.Length < 4)
            {
                Console.WriteLine("usage: sms NUMBER NAME TEXT  (NAME with _ for spaces)");
                return;
            }
            string name = words[2].Replace('_', ' ');
            string text = string.Join(" ", words, 3, words.Length - 3);
            MAPI_MSG msg = StoreSms(0, name, SmsAddress(words[1]), "", "", text, 1);
            NEW_SMS_ARRIVAL arrival = new NEW_SMS_ARRIVAL();
            arrival.from_name = name;
            arrival.from_phone = msg.from_phone;
            arrival.msgtext = text;
            SendStructs(ClientHandler.MD_NEW_SMS_ARRIVED, arrival);
            SendStructs(ClientHandler.MD_SMSVIEW_UPDATE_SINGLE_MAPI_MSG, msg);
            Console.WriteLine("sms from " + msg.from_phone + " arrived");
        };
    }

    /// <summary>
    /// The messages of folder i (an index into sms_folders) as its data file holds them.
    /// </summary>
    static MAPI_MSG[] ReadSmsFolder(int i)
    {
        List<MAPI_MSG> messages = new List<MAPI_MSG>();
        foreach (string[] row in ReadData(sms_folders[i, 0]))
        {
            if (row.Length < 8)
                continue;
            MAPI_MSG msg = new MAPI_MSG();
            msg.oid = int.Parse(row[0]);
            msg.from_name = row[1];
            msg.from_phone = row[2];
            msg.to_name = row[3];
            msg.to_phone = row[4];
            msg.folder_name = sms_folders[i, 1];
            SYSTEMTIME time = MainWin.ToSystemTime(DateTime.ParseExact(row[5], SMS_DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None));
            // A draft was never delivered: only its last edit time is set.
            if (msg.folder_name != "Drafts")
                msg.delivery_time = time;
            msg.last_edit_time = time;
            msg.unread = row[6] == "1" ? 1 : 0;
            msg.msgtext = string.Join("\t", row, 7, row.Length - 7).Replace("\\n", "\n");
            messages.Add(msg);
        }
        return messages.ToArray();
    }

    /// <summary>
    /// Appends a message dated now to folder i's data file, with the next free oid of all
    /// folders, and returns it as the desktop gets it.
    /// </summary>
    static MAPI_MSG StoreSms(int i, string from_name, string from_phone, string to_name, string to_phone, string text, int unread)
    {
        int oid = 0;
        for (int f = 0; f < sms_folders.GetLength(0); f++)
            foreach (MAPI_MSG m in ReadSmsFolder(f))
                oid = Math.Max(oid, m.oid);
        oid++;

        string path = Local(@"\Windows\Data\" + sms_folders[i, 0]);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string row = string.Join("\t", new string[] { oid.ToString(), from_name, from_phone, to_name, to_phone,
            DateTime.Now.ToString(SMS_DATE_FORMATS[0], CultureInfo.InvariantCulture), unread.ToString(),
            text.Replace("\r\n", "\n").Replace("\n", "\\n") });
        string old = File.Exists(path) ? File.ReadAllText(path) : "";
        File.AppendAllText(path, (old.Length > 0 && !old.EndsWith("\n") ? "\n" : "") + row + "\n");

        foreach (MAPI_MSG m in ReadSmsFolder(i))
            if (m.oid == oid)
                return m;
        throw new InvalidOperationException("the stored message was not read back");
    }

    /// <summary>
    /// A number as an SMS address: its digits and a leading +, e.g. "+46 70 123-4567" gives
    /// "+46701234567".
    /// </summary>
    static string SmsAddress(string number)
    {
        number = number.Trim();
        string digits = number.StartsWith("+") ? "+" : "";
        foreach (char c in number)
            if (char.IsDigit(c))
                digits += c;
        return digits;
    }
}
