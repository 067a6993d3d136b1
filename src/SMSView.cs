/*
 * Shows the phone's SMS folders in a list and, for the Inbox, a threaded conversation view with a
 * reply box. The five folder lists are public and are not filled here; CreateThreadedSms groups
 * Inbox and Sent Items messages into threads in threaded_sms_dict, then re-renders whichever
 * folder the combo box shows. FolderCombo_SelectedIndexChanged fills the ListView either with one
 * row per message (AddMessagesToList) or with one row per Inbox thread tagged with its key
 * (AddAndSortInboxMessages). Selecting a row runs SMSListView_SelectedIndexChanged, which draws
 * the chat box and records the phone number and name that the send, Enter-key and call handlers
 * pass to the parent MainWin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Runtime.InteropServices;   //for scroll-to-bottom
using System.Globalization; /* for parsing date text */

namespace TalvoVik
{
    public partial class SMSView : UserControl
    {
        //we need the following for scrolling to the bottom of a richtextbox's text
        const int WM_VSCROLL = 0x0115;
        const int SB_BOTTOM = 7;
        /// <summary>
        /// Win32 SendMessage, called with chatBox.Handle, WM_VSCROLL and SB_BOTTOM to scroll the
        /// chat box to its last line after its text is replaced.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr window, int message,
            int wparam, int lparam);

        //for grouping a conversation thread
        public List<MAPI_MSG> InboxMsgList = new List<MAPI_MSG>();
        public List<MAPI_MSG> SentMsgList = new List<MAPI_MSG>();
        public List<MAPI_MSG> DeletedMsgList = new List<MAPI_MSG>();
        public List<MAPI_MSG> OutboxMsgList = new List<MAPI_MSG>();
        public List<MAPI_MSG> DraftsMsgList = new List<MAPI_MSG>();

        //for holding the threaded msgs- the string is the phone_num, the list
        //of MAPI_MSG are all the sms msgs from the inbox and sent folder sorted
        //by time from earliest to latest
        public Dictionary<string, List<MAPI_MSG>> threaded_sms_dict =
        new Dictionary<string, List<MAPI_MSG>>();

        /// <summary>
        /// When false, the Inbox chat box shows only the last ten messages of a thread. Set by the
        /// menu item's CheckedChanged handler and by chkBox_CheckedChanged.
        /// </summary>
        public bool b_ShowAllChat; //this will be toggle by check box

        /// <summary>
        /// Set only by the Inbox branch of SMSListView_SelectedIndexChanged. btnReply_Click,
        /// inputBox_KeyDown and btnCall_Click read these two fields for the thread that was last
        /// selected.
        /// </summary>
        public string selected_item_phonenum;
        public string selected_item_name;

