using System;
using PelvoDor.Objects;

namespace PelvoDor.Services.Tests
{
    /// <summary>
    /// Makes the dealers and vehicles that the tests need, through the library's own calls.
    /// </summary>
    internal static class Fixtures
    {
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>Registers a dealer whose login is also its user name; returns the dealer's id.</summary>
        public static int AddDealer(out string login, string password = "secret")
        {
            login = Unique("dealer");
            new DealerData().Add(new Dealer
            {
                DealerName = login + " Motors",
                Director = "A Director",
                EmailAddress = login + "@example.com",
                DealerShipStatusId = 1,
                DealerUserName = login,
                DealerPassword = password,
                EMWebsite = true,
            });
            new UserData().GET_USERID_TYPE(login, out _, out _, out int dealerId);
            return dealerId;
        }

        public static int AddVehicle(int dealerId, string make, string model, string body, string price, string mileage = "50000", string year = "2021")
        {
            new VehicleData().Add(dealerId, "MM1", Unique("VIN"), make, model, "Used", year, "Manual", mileage, price,
                "Petrol", "Aircon", "Clean", "5", "4", "White", "FWD", "45", "1.6", "90", "A tidy car", body, false, out int vehicleId);
            return vehicleId;
        }
    }
}
