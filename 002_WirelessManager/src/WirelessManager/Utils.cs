using System;
using System.Windows;
using Quavilor.Phone.Native;

namespace WirelessManager
{
    public class Utils
    {
        
        private Utils()
        { }

        /**
        * Returns true if 'guidStr' is a valid guid param 
        * false otherwise 
        */
        public static Boolean IsGuid(string guidStr)
        {
            // Accepts only the braced 38-character form, for example
            // "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}", with hyphens at positions 9, 14, 19 and
            // 24.
            Boolean ret = false;

            int len = 0;
            int i = 0;

            if (guidStr == null)
            {
                return ret;
            }

            len = guidStr.Length;
            if (len != 38 || guidStr[0] != '{' || guidStr[len - 1] != '}')
            {
                return ret;
            }

            // Check for number of "[0-9a-fA-F]" in the string and the position of hyphens '-' in the string
            for (i = 0; i < len; ++i)
            {
                if (guidStr[i] == '{' && (i != 0))
                {
                    return ret;
                }
                if (guidStr[i] == '}' && i != (len - 1))
                {
                    return ret;
                }

                // Hyphens must stand at exactly these positions, and every other inner character
                // must be a hex digit.
                if ((guidStr[i] == '-') != (i == 9 || i == 14 || i == 19 || i == 24))
                {
                    return ret;
                }
                if (!(Utils.IsHexadecimalDigit(guidStr[i])) && guidStr[i] != '-' &&
                     guidStr[i] != '{' && guidStr[i] != '}')
                {
                    return ret;
                }
            }

            ret = true;

            return ret;
        }
        
        public static Boolean IsHexadecimalDigit(char ch)
        {
            // Only ASCII hex digits count; full-width or other Unicode digits are rejected.
            if ((ch >= '0' && ch <= '9') ||
                (ch >= 'a' && ch <= 'f') ||
                (ch >= 'A' && ch <= 'F'))
            {
                return true;
            }

            return false;
        }
    }
}
