/*
 * Turns a Modbus exception code from an error response into a readable message. Codes 1 to 4 get
 * their own text, and every other value, including 0, falls through to a general unknown-code
 * message.
 */
namespace ModbusRtuDriver
{
    public static class ModbusErrorCodesHelper
    {
        public static string GetInfo(byte code)
        {
            switch (code)
            {
                case 1:
                    return "Ошибка 01: неверный код функции.";
                case 2:
                    return "Ошибка 02: адрес недоступен.";
                case 3:
                    return "Ошибка 03: недопустимое значение.";
                case 4:
                    return "Ошибка 04: запрос не может быть обработан.";
                default:
                    break;
            }
            return "Ошибка: неизвестный код.";
        }
    }
}
