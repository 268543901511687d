/*
 * Filters a full-name string down to the characters listed in AllovedChars and reports whether
 * anything was removed.
 */
using System.Text;

namespace Dorleria.IA_Testing.Groups_processing
{
    internal static class TextValidator
    {
        /// <summary>
        ///     Разрешённые в ФИО символы
        /// </summary>
        private const string AllovedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдеёжзийклмнопрстуфхцчшщъыьэюя-—' ()_";
        /// <summary>
        ///     Предотвращает чит, убирающий из ФИО все русские символы
        /// </summary>
        /// <param name="str">Строка ФИО</param>
        public static bool PreventCheeting(ref string str)
        {
            StringBuilder arr = new StringBuilder(str);
            bool hasInvalidChars = false;
            for (int i = 0; i < arr.Length; i++)
            {
                bool bIsValidChar = AllovedChars.Contains(arr[i].ToString());
                // A character survives only if it is in AllovedChars: letters outside the set and
                // non-letters such as digits are both removed, so "Ab1" becomes "Ab".
                if (char.IsLetter(arr[i]) || bIsValidChar)
                {
                    if (!bIsValidChar)
                    {
                        hasInvalidChars = true;
                        arr.Remove(i, 1);
                        // Stepping i back re-examines the character that shifted into position i
                        // after the removal.
                        --i;
                    }
                }
                else
                {
                    hasInvalidChars = true;
                    arr.Remove(i, 1);
                    --i;
                }
            }
            // For an empty or fully valid string, str is left unchanged and false is returned.
            if (hasInvalidChars)
                str = arr.ToString();
            return hasInvalidChars;
        }
    }
}
