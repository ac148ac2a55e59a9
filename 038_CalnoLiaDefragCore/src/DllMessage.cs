/*
 * Hidden window whose message handling carries text from the native defragmentation wrapper into
 * .NET. WndProc has DllWrapper.TranslateMessage classify each message, and HandleMessage turns
 * types 1 and 2 into defragMessageReceived events carrying the string read from LParam.
 */
namespace CalnoLia.DefragCore
{
    using AbLog;
    using CalnoLia.DefragCore.DllHandling;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using Win32_API;

    public class DllMessage : Form
    {
        private IContainer components;

        public delegate void DefragMessageReceived(string message);

        public event DefragMessageReceived defragMessageReceived;

        public DllMessage()
        {
            Application.EnableVisualStyles();
            this.InitializeComponent();
        }

        /// <summary>
        /// A TranslateMessage result of 0 sends the message to default Form handling, 3 swallows
        /// it, and any other value goes to HandleMessage. The attribute lets the catch also take
        /// corrupted-state exceptions such as access violations. Any exception passes the message
        /// to the base handler, and LParam is zeroed on the way out in every case.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, PermissionSet(SecurityAction.Demand, Name="FullTrust")]
        protected override void WndProc(ref Message m)
        {
            bool passOn = false;
            try
            {
                int num = DllWrapper.TranslateMessage(ref m);
                switch (num)
                {
                    case 0:
                        passOn = true;
                        break;

                    case 3:
                        break;

                    default:
                        this.HandleMessage(m, num);
                        break;
                }
            }
            catch (Exception)
            {
                passOn = true;
            }
            if (passOn)
            {
                base.WndProc(ref m);
            }
            m.LParam = IntPtr.Zero;
        }

        private void HandleMessage(Message m, int messageType)
        {
            // Type 1 expects a WParam code of 0–10 and ignores an LParam that is not positive.
            // Type 2 reads LParam as a string without checks.
            if (messageType == 1)
            {
                int num = m.WParam.ToInt32();
                if ((num >= 0) && (num <= 10))
                {
                    long num2 = m.LParam.ToInt64();
                    if (num2 > 0)
                    {
                        string message = Marshal.PtrToStringAuto(m.LParam);
                        if (this.defragMessageReceived != null)
                        {
                            this.defragMessageReceived(message);
                        }
                    }
                }
            }
            if (messageType == 2)
            {
                string str2 = Marshal.PtrToStringAuto(m.LParam);
                if (this.defragMessageReceived != null)
                {
                    this.defragMessageReceived(str2);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form has no control box, icon or taskbar entry, and is disabled and minimized; its
        /// handle is what the wrapper receives.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x11c, 0x106);
            base.ControlBox = false;
            base.Enabled = false;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DllMessage";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "DllMessage";
            base.WindowState = FormWindowState.Minimized;
            this.ResumeLayout(false);
        }
    }
}
