// Stand-in for the phone's telephone and contacts (part of the phone stand-in, see Phone.cs).
// Contacts come from \Windows\Data\contacts.txt: name TAB mobile TAB home TAB work.
// The desktop dials (MD_CALL_NUMBER, a CALLER_ID with the number; refused with
// MD_CALL_NUMBER_REPLY 0 while a call is in progress) and answers, ignores, holds, mutes,
// ends calls and picks lines; the other party is played by typed commands:
//   call NUMBER [NAME]   someone calls the phone (NUMBER one word; without NAME the contacts
//                        name it); a second call while talking waits on line 2
//   answer               the number being dialled answers
//   hangup               the other party hangs up: the ringing call, the call being dialled,
//                        or else the current call
using System;
using System.Collections.Generic;
using TalvoVik;

partial class Phone
{
    class Call
    {
        public CALLER_ID id;
        public bool ringing, dialling, held;
        public DateTime start;
    }

    /// <summary>The calls the phone has; index 0 is line 1, index 1 line 2.</summary>
    readonly List<Call> calls = new List<Call>();
    /// <summary>The connected call the desktop's talking dialog shows.</summary>
    Call current;
    bool speaker, muted;

    partial void RegisterCalls()
    {
        handlers[ClientHandler.MD_PHONE_GET_CONTACT_LIST] = delegate
        {
            List<MyContactPhoneList> list = new List<MyContactPhoneList>();
            foreach (string[] row in ReadData("contacts.txt"))
            {
                MyContactPhoneList c = new MyContactPhoneList();
                c.name = Field(row, 0);
                c.mobile_phone = Field(row, 1);
                c.home_phone = Field(row, 2);
                c.work_phone = Field(row, 3);
                list.Add(c);
            }
            SendStructs(ClientHandler.MD_PHONE_CONTACT_LIST, list.ToArray());
            Console.WriteLine("sent " + list.Count + " contacts");
        };
        handlers[ClientHandler.MD_CALL_NUMBER] = data =>
        {
            string number = FromBytes<CALLER_ID>(data).number;
            if (calls.Count > 0 || number.Trim().Length == 0)
            {
                Console.WriteLine("not dialling " + number + ": " + (calls.Count > 0 ? "a call is in progress" : "no number"));
                Send(ClientHandler.MD_CALL_NUMBER_REPLY, BitConverter.GetBytes(0));
                return;
            }
            Call call = NewCall(number, null);
            call.dialling = true;
            Send(ClientHandler.MD_CALL_NUMBER_REPLY, BitConverter.GetBytes(1));
            SendStructs(ClientHandler.MD_PHONE_NEW_OUTGOING_CALL, call.id);
            Console.WriteLine("dialling " + Who(call) + " (type answer or hangup)");
        };
        handlers[ClientHandler.MD_PHONE_ANSWER_INCOMING_CALL] = delegate
        {
            Call call = Find(c => c.ringing);
            if (call == null)
                return;
            call.ringing = false;
            call.start = DateTime.Now;
            foreach (Call other in calls)
                other.held = other != call;
            current = call;
            Send(ClientHandler.MD_PHONE_INCOMING_CALL_ABORT, null);
            Console.WriteLine("answered " + Who(call));
            ShowCurrent();
        };
        handlers[ClientHandler.MD_PHONE_IGNORE_INCOMING_CALL] = delegate { EndRinging("ignored"); };
        handlers[ClientHandler.MD_PHONE_DROP_CALL] = delegate
        {
            if (Find(c => c.dialling) != null)
                EndDialling("cancelled");
            else if (current != null)
                EndTalking("ended by the desktop");
        };
        handlers[ClientHandler.MD_PHONE_PUT_ON_HOLD] = delegate
        {
            if (current == null)
                return;
            current.held = !current.held;
            Console.WriteLine(Who(current) + (current.held ? " on hold" : " resumed"));
            Send(ClientHandler.MD_PHONE_ONHOLD_ACTIVATED, BitConverter.GetBytes(current.held ? 1 : 0));
        };
        handlers[ClientHandler.MD_PHONE_ENABLE_SPEAKERPHONE] = delegate
        {
            speaker = !speaker;
            Console.WriteLine("speakerphone " + (speaker ? "on" : "off"));
            Send(ClientHandler.MD_PHONE_SPEAKERPHONE_ACTIVATED, BitConverter.GetBytes(speaker ? 1 : 0));
        };
        handlers[ClientHandler.MD_PHONE_MUTE_ACTIVE_CALL] = delegate
        {
            muted = !muted;
            Console.WriteLine("microphone " + (muted ? "muted" : "on"));
        };
        handlers[ClientHandler.MD_PHONE_LINE1_SELECTED] = delegate { SelectLine(0); };
        handlers[ClientHandler.MD_PHONE_LINE2_SELECTED] = delegate { SelectLine(1); };

        typed["call"] = words =>
        {
            if (words.Length < 2 || calls.Count >= 2 || Find(c => c.ringing || c.dialling) != null)
            {
                Console.WriteLine(words.Length < 2 ? "call NUMBER [NAME]" : "the line is busy");
                return;
            }
            Call call = NewCall(words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null);
            call.ringing = true;
            SendStructs(ClientHandler.MD_PHONE_NEW_INCOMING_CALL, call.id);
            Console.WriteLine(Who(call) + " is calling");
            if (calls.Count == 2)
                SendCount();
        };
        typed["answer"] = delegate
        {
            Call call = Find(c => c.dialling);
            if (call == null)
            {
                Console.WriteLine("nothing is being dialled");
                return;
            }
            call.dialling = false;
            call.start = DateTime.Now;
            current = call;
            Send(ClientHandler.MD_PHONE_OUTGOING_CALL_ABORT, null);
            Console.WriteLine(Who(call) + " answered");
            ShowCurrent();
        };
        typed["hangup"] = delegate
        {
            if (Find(c => c.ringing) != null)
                EndRinging("gave up");
            else if (Find(c => c.dialling) != null)
                EndDialling("did not answer");
            else if (current != null)
                EndTalking("hung up");
            else
                Console.WriteLine("no call");
        };
    }

