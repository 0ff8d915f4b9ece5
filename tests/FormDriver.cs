using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Drives a program's window through its own handlers and dialogs on a UI thread of its own
    /// (run under xvfb-run). Each dialog or message box that opens is answered in turn by the next
    /// answer given to Run, and its title and text are recorded.
    /// </summary>
    public abstract class FormDriver
    {
        protected readonly List<string> m_shown = new List<string>();

        /// <summary>
        /// Runs body on a new UI thread. A timer answers each modal form that opens (message boxes
        /// too) with the next answer, after recording "title: text".
        /// </summary>
        protected void Run(Action body, params Action<Form>[] answers)
        {
            Exception error = null;
            var queue = new Queue<Action<Form>>(answers);
            var thread = new Thread(() =>
            {
                var seen = new HashSet<Form>();
                var handled = new HashSet<Form>();
                // At a user's pace. Mono's net.tcp listener waits 100 ms before each accept and closes
                // a one-call session after two 50 ms receive waits; a dialog's session opened 100 ms
                // after the one before is accepted while that one closes, and Mono then drops the new
                // connection unanswered (its duplicate-client check reads the closing socket's peer).
                // So a dialog is answered on the tick after the one that first sees it, no sooner
                // than one interval after it opened, whatever ran before it on this thread.
                var timer = new System.Windows.Forms.Timer { Interval = 500 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (f.Modal && f.Visible && !seen.Add(f) && handled.Add(f))
                        {
                            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                            m_shown.Add(f.Text + ": " + (text != null ? text.GetValue(f) : ""));
                            Action<Form> answer = queue.Count > 0 ? queue.Dequeue() : Close;
                            f.BeginInvoke(new Action(() => answer(f)));
                        }
                    }
                };
                timer.Start();
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(90)), "UI thread hangs; shown: " + string.Join(" / ", m_shown));
            if (error != null)
            {
                throw new Exception("shown: " + string.Join(" / ", m_shown), error);
            }
            Assert.Empty(queue);
        }

        protected static void Close(Form f) { f.DialogResult = DialogResult.Cancel; }
        protected static void Ok(Form f) { f.DialogResult = DialogResult.OK; }
        protected static void Yes(Form f) { f.DialogResult = DialogResult.Yes; }

        /// <summary>
        /// Fills the named text boxes and clicks the named button.
        /// </summary>
        protected static Action<Form> Fill(string button, params string[] nameValues)
        {
            return f =>
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                {
                    f.Controls.Find(nameValues[i], true)[0].Text = nameValues[i + 1];
                }
                ((Button)f.Controls.Find(button, true)[0]).PerformClick();
            };
        }

        protected static object Call(Form form, string handler)
        {
            return form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(form, new object[] { null, EventArgs.Empty });
        }

        protected static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }
    }
}
