/*
 * Checks how a car orders its fill-ups, turns them into consumption figures in each unit, converts
 * volumes and money modes, and sums costs and statistics. Each test starts from an empty database
 * through Session. Some tests save and reload the data before asserting, so the figures must also
 * hold for records read back from disk. Expected values are written as the arithmetic they come
 * from, so each conversion factor stays visible.
 */
using System;
using Xunit;

namespace AutoManager_core.Tests
{
    public class FillUpTests
    {
        [Fact]
        public void FillUpsStayInDateAndOdometerOrder()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddFillup(Session.Fill(new DateTime(2025, 3, 1), 40, 10800, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 1), 40, 10000, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 2, 1), 40, 10500, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 2, 1), 20, 10300, 30));
            // After sorting, the list is 10000, 10300, 10500, 10800: date first, and odometer
            // within the same day. Index 3 is therefore the 10800 fill, which is replaced by the
            // 11300 one, and index 1 (10300) is then deleted.
            car.ReplaceFillup(3, Session.Fill(new DateTime(2025, 4, 1), 50, 11300, 75));
            car.DeleteFillup(1);
            Session.Restart();

            car = Data.GetCar(0);
            Assert.Equal(new[] { 10000.0, 10500, 11300 }, new[] { car.GetFillup(0).Odometer, car.GetFillup(1).Odometer, car.GetFillup(2).Odometer });
            // With an empty filter, the filtered and unfiltered index return the same object.
            Assert.Same(car.GetFillup(2), car.GetFillupUnfiltered(2));
            // 50 litres over 11300 - 10500 = 800 km gives 6.25 l/100km.
            Assert.Equal(6.25, car.GetFillupConsumption(2, Car.ConsumptionTypes.LitersOn100km, false), 6);
        }

        [Fact]
        public void PartialFillsCountIntoTheNextFullOne_InEveryConsumptionType()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 1), 40, 10000, 60));
            // The final argument marks this fill as partial.
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 10), 20, 10300, 30, false));
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 20), 25, 10900, 37.5));

            // 45 litres over 900 km
            Assert.Equal(-1, car.GetFillupConsumption(1, false));
            Assert.Equal(5, car.GetFillupConsumption(2, Car.ConsumptionTypes.LitersOn100km, false), 6);
            Assert.Equal(20, car.GetFillupConsumption(2, Car.ConsumptionTypes.KilometersPerLiter, false), 6);
            // Miles use 1.609 km each, and gallons use 3.785411784 litres (US) or 4.54609 litres
            // (UK).
            Assert.Equal(900 / 1.609 / (45 / 3.785411784), car.GetFillupConsumption(2, Car.ConsumptionTypes.MilesPerGallonUS, false), 6);
            Assert.Equal(900 / 1.609 / (45 / 4.54609), car.GetFillupConsumption(2, Car.ConsumptionTypes.MilesPerGallonUK, false), 6);
            Assert.Equal("5 l/100km", car.GetFillupConsumptionString(2, false));
            Assert.Equal("]-[", car.GetFillupConsumptionString(1, false));

            // 45 litres over 500 miles
            Car mustang = Session.AddCar("Mustang", Car.OdometerUnits.Miles);
            mustang.AddFillup(Session.Fill(new DateTime(2025, 1, 1), 40, 10000, 60));
            mustang.AddFillup(Session.Fill(new DateTime(2025, 1, 20), 45, 10500, 60));
            // With a miles odometer, 500 miles are 804.5 km, so 45 litres give about 5.59 l/100km,
            // while the US mpg figure uses the miles directly.
            Assert.Equal(45 * 100 / (500 * 1.609), mustang.GetFillupConsumption(1, Car.ConsumptionTypes.LitersOn100km, false), 6);
            Assert.Equal(500 / (45 / 3.785411784), mustang.GetFillupConsumption(1, Car.ConsumptionTypes.MilesPerGallonUS, false), 6);
        }

        [Fact]
        public void FillUpConvertsMoneyModesAndVolumes()
        {
            Session.Start();
            FillUp fill = new FillUp(new DateTime(2025, 1, 1), 10, 10000, FillUp.VolumeUnits.USGallon, Session.Money(3.5), FillUp.MoneyModes.PerUnit, "", true);
            // Although the fill is built per unit, Mode reads back as Overall; the overall cost 35
            // is 10 gallons * 3.5.
            Assert.Equal(FillUp.MoneyModes.Overall, fill.Mode);
            Assert.Equal(35, fill.OverallCosts.Value, 6);
            Assert.Equal(3.5, fill.CostsPerUnit.Value, 6);
            Assert.Equal("35 USD", fill.ToStringMoney());
            fill.Mode = FillUp.MoneyModes.PerUnit;
            Assert.Equal("3.5 USD/gal(US)", fill.ToStringMoney());
            fill.Mode = FillUp.MoneyModes.Overall;

            Assert.Equal(37.85411784, fill.ToLitre().Value, 6);
            Assert.Equal(37.85411784 / 4.54609, fill.ToImperialGallon().Value, 6);
            Assert.Equal(10, fill.ToUSGallon().Value, 6);
            // The conversions above return new values; this fill still reports 35 overall.
            Assert.Equal(35, fill.OverallCosts.Value, 6);
            Assert.Equal("37.85 L", FillUp.AmountToString(37.854, FillUp.VolumeUnits.Litre));
            // The per-unit string written by MoneyToString puts the currency code first, unlike
            // ToStringMoney.
            Assert.Equal("USD 1.75/gal(UK)", FillUp.MoneyToString(Session.Money(1.75), FillUp.MoneyModes.PerUnit, FillUp.VolumeUnits.ImperialGallon));
        }

        [Fact]
        public void PerUnitFillUpKeepsItsOverallCostsInEveryVolumeConversion()
        {
            Session.Start();
            FillUp fill = new FillUp(new DateTime(2025, 1, 1), 10, 10000, FillUp.VolumeUnits.USGallon, Session.Money(40), FillUp.MoneyModes.Overall, "", true);
            fill.Mode = FillUp.MoneyModes.PerUnit;
            Assert.Equal(40 / 37.85411784, fill.ToLitre().CostsPerUnit.Value, 6);
            // Each conversion is called in turn, some of them repeatedly, and must keep 40
            // overall; precision 1 allows the rounding drift of the per-unit price.
            foreach (Func<FillUp> convert in new Func<FillUp>[] { fill.ToImperialGallon, fill.ToUSGallon, fill.ToImperialGallon, fill.ToLitre, fill.ToUSGallon })
                Assert.Equal(40, convert().OverallCosts.Value, 1);
        }

        [Fact]
        public void OverallCostsAreTheFillUpsPlusTheExpenses()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            car.AddFillup(Session.Fill(new DateTime(2025, 1, 10), 40, 10000, 60));
            car.AddFillup(Session.Fill(new DateTime(2025, 2, 10), 42, 10600, 64));
            car.AddCost(Session.Cost(new DateTime(2025, 1, 20), -200, "Repair"));
            // The expense is stored as -200 but adds 200 to the total: 60 + 64 + 200 = 264.
            Assert.Equal(264, car.OverallCosts().Value, 6);
        }

        [Fact]
        public void StatisticsOfTheFillUpsAndCosts()
        {
            Session.Start();
            Car car = Session.AddCar("Golf");
            // The current year is used so the year interpolation below counts days that run to the
            // end of this year.
            int year = DateTime.Today.Year;
            car.AddFillup(Session.Fill(new DateTime(year, 1, 10), 40, 10000, 60));
            car.AddFillup(Session.Fill(new DateTime(year, 2, 10), 36, 10600, 54));
            car.AddFillup(Session.Fill(new DateTime(year, 3, 10), 42, 11200, 66));
            // The figures are checked on the car as reloaded from disk.
            Session.Restart();
            car = Data.GetCar(0);

            Assert.Equal(1200, car.RouteValue);
            Assert.Equal("1200 kilometers", car.RouteValueString);
            // The first fill only sets the starting point: the amount is 36 + 42 = 78 litres, the
            // costs are 54 + 66 = 120, and 78 * 100 / 1200 = 6.5.
            Assert.Equal(78, car.FillUp_Amount, 6);
            Assert.Equal(120, car.FillUp_Costs.Value, 6);
            Assert.Equal(120, car.OverallCosts().Value, 6);
            Assert.Equal(6.5, car.OverallAverageConsumption(), 6);
            Assert.Equal("6.5 l/100km", car.OverallAverageConsumptionString());
            Assert.Equal(1200 / 78.0, car.OverallAverageConsumption(Car.ConsumptionTypes.KilometersPerLiter), 6);
            Assert.Equal(1200 / 1.609 / (78 / 3.785411784), car.OverallAverageConsumption(Car.ConsumptionTypes.MilesPerGallonUS), 6);
            Assert.Equal(1200 / 1.609 / (78 / 4.54609), car.OverallAverageConsumption(Car.ConsumptionTypes.MilesPerGallonUK), 6);
            // The current consumption uses only the last fill: 42 litres over 600 km = 7.
            Assert.Equal(7, car.GetCurrentConsumption(), 6);
            Assert.Equal("7 l/100km", car.GetCurrentConsumptionString());
            Assert.Equal(0.15, car.AverageCostsPerRouteUnit, 6);
            Assert.Equal("USD +0.15 per kilometers", car.AverageCostsPerRouteUnitString);
            // Each fill's price per litre is averaged: 1.5, 1.5 and about 1.571 give about 1.524,
            // shown as 1.52.
            Assert.Equal((1.5 + 1.5 + 66 / 42.0) / 3, car.AverageCostsPerFillUnit, 6);
            Assert.Equal("USD 1.52 per Litres", car.AverageCostsPerFillUnitString);
            Assert.Equal(0.15, car.CostPerRouteFillUpOnly, 6);
            Assert.Equal(6.5 * 23.3, car.CO2Average, 6);
            // 6.5 * 23.3 = 151.45 g/km; times 1200 km that is 181740 g, shown as 182 kg.
            Assert.Equal("151 g/km", car.CO2AverageString);
            Assert.Equal(6.5 * 23.3 * 1200, car.CO2Overall, 6);
            Assert.Equal("182 kg", car.CO2OverallString);
            Assert.Equal(400, car.InterpolationMonth, 6);
            Assert.Equal("400 km", car.InterpolationMonthString);
            double rest = (new DateTime(year, 12, 31) - new DateTime(year, 3, 10)).Days + 1;
            double span = (new DateTime(year, 3, 10) - new DateTime(year, 1, 10)).Days + 1;
            // span counts the days from the first to the last fill inclusive, and rest counts the
            // days left in the year inclusive; the 1200 km are extended at the same daily rate.
            Assert.Equal(1200 + 1200 * rest / span, car.InterpolationYear, 6);

            car.AddCost(Session.Cost(new DateTime(year, 1, 1), -60, "Insurance"));
            // Unlike FillUp_Costs, this includes the first fill: 60 + 54 + 66 = 180, plus the 60
            // insurance, over 1200 km gives -0.2, printed without its sign.
            Assert.Equal(-(60 + 180) / 1200.0, car.CostPerRoute, 6);
            Assert.Equal("USD 0.2/km", car.CostPerRouteString);
        }
    }
}
