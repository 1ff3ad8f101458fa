namespace ConfiguratorLpg.Data
{
    /// <summary>
    /// Настройка SMS: телефон и флаг передачи аварийной SMS
    /// </summary>
    public class LpgSmsSetting
    {
        public int Id { get; set; }
        public ushort PhoneNumberModbusAddress { get; set; }
        public ushort AlarmSmsModbusAddress { get; set; }
    }
}
