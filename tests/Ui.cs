using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Firmware_Update_Tool.Tests
{
    /// <summary>
    /// Drives a window as a user would: opens it in the run folder laid out for it, calls its
    /// handlers, answers its message boxes and file dialogs from a timer, and pumps messages.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        public static readonly string Stubs = Environment.GetEnvironmentVariable("FW_STUBS");
        public readonly Form Form;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<string> Files = new Queue<string>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
        readonly Dictionary<Form, int> seen = new Dictionary<Form, int>();
        Process board;
        readonly List<IDisposable> relay = new List<IDisposable>();

        public Ui(string window)
        {
            Lay(window);
            foreach (string f in Directory.GetFileSystemEntries(".", "*fwtemp*"))
            {
                if (Directory.Exists(f)) Directory.Delete(f, true);
            }
            File.Delete("arp.txt");
            Form = window == "Form1" ? (Form)new Form1() : new Form2();
            timer.Tick += Answer;
            timer.Start();
            Form.Show();
            Pump(() => false, 300);
        }

        public static void Lay(string window)
        {
            Run("python3", Path.Combine(Stubs, "layout.py") + " . " + window);
        }

        public static string Run(string program, string args)
        {
            var p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>Starts the board stand-in on 127.0.0.1:41825, its flash kept in flash.hex.</summary>
        public void StartBoard(int port = 41825)
        {
            File.Delete("flash.hex");
            board = Process.Start(new ProcessStartInfo("python3", Path.Combine(Stubs, "board.py") + " 127.0.0.1 " + port + " flash.hex") { UseShellExecute = false });
            Pump(() => File.Exists("flash.hex"), 5000);
        }

        /// <summary>
        /// Starts the board stand-in on 41826 behind a relay on 127.0.0.1:41825 that passes every
        /// datagram on; each reply of the board goes through change, with the last text the program sent.
        /// </summary>
        public void StartRelayedBoard(Func<string, byte[], byte[]> change)
        {
            StartBoard(41826);
            var front = new UdpClient(new IPEndPoint(IPAddress.Loopback, 41825));
            var back = new UdpClient();
            back.Connect(IPAddress.Loopback, 41826);
            relay.Add(front);
            relay.Add(back);
            IPEndPoint program = null;
            string sent = "";
            Forward(() => { var at = new IPEndPoint(IPAddress.Any, 0); byte[] d = front.Receive(ref at); program = at; sent = Encoding.ASCII.GetString(d); back.Send(d, d.Length); });
            Forward(() => { var at = new IPEndPoint(IPAddress.Any, 0); byte[] d = back.Receive(ref at); d = change(sent, d); front.Send(d, d.Length, program); });
        }

        static void Forward(Action step)
        {
            new Thread(() =>
            {
                try
                {
                    while (true) step();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public T Get<T>(string name)
        {
            return (T)Field(name).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            Field(name).SetValue(Form, value);
        }

        FieldInfo Field(string name)
        {
            return Form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo m = Form.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length
                    && x.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)
                        || (p.ParameterType.IsByRef && p.ParameterType.GetElementType().IsInstanceOfType(a))).All(ok => ok));
            try
            {
                return m.Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Calls an event handler as a click would.</summary>
        public void Click(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        public Control this[string name]
        {
            get { return Get<Control>(name); }
        }

        public static bool Pump(Func<bool> until, int ms)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                if (until()) return true;
                Thread.Sleep(10);
            }
            return until();
        }

        /// <summary>
        /// Types 127 . 0 . 0 . 1, presses Update and pumps until the window is idle again; returns
        /// the status texts in the order shown, and keeps the highest progress value in Progress.
        /// </summary>
        public List<string> Update(int ms)
        {
            Ip("127", "0", "0", "1");
            var shown = new List<string>();
            var bar = (ProgressBar)this["Progress_PB"];
            Progress = 0;
            Bars.Clear();
            Click("Update_BTN_Click");
            Action record = () =>
            {
                string text = this["Progress_LB"].Text;
                if (text != "" && (shown.Count == 0 || shown[shown.Count - 1] != text)) shown.Add(text);
                if (bar.Value > Progress) Progress = bar.Value;
                if (bar.Value > 0 && (Bars.Count == 0 || Bars[Bars.Count - 1] != bar.Value)) Bars.Add(bar.Value);
            };
            Pump(() => { record(); return Idle(); }, ms);
            // Form1's timer can take the worker's end before it shows the last status; its next tick shows it.
            Pump(() => { record(); return false; }, 300);
            return shown;
        }

        public int Progress;
        public readonly List<int> Bars = new List<int>();

        void Ip(params string[] octets)
        {
            for (int i = 0; i < 4; i++) this["IP" + (i + 1) + "_TB"].Text = octets[i];
        }

        /// <summary>Pumps until the window is idle again after an update.</summary>
        public bool WaitIdle(int ms)
        {
            return Pump(Idle, ms);
        }

        /// <summary>
        /// The fields are enabled again and, in Form2, the worker's last step is over and its
        /// result taken (Form1's worker loop never ends).
        /// </summary>
        bool Idle()
        {
            return this["Update_BTN"].Enabled && Form.Cursor == Cursors.Default
                && (Form is Form1 || (!Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy && Get<int>("UpdateResult") == 0));
        }

        void Answer(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                string kind = f.GetType().Name;
                if (kind != "MessageBoxForm" && kind != "DialogForm") continue;
                seen[f] = seen.ContainsKey(f) ? seen[f] + 1 : 1;
                if (seen[f] < 3) continue;
                if (kind == "MessageBoxForm")
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.Controls.OfType<Button>().First().PerformClick();
                }
                else if (Files.Count == 0)
                {
                    f.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
                }
                else
                {
                    Label label = f.Controls.OfType<Label>().First(l => l.Text == "File name:");
                    ComboBox name = f.Controls.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First();
                    name.Text = Files.Dequeue();
                    f.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                }
            }
        }

        /// <summary>Runs a handler that opens the file dialog, choosing path in it.</summary>
        public void Browse(string handler, string path)
        {
            Files.Enqueue(Path.GetFullPath(path));
            Click(handler);
        }

        public void Dispose()
        {
            try
            {
                Form.Close();
                Pump(() => false, 100);
            }
            finally
            {
                timer.Stop();
                foreach (IDisposable r in relay) r.Dispose();
                if (board != null && !board.HasExited) board.Kill();
            }
        }
    }
}
