namespace ConfiguratorLpg.Data
{
    /// <summary>
    /// Настройка выхода на связь в заданное время
    /// </summary>
    public class LpgSessionSetting
    {
        public int Id { get; set; }
        public ushort UseSessionModbusAddress { get; set; }
        public ushort TimeOfSessionModbusAddress { get; set; }
    }
}
