using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

// The UI tests share one UI thread, the program's static settings and the registry.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VelriFen.Tests
{
    /// <summary>One STA thread with a WinForms message loop, on which the tests run as the program would.</summary>
    public static class Ui
    {
        private static readonly Lazy<SynchronizationContext> context = new Lazy<SynchronizationContext>(() =>
        {
            var ready = new TaskCompletionSource<SynchronizationContext>();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ready.SetResult(SynchronizationContext.Current);
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return ready.Task.Result;
        });

        /// <summary>Runs body on the UI thread and waits for it.</summary>
        public static void Run(Func<Task> body, int timeoutMs = 120000)
        {
            var done = new TaskCompletionSource<bool>();
            context.Value.Post(async _ =>
            {
                try { await body(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            }, null);
            if (Task.WhenAny(done.Task, Task.Delay(timeoutMs)).Result != done.Task) throw new TimeoutException("UI test body did not finish");
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Lets the message loop run until the condition holds.</summary>
        public static async Task Until(Func<bool> condition, int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("condition not met");
                await Task.Delay(50);
            }
        }

        /// <summary>A private field of the program's object (or static field of a type), read by reflection.</summary>
        public static T Field<T>(object owner, string name)
        {
            var type = owner as Type ?? owner.GetType();
            var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            return (T)type.GetField(name, flags).GetValue(owner is Type ? null : owner);
        }

        /// <summary>The main window as Program makes it, shown.</summary>
        public static MainForm StartMainForm(ConsoleWriter writer = null)
        {
            var form = new MainForm(writer ?? new ConsoleWriter());
            form.Show();
            return form;
        }

        /// <summary>MainForm's list of recent providers.</summary>
        public static System.Collections.Generic.List<string> RecentProviders => Field<System.Collections.Generic.List<string>>(typeof(MainForm), "MRUProviders");

        /// <summary>Acts on the next modal form that opens (a message box, a dialog), e.g. to read and close it.</summary>
        public static void OnNextModal(Action<Form> act)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !before.Contains(f));
                if (form == null) return;
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }
    }
}
