/*
 * Reads and writes dealer records and several lookup lists through SQL Server stored procedures.
 * Each method opens its own connection from the "Talralor" connection string for a single call, so
 * no state is shared between calls. The write methods (Add, UPDATE_DEALER, the two activation
 * toggles and the web link methods) copy arguments into procedure parameters and execute without
 * reading results. The lookups return either a DataTable filled from the procedure's result set or
 * a single value through an output parameter. Failures surface in two ways: the GetAll* methods
 * catch and report the message through an out string, while every other method rethrows.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using PelvoDor.Objects;

namespace PelvoDor.Services
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls; every method builds its own
    /// connection and command.
    /// </summary>
    public class DealerData
    {
        /// <summary>
        /// Inserts a dealer by mapping each Dealer property below onto a parameter of the AddDealer
        /// procedure. SqlClient binds stored procedure parameters by name, so each name here must
        /// match the procedure's declared name exactly, while their order does not matter.
        /// </summary>
        public void Add(Dealer dealer)
        {
            // Open runs before the try, so a failure to connect reaches the caller as the original
            // exception rather than the rewrapped Exception thrown in the catch below.
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());
            con.Open();
            try
            {
                using (SqlCommand cmd = new SqlCommand("AddDealer", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    
                    // NVarChar parameters are declared without a size, so SqlClient sizes each one
                    // from the value assigned to it.
                    cmd.Parameters.Add("@DealerName", SqlDbType.NVarChar);
                    cmd.Parameters["@DealerName"].Value = dealer.DealerName;

                    cmd.Parameters.Add("@Director", SqlDbType.NVarChar);
                    cmd.Parameters["@Director"].Value = dealer.Director;

                    cmd.Parameters.Add("@CompanyRegistration", SqlDbType.NVarChar);
                    cmd.Parameters["@CompanyRegistration"].Value = dealer.CompanyRegistration;

                    cmd.Parameters.Add("@VAT", SqlDbType.NVarChar);
                    cmd.Parameters["@VAT"].Value = dealer.VAT;

                    cmd.Parameters.Add("@StreetAddress1", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddress1"].Value = dealer.StreetAddress1;


                    cmd.Parameters.Add("@StreetAddress2", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddress2"].Value = dealer.StreetAddress2;

                    cmd.Parameters.Add("@StreetAddressPostalCode", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddressPostalCode"].Value = dealer.StreetAddressPostalCode;

                    cmd.Parameters.Add("@PostalAddress1", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddress1"].Value = dealer.PostalAddress1;

                    cmd.Parameters.Add("@PostalAddress2", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddress2"].Value = dealer.PostalAddress2;

                    cmd.Parameters.Add("@PostalAddressCode", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddressCode"].Value =dealer.PostalAddressCode;

                    cmd.Parameters.Add("@TelephoneNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@TelephoneNumber"].Value = dealer.TelephoneNumber;

                    cmd.Parameters.Add("@MobileNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@MobileNumber"].Value = dealer.MobileNumber;

                    cmd.Parameters.Add("@EmailAddress", SqlDbType.NVarChar);
                    cmd.Parameters["@EmailAddress"].Value = dealer.EmailAddress;

                    // The only Int parameter in this method; the dealer's status is passed as an
                    // id rather than as text.
                    cmd.Parameters.Add("@DealerShipStatusId", SqlDbType.Int);
                    cmd.Parameters["@DealerShipStatusId"].Value =dealer.DealerShipStatusId;

                    cmd.Parameters.Add("@FSPNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@FSPNumber"].Value = dealer.FSPNumber;

                    cmd.Parameters.Add("@FinanceHouse", SqlDbType.NVarChar);
                    cmd.Parameters["@FinanceHouse"].Value = dealer.FinanceHouse;

                    cmd.Parameters.Add("@DealerUserName", SqlDbType.NVarChar);
                    cmd.Parameters["@DealerUserName"].Value = dealer.DealerUserName;


                    cmd.Parameters.Add("@DealerPassword", SqlDbType.NVarChar);
                    cmd.Parameters["@DealerPassword"].Value =dealer.DealerPassword;

                    // Bit parameters carry the four website flags that follow.
                    cmd.Parameters.Add("@EMWebsite", SqlDbType.Bit);
                    cmd.Parameters["@EMWebsite"].Value = dealer.EMWebsite;

                    cmd.Parameters.Add("@ZamWebsite", SqlDbType.Bit);
                    cmd.Parameters["@ZamWebsite"].Value = dealer.ZamWebsite;

                    // The property PremWebsite feeds the parameter spelled @PremMWebsite; renaming
                    // either side must keep the procedure's spelling.
                    cmd.Parameters.Add("@PremMWebsite", SqlDbType.Bit);
                    cmd.Parameters["@PremMWebsite"].Value = dealer.PremWebsite;

                    cmd.Parameters.Add("@Cars2Website", SqlDbType.Bit);
                    cmd.Parameters["@Cars2Website"].Value = dealer.Cars2Website;

                    // The one VarChar, rather than NVarChar, parameter in this method.
                    cmd.Parameters.Add("@DealerWebsite", SqlDbType.VarChar);
                    cmd.Parameters["@DealerWebsite"].Value = dealer.DealerWebsite;

                    // Runs the insert; no row count or generated id is read back, so this method
                    // gives the caller no way to learn the new dealer's id.
                    cmd.ExecuteNonQuery();
                }
                

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying the same message, not the original
                // SqlException type.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Closes only if the connection reached an open state; this runs on success and on
                // the rethrow path alike.
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Updates the dealer identified by dealerid with the registration, address and contact
        /// fields of dealer. The dealer's name, email, status, credentials and website flags are
        /// not sent, so values set on those properties play no part in this call.
        /// </summary>
        public void UPDATE_DEALER(int dealerid, Dealer dealer)
        {

            // As in Add, Open sits outside the try, so a connection failure propagates unwrapped.
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());
            con.Open();
            try
            {
                using (SqlCommand cmd = new SqlCommand("UPDATE_DEALER", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;


                    // The row key comes from the separate dealerid argument, not from any property
                    // of the Dealer object.
                    cmd.Parameters.Add("@DEALERID", SqlDbType.Int);
                    cmd.Parameters["@DEALERID"].Value = dealerid;
                 
                    cmd.Parameters.Add("@Director", SqlDbType.NVarChar);
                    cmd.Parameters["@Director"].Value = dealer.Director;

                    cmd.Parameters.Add("@CompanyRegistration", SqlDbType.NVarChar);
                    cmd.Parameters["@CompanyRegistration"].Value = dealer.CompanyRegistration;

                    cmd.Parameters.Add("@VAT", SqlDbType.NVarChar);
                    cmd.Parameters["@VAT"].Value = dealer.VAT;

                    cmd.Parameters.Add("@StreetAddress1", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddress1"].Value = dealer.StreetAddress1;


                    cmd.Parameters.Add("@StreetAddress2", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddress2"].Value = dealer.StreetAddress2;

                    cmd.Parameters.Add("@StreetAddressPostalCode", SqlDbType.NVarChar);
                    cmd.Parameters["@StreetAddressPostalCode"].Value = dealer.StreetAddressPostalCode;

                    cmd.Parameters.Add("@PostalAddress1", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddress1"].Value = dealer.PostalAddress1;

                    cmd.Parameters.Add("@PostalAddress2", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddress2"].Value = dealer.PostalAddress2;

                    cmd.Parameters.Add("@PostalAddressCode", SqlDbType.NVarChar);
                    cmd.Parameters["@PostalAddressCode"].Value = dealer.PostalAddressCode;

                    cmd.Parameters.Add("@TelephoneNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@TelephoneNumber"].Value = dealer.TelephoneNumber;

                    cmd.Parameters.Add("@MobileNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@MobileNumber"].Value = dealer.MobileNumber;

                    // FSPNumber is the last field sent; Dealer properties not listed above are
                    // ignored even when set.
                    cmd.Parameters.Add("@FSPNumber", SqlDbType.NVarChar);
                    cmd.Parameters["@FSPNumber"].Value = dealer.FSPNumber;

                   
                    // The affected-row count returned by ExecuteNonQuery is discarded, so the
                    // caller cannot tell from this method whether any dealer matched dealerid.
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Returns every row produced by the GetAllDealers procedure. On failure the exception is
        /// caught and its message placed in error, and a table is still returned rather than null,
        /// so callers must test error for an empty string to know whether the rows are complete.
        /// </summary>
        public DataTable GetAllDealers(out string error)
        {
            DataTable dt = new DataTable();
            // error starts empty so it stays empty on the success path.
            error = string.Empty;
            try
            {
                // The using block disposes the connection even if Open or the reader throws.
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllDealers", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // CloseConnection ties the connection to the reader, so the connection
                        // closes when the reader does; the outer using still covers the failure
                        // path.
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        public void GET_DEALER_NAME(string dealerId, out string dealerName)
        {

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "GET_DEALER_NAME";
            // CommandTimeout is in seconds, so 1200 lets the procedure run for twenty minutes
            // before SqlClient aborts it.
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());
            dealerName = "";
            try
            {
                cmd.Parameters.AddWithValue("@DEALERID", dealerId);

                // Variable-length output parameters need an explicit Size, since SqlClient uses it
                // to hold the returned value; here the name is given room for 100 characters.
                cmd.Parameters.Add("@DEALERNAME", SqlDbType.VarChar, 100);
                cmd.Parameters["@DEALERNAME"].Direction = ParameterDirection.Output;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // A SQL NULL comes back as DBNull, whose ToString is empty, so if the procedure
                // leaves the output NULL, dealerName becomes "" rather than an exception being
                // raised.
                dealerName = cmd.Parameters["@DEALERNAME"].Value.ToString();


            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }


            finally
            {
                // Closes the connection whether the call succeeded or rethrew.
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

        /// <summary>
        /// Same catch-and-report pattern as GetAllDealers, reading the GetAllMakes procedure with
        /// no parameters.
        /// </summary>
        public DataTable GetAllMakes(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllMakes", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as GetAllDealers, reading the GetAllBodies procedure.
        /// </summary>
        public DataTable GetAllBodies(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllBodies", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as GetAllDealers, reading the GetAllConditions procedure.
        /// </summary>
        public DataTable GetAllConditions(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllConditions", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as GetAllDealers, reading the GetAllMaxMileage procedure.
        /// </summary>
        public DataTable GetAllMaxMileage(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllMaxMileage", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// The only list lookup filtered by an argument. makeId is a string passed through
        /// AddWithValue, so it travels as NVarChar and any conversion to the procedure's parameter
        /// type happens on the server; a value that cannot convert is reported through error.
        /// </summary>
        public DataTable GetAllModels(string makeId,out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllModels", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MakeId", makeId);
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as GetAllDealers, reading the GetAllTransmissions procedure.
        /// </summary>
        public DataTable GetAllTransmissions(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllTransmissions", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as GetAllDealers, reading the GetAllYears procedure.
        /// </summary>
        public DataTable GetAllYears(out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GetAllYears", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Calls SET_DEALER_INACTIVE for one dealer id and reads nothing back. SET_DEALER_ACTIVE
        /// below has the identical shape and differs only in the procedure name.
        /// </summary>
        public void SET_DEALER_INACTIVE(int dealerID)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SET_DEALER_INACTIVE";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {

                // AddWithValue infers an Int parameter from the int argument.
                cmd.Parameters.AddWithValue("@DEALERID", dealerID);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();


            }
            catch (Exception ex)
            {
                // Rethrows the caught exception object itself, so its type is kept, unlike Add and
                // UPDATE_DEALER, which wrap the message in a plain Exception.
                throw ex;

            }

            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

        public void SET_DEALER_ACTIVE(int dealerID)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SET_DEALER_ACTIVE";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {

                cmd.Parameters.AddWithValue("@DEALERID", dealerID);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();


            }
            catch (Exception ex)
            {
                throw ex;

            }

            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }


        /// <summary>
        /// Links one web id to one dealer per call; linking several sites takes one call, and one
        /// connection, per web id.
        /// </summary>
        public void INSERT_DEALER_WEBLINK(int dealerID, int webid)
        {

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "INSERT_DEALER_WEBLINK";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());



            try
            {
                cmd.Parameters.AddWithValue("@DEALERID", dealerID);
                cmd.Parameters.AddWithValue("@WEBID", webid);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();



            }
            catch (Exception ex)
            {
                // Rethrows the same exception object, keeping its type.
                throw ex;

                
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

        /// <summary>
        /// Sends only the dealer id, with no web id, so which links are removed is decided by the
        /// procedure from the dealer id alone, unlike INSERT_DEALER_WEBLINK, which names a single
        /// web id.
        /// </summary>
        public void REMOVE_DEALER_WEBLINK(int dealerID)
        {

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "REMOVE_DEALER_WEBLINK";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@DEALERID", dealerID); 
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();



            }
            catch (Exception ex)
            {
                throw ex;


            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

        /// <summary>
        /// Returns the rows from GET_DEALER_WEBLINK for one dealer. Unlike the GetAll* lookups it
        /// has no error out parameter: failures rethrow as a plain Exception carrying the message.
        /// </summary>
        public DataTable GET_DEALER_WEBLINK(int dealerid)
        {
            DataTable dt = new DataTable();
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("GET_DEALER_WEBLINK", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DEALERID", dealerid);
                        // CloseConnection closes the connection along with the reader, and the
                        // using block covers the case where the reader throws.
                        dt.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return dt;
        }
    }
}
