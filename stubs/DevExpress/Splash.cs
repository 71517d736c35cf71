// Stand-in for DevExpress WinForms (not the real library): the wait form and its manager.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraWaitForm
{
    /// <summary>A small form shown while the program waits; the project's own wait form derives from it.</summary>
    public class WaitForm : Form
    {
        public virtual void SetCaption(string caption) { }
        public virtual void SetDescription(string description) { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : IDisposable
    {
        private readonly Form parent;
        private readonly Type waitFormType;

        public SplashScreenManager(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            parent = parentForm;
            this.waitFormType = waitFormType;
        }

        public DevExpress.XtraWaitForm.WaitForm WaitForm { get; private set; }

        /// <summary>Creates the wait form and shows it modeless, centred over the parent when there is one.</summary>
        public void ShowWaitForm()
        {
            CloseWaitForm();
            WaitForm = (DevExpress.XtraWaitForm.WaitForm)Activator.CreateInstance(waitFormType);
            if (parent == null || parent.IsDisposed || !parent.Visible)
            {
                WaitForm.StartPosition = FormStartPosition.CenterScreen;
                WaitForm.Show();
                return;
            }
            WaitForm.StartPosition = FormStartPosition.Manual;
            WaitForm.Location = new System.Drawing.Point(parent.Left + (parent.Width - WaitForm.Width) / 2, parent.Top + (parent.Height - WaitForm.Height) / 2);
            WaitForm.Show(parent);
        }

        public void SetWaitFormDescription(string description) => WaitForm?.SetDescription(description);

        public void CloseWaitForm()
        {
            WaitForm?.Close();
            WaitForm?.Dispose();
            WaitForm = null;
        }

        public void Dispose() => CloseWaitForm();
    }
}
