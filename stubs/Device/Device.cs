// Stand-in for the gas-injection controller (a device): a console program that speaks the controller's
// serial protocol on the other end of a pseudo-terminal pair (or of a real serial line), with its state
// read from a plain text file of `name values...` lines (see ecu.txt). Lines of the same form on standard
// input change the state while it runs; `error CODE [bytes]` adds a system error and sends 152; `boot`
// restarts it (live data off, 0xC0 announcement). It answers only what it can compute from its state.
//
// Usage: mono Device.exe PORT STATEFILE
// (On a pseudo-terminal, Mono's SerialPort.Open needs the LD_PRELOAD ioctl shim of stubs/serial.)

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Device
{
    static class Program
    {
        // Every state item: name -> { least count, most count, least value, most value }.
        static readonly Dictionary<string, int[]> Items = new Dictionary<string, int[]>();
        static readonly Dictionary<string, int[]> State = new Dictionary<string, int[]>();
        // One lock for the state, the port writes and the flags below.
        static readonly object Gate = new object();
        static SerialPort Port;
        static bool Streaming;      // 132 is sent every 100 ms
        static bool LiveOnSinceBoot; // Cmd06 arrived since the device (re)started: Cmd07 may resume

        // Receive state of the frame parser (the same rules as the program's RX_ISR).
        static bool rxSync;
        static int rxState, rxLen, rxGot;
        static byte rxCmd, rxSum;
        static readonly byte[] rxBuf = new byte[256];

        const int MemStart = 16, MemSize = 100;

        static void Item(string name, int minCount, int maxCount, int min, int max)
        {
            Items[name] = new[] { minCount, maxCount, min, max };
        }

        static Program()
        {
            Item("settings", MemSize, MemSize, 0, 255);
            Item("mode", 1, 1, 0, 2);
            Item("coef", 32, 32, 0, 191);
            for (int c = 0; c < 12; c++) Item("map" + c, 16, 16, 0, 255);
            Item("press_work", 2, 2, 0, 255);
            Item("press_corr", 11, 11, -128, 127);
            Item("temp_corr", 23, 23, -128, 127);
            Item("temp_thresholds", 2, 2, 0, 65535);
            Item("versions", 9, 9, 0, 255);
            Item("obd_corr", 17, 17, -128, 127);
            Item("obd_corr_times", 4, 4, 0, 255);
            Item("adapt", 3, 3, 0, 1);
            Item("sys_error_size", 1, 1, 1, 63);
            Item("sys_errors", 0, 251, 0, 255);
            Item("counters", 13, 13, 0, 255);
            Item("pph", 1, 1, 0, 7);
            Item("live", 35, 35, 0, 255);
            Item("obd_protocol", 1, 1, 1, 3);
            Item("obd_connected", 1, 1, 0, 1);
            Item("obd_answers", 1, 1, 0, 1);
            Item("obd_slots", 0, 10, 0, 255);
            Item("obd_lengths", 10, 10, 0, 2);
            Item("obd_values", 10, 10, 0, 65535);
            Item("obd_codes", 0, 250, 0, 255);
            Item("obd_test", 1, 8, 0, 255);
            Item("selftest", 1, 1, 0, 255);
        }

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono Device.exe PORT STATEFILE");
                return 2;
            }
            string err = Load(args[1]);
            if (err != null)
            {
                Console.Error.WriteLine(err);
                return 1;
            }
            try
            {
                Port = new SerialPort(args[0], 57600, Parity.None, 8, StopBits.One);
                Port.Handshake = Handshake.None;
                Port.ReadTimeout = 500;
                Port.Open();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Device: cannot open " + args[0] + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("Device: serving " + args[0]);

            Thread stream = new Thread(StreamLoop);
            stream.IsBackground = true;
            stream.Start();
            Thread input = new Thread(InputLoop);
            input.IsBackground = true;
            input.Start();

            byte[] buf = new byte[256];
            while (true)
            {
                int k;
                try { k = Port.Read(buf, 0, buf.Length); }
                catch (TimeoutException) { continue; }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Device: port closed: " + e.Message);
                    return 1;
                }
                if (k == 0) { Thread.Sleep(10); continue; }
                lock (Gate)
                {
                    for (int i = 0; i < k; i++) Feed(buf[i]);
                }
            }
        }

        // ---------------------------------------------------------------- state

        static string Load(string path)
        {
            string[] lines;
            try { lines = File.ReadAllLines(path); }
            catch (Exception e) { return "Device: cannot read " + path + ": " + e.Message; }
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string err = SetLine(line);
                if (err != null) return path + ":" + (n + 1) + ": " + err;
            }
            foreach (string name in Items.Keys)
                if (!State.ContainsKey(name)) return path + ": missing item " + name;
            return null;
        }

        // Parses `name values...` and stores it; returns an error text, or null when stored.
        static string SetLine(string line)
        {
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int[] spec;
            if (!Items.TryGetValue(w[0], out spec)) return "unknown item " + w[0];
            int[] v = new int[w.Length - 1];
            for (int i = 0; i < v.Length; i++)
            {
                if (!int.TryParse(w[i + 1], out v[i])) return w[0] + ": not a number: " + w[i + 1];
                if (v[i] < spec[2] || v[i] > spec[3])
                    return w[0] + ": " + v[i] + " is outside " + spec[2] + ".." + spec[3];
            }
            if (v.Length < spec[0] || v.Length > spec[1])
                return w[0] + ": needs " + (spec[0] == spec[1] ? "" + spec[0] : spec[0] + ".." + spec[1]) + " values, has " + v.Length;
            if (w[0] == "obd_codes" && v.Length % 2 != 0) return "obd_codes: 2 bytes a code";
            if (w[0] == "sys_errors" && State.ContainsKey("sys_error_size") && v.Length % Get("sys_error_size")[0] != 0)
                return "sys_errors: whole records of sys_error_size bytes";
            if (w[0] == "sys_error_size" && State.ContainsKey("sys_errors") && Get("sys_errors").Length % v[0] != 0)
                return "sys_error_size: does not divide the sys_errors bytes";
            State[w[0]] = v;
            return null;
        }

        static int[] Get(string name)
        {
            return State[name];
        }

        static void Add(List<byte> r, string name)
        {
            foreach (int v in Get(name)) r.Add((byte)v);
        }

        // ---------------------------------------------------------------- frames

        // 0x55, cmd, len, payload, crc; crc = ~(cmd + len + payload) + 4; every later 0x55 sent twice.
        static void Send(int cmd, List<byte> payload)
        {
            List<byte> f = new List<byte>();
            f.Add(0x55);
            byte sum = 0;
            Put(f, (byte)cmd, ref sum);
            Put(f, (byte)payload.Count, ref sum);
            foreach (byte b in payload) Put(f, b, ref sum);
            byte crc = (byte)(~sum + 4);
            Put(f, crc, ref sum);
            lock (Gate)
            {
                try { Port.Write(f.ToArray(), 0, f.Count); }
                catch (Exception e) { Console.Error.WriteLine("Device: write failed: " + e.Message); }
            }
        }

        static void Put(List<byte> f, byte b, ref byte sum)
        {
            f.Add(b);
            if (b == 0x55) f.Add(0x55);
            sum += b;
        }

        static void Send(int cmd, params int[] payload)
        {
            List<byte> p = new List<byte>();
            foreach (int b in payload) p.Add((byte)b);
            Send(cmd, p);
        }

        // A doubled 0x55 is one data byte; a single 0x55 followed by another byte starts a new frame
        // (that byte is the command); a frame with a bad checksum is dropped.
        static void Feed(byte c)
        {
            if (c == 0x55)
            {
                if (!rxSync) { rxSync = true; return; }
                rxSync = false;
            }
            else
            {
                if (rxSync) rxState = 1;
                rxSync = false;
            }
            switch (rxState)
            {
                case 1:
                    rxCmd = c; rxSum = c; rxState = 2;
                    break;
                case 2:
                    rxLen = c; rxSum += c; rxGot = 0;
                    rxState = (rxLen == 0) ? 4 : 3;
                    break;
                case 3:
                    rxBuf[rxGot++] = c; rxSum += c;
                    if (rxGot == rxLen) rxState = 4;
                    break;
                case 4:
                    rxState = 0;
                    if ((byte)(~rxSum + 4) == c)
                    {
                        byte[] p = new byte[rxLen];
                        Array.Copy(rxBuf, p, rxLen);
                        Handle(rxCmd, p);
                    }
                    break;
                default:
                    rxState = 0; // bytes outside a frame wait for the next 0x55
                    break;
            }
        }

        // ---------------------------------------------------------------- commands

        static void Handle(byte cmd, byte[] p)
        {
            List<byte> r = new List<byte>();
            switch (cmd)
            {
                case 0x0A: // read settings memory: {count, adrHi, adrLo} -> 131 {10, adrHi, adrLo, bytes}
                    {
                        if (p.Length < 3) return;
                        int count = p[0], adr = p[1] * 256 + p[2];
                        if (count == 0 || count > 252 || adr < MemStart || adr + count > MemStart + MemSize) return;
                        r.Add(10); r.Add(p[1]); r.Add(p[2]);
                        int[] mem = Get("settings");
                        for (int i = 0; i < count; i++) r.Add((byte)mem[adr - MemStart + i]);
                        Send(131, r);
                        return;
                    }
                case 0x06: // live data on
                    Streaming = true; LiveOnSinceBoot = true;
                    return;
                case 0x07: // nudge: resumes only a stream that Cmd06 started since the last (re)start
                    if (LiveOnSinceBoot) Streaming = true;
                    return;
                case 0x13: // coefficients -> 137 {0, mode, 32 coefficients}
                    r.Add(0); Add(r, "mode"); Add(r, "coef");
                    Send(137, r);
                    return;
                case 0x14: // write one coefficient {index, value}, no reply
                    if (p.Length >= 2 && p[0] < 32 && p[1] <= 191) Get("coef")[p[0]] = p[1];
                    return;
                case 0x17:
                    Add(r, "pph");
                    Send(140, r);
                    return;
                case 0x18: // read map column -> 141 {col, 16 bytes}
                    if (p.Length < 1 || p[0] > 11) return;
                    r.Add(p[0]); Add(r, "map" + p[0]);
                    Send(141, r);
                    return;
                case 0x19: // write map column -> 142 {col}
                case 0x1A: // write map column (to the end) -> 143 {col}
                    {
                        if (p.Length < 17 || p[0] > 11) return;
                        int[] col = Get("map" + p[0]);
                        for (int i = 0; i < 16; i++) col[i] = p[i + 1];
                        Send(cmd == 0x19 ? 142 : 143, p[0]);
                        return;
                    }
                case 0x1B: // -> 144 {work, step, 11 signed corrections}
                    Add(r, "press_work"); Add(r, "press_corr");
                    Send(144, r);
                    return;
                case 0x1C: // -> 145 {23 signed corrections}
                    Add(r, "temp_corr");
                    Send(145, r);
                    return;
                case 0x1D: // -> 146 {lowHi, lowLo, highHi, highLo}
                    foreach (int v in Get("temp_thresholds")) { r.Add((byte)(v >> 8)); r.Add((byte)v); }
                    Send(146, r);
                    return;
                case 0x1E: // -> 147 {cyl, hw x4, sw x4}
                    Add(r, "versions");
                    Send(147, r);
                    return;
                case 0x1F: // {0x18, 0} -> 148 {0x18, 0, 17 corrections, 0, 0, 0, b22, b23, b24, b25}
                    if (p.Length < 2 || p[0] != 0x18 || p[1] != 0) return;
                    r.Add(0x18); r.Add(0); Add(r, "obd_corr");
                    r.Add(0); r.Add(0); r.Add(0); Add(r, "obd_corr_times");
                    Send(148, r);
                    return;
                case 0x22: // OBD adaptation: 0 read, 1 on, 2 off -> 151 {adapt, adaptOL, adaptINV}
                    if (p.Length < 1 || p[0] > 2) return;
                    if (p[0] == 1) Get("adapt")[0] = 1;
                    if (p[0] == 2) Get("adapt")[0] = 0;
                    Add(r, "adapt");
                    Send(151, r);
                    return;
                case 0x23: // -> 153 {count, bytes per record, 0, 0, records}
                    {
                        int size = Get("sys_error_size")[0];
                        r.Add((byte)(Get("sys_errors").Length / size)); r.Add((byte)size); r.Add(0); r.Add(0);
                        Add(r, "sys_errors");
                        Send(153, r);
                        return;
                    }
                case 0x2A: // counters: mode 0 -> 159 {13 bytes}; mode 1 {13 bytes} stores them
                    if (p.Length >= 1 && p[0] == 0)
                    {
                        Add(r, "counters");
                        Send(159, r);
                    }
                    else if (p.Length >= 14 && p[0] == 1)
                    {
                        int[] c = Get("counters");
                        for (int i = 0; i < 13; i++) c[i] = p[i + 1];
                    }
                    return;
                case 0x60:
                    Obd(p);
                    return;
                case 0x61: // OBD self-test -> 0xE1 {fault bits}
                    Add(r, "selftest");
                    Send(0xE1, r);
                    return;
                default:
                    return; // unknown commands get no reply
            }
        }

        // The OBD module: {sub, args...} -> 0xE0 {0x80 | sub, n, data[n]}.
        static void Obd(byte[] p)
        {
            if (p.Length < 1) return;
            int sub = p[0];
            bool connected = Get("obd_connected")[0] != 0, answers = Get("obd_answers")[0] != 0;
            List<byte> d = new List<byte>();
            switch (sub)
            {
                case 2:
                    if (p.Length == 1) // protocol scan: 0 when the car does not answer
                        d.Add((byte)(answers ? Get("obd_protocol")[0] : 0));
                    else
                    {
                        // A step of the bus test: the first argument names the step.
                        int[] t = Get("obd_test");
                        if (p[1] < 1 || p[1] > t.Length) return;
                        d.Add((byte)t[p[1] - 1]);
                    }
                    break;
                case 3:
                    Add(d, "obd_connected");
                    break;
                case 6:
                    Add(d, "obd_slots");
                    break;
                case 4:
                case 7:
                case 8:
                    if (!connected || !answers)
                    {
                        Send(0xE0, 0x7F, 2, sub, connected ? 0x04 : 0x03);
                        return;
                    }
                    if (sub == 4)
                    {
                        // {n+1, 0x01, slot codes...}: per code a length byte, then the value big-endian.
                        if (p.Length < 3) return;
                        for (int i = 3; i < p.Length; i++)
                        {
                            int slot = (p[i] >> 4) - 1;
                            bool supported = false;
                            if (slot >= 0 && slot < 10)
                                foreach (int s in Get("obd_slots")) if ((s >> 4) - 1 == slot) supported = true;
                            int len = supported ? Get("obd_lengths")[slot] : 0;
                            d.Add((byte)len);
                            for (int k = len - 1; k >= 0; k--) d.Add((byte)(Get("obd_values")[slot] >> (8 * k)));
                        }
                    }
                    else if (sub == 7)
                    {
                        d.Add((byte)(Get("obd_codes").Length / 2));
                        Add(d, "obd_codes");
                    }
                    else
                        State["obd_codes"] = new int[0];
                    break;
                default:
                    return; // sub 9 (OBD off) and unknown subs: no reply
            }
            List<byte> r = new List<byte>();
            r.Add((byte)(0x80 | sub));
            r.Add((byte)d.Count);
            r.AddRange(d);
            Send(0xE0, r);
        }

        // ---------------------------------------------------------------- threads

        static void StreamLoop()
        {
            while (true)
            {
                Thread.Sleep(100);
                lock (Gate)
                {
                    if (!Streaming) continue;
                    List<byte> r = new List<byte>();
                    Add(r, "live");
                    Send(132, r);
                }
            }
        }

        // Standard input: `name values...` changes an item; `error CODE [bytes]` adds a system error and
        // sends 152 {1}; `boot` restarts. At end of input the device keeps serving the port.
        static void InputLoop()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string err = null;
                lock (Gate)
                {
                    if (w[0] == "boot" && w.Length == 1)
                    {
                        Streaming = false;
                        LiveOnSinceBoot = false;
                        List<byte> r = new List<byte>();
                        Add(r, "versions");
                        Send(0xC0, r);
                    }
                    else if (w[0] == "error")
                        err = AddError(w);
                    else
                        err = SetLine(line);
                }
                if (err != null) Console.WriteLine(err);
            }
        }

        static string AddError(string[] w)
        {
            int size = Get("sys_error_size")[0];
            if (w.Length < 2 || w.Length - 1 > size) return "error: needs a code and at most " + (size - 1) + " more bytes";
            int[] old = Get("sys_errors");
            if (old.Length + size > Items["sys_errors"][1]) return "error: the error list is full";
            int[] rec = new int[size];
            for (int i = 1; i < w.Length; i++)
                if (!int.TryParse(w[i], out rec[i - 1]) || rec[i - 1] < 0 || rec[i - 1] > 255) return "error: bad byte " + w[i];
            int[] all = new int[old.Length + size];
            old.CopyTo(all, 0);
            rec.CopyTo(all, old.Length);
            State["sys_errors"] = all;
            Send(152, 1);
            return null;
        }
    }
}
