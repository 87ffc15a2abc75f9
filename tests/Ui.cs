using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Reaches a form's designer fields, raises its controls' events as a tap or key would, and
    /// answers the dialogs a step opens, one scripted step at a time on the UI thread.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Any | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length == args.Length)
                    {
                        try { return m.Invoke(owner, args); }
                        catch (TargetInvocationException e) { throw e.InnerException; }
                    }
                }
            }
            throw new MissingMethodException(owner.GetType().Name, method);
        }

        public static void Tap(Control control)
        {
            Call(control, "OnClick", EventArgs.Empty);
        }

        public static void Mouse(Control control, string what, int x, int y)
        {
            Call(control, "OnMouse" + what, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>A tap: finger down, then up at the same place.</summary>
        public static void Press(Control control, int x, int y)
        {
            Mouse(control, "Down", x, y);
            Mouse(control, "Up", x, y);
        }

        /// <summary>A y inside the row that shows that item of a panel list, as it is scrolled now.</summary>
        public static int Row(TitaniumAlloy.PanelList list, int index)
        {
            int top = (int)typeof(TitaniumAlloy.PanelList).GetProperty("TopItem", Any).GetValue(list, null);
            int height = (int)typeof(TitaniumAlloy.PanelList).GetProperty("ItemHeight", Any).GetValue(list, null);
            return (index - top) * height + 10;
        }

        /// <summary>A key press as Windows Forms hands it on: only a key the control claims as input reaches OnKeyDown.</summary>
        public static void Key(Control control, Keys key)
        {
            if ((bool)Call(control, "IsInputKey", key)) Call(control, "OnKeyDown", new KeyEventArgs(key));
        }

        public static void Menu(object form, string item)
        {
            Field<MenuItem>(form, item).PerformClick();
        }

        /// <summary>Lets the message loop run for a while, so timers tick.</summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static Form Open(string typeName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.GetType().Name == typeName && form.Visible) return form;
            }
            return null;
        }

        /// <summary>The text of the message box on show, or null.</summary>
        public static string Message()
        {
            Form box = Open("MessageBoxForm");
            return box == null ? null : Field<string>(box, "msgbox_text");
        }

        /// <summary>A step that clicks the button of that text on an open dialog, once one shows it.</summary>
        public static Func<bool> Answer(string button)
        {
            return delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    foreach (Control c in All(form))
                    {
                        if (c is Button && c.Text.Replace("&", "") == button && form.Visible)
                        {
                            ((Button)c).PerformClick();
                            return true;
                        }
                    }
                }
                return false;
            };
        }

        /// <summary>A step that lets that long pass, as a finger held down would.</summary>
        public static Func<bool> Wait(int milliseconds)
        {
            DateTime end = DateTime.MinValue;
            return delegate
            {
                if (end == DateTime.MinValue) end = DateTime.Now.AddMilliseconds(milliseconds);
                return DateTime.Now >= end;
            };
        }

        /// <summary>A step that runs once a form of that type is open, with no other form over it.</summary>
        public static Func<bool> When(string typeName, Action<Form> action)
        {
            return delegate
            {
                Form form = Open(typeName);
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                if (form == null || open[open.Count - 1] != form) return false;
                action(form);
                return true;
            };
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        /// <summary>
        /// Runs the steps in order from timers, so they act inside the modal loops that the code
        /// under test opens; each step is retried until it returns true. Returns a check that
        /// fails the test if the steps did not all run within ten seconds.
        /// </summary>
        public static Action Script(params Func<bool>[] steps)
        {
            int next = 0;
            Exception failure = null;
            DateTime end = DateTime.Now.AddSeconds(10);
            System.Windows.Forms.Timer timer = null;
            Action arm = null;
            arm = delegate
            {
                // A timer does not tick again while its own tick runs, so each tick hands on to a
                // new timer before its step, which may open a modal loop.
                System.Windows.Forms.Timer own = new System.Windows.Forms.Timer();
                own.Interval = 50;
                own.Tick += delegate
                {
                    own.Stop();
                    if (next >= steps.Length) return;
                    if (failure != null || DateTime.Now > end)
                    {
                        // Closes what is left open, so the modal loops end and the test can fail.
                        foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>())) form.Close();
                        arm();
                        return;
                    }
                    int step = next++;
                    arm();
                    try
                    {
                        if (!steps[step]() && next == step + 1) next = step;
                    }
                    catch (Exception e)
                    {
                        failure = failure ?? e;
                    }
                };
                timer = own;
                own.Start();
            };
            arm();
            return delegate
            {
                timer.Stop();
                if (failure != null) throw new Exception("script step failed", failure);
                if (next < steps.Length) throw new TimeoutException("script stopped at step " + next);
            };
        }
    }
}
