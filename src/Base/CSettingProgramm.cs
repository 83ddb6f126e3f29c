/*
 * Keeps program settings in static fields loaded from the [Setting] section of Config.ini in
 * State.strPath_Direct, giving the defaults for a missing file or key. ReadSetting must run before
 * the getters, which until then return the field initializers. It also sets State.nIndexSpedPorta,
 * MenuLog and MenuProg directly. Only UpdateSoft is written back to the file.
 */
using System;

namespace Base
{
    /// <summary>The [Setting] section of Config.ini in the program folder; a missing file or key gives the default.</summary>
    public static class CSettingProgramm
    {
        const string Section = "Setting";
        static TypeProgramm m_TypeProgram = TypeProgramm.GM;
        static TypeDeviceGM m_TypeDevice = TypeDeviceGM.Скала_22;
        static bool m_bVisibleLogGM = true, m_bSaveReciveDataInFile, m_bUpdateSoft;

        static string PathConfig()
        {
            // Plain concatenation, so strPath_Direct must end with a path separator.
            return State.strPath_Direct + "Config.ini";
        }

        static bool ReadBool(string key, bool value)
        {
            // Only "1" counts as true, so "true" reads as false; the default is passed as "1" or
            // "0" so a missing key gives it back.
            return CReadAndSaveConfig.ReadValue(PathConfig(), Section, key, value ? "1" : "0") == "1";
        }

        static T ReadEnum<T>(string key, T value) where T : struct
        {
            T result;
            // An unknown name falls back to the default.
            return Enum.TryParse(CReadAndSaveConfig.ReadValue(PathConfig(), Section, key, value.ToString()), out result) ? result : value;
        }

        /// <summary>Reads the settings; called once at start.</summary>
        public static void ReadSetting()
        {
            m_TypeProgram = ReadEnum("TypeProgram", TypeProgramm.GM);
            m_TypeDevice = ReadEnum("TypeDevice", TypeDeviceGM.Скала_22);
            int speed;
            // An index into SpedComPort; text that doesn't parse or is outside 0 to 4 gives 4, for
            // example "7" gives 4, which is 115200.
            State.nIndexSpedPorta = int.TryParse(CReadAndSaveConfig.ReadValue(PathConfig(), Section, "SpeedPort", "4"), out speed) && speed >= 0 && speed < DescriptionTypDevice.SpedComPort.Length ? speed : 4;
            m_bVisibleLogGM = ReadBool("VisibleLogGM", true);
            m_bSaveReciveDataInFile = ReadBool("SaveReciveDataInFile", false);
            m_bUpdateSoft = ReadBool("UpdateSoft", false);
            MenuLog.bReadingLog = ReadBool("MenuLogReading", true);
            MenuLog.bHelp = ReadBool("MenuLogHelp", true);
            MenuLog.bExport = ReadBool("MenuLogExport", true);
            MenuProg.bSetTime = ReadBool("MenuProgSetTime", true);
        }

        public static TypeProgramm GetTypeProgram() { return m_TypeProgram; }

        public static TypeDeviceGM GetTypeDevice() { return m_TypeDevice; }

        public static bool IsVisibleLogGM() { return m_bVisibleLogGM; }

        public static bool IsSaveReciveDataInFile() { return m_bSaveReciveDataInFile; }

        public static bool GetUpdateSoft() { return m_bUpdateSoft; }

        public static void SetUpdateSoft(bool bUpdate)
        {
            m_bUpdateSoft = bUpdate;
            // The new value is stored and written to the file, so it lasts across runs.
            CReadAndSaveConfig.WriteValue(PathConfig(), Section, "UpdateSoft", bUpdate ? "1" : "0");
        }
    }
}
