using System;
using MASPware;

namespace AutoManager_core
{
    ///<summary>
    ///Sammlung verschiedener Techniken um Geldbetraege umzugehen.
    ///</summary>
    public class Money
    {
        ///<summary>
        ///Die einzige Aenderbare Variable in Money um einen Betrag darzustellen.
        ///</summary>
        private double value;
        /// <summary>
        /// Betrag
        /// </summary>
        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }
        ///<summary>
        ///Variable die eine Waehrung widerspiegelt von der Money.value ausgeht.
        ///</summary>
        private Currency currency = Config.StandardCurrency;
        /// <summary>
        /// Währung die den Betrag widerspiegelt.
        /// </summary>
        public Currency Currency
        {
            get
            {
                // A null currency falls back to whatever the standard currency is at the moment of
                // reading.
                if (currency == null)
                    return Config.StandardCurrency;
                else
                    return currency;
            }
        }
        ///<summary>
        ///Konstruktor mit Hilfe eines double und einer Waehrung
        ///</summary>
        public Money(double value, Currency currency)
        {
            this.value = value;
            this.currency = currency;
            if(this.currency == null)
                this.currency = Config.StandardCurrency;
        }
        ///<summary>
        ///Liefert den Betrag unveraendert zurueck.
        ///</summary>
        public Money ToStandardCurrency()
        {
            // No conversion takes place and ExchangeRate is not used. The same instance comes
            // back, so setting Value on the result changes this object.
            return this;
        }
        ///<summary>
        ///Gibt eine String der Form "Wert Waehrungskuerzel" zurueck
        ///</summary>
        public static String FormatMoneyLong(Money money)
        {
            // The value is rounded to two places first. Only positive values get a '+'; zero shows
            // no sign.
            String val = "" + Math.Round(money.Value, 2);
            if (money.Value > 0)
                val = "+" + Math.Round(money.Value, 2);
            // This relies on Core.GetFloatPointCharacter matching the separator of the default
            // number-to-string conversion. With '.', 3 becomes "+3.00", and 3.5 becomes "+3.500",
            // which is then cut to "+3.50".
            if (val.LastIndexOf(Core.GetFloatPointCharacter()) < 0)
            {
                val = val + Core.GetFloatPointCharacter() + "00";
            }
            else
            {
                val = val + "00";
                val = val.Substring(0, val.LastIndexOf(Core.GetFloatPointCharacter()) + 3);
            }

            // EN puts the short name before the value; other languages put it after.
            if (Config.LangID.Equals("EN"))
                val = money.Currency.ShortName + " " + val;
            else
                val = val + " " + money.Currency.ShortName;
            return val;
        }
        ///<summary>
        ///Gibt ein String der Form "Wert Waehrungszeichen" zurueck
        ///</summary>
        public static String FormatMoneyShort(Money money)
        {
            String val = "" + Math.Round(money.Value, 2);
            if (money.Value > 0)
                val = "+" + Math.Round(money.Value, 2);
            if (val.LastIndexOf(Core.GetFloatPointCharacter()) < 0)
            {
                val = val + Core.GetFloatPointCharacter() + "00";
            }
            else
            {
                val = val + "00";
                val = val.Substring(0, val.LastIndexOf(Core.GetFloatPointCharacter()) + 3);
            }
            // The sign is attached without a space, before the value for EN and after it
            // otherwise.
            if (Config.LangID.Equals("EN"))
                val = money.Currency.Sign + val;
            else
                val = val + money.Currency.Sign;
            return val;
        }
        /// <summary>
        /// Liefert einen Mit den Wert und der Waehrungsinformation als String zurück.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                if (Config.LangID.Equals("EN"))
                {
                    // This reads the field rather than the Currency property. A null currency
                    // throws, and the catch returns only the rounded number. Decimals are not
                    // padded, so 3.5 gives "3.5".
                    return currency.ShortName + " " + Math.Round(value, 2);
                }
                else
                {
                    return Math.Round(value, 2) + " " + currency.ShortName;
                }
            }
            catch (Exception ex)
            {
                return "" + Math.Round(value, 2);
            }
        }
        public String ToAbsString()
        {
            if (Config.LangID.Equals("EN"))
            {
                // The sign is dropped, so -12.5 and 12.5 both give "12.5". There is no fallback
                // for a null currency here.
                return currency.ShortName + " " + Math.Round(Math.Abs(value), 2);
            }
            else
            {
                return Math.Round(Math.Abs(value), 2) + " " + currency.ShortName;
            }
        }
    }
}
