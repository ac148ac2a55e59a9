/*
 * Shows a password one character at a time, each in its own small read-only text box. Every
 * character appended through AppendChar gets a text box showing that character and a thin
 * separator panel, both added to the auto-scrolling panel panel1, and the same character is passed
 * to the bit-strength watcher. Boxes are placed left to right in a 16-pixel grid in the order they
 * are created. The two lists remember the created controls so that ClearPassword can remove
 * exactly those from the panel and then reset the watcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanraTro.BitStrength;

namespace LanraTro
{
    /// <summary>
    /// User Control, um das Password als Zeichenfolge anzuzeigen.
    /// </summary>
    public class SecureShowPasswordControl : UserControl
    {
        /// <summary>
        /// Set in the constructor and replaceable through the BitStrengthWatcher property;
        /// AppendChar and ClearPassword always use whichever instance is current.
        /// </summary>
        private SecureBitStrengthWatcher bitStrengthWatcher;
        private IContainer components;
        private Panel panel1;
        /// <summary>
        /// One text box per appended character, in the order they were appended; PanelList holds
        /// the matching separator at the same index.
        /// </summary>
        private List<TextBox> textBoxList = new List<TextBox>();
        private List<Panel> PanelList = new List<Panel>();
        private volatile Object lockCollection = new Object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecureShowPasswordControl()
        {
            InitializeComponent();
            bitStrengthWatcher = new SecureBitStrengthWatcher();
        }

        /// <summary>
        /// Erzeugt neue TextBox.
        /// </summary>
        /// <returns></returns>
        private TextBox CreateNewPwdTextBox()
        {
            // The number of boxes already created is the new box's index, stored in both Tags. For
            // example, with two boxes present the third gets Tag 2 and sits at x = 32.
            int numberOfChars = textBoxList.Count;

            TextBox newStarPwdTBox = new TextBox();
            newStarPwdTBox.ReadOnly = true;
            newStarPwdTBox.Size = new System.Drawing.Size(15, 20);
            newStarPwdTBox.BorderStyle = BorderStyle.None;
            newStarPwdTBox.TextAlign = HorizontalAlignment.Center;
            newStarPwdTBox.Tag = numberOfChars;
            // AutoScrollPosition.X is zero or negative once panel1 has scrolled, so adding it
            // places the new box at its slot in the scrolled content rather than in the visible
            // area.
            int posX = panel1.AutoScrollPosition.X + numberOfChars * 16;
            newStarPwdTBox.Location = new Point(posX, 20);


            Panel newPanel = new Panel();
            newPanel.Size = new System.Drawing.Size(1, 7);
            newPanel.Tag = numberOfChars;
            newPanel.Enabled = false;
            newPanel.BackColor = SystemColors.ActiveBorder;

            // The separator sits 16 pixels after the start of its box, at the box's right edge;
            // for index 2 with no scrolling that is x = 48, y = 26.
            int newPosition = panel1.AutoScrollPosition.X + 16 + numberOfChars * 16;
            newPanel.Location = new Point(newPosition, 26);

            lock (lockCollection)
            {
                textBoxList.Add(newStarPwdTBox);
                PanelList.Add(newPanel);
            }

            panel1.Controls.Add(newStarPwdTBox);
            panel1.Controls.Add(newPanel);
            return newStarPwdTBox;
        }

        /// <summary>
        /// Löscht alle Eingabezeichen.
        /// </summary>
        public void ClearPassword()
        {
            // Only controls recorded in the two lists are removed, so panel1's own other children
            // are left alone; the lists are emptied afterwards so the next character starts again
            // at index 0.
            foreach (Panel px in PanelList)
            {
                panel1.Controls.Remove(px);
            }
            foreach (TextBox tx in textBoxList)
            {
                panel1.Controls.Remove(tx);
            }
            textBoxList.Clear();
            PanelList.Clear();
            bitStrengthWatcher.Clear();
        }

        /// <summary>
        /// Fügt ein neues Zeichen hinzu.
        /// </summary>
        /// <param name="c">Das Zeichen, das hinzugefügt wird.</param>
        public void AppendChar(char c)
        {
            // The box is created and positioned before its Text is set; the watcher sees the
            // characters in the same order as the boxes.
            TextBox newTextBox = CreateNewPwdTextBox();
            newTextBox.Text = c + "";
            bitStrengthWatcher.AppendChar(c);
        }

        /// <summary>
        /// Freigeben aller verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(434, 61);
            this.panel1.TabIndex = 0;
            // 
            // SecureShowPasswordControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "SecureShowPasswordControl";
            this.Size = new System.Drawing.Size(434, 61);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// BitStrengthWatcher to control complexity of password.
        /// </summary>
        public SecureBitStrengthWatcher BitStrengthWatcher
        {
            get
            {
                return bitStrengthWatcher;
            }
            set
            {
                bitStrengthWatcher = value;
            }
        }
    }
}
