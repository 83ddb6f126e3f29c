namespace Base
{
    /// <summary>What the panel reported about itself (159) or a line (164).</summary>
    public class InfoDevice
    {
        public int nCodeDevice, nCounterSh, nNumberRevisionProgramSoft, nNumberProgramSoft, nNumberRevisionDevice, nNumberRevisionHardware;

        public InfoDevice Copy()
        {
            return (InfoDevice)MemberwiseClone();
        }
    }

    /// <summary>The system information of the connected panel.</summary>
    public static class InfoAboutDevice
    {
        static InfoDevice m_Info = new InfoDevice();

        public static InfoDevice GetAllInfoAboutDevice()
        {
            return m_Info.Copy();
        }

        public static void SetInfoDevice(InfoDevice info)
        {
            m_Info = info.Copy();
        }

        public static int GetCountSH()
        {
            return m_Info.nCounterSh;
        }

        public static string GetNameDeviceText()
        {
            return GetName(DescriptionTypDevice.NameDeviceCode, m_Info.nCodeDevice);
        }

        /// <summary>The name of a device code in a table of names, or the code itself.</summary>
        public static string GetName(string[] names, int code)
        {
            return code >= 0 && code < names.Length ? names[code] : "Код " + code;
        }

        public static TypeDeviceSoft GetNameTypeDevice()
        {
            return TypeDeviceSoft.GM2;
        }
    }
}
