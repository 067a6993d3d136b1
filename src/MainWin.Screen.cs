/*
 * Shows the connected phone's screen and status in the main window and sends the user's pen and
 * key input back to it. Mouse and key events on deskPicture become 16-byte input events queued on
 * input_queue for ClientHandler to send. Screen frames, title-bar, device and system data arrive
 * through the Update methods, which keep the latest of each and rebuild the status line and info
 * panel from all three together. ShowPhoneGone clears that state and the screen once the link
 * ends. CreateMLinkTabs turns the phone's application list into buttons, and InitScreen must run
 * before it or ShowPhoneGone, since both use appsStrip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    // The phone's screen, remote input, status and applications.
    public partial class MainWin
    {
        #region *** Input events ***

        // An MD_DESK_INPUT_DATA event is four ints: type, x, y, key (the typed character).
        public const int INPUT_PEN_DOWN = 1;
        public const int INPUT_PEN_MOVE = 2;
        public const int INPUT_PEN_UP = 3;
        public const int INPUT_KEY = 4;

        /// <summary>
        /// The bytes of one input event as the phone reads them.
        /// </summary>
        public static byte[] InputEvent(int type, int x, int y, int key)
        {
            // Buffer.BlockCopy copies the ints' raw memory, so the bytes are in the machine's byte
            // order. For example, InputEvent(1, 10, 20, 0) gives 16 bytes with type at offset 0, x
            // at 4, y at 8 and key at 12.
            byte[] data = new byte[4 * sizeof(int)];
            Buffer.BlockCopy(new int[] { type, x, y, key }, 0, data, 0, data.Length);
            return data;
        }

        #endregion

        private ToolStrip appsStrip;
        /// <summary>
        /// These are nullable so that ShowPhoneInfo can tell data that has not arrived yet from
        /// data that has; each one holds only the latest message.
        /// </summary>
        private TITLE_BAR_INFO? title_info;
        private DEV_INFO? dev_info;
        private MD_SYSTEM_INFO? sys_info;

        /// <summary>
        /// Hooks pen and key input on the phone's screen; the applications strip sits above it.
        /// </summary>
        private void InitScreen()
        {
            appsStrip = new ToolStrip();
            appsStrip.GripStyle = ToolStripGripStyle.Hidden;
            appsStrip.Font = infoLabel.Font;
            appsStrip.Dock = DockStyle.Top;
            screenPanel.Controls.Add(appsStrip);
            // Moves the screen picture below the strip so that the strip does not hide its top
            // rows.
            deskPicture.Top = appsStrip.Height;

            deskPicture.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                // Taking the focus here lets the later KeyPress events reach deskPicture.
                deskPicture.Focus();
                input_queue.Enqueue(InputEvent(INPUT_PEN_DOWN, e.X, e.Y, 0));
            };
            deskPicture.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                // A move is sent only while the left button is held, so hovering sends nothing.
                if (e.Button == MouseButtons.Left)
                    input_queue.Enqueue(InputEvent(INPUT_PEN_MOVE, e.X, e.Y, 0));
            };
            deskPicture.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                input_queue.Enqueue(InputEvent(INPUT_PEN_UP, e.X, e.Y, 0));
            };
            deskPicture.KeyPress += delegate(object sender, KeyPressEventArgs e)
            {
                input_queue.Enqueue(InputEvent(INPUT_KEY, 0, 0, e.KeyChar));
                // Marks the key as handled so the control does not process the character further.
                e.Handled = true;
            };
        }

        public void UpdateDeskPic(Bitmap picture)
        {
            // The old image is disposed only after the new one is set, so the box never paints a
            // disposed bitmap.
            Image old = deskPicture.Image;
            deskPicture.Size = new Size(m_pic_width, m_pic_height);
            deskPicture.Image = picture;
            if (old != null)
                old.Dispose();
        }

        public void UpdateTitleBar(TITLE_BAR_INFO title_data)
        {
            title_info = title_data;
            ShowPhoneInfo();
        }

        public void UpdateSystemInfo(MD_SYSTEM_INFO sys_info)
        {
            this.sys_info = sys_info;
            ShowPhoneInfo();
        }

        public void UpdateDevInfo(DEV_INFO input)
        {
            dev_info = input;
            ShowPhoneInfo();
        }

        /// <summary>
        /// The status line and the information panel from what the phone has sent.
        /// </summary>
        private void ShowPhoneInfo()
        {
            // Each section is added only if its data has arrived, in the order device, operator,
            // system. The status line stays empty until title-bar data arrives.
            string status = "", info = "";
            if (dev_info != null)
            {
                DEV_INFO d = dev_info.Value;
                info += "Device: " + d.device_name + "\nManufacturer: " + d.manufacturer + "\nModel: " + d.model +
                    "\nOS version: " + d.os_version + "\nIMEI: " + d.imei + "\n\n";
            }
            if (title_info != null)
            {
                TITLE_BAR_INFO t = title_info.Value;
                status = t.operator_name + "  signal " + t.signal_level + "%  battery " + t.battery_level + "%" +
                    (t.battery_charging != 0 ? " (charging)" : "") + "  " + t.time;
                info += "Operator: " + status + "\n\n";
            }
            if (sys_info != null)
            {
                MD_SYSTEM_INFO s = sys_info.Value;
                info += "Processor: " + s.processor +
                    "\nMemory: " + s.memory_free_kb + " KB free of " + s.memory_total_kb + " KB" +
                    "\nStorage: " + s.storage_free_kb + " KB free of " + s.storage_total_kb + " KB" +
                    "\nStorage card: " + s.storage_card_free_kb + " KB free of " + s.storage_card_total_kb + " KB\n";
            }
            titleBarLabel.Text = status;
            infoLabel.Text = info.Length > 0 ? info : "No phone connected.";
        }

        /// <summary>
        /// Clears what the last phone showed, once it has gone.
        /// </summary>
        private void ShowPhoneGone()
        {
            // Cleared first so that ShowPhoneInfo falls back to "No phone connected."
            title_info = null;
            dev_info = null;
            sys_info = null;
            ShowPhoneInfo();
            appsStrip.Items.Clear();
            if (deskPicture.Image != null)
                deskPicture.Image.Dispose();
            deskPicture.Image = null;
        }

        /// <summary>
        /// One button per application of the phone; a click runs it there.
        /// </summary>
        public void CreateMLinkTabs(MLINK_APP[] apps_array)
        {
            appsStrip.Items.Clear();
            foreach (MLINK_APP app in apps_array)
            {
                // A copy per pass, so each button's handler runs its own application.
                MLINK_APP run = app;
                appsStrip.Items.Add(app.name, null, delegate
                {
                    // If no phone is connected, PutCommandInQueue drops the command.
                    PutCommandInQueue(ClientHandler.MD_MLINK_RUN_APP_CMD, StructToByteArray(run));
                });
            }
        }

        public void OnConnectOk()
        {
            // Raises ButtonClicked, which shows the screen panel, before the two requests are
            // queued.
            PressButton(0);
            PutCommandInQueue(ClientHandler.MD_MLINK_GET_APP_LIST, null);
            PutCommandInQueue(ClientHandler.MD_GET_DEV_INFO, null);
        }
    }

    /// <summary>
    /// The picture of the phone's screen; it takes the focus, so typed keys go to the phone.
    /// </summary>
    public class ScreenPicture : PictureBox
    {
        public ScreenPicture()
        {
            // Lets the PictureBox take the keyboard focus, which it cannot do otherwise.
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }
    }
}
