namespace Base
{
    /// <summary>
    /// The flags and cursors of the exchange with the panel, shared by the form, the receive state
    /// machine and the data class.
    /// </summary>
    public static class State
    {
        public static string strPath_Direct;
        public static int nIndexSpedPorta;

        public static bool bLoadConfig, bLoadConfigDelay, bLoadKeyTM, bLoadKeyTMDelay, bLoadInfoAboutAllD;
        public static bool bSaveConfig, bSaveConfigDelay, bSaveConfigReg, bSaveFullConfig, bSaveKeyTM, bSaveBPO, bSaveBPOTM;
        public static bool bGetKeyFromDevice, bGetKeyFromBPODevice, bDeleteKeyTM;
        public static bool bGetInfoSystem, bGetInfoSystemDelay, bSchowDlgFrage, bOpenWindow;
        public static bool bReadLog, bTransledLog, bMessageError;
        public static bool bDefaultConfig, bResstDevice, bSetTimeDevice, bCloseDlgTime, bSetNumberSh;
        public static bool[] bAllowManagementThroughGSM = new bool[8];

        public static int nNumberSh, nNumberImemTM, offsetForSaveKey;
        public static int nSaveOldStateIndexSensor125, nSaveOldStateIndexDevice125;
        public static long lShowRecord, lAdrressRecord;

        /// <summary>First zone row of the relay grid and of the key grid.</summary>
        public static int usOffsetForShReleayGM = 11, usOffsetForShKeyGM = 12;
        /// <summary>Shift of the second zone group of the GSM phone grid (GM6 only).</summary>
        public static int m_nOffsetCountSettingGSMV3;

        /// <summary>Ends every operation and puts the cursors back.</summary>
        public static void ResetDefaultState(TypeDeviceGM type)
        {
            bLoadConfig = bLoadConfigDelay = bLoadKeyTM = bLoadKeyTMDelay = bLoadInfoAboutAllD = false;
            bSaveConfig = bSaveConfigDelay = bSaveConfigReg = bSaveKeyTM = bSaveBPO = bSaveBPOTM = false;
            bGetKeyFromDevice = bGetKeyFromBPODevice = bDeleteKeyTM = false;
            bGetInfoSystem = bGetInfoSystemDelay = bSchowDlgFrage = bOpenWindow = false;
            bReadLog = bTransledLog = bMessageError = false;
            bDefaultConfig = bResstDevice = bSetTimeDevice = bCloseDlgTime = bSetNumberSh = false;
            nNumberSh = 0;
            nNumberImemTM = 1;
            offsetForSaveKey = 0;
            nSaveOldStateIndexSensor125 = nSaveOldStateIndexDevice125 = 0;
            lShowRecord = lAdrressRecord = 0;
        }
    }
}
