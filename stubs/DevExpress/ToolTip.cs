// Stand-in for DevExpress WinForms (not the real library): the tooltip controller.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>Asks GetActiveObjectInfo what to show over a control's point and shows its text.</summary>
    public class ToolTipController : Component
    {
        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }

        public int AutoPopDelay { get; set; } = 5000;
        public int InitialDelay { get; set; } = 500;
        /// <summary>
        /// CloseOnClick, KeepWhileHovered and ToolTipType are stored but never read in this stub,
        /// unlike DevExpress, which applies them to the tip it shows.
        /// </summary>
        public DefaultBoolean CloseOnClick { get; set; }
        public bool KeepWhileHovered { get; set; }
        public ToolTipType ToolTipType { get; set; }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        private Timer timer;
        private ToolTip tip;
        private Control control, shownOn;
        private Point point;

        /// <summary>Watches the control's mouse: resting InitialDelay ms over a point asks for the tip there.</summary>
        internal void Attach(Control target)
        {
            target.MouseMove += OnMouseMove;
            target.MouseLeave += OnMouseLeave;
            target.MouseDown += OnMouseLeave;
        }

        internal void Detach(Control target)
        {
            target.MouseMove -= OnMouseMove;
            target.MouseLeave -= OnMouseLeave;
            target.MouseDown -= OnMouseLeave;
            if (control == target) OnMouseLeave(target, EventArgs.Empty);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (sender == control && e.Location == point) return;
            HideTip();
            control = (Control)sender;
            point = e.Location;
            if (timer == null)
            {
                timer = new Timer();
                timer.Tick += OnTick;
            }
            timer.Stop();
            timer.Interval = Math.Max(1, InitialDelay);
            timer.Start();
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            timer?.Stop();
            HideTip();
            control = null;
        }

        private void OnTick(object sender, EventArgs e)
        {
            timer.Stop();
            if (control == null || control.IsDisposed) return;
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, point);
            GetActiveObjectInfo?.Invoke(this, args);
            if (string.IsNullOrEmpty(args.Info?.Text)) return;
            tip = tip ?? new ToolTip();
            shownOn = control;
            // Only the info's Text is shown, in a plain WinForms ToolTip; DevExpress also shows
            // the info's title and super tips.
            tip.Show(args.Info.Text, control, point.X + 12, point.Y + 20, Math.Max(1, AutoPopDelay));
        }

        private void HideTip()
        {
            if (shownOn != null && !shownOn.IsDisposed) tip.Hide(shownOn);
            shownOn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer?.Dispose();
                tip?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
