namespace Base
{
    /// <summary>Models of the panel family the program configures.</summary>
    public enum TypeDeviceGM { Скала_22, GM5, GM6, GMV3, KUSTAR_11, Тлфон_ЭРА }

    /// <summary>The program's working modes (Config.ini [Setting] TypeProgram).</summary>
    public enum TypeProgramm { GM, Standard, Autoput, Grib, PcProgramm, SIMULATION }

    /// <summary>The configuration grid that the tree has selected.</summary>
    public enum TypeForums { GMMAIN, BlockBPO_GM, Shleif_GM, ShRelay_GM, ShKey_GM, KeyTM_GM, DopolnitKeyTM_GM, Delay_GM, Key_GM, Telefon_GM, Sms_GM, ShGSM_GM }

    /// <summary>Which window or operation a text, dialog or button update belongs to.</summary>
    public enum TypWindows { None, Automatically, DialogMessage, Form1, Form2, Generalplus, Log, Reboot, STATUSSTRIP, ToolStrip, WinConnect, WinMain, WinRead }

    public enum TypeActionForControl { Empty, ModifiButton }

    /// <summary>Steps of a progress dialog (DialogMessage, DialogLog).</summary>
    public enum StatusDialog { Start_Show, Max_Min, Text, Correct, OK, Finish_Show, Finish_Close }

    /// <summary>Colour of the port list: the state of the link.</summary>
    public enum LightComPort { Error, Connect, GREY_LIGHT, GREN_LIGHT, RED_LIGHT }

    public enum EnabledWindows { Config, Log, TypeKey }

    public enum TypeUpdateProgressBar { Config, Log, ControlMinMax }

    /// <summary>The software family a panel reports in its system information.</summary>
    public enum TypeDeviceSoft { GM2, GM3 }

    /// <summary>Zone (ШС) types; the value is the code sent in a zone record.</summary>
    public enum TypeShDevice { NOT_USED, DELETE, FIRE, TECHNOLOGY, ALARM, ENTRY, ROUND_THE_CLOCK, DELAY, SILENT, FAULT }

    /// <summary>
    /// What is connected to an input line; the value is the code sent in a line record (129 + line).
    /// A name that the code reads under another name is the same value.
    /// </summary>
    public enum TypeDeviceInputLineGMV2
    {
        NOT_DEFINED = -1, Empty = 0, Key = 1, TM = 2, Reader = 3, GM = 4, CA_LAN = 5, Rele = 6,
        BPO = 7, TermorRele = 8, EMIS3 = 9, LINE_10 = 10, LINE_8 = 11, LINE_12 = 12, LINE_20 = 13,
        LINE_KEY_8 = Key, Monoblock = TM, PortAccess = Reader, GSM = GM, OutRele = Rele, LINE_6 = Rele
    }
}
