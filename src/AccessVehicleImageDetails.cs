/*
 * Holds the image rows that GetVehiclesImages collects, in the aaData list.
 */
using System.Collections.Generic;

namespace PelvoDor.Services
{
    public class AccessVehicleImageDetails
    {
        public List<VehicleImageDetails> aaData = new List<VehicleImageDetails>();
    }
}
