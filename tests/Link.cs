using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Valvizo;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The program's own Form1 on one end of a socat pty pair; the test plays the controller on the other.
    public sealed class Link : IDisposable
    {
        public readonly Form1 Form;
        private readonly Process socat;
        private readonly SerialPort device;
        private readonly string dir;
        private readonly List<byte> received = new List<byte>();

        public Link()
        {
            dir = Path.Combine(Path.GetTempPath(), "link" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + dir + "/program pty,raw,echo=0,link=" + dir + "/device") { UseShellExecute = false });
            for (int n = 0; n < 100 && !(File.Exists(dir + "/program") && File.Exists(dir + "/device")); n++) Thread.Sleep(50);
            device = new SerialPort(dir + "/device", 57600) { ReadTimeout = 100 };
            device.Open();
            Form = new Form1(dir + "/program");
            Get<Timer>("timerPoll").Stop();
            Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            device.Close();
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Form, value);
        }

        public object Call(string name, params object[] args)
        {
            return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);
        }

        // A frame as the controller sends it: 0x55, cmd, len, payload, checksum, every later 0x55 doubled.
        public static byte[] Frame(byte cmd, params byte[] payload)
        {
            List<byte> raw = new List<byte> { cmd, (byte)payload.Length };
            raw.AddRange(payload);
            byte sum = 0;
            foreach (byte b in raw) sum += b;
            raw.Add((byte)(~sum + 4));
            List<byte> frame = new List<byte> { 0x55 };
            foreach (byte b in raw)
            {
                frame.Add(b);
                if (b == 0x55) frame.Add(b);
            }
            return frame.ToArray();
        }

        public void Write(byte[] bytes)
        {
            device.Write(bytes, 0, bytes.Length);
            SerialPort sp = Get<SerialPort>("sp");
            for (int n = 0; n < 100 && sp.BytesToRead < bytes.Length; n++) Thread.Sleep(10);
        }

        // Sends one frame and lets the program poll it in.
        public void Send(byte cmd, params byte[] payload)
        {
            Write(Frame(cmd, payload));
            Form.RX_ISR();
        }

        // One poll of the 50 ms timer.
        public void Tick()
        {
            Call("timerPoll_Tick", null, EventArgs.Empty);
        }

        // The frames the program has sent since the last call, each as command then payload.
        public List<byte[]> Sent()
        {
            Thread.Sleep(150);
            try
            {
                while (true) received.Add((byte)device.ReadByte());
            }
            catch (TimeoutException) { }
            List<byte[]> frames = new List<byte[]>();
            int k = 0;
            while (k < received.Count)
            {
                Assert.Equal(0x55, received[k]);
                List<byte> body = new List<byte>();
                k++;
                while (k < received.Count && (received[k] != 0x55 || (k + 1 < received.Count && received[k + 1] == 0x55)))
                {
                    body.Add(received[k]);
                    k += received[k] == 0x55 ? 2 : 1;
                }
                byte sum = 0;
                for (int n = 0; n < body.Count - 1; n++) sum += body[n];
                Assert.Equal((byte)(~sum + 4), body[body.Count - 1]);
                Assert.Equal(body[1] + 3, body.Count);
                body.RemoveAt(body.Count - 1);
                body.RemoveAt(1);
                frames.Add(body.ToArray());
            }
            received.Clear();
            return frames;
        }

        // Runs an action that may open a MessageBox, closing any box it opens; returns the boxes' texts
        // (Mono's MessageBox paints its text, kept in msgbox_text).
        public List<string> ClosingBoxes(Action action)
        {
            List<string> texts = new List<string>();
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        texts.Add(text == null ? f.Text : (string)text.GetValue(f));
                        f.Close();
                    }
                };
                closer.Start();
                action();
            }
            return texts;
        }

        // Brings a tab page forward: Mono treats controls on a hidden page as invisible and unclickable.
        public void ShowPage(string page)
        {
            Get<TabControl>("tabControl1").SelectedTab = Get<TabPage>(page);
        }
    }
}
