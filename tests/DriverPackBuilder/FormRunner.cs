using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DriverPackBuilder;
using Xunit;

namespace IXVEVO.Tests.DriverPackBuilder
{
    /// <summary>
    /// Starts the program through its own Program.Main (needs a display: Xvfb), runs a script on
    /// the window once it is idle, then closes the window, answering Yes to the confirmation.
    /// Every run uses one STA thread: Mono's Windows Forms posts the workers' events to the
    /// first thread that ran a message loop.
    /// </summary>
    internal static class FormRunner
    {
        private static readonly BlockingCollection<Action> Jobs = new BlockingCollection<Action>();
        private static readonly Thread UiThread = StartUiThread();

        public static void Run(Action<FormMain> script)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            Jobs.Add(() =>
            {
                EventHandler idle = null;
                idle = (s, e) =>
                {
                    Application.Idle -= idle;
                    var form = (FormMain)Application.OpenForms[0];
                    try
                    {
                        script(form);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }

                    AnswerMessageBox(DialogResult.Yes);
                    form.Close();
                };
                Application.Idle += idle;
                try
                {
                    typeof(FormMain).Assembly.GetType("DriverPackBuilder.Program")
                        .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
                finally
                {
                    done.Set();
                }
            });
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the window did not close");
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private static Thread StartUiThread()
        {
            var thread = new Thread(() =>
            {
                // The test runner's context would otherwise flow in and keep Windows Forms from
                // installing its own.
                SynchronizationContext.SetSynchronizationContext(null);
                foreach (Action job in Jobs.GetConsumingEnumerable())
                {
                    job();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// The next message box shown on this thread is answered with the given button.
        /// </summary>
        public static void AnswerMessageBox(DialogResult answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && !(f is FormMain))
                    {
                        timer.Stop();
                        f.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
        }

        public static T Get<T>(FormMain form, string field)
        {
            return (T)typeof(FormMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// A key as the window receives it (ProcessCmdKey on WM_KEYDOWN).
        /// </summary>
        public static void PressKeys(FormMain form, Keys keys)
        {
            var msg = Message.Create(form.Handle, 0x100, IntPtr.Zero, IntPtr.Zero);
            typeof(FormMain).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { msg, keys });
        }
    }
}