        /// <summary>
        /// The one font every coloring range of the chat box uses.
        /// </summary>
        Font chat_font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point);
        
        public SMSView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the check state into b_ShowAllChat. The chat is redrawn only when a row is
        /// selected, because the text depends on the selected thread.
        /// </summary>
        private void chkBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox temp = sender as CheckBox;
            if (temp.Checked)
            {
                b_ShowAllChat = true;
            }
            else
            {
                b_ShowAllChat = false;
            }
            if (SMSListView.SelectedItems.Count > 0)
            {
                SMSListView_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Rebuilds every thread from the current InboxMsgList and SentMsgList. Call it after those
        /// lists change, because FolderCombo_SelectedIndexChanged and the chat view read
        /// threaded_sms_dict and never look at the raw lists for the Inbox.
        /// </summary>
        public void CreateThreadedSms()
        {
            threaded_sms_dict.Clear();
            string phone;

            // Key example: for "Name <0123456789>" the trailing '>' is dropped and the seven
            // characters before it, "3456789", become the key. A bare "0123456789" gives the same
            // "3456789", so both forms join one thread. Numbers of seven characters or fewer are
            // used whole.
            foreach (MAPI_MSG msg in InboxMsgList)
            {
                if (msg.from_phone.EndsWith(">"))
                {
                    phone = msg.from_phone.Remove(msg.from_phone.Length - 1);
                    phone = phone.Substring(msg.from_phone.Length - 8, 7);
                }
                else if(msg.from_phone.Length > 7)
                {
                    phone = msg.from_phone.Substring(msg.from_phone.Length - 7, 7);
                }
                else
                {
                    phone = msg.from_phone;
                }

                // The first message from a key creates that thread's list. Later messages with the
                // same key are appended to it.
                if (threaded_sms_dict.ContainsKey(phone))
                {
                    threaded_sms_dict[phone].Add(msg);
                }
                else
                {
                    List<MAPI_MSG> temp_list = new List<MAPI_MSG>();
                    temp_list.Add(msg);
                    threaded_sms_dict.Add(phone, temp_list);
                }
            }
            // Recipients are keyed the same way as senders. A sent message joins a thread only if
            // that key already came from the Inbox, so messages to numbers that never wrote in are
            // left out of the threads.
            foreach (MAPI_MSG temp in SentMsgList)
            {
                if (temp.to_phone.EndsWith(">"))
                {
                    phone = temp.to_phone.Remove(temp.to_phone.Length - 1);
                    phone = phone.Substring(temp.to_phone.Length - 8, 7);
                }
                else if (temp.to_phone.Length > 7)
                {
                    phone = temp.to_phone.Substring(temp.to_phone.Length - 7, 7);
                }
                else
                {
                    phone = temp.to_phone;
                }

                if (threaded_sms_dict.ContainsKey(phone) &&
                    threaded_sms_dict[phone].Count > 0)
                {
                    threaded_sms_dict[phone].Add(temp);
                }
            }

            foreach (KeyValuePair<string, List<MAPI_MSG>> kvp in threaded_sms_dict)
            {
                // Sorting each thread oldest first makes its last element the newest message.
                // AddAndSortInboxMessages and CompareThreadedMsgList read the last element as the
                // thread's timestamp.
                kvp.Value.Sort(CompareThreadedSmsDate);
            }

            //make sure that the drop down list has something selected
            if (FolderCombo.SelectedItem != null)
            {
                //select the first item in list
                FolderCombo_SelectedIndexChanged(null, null);
                // Once the list has been refilled for the current folder, the top row, the newest
                // one, is selected.
                if (SMSListView.Items.Count > 0)
                {
                    SMSListView.Items[0].Selected = true;
                }
            }
            // Redraws the chat box for the current selection, or clears it and disables the reply
            // controls if no row is selected.
            SMSListView_SelectedIndexChanged(null, null);

        }

        //comparator for sorting by delivery time, earliest first
        private static int CompareThreadedSmsDate(MAPI_MSG x, MAPI_MSG y)
        {
            // Each delivery_time field is written into "d/M/yyyy H:m:s" text and parsed with
            // ParseExact under the invariant culture, so the comparison is to the second. If any
            // field can't form a real date, such as month 0, ParseExact throws a FormatException.
            string x_date = x.delivery_time.Day + "/" + x.delivery_time.Month +
                "/" + x.delivery_time.Year + " " + x.delivery_time.Hour + 
                ":" + x.delivery_time.Minute + ":" + x.delivery_time.Second;
            string y_date = y.delivery_time.Day + "/" + y.delivery_time.Month +
                "/" + y.delivery_time.Year + " " + y.delivery_time.Hour +
                ":" + y.delivery_time.Minute + ":" + y.delivery_time.Second;

            DateTime x_parsed_date = DateTime.ParseExact(x_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);
            DateTime y_parsed_date = DateTime.ParseExact(y_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);

            return DateTime.Compare(x_parsed_date, y_parsed_date);
        }

        //comparator for sorting by delivery time, latest first
        private static int CompareThreadedSmsDateDescending(MAPI_MSG x, MAPI_MSG y)
        {
            // Built the same way as CompareThreadedSmsDate, but the result is negated so that
            // List.Sort puts the newest message first.
            string x_date = x.delivery_time.Day + "/" + x.delivery_time.Month +
                "/" + x.delivery_time.Year + " " + x.delivery_time.Hour +
                ":" + x.delivery_time.Minute + ":" + x.delivery_time.Second;
            string y_date = y.delivery_time.Day + "/" + y.delivery_time.Month +
                "/" + y.delivery_time.Year + " " + y.delivery_time.Hour +
                ":" + y.delivery_time.Minute + ":" + y.delivery_time.Second;

            DateTime x_parsed_date = DateTime.ParseExact(x_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);
            DateTime y_parsed_date = DateTime.ParseExact(y_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);

            return -DateTime.Compare(x_parsed_date, y_parsed_date);
        }

        /****************
         * Comparator for sorting the sms list by LAST EDIT TIME (lastmod— for
         * outlook), needed for the drafts folder sorting since the delivery
         * time would be zeroed
        ****************/
        private static int CompareThreadedSmsLastEditDateDescending(MAPI_MSG x, MAPI_MSG y)
        {
            // Uses last_edit_time in place of delivery_time, parsed to the second and negated so
            // the most recently edited draft comes first.
            string x_date = x.last_edit_time.Day + "/" + x.last_edit_time.Month +
                "/" + x.last_edit_time.Year + " " + x.last_edit_time.Hour +
                ":" + x.last_edit_time.Minute + ":" + x.last_edit_time.Second;
            string y_date = y.last_edit_time.Day + "/" + y.last_edit_time.Month +
                "/" + y.last_edit_time.Year + " " + y.last_edit_time.Hour +
                ":" + y.last_edit_time.Minute + ":" + y.last_edit_time.Second;

            DateTime x_parsed_date = DateTime.ParseExact(x_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);
            DateTime y_parsed_date = DateTime.ParseExact(y_date, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture);

            return -DateTime.Compare(x_parsed_date, y_parsed_date);
        }

        /// <summary>
        /// Adds one ListView row per message in msg_list, using the folder currently shown in
        /// FolderCombo to choose both the sort order and the name column.
        /// </summary>
        public void AddMessagesToList(List<MAPI_MSG> msg_list)
        {
            //sort the list by edit time for the drafts folder, or else sort by
            //delivery time for everything else
            if (FolderCombo.Text == "Drafts")
            {
                // The sort works on the caller's list in place, so DraftsMsgList or the other
                // folder list keeps this newest-first order after the call.
                msg_list.Sort(CompareThreadedSmsLastEditDateDescending);
            }
            else
            {
                msg_list.Sort(CompareThreadedSmsDateDescending);
            }

            foreach (MAPI_MSG temp in msg_list)
            {
                MAPI_MSG msg = temp;

                // Also label dates that are from LAST WEEK / YESTERDAY and whatnot
                string final_datetime = "";

                string foldername_date = "";
                // When any date part of delivery_time is zero, as it can be for a message that was
                // never delivered, the row shows the last edit time instead. Only whole minutes
                // are kept for display.
                if (msg.delivery_time.Year == 0 || msg.delivery_time.Month == 0 || msg.delivery_time.Day == 0)
                {
                    foldername_date =
                        msg.last_edit_time.Day + "/" +
                        msg.last_edit_time.Month + "/" +
                        msg.last_edit_time.Year + " " +
                        msg.last_edit_time.Hour + ":" +
                        msg.last_edit_time.Minute;
                }
                else
                {
                    foldername_date =
                        msg.delivery_time.Day + "/" +
                        msg.delivery_time.Month + "/" +
                        msg.delivery_time.Year + " " +
                        msg.delivery_time.Hour + ":" +
                        msg.delivery_time.Minute;
                }
                //parse the date thing
                DateTime foldername_dt = DateTime.ParseExact(foldername_date, "d/M/yyyy H:m", CultureInfo.InvariantCulture);

                // dt is today's date at midnight. Day offsets from it pick the label.
                DateTime now = System.DateTime.Now;
                DateTime dt = now.Date;
                dt.AddDays(-(int)dt.DayOfWeek);
                dt.AddDays(-dt.Day);


                // Label rules: a message from today shows its time, such as "3:05 PM", and one
                // from one day back shows "Yesterday". Messages two to six days back show the
                // weekday name, so on a Friday a Wednesday message shows "Wednesday". Anything
                // older shows the short date in the current culture.
                if (dt == foldername_dt.Date)
                {
                    final_datetime = foldername_dt.ToString("h:mm tt");
                }
                else if (dt.AddDays(-1) == foldername_dt.Date)
                {
                    final_datetime = "Yesterday";
                }
                else if (dt.AddDays(-2) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-2).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-3) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-3).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-4) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-4).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-5) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-5).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-6) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-6).DayOfWeek.ToString();
                }
                else
                {
                    final_datetime = foldername_dt.ToShortDateString();
                }

                // Sent Items and Outbox list the recipient's name. Every other folder lists the
                // sender's name.
                if (FolderCombo.Text == "Sent Items" || FolderCombo.Text == "Outbox")
                {
                    // In Sent Items and Outbox the row shows the recipient, matching the "To"
                    // header that FolderCombo_SelectedIndexChanged sets for those folders.
                    SMSListView.Items.Add(new ListViewItem(new string[] {msg.to_name,
                        msg.msgtext, final_datetime}));
                }
                else
                {
                    SMSListView.Items.Add(new ListViewItem(new string[] {msg.from_name,
                        msg.msgtext, final_datetime}));
                }
            }
        }

        /****************
         * for sorting purposes
         ****************/
        public string GetChatInboxPhone(List<MAPI_MSG> chat_list)
        {
            // Returns the sender number, stripped of its angle brackets, from the first Inbox
            // message in the thread. If no message is from the Inbox, it returns the sender of the
            // first element, so an empty list throws from the indexer.
            foreach (MAPI_MSG msg in chat_list)
            {
                if (msg.folder_name == "Inbox")
                {
                    return StripPhoneChars(msg.from_phone);
                }
            }
            return StripPhoneChars(chat_list[0].from_phone); 
        }

        /****************
         * for sorting purposes
         ****************/
        public string GetChatInboxName(List<MAPI_MSG> chat_list)
        {
            // Same search as GetChatInboxPhone but returns from_name without changes. This is the
            // name shown in the thread's row and used as the reply recipient.
            foreach (MAPI_MSG msg in chat_list)
            {
                if (msg.folder_name == "Inbox")
                {
                    return msg.from_name;
                }
            }
            return chat_list[0].from_name; 
        }

        /// <summary>
        /// Returns the text between the last '&lt;' and the last '&gt;'. For example, "Name
        /// &lt;0123456789&gt;" gives "0123456789". Input with no '&lt;' is returned unchanged.
        /// </summary>
        public string StripPhoneChars(string input)
        {
            // Split string delimited by matching first half
            int indexOf1 = input.LastIndexOf('<');
            int indexOf2 = input.LastIndexOf('>');
            if (indexOf1 == -1) //if the chars dont exist
            {
                return input;
            }
            string output = input.Substring(indexOf1 + 1, (indexOf2 - indexOf1) - 1);
            return output;
        }

        //Desc: this method will take in a dictionary<str, List<MAPI_MSG>
        //      of threaded msgs in the inbox, then process it to create a
        //      list of InboxListItem that it will sort and then add to the
        //      ListView
        struct InboxListItem
        {
            /// <summary>
            /// Pairs a thread key from threaded_sms_dict with that thread's messages so the threads
            /// can be sorted as a list, since the dictionary has no order.
            /// </summary>
            public string key;
            public List<MAPI_MSG> message_list;
            public InboxListItem(string _key, List<MAPI_MSG> _message_list)
            {
                key = _key;
                message_list = _message_list;
            }
        }
        /// <summary>
        /// Adds one ListView row per thread, newest thread first. Each row shows the contact name,
        /// the newest message text and a relative time label.
        /// </summary>
        public void AddAndSortInboxMessages(Dictionary<string, List<MAPI_MSG>> inbox_msg)
        {
            List<InboxListItem> final_messages = new List<InboxListItem>();
            foreach (KeyValuePair<string, List<MAPI_MSG>> kvp in inbox_msg)
            { 
                InboxListItem temp = new InboxListItem(kvp.Key, kvp.Value);
                final_messages.Add(temp);
            }//end of foreach

            // Orders the threads by their newest message, latest first. See
            // CompareThreadedMsgList.
            final_messages.Sort(CompareThreadedMsgList);
            
            foreach (InboxListItem item in final_messages)
            {
                // The last element is the newest message only because CreateThreadedSms sorted
                // each thread oldest first.
                int index = item.message_list.Count - 1; //refer to the last sms sent to get timestamp
                MAPI_MSG msg = item.message_list[index];
                //LISTVIEW
                string smsnames = GetChatInboxName(item.message_list);

                // Also label dates that are from LAST WEEK / YESTERDAY and whatnot
                string final_datetime = "";

                // Only delivery_time is used here, to the minute. Threads have no fallback to
                // last_edit_time as AddMessagesToList has.
                string foldername_date =
                msg.delivery_time.Day + "/" +
                msg.delivery_time.Month + "/" +
                msg.delivery_time.Year + " " +
                msg.delivery_time.Hour + ":" +
                msg.delivery_time.Minute;

                //parse the date thing
                DateTime foldername_dt = DateTime.ParseExact(foldername_date, "d/M/yyyy H:m", CultureInfo.InvariantCulture);

                DateTime now = System.DateTime.Now;
                DateTime dt = now.Date;
                dt.AddDays(-(int)dt.DayOfWeek);
                dt.AddDays(-dt.Day);


                if (dt == foldername_dt.Date)
                {
                    final_datetime = foldername_dt.ToString("h:mm tt");
                }
                else if (dt.AddDays(-1) == foldername_dt.Date)
                {
                    final_datetime = "Yesterday";
                }
                else if (dt.AddDays(-2) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-2).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-3) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-3).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-4) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-4).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-5) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-5).DayOfWeek.ToString();
                }
                else if (dt.AddDays(-6) == foldername_dt.Date)
                {
                    final_datetime = dt.AddDays(-6).DayOfWeek.ToString();
                }
                else
                {
                    final_datetime = foldername_dt.ToShortDateString();
                }

                ListViewItem smsitem = SMSListView.Items.Add
                                        (new ListViewItem(new string[] 
                                                                {smsnames,
                                                                msg.msgtext,
                                                                final_datetime}));
                // The Tag holds the dictionary key, which SMSListView_SelectedIndexChanged uses to
                // find this row's thread again.
                smsitem.Tag = item.key;

                // A thread is shown in bold if any one of its messages is unread.
                if (IsUnread(item.message_list))
                {
                    smsitem.Font = new Font(smsitem.Font, FontStyle.Bold);
                }
            } //end of adding items to listview
        }//end of AddAndSortInboxMessages

        /****************
         * desc: helper method to see if the msg_list cotains any msgs that are unread
         ****************/
        private bool IsUnread(List<MAPI_MSG> msg_list)
        {
            foreach (MAPI_MSG msg in msg_list)
            {
                // Only the value 1 counts as unread. Any other value is treated as read.
                if (msg.unread == 1)
                {
                    return true;
                }
            }
            return false;
        }


        //Desc: this is a helper method to sort the InboxListItem list
        //      by the date time of the sms sent from latest to oldest
        private static int CompareThreadedMsgList(InboxListItem item_x, InboxListItem item_y)
        {
            // Compares the last, newest message of each thread, to the minute. Two threads whose
            // newest messages fall in the same minute return 0, and List.Sort is not stable, so
            // their order is not fixed.
            int x_index = item_x.message_list.Count - 1;
            int y_index = item_y.message_list.Count - 1;

            string x_date = item_x.message_list[x_index].delivery_time.Day + "/" +
                item_x.message_list[x_index].delivery_time.Month + "/" +
                item_x.message_list[x_index].delivery_time.Year + " " +
                item_x.message_list[x_index].delivery_time.Hour + ":" +
                item_x.message_list[x_index].delivery_time.Minute;
            string y_date = item_y.message_list[y_index].delivery_time.Day + "/" +
                item_y.message_list[y_index].delivery_time.Month + "/" +
                item_y.message_list[y_index].delivery_time.Year + " " +
                item_y.message_list[y_index].delivery_time.Hour + ":" +
                item_y.message_list[y_index].delivery_time.Minute;


            DateTime dt_x = DateTime.ParseExact(x_date, "d/M/yyyy H:m", CultureInfo.InvariantCulture);
            DateTime dt_y = DateTime.ParseExact(y_date, "d/M/yyyy H:m", CultureInfo.InvariantCulture);

            int result = DateTime.Compare(dt_x, dt_y);

            //0 in this case would mean dates are equal
            result = -result; //switch result so the list is sorted from latest to oldest

            return result;
        }//end of CompareThreadedMsgList

        //this will color a richtextbox from the last n char on specific text_font and text_color
        private void ColorString(int num_of_last_n_char_to_color, Font text_font, 
            Color text_color, RichTextBox control)
        {
            // Applies the font and color to the last n characters of the control's text. An empty
            // control is left alone.
            if (control.Text.Length > 0)
            {
                control.SelectionStart = control.Text.Length - num_of_last_n_char_to_color;
                control.SelectionLength = num_of_last_n_char_to_color;
                control.SelectionFont = text_font;
                control.SelectionColor = text_color;
            }
        }

        /// <summary>
        /// Records a range to color later, so that chat text can be built as one string, assigned
        /// once, and then colored.
        /// </summary>
        public struct ColorPosition
        {
            public int selection_start_index;
            public int selection_length;
            public Font font;
            public Color sel_color;
            public ColorPosition(int num_of_last_n_char_to_color, Font text_font, 
                Color text_color, string f_text)
            {
                // The start is the length of the text built so far minus the piece just appended.
                // For example, after "Me" and then " (Yesterday at 3:05 PM):" the text is 26
                // characters long, so that 24-character piece starts at 2.
                selection_start_index = f_text.Length - num_of_last_n_char_to_color;
                selection_length = num_of_last_n_char_to_color;
                font = text_font;
                sel_color = text_color;
            }
        }

        //this will color a richtextbox range given by color_pos
        private void ColorString(ColorPosition color_pos, RichTextBox control)
        {
            // Unlike the other overload, this one uses the stored start and length instead of
            // counting back from the end of the text.
            if (control.Text.Length > 0)
            {
                control.SelectionStart = color_pos.selection_start_index;
                control.SelectionLength = color_pos.selection_length;
                control.SelectionFont = color_pos.font;
                control.SelectionColor = color_pos.sel_color;
            }
        }

        /// <summary>
        /// Draws the chat box for the selected row. For the Inbox it shows the selected thread with
        /// a header and indented text for each message; for other folders it shows the plain
        /// message text.
        /// </summary>
        private void SMSListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SMSListView.SelectedItems.Count == 0)
            {
                chatBox.Clear();
                btnReply.Enabled = false;
                btnCall.Enabled = false;
                inputBox.Enabled = false;
                return;
            }

            btnReply.Enabled = true;
            btnCall.Enabled = true;
            inputBox.Enabled = true;

            ListViewItem temp_item;
            List<MAPI_MSG> chat_list;
            List<ColorPosition> chat_coloring = new List<ColorPosition>();
            // A row can exist only after FolderCombo_SelectedIndexChanged has run for a selected
            // folder, so SelectedItem is not null here.
            switch (FolderCombo.SelectedItem.ToString())
            {
                case "Inbox":
                    temp_item = SMSListView.SelectedItems[0];
                    // The row's Tag is a thread key set in AddAndSortInboxMessages. The list and
                    // threaded_sms_dict must come from the same CreateThreadedSms pass for this
                    // lookup to find it.
                    chat_list = threaded_sms_dict[(string)(temp_item.Tag)];
                    selected_item_phonenum = GetChatInboxPhone(chat_list);
                    selected_item_name = GetChatInboxName(chat_list);

                    chatBox.Clear();

                    string chatboxText = string.Empty;

                    // With the window limited, a 25-message thread is drawn from index 15, so only
                    // the last ten messages appear. Threads of fewer than ten messages are drawn
                    // whole.
                    int loop_from = 0;
                    if (b_ShowAllChat)
                    {
                        loop_from = 0;
                    }
                    else
                    {
                        loop_from = chat_list.Count - 10;
                        if (chat_list.Count < 10)
                        {
                            loop_from = 0;
                        }
                    }
                    for (int i = loop_from; i < chat_list.Count; i++)
                    {
                        MAPI_MSG msg = chat_list[i];
                        string smsnames = "";
                        // Sent messages are shown as "Me". Inbox messages show the sender's name.
                        // A message from any other folder gets an empty name.
                        if (msg.folder_name == "Sent Items")
                        {
                            smsnames = "Me";
                        }
                        else if (msg.folder_name == "Inbox")
                        {
                            smsnames = msg.from_name;
                        }

                        chatboxText += smsnames;
                        if (smsnames == "Me")
                        {
                            // Both branches record the same gray for the name.
                            chat_coloring.Add(new ColorPosition(smsnames.Length, chat_font, Color.FromArgb(84, 84, 84), chatboxText));
                        }
                        else
                        {
                            chat_coloring.Add(new ColorPosition(smsnames.Length, chat_font, Color.FromArgb(84, 84, 84), chatboxText));
                        }
                        
                        string foldername_date =
                    msg.delivery_time.Day + "/" +
                    msg.delivery_time.Month + "/" +
                    msg.delivery_time.Year + " " +
                    msg.delivery_time.Hour + ":" +
                    msg.delivery_time.Minute;

                        //parse the date thing
                        DateTime foldername_dt = DateTime.ParseExact(foldername_date, "d/M/yyyy H:m", CultureInfo.InvariantCulture);


                        DateTime now = System.DateTime.Now;
                        DateTime dt = now.Date;
                        dt.AddDays(-(int)dt.DayOfWeek);
                        dt.AddDays(-dt.Day);

                        string final_datetime = string.Empty;
                        // Same day-offset labels as in the list, except that every older label
                        // also adds " at " and the time, so each chat line shows its exact time.
                        if (dt == foldername_dt.Date)
                        {
                            final_datetime = foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-1) == foldername_dt.Date)
                        {
                            final_datetime = "Yesterday at " + foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-2) == foldername_dt.Date)
                        {
                            final_datetime = dt.AddDays(-2).DayOfWeek.ToString() + " at " + foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-3) == foldername_dt.Date)
                        {
                            final_datetime = dt.AddDays(-3).DayOfWeek.ToString() + " at " + foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-4) == foldername_dt.Date)
                        {
                            final_datetime = dt.AddDays(-4).DayOfWeek.ToString() + " at " + foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-5) == foldername_dt.Date)
                        {
                            final_datetime = dt.AddDays(-5).DayOfWeek.ToString() + " at " + foldername_dt.ToString("h:mm tt");
                        }
                        else if (dt.AddDays(-6) == foldername_dt.Date)
                        {
                            final_datetime = dt.AddDays(-6).DayOfWeek.ToString() + " at " + foldername_dt.ToString("h:mm tt");
                        }
                        else
                        {
                            final_datetime = foldername_dt.ToShortDateString() + " at " + foldername_dt.ToString("h:mm tt");
                        }

                        // Headers look like "Me (Yesterday at 3:05 PM):" for your own messages and
                        // "Name says (Yesterday at 3:05 PM):" for the other person's.
                        string says = string.Empty;
                        // ( 16/01/2010 12:02 pm ) says SMS: 

                        if (smsnames == "Me")
                        {
                            says = " (" + final_datetime + "):";
                        }
                        else
                        {
                            says = " says (" + final_datetime + "):";
                        }

                        chatboxText += says;
                        // Each message adds three ranges: name, header and body.
                        chat_coloring.Add(new ColorPosition(says.Length, chat_font, Color.FromArgb(84, 84, 84), chatboxText));
                        chatboxText += "\n";

                        // Carriage returns are removed so that the line breaks in this string
                        // match the text the box holds, keeping the recorded offsets aligned with
                        // the box's characters. The body is indented by three spaces.
                        string _chat = "   " + msg.msgtext.Replace("\r","") + "\n";

                        chatboxText += _chat;
                        if (smsnames == "Me")
                        {
                            chat_coloring.Add(new ColorPosition(_chat.Length, chat_font, Color.Black, chatboxText));
                        }
                        else
                        {
                            chat_coloring.Add(new ColorPosition(_chat.Length, chat_font, Color.Black, chatboxText));
                        }
                        
                    }
                    // The text is assigned and scrolled to the bottom before any coloring, because
                    // ColorPosition offsets refer to this final string.
                    chatBox.Text = chatboxText;
                    SendMessage(chatBox.Handle, WM_VSCROLL, SB_BOTTOM, 0);


                    // Colors from the newest range backwards and stops after 31 ranges
                    // (max_coloring from 0 to 30). At three ranges per message, that covers about
                    // the last ten messages, which is the default window.
                    int count = chat_coloring.Count - 1;
                    int max_coloring = 0;

                    while (count >= 0)
                    {
                        ColorString(chat_coloring[count], chatBox);
                        if (max_coloring == 30)
                        {
                            return;
                        }
                        count--;
                        max_coloring++;
                    }
                    break;
                default:
                    ListViewItem folder_item;

                    // For folders other than the Inbox, column 1 holds the full message text, so
                    // the chat box simply shows that text.
                    folder_item = SMSListView.SelectedItems[0];
                    string temp = folder_item.SubItems[1].Text;
                    chatBox.Clear();
                    chatBox.AppendText(temp);
                    break;
            }
        }
        private void inputBox_TextChanged(object sender, EventArgs e)
        {
            // Shows how many characters are left of the 160 that inputBox accepts. For example, 40
            // typed characters show "120".
            lblCharNum.Text = (160 - inputBox.Text.Length).ToString();
        }

        private void btnNewSms_Click(object sender, EventArgs e)
        {
            // Expects this control to be hosted in a MainWin. Its phoneWindow1 contact list is
            // passed to the modal dialog, which is disposed once it closes.
            MainWin parent_form = this.ParentForm as MainWin; 
            NewSmsDialog new_sms_dialog = new NewSmsDialog(
                parent_form.phoneWindow1.contact_list, parent_form);
                new_sms_dialog.ShowDialog();

                    new_sms_dialog.Dispose();

            inputBox.Focus();
        }

        private void btn_RefreshMsgs_Click(object sender, EventArgs e)
        {
            MainWin parent = this.ParentForm as MainWin;
            // Queues a FETCH_SMS command with MainWin instead of fetching here. No payload is
            // sent: null and 0.
            parent.PutUserCommandInQueue((int)UserCommand.FETCH_SMS, null, 0);
        }

        private void FolderCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Resets the list, the chat box and the reply controls before refilling. The reply
            // controls are visible only for the Inbox.
            SMSListView.Items.Clear();
            inputBox.Enabled = false;
            btnCall.Enabled = false;
            btnReply.Enabled = false;
            chatBox.Clear();
            btnReply.Visible = false;
            btnCall.Visible = false;
            lblCharNum.Visible = false;
            inputBox.Visible = false;

            // These case labels must match the FolderCombo item strings exactly. A folder without
            // a case leaves the list empty.
            switch (FolderCombo.SelectedItem.ToString())
            {
                case "Deleted Items":
                    SMSListView.Columns[0].Text = "From";
                    AddMessagesToList(DeletedMsgList);
                    break;
                case "Drafts":
                    SMSListView.Columns[0].Text = "From";
                    AddMessagesToList(DraftsMsgList);
                    break;
                case "Inbox":
                    btnReply.Visible = true;
                    btnCall.Visible = true;
                    lblCharNum.Visible = true;
                    inputBox.Visible = true;
                    SMSListView.Columns[0].Text = "From";
                    AddAndSortInboxMessages(threaded_sms_dict);
                    break;
                case "Outbox":
                    SMSListView.Columns[0].Text = "To";
                    AddMessagesToList(OutboxMsgList);
                    break;
                case "Sent Items":
                    SMSListView.Columns[0].Text = "To";
                    AddMessagesToList(SentMsgList);
                    break;
            }
        }

        private void btnReply_Click(object sender, EventArgs e)
        {
            MainWin parent_form = this.ParentForm as MainWin; 
            MySms newSMS = default(MySms);
            newSMS.phone_num = selected_item_phonenum;
            newSMS.sms_message = inputBox.Text;
            // The recipient name is limited to its first 99 characters. A 120-character name is
            // sent as its first 99.
            if (selected_item_name.Length > 99)
            {
                newSMS.to_name = selected_item_name.Substring(0, 99);
            }
            else
            {
                newSMS.to_name = selected_item_name;
            }
            // MainWin does the sending. This control only builds the MySms from the selected
            // thread and clears the input box.
            parent_form.ProcessSms(newSMS);
            inputBox.Clear();
        }

        private void inputBox_KeyDown(object sender, KeyEventArgs e)
        {
            //take Return key for input and clear out the box
            if (e.KeyData == Keys.Return)
            {
                // KeyData includes modifier keys, so only a plain Return sends. Shift+Return does
                // not match and adds a new line instead.
                MainWin parent_form = this.ParentForm as MainWin;
                //this sends the sms
                MySms newSMS = default(MySms);
                newSMS.phone_num = selected_item_phonenum;
                newSMS.sms_message = inputBox.Text;
                if (selected_item_name.Length > 99)
                {
                    newSMS.to_name = selected_item_name.Substring(0,99);
                }
                else
                {
                    newSMS.to_name = selected_item_name;
                }
                parent_form.ProcessSms(newSMS);
                inputBox.Clear();
                // Suppressing the key press keeps the Return from being inserted into the emptied
                // box (marking it handled alone does not, under Mono).
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void btnCall_Click(object sender, EventArgs e)
        {
            MainWin parent_form = this.ParentForm as MainWin; 
            // Dials the number of the thread that was last selected, already stripped by
            // GetChatInboxPhone.
            parent_form.ProcessDial(selected_item_phonenum);
        }

        public void ShowReplyEvent()
        {
            // Changing the selected index runs FolderCombo_SelectedIndexChanged, which refills the
            // list with Inbox threads. The first row is then selected, the chat is drawn and
            // scrolled, and focus moves to the input box.
            FolderCombo.SelectedIndex = 2; //the inbox is at index 2
            if (SMSListView.Items.Count > 0)
            {
                SMSListView.Items[0].Selected = true;
            }
            // Called directly as well, so the chat is drawn even if the selection events have not
            // already drawn it.
            SMSListView_SelectedIndexChanged(null, null);
            SendMessage(chatBox.Handle, WM_VSCROLL, SB_BOTTOM, 0);
            inputBox.Focus();
        }

        //this checkbox will hide/show entire chat thread
        private void showEntireChatToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Re-renders the open thread right away so that the ten-message window or the full
            // history shows without selecting the row again.
            if (showEntireChatToolStripMenuItem.Checked)
            {
                b_ShowAllChat = true;
            }
            else
            {
                b_ShowAllChat = false;
            }
            if (SMSListView.SelectedItems.Count > 0)
            {
                SMSListView_SelectedIndexChanged(null, null);
            }
        }

    }
}
