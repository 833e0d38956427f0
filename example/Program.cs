/*
 * Chains the ids each call hands back: the dealer id is read back through the new login, the
 * vehicle id comes out of Add, and the website row and vehicle id then drive the link, listing and
 * image reads.
 */
using System;
using System.Data;
using PelvoDor.Objects;
using PelvoDor.Services;

// Registers a dealer, adds a vehicle with one image, links it to a website and prints that
// website's listing and the vehicle's image rows.
string login = "example" + DateTime.Now.Ticks;
// The tick count gives a new login on every run, and the user name and e-mail are both built from
// it.
new DealerData().Add(new Dealer { DealerName = "Example Motors", EmailAddress = login + "@example.com", DealerUserName = login, DealerPassword = "secret" });
new UserData().GET_USERID_TYPE(login, out _, out _, out int dealerId);

VehicleData vehicles = new VehicleData();
vehicles.Add(dealerId, "MM1", "VIN" + login, "Toyota", "Corolla", "Used", "2021", "Manual", "45000", "189900", "Petrol",
    "Aircon", "One owner", "5", "4", "White", "FWD", "50", "1.8", "103", "A tidy Corolla", "Sedan", false, out int vehicleId);
vehicles.INSERT_VEHICLE_IMAGES(vehicleId, "front.jpg", new byte[] { 0xFF, 0xD8, 0xFF }, "Front");
// Takes the first website returned, and Rows[0] throws if there is none.
DataRow website = vehicles.GET_WEBSITES().Rows[0];
vehicles.INSERT_VEHICLESWEBLINKS(vehicleId, (int)website["WEBSITEID"]);

Console.WriteLine($"Listing on {website["WEBSITENAME"]}:");
// Only the ninth argument, that website's WEBCODE, is filled in.
foreach (DataRow row in vehicles.GET_VEHICLE_LISTING("", "", "", "", "", "", "", "", (string)website["WEBCODE"]).Rows)
    Console.WriteLine($"  vehicle {row["VEHICLEID"]}: {row["YEAR"]} {row["MAKE"]} {row["MODEL"]}, R{row["PRICE"]}, {row["DealerName"]}");

Console.WriteLine($"Images of vehicle {vehicleId}:");
foreach (VehicleImageDetails image in vehicles.GetVehiclesImages(vehicleId.ToString()).aaData)
    Console.WriteLine($"  image {image.VEHICLEIMAGEID} ({image.VEHICLEIMAGE}) on {image.WEBSITENAME}, {image.CONDITION}, {image.MILEAGE} km, R{image.PRICE}");
