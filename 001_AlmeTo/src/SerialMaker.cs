/*
 * Derives two codes from character arithmetic against fixed keys: one from the operating system
 * serial number reported by WMI, and one from any string passed in, such as the first code. Each
 * is built from a weighted sum of character-code products over every pair of input and key
 * characters. The sum's decimal text then has each digit swapped for a token, and a second
 * weighted sum over that text is added onto the first. makeSerialNo returns the final sum as
 * decimal digits, while makePassNo encodes it in base 62 through changeStr. No randomness is
 * involved, so the same input always yields the same code.
 */
using System;
using System.Management;

namespace AlmeTo
{
    class SerialMaker
    {
        public string makeSerialNo()
        {
            string no = "";

            // The SerialNumber values of all instances WMI returns are concatenated. If the
            // property is null, ToString throws.
            ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                no += mo["SerialNumber"].ToString();
            }

            char[] c1 = no.ToCharArray();
            string key = "SERIAL_SALT_PLACEHOLDER";
            char[] c2 = key.ToCharArray();


            // A decimal holds the sum exactly to about 28 digits. If a product or the total goes
            // beyond decimal range, an OverflowException ends the call.
            decimal D = new decimal(0);
            for (int i = 0; i < c1.Length; i++)
            {
                for (int j = 0; j < c2.Length; j++)
                {
                    // The weight j*i+1 makes position matter. For example, at i=2 and j=3 a
                    // character pair counts 7 times, while every pair in row i=0 counts once.
                    D += Convert.ToDecimal(Convert.ToInt32(c1[i])) * Convert.ToDecimal(Convert.ToInt32(c2[j])) * Convert.ToDecimal(j * i + 1 );
                }
            }

            for (int i = 0; i < c1.Length; i++)
            {
                for (int j = 0; j < c2.Length; j++)
                {
                    // Math.Pow(i, j) is 1 whenever j is 0, including 0^0, so every input character
                    // adds its plain products once more. Converting the double to decimal keeps 15
                    // significant digits.
                    D += Convert.ToDecimal(Convert.ToInt32(c1[i])) * Convert.ToDecimal(Convert.ToInt32(c2[j])) * Convert.ToDecimal(Math.Pow(Convert.ToDouble(i), Convert.ToDouble(j)));
                }
            }
            no = D.ToString();
            // Each Replace runs on the result of the previous one, turning the sum's digits into a
            // longer text whose character codes feed the next loop.
            no = no.Replace("0", "bEcOWN");
            no = no.Replace("1", "pQQa3,");
            no = no.Replace("2", "heEEmo");
            no = no.Replace("3", "dmeEOA");
            no = no.Replace("4", "melDEM");
            no = no.Replace("5", "QSO#)#");
            no = no.Replace("6", "MMAwcO");
            no = no.Replace("7", "dmsear");
            no = no.Replace("8", "MELAQS");
            no = no.Replace("9", "AAMJEm");

            c1 = no.ToCharArray();

            // D is not reset, so this unweighted sum is added onto the earlier total.
            for (int i = 0; i < c1.Length; i++)
            {
                for (int j = 0; j < c2.Length; j++)
                {
                    D += Convert.ToDecimal(Convert.ToInt32(c1[i])) * Convert.ToDecimal(Convert.ToInt32(c2[j]));
                }
            }
            no = D.ToString();

