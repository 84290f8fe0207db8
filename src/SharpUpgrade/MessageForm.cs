using System;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Forms;
using WUL.Graphics;
using WUL.OS;
#region Analysis disable once RedundantUsingDirective
using System.Windows;
#endregion

namespace Syromex.SharpUpgrade
{
    partial class MessageForm : GHostForm
    {

        private bool onlyOneButton;
        /// <summary>
        /// Stored because OnLoad runs after construction and still needs to know whether any icon
        /// was requested.
        /// </summary>
        private MessageBoxIcon icon;

        /// <summary>
        /// Builds only the designer state: a visible Yes button and a button labelled No, both
        /// returning OK, a hidden Cancel, the warning icon and the caption Information. The other
        /// constructor chains here before changing anything.
        /// </summary>
        internal MessageForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// panelBottom flows right to left and btnCancel is added to it first, so the buttons read
        /// btnYes, btnOK, btnCancel from left to right. A three-button set therefore maps
        /// Button1/2/3 onto them in that order. defaultButton is expressed only as keyboard focus.
        /// </summary>
        internal MessageForm(string message, string caption, MessageBoxButtons buttons,
                             MessageBoxIcon icon,
                            MessageBoxDefaultButton defaultButton)
            : this()
        {
            this.icon = icon;
            this.labMessage.Text = message;
            this.Text = caption;
            // Only YesNoCancel shows btnYes again, so the two-button sets use btnOK on the left
            // and btnCancel on the right.
            this.btnYes.Visible = false;
            // A value with no case here, such as AbortRetryIgnore, leaves btnOK as the designer
            // made it (text No, result OK) with btnCancel and btnYes hidden.
            switch (buttons)
            {
                // btnOK becomes Yes and btnCancel becomes No, so Escape, through CancelButton,
                // returns DialogResult.No rather than Cancel.
                case MessageBoxButtons.YesNo:
                    this.CancelButton = btnCancel;
                    this.btnOK.BackgroundSkin = "DFBlueButton";
                    this.btnOK.Focus();
                    this.btnOK.Text = Languages.INF_Yes;
                    this.btnCancel.Text = Languages.INF_No;
                    this.btnOK.DialogResult = DialogResult.Yes;
                    this.btnCancel.DialogResult = DialogResult.No;
                    this.btnCancel.Visible = true;
                    this.onlyOneButton = false;
                    // Button3 or any other value falls through, leaving focus on btnOK from the
                    // call above.
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            this.btnOK.Focus();
                            break;
                        case MessageBoxDefaultButton.Button2:
                            this.btnCancel.Focus();
                            break;
                    }
                    break;
                // The labels change but the results don't: btnOK keeps the designer's
                // DialogResult.OK and btnCancel keeps DialogResult.Cancel.
                case MessageBoxButtons.OKCancel:
                    this.btnOK.BackgroundSkin = "DFBlueButton";
                    this.CancelButton = btnCancel;
                    this.btnOK.Focus();
                    this.btnOK.Text = Languages.INF_Ok;
                    this.btnCancel.Text = Languages.INF_Cancel;
                    this.btnCancel.Visible = true;
                    this.onlyOneButton = false;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            this.btnOK.Focus();
                            break;
                        case MessageBoxDefaultButton.Button2:
                            this.btnCancel.Focus();
                            break;
                    }
                    break;
                // CancelButton is assigned twice in this case and btnOK is the value that stays,
                // so Escape on a single-button box closes with btnOK's OK result.
                case MessageBoxButtons.OK:
                    this.btnOK.BackgroundSkin = "DFBlueButton";
                    this.CancelButton = btnYes;
                    this.btnOK.Focus();
                    this.btnOK.Text = Languages.INF_Ok;
                    this.btnCancel.Visible = false;
                    this.onlyOneButton = true;
                    this.CancelButton = btnOK;
                    break;
                // btnOK is relabelled No here, and btnYes is given the plain DFButton skin, so all
                // three buttons share the same skin.
                case MessageBoxButtons.YesNoCancel:
                    this.btnYes.BackgroundSkin = "DFButton";
                    this.CancelButton = btnCancel;
                    this.btnYes.Focus();
                    this.btnYes.Text = Languages.INF_Yes;
                    this.btnOK.Text = Languages.INF_No;
                    this.btnCancel.Text = Languages.INF_Cancel;
                    this.btnYes.Visible = true;
                    this.btnOK.Visible = true;
                    this.btnCancel.Visible = true;
                    this.btnYes.DialogResult = DialogResult.Yes;
                    this.btnOK.DialogResult = DialogResult.No;
                    this.btnCancel.DialogResult = DialogResult.Cancel;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            this.btnYes.Focus();
                            break;
                        case MessageBoxDefaultButton.Button2:
                            this.btnOK.Focus();
                            break;
                        case MessageBoxDefaultButton.Button3:
                            this.btnCancel.Focus();
                            break;
                    }
                    break;
                // Retry is reported through btnOK's DialogResult, while Cancel keeps the
                // designer's DialogResult.Cancel.
                case MessageBoxButtons.RetryCancel:
                    this.btnOK.BackgroundSkin = "DFBlueButton";
                    this.CancelButton = btnCancel;
                    this.btnOK.Focus();
                    this.btnOK.DialogResult = DialogResult.Retry;
                    this.btnOK.Text = Languages.INF_ReTry;
                    this.btnCancel.Text = Languages.INF_Cancel;
                    this.btnCancel.Visible = true;
                    this.onlyOneButton = false;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            this.btnOK.Focus();
                            break;
                        case MessageBoxDefaultButton.Button2:
                            this.btnCancel.Focus();
                            break;
                    }
                    break;
            }
            // MessageBoxIcon aliases share values, so Error and Stop arrive as Hand, Warning as
            // Exclamation and Information as Asterisk. Hand, Exclamation and Asterisk all use the
            // warning skin image. Each case falls back to the matching system icon bitmap only
            // when that skin can't be resolved.
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    this.imgIcon.SkinName = "MsgBoxWarningMarkImage";
                    if (!this.imgIcon.IsSkinValid)
                        this.imgIcon.Image = System.Drawing.SystemIcons.Error.ToBitmap();
                    break;
                case MessageBoxIcon.Exclamation:
                    this.imgIcon.SkinName = "MsgBoxWarningMarkImage";
                    if (!this.imgIcon.IsSkinValid)
                        this.imgIcon.Image = System.Drawing.SystemIcons.Exclamation.ToBitmap();
                    break;
                case MessageBoxIcon.Asterisk:
                    this.imgIcon.SkinName = "MsgBoxWarningMarkImage";
                    if (!this.imgIcon.IsSkinValid)
                        this.imgIcon.Image = System.Drawing.SystemIcons.Information.ToBitmap();
                    break;
                case MessageBoxIcon.Question:
                    this.imgIcon.SkinName = "MsgBoxQuestionMarkImage";
                    if (!this.imgIcon.IsSkinValid)
                        this.imgIcon.Image = System.Drawing.SystemIcons.Question.ToBitmap();
                    break;
                // None, or any other value, hides the icon and centers the message inside its
                // label.
                default:
                    this.imgIcon.Visible = false;
                    this.labMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    break;
            }
        }

        /// <summary>
        /// Resizes and recenters once when loading, then shows the skinned caption label that
        /// GHostForm provides.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Initial(this.icon != MessageBoxIcon.None);
            this.CaptionLabel.Visible = true;

        }

        /// <summary>
        /// Changes only the height: the client height becomes the lower edge of the label or icon,
        /// whichever is lower, plus 80 pixels scaled for DPI. The width stays as designed.
        /// </summary>
        private void Initial(bool iconVisible)
        {
            // Worked example with the designer layout: the label bottom is 42 (28 + 14) and the
            // icon bottom is 53 (17 + 36), so bottomMax is 53. With PixelsPerInch at 96 the extra
            // is 80, giving a height of 133. At 144 the extra is 120.
            int bottomMax = this.labMessage.Bottom > this.imgIcon.Bottom
                    ? this.labMessage.Bottom : this.imgIcon.Bottom;
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width,
                bottomMax + (int)(SkinUtils.PixelsPerInch / 96f * 80));
            // Centering comes after the resize so that the new height is what gets centered.
            this.CenterToParent();
        }

        /// <summary>
        /// Activates the form whenever it is shown so it takes keyboard focus. Hide notifications
        /// pass through unchanged.
        /// </summary>
        protected override void OnShowWindow(ShowWindowEventArgs args)
        {
            base.OnShowWindow(args);
            if (args.Show)
                this.Activate();
        }

        /// <summary>
        /// The designer wires both btnOK and btnCancel here. Closing keeps the DialogResult that
        /// the clicked button carries.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }}}
