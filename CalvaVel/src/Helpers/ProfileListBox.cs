/*
 * A scrollable list of connection profiles, drawn by hand. Setting Items sorts the profiles by
 * LastTime and adds one 45-pixel child panel per profile, so a child's index in Controls is also
 * its index in Items; painting and clicks rely on that match. A right click selects the row and
 * raises RightClick, while any other click or a double-click selects it and raises Connect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVel.Data;
using FenbeTor.Helpers;
using FenbeTor;
using CalvaVel.Properties;

namespace CalvaVel.Helpers
{
    public class ProfileListBox : Panel
    {
        /// <summary>
        /// Index into both Items and Controls. It is -1 after Items is replaced, meaning nothing is
        /// selected.
        /// </summary>
        int mSelectedIndex;
        List<ConnectionProfile> mItems;
        /// <summary>
        /// Row height in pixels, used for each child panel, the scroll size and the bottom line.
        /// </summary>
        int mHeight = 45;
        public ProfileListBox()
        {
            InitializeComponent();
            // Taking focus when the pointer enters the list or any row lets keyboard and
            // mouse-wheel input reach the list.
            this.MouseEnter += new EventHandler(ProfileListBox_Enter);
            this.BackColor = Color.Transparent;
        }

        void ProfileListBox_Enter(object sender, EventArgs e)
        {
            this.Focus();
        }
        public int SelectedIndex
        {
            get { return mSelectedIndex; }
            set
            {
                mSelectedIndex = value;
                // Scrolls the row into view only when the index is within the child controls, then
                // repaints so the selection state is redrawn.
                if (this.Controls.Count > mSelectedIndex) this.ScrollControlIntoView(this.Controls[mSelectedIndex]);
                this.Invalidate();
            }
        }
        ConnectionProfile mSelectedItem { get; set; }
        public ConnectionProfile SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                // Null is ignored; an item that is not in Items gives SelectedIndex -1.
                if (value == null) return;

                mSelectedItem = value;
                this.SelectedIndex = mItems.IndexOf(mSelectedItem);
            }
        }
        public List<ConnectionProfile> Items
        {
            get { return mItems; }
            set
            {
                if (value == null) return;

                // A sorted copy is kept, oldest LastTime first, so the caller's list order is not
                // changed.
                mItems = value.OrderBy(x => x.LastTime).ToList();

                this.mSelectedIndex = -1;

                this.Controls.Clear();
                // The virtual height covers all rows; for example, 5 profiles give 225 pixels.
                this.AutoScrollMinSize = new Size(0, mItems.Count * mHeight);
                foreach (var item in mItems)
                {
                    var pan = new Panel();
                    pan.Height = mHeight;
                    pan.Dock = DockStyle.Top;
                    pan.Paint += pan_Paint;
                    pan.MouseClick += pan_Click;
                    pan.MouseEnter += new EventHandler(ProfileListBox_Enter);
                    pan.DoubleClick += pan_DoubleClick;

                    this.Controls.Add(pan);
                }
            }
        }

        // Summary:
        //     Called from Windows when a key is pressed, allows the control to register a
        //     key as an input key.
        //
        // Parameters:
        //   key:
        //     A System.Windows.Forms.Keys that represents the key that was pressed.
        //
        // Returns:
        //     One of the System.Windows.Forms.Keys values.
        protected override bool IsInputKey(Keys key)
        {
            // Enter is treated as an input key so that it reaches this control's key events
            // instead of being handled by the form.
            if (key == Keys.Return)
                return true;
            return base.IsInputKey(key);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScroll = true;
            this.ResumeLayout(false);

        }

        public delegate void EditClickedDelegate(ConnectionProfile profile);
        public event EditClickedDelegate Connect;

        public delegate void DeleteClickedDelegate(ConnectionProfile profile);
        public event DeleteClickedDelegate RightClick;

        /// <summary>
        /// Right clicks raise RightClick and every other button raises Connect. Both first set
        /// SelectedIndex and SelectedItem from the clicked row.
        /// </summary>
        void pan_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.SelectedIndex = this.Controls.IndexOf((Panel)sender);
                this.SelectedItem = mItems[this.SelectedIndex];
                this.RightClick(this.SelectedItem);

                this.Invalidate();
                return;
            }
            this.SelectedIndex = this.Controls.IndexOf((Panel)sender);
            this.SelectedItem = mItems[this.SelectedIndex];
            this.Connect(this.SelectedItem);

            this.Invalidate();
        }

        /// <summary>
        /// Raises Connect for the double-clicked row after selecting it.
        /// </summary>
        private void pan_DoubleClick(object sender, EventArgs e)
        {
            this.SelectedIndex = this.Controls.IndexOf((Panel)sender);
            this.SelectedItem = mItems[this.SelectedIndex];
            this.Connect(this.SelectedItem);
        }

        private void pan_Paint(object sender, PaintEventArgs e)
        {
            var pan = (Control)sender;
            int index = this.Controls.IndexOf(pan);
            bool selected = index == this.SelectedIndex;
            var infoText = this.Items[index].GetInfoText();
            // The name is drawn in 12-point bold 6 pixels down and the info text in 8 point 24
            // pixels down, both 3 pixels in from the left. The text width leaves 30 pixels plus
            // both margins free, so a 300-pixel row allows 264.
            var margin = 3;
            var due = 30;

            if (selected)
            {
                SolidBrush textBrush = new SolidBrush(Color.Black);

                var font = new Font("Arial", 8, FontStyle.Regular);
                var btnFont = new Font("Arial", 12, FontStyle.Bold);

                e.Graphics.DrawString(Items[index].ToString(),
                    btnFont, textBrush,
                            new Rectangle(margin, margin + 3,
                        pan.Width - due - 2 * margin,
                        pan.Height));

                e.Graphics.DrawString(infoText, font, textBrush,
                            new Rectangle(margin, margin + 21,
                        pan.Width - due - 2 * margin,
                        pan.Height));


                textBrush.Dispose();
                font.Dispose();
                btnFont.Dispose();
            }
            else
            {
                SolidBrush textBrush = new SolidBrush(Color.Black);

                var font = new Font("Arial", 8, FontStyle.Regular);
                var btnFont = new Font("Arial", 12, FontStyle.Bold);

                e.Graphics.DrawString(Items[index].ToString(),
                btnFont, textBrush,
                    new Rectangle(margin, margin + 3,
                pan.Width - due - 2 * margin,
                pan.Height));

                e.Graphics.DrawString(infoText, font, textBrush,
                    new Rectangle(margin, margin + 21,
                pan.Width - due - 2 * margin,
                pan.Height));

                textBrush.Dispose();
                font.Dispose();
                btnFont.Dispose();
            }

            // A dark gray line on the last pixel row separates each profile from the next.
            var linePen = new Pen(Color.DarkGray);
            //bottom line
            e.Graphics.DrawLine(linePen, 0, mHeight - 1, pan.Width, mHeight - 1);
            linePen.Dispose();
        }

    }
}
