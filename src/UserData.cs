/*
 * Handles user sign-in, identity lookups and password reset data through SQL Server stored
 * procedures, each method opening a connection from the "Talralor" connection string for a single
 * call. Login sends the password as given and returns the procedure's rows, while USER_LOGIN_AUTH
 * derives a salt and a hash with Tools and reads a short output flag. GET_USERID_TYPE yields the
 * uid that USER_LOGIN_AUTH takes as a string, and a uid of 0 makes it return false without
 * querying. PASSWORD_CODE, GET_PASSWORD_CODE and SET_PASSWORD key on the same integer user id that
 * GET_USERID returns for an email.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using PelvoDor.Objects;


namespace PelvoDor.Services
{
    /// <summary>
    /// Holds no fields; each method creates and closes its own connection, and the methods differ
    /// in whether they swallow, return or rethrow errors.
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Returns the UserLogin procedure's rows for the user name and password, the password sent
        /// exactly as passed in. Failures are reported through error, so an empty table with an
        /// empty error is told apart from a failed call only by checking error.
        /// </summary>
        public DataTable Login(string userName, string password, out string error)
        {
            DataTable dt = new DataTable();
            error = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("UserLogin", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("@UserName", SqlDbType.NVarChar);
                        cmd.Parameters["@UserName"].Value = userName;

                        cmd.Parameters.Add("@Password", SqlDbType.NVarChar);
                        cmd.Parameters["@Password"].Value = password;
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
        /// Reads three ints for one login from output parameters. Any failure is swallowed rather
        /// than thrown, and uid is left at 0.
        /// </summary>
        public void GET_USERID_TYPE(string login, out int uid, out int userType, out int dealerID)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "GET_USERID_TYPE";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            // All three outs start at 0 so each has a value on the swallowed-error path.
            userType = 0;
            uid = 0;
            dealerID = 0;

            try
            {
                cmd.Parameters.AddWithValue("@LOGIN", login);

                cmd.Parameters.Add("@UID", SqlDbType.Int);
                cmd.Parameters["@UID"].Direction = ParameterDirection.Output;

                cmd.Parameters.Add("@USERTYPE", SqlDbType.Int);
                cmd.Parameters["@USERTYPE"].Direction = ParameterDirection.Output;

                cmd.Parameters.Add("@DEALERID", SqlDbType.Int);
                cmd.Parameters["@DEALERID"].Direction = ParameterDirection.Output;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // A NULL output converts through DBNull.ToString to "", and Convert.ToInt32("")
                // throws FormatException. The assignments run in order: if @USERTYPE is NULL, uid
                // was already set and is reset to 0 in the catch while userType and dealerID stay
                // 0; if only @DEALERID is NULL, userType keeps the value it read.
                uid = Convert.ToInt32(cmd.Parameters["@UID"].Value.ToString());
                userType = Convert.ToInt32(cmd.Parameters["@USERTYPE"].Value.ToString());
                dealerID = Convert.ToInt32(cmd.Parameters["@DEALERID"].Value.ToString());

            }
            catch (Exception)
            {
                uid = 0;   
            }


            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

        public bool USER_LOGIN_AUTH(string login, string pass, string uid)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "USER_LOGIN_AUTH";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                // Convert.ToInt32 throws on text such as "abc", which the catch turns into false,
                // and "0" skips the query entirely.
                if (Convert.ToInt32(uid) > 0)
                {
                   

                    Tools tools = new Tools();
                    // The salt is made from the login and the hash from the password and that
                    // salt; the hash, not the plain password, is what goes to @PASS.
                    string salt = tools.CreateSalt(login);
                    string hashword = tools.CreatePasswordHash(pass, salt);

                    cmd.Parameters.AddWithValue("@LOGIN", login);
                    cmd.Parameters.AddWithValue("@PASS", hashword);

                    // VarChar(5) fits "False". Convert.ToBoolean accepts "True" or "False" in any
                    // letter case, while a value such as "1", or "" from a NULL output, throws and
                    // becomes false through the catch.
                    cmd.Parameters.Add("@CHECK", SqlDbType.VarChar, 5);
                    cmd.Parameters["@CHECK"].Direction = ParameterDirection.Output;

                    cmd.Connection.Open();
                    cmd.ExecuteNonQuery();

                    string ret = cmd.Parameters["@CHECK"].Value.ToString();


                    return Convert.ToBoolean(ret);             
                }
            return false;
            }

            catch (Exception)
            {
            return false;
            }

            finally
            {
                // Also runs after the return inside the try; when uid is not above zero the
                // connection was never opened, so nothing needs closing.
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }


        /// <summary>
        /// Returns an empty string on success or the exception message on failure, rather than
        /// throwing.
        /// </summary>
        public string UpdateState(string dealerId, bool state)
        {
            string sqlstr = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString()))
                {

                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("UpdateUserState", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("@DealerId", SqlDbType.Int);
                        // dealerId is a string placed in an Int parameter; SqlClient converts it
                        // when the command runs, so "12" works while "x" fails, and that failure's
                        // message becomes the return value.
                        cmd.Parameters["@DealerId"].Value = dealerId;

                        cmd.Parameters.Add("@State", SqlDbType.Bit);
                        cmd.Parameters["@State"].Value = state;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                sqlstr = ex.Message;
            }
            return sqlstr;
        }

        /// <summary>
        /// Resolves an email to a user id through an output parameter. A NULL output makes
        /// Convert.ToInt32("") throw, which reaches the caller as a plain Exception rather than as
        /// userid 0.
        /// </summary>
        public void GET_USERID(string email, out int userid)
        {
            userid = 0;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "GET_USERID";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@EMAIL", email);

                cmd.Parameters.Add("@USERID", SqlDbType.Int);
                cmd.Parameters["@USERID"].Direction = ParameterDirection.Output;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                userid = Convert.ToInt32(cmd.Parameters["@USERID"].Value.ToString());
           

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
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
        /// Stores passwordCode for userid through its procedure; the code travels as NVarChar via
        /// AddWithValue, and GET_PASSWORD_CODE is the matching read.
        /// </summary>
        public void PASSWORD_CODE(int userid, String passwordCode)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "PASSWORD_CODE";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@USERID", userid);
                cmd.Parameters.AddWithValue("@PASSWORDCODE", passwordCode);

          
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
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
        /// Reads the stored code for userid through a VarChar(50) output. A NULL output becomes ""
        /// through DBNull.ToString, so a missing code only matches an empty string.
        /// </summary>
        public void GET_PASSWORD_CODE(int userid, out string passwordCode)
        {
            passwordCode = "";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "GET_PASSWORD_CODE";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@USERID", userid);

                cmd.Parameters.Add("@PASSWORDCODE", SqlDbType.VarChar, 50);
                cmd.Parameters["@PASSWORDCODE"].Direction = ParameterDirection.Output;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                passwordCode = cmd.Parameters["@PASSWORDCODE"].Value.ToString();
  

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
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
        /// Sends password exactly as passed; no Tools hashing is applied here, unlike in
        /// USER_LOGIN_AUTH.
        /// </summary>
        public void SET_PASSWORD(int userid, String password)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SET_PASSWORD";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@USERID", userid);
                cmd.Parameters.AddWithValue("@PASSWORD", password);


                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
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
        /// Creates a user from an email and a password, both sent as given; failures rethrow as a
        /// plain Exception with the original message.
        /// </summary>
        public void CREATE_SYSTEM_USER(string email, String Password)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "CREATE_SYSTEM_USER";
            cmd.CommandTimeout = 1200;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Talralor"].ToString());

            try
            {
                cmd.Parameters.AddWithValue("@EMAIL", email);
                cmd.Parameters.AddWithValue("@Password", Password);


                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

        }

    }
}