            return no;
        }
        public string makePassNo(string sno)
        {
            string key = "PASS_SALT_PLACEHOLDER";
            string convkey ="";

            char[] c1 = key.ToCharArray();
            char[] c2 = sno.ToCharArray();

            decimal D = new decimal(0);

            // The scheme matches makeSerialNo, but the fixed key is the outer string and the
            // weight is j+i+1, for example 3 at i=1 and j=1.
            for (int i = 0; i < c1.Length; i++)
            {
                for (int j = 0; j < c2.Length; j++)
                {
                    D += Convert.ToDecimal(Convert.ToInt32(c1[i])) * Convert.ToDecimal(Convert.ToInt32(c2[j])) * Convert.ToDecimal(j+i+1);
                }
            }

            convkey = D.ToString();
            convkey = convkey.Replace("0", "WomW9M3");
            convkey = convkey.Replace("1", "k;anerg");
            convkey = convkey.Replace("2", "OEla?Eh");
            convkey = convkey.Replace("3", "APMenaw");
            convkey = convkey.Replace("4", "+OEFnOE");
            convkey = convkey.Replace("5", "JHOmHLh");
            convkey = convkey.Replace("6", "L90jU(n");
            convkey = convkey.Replace("7", "+e4n)jn");
            convkey = convkey.Replace("8", "O2hgq#$");
            convkey = convkey.Replace("9", "IRoHaNi");

            c2 = convkey.ToCharArray();

            for (int i = 0; i < c1.Length; i++)
            {
                for (int j = 0; j < c2.Length; j++)
                {
                    // This pass weights by (j+1)^(i+1) through rj, which grows quickly with key
                    // length. Long inputs can therefore exceed decimal range and make rj or the
                    // sum throw.
                    D += Convert.ToDecimal(Convert.ToInt32(c1[i])) * Convert.ToDecimal(Convert.ToInt32(c2[j])) * rj(Convert.ToDecimal(j+1), Convert.ToDecimal(i+1));
                }
            }
            convkey = changeStr(D);
            return convkey;
        }
       /// <summary>
       /// Converts a non-negative whole value to base 62, least significant digit first. For 125:
       /// 125 % 62 = 1, then 125/62 truncates to 2, and 2 % 62 = 2, so the output is chika(1)
       /// followed by chika(2). Zero yields an empty string.
       /// </summary>
       public string changeStr(decimal de)
       {
           string en = "";
           while (de != 0)
			{
               en += chika(Convert.ToInt32(de % Convert.ToDecimal(62)));

               de = rd(de / 62, 0);
			}

           return en;
       }
       /// <summary>
       /// Truncates toward zero at k decimal places by flooring positive values and taking the
       /// ceiling of the rest. With k = 0 it drops the fraction, so 2.016 becomes 2.
       /// </summary>
       private decimal rd(decimal s, int k)
       {
           decimal x = Convert.ToDecimal(Math.Pow(10, k));
           return s > 0 ? Math.Floor(s * x) / x : Math.Ceiling(s * x) / x;
       }
       /// <summary>
       /// Raises x to the power y through double. A result beyond decimal range fails the
       /// conversion and is rethrown as a plain Exception with an empty message, losing the
       /// original exception type.
       /// </summary>
       private decimal rj(decimal x, decimal y)
       {
           decimal nax = new decimal(0);

           try
           {
               nax = Convert.ToDecimal(Math.Pow(Convert.ToDouble(x), Convert.ToDouble(y)));
           }
           catch (Exception e)
           {
               throw new Exception("");
           }
           return nax;
       }

       /// <summary>
       /// Maps each value from 0 to 61 to a one-character string, giving changeStr its digit set.
       /// Values outside that range return an empty string.
       /// </summary>
       private string chika(int de)
       {
            switch (de)
            {
                case 0:
                    return "Q";
                case 1:
                    return "d";
                case 2:
                    return "9";
                case 3:
                    return "u";
                case 4:
                    return "B";
                case 5:
                    return "v";
                case 6:
                    return "E";
                case 7:
                    return "k";
                case 8:
                    return "8";
                case 9:
                    return "5";
                case 10:
                    return "t";
                case 11:
                    return "0";
                case 12:
                    return "w";
                case 13:
                    return "W";
                case 14:
                    return "c";
                case 15:
                    return "s";
                case 16:
                    return "R";
                case 17:
                    return "f";
                case 18:
                    return "A";
                case 19:
                    return "l";
                case 20:
                    return "T";
                case 21:
                    return "h";
                case 22:
                    return "1";
                case 23:
                    return "a";
                case 24:
                    return "V";
                case 25:
                    return "x";
                case 26:
                    return "N";
                case 27:
                    return "S";
                case 28:
                    return "r";
                case 29:
                    return "i";
                case 30:
                    return "K";
                case 31:
                    return "Y";
                case 32:
                    return "m";
                case 33:
                    return "b";
                case 34:
                    return "D";
                case 35:
                    return "P";
                case 36:
                    return "e";
                case 37:
                    return "L";
                case 38:
                    return "U";
                case 39:
                    return "q";
                case 40:
                    return "Z";
                case 41:
                    return "F";
                case 42:
                    return "n";
                case 43:
                    return "4";
                case 44:
                    return "M";
                case 45:
                    return "g";
                case 46:
                    return "J";
                case 47:
                    return "X";
                case 48:
                    return "o";
                case 49:
                    return "2";
                case 50:
                    return "I";
                case 51:
                    return "y";
                case 52:
                    return "6";
                case 53:
                    return "G";
                case 54:
                    return "C";
                case 55:
                    return "j";
                case 56:
                    return "7";
                case 57:
                    return "O";
                case 58:
                    return "p";
                case 59:
                    return "3";
                case 60:
                    return "z";
                case 61:
                    return "H";

            }
            return "";
        }
    }
}
