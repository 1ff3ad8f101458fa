/*
 * Filters key presses in WinForms text boxes by setting KeyPressEventArgs.Handled, so a refused
 * character never reaches the box, and backspace is accepted in every branch. CheckInput first
 * applies a general length cap and then picks a character rule from an InputValueType mode.
 * CheckHexInput and CheckBinaryInput are standalone filters for hex digits and bits, each with its
 * own cap. The hex paths also rewrite e.KeyChar to an uppercase Latin digit, and the hex and
 * binary paths clear a selected range before their length test so overtyping works. Each method is
 * meant to be called from a KeyPress handler with the event it received.
 */
using System;
using System.Windows.Forms;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Класс, описывающий ограничение ввода в TextBox-контрольный объект
    /// </summary>
    public static class TextBoxInputCheck
    {
        /// <summary>
        /// Проверка ввода
        /// </summary>
        /// <param name="textBox">Ссылка на текстовое поле</param>
        /// <param name="e">События нажатия на клавишу</param>
        /// <param name="mode">Режим работы(тип вводимых данных)</param>
        public static void CheckInput(TextBox textBox, KeyPressEventArgs e, InputValueType mode, int maxLength = 10000)
        {
            // Becomes e.Handled at the end: true swallows the key and false lets the box insert
            // it, so every branch only decides this flag.
            bool isExceptionalSituation = false;

            char symbol = e.KeyChar;

            // Length cap for all modes: with maxLength 4 and "1234" in the box, every key but
            // backspace is refused, while the default of 10000 leaves only the mode rules in
            // effect.
            if ((textBox.Text.Length > maxLength - 1) && (symbol != (char)Keys.Back))
                isExceptionalSituation = true;
            else
                switch (mode)
                {
                    case InputValueType.UnsignedInt:
                        // char.IsDigit accepts any Unicode decimal digit, not only 0–9; no sign or
                        // separator can be typed in this mode.
                        if (!char.IsDigit(symbol) && (symbol != (char)Keys.Back)) isExceptionalSituation = true;
                        break;

                    case InputValueType.Int:
                        // A minus is allowed only while the box is empty, so "-" then "5" gives
                        // "-5", but "5" then "-" is refused, and a second "-" after the first is
                        // refused too.
                        if (textBox.Text.Length > 0)
                        {
                            if (!char.IsDigit(symbol) && (symbol != (char)Keys.Back)) isExceptionalSituation = true;
                        }
                        else
                        {
                            if (!char.IsDigit(symbol) && symbol != '-' && (symbol != (char)Keys.Back)) isExceptionalSituation = true;
                        }
                        break;
                    // Allows one decimal separator, either ',' or '.', plus an optional minus
                    // typed into an empty box.
                    case InputValueType.Float:
                        if (textBox.Text.Length != 0)
                        {
                            // A second separator of either kind is refused: with "3.1" in the box,
                            // both ',' and '.' are swallowed.
                            if ((textBox.Text.IndexOf(",") >= 0 || textBox.Text.IndexOf(".") >= 0) && (symbol == ',' || symbol == '.'))
                            {
                                isExceptionalSituation = true;
                            }
                            else if (textBox.Text.IndexOf("-") == 0 && ((textBox.Text.Length == 1)) && (symbol == ',' || symbol == '.'))
                            {
                                // A separator right after a lone minus is refused, so "-" cannot
                                // become "-." or "-,", and a digit has to come first.
                                isExceptionalSituation = true;
                            }
                            else
                            {
                                // Once text exists, '-' is rejected, so a minus can only be the first
                                // character, as in the Int mode.
                                isExceptionalSituation = (!char.IsDigit(symbol) && symbol != '.' && symbol != ',' && symbol != (char)Keys.Back);
                            }
                        }
                        else
                            isExceptionalSituation = (!char.IsDigit(symbol) && symbol != '-' && (symbol != (char)Keys.Back));
                        break;
                    // Same hex filter as CheckHexInput, but with a fixed four-character limit
                    // instead of maxLength.
                    case InputValueType.HexValue:
                        switch (symbol)
                        {
                            // Each Latin letter A–F, and the Cyrillic letter on the same key of
                            // the Russian layout, in either case, is turned into the uppercase
                            // Latin digit. Writing e.KeyChar makes the box insert that
                            // replacement, and updating symbol lets the checks below see it.
                            case 'ф':
                            case 'Ф':
                            case 'a':
                            case 'A':
                                symbol = e.KeyChar = 'A';
                                break;

                            case 'и':
                            case 'И':
                            case 'b':
                            case 'B':
                                symbol = e.KeyChar = 'B';
                                break;

                            case 'с':
                            case 'С':
                            case 'c':
                            case 'C':
                                symbol = e.KeyChar = 'C';
                                break;

                            case 'в':
                            case 'В':
                            case 'd':
                            case 'D':
                                symbol = e.KeyChar = 'D';
                                break;

                            case 'у':
                            case 'У':
                            case 'e':
                            case 'E':
                                symbol = e.KeyChar = 'E';
                                break;

                            case 'а':
                            case 'А':
                            case 'f':
                            case 'F':
                                symbol = e.KeyChar = 'F';
                                break;
                        }

                        // After mapping, anything other than a digit, backspace or A–F is refused,
                        // for example 'g'.
                        if (!char.IsDigit(symbol) && symbol != (char)Keys.Back && symbol != 'A' &&
                            symbol != 'B' && symbol != 'C' && symbol != 'D' && symbol != 'E' && symbol != 'F')
                            isExceptionalSituation = true;

                        // A valid key first clears the selection, so typing over selected text
                        // replaces it instead of being blocked by the length check below.
                        // Backspace is left to the box, which deletes the selection itself.
                        if (textBox.SelectedText.Length != 0 && !isExceptionalSituation && symbol != (char)Keys.Back)
                        {
                            textBox.SelectedText = "";
                        }
                        // Caps the hex text at four characters, so at "FFFF" only backspace
                        // passes, unless a selection was just cleared above and shortened the text
                        // first.
                        if (textBox.Text.Length > 3)
                            if (symbol != (char)Keys.Back)
                                isExceptionalSituation = true;

                        break;
                }
            e.Handled = isExceptionalSituation;
        }

        /// <summary>
        /// Hex digit filter for a box of at most maxLength characters, four by default; letters are
        /// mapped exactly as in the HexValue mode.
        /// </summary>
        public static void CheckHexInput(TextBox textBox, KeyPressEventArgs e, int maxLength = 4)
        {
            bool isExceptionalSituation = false;

            char symbol = e.KeyChar;
            switch (symbol)
            {
                case 'ф':
                case 'Ф':
                case 'a':
                case 'A':
                    symbol = e.KeyChar = 'A';
                    break;

                case 'и':
                case 'И':
                case 'b':
                case 'B':
                    symbol = e.KeyChar = 'B';
                    break;

                case 'с':
                case 'С':
                case 'c':
                case 'C':
                    symbol = e.KeyChar = 'C';
                    break;

                case 'в':
                case 'В':
                case 'd':
                case 'D':
                    symbol = e.KeyChar = 'D';
                    break;

                case 'у':
                case 'У':
                case 'e':
                case 'E':
                    symbol = e.KeyChar = 'E';
                    break;

                case 'а':
                case 'А':
                case 'f':
                case 'F':
                    symbol = e.KeyChar = 'F';
                    break;
            }

            if (!char.IsDigit(symbol) && symbol != (char)Keys.Back && symbol != 'A' &&
                symbol != 'B' && symbol != 'C' && symbol != 'D' && symbol != 'E' && symbol != 'F')
                isExceptionalSituation = true;

            // Uses the same selection handling as the HexValue mode and runs it before the length
            // test, so the test counts the shortened text.
            if (textBox.SelectedText.Length != 0 && !isExceptionalSituation && symbol != (char)Keys.Back)
            {
                textBox.SelectedText = "";
            }
            // With the default maxLength of 4, text of four or more characters refuses every key
            // but backspace.
            if ((textBox.Text.Length > maxLength - 1))
                if (symbol != (char)Keys.Back)
                    isExceptionalSituation = true;

            e.Handled = isExceptionalSituation;
        }

        /// <summary>
        /// Bit-string filter that lets through only '0', '1' and backspace, up to maxLength
        /// characters, eight by default, such as "10110011".
        /// </summary>
        public static void CheckBinaryInput(TextBox textBox, KeyPressEventArgs e, int maxLength = 8)
        {
            bool isExceptionalSituation = false;

            char symbol = e.KeyChar;

            if (symbol != '0' && symbol != '1' && symbol != (char)Keys.Back)
            {
                isExceptionalSituation = true;
            }

            if (textBox.SelectedText.Length != 0 && !isExceptionalSituation && symbol != (char)Keys.Back)
            {
                textBox.SelectedText = "";
            }
            // At the cap only backspace passes; a cleared selection above has already reduced
            // Text.Length.
            if ((textBox.Text.Length > maxLength - 1))
                if (symbol != (char)Keys.Back)
                    isExceptionalSituation = true;

            e.Handled = isExceptionalSituation;
        }

    }
}
