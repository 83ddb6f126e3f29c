namespace Base
{
    /// <summary>The names and numbers that describe the panel, its lines and its settings.</summary>
    public class DescriptionTypDevice
    {
        /// <summary>Status-strip name of a model, followed by its zone count; 5 is Тлфон_ЭРА.</summary>
        public static readonly string[] NameDevice = { "ГМ2, ШС: ", "ГМ5, ШС: ", "ГМ6, ШС: ", "ГМV3, ШС: ", "КУСТАР-11, ШС: ", "Тлфон ЭРА, ШС: " };
        /// <summary>Name of the device code the panel reports of itself (159); a line's code (164) is its TypeDeviceInputLineGMV2, named by NameInputLine.</summary>
        public static readonly string[] NameDeviceCode = { "Нет", "ГМ2" };
        public static readonly int[] SpedComPort = { 9600, 19200, 38400, 57600, 115200 };
        /// <summary>Channels of an auto-call phone; the last one means none.</summary>
        public static readonly string[] NameKanalDeviceAutamaticCall = { "Голос", "SMS", "Голос+SMS", "Нет" };
        public static readonly string[] NameRelayModule = { "Модуль 4 реле", "Модуль 8 реле", "Модуль 16 реле", "Нет" };
        /// <summary>The choices of the input-line combo, in TypeDeviceInputLineGMV2 order (Empty to Rele).</summary>
        public static readonly string[] NameInputLine = { "Не используется", "Блок Ключей", "Блок клавиатуры", "Порт Доступа", "Блок Автодозвона", "CA+LAN", "Блок Реле" };
        public static readonly string[] NameTypeSH = { "Не используется", "Охранный", "Пожарный", "Технологический", "Тревожный", "Входной", "Круглосуточный", "С задержкой", "Тихая тревога", "Неисправность" };
        public static readonly string[] NameTypeSHReduction = { "Не исп.", "Охр.", "Пож.", "Техн.", "Трев.", "Вход.", "Кругл.", "Задерж.", "Тих.", "Неиспр." };
        public static readonly string[] NameFlagSH = { "Автовзятие", "Перезапрос", "Фиксация тревоги", "Без права снятия", "Задержка на вход", "Звук при тревоге", "Наличие ключа ТМ", "Контроль обрыва" };
        public static readonly string[] NameTypeKey = { "Постановка/снятие", "Только постановка", "Только снятие", "Снятие под принуждением", "Открытие двери", "Сброс тревоги", "Управление реле", "Тревожный", "Патрульный", "Мастер-ключ" };
        public static readonly string[] NameTypeKeyReduction = { "П/С", "Пост.", "Снят.", "Принужд.", "Дверь", "Сброс", "Реле", "Трев.", "Патр.", "Мастер" };
        public static readonly string[] NameTypeRelay = { "Сирена", "Лампа", "Пульт", "Пожарная", "Неисправность", "Управляемое", "Выключено" };
        public static readonly string[] NameTypeRelayReduction = { "Сир.", "Лампа", "Пульт", "Пож.", "Неиспр.", "Упр.", "Выкл." };
        public static readonly string[] NameFlagSMS = { "SMS о тревоге", "SMS о взятии", "SMS о снятии", "SMS о неисправности", "SMS о питании", "SMS о балансе" };
        /// <summary>Events of the panel's log, by event code.</summary>
        public static readonly string[] NameEvent = { "Нет события", "Включение питания", "Запись конфигурации", "Запись ключа", "Удаление ключа", "Установка времени", "Сброс на заводские настройки", "Перезагрузка" };
    }
}
