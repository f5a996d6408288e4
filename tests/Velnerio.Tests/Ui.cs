using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Timer = System.Windows.Forms.Timer;

namespace Velnerio.Tests
{
    // Drives the program's windows in tests: closes message boxes as they open (keeping their texts) and pumps events.
    public static class Ui
    {
        /// <summary>
        /// Texts of the message boxes closed since the last CloseMessageBoxes call; callers may
        /// clear it between steps to tie texts to one action.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        private static Timer closer;
        private static readonly Dictionary<Form, DateTime> dialogsSeen = new Dictionary<Form, DateTime>();

        public static void CloseMessageBoxes()
        {
            Messages.Clear();
            // Only one timer is ever created; later calls just clear the collected texts.
            if (closer != null) return;
            closer = new Timer { Interval = 30 };
            closer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().FullName.Contains("CommonDialog"))
                    {
                        // A file dialog reads its folder on a worker thread: close it (Cancel) once that has had time to finish.
                        if (!dialogsSeen.ContainsKey(form)) dialogsSeen[form] = DateTime.Now;
                        else if (DateTime.Now - dialogsSeen[form] > TimeSpan.FromSeconds(2))
                        {
                            // The editable combo box is taken as the file-name field, and it is
                            // looked up only when a save path is waiting.
                            var name = SaveAs == null ? null : All(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                            var save = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                            // SaveAs is used up by one dialog; when either control is not found,
                            // the dialog is cancelled instead.
                            if (name != null && save != null) { name.Text = SaveAs; SaveAs = null; save.PerformClick(); }
                            else { form.DialogResult = DialogResult.Cancel; form.Close(); }
                        }
                        continue;
                    }
                    if (!form.GetType().Name.Contains("MessageBox")) continue;
                    // Reads the message from a private field and falls back to the window title
                    // when that field is absent.
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
                    Messages.Add(text ?? form.Text);
                    // Answer applies to a single box and is reset after use.
                    if (Answer != DialogResult.None) { form.DialogResult = Answer; Answer = DialogResult.None; }
                    else form.Close();
                }
            };
            closer.Start();
        }

        // How the next message box is answered (closed with no answer when None).
        public static DialogResult Answer = DialogResult.None;

        // Where the next file dialog saves (the dialog is cancelled when this is null).
        public static string SaveAs;

        /// <summary>
        /// Yields every descendant, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Returns when done is true or the time runs out, without saying which, so callers must
        /// check. With done always false it simply pumps for the given time.
        /// </summary>
        public static void PumpUntil(Func<bool> done, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            // DeclaredOnly sees only fields declared on that type, so the base types are walked in
            // turn.
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        // Clicks the button with this text anywhere on the window.
        public static void Click(Control window, string text)
        {
            foreach (Control child in window.Controls)
            {
                if (child is Button button && button.Text == text) { button.PerformClick(); return; }
                // Searches nested containers as well.
                if (child.HasChildren) { Click(child, text); }
            }
        }
    }
}
