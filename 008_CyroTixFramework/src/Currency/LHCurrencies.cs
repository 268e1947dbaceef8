/*
 * Currencies with fixed numeric values 151 to 169. Each member is tagged by CurrencyInfo with a
 * name, a three-letter ISO 4217 code and a display symbol, in that argument order.
 */
using CyroTix.Framework.Extensions;

namespace CyroTix.Framework.Currency
{
    /// <summary>
    /// The explicit values keep each member's number unchanged if members are added or reordered.
    /// </summary>
    public enum LHCurrencies
    {
        [CurrencyInfo("Euro", "EUR", "€")]
        Euro = 151,

        [CurrencyInfo("United States dollar", "USD", "$")]
        UsDollar = 152,

        /// <summary>
        /// ChineseYuan also uses the symbol ¥, so only the code tells the two apart.
        /// </summary>
        [CurrencyInfo("Japanese Yen", "JPY", "¥")]
        JapaneseYen = 153,

        [CurrencyInfo("Pound sterling", "GBP", "£")]
        BritishPound = 154,

        [CurrencyInfo("ruble", "RUB", "₽")]
        RussianRuble = 155,

        /// <summary>
        /// The symbol here repeats the code.
        /// </summary>
        [CurrencyInfo("Swiss francs", "CHF", "CHF")]
        SwissFrancs = 156,



        [CurrencyInfo("złoty ", "PLN", "zł")]
        PolishZloty = 157,

        [CurrencyInfo("real", "BRL", "R$")]
        BrazilianReal = 158,

        [CurrencyInfo("peso", "ARS", "arg$")]
        ArgentinianPeso = 159,

        [CurrencyInfo("Mexican peso", "MXN", "Mex$")]
        MexicanPeso = 160,


        [CurrencyInfo("Hungarian forint", "HUF", "Ft")]
        HungarianForint = 161,

        [CurrencyInfo("Canadian dollar", "CAD", "C$")]
        CanadianDollar = 162,

        [CurrencyInfo("Singapore dollar", "SGD", "S$")]
        SingaporeDollar = 163,

        [CurrencyInfo("rand", "ZAR", "R")]
        SouthAfricanRand = 164,

        [CurrencyInfo("Armenian dram", "AMD", "֏")]
        ArmenianDram = 165,

        [CurrencyInfo("Hong Kong dollar", "HKD", "HK$")]
        HongKongDollar = 166,

        [CurrencyInfo("Chinese yuan", "CNY", "¥")]
        ChineseYuan = 167,

        [CurrencyInfo("Turkish lira", "TRY", "₺")]
        TurkishLira = 168,

        [CurrencyInfo("Australian Dollar", "AUD", "A$")]
        AustralianDollar = 169,
    }
}
