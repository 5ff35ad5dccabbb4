/*
 * Computes a barcode check digit. Working from the right of the code, digits in odd positions are
 * tripled and the others are added once; the result is the gap from that sum up to the next
 * multiple of ten, returned as one character.
 */
using System;

namespace RenviRo.Tools
{
    public static class GetBarCodeCheckBitHelper
    {
        public static string GetCheckBit(string strCode)
        {
            //得到验证码
            string a = "x";         //为了使代码少许改动即可使用原公式，特在原条码后暂时增加x
            string b = strCode + a;    //增加x后的条码
            int odd_count = 0;      //奇数位的总数
            int even_count = 0;     //偶数位的总数

            int millennium_count;     //前面两项乘3的积
            int total_count;          // odd_count+even_count+millennium_count
            int left_count;           //个位没有进位的剩下的值
            int check_bit = 1;        //验证
            // The appended x is visited first, at check_bit 1, and both branches skip it. Any
            // non-digit in strCode makes Convert.ToInt32 throw.
            for (int i = b.Length - 1; i >= 0; i--)
            {
                if (check_bit % 2 == 0 && check_bit > 1)
                    odd_count = odd_count + Convert.ToInt32(b[i].ToString());
                else if (check_bit % 2 != 0 && check_bit >= 3)
                    even_count = even_count + Convert.ToInt32(b[i].ToString());
                check_bit++;
            }

            millennium_count = odd_count * 3;
            total_count = even_count + millennium_count;

            // Example: "12" gives odd 2, even 1 and a total of 7, so the result is 10 - 7 = 3.
            left_count = ((total_count / 10) + 1) * 10 - total_count;

            if (left_count == 10)
                left_count = 0;
            return left_count.ToString();
        }
    }
}
