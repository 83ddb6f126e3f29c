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
            return GetNameDeviceCode(m_Info.nCodeDevice);
        }

        public static string GetNameDeviceCode(int code)
        {
            return code >= 0 && code < DescriptionTypDevice.NameDeviceCode.Length ? DescriptionTypDevice.NameDeviceCode[code] : "Код " + code;
        }

        public static TypeDeviceSoft GetNameTypeDevice()
        {
            return TypeDeviceSoft.GM2;
        }
    }
}
