using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Base
{
    /// <summary>Low and high byte of a log address or a limit.</summary>
    public struct ItemsLog
    {
        public int low;
        public int higt;
    }

    /// <summary>The serial ports of this computer and the panel's acknowledge frame.</summary>
    public class Port
    {
        /// <summary>Acknowledge: 170, 0, 50, sequence, 1, 128, crc.</summary>
        public byte[] ArrayOk = { 170, 0, 50, 0, 1, 128, 0 };

        /// <summary>The ports listed last, which GetNameComPort indexes as the port combo shows them.</summary>
        string[] m_Names = new string[0];

        public string[] GetPortNames()
        {
            m_Names = SerialPort.GetPortNames();
            Array.Sort(m_Names, StringComparer.Ordinal);
            return m_Names;
        }

        public string GetNameComPort(int index)
        {
            return index >= 0 && index < m_Names.Length ? m_Names[index] : null;
        }
    }

    /// <summary>Static handles of the main window's parts that other classes update.</summary>
    public static class Hwnd
    {
        public static StatusStrip m_StatusStrip;
        /// <summary>The grid of the open "information about blocks" dialog, filled from the 164 answers.</summary>
        public static DataGridView m_GridInfAboutDevice;
    }

    /// <summary>Which log-tab actions the [Setting] section of Config.ini offers.</summary>
    public static class MenuLog
    {
        public static bool bReadingLog = true, bHelp = true, bExport = true;
    }

    /// <summary>Which configuration-tab actions the [Setting] section of Config.ini offers.</summary>
    public static class MenuProg
    {
        public static bool bSetTime = true;
    }

    /// <summary>Finds an open window on the X display by its title.</summary>
    public static class Descrip
    {
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);

        public static bool FindDescription(string strTitle, string strClass)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                return Find(display, XDefaultRootWindow(display), strTitle);
            }
            finally
            {
                XCloseDisplay(display);
            }
        }

        static bool Find(IntPtr display, IntPtr window, string strTitle)
        {
            IntPtr name;
            if (XFetchName(display, window, out name) != 0 && name != IntPtr.Zero)
            {
                bool found = Marshal.PtrToStringAnsi(name) == strTitle;
                XFree(name);
                if (found)
                {
                    return true;
                }
            }
            IntPtr root, parent, children;
            int count;
            if (XQueryTree(display, window, out root, out parent, out children, out count) == 0)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < count; i++)
                {
                    if (Find(display, Marshal.ReadIntPtr(children, i * IntPtr.Size), strTitle))
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                if (children != IntPtr.Zero)
                {
                    XFree(children);
                }
            }
        }
    }

    /// <summary>Writes the program's four logs as text files in the program folder.</summary>
    public static class CError
    {
        static readonly object locker = new object();

        static void Write(string file, string text)
        {
            lock (locker)
            {
                File.AppendAllText(Path.Combine(State.strPath_Direct ?? AppDomain.CurrentDomain.BaseDirectory, file), DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff ") + text + Environment.NewLine);
            }
        }

        public static void WriteErrorFile(Exception e, bool isAddSTackTrace = false)
        {
            Write("Error.txt", e.Message + (isAddSTackTrace ? Environment.NewLine + e.StackTrace : ""));
        }

        public static void WriteProtocolFile(string text) { Write("Protocol.txt", text); }

        public static void WriteDebugeProtocolFile(string text) { Write("DebugProtocol.txt", text); }

        public static void WriteRecivelFile(string text) { Write("ReciveData.txt", text); }
    }
}
