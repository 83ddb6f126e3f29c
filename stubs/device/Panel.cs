// Stand-in for the ГМ2 alarm panel (a device), for machines without one: it plays one panel,
// reading the PC's frames on stdin and writing its own on stdout (binary), logging on stderr.
// State: records 0..247, key slots, an event log of up to 1024 events it writes itself, a clock.
// Every answer is built from that state. Usage: GM2Panel.exe [rundir [port]]; with a rundir it
// writes rundir/panel.pid and falls silent while the file rundir/paused exists (see ./start).
// With a port (the program's end of the pty) it keeps that end open, so the pty outlives the
// program closing the port, and it drops what nobody reads once more than a serial driver's
// buffer (3000 bytes) piles up there, as a real port overflows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GM2Panel
{
    static class Panel
    {
        struct Event { public uint Time; public byte Code, Zone; }

        const int RecordCount = 248, LogSize = 1024;
        static readonly object Gate = new object();
        static readonly byte[][] Records = new byte[RecordCount][];
        static readonly Dictionary<int, byte[]> Keys = new Dictionary<int, byte[]>(); // slot*256+index -> 6 bytes
        static readonly List<Event> Log = new List<Event>();
        static readonly Stopwatch Uptime = Stopwatch.StartNew();
        static double clockBase;          // panel seconds since 2000-01-01 at clockSetAt
        static double clockSetAt;         // Uptime seconds when the clock was last set
        static double busyUntil = 1;      // state byte is 1 until then (after power on, reset, reboot)
        static double lastRecordWrite = -10;
        static byte seq;
        static volatile bool paused;
        static string pauseFile;
        static readonly BlockingCollection<byte[]> Out = new BlockingCollection<byte[]>();
        static int portFd = -1;           // our own descriptor of the program's end
        static volatile bool unread;      // output is being dropped because nobody reads

        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int ioctl(int fd, ulong request, out int value);
        [DllImport("libc")] static extern int tcflush(int fd, int queue);

        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Directory.CreateDirectory(args[0]);
                pauseFile = Path.Combine(args[0], "paused");
                for (int i = 0; args.Length > 1 && portFd < 0 && i < 50; i++)
                {
                    portFd = open(args[1], 2 | 0x100 | 0x800); // O_RDWR | O_NOCTTY | O_NONBLOCK
                    if (portFd < 0) Thread.Sleep(100);
                }
                if (args.Length > 1 && portFd < 0) Say("cannot open " + args[1]);
                File.WriteAllText(Path.Combine(args[0], "panel.pid"), Process.GetCurrentProcess().Id + "\n");
            }
            clockBase = (DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds;
            DefaultRecords();
            AddEvent(1, 0);
            Say("power on, clock " + ClockText(Now()));
            new Thread(Writer) { IsBackground = true }.Start();
            new Thread(Ticker) { IsBackground = true }.Start();
            Reader();
        }

        static double Seconds { get { return Uptime.Elapsed.TotalSeconds; } }
        static uint Now() { return (uint) (clockBase + Seconds - clockSetAt); }
        static string ClockText(uint t) { return new DateTime(2000, 1, 1).AddSeconds(t).ToString("yyyy-MM-dd HH:mm:ss"); }
        static void Say(string s) { Console.Error.WriteLine("[panel " + DateTime.Now.ToString("HH:mm:ss.fff") + "] " + s); }

        static void DefaultRecords()
        {
            for (int i = 0; i < RecordCount; i++) Records[i] = new byte[16];
            Records[40][0] = 30; // zones
            Records[40][2] = 4;  // 4 + key count
            Records[40][4] = 3;  // main relays
        }

        static void AddEvent(byte code, byte zone)
        {
            Log.Add(new Event { Time = Now(), Code = code, Zone = zone });
            if (Log.Count > LogSize) Log.RemoveAt(0);
        }

        // Builds a panel frame 170, b1, 0, seq, len, cmd, payload, crc and queues it for stdout.
        static double lastAnswer = -1;

        static void Send(byte b1, byte cmd, params byte[] payload)
        {
            var f = new byte[payload.Length + 7];
            f[0] = 170; f[1] = b1; f[2] = 0;
            f[4] = (byte) (payload.Length + 1);
            f[5] = cmd;
            Array.Copy(payload, 0, f, 6, payload.Length);
            lock (Gate)
            {
                if (paused) return;
                f[3] = seq++;
                f[f.Length - 1] = Crc(f);
                if (cmd != 1 && b1 == 50) lastAnswer = Seconds;
                Out.Add(f);
            }
        }

        static byte Crc(byte[] f)
        {
            int s = 0;
            for (int i = 0; i < f.Length - 1; i++) s += f[i];
            return (byte) s;
        }

        static void Writer()
        {
            var stdout = Console.OpenStandardOutput();
            try
            {
                foreach (var f in Out.GetConsumingEnumerable()) { stdout.Write(f, 0, f.Length); stdout.Flush(); }
            }
            catch (Exception e) { Say("output closed: " + e.Message); Environment.Exit(0); }
        }

        // Status frame every 10 ms unless an answer went out in that time (skipped while nobody drains
        // the output), clock frame every second.
        static void Ticker()
        {
            double next = Seconds, nextClock = next;
            while (true)
            {
                bool p = pauseFile != null && File.Exists(pauseFile);
                if (p != paused) { paused = p; Say(p ? "paused: silent" : "resumed"); }
                int queued;
                if (portFd >= 0 && ioctl(portFd, 0x541B, out queued) == 0 && queued > 3000) // FIONREAD
                {
                    tcflush(portFd, 0); // TCIFLUSH
                    if (!unread) Say("nobody reads the port: dropping output");
                    unread = true;
                }
                if (Out.Count < 32)
                {
                    byte state;
                    uint t;
                    lock (Gate) { state = (byte) (Seconds < busyUntil ? 1 : 0); t = Now(); }
                    // The bus cycle's status frame gives way to answers: a program that asks on
                    // every frame it gets would otherwise start a new chain of requests with each.
                    if (Seconds - lastAnswer >= 0.010) Send(50, 1, state);
                    if (Seconds >= nextClock)
                    {
                        Send(255, 2, (byte) t, (byte) (t >> 8), (byte) (t >> 16), (byte) (t >> 24));
                        nextClock += 1;
                        if (nextClock < Seconds) nextClock = Seconds + 1;
                    }
                }
                next += 0.010;
                double wait = next - Seconds;
                if (wait < -0.1) next = Seconds; // fell behind (e.g. stopped): no burst
                else if (wait > 0) Thread.Sleep((int) Math.Ceiling(wait * 1000));
            }
        }

        // Reads stdin, resyncs on 170, checks length and crc, and handles each good frame.
        static void Reader()
        {
            var stdin = Console.OpenStandardInput();
            var buf = new List<byte>();
            var chunk = new byte[4096];
            while (true)
            {
                int n = stdin.Read(chunk, 0, chunk.Length);
                if (n <= 0) { Say("input closed: exit"); Environment.Exit(0); }
                if (paused) { buf.Clear(); continue; }
                unread = false;
                for (int i = 0; i < n; i++) buf.Add(chunk[i]);
                while (buf.Count > 0)
                {
                    if (buf[0] != 170) { buf.RemoveAt(0); continue; }
                    if (buf.Count < 5) break;
                    int len = buf[4];
                    if (len < 1 || len > 18) { buf.RemoveAt(0); continue; } // 18: the longest request
                    if (buf.Count < len + 6) break;
                    var f = buf.GetRange(0, len + 6).ToArray();
                    if (Crc(f) != f[f.Length - 1]) { Say("bad crc, dropped " + Hex(f)); buf.RemoveAt(0); continue; }
                    buf.RemoveRange(0, f.Length);
                    try { Handle(f); }
                    catch (Exception e) { Say("error on " + Hex(f) + ": " + e.Message); }
                }
            }
        }

        static string Hex(byte[] f) { return BitConverter.ToString(f).Replace('-', ' '); }

        static byte[] Join(params object[] parts)
        {
            var r = new List<byte>();
            foreach (var p in parts)
                if (p is byte[]) r.AddRange((byte[]) p); else r.Add(Convert.ToByte(p));
            return r.ToArray();
        }

        static void Handle(byte[] f)
        {
            byte cmd = f[5];
            int plen = f[4] - 1;
            Func<int, byte> p = i =>
            {
                if (i >= plen) throw new ArgumentException("payload too short for cmd " + cmd);
                return f[6 + i];
            };
            if (cmd == 128) return; // the PC's acknowledge
            lock (Gate)
            {
                switch (cmd)
                {
                    case 141: // read record n
                    {
                        byte n = p(0);
                        if (n >= RecordCount) { Say("141: no record " + n); return; }
                        Say("141 read record " + n);
                        Send(50, 141, Join(n, Records[n]));
                        break;
                    }
                    case 140: // write record n: frame bytes 7..22
                    {
                        byte n = p(0);
                        p(16);
                        if (n >= RecordCount) { Say("140: no record " + n); return; }
                        Array.Copy(f, 7, Records[n], 0, 16);
                        if (Seconds - lastRecordWrite > 2) AddEvent(2, 0); // once per write session
                        lastRecordWrite = Seconds;
                        Say("140 write record " + n + ": " + Hex(Records[n]));
                        Send(50, 140, n);
                        break;
                    }
                    case 155: // read key
                    {
                        byte slot = p(0), index = p(1);
                        byte[] k;
                        bool has = Keys.TryGetValue(slot * 256 + index, out k);
                        Say("155 read key " + slot + "/" + index + (has ? ": " + Hex(k) : ": empty"));
                        Send(50, 155, Join(slot, index, has ? 1 : 0, has ? k : new byte[6]));
                        break;
                    }
                    case 144: // write key
                    {
                        byte slot = p(0), index = p(1);
                        p(8);
                        var k = new byte[6];
                        Array.Copy(f, 9, k, 0, 6);
                        Keys[slot * 256 + index] = k;
                        AddEvent(3, slot);
                        Say("144 write key " + slot + "/" + index + ": " + Hex(k));
                        Send(50, 144, slot, index);
                        break;
                    }
                    case 145: // delete key
                    {
                        byte slot = p(0), index = p(1);
                        Keys.Remove(slot * 256 + index);
                        AddEvent(4, slot);
                        Say("145 delete key " + slot + "/" + index);
                        Send(50, 145, slot, index);
                        break;
                    }
                    case 135: // read log record at address a: a = 0 is the newest, 1023 the one before...
                    {
                        byte low = p(0), high = p(1);
                        int age = (LogSize - (low + 256 * high) % LogSize) % LogSize;
                        if (age < Log.Count)
                        {
                            var e = Log[Log.Count - 1 - age];
                            Send(50, 135, low, high, (byte) e.Time, (byte) (e.Time >> 8), (byte) (e.Time >> 16),
                                 (byte) (e.Time >> 24), e.Code, e.Zone);
                        }
                        else Send(50, 135, low, high);
                        Say("135 read log " + (low + 256 * high) + (age < Log.Count ? "" : ": empty"));
                        break;
                    }
                    case 133: // set time
                    {
                        uint t = (uint) (p(0) | p(1) << 8 | p(2) << 16 | p(3) << 24);
                        clockBase = t;
                        clockSetAt = Seconds;
                        AddEvent(5, 0);
                        Say("133 set clock " + ClockText(t));
                        Send(50, 133);
                        break;
                    }
                    case 146: // factory reset
                        DefaultRecords();
                        Keys.Clear();
                        AddEvent(6, 0);
                        busyUntil = Seconds + 1;
                        Say("146 factory reset");
                        Send(50, 146);
                        break;
                    case 160: // reboot
                        AddEvent(7, 0);
                        busyUntil = Seconds + 1;
                        Say("160 reboot");
                        Send(50, 160);
                        break;
                    case 159: // system info
                        Say("159 system info");
                        Send(50, 159, 1, Records[40][0], 3, 12, 2, 1);
                        break;
                    case 164: // info of line n
                    {
                        byte n = p(0);
                        int r = 129 + n - 1;
                        byte code = n >= 1 && n <= 31 && r < RecordCount ? Records[r][0] : (byte) 0;
                        Say("164 info of line " + n);
                        Send(50, 164, n, code, 3, 12, 2, 1);
                        break;
                    }
                    default:
                        Say("unknown cmd " + cmd + ": " + Hex(f));
                        break;
                }
            }
        }
    }
}
