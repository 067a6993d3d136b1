// Stand-in for the phone's calendar and task list (the phone's Pocket Outlook store).
// Appointments live in \Windows\Data\appointments.txt, tasks in \Windows\Data\tasks.txt
// (formats below). The desktop asks for the lists and for single items by OID; a new or
// changed item comes back as MD_AGENDA_NEWAPPOINTMENT / MD_AGENDA_NEWTASK (OID 0 for a new
// one, which gets the next free OID), is stored in the file, and the updated list goes back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalvoVik;

partial class Phone
{
    const string TimeFormat = "yyyy-MM-dd HH:mm";
    const string DateFormat = "yyyy-MM-dd";

    partial void RegisterAgenda()
    {
        handlers[ClientHandler.MD_AGENDA_GET_APPOINTMENTS] = delegate { SendAppointments(); };
        handlers[ClientHandler.MD_AGENDA_GET_TASKS] = delegate { SendTasks(); };
        handlers[ClientHandler.MD_AGENDA_GET_APPOINTMENT_BY_OID] = data =>
        {
            int oid = BitConverter.ToInt32(data, 0);
            foreach (MyAppointment a in ReadAppointments())
                if (a.OID == oid)
                {
                    SendStructs(ClientHandler.MD_AGENDA_SINGLE_APPOINTMENT, a);
                    return;
                }
            Console.WriteLine("no appointment with OID " + oid);
        };
        handlers[ClientHandler.MD_AGENDA_GET_TASK_BY_OID] = data =>
        {
            int oid = BitConverter.ToInt32(data, 0);
            foreach (MyTask t in ReadTasks())
                if (t.OID == oid)
                {
                    SendStructs(ClientHandler.MD_AGENDA_SINGLE_TASK, t);
                    return;
                }
            Console.WriteLine("no task with OID " + oid);
        };
        handlers[ClientHandler.MD_AGENDA_NEWAPPOINTMENT] = data =>
        {
            List<MyAppointment> list = ReadAppointments();
            MyAppointment a = FromBytes<MyAppointment>(data);
            Store(list, a, a.OID, x => x.OID, (x, oid) => { x.OID = oid; return x; });
            List<string> lines = new List<string>();
            lines.Add("# OID\tstart (" + TimeFormat + ")\tend\tsubject\tlocation");
            foreach (MyAppointment x in list)
                lines.Add(x.OID + "\t" + MainWin.ToDateTime(x.start_time).ToString(TimeFormat) + "\t" + MainWin.ToDateTime(x.end_time).ToString(TimeFormat)
                    + "\t" + Clean(x.subject) + "\t" + Clean(x.location));
            WriteData("appointments.txt", lines);
            Console.WriteLine((a.OID == 0 ? "new" : "changed") + " appointment: " + a.subject);
            SendAppointments();
        };
        handlers[ClientHandler.MD_AGENDA_NEWTASK] = data =>
        {
            List<MyTask> list = ReadTasks();
            MyTask t = FromBytes<MyTask>(data);
            Store(list, t, t.OID, x => x.OID, (x, oid) => { x.OID = oid; return x; });
            List<string> lines = new List<string>();
            lines.Add("# OID\tdone (1 completed, 0 not)\tdue (" + DateFormat + ", or -)\tsubject");
            foreach (MyTask x in list)
                lines.Add(x.OID + "\t" + x.status + "\t" + (x.duecheked == 1 ? MainWin.ToDateTime(x.duedate).ToString(DateFormat) : "-")
                    + "\t" + Clean(x.subject));
            WriteData("tasks.txt", lines);
            Console.WriteLine((t.OID == 0 ? "new" : "changed") + " task: " + t.subject);
            SendTasks();
        };
    }

    /// <summary>
    /// Replaces the item with the same OID, or appends it with the next free OID when its
    /// OID is 0 or unknown.
    /// </summary>
    static void Store<T>(List<T> list, T item, int oid, Func<T, int> get_oid, Func<T, int, T> set_oid)
    {
        int max = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (oid != 0 && get_oid(list[i]) == oid)
            {
                list[i] = item;
                return;
            }
            max = Math.Max(max, get_oid(list[i]));
        }
        list.Add(set_oid(item, max + 1));
    }

    /// <summary>
    /// The appointments by start time; the first one starting after now is the next one.
    /// </summary>
    void SendAppointments()
    {
        List<MyAppointment> list = ReadAppointments();
        list.Sort((a, b) => MainWin.ToDateTime(a.start_time).CompareTo(MainWin.ToDateTime(b.start_time)));
        for (int i = 0; i < list.Count; i++)
        {
            if (MainWin.ToDateTime(list[i].start_time) > DateTime.Now)
            {
                MyAppointment next = list[i];
                next.IsNext = 1;
                list[i] = next;
                break;
            }
        }
        SendStructs(ClientHandler.MD_AGENDA_APPOINTMENTS, list.ToArray());
    }

    void SendTasks()
    {
        SendStructs(ClientHandler.MD_AGENDA_TASKS, ReadTasks().ToArray());
    }

    /// <summary>
    /// appointments.txt: OID, start, end (yyyy-MM-dd HH:mm), subject, location.
    /// </summary>
    static List<MyAppointment> ReadAppointments()
    {
        List<MyAppointment> list = new List<MyAppointment>();
        foreach (string[] row in ReadData("appointments.txt"))
        {
            MyAppointment a = new MyAppointment();
            a.OID = int.Parse(row[0]);
            a.start_time = MainWin.ToSystemTime(DateTime.ParseExact(row[1], TimeFormat, CultureInfo.InvariantCulture));
            a.end_time = MainWin.ToSystemTime(DateTime.ParseExact(row[2], TimeFormat, CultureInfo.InvariantCulture));
            a.subject = row.Length > 3 ? row[3] : "";
            a.location = row.Length > 4 ? row[4] : "";
            list.Add(a);
        }
        return list;
    }

    /// <summary>
    /// tasks.txt: OID, done (1 or 0), due date (yyyy-MM-dd, or - for none), subject.
    /// </summary>
    static List<MyTask> ReadTasks()
    {
        List<MyTask> list = new List<MyTask>();
        foreach (string[] row in ReadData("tasks.txt"))
        {
            MyTask t = new MyTask();
            t.OID = int.Parse(row[0]);
            t.status = row[1] == "1" ? 1 : 0;
            if (row[2] != "-")
            {
                t.duecheked = 1;
                t.duedate = MainWin.ToSystemTime(DateTime.ParseExact(row[2], DateFormat, CultureInfo.InvariantCulture));
            }
            t.subject = row.Length > 3 ? row[3] : "";
            list.Add(t);
        }
        return list;
    }

    static void WriteData(string name, List<string> lines)
    {
        string path = Local(@"\Windows\Data\" + name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, lines.ToArray());
    }

    /// <summary>
    /// A text field as one column of a data file.
    /// </summary>
    static string Clean(string s)
    {
        return (s ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
    }
}
