/*
 * A small wait window made of two labels: a bold caption that starts as "Please Wait" and a
 * description that starts as "Loading ...". Each Set override passes the text to the WaitForm base
 * first and then shows it in its own label, so the label and the base always hold the same text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VelriFen
{
    /// <summary>
    /// The wait form shown while a viewer connects; SplashScreenManager passes caption and
    /// description on.
    /// </summary>
    public class SimpleWaitForm : DevExpress.XtraWaitForm.WaitForm
    {
        private readonly Label labelCaption = new Label();
        private readonly Label labelDescription = new Label();

        public SimpleWaitForm()
        {
            labelCaption.Text = "Please Wait";
            // The bold font is derived from the form's font once, at construction, and assigned to
            // the label directly; a later change to the form's Font does not reach the caption.
            labelCaption.Font = new Font(Font, FontStyle.Bold);
            labelCaption.SetBounds(12, 12, 236, 20);
            labelDescription.Text = "Loading ...";
            labelDescription.SetBounds(12, 36, 236, 20);
            Controls.Add(labelCaption);
            Controls.Add(labelDescription);
            ClientSize = new Size(260, 68);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public override void SetCaption(string caption)
        {
            base.SetCaption(caption);
            labelCaption.Text = caption;
        }

        public override void SetDescription(string description)
        {
            base.SetDescription(description);
            labelDescription.Text = description;
        }
    }
}
