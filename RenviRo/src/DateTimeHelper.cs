/*
 * Spells a date in Chinese numerals: the year digit by digit, then month and day as spoken
 * numbers, joined with 年, 月 and 日.
 */
using System;
using System.Text;

namespace RenviRo
{
    /// <summary>
    /// 日期转中文大写
    /// </summary>
    public class DateTimeHelper
    {
        private static readonly string[] digits = { "〇", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        /// <summary>
        /// 如 2026-12-14 转为 二〇二六年十二月十四日
        /// </summary>
        public string dateToUpper(DateTime date)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in date.Year.ToString())
            {
                // c - '0' turns each year digit character into its index in digits, so 2026 gives
                // four lookups.
                sb.Append(digits[c - '0']);
            }
            sb.Append("年").Append(NumberToUpper(date.Month)).Append("月").Append(NumberToUpper(date.Day)).Append("日");
            return sb.ToString();
        }

        /// <summary>
        /// 1-31 转中文：十、十二、二十、二十一
        /// </summary>
        private static string NumberToUpper(int number)
        {
            int tens = number / 10;
            int units = number % 10;
            // A tens digit of 1 is written as 十 alone, so 12 becomes 十 followed by 二.
            string text = tens == 0 ? "" : (tens == 1 ? "" : digits[tens]) + "十";
            // A zero units digit is dropped after tens, so 20 gives 二十; a lone 0 would still give
            // 〇.
            return units == 0 && tens > 0 ? text : text + digits[units];
        }
    }
}