    static string Field(string[] row, int i)
    {
        return i < row.Length ? row[i].Trim() : "";
    }

    /// <summary>
    /// Adds a call on the next line; without a name, the contacts give one.
    /// </summary>
    Call NewCall(string number, string name)
    {
        if (name == null)
        {
            name = "";
            foreach (string[] row in ReadData("contacts.txt"))
                for (int i = 1; i < row.Length; i++)
                    if (Field(row, i) == number)
                        name = Field(row, 0);
        }
        Call call = new Call();
        call.id.name = name;
        call.id.number = number;
        calls.Add(call);
        return call;
    }

    Call Find(Predicate<Call> match)
    {
        return calls.Find(match);
    }

    static string Who(Call call)
    {
        return call.id.name.Length > 0 ? call.id.name : call.id.number;
    }

    /// <summary>
    /// The desktop's talking dialog shows the current call, whether it is on hold and the
    /// speakerphone's state.
    /// </summary>
    void ShowCurrent()
    {
        SendStructs(ClientHandler.MD_PHONE_START_TALKING, current.id);
        Send(ClientHandler.MD_PHONE_ONHOLD_ACTIVATED, BitConverter.GetBytes(current.held ? 1 : 0));
        Send(ClientHandler.MD_PHONE_SPEAKERPHONE_ACTIVATED, BitConverter.GetBytes(speaker ? 1 : 0));
    }

    void SendCount()
    {
        CALL_COUNT_CHANGED info = new CALL_COUNT_CHANGED();
        info.call_count = calls.Count;
        info.line1_name = calls.Count > 0 ? Who(calls[0]) : "";
        info.line2_name = calls.Count > 1 ? Who(calls[1]) : "";
        SendStructs(ClientHandler.MD_PHONE_ACTIVECALL_COUNT_CHANGED, info);
        Console.WriteLine(calls.Count + " call(s) on the lines");
    }

    void EndRinging(string how)
    {
        Call call = Find(c => c.ringing);
        if (call == null)
            return;
        calls.Remove(call);
        Send(ClientHandler.MD_PHONE_INCOMING_CALL_ABORT, null);
        Console.WriteLine("call from " + Who(call) + " " + how);
        if (calls.Count > 0)
            SendCount();
    }

    void EndDialling(string how)
    {
        Call call = Find(c => c.dialling);
        calls.Remove(call);
        current = null;
        Send(ClientHandler.MD_PHONE_OUTGOING_CALL_ABORT, null);
        Console.WriteLine("call to " + Who(call) + " " + how);
    }

    /// <summary>
    /// Ends the current call (the microphone is on again); a call left on the other line
    /// becomes the current one.
    /// </summary>
    void EndTalking(string how)
    {
        STOP_TALKING_INFO info = new STOP_TALKING_INFO();
        info.name = current.id.name;
        info.number = current.id.number;
        info.duration = (int)(DateTime.Now - current.start).TotalSeconds;
        calls.Remove(current);
        SendStructs(ClientHandler.MD_PHONE_STOP_TALKING, info);
        Console.WriteLine("call with " + Who(current) + " " + how + " after " + info.duration + " s");
        muted = false;
        current = Find(c => !c.ringing);
        if (current != null)
            ShowCurrent();
        if (calls.Count > 0)
            SendCount();
        else
            speaker = false;
    }

    void SelectLine(int line)
    {
        if (line >= calls.Count || calls[line].ringing)
        {
            Console.WriteLine("no call to take on line " + (line + 1));
            return;
        }
        foreach (Call call in calls)
            call.held = call != calls[line];
        current = calls[line];
        Console.WriteLine("line " + (line + 1) + ": talking to " + Who(current));
        ShowCurrent();
    }
}
