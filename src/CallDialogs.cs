using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// A small call window that MainWin owns: who is on the line, and buttons that each send
    /// the phone one command.
    /// </summary>
    public class CallDialog : Form
    {
        protected MainWin main;
        public Label callerLabel = new Label();
        protected FlowLayoutPanel buttonPanel = new FlowLayoutPanel();

        public CallDialog(MainWin main, string title, CALLER_ID cid, int height)
        {
            this.main = main;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, height);
            callerLabel.Dock = DockStyle.Top;
            callerLabel.Height = 52;
            callerLabel.Font = new Font(Font.FontFamily, 10F, FontStyle.Bold);
            callerLabel.TextAlign = ContentAlignment.MiddleCenter;
            buttonPanel.Dock = DockStyle.Fill;
            buttonPanel.Padding = new Padding(6, 0, 0, 0);
            Controls.Add(buttonPanel);
            Controls.Add(callerLabel);
            SetCaller(cid);
        }

        /// <summary>
        /// Shows the title, the caller's name and number.
        /// </summary>
        public void SetCaller(CALLER_ID cid)
        {
            callerLabel.Text = Text + "\n" + (string.IsNullOrEmpty(cid.name) ? cid.number : cid.name + "  " + cid.number);
        }

        /// <summary>
        /// Adds button, which sends the phone packet_type (no data) when clicked.
        /// </summary>
        protected T AddButton<T>(T button, string text, int packet_type, int width) where T : ButtonBase
        {
            button.Text = text;
            button.Size = new Size(width, 28);
            button.TextAlign = ContentAlignment.MiddleCenter;
            button.Click += delegate { main.PutCommandInQueue(packet_type, null); };
            buttonPanel.Controls.Add(button);
            return button;
        }
    }

    /// <summary>
    /// Someone calls: Answer or Ignore, either closes the dialog.
    /// </summary>
    public class IncomingCallDialog : CallDialog
    {
        public Button answerButton, ignoreButton;

        public IncomingCallDialog(MainWin main, CALLER_ID cid) : base(main, "Incoming call", cid, 90)
        {
            answerButton = AddButton(new Button(), "Answer", ClientHandler.MD_PHONE_ANSWER_INCOMING_CALL, 100);
            ignoreButton = AddButton(new Button(), "Ignore", ClientHandler.MD_PHONE_IGNORE_INCOMING_CALL, 100);
            answerButton.Click += delegate { Close(); };
            ignoreButton.Click += delegate { Close(); };
        }
    }

    /// <summary>
    /// A call being set up; End drops it. The phone's MD_PHONE_OUTGOING_CALL_ABORT closes it.
    /// </summary>
    public class OutgoingCallDialog : CallDialog
    {
        public Button endButton;

        public OutgoingCallDialog(MainWin main, CALLER_ID cid) : base(main, "Calling", cid, 90)
        {
            endButton = AddButton(new Button(), "End", ClientHandler.MD_PHONE_DROP_CALL, 100);
        }
    }

    /// <summary>
    /// A call in progress. Hold and Speaker show the state the phone reports
    /// (MD_PHONE_ONHOLD_ACTIVATED, MD_PHONE_SPEAKERPHONE_ACTIVATED); Mute, which the phone does
    /// not report, toggles on the click. A toggle that is on is checked and coloured. The line buttons show while two calls are active.
    /// </summary>
    public class TalkingDialog : CallDialog
    {
        public CheckBox muteCheckBox, speakerCheckBox, holdCheckBox;
        public Button endButton, line1Button, line2Button;

        public TalkingDialog(MainWin main, CALLER_ID cid) : base(main, "Call", cid, 126)
        {
            muteCheckBox = AddButton(NewToggle(true), "Mute", ClientHandler.MD_PHONE_MUTE_ACTIVE_CALL, 75);
            speakerCheckBox = AddButton(NewToggle(false), "Speaker", ClientHandler.MD_PHONE_ENABLE_SPEAKERPHONE, 75);
            holdCheckBox = AddButton(NewToggle(false), "Hold", ClientHandler.MD_PHONE_PUT_ON_HOLD, 75);
            endButton = AddButton(new Button(), "End", ClientHandler.MD_PHONE_DROP_CALL, 75);
            line1Button = AddButton(new Button(), "Line 1", ClientHandler.MD_PHONE_LINE1_SELECTED, 153);
            line2Button = AddButton(new Button(), "Line 2", ClientHandler.MD_PHONE_LINE2_SELECTED, 153);
            line1Button.Visible = line2Button.Visible = false;
        }

        private static CheckBox NewToggle(bool auto_check)
        {
            CheckBox toggle = new CheckBox();
            toggle.Appearance = Appearance.Button;
            toggle.AutoCheck = auto_check;
            toggle.CheckedChanged += delegate { toggle.BackColor = toggle.Checked ? Color.LightSkyBlue : SystemColors.Control; };
            return toggle;
        }

        public void SetLines(CALL_COUNT_CHANGED info)
        {
            line1Button.Text = "Line 1: " + info.line1_name;
            line2Button.Text = "Line 2: " + info.line2_name;
            line1Button.Visible = line2Button.Visible = info.call_count >= 2;
        }
    }
}
