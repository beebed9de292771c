using System.Collections.Generic;

public class CurrencyTable
{
    //! @brief Private dictionary of currency symbols and what they represent.
    static Dictionary<float, string> asciiToSymbolStringTable;

    //! @brief Initializes static data members.
    static CurrencyTable()
    {
        asciiToSymbolStringTable = new Dictionary<float, string>();

        asciiToSymbolStringTable.Add(8364, "EUR");
        asciiToSymbolStringTable.Add(163, "GBP");
        asciiToSymbolStringTable.Add(165, "JPY");
    }

    //! @brief Returns the currency code for the specified currency symbol.
    //! @param[in] s  A currency symbol (i.e. a single character) or any other currency string.
    //! @return  The currency code represented by this symbol, or the input itself when it is not a known symbol.
    public static string GetSymbolStringforCurrency(string s)
    {
        // Only single-character input is looked up; empty or longer strings come back unchanged,
        // and a null argument throws at the Length read.
        if (s.Length == 1)
        {
            foreach (char c in s)
            {
                // The char widens implicitly to float, so its numeric code is matched against the
                // float keys.
                if (asciiToSymbolStringTable.ContainsKey(c))
                {
                    return asciiToSymbolStringTable[c];
                }
            }
        }

        return s;
    }
}
