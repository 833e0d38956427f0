/*
 * Holds one image row in string form. GetVehiclesImages fills these public fields, with
 * VEHICLEIMAGE as Base64 text, and collects them in AccessVehicleImageDetails.aaData.
 */
namespace PelvoDor.Services
{
    public class VehicleImageDetails
    {
        public string VEHICLEIMAGEID;
        public string VEHICLEIMAGE;
        public string VEHICLEID;
        public string WEBSITEID;
        public string WEBSITENAME;
        public string DATEUPLOADED;
        public string CONDITION;
        public string MILEAGE;
        public string PRICE;
        public string EXTRAS;
        public string COMMENTS;
        public string SEATS;
        public string DRIVETYPE;
        public string DESCRIPTION;
    }
}
