/*
 * Turns C# arguments into stored-procedure parameters and hands results back in three shapes:
 * nothing for writes, an out value read from an output parameter, or rows loaded into a DataTable
 * (or, for images, into a list of VehicleImageDetails). The class has no fields, so calls share no
 * state and can run in any order. The only link between calls is data, such as the int id that Add
 * returns, which fits the int vehicleID taken by the image and weblink inserts. Every catch
 * rethrows, so any SQL or conversion failure reaches the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using PelvoDor.Objects;

namespace PelvoDor.Services
{
    /// <summary>
    /// Data access for vehicles, their images and website links, filter lists, listings and
    /// valuation-request tracking. Every method runs one stored procedure on the "Talralor"
    /// connection string, opening a new connection per call.
    /// </summary>
    public class VehicleData
    {
        public void Add(int DealerId, string MMCode, string vinnumber, string Make, string Model, string Condition, string Year, string Transmission, string Mileage, string Price, string FuelType, string Extras, string Comments, string Seats, string Doors, string Colour, string DriveType, string FuelCapacity, string EngineCapacity, string EnginePower, string Description, string bodytype, bool VehcileYearModified, out int VehicleId)
        {
            // This connection is not in a using block, so the finally below is what closes it
            // after both success and failure.
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());
            try
            {
                cn.Open();
                using (SqlCommand sqlCmd = new SqlCommand("AddVehicle", cn))
                {
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    // DealerId is the one int input here, so AddWithValue maps it to SqlDbType.Int
                    // rather than NVarChar.
                    sqlCmd.Parameters.AddWithValue("@DealerId", DealerId);
                    sqlCmd.Parameters.AddWithValue("@MMCode", MMCode);
                    sqlCmd.Parameters.AddWithValue("@VehcileVinNumber", vinnumber);
                    sqlCmd.Parameters.AddWithValue("@Make", Make);
                    sqlCmd.Parameters.AddWithValue("@Model", Model);
                    sqlCmd.Parameters.AddWithValue("@Condition", Condition);
                    sqlCmd.Parameters.AddWithValue("@Year", Year);
                    sqlCmd.Parameters.AddWithValue("@Transmission", Transmission);
                    sqlCmd.Parameters.AddWithValue("@Mileage", Mileage);
                    sqlCmd.Parameters.AddWithValue("@FuelType", FuelType);
                    sqlCmd.Parameters.AddWithValue("@Price", Price);
                    sqlCmd.Parameters.AddWithValue("@Extras", Extras);
                    sqlCmd.Parameters.AddWithValue("@Comments", Comments);
                    sqlCmd.Parameters.AddWithValue("@Seats", Seats);
                    sqlCmd.Parameters.AddWithValue("@Doors", Doors);
                    sqlCmd.Parameters.AddWithValue("@Colour", Colour);
                    sqlCmd.Parameters.AddWithValue("@DriveType", DriveType);
                    sqlCmd.Parameters.AddWithValue("@FuelCapacity", FuelCapacity);
                    sqlCmd.Parameters.AddWithValue("@EngineCapacity", EngineCapacity);
                    sqlCmd.Parameters.AddWithValue("@EnginePower", EnginePower);
                    sqlCmd.Parameters.AddWithValue("@Description", Description);
                    sqlCmd.Parameters.AddWithValue("@BODYTYPE", bodytype);
                    // The bool maps to SqlDbType.Bit and is sent as 1 for true and 0 for false.
                    sqlCmd.Parameters.AddWithValue("@VehcileYearModified", VehcileYearModified);
                    // @VehicleId is declared as an Int output with no input value, so the
                    // procedure fills it and it can be read only after ExecuteNonQuery returns.
                    sqlCmd.Parameters.Add("@VehicleId", SqlDbType.Int);
                    sqlCmd.Parameters["@VehicleId"].Direction = ParameterDirection.Output;
                    sqlCmd.ExecuteNonQuery();
                    // The id is converted through its string form: an output of 57 becomes "57"
                    // and then 57. If the procedure leaves the output NULL, ToString yields an
                    // empty string, Convert.ToInt32 throws a FormatException, and the catch passes
                    // it on.
                    VehicleId = Convert.ToInt32(sqlCmd.Parameters["@VehicleId"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The state check lets this finally run cleanly whether Open failed or the call
                // completed.
                if (cn.State != ConnectionState.Closed)
                { cn.Close(); }
            }
        }
        /// <summary>
        /// Stores one image for a vehicle. A path string and an angle label are sent next to the
        /// raw bytes, so each call carries exactly one image.
        /// </summary>
        public void INSERT_VEHICLE_IMAGES(int vehicleID, string path, byte[] imgdata, string imageAngle)
        {

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("INSERT_VEHICLE_IMAGES", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@VehiclePath", path);
                        // A byte[] value makes AddWithValue infer VarBinary, so the image goes in
                        // as binary rather than as text.
                        sqlCmd.Parameters.AddWithValue("@VehicleImage", imgdata);
                        sqlCmd.Parameters.AddWithValue("@IMAGEANGLE", imageAngle);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replaces image bytes, addressed by the image's own id rather than the vehicle id. Only
        /// that id and the new bytes are passed, so the path and angle are not sent from here.
        /// </summary>
        public void UPDATE_VEHICLE_IMAGES(int vehicleImageID, byte[] imgdata)
        {

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("UPDATE_VEHICLE_IMAGES", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEIMAGEID", vehicleImageID);                       
                        sqlCmd.Parameters.AddWithValue("@VehicleImage", imgdata);                        
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes just the vehicle id to REMOVE_ALL_VEHICLE_IMAGES and returns nothing, so the
        /// caller gets no count of affected rows and learns of failure only through an exception.
        /// </summary>
        public void REMOVE_ALL_VEHICLE_IMAGES(int vehicleID)
        {

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("REMOVE_ALL_VEHICLE_IMAGES", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Like the image removal, this is keyed only by the vehicle id and reports nothing back. A
        /// vehicle with no weblinks and one with many look the same to the caller.
        /// </summary>
        public void REMOVE_VEHICLE_WEBLINKS(int vehicleID)
        {

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("REMOVE_VEHICLE_WEBLINKS", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs GET_ALL_VEHICLE_IMAGES with no parameters and returns whatever columns it selects.
        /// An empty result still yields a DataTable, with the result's columns but no rows.
        /// </summary>
        public DataTable GET_ALL_VEHICLE_IMAGES()
        {
            DataTable dt = new DataTable();
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GET_ALL_VEHICLE_IMAGES", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        // CloseConnection closes the connection together with the reader, and the
                        // surrounding using still disposes it if Load throws.
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Loads the rows for one user id. The out error is set to an empty string before the
        /// query, and failures surface as exceptions.
        /// </summary>
        public DataTable GetVehicles(string userId, out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetVehicles", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        // The parameter is typed NVarChar with no size, so its size is taken from
                        // the assigned string; for example, a 36-character id is sent as 36
                        // characters.
                        sqlCmd.Parameters.Add("@UserId", SqlDbType.NVarChar);
                        sqlCmd.Parameters["@UserId"].Value = userId;

                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Same shape as GetVehicles but keyed by dealer id. Here the dealer id is passed as
        /// NVarChar text, while Add takes DealerId as an int.
        /// </summary>
        public DataTable GetDealerVehicles(string dealerid, out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetDealerVehicles", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.Add("@DealerID", SqlDbType.NVarChar);
                        sqlCmd.Parameters["@DealerID"].Value = dealerid;

                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Fetches a filter list for makes. Every search criterion except make is sent, so the rows
        /// depend on the model, body, price range, year and mileage range chosen elsewhere. Bounds
        /// travel as strings (for example, pricemin "50000" and pricemax "150000") and are
        /// interpreted by the procedure.
        /// </summary>
        public DataTable GetAllMakes(string model, string body, string pricemin, string pricemax, string year, string mileagemin, string mileagemax)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetAllMakes", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        // A null string argument is added with a null Value rather than
                        // DBNull.Value, and SqlClient treats such a parameter as not supplied, so
                        // the procedure's default, if it has one, applies.
                        sqlCmd.Parameters.AddWithValue("@MODEL", model);
                        sqlCmd.Parameters.AddWithValue("@BODY", body);
                        sqlCmd.Parameters.AddWithValue("@PRICEMIN", pricemin);
                        sqlCmd.Parameters.AddWithValue("@PRICEMAX", pricemax);
                        sqlCmd.Parameters.AddWithValue("@YEAR", year);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMIN", mileagemin);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMAX", mileagemax);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Mirror of GetAllMakes: make is sent and model is left out, with the same price, year and
        /// mileage bounds.
        /// </summary>
        public DataTable GetAllModels(string make, string body, string pricemin, string pricemax, string year, string mileagemin, string mileagemax)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetAllModels", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@MAKE", make);
                        sqlCmd.Parameters.AddWithValue("@BODY", body);
                        sqlCmd.Parameters.AddWithValue("@PRICEMIN", pricemin);
                        sqlCmd.Parameters.AddWithValue("@PRICEMAX", pricemax);
                        sqlCmd.Parameters.AddWithValue("@YEAR", year);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMIN", mileagemin);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMAX", mileagemax);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Sends make and model but no body, together with the same five range and year arguments
        /// as the other filter lists.
        /// </summary>
        public DataTable GetAllBodies(string make, string model, string pricemin, string pricemax, string year, string mileagemin, string mileagemax)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetAllBodies", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@MAKE", make);
                        sqlCmd.Parameters.AddWithValue("@MODEL", model);
                        sqlCmd.Parameters.AddWithValue("@PRICEMIN", pricemin);
                        sqlCmd.Parameters.AddWithValue("@PRICEMAX", pricemax);
                        sqlCmd.Parameters.AddWithValue("@YEAR", year);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMIN", mileagemin);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMAX", mileagemax);

                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GET_VEHICLE_LISTING(string body, string make, string model, string pricemin, string pricemax, string year, string mileagemin, string mileagemax, string webcode)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GET_VEHICLE_LISTING", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@WEBCODE", webcode);
                        sqlCmd.Parameters.AddWithValue("@MAKE", make);
                        sqlCmd.Parameters.AddWithValue("@BODY", body);
                        sqlCmd.Parameters.AddWithValue("@MODEL", model);
                        sqlCmd.Parameters.AddWithValue("@PRICEMIN", pricemin);
                        sqlCmd.Parameters.AddWithValue("@PRICEMAX", pricemax);
                        sqlCmd.Parameters.AddWithValue("@YEAR", year);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMIN", mileagemin);
                        sqlCmd.Parameters.AddWithValue("@MILEAGEMAX", mileagemax);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Sends both the vehicle id and the user id, and returns as a DataTable whatever rows the
        /// procedure selects. If it selects none, the table comes back empty.
        /// </summary>
        public DataTable REMOVE_VEHICLE(string userid, string vehicleID)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("REMOVE_VEHICLE", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        // The vehicle id is sent as text here even though Add returns an int id.
                        // SQL Server converts it implicitly if the procedure declares a numeric
                        // parameter.
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@USERID", userid);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Status is passed as free text and is not checked here. Vehicle id and user id are both
        /// strings and reach the procedure as NVarChar.
        /// </summary>
        public DataTable UPDATEVEHICLE_STATUS(string userid, string vehicleID, string status)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("UPDATEVEHICLE_STATUS", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@USERID", userid);
                        sqlCmd.Parameters.AddWithValue("@STATUS", status);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable UPDATE_DEALER_VEHICLE(string dealerid, string vehicleID, string status)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("UPDATE_DEALER_VEHICLE", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@DEALERID", dealerid);
                        sqlCmd.Parameters.AddWithValue("@STATUS", status);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable REMOVE_DEALER_VEHICLE(string dealerid, string vehicleID)
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("REMOVE_DEALER_VEHICLE", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@DEALERID", dealerid);
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns the website rows as a DataTable. Nothing is cached, so each call queries the
        /// database again.
        /// </summary>
        public DataTable GET_WEBSITES()
        {
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GET_WEBSITES", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(sqlCmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Sends one vehicle id and one website id per call, so attaching a vehicle to three
        /// websites takes three calls, each with its own connection.
        /// </summary>
        public void INSERT_VEHICLESWEBLINKS(int vehicleID, int websiteID)
        {
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("INSERT_VEHICLESWEBLINKS", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@WEBSITEID", websiteID);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Reads the image rows for one vehicle into an AccessVehicleImageDetails, turning each row
        /// into a VehicleImageDetails whose values are all strings. The vehicle id is passed as
        /// text.
        /// </summary>
        public AccessVehicleImageDetails GetVehiclesImages(string VehicleID)
        {
            AccessVehicleImageDetails accessVehicleImageDetails = new AccessVehicleImageDetails();
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GetVehiclesImages", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHICLEID", VehicleID);

                        sqlCmd.ExecuteNonQuery();
                        // This reader is opened without CloseConnection, so the outer using is
                        // what closes the connection once the loop ends.
                        using (SqlDataReader sdr = sqlCmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                VehicleImageDetails vehicleImageDetails = new VehicleImageDetails();
                                // Binary image data becomes Base64 text: the bytes 1, 2, 3 give
                                // "AQID". A NULL column gives an empty string, so VEHICLEIMAGE is
                                // never null for a row read here.
                                if (sdr["VEHICLEIMAGE"] != DBNull.Value)
                                {
                                    vehicleImageDetails.VEHICLEIMAGE = Convert.ToBase64String((byte[])sdr["VEHICLEIMAGE"]);
                                }
                                else
                                {
                                    vehicleImageDetails.VEHICLEIMAGE = "";
                                }
                                // The remaining columns go through ToString, which turns a
                                // database NULL into an empty string and a datetime value into
                                // text in the current culture's format. Each named column must be
                                // present in the result, or the reader's indexer throws
                                // IndexOutOfRangeException.
                                vehicleImageDetails.VEHICLEIMAGEID = sdr["VEHICLEIMAGEID"].ToString();
                                vehicleImageDetails.WEBSITEID = sdr["WEBSITEID"].ToString();
                                vehicleImageDetails.WEBSITENAME = sdr["WEBSITENAME"].ToString();
                                vehicleImageDetails.VEHICLEID = sdr["VEHICLEID"].ToString();
                                vehicleImageDetails.DATEUPLOADED = sdr["DATEUPLOADED"].ToString();
                                vehicleImageDetails.CONDITION = sdr["CONDITION"].ToString();
                                vehicleImageDetails.MILEAGE = sdr["MILEAGE"].ToString();
                                vehicleImageDetails.PRICE = sdr["PRICE"].ToString();
                                vehicleImageDetails.COMMENTS = sdr["COMMENTS"].ToString();
                                vehicleImageDetails.DESCRIPTION = sdr["DESCRIPTION"].ToString();
                                // Rows are appended in reader order, so aaData keeps the order in
                                // which the procedure returns them.
                                accessVehicleImageDetails.aaData.Add(vehicleImageDetails);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return accessVehicleImageDetails;

        }

        public void UPDATE_VEHICLE(string vehicleID, string condition, string mileage, string price, string comments, string description)
        {
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("UPDATE_VEHICLE", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@VEHCILEID", vehicleID);
                        sqlCmd.Parameters.AddWithValue("@CONDITION", condition);
                        sqlCmd.Parameters.AddWithValue("@Mileage", mileage);
                        sqlCmd.Parameters.AddWithValue("@Price", price);
                        sqlCmd.Parameters.AddWithValue("@Comments", comments);
                        sqlCmd.Parameters.AddWithValue("@Description", description);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Sends a dealer id, typed int here, and an MM code, and returns nothing.
        /// GET_TRANSUNION_SERVICE_TRACKER_COUNT is the method that reads a number back from this
        /// tracker.
        /// </summary>
        public void INSERT_INTO_TRANSUNION_SERVICE_TRACKER(int dealerid, string mmcode)
        {
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("INSERT_INTO_TRANSUNION_SERVICE_TRACKER", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;
                        sqlCmd.Parameters.AddWithValue("@DEALERID", dealerid);
                        sqlCmd.Parameters.AddWithValue("@MMCODE", mmcode);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Reports the request count as text through the out parameter. It starts as "0", becomes
        /// the returned integer as a string (an output of 42 gives "42"), and becomes null when the
        /// procedure leaves the output NULL.
        /// </summary>
        public void GET_TRANSUNION_SERVICE_TRACKER_COUNT(out string numberOfRequests)
        {
            numberOfRequests = "0";
            try
            {
                using (SqlConnection sqlCn = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    sqlCn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand("GET_TRANSUNION_SERVICE_TRACKER_COUNT", sqlCn))
                    {
                        sqlCmd.CommandType = CommandType.StoredProcedure;

                        // The output parameter is built on its own with Int type and Output
                        // direction before being added, and it needs no input value.
                        SqlParameter nrOfrequests = new SqlParameter("@NUMBEROFREQUESTS", SqlDbType.Int);
                        nrOfrequests.Direction = ParameterDirection.Output;
                        sqlCmd.Parameters.Add(nrOfrequests);


                        sqlCmd.ExecuteNonQuery();

                        // IsDBNull is checked first because ToString on DBNull would give an empty
                        // string instead of the null chosen here.
                        numberOfRequests = Convert.IsDBNull(sqlCmd.Parameters["@NUMBEROFREQUESTS"].Value) ? null : sqlCmd.Parameters["@NUMBEROFREQUESTS"].Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
    }
}
