/*
 * Kinds of numeric input a value entry can take: float, signed, unsigned or hex.
 */
namespace SettingsValuesExchange
{
	public enum InputValueType
	{
		Float,
		Int,
		UnsignedInt,
		HexValue
	}
}
