using System;
using MASPware;

namespace AutoManager_core
{
    /// <summary>
    /// Repräsentiert eine Währung.
    /// </summary>
    public class Currency
    {
        /// <summary>
        /// Values are trimmed on construction and never change afterwards. A null name, short name
        /// or sign throws at this point, so callers must pass non-null strings.
        /// </summary>
        private double exchangerate;
        private string name;
        private string shortname;
        private string sign;

        /// <summary>
        /// Legt eine neue Währung fest.
        /// </summary>
        /// <param name="name">Name der Währung</param>
        /// <param name="shortname">Kurzname (Buchstabenkürzel)</param>
        /// <param name="sign">Währungszeichen</param>
        /// <param name="exchangerate">Umrechnungskurs zur Standardwährung.</param>
        public Currency(String name, String shortname, String sign, Double exchangerate)
        {
            // Names are stored trimmed. Data.GetCurrency(String) compares names exactly, so a
            // lookup with padded text finds nothing.
            this.name = name.Trim();
            this.shortname = shortname.Trim();
            this.sign = sign.Trim();
            this.exchangerate = exchangerate;
        }
        /// <summary>
        /// Wechselkurs zur Standardwährung
        /// </summary>
        public double ExchangeRate
        {
            get
            {
                return exchangerate;
            }
        }
        /// <summary>
        /// Name der Währung
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// Kurzname (Buchstabenkürzel)
        /// </summary>
        public String ShortName
        {
            get
            {
                return shortname;
            }
        }
        /// <summary>
        /// Währungszeichen
        /// </summary>
        public String Sign
        {
            get
            {
                return sign;
            }
        }
        /// <summary>
        /// Liefert die Währungsinformationen als String.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A rate of exactly 0.0 is the one given to the default currencies that
            // Data.LoadDatabase creates. Such a currency shows the translated label instead of a
            // number.
            if (exchangerate == 0.0)
                return name + " (" + shortname + "/" + sign + ") - " + Config.Language.Translate("标准");
            else
                return name + " (" + shortname + "/" + sign + ") - " + exchangerate;
        }
        /// <summary>
        /// Liefert einen String der Form 'TYPE';'NAME';'SHORTNAME';'SIGN';'EXCHANGERATE;
        /// </summary>
        /// <returns>Währungskonstruktionsbeschreibung</returns>
        public String ToStringDB()
        {
            // Field order must match the indexes ParseStringDB reads: 1 name, 2 short name, 3
            // sign, 4 rate.
            return "'CURRENCY';'" + Core.PrepareForSave(name) + "';'" + Core.PrepareForSave(shortname) + "';'" + Core.PrepareForSave(sign) + "';'" + Core.PrepareForSave(exchangerate) + "'";
        }
        /// <summary>
        /// Liefert eine Währung aus eienm String der Form =
        /// 'TYPE';'NAME';'SHORTNAME';'SIGN';'EXCHANGERATE'
        /// </summary>
        /// <param name="str">Währungskonstruktionsbeschreibung</param>
        /// <returns></returns>
        public static Currency ParseStringDB(String str)
        {
            String trenner = ";";
            // The line is split on every ';'. A record with too few fields raises an index error,
            // and the catch below turns that into FormatException.
            String[] parts = str.Split(trenner.ToCharArray());
            Currency restmp;
            try
            {
                if (parts[0].Trim('\'').CompareTo("CURRENCY") == 0)
                {
                    String name = Core.PrepareStringFromLoad(parts[1].Trim('\''));
                    String shortname = Core.PrepareStringFromLoad(parts[2].Trim('\''));
                    String sign = Core.PrepareStringFromLoad(parts[3].Trim('\''));
                    Double exrate = Core.PrepareDoubleFromLoad(parts[4].Trim('\''));
                    restmp = new Currency(name, shortname, sign, exrate);
                }
                else
                    throw new FormatException();
            }
            catch (Exception ex)
            {
                // Every failure, including a wrong type tag, reaches the caller as a plain
                // FormatException. Data.LoadDatabase catches it per line.
                throw new FormatException();
            }
            return restmp;
        }
    }
}
