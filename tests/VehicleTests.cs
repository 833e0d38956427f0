/*
 * Runs VehicleData against a live database that all tests share. Each test therefore makes its own
 * dealer and vehicles and reads back only those: by dealer, by vehicle id, or by a random price
 * band used as the listing's minimum and maximum. Helpers pull ids, one column or the
 * VEHICLESCHANGED count out of returned tables. UserId maps a login to the user id that some calls
 * take in place of a dealer id.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace PelvoDor.Services.Tests
{
    public class VehicleTests
    {
        private readonly VehicleData vehicles = new VehicleData();
        private readonly DealerData dealers = new DealerData();
        private readonly UserData users = new UserData();

        private static int UserId(string login)
        {
            new UserData().GET_USERID_TYPE(login, out int uid, out _, out _);
            return uid;
        }

        /// <summary>
        /// Convert.ToInt32 accepts whichever integer type the VEHICLEID column comes back as.
        /// </summary>
        private static int[] Ids(DataTable dt) => dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["VEHICLEID"])).ToArray();

        private static string[] Column(DataTable dt, string name) => dt.Rows.Cast<DataRow>().Select(r => (string)r[name]).ToArray();

        /// <summary>
        /// Status and removal calls return a one-row table whose VEHICLESCHANGED gives how many
        /// vehicles were touched.
        /// </summary>
        private static int Changed(DataTable dt) => Convert.ToInt32(dt.Rows[0]["VEHICLESCHANGED"]);

        /// <summary>
        /// SingleOrDefault gives null when the vehicle is not among the dealer's, so a caller that
        /// indexes the row would then throw NullReferenceException.
        /// </summary>
        private DataRow DealerVehicle(int dealerId, int vehicleId) =>
            vehicles.GetDealerVehicles(dealerId.ToString(), out _).Rows.Cast<DataRow>().SingleOrDefault(r => (int)r["VEHICLEID"] == vehicleId);

        // A price band no other test's vehicles fall in.
        private static int Band() => new Random().Next(1_000_000, 9_000_000);

        [Fact]
        public void AddedVehicleIsReadBackByItsDealerAndItsUser()
        {
            int dealerId = Fixtures.AddDealer(out string login);
            // A second dealer supplies a user who must see none of the first dealer's vehicles.
            Fixtures.AddDealer(out string otherLogin);

            int vehicleId = Fixtures.AddVehicle(dealerId, "Toyota", "Corolla", "Sedan", "150000");

            Assert.True(vehicleId > 0);
            DataRow row = DealerVehicle(dealerId, vehicleId);
            Assert.Equal(("Toyota", "Corolla", "Sedan", "Active"), ((string)row["MAKE"], (string)row["MODEL"], (string)row["BODYTYPE"], (string)row["STATUS"]));
            // PRICE reads back as a decimal, so the string "150000" passed in compares equal to
            // 150000m.
            Assert.Equal(150000m, row["PRICE"]);
            // GetVehicles takes a user id rather than a dealer id and is expected to return only
            // vehicles of that user's dealer.
            Assert.Equal(new[] { vehicleId }, Ids(vehicles.GetVehicles(UserId(login).ToString(), out _)));
            Assert.Empty(vehicles.GetVehicles(UserId(otherLogin).ToString(), out _).Rows);
        }

        [Fact]
        public void ImagesAreAddedReplacedListedAndRemoved()
        {
            int vehicleId = Fixtures.AddVehicle(Fixtures.AddDealer(out _), "Ford", "Fiesta", "Hatchback", "90000");

            vehicles.INSERT_VEHICLE_IMAGES(vehicleId, "front.jpg", new byte[] { 1, 2, 3 }, "Front");
            vehicles.INSERT_VEHICLE_IMAGES(vehicleId, "back.jpg", new byte[] { 4, 5 }, "Back");
            // Filters the whole image table down to this vehicle, and the next assert expects
            // insertion order, Front then Back.
            DataRow[] stored = vehicles.GET_ALL_VEHICLE_IMAGES().Rows.Cast<DataRow>().Where(r => (int)r["VEHICLEID"] == vehicleId).ToArray();
            Assert.Equal(new[] { "Front", "Back" }, stored.Select(r => (string)r["IMAGEANGLE"]));
            // Replaces the bytes of the first stored image, Front, and keeps its row.
            vehicles.UPDATE_VEHICLE_IMAGES((int)stored[0]["VEHICLEIMAGEID"], new byte[] { 9, 9 });

            var images = vehicles.GetVehiclesImages(vehicleId.ToString()).aaData;
            // VEHICLEIMAGE comes back as Base64 text of the stored bytes. PRICE comes back as text
            // with two decimals, so 90000 reads as "90000.00".
            Assert.Equal(new[] { Convert.ToBase64String(new byte[] { 9, 9 }), Convert.ToBase64String(new byte[] { 4, 5 }) }, images.Select(i => i.VEHICLEIMAGE));
            Assert.All(images, i => Assert.Equal((vehicleId.ToString(), "90000.00", "A tidy car"), (i.VEHICLEID, i.PRICE, i.DESCRIPTION)));

            vehicles.REMOVE_ALL_VEHICLE_IMAGES(vehicleId);
            // With no images left, one row is still expected, with empty image fields and the
            // vehicle id filled in.
            var none = Assert.Single(vehicles.GetVehiclesImages(vehicleId.ToString()).aaData);
            Assert.Equal(("", "", vehicleId.ToString()), (none.VEHICLEIMAGE, none.VEHICLEIMAGEID, none.VEHICLEID));
        }

        [Fact]
        public void VehicleIsLinkedToAWebsiteAndUnlinked()
        {
            int price = Band();
            int vehicleId = Fixtures.AddVehicle(Fixtures.AddDealer(out _), "Toyota", "Hilux", "Bakkie", price.ToString());
            // Uses the second website row, so Rows[1] needs at least two websites to exist.
            DataRow site = vehicles.GET_WEBSITES().Rows[1];
            // Minimum and maximum price both equal the random band, so on this site only this
            // test's vehicle can match.
            DataTable Listing() => vehicles.GET_VEHICLE_LISTING("", "", "", price.ToString(), price.ToString(), "", "", "", (string)site["WEBCODE"]);

            vehicles.INSERT_VEHICLESWEBLINKS(vehicleId, (int)site["WEBSITEID"]);
            Assert.Equal(new[] { vehicleId }, Ids(Listing()));
            // The vehicle has no image, yet its single image row is expected to carry the name of
            // the site just linked.
            Assert.Equal(site["WEBSITENAME"], Assert.Single(vehicles.GetVehiclesImages(vehicleId.ToString()).aaData).WEBSITENAME);

            vehicles.REMOVE_VEHICLE_WEBLINKS(vehicleId);
            Assert.Empty(Listing().Rows);
        }

        [Fact]
        public void FilterListsOfferOnlyValuesOfActiveMatchingVehicles()
        {
            int dealerId = Fixtures.AddDealer(out _);
            int price = Band();
            // The bounds bracket the price by one: a band of 4000000 gives 3999999 to 4000001.
            string min = (price - 1).ToString(), max = (price + 1).ToString();
            Fixtures.AddVehicle(dealerId, "Toyota", "Corolla", "Hatchback", price.ToString(), "9500", "2021");
            int ford = Fixtures.AddVehicle(dealerId, "Ford", "Ranger", "Bakkie", price.ToString(), "9500", "2022");

            // Mileages compare as numbers: as text, "9500" would be above "10000".
            Assert.Equal(new[] { "Ford", "Toyota" }, Column(vehicles.GetAllMakes("", "", min, max, "", "", "10000"), "MAKE"));
            // Adding year 2021 leaves only the Corolla.
            Assert.Equal(new[] { "Toyota" }, Column(vehicles.GetAllMakes("", "", min, max, "2021", "", "10000"), "MAKE"));
            Assert.Equal(new[] { "Ranger" }, Column(vehicles.GetAllModels("Ford", "", min, max, "", "", ""), "MODEL"));
            Assert.Equal(new[] { "Hatchback" }, Column(vehicles.GetAllBodies("", "Corolla", min, max, "", "", ""), "BODY"));
            // 9501 in the sixth place is above both cars' 9500 and leaves no make, while 10000 in
            // the seventh place kept both.
            Assert.Empty(vehicles.GetAllMakes("", "", min, max, "", "9501", "").Rows);

            // Marking the Ford sold must drop it from the filter lists, which offer values of
            // active vehicles only.
            vehicles.UPDATE_DEALER_VEHICLE(dealerId.ToString(), ford.ToString(), "Sold");
            Assert.Equal(new[] { "Toyota" }, Column(vehicles.GetAllMakes("", "", min, max, "", "", ""), "MAKE"));
        }

        [Fact]
        public void ListingShowsActiveVehiclesOfActiveDealersOnThatWebsiteInThePriceRange()
        {
            int dealerId = Fixtures.AddDealer(out _);
            int price = Band();
            int listed = Fixtures.AddVehicle(dealerId, "Volkswagen", "Polo", "Hatchback", price.ToString());
            // Same price, but linked to website 2, while the listing asks for code EM, which is
            // expected to be website 1.
            int otherSite = Fixtures.AddVehicle(dealerId, "Volkswagen", "Polo", "Hatchback", price.ToString());
            // 1000 above the band, so outside price minus one to price plus one even though it is
            // linked to site 1.
            int dearer = Fixtures.AddVehicle(dealerId, "Volkswagen", "Golf", "Hatchback", (price + 1000).ToString());
            vehicles.INSERT_VEHICLESWEBLINKS(listed, 1);
            vehicles.INSERT_VEHICLESWEBLINKS(otherSite, 2);
            vehicles.INSERT_VEHICLESWEBLINKS(dearer, 1);
            DataTable Listing() => vehicles.GET_VEHICLE_LISTING("", "", "", (price - 1).ToString(), (price + 1).ToString(), "", "", "", "EM");

            Assert.Equal(new[] { listed }, Ids(Listing()));
            // Deactivating the dealer must hide its otherwise matching vehicle from the listing.
            dealers.SET_DEALER_INACTIVE(dealerId);
            Assert.Empty(Listing().Rows);
        }

        [Fact]
        public void StatusAndRemovalChangeOnlyTheCallersVehicles()
        {
            int dealerId = Fixtures.AddDealer(out string login);
            int otherDealerId = Fixtures.AddDealer(out string otherLogin);
            // UPDATEVEHICLE_STATUS and REMOVE_VEHICLE take a user id, while the DEALER variants
            // take a dealer id. Each of the four is tried first with the other dealer's id.
            string owner = UserId(login).ToString(), stranger = UserId(otherLogin).ToString();
            int first = Fixtures.AddVehicle(dealerId, "Ford", "Ranger", "Bakkie", "300000");
            int second = Fixtures.AddVehicle(dealerId, "Ford", "Ranger", "Bakkie", "310000");
            vehicles.INSERT_VEHICLE_IMAGES(first, "a.jpg", new byte[] { 1 }, "Front");
            vehicles.INSERT_VEHICLESWEBLINKS(first, 1);

            // A count of 0 means a non-owner's call changed nothing, rather than throwing.
            Assert.Equal(0, Changed(vehicles.UPDATEVEHICLE_STATUS(stranger, first.ToString(), "Sold")));
            Assert.Equal(0, Changed(vehicles.UPDATE_DEALER_VEHICLE(otherDealerId.ToString(), first.ToString(), "Sold")));
            Assert.Equal("Active", DealerVehicle(dealerId, first)["STATUS"]);
            Assert.Equal(1, Changed(vehicles.UPDATEVEHICLE_STATUS(owner, first.ToString(), "Sold")));
            Assert.Equal("Sold", DealerVehicle(dealerId, first)["STATUS"]);
            Assert.Equal(1, Changed(vehicles.UPDATE_DEALER_VEHICLE(dealerId.ToString(), first.ToString(), "Reserved")));
            Assert.Equal("Reserved", DealerVehicle(dealerId, first)["STATUS"]);

            Assert.Equal(0, Changed(vehicles.REMOVE_VEHICLE(stranger, first.ToString())));
            Assert.Equal(0, Changed(vehicles.REMOVE_DEALER_VEHICLE(otherDealerId.ToString(), first.ToString())));
            // The first vehicle still has an image and a website link when it is removed. The last
            // assert expects its image to be gone too.
            Assert.Equal(1, Changed(vehicles.REMOVE_VEHICLE(owner, first.ToString())));
            Assert.Equal(1, Changed(vehicles.REMOVE_DEALER_VEHICLE(dealerId.ToString(), second.ToString())));
            // Both vehicles must be gone, the second one removed through the dealer call.
            Assert.Empty(vehicles.GetDealerVehicles(dealerId.ToString(), out _).Rows);
            Assert.DoesNotContain(vehicles.GET_ALL_VEHICLE_IMAGES().Rows.Cast<DataRow>(), r => (int)r["VEHICLEID"] == first);
        }

        [Fact]
        public void UpdateVehicleChangesTheListingFieldsOnly()
        {
            int dealerId = Fixtures.AddDealer(out _);
            int vehicleId = Fixtures.AddVehicle(dealerId, "Toyota", "Corolla", "Sedan", "150000");

            // The arguments after the id are condition, mileage, price, comments and description,
            // all passed as strings.
            vehicles.UPDATE_VEHICLE(vehicleId.ToString(), "Demo", "12000", "145000", "Price cut", "One owner");

            DataRow row = DealerVehicle(dealerId, vehicleId);
            // MILEAGE reads back as int and PRICE as decimal. MAKE staying Toyota shows that the
            // fields not passed are left alone.
            Assert.Equal(("Demo", 12000, 145000m, "Price cut", "One owner", "Toyota"),
                ((string)row["CONDITION"], (int)row["MILEAGE"], (decimal)row["PRICE"], (string)row["COMMENTS"], (string)row["DESCRIPTION"], (string)row["MAKE"]));
        }

        [Fact]
        public void TrackerCountGoesUpByTheRequestsAdded()
        {
            int dealerId = Fixtures.AddDealer(out _);
            // The count is a running total returned as text, so the test checks for an increase of
            // two rather than an absolute value.
            vehicles.GET_TRANSUNION_SERVICE_TRACKER_COUNT(out string before);

            vehicles.INSERT_INTO_TRANSUNION_SERVICE_TRACKER(dealerId, "MM1");
            vehicles.INSERT_INTO_TRANSUNION_SERVICE_TRACKER(dealerId, "MM2");

            vehicles.GET_TRANSUNION_SERVICE_TRACKER_COUNT(out string after);
            Assert.Equal(int.Parse(before) + 2, int.Parse(after));
        }
    }
}
