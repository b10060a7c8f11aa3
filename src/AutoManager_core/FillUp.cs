using System;
using AutoManager_core;

namespace AutoManager_core
{
    /// <summary>
    /// This class provides the function to save and reload a FillUp instance.
    /// It also provides some methods for converting volume units and money modes.
    /// </summary>
    public class FillUp
    {
        /// <summary>
        /// Used for setting a moneyMode that fits to the FillUp dataset.
        /// </summary>
        public enum MoneyModes
        {
            /// <summary>
            /// Overall costs
            /// </summary>
            Overall,
            /// <summary>
            /// costs per unit
            /// </summary>
            PerUnit
        };
        /// <summary>
        /// creates an enumeration, that defines the available VolumeUnits
        /// </summary>
        public enum VolumeUnits
        {
            /// <summary>
            /// Units are written to the database as their integer values and cast back on load, so
            /// the members must keep their order. A new member also needs a case in the conversion
            /// and text methods below.
            /// </summary>
            Litre,
            USGallon,
            ImperialGallon
        };
        /// <summary>
        /// Object instancing the Money class
        /// </summary>
        private Money money = null;
        /// <summary>
        /// Date and time of the FillUp
        /// </summary>
        private DateTime datetime;
        /// <summary>
        /// refuelled volume
        /// </summary>
        private double value = -1;
        /// <summary>
        /// car's odometer value
        /// </summary>
        private double odometer = -1;
        /// <summary>
        /// Volume unit in which the refuelled value is stated
        /// </summary>
        private VolumeUnits unit = Config.StandardVolumeUnit;
        /// <summary>
        /// additional notes
        /// </summary>
        private string notes = "";
        /// <summary>
        /// Determines, whether the car was fully refuelled to a full tank
        /// </summary>
        private bool full = true;
        /// <summary>
        /// Determines, which enumerated moneyMode the FillUp instance may have
        /// </summary>
        private MoneyModes mode = MoneyModes.Overall;
        double length = -1;
        double fillsum = -1;
        /// <summary>
        /// Instances a new FillUp object
        /// </summary>
        /// <param name="datetime">Date and Time, when the car was refuelled</param>
        /// <param name="value">volume in which the car was refuelled</param>
        /// <param name="odometer">car's odometer value</param>
        /// <param name="unit">the volume's unit</param>
        /// <param name="money">overall costs or costs per unit</param>
        /// <param name="mode">determines overall costs or costs per unit</param>
        /// <param name="notes">additional notes</param>
        /// <param name="fullrefill">Determines, whether the car was fully refuelled to a full tank</param>
        public FillUp(DateTime datetime, double value, double odometer, VolumeUnits unit, Money money, MoneyModes mode, string notes,
            bool fullrefill)
        {
            this.value = value;
            this.unit = unit;
            this.datetime = datetime;
            this.money = money;
            this.mode = mode;
            this.notes = notes;
            this.full = fullrefill;
            this.odometer = odometer;
            // OverallCosts reads this.mode and this.value, so both must be assigned before this
            // line. A per-unit amount with a positive volume becomes the overall amount: 40 units
            // at 1.50 give 60.00. The mode is then always Overall, so a record saved in per-unit
            // mode loads in Overall mode.
            this.money = this.OverallCosts;
            this.mode = MoneyModes.Overall;
        }
        /// <summary>
        /// Instances a new FillUp object
        /// </summary>
        public FillUp()
        {
            // Volume and odometer stay -1, which the cost setters treat as an unset volume. Money
            // stays null, so both cost getters return null.
            this.datetime = DateTime.Now;
        }
        /// <summary>
        /// Property' set and get methods for refuelled volume
        /// </summary>
        public double Value
        {
            set
            {
                this.value = value;
            }
            get
            {
                return this.value;
            }
        }
        /// <summary>
        /// Property' set and get method for determining, whether the car was fully refuelled to a full tank
        /// </summary>
        public bool FullRefill
        {
            set
            {
                full = value;
            }
            get
            {
                return full;
            }
        }
        /// <summary>
        /// Property' set and get methods for car's odometer value
        /// </summary>
        public double Odometer
        {
            set
            {
                this.odometer = value;
            }
            get
            {
                return this.odometer;
            }
        }
        /// <summary>
        /// Property' set and get methods for additional notes
        /// </summary>
        public string Notes
        {
            set
            {
                this.notes = value;
            }
            get
            {
                return this.notes;
            }
        }
        /// <summary>
        /// Property' set and get methods for this FillUp instance's volume unit
        /// </summary>
        public VolumeUnits Unit
        {
            set
            {
                this.unit = value;
            }
            get
            {
                return this.unit;
            }
        }
        /// <summary>
        /// DAte and Time, when the car was refuelled
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                this.datetime = value;
            }
            get
            {
                return this.datetime;
            }
        }
        /// <summary>
        /// Property' set and get methods for overall costs.
        /// If the objects money mode currently setted to fit to costs per unit,
        /// overall costs will be calculated (and vice versa).
        /// </summary>
        public Money OverallCosts
        {
            // In a setter 'value' is the Money argument and 'this.value' is the volume field. In
            // the getters 'value' is the field.
            set
            {
                if (this.mode == MoneyModes.Overall)
                    this.money = value;
                else
                {
                    // The volume is derived only while it is still unset (-1) and a per-unit price
                    // is stored: 60.00 overall at 1.50 per unit gives 40. A volume already set is
                    // kept. A null argument throws here.
                    if (this.money != null && this.value == -1)
                        this.value = value.Value / money.Value;
                    this.mode = MoneyModes.Overall;
                    this.money = value;
                }

            }
            get
            {
                if (this.money != null)
                {

                    // The stored instance itself is returned, not a copy, so changing it changes
                    // this FillUp.
                    if (this.mode == MoneyModes.Overall)
                        return this.money;
                    // Per-unit price times volume, e.g. 1.50 × 40 = 60.00, as a new Money in the
                    // same currency. Without a positive volume the per-unit amount is returned
                    // unconverted.
                    if (value > 0)
                        return new Money(value * this.money.Value, this.money.Currency);

                    return this.money;
                }
                else return null;
            }
        }
        /// <summary>
        /// Property' set and get methods for costs per unit.
        /// If the objects money mode currently setted to fit to overall costs,
        /// this method will calculate costs per unit (and vice versa).
        /// </summary>
        public Money CostsPerUnit
        {
            set
            {
                if (this.mode == MoneyModes.PerUnit)
                    this.money = value;
                else
                {

                    // The volume is derived only while it is still unset (-1) and overall costs
                    // are stored: 60.00 overall at 1.50 per unit gives 40.
                    if (this.money != null && this.value == -1)
                        this.value = money.Value / value.Value;
                    this.mode = MoneyModes.PerUnit;
                    this.money = value;
                }
            }
            get
            {
                if (this.money != null)
                {
                    if (this.mode == MoneyModes.PerUnit)
                        return this.money;
                    // Overall costs over volume, e.g. 60.00 / 40 = 1.50. Without a positive volume
                    // the overall amount is returned unconverted.
                    if (value > 0)
                        return new Money(this.money.Value / value, this.money.Currency);


                    return this.money;
                }
                else return null;
            }
        }
        /// <summary>
        /// Property' set and get methods for currently setted money mode.
        /// If the setted money mode differs from actual modus, the inappropriate value for fuel costs
        /// will be recalculated in terms of the new modus.
        /// </summary>
        public MoneyModes Mode
        {
            set
            {
                // The cost getters convert according to the current mode, so this.mode may change
                // only after money has been converted. In the reverse order the old amount would
                // be kept under the new mode. Example: 60.00 overall with 40 units becomes 1.50
                // per unit.
                if (value != this.mode)
                {
                    if (value == MoneyModes.Overall)
                    {
                        this.money = this.OverallCosts;
                    }
                    if (value == MoneyModes.PerUnit)
                    {
                        this.money = this.CostsPerUnit;
                    }
                    this.mode = value;
                }
            }
            get
            {
                return this.mode;
            }
        }

        public double Length
        {
            set
            {
                this.length = value;
            }
            get
            {
                return length;
            }
        }

        public double FillSum
        {
            set
            {
                this.fillsum = value;
            }
            get
            {
                return fillsum;
            }
        }
        /// <summary>
        /// Converts the FillUp object's refuelled value to US gallons.
        /// If the FillUp had costs per unit and not overall costs, the currency's decimal places limit
        /// may be exceeded.
        /// </summary>
        /// <returns>Returns reference to instance of the FillUp object</returns>
        public FillUp ToUSGallon()
        {
            // The object is changed in place and returned itself. Overall costs do not depend on
            // the unit and stay as they are. Only a per-unit price is scaled, by the inverse of
            // the volume factor, so volume times price keeps the overall cost. For example, 50 L
            // at 1.50 become about 13.21 US gal at about 5.68. A value already in US gallons keeps
            // its numbers.
            switch (this.unit)
            {
                case VolumeUnits.Litre:
                    this.value = this.value/3.785411784;
                    if (this.mode == MoneyModes.PerUnit)
                        this.money.Value = (this.money.Value * 3.785411784);
                    break;
                case VolumeUnits.ImperialGallon:
                    // 4.54609 / 3.785411784 ≈ 1.201 US gallons per imperial gallon. The price
                    // factor 0.833 is close to its inverse.
                    this.value = this.value*4.54609 / 3.785411784;
                    if (this.mode == MoneyModes.PerUnit)
                        this.money.Value = (this.money.Value*0.833);
                    break;
            }

            this.unit = VolumeUnits.USGallon;
            return this;
        }
        /// <summary>
        /// Converts the FillUp object's refuelled value to imperial gallons.
        /// If the FillUp had costs per unit and not overall costs, the currency's decimal places limit
        /// may be exceeded.
        /// </summary>
        /// <returns>Returns reference to instance of the FillUp object</returns>
        public FillUp ToImperialGallon()
        {
            switch (this.unit)
            {
                case VolumeUnits.Litre:
                    // One imperial gallon is 4.54609 L, so 45.4609 L become 10. A per-litre price
                    // is multiplied by the same factor.
                    this.value /= 4.54609;
                    if (this.mode == MoneyModes.PerUnit)
                        this.money.Value = (this.money.Value * 4.54609);
                    break;
                case VolumeUnits.USGallon:
                    // 3.785411784 / 4.54609 ≈ 0.8327 imperial gallons per US gallon. The price
                    // factor 1.201 is close to its inverse.
                    this.value = this.value * 3.785411784 /4.54609;
                    if (this.mode == MoneyModes.PerUnit)
                        
                        this.money.Value = (this.money.Value * 1.201);
                    break;
            }

            this.unit = VolumeUnits.ImperialGallon;
            return this;
        }
        /// <summary>
        /// Converts the FillUp object's refuelled value to litres.
        /// If the FillUp had costs per unit and not overall costs, the currency's decimal places limit
        /// may be exceeded.
        /// </summary>
        /// <returns>Returns reference to instance of the FillUp object</returns>
        public FillUp ToLitre()
        {
            switch (this.unit)
            {
                case VolumeUnits.ImperialGallon:
                    this.value = this.value *4.54609;
                    // 0.21997 is close to 1 / 4.54609 and turns a price per imperial gallon into a
                    // price per litre.
                    if (this.mode == MoneyModes.PerUnit)
                        this.money.Value = (money.Value * 0.21997);
                    break;
                case VolumeUnits.USGallon:
                    this.value = this.value * 3.785411784;
                    // 0.2641720523 is close to 1 / 3.785411784 and turns a price per US gallon
                    // into a price per litre.
                    if (this.mode == MoneyModes.PerUnit)
                        this.money.Value = (money.Value * 0.2641720523);  
                    break;
            }

            this.unit = VolumeUnits.Litre;
            return this;
        }
        /// <summary>
        /// Returns a string representing the object's money/costs mode and value
        /// </summary>
        /// <returns>string representing the object's money/costs mode and value</returns>
        public string ToStringMoney()
        {
            // Overall costs are rounded to 2 places and per-unit prices to 3. Math.Round on a
            // double rounds halves to even. The number is formatted with the current culture,
            // unlike ToStringDB. A null money throws.
            string output = "";

            // switch by money modes
            switch (this.mode)
            {
                case MoneyModes.Overall:
                    output = Math.Round(this.money.Value,2) + " " + this.money.Currency.ShortName;
                    break;
                case MoneyModes.PerUnit:
                    output = Math.Round(this.money.Value, 3) + " " + this.money.Currency.ShortName + "/" + FillUp.ToShortVolumeUnit(this.unit);
                    break;
            }
            return output;
        }

         /// <summary>
         /// Returns a string representation, which can be used as a database entry
         /// </summary>
         /// <returns>string representation uf this object, that can be used as a database entry</returns>
        public string ToStringDB()
        {
            // There are ten fields, each in single quotes and separated by ';', in the order
            // ParseStringDB reads them by index. The first field is the record tag. Money is
            // written as stored, so it is a per-unit price when Mode is PerUnit. A null money
            // throws.
            return  "'FILLUP';" +
                    "'" + Core.PrepareForSave(this.datetime) + "';" + // try prepare for save. Parse from String MUST work with ALL different cultures
                    "'" + Core.PrepareForSave(this.odometer) + "'" +
                    ";'" + Core.PrepareForSave(this.value) + "'" +
                    ";'" + Core.PrepareForSave(this.notes) + "'" +
                    ";'" + Core.PrepareForSave(this.full) + "'" +
                    ";'" + Core.PrepareForSave(this.money.Value) + "'" +
                    ";'" + Core.PrepareForSave(this.money.Currency.Name) + "'" +
                    ";'" + ((int)this.mode) + "'" +
                    ";'" + ((int)this.unit) + "'";
        }
        /// <summary>
        /// Parses a string to a fillup instance. This method is needed by the sqlite driver.
        /// Important: Is must work with all different Region Settings
        /// </summary>
        /// <param name="str">string containing a FillUp instance</param>
        /// <returns>Returns a reference to the generated instance of the FillUp</returns>
        public static FillUp ParseStringDB(string str)
        {
            // Field i of the record is args[i]. Any fields after the tenth are ignored.
            string[] args = str.Split(";".ToCharArray());
            FillUp fillup;
            try
            {
                if (args[0].Trim('\'').CompareTo("FILLUP") == 0)
                {
                    DateTime datetime = Core.PrepareDateTimeFromLoad(args[1].Trim('\''));
                    double odometer = Core.PrepareDoubleFromLoad(args[2].Trim('\''));
                    double value = Core.PrepareDoubleFromLoad(args[3].Trim('\''));
                    string notes = Core.PrepareStringFromLoad(args[4].Trim('\''));
                    bool full = Core.PrepareBoolFromLoad(args[5].Trim('\''));

                    double moneyValue = Core.PrepareDoubleFromLoad(args[6].Trim('\''));

                    string currencyName = Core.PrepareStringFromLoad(args[7].Trim('\''));

                    MoneyModes mode = (MoneyModes)Core.PrepareIntegerFromLoad(args[8].Trim('\''));
                    VolumeUnits unit = (VolumeUnits)Core.PrepareIntegerFromLoad(args[9].Trim('\''));

                    // The constructor turns a per-unit amount into overall costs using the loaded
                    // volume. The object therefore comes back in Overall mode whatever mode was
                    // saved.
                    fillup = new FillUp(datetime, value, odometer, unit, new Money(moneyValue, Data.GetCurrency(currencyName)), mode, notes, full);
                }
                else throw new FormatException();
            }
            catch
            {
                // Any failure here becomes a bare FormatException without the original exception.
                // That covers too few fields, an unparsable value and a wrong tag.
                throw new FormatException();
            }
            return fillup;
        }
        /// <summary>
        /// Returns a string representation for the current volume unit the FillUp instance setted to
        /// </summary>
        /// <param name="value">volume</param>
        /// <param name="unit">current volume unit</param>
        public static string AmountToString(double value, VolumeUnits unit)
        {
            // The amount has two decimal places and uses the current culture. A unit without a
            // case gives the number followed only by a space.
            string output = Math.Round(value,2) + " ";
            switch (unit)
            {
                case VolumeUnits.Litre:
                    output += "L";
                    break;
                case VolumeUnits.USGallon:
                    output += "gal(US)";
                    break;
                case VolumeUnits.ImperialGallon:
                    output += "gal(UK)";
                    break;

            }
            return output;
        }
        /// <summary>
        /// Returns a string representation of costs and currency
        /// </summary>
        /// <param name="money">costs</param>
        /// <param name="mode">money mode</param>
        /// <param name="unit">current volume unit</param>
        /// <returns>string representation of costs and currency</returns>
        public static string MoneyToString(Money money, MoneyModes mode, VolumeUnits unit)
        {
            string output = money.ToString();
            if (mode == MoneyModes.PerUnit)
            {
                // These suffixes repeat those of ToShortVolumeUnit and must be kept in step with
                // it.
                output += "/";
                switch (unit)
                {
                    case VolumeUnits.Litre:
                        output += "L";
                        break;
                    case VolumeUnits.USGallon:
                        output += "gal(US)";
                        break;
                    case VolumeUnits.ImperialGallon:
                        output += "gal(UK)";
                        break;

                }
               
            }
            return output;
        }
        /// <summary>
        /// Returns the unit's short name
        /// </summary>
        /// <param name="unit">unit</param>
        /// <returns>short unit name</returns>
        public static string ToShortVolumeUnit(VolumeUnits unit)
        {
            // '?' is returned for a value outside the enum, such as an integer cast from a damaged
            // record.
            string output = "?";
            switch (unit)
            {
                case VolumeUnits.Litre:
                    output = "L";
                    break;
                case VolumeUnits.ImperialGallon:
                    output = "gal(UK)";
                    break;
                case VolumeUnits.USGallon:
                    output = "gal(US)";
                    break;
            }
            return output;
        } 
        /// <summary>
        /// Returns the unit's long name
        /// </summary>
        /// <param name="unit">unit</param>
        /// <returns>long unit name</returns>
        public static string ToLongVolumeUnit(VolumeUnits unit)
        {
            string output = "?";
            switch (unit)
            {
                case VolumeUnits.Litre:
                    output = Config.Language.Translate("升");
                    break;
                case VolumeUnits.ImperialGallon:
                    // Only the word goes through the translator. '(UK)' and '(US)' are appended
                    // afterwards and are never translated.
                    output = Config.Language.Translate("加仑")+"(UK)";
                    break;
                case VolumeUnits.USGallon:
                    output = Config.Language.Translate("加仑")+"(US)";
                    break;
            }
            return output;
        }

        /// <summary>
        /// static method for converting imperial gallons to litres
        /// </summary>
        /// <param name="gal">gallon value</param>
        /// <returns>return value in litres</returns>
        public static double GALUK2LITER(double gal)
        {
            // 4.54609 L per imperial gallon and 3.785411784 L per US gallon are the exact
            // definitions. These are the same figures the instance conversions use.
            return gal * 4.54609;
        }
        /// <summary>
        /// static method for converting (US) gallons to litres
        /// </summary>
        /// <param name="gal">gallon value</param>
        /// <returns>return value in litres</returns>
        public static double GALUS2LITER(double gal)
        {
            return gal * 3.785411784;
        }

        /// <summary>
        /// static method for converting litres to imperial gallons
        /// </summary>
        /// <param name="liter">litre value</param>
        /// <returns>return value in imperial gallons</returns>
        public static double LITER2GALUK(double liter)
        {
            return liter/4.54609;
        }

        /// <summary>
        /// static method for converting litres to US gallons
        /// </summary>
        /// <param name="liter">litre value</param>
        /// <returns>return value in US gallons</returns>
        public static double LITER2GALUS(double liter)
        {
            return liter/3.785411784;
        } 

        /// <summary>
        /// static method for converting US gallons to imperial gallons
        /// </summary>
        /// <param name="gal">gallon value</param>
        /// <returns>return value in imperial gallons</returns>
        public static double GALUS2GALUK(double gal)
        {
            // This factor is rounded. 10 US gallons give 8.327 imperial gallons, whereas going
            // through litres gives about 8.3267.
            return gal * 0.8327;
        }
        /// <summary>
        /// static method for converting imperial gallons to US gallons
        /// </summary>
        /// <param name="gal">gallon value</param>
        /// <returns>return value in US gallons</returns>
        public static double GALUK2GALUS(double gal)
        {
            // This factor is rounded too. 10 imperial gallons give 12.01 US gallons, whereas going
            // through litres gives about 12.0095.
            return gal*1.201;
        }

    }
}
