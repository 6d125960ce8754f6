/*
 * Turns BigInteger amounts into short strings of about three significant figures. Values under
 * 100,000 get one thousands comma; larger ones are divided down to a 3–5 digit integer with
 * divForClass, then a decimal point is placed and a K, M, B or T suffix, or an E exponent from
 * 10^15 up, is added.
 */
using System.Numerics;

public class CurrencyManager
{
    public const int CURRENCY_COUNT = 6;

    public static string[] numClassLabels;
    public static BigInteger[] divForClass;
    static CurrencyManager()
    {
        numClassLabels = new string[] {"", "K", "M", "B", "T", "Q", "QQ", "QQQ"};
        divForClass = new BigInteger[numClassLabels.Length];
        divForClass[0] = 1;
        for (int i = 1; i < divForClass.Length; i++) {
            // Divisor 10^(3i-2) leaves 3–5 digits: K divides by 10, M by 10^4, B by 10^7, T by
            // 10^10.
            divForClass[i] = BigInteger.Pow(10, i * 3 - 2);
        }
    }

    public static string GetBigIntForDisplay(BigInteger bigInt)
    {
        string thousandsSep = ",";
        string decimalSep = ".";
        if (bigInt.IsZero)
        {
            return "0";
        }
        if (bigInt < 100000)
        {
            string retStr = bigInt.ToString();
            if (retStr.Length > 3)
            {
                // Below 100,000 there are at most five digits, so one comma is enough: 12345 gives
                // "12,345".
                retStr = retStr.Substring(0, retStr.Length - 3) + thousandsSep + retStr.Substring(retStr.Length - 3);
            }
            return retStr;
        }

        //numClass is selected to support ~3 significant figures 
        BigInteger largeDisplay; 
        string classLabel;
        if (bigInt < 1000000)
        {
            largeDisplay = bigInt / divForClass[1]; //K
            classLabel = numClassLabels[1]; //K
        }
        else if (bigInt < 1000000000)
        {
            largeDisplay = bigInt / divForClass[2]; //M
            classLabel = numClassLabels[2]; //M
        }
        else if (bigInt < 1000000000000)
        {
            largeDisplay = bigInt / divForClass[3]; //B
            classLabel = numClassLabels[3]; //B
        }
        else if (bigInt < 1000000000000000)
        {
            largeDisplay = bigInt / divForClass[4]; //T
            classLabel = numClassLabels[4]; //T
        }
        else
        {
            // Beyond the T range the exponent comes from the digit count, e.g. 1.5e15 gives 150
            // after division and "1.50E15".
            double log10Val = System.Math.Floor(BigInteger.Log10(bigInt));
            largeDisplay = bigInt / BigInteger.Pow(10, (int)log10Val - 2);
            classLabel = "E" + log10Val;
        }


        string largeDisplayStr = largeDisplay.ToString();
        string repValue;
        // Three digits read as X.YZ, four as XY.Z, five as XYZ: 1,234,567 gives "1.23M",
        // 12,345,678 "12.3M", 123,456,789 "123M".
        if (largeDisplay < 1000)
        {
            repValue = largeDisplayStr.Substring(0, largeDisplayStr.Length - 2) + decimalSep + largeDisplayStr.Substring(largeDisplayStr.Length - 2);
        }
        else if (largeDisplay < 10000)
        {
            repValue = largeDisplayStr.Substring(0, largeDisplayStr.Length - 2) + decimalSep + largeDisplayStr.Substring(largeDisplayStr.Length - 2, 1);
        }
        else
        {
            repValue = largeDisplayStr.Substring(0, largeDisplayStr.Length - 2);
        }

        return repValue + classLabel;
    }
}
