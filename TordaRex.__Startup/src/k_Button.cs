/*
 * An image button built on a transparent user control. A label docked to fill the control shows
 * the text, and the control's background switches among the normal, hover and disabled images.
 * Mouse enter and leave on either the control or the label pick the image and show or hide a
 * separately supplied info label. Clicks on the label are re-raised as the control's own events.
 * AppearDisabled changes only the look and does not stop clicks.
 */
namespace TordaRex.__Startup
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class k_Button : UserControl
    {
        protected override void OnCreateControl()
        {
            // This style lets BackColor be Transparent, so the parent shows through wherever the
            // background images leave gaps.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            this.BackColor = System.Drawing.Color.Transparent;

            // The starting image follows the flag when the handle is created, so the images should
            // be assigned before the control is shown.
            if (mb_AppearDisabled)
                this.BackgroundImage = mk_DisabledImage;
            else
            
                this.BackgroundImage = mk_NormalImage;
            
            base.OnCreateControl();
        }

        /// <summary>
        /// The label covers the whole control, so these label handlers repeat the control's enter
        /// and leave logic to keep hover working over the text.
        /// </summary>
        private void mk_ButtonLbl_MouseEnter(object sender, EventArgs e)
        {
            // InfoLabel is dereferenced here with no null check, so it must be assigned before the
            // pointer first enters.
            mk_InfoLabel.Visible = true;

            if (!mb_AppearDisabled)
                this.BackgroundImage = mk_OverImage;
            else
                this.BackgroundImage = mk_DisabledImage;
        }

        private void mk_ButtonLbl_MouseLeave(object sender, EventArgs e)
        {
            mk_InfoLabel.Visible = false;

            if (!mb_AppearDisabled)
                this.BackgroundImage = mk_NormalImage;
            else
                this.BackgroundImage = mk_DisabledImage;            
        }

        /// <summary>
        /// This forwards the label's click so that subscribers to this control receive it. Without
        /// it, clicks on the text would never reach them.
        /// </summary>
        private void mk_ButtonLbl_MouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        /// <summary>
        /// The plain Click is forwarded separately from MouseClick, so handlers of either event
        /// fire.
        /// </summary>
        private void mk_ButtonLbl_Click(object sender, EventArgs e)
        {
            this.OnClick(e);
        }

        private void k_Button_MouseEnter(object sender, EventArgs e)
        {
            mk_InfoLabel.Visible = true;

            if (!mb_AppearDisabled)
                this.BackgroundImage = mk_OverImage;
            else
                this.BackgroundImage = mk_DisabledImage;
        }

        private void k_Button_MouseLeave(object sender, EventArgs e)
        {
            mk_InfoLabel.Visible = false;

            if (!mb_AppearDisabled)
                this.BackgroundImage = mk_NormalImage;
            else
                this.BackgroundImage = mk_DisabledImage;
        }

        public Image OverImage
        {
            get { return mk_OverImage; }
            set { mk_OverImage = value; }
        }

        public Image DisabledImage
        {
            get { return mk_DisabledImage; }
            set { mk_DisabledImage = value; }
        }

        public Image NormalImage
        {
            get { return mk_NormalImage; }
            set { mk_NormalImage = value; }
        }

        public Label InfoLabel
        {
            get { return mk_InfoLabel; }
            set { mk_InfoLabel = value; }
        }

        /// <summary>
        /// The setter repaints immediately, choosing the hover image if a press is still captured,
        /// and otherwise the normal or disabled image.
        /// </summary>
        public bool AppearDisabled
        {
            get { return mb_AppearDisabled; }
            set
            {
                mb_AppearDisabled = value;

                if (value == false)
                {
                    // Capture is true while a mouse button is held on the control or on the label
                    // that fills it, so re-enabling mid-press shows the hover image.
                    if ( Capture == true || mk_ButtonLbl.Capture == true)
                        BackgroundImage = mk_OverImage;

                    else
                        BackgroundImage = mk_NormalImage;
                }
                else
                    BackgroundImage = mk_DisabledImage;
            }
        }

        /// <summary>
        /// The text lives on the inner label, which starts 55 pixels from the left edge and is
        /// vertically centered.
        /// </summary>
        public string LabelText
        {
            get { return mk_ButtonLbl.Text; }
            set { mk_ButtonLbl.Text = value; }
        }

        public k_Button()
        {
            InitializeComponent();
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer-created components are disposed. The images and the info label
            // assigned from outside are left to their owner.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mk_ButtonLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mk_ButtonLbl
            // 
            this.mk_ButtonLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mk_ButtonLbl.Location = new System.Drawing.Point(0, 0);
            this.mk_ButtonLbl.Name = "mk_ButtonLbl";
            this.mk_ButtonLbl.Padding = new System.Windows.Forms.Padding(55, 0, 0, 0);
            this.mk_ButtonLbl.Size = new System.Drawing.Size(213, 46);
            this.mk_ButtonLbl.TabIndex = 0;
            this.mk_ButtonLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mk_ButtonLbl.MouseLeave += new System.EventHandler(this.mk_ButtonLbl_MouseLeave);
            this.mk_ButtonLbl.Click += new System.EventHandler(this.mk_ButtonLbl_Click);
            this.mk_ButtonLbl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mk_ButtonLbl_MouseClick);
            this.mk_ButtonLbl.MouseEnter += new System.EventHandler(this.mk_ButtonLbl_MouseEnter);
            // 
            // k_Button
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mk_ButtonLbl);
            this.Name = "k_Button";
            this.Size = new System.Drawing.Size(213, 46);
            this.MouseLeave += new System.EventHandler(this.k_Button_MouseLeave);
            this.MouseEnter += new System.EventHandler(this.k_Button_MouseEnter);
            this.ResumeLayout(false);

        }

        #endregion

        private Image mk_NormalImage;
        private Image mk_OverImage;
        private Image mk_DisabledImage;
        private Label mk_InfoLabel;
        private bool mb_AppearDisabled;
        private IContainer components;
        Label mk_ButtonLbl;
    }
}
