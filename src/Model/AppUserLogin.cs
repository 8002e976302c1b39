/*
 * Keeps one handheld user's login, handset and site details in public fields and runs the parking
 * app's database work through SqlServerDataAccess: login, vehicle entry and exit, passes,
 * penalties, receipt numbers and daily reports. Login runs in order:
 * checkAppUserIsValidLoginCredentials fills idCustomer, the caller stores a
 * generateTokenForTheCustomer value in token, then checkSiteAndDeviceRegistrationDetailsForTheUser
 * writes the session row that checkLoginStatus and logoutUser match on imei, token and emailID.
 * Entry and exit pass an InRequestDetails through saveParkingInRequest and the two exit methods,
 * which judge pass coverage from startdate and Enddate and price the stay from Tbl_Rate. Many
 * lookups return "-" or false both for no row and for a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ApiDbProcessor.Model
{
    /// <summary>
    /// Instance state is the logged-in user's profile plus the site and device bound to the
    /// handset. The login and session methods read and write these fields, while the parking, pass,
    /// penalty and report methods take everything they need from their arguments and leave the
    /// fields alone.
    /// </summary>
    public class AppUserLogin
    {
        /// <summary>
        /// Filled from User_Name by checkAppUserIsValidLoginCredentials; nothing else in this class
        /// reads it.
        /// </summary>
        public string userName;
        /// <summary>
        /// Login id: it must be set before checkAppUserIsValidLoginCredentials, which matches it
        /// against UserLoginID and then overwrites it with the stored text. It is later written as
        /// LoginId of the session row and matched again by checkLoginStatus and logoutUser.
        /// </summary>
        public string emailID;
        /// <summary>
        /// Part of the token hash input in generateTokenForTheCustomer.
        /// checkAppUserIsValidLoginCredentials replaces it with Mobil_No, so a token made before
        /// that call hashes the caller's value and one made after hashes the stored one.
        /// </summary>
        public string mobileNo;
        /// <summary>
        /// Handset IMEI: it selects the device row in
        /// checkSiteAndDeviceRegistrationDetailsForTheUser and, together with token and emailID,
        /// identifies the session row for checkLoginStatus and logoutUser.
        /// </summary>
        public string imei;
        /// <summary>
        /// Session token. generateTokenForTheCustomer returns a token but does not store it, so the
        /// caller has to assign it here before the session INSERT runs, and send the same value
        /// back for checkLoginStatus and logoutUser.
        /// </summary>
        public string token;
        /// <summary>
        /// Matched against Tbl_HR in the credential check and copied as given into the session row.
        /// </summary>
        public string password;
        /// <summary>
        /// User_ID from Tbl_HR. It is placed unquoted into the session INSERT text, so
        /// checkAppUserIsValidLoginCredentials must have filled it with the numeric id before
        /// checkSiteAndDeviceRegistrationDetailsForTheUser runs.
        /// </summary>
        public string idCustomer;
        /// <summary>
        /// siteName through siteTypeName are filled from the first device and site row found by
        /// checkSiteAndDeviceRegistrationDetailsForTheUser; deviceId is also placed unquoted into
        /// the session INSERT, so it holds the numeric DeviceID text.
        /// </summary>
        public string siteName;
        public string siteAddress;
        public string deviceId;
        public string siteId;
        public string deviceNumber;
        /// <summary>
        /// Raw SiteType text, '0' when the column is NULL; siteTypeName is derived from this value
        /// rather than read from the database.
        /// </summary>
        public string siteType;
        public string siteTypeName;

        /// <summary>
        /// Concatenates imei, mobileNo and a fresh random pin and hashes the result, so two calls
        /// for the same handset give different tokens. The result is a 40-character uppercase hex
        /// string, and nothing is stored on the instance.
        /// </summary>
        public string generateTokenForTheCustomer()
        {
            string tokenPin = RandomPin(10);
            // A null imei or mobileNo concatenates as nothing in C#, so the hash still runs and
            // only the pin varies the output.
            return GetSHA1Hash(imei + mobileNo + tokenPin);
        }

        /// <summary>
        /// Builds a digit string from bytes of the platform's cryptographic random generator,
        /// turning each byte into one decimal digit by a remainder.
        /// </summary>
        public string RandomPin(int size)
        {
            string _pin = "";
            // The using block disposes the generator once the loop has finished.
            using (RandomNumberGenerator _random = RandomNumberGenerator.Create())
            {
                // A one-byte buffer is refilled on each pass, so each digit consumes exactly one
                // random byte.
                byte[] _digit = new byte[1];
                for (int i = 1; i < size; i++)
                {
                    _random.GetBytes(_digit);
                    // Worked example: a byte of 200 gives 200 % 9 = 2, which is appended as the
                    // character '2'.
                    _pin = _pin + (_digit[0] % 9).ToString();
                }
            }
            return _pin;
        }

        /// <summary>
        /// Hashes the text's bytes in Encoding.Default and writes each of the 20 digest bytes as
        /// two uppercase hex digits, giving 40 characters. Encoding.Default depends on the platform
        /// and machine, so text with non-ASCII characters can hash differently on another machine.
        /// </summary>
        public string GetSHA1Hash(string str)
        {
            SHA1 sha1 = SHA1.Create();
            byte[] hashData = sha1.ComputeHash(Encoding.Default.GetBytes(str));
            StringBuilder returnValue = new StringBuilder();
            for (int i = 0; i < hashData.Length; i++)
            {
                // X2 pads to two digits: byte 10 becomes '0A', not 'A', which keeps every output
                // exactly 40 characters long.
                returnValue.Append(hashData[i].ToString("X2"));
            }
            return returnValue.ToString();
        }

        /// <summary>
        /// Returns the active Tbl_HR rows whose UserLoginID matches, holding only that column. An
        /// exception from the query leaves the empty table created on the first line, so a failure
        /// looks the same to the caller as no match.
        /// </summary>
        public DataTable GetAppUserDetailsByEmail(string email)
        {
            DataTable dt = new DataTable();
            try
            {
                // The data layer's error text goes into this local and is discarded when the
                // method returns.
                string sResult = "";
                string query = "Select UserLoginId from Tbl_HR Where UserLoginID=@email AND  Status ='1'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@email", email));
            }
            catch (Exception ex)
            {

            }
            return dt;
        }

        /// <summary>
        /// Reports whether an active Tbl_HR row has this login id, building a trace in sResult
        /// along the way: '1', then ' 2 Query=' with the SQL, then whatever the data layer writes,
        /// then ' DT COUNT = ' with the row count.
        /// </summary>
        public bool checkAppUserExistsOrNot(string email, ref string sResult)
        {
            bool status = false;
            // Assigning rather than appending discards whatever text the caller passed in sResult.
            sResult = "1";
            DataTable dt = new DataTable();
            try
            {
                string query = "Select UserLoginId from Tbl_HR Where UserLoginID=@email AND  Status =1";
                sResult = sResult + " 2 Query=" + query;
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@email", email));
                sResult = sResult + " DT COUNT = " + dt.Rows.Count;
                // Any matching row is enough; duplicate rows for the same login still give true.
                if (dt != null && dt.Rows.Count > 0)
                {
                    sResult = sResult + " 3 DT COUNT = " + dt.Rows.Count;

                    status = true;
                }
            }
            catch (Exception ex)
            {

            }
            // Exceptions are swallowed, so a failed query reads to the caller as a user who does
            // not exist.
            return status;
        }


        /// <summary>
        /// Matches the emailID and password fields against an active Tbl_HR row and, on a hit,
        /// overwrites idCustomer, userName, emailID and mobileNo from the first row. Unlike its
        /// neighbours it has no try block, so an exception from the data layer reaches the caller
        /// instead of returning false.
        /// </summary>
        public bool checkAppUserIsValidLoginCredentials(ref string error)
        {
            bool status = false;
            DataTable dt = new DataTable();
            // Status is compared as the text '1' here, while checkAppUserExistsOrNot compares it
            // with the number 1; the server converts either form for the comparison.
            string query = "Select User_Name,UserLoginID, Mobil_No,User_Type, User_ID from Tbl_HR Where UserLoginID=@emailID and password=@password and Status='1'";
            dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref error, new SqlParameter("@emailID", emailID), new SqlParameter("@password", password));
            if (dt != null && dt.Rows.Count > 0)
            {
                // idCustomer set here is what the session INSERT later concatenates, so this call
                // has to come before checkSiteAndDeviceRegistrationDetailsForTheUser.
                idCustomer = dt.Rows[0]["User_ID"].ToString();
                userName = dt.Rows[0]["User_Name"].ToString();
                // emailID is replaced with the stored UserLoginID text, so later session rows
                // carry the database's spelling of the id rather than the characters the client
                // typed.
                emailID = dt.Rows[0]["UserLoginID"].ToString();
                mobileNo = dt.Rows[0]["Mobil_No"].ToString();

                status = true;
            }
            return status;
        }

        /// <summary>
        /// Finds the device registered to imei, joined through the device-site-employee mapping to
        /// its site, copies the first row into the site and device fields, then records a login
        /// session row in Tbl_HR_App_Login. Returns true as soon as a device row is found; the
        /// INSERT's result does not change status. Needs idCustomer, token, emailID and password
        /// set beforehand, since all four go into that row.
        /// </summary>
        public bool checkSiteAndDeviceRegistrationDetailsForTheUser()
        {
            bool status = false;
            DataTable dt = new DataTable();

            try
            {
                string error = "";


                // DeviceNumber falls back from DeviceName to DeviceNumber to '-', SiteType from
                // NULL to '0' and SiteTypeName to 'Postpaid', so those three columns are not
                // DBNull when read below.
                string query = "SELECT Tbl_Site.Site_Name, Tbl_Site.Address, " +
                "TBL_DEVICE.DeviceID,isnull(DeviceName,isnull( DeviceNumber,'-')) DeviceNumber  " +
                ", isnull(TBL_Site.SiteType,'0') AS SiteType, ISNULL(TBL_Site.SiteTypename,'Postpaid') AS SiteTypeName " +
                "  , Tbl_Site.Site_ID FROM TBL_DEVICE " +
                "   JOIN Tbl_Mapping_Dev_Site_Emp ON Tbl_DEVICE.DeviceID = Tbl_Mapping_Dev_Site_Emp.DeviceID" +
                "   JOIN TBL_Site on Tbl_Site.Site_ID = Tbl_Mapping_Dev_Site_Emp.Site_ID" +
                "   WHERE TBL_DEVICE.IMEINumber = @imei";
                // Only imei is a parameter here; the caller's sResult is not passed, and the error
                // text stays in the local error.
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref error, new SqlParameter("@imei", imei));

                // When the device is mapped to several sites, only the first returned row is used,
                // in whatever order the server returns the rows.
                if (dt != null && dt.Rows.Count > 0)
                {
                    siteName = dt.Rows[0]["Site_Name"].ToString();
                    siteAddress = dt.Rows[0]["Address"].ToString();
                    deviceId = dt.Rows[0]["DeviceID"].ToString();
                    deviceNumber = dt.Rows[0]["DeviceNumber"].ToString();

                    // SiteType  : 0 - ProRate , 1 - FlatRate
                    siteType = dt.Rows[0]["SiteType"].ToString();
                    // The SiteTypeName read here is replaced on the next line, so only siteType
                    // decides the final name.
                    siteTypeName = dt.Rows[0]["SiteTypeName"].ToString();
                    // The lowercase comparison to 'false' lets a bit column, whose text is
                    // 'False', also map to ProRate; any other value, such as '1' or 'True', gives
                    // FlatRate.
                    if (siteType == "0" || siteType.ToLower() == "false") { siteTypeName = "ProRate"; } else { siteTypeName = "FlatRate"; }

                    siteId = dt.Rows[0]["Site_ID"].ToString();
                    // idCustomer and deviceId are placed into the SQL text unquoted, so both must
                    // be numeric strings; the other four values go in as parameters. Status '1'
                    // marks the session active and getdate() stamps LoginTime with the database
                    // server's clock.
                    query = "INSERT INTO Tbl_HR_App_Login " +
                            " (User_ID, DeviceID, Imei, Token, Status, LoginTime, LoginId, Password) " +
                            " VALUES" +
                            "(" + idCustomer + "," +
                            deviceId + ",@imei,@token,'1',getdate(),@emailID,@password)";
                    (new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref error, new SqlParameter("@imei", imei), new SqlParameter("@token", token),
                        new SqlParameter("@emailID", emailID), new SqlParameter("@password", password));

                    // Set whatever the INSERT returned; its error text stays in the local error
                    // and is not returned.
                    status = true;
                }
            }
            catch (Exception ex)
            {
            }
            return status;
        }

        /// <summary>
        /// True when an active session row (Status '1') exists for this imei, token and emailID
        /// together; a mismatch in any one of the three, or a row already logged out, gives false.
        /// </summary>
        public bool checkLoginStatus(ref string sResult)
        {
            bool status = false;
            DataTable dt = new DataTable();
            try
            {

                string query = "SELECT App_User_Login_ID FROM Tbl_HR_App_Login " +
                    "WHERE Imei=@imei " +
                    " AND Token = @token " +
                    " AND LoginId = @emailID " +
                    " AND Status = '1'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@imei", imei), new SqlParameter("@token", token), new SqlParameter("@emailID", emailID));
                if (dt != null && dt.Rows.Count > 0)
                {
                    status = true;
                }
            }
            catch (Exception ex)
            {


            }
            // A caught exception returns false, the same answer as no session.
            return status;
        }

        /// <summary>
        /// Decides whether a new pass may be issued for a vehicle. With no active pass it returns
        /// true. With one, only the first active row is examined: if its end date is today or
        /// earlier the pass is marked inactive and the result is true, and while it is still
        /// running the result is false.
        /// </summary>
        public bool checkpassExistStatus(string vehicleno, ref string sResult)
        {
            // Starts true, so an exception anywhere below reports that a pass may be issued.
            bool status = true;
            string StartDate, passid;
            DataTable dt1 = new DataTable();
            try
            {
                // vehicleno is concatenated inside quotes, so the query text depends on the exact
                // characters the caller sends.
                string query = "Select Tbl_Pass_Request.ID,VehicleNumber, VehicleType, StartDate, EndDate from Tbl_Pass_Request where VehicleNumber = '" + vehicleno + "' " +
                " AND Status = '1'";
                dt1 = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);

                if (dt1 != null && dt1.Rows.Count > 0)
                {

                    // Dates come back as DataRow text and are parsed with Convert.ToDateTime under
                    // the current culture; a value that does not parse throws into the catch,
                    // which leaves status true.
                    StartDate = dt1.Rows[0]["StartDate"].ToString();
                    string EndDate = dt1.Rows[0]["EndDate"].ToString();
                    passid = dt1.Rows[0]["ID"].ToString();

                    DateTime startdateParse = Convert.ToDateTime(StartDate);
                    DateTime enddateParse = Convert.ToDateTime(EndDate);
                    // DateTime.Today is midnight, so a pass whose EndDate is today at 00:00
                    // compares equal and counts as ended, while one ending tomorrow keeps running
                    // and returns false.
                    DateTime todaydate = DateTime.Today;
                    DateTime startdateEnd = startdateParse.AddDays(1).AddSeconds(-1);


                    if (startdateParse == startdateEnd)
                    {

                        string query1 = "UPDATE Tbl_Pass_Request SET STATUS='FALSE',PassExpiredDate=getdate() where Tbl_Pass_Request.VehicleNumber='" + vehicleno + "' " +
                        "and ID = '" + passid + "'";
                        (new SqlServerDataAccess()).SqlNonQueryExecutor(query1, ref sResult);
                        status = true;
                    }
                    else if (enddateParse <= todaydate)
                    {
                        // Marks this single row, chosen by vehicle number and ID, inactive with an
                        // expiry stamp from the server clock; it has the same shape as EXPIREDPASS
                        // but without the site filter.
                        string query2 = "UPDATE Tbl_Pass_Request SET STATUS='FALSE',PassExpiredDate=getdate() where Tbl_Pass_Request.VehicleNumber='" + vehicleno + "' " +
                       "and ID = '" + passid + "'";
                        (new SqlServerDataAccess()).SqlNonQueryExecutor(query2, ref sResult);
                        status = true;
                    }
                    else
                    {
                        // A pass still running blocks issuing another, so the caller is told no.
                        status = false;
                    }
                }
                else
                {
                    // No active pass for the vehicle: a new one may be issued.
                    status = true;
                }
            }
            catch (Exception ex)
            {
            }

            return status;
        }

        /// <summary>
        /// Closes the session matching token, imei and emailID by setting Status '0' and stamping
        /// LogoutTime. Returns true when the data layer reports a positive count; the UPDATE does
        /// not filter on Status, so logging out the same session a second time also returns true.
        /// </summary>
        public bool logoutUser(ref string sResult)
        {
            bool status = false;
            try
            {
                string query = "update [lissom_pms].[dbo].[Tbl_HR_App_Login] SET Status='0',  LogoutTime=getdate() Where Token=@token and Imei=@imei and LoginId= @emailID";

                if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult, new SqlParameter("@token", token), new SqlParameter("@imei", imei), new SqlParameter("@emailID", emailID)) > 0) status = true;
            }
            catch (Exception ex)
            {
            }

            return status;
        }


        /// <summary>
        /// Lists the active Tbl_Rate rows of a site as VehicleTypesModel items. status is true only
        /// when at least one row exists, and list is an empty list, not null, when there are no
        /// rows or the call fails.
        /// </summary>
        public bool getVehicleTypesRatesBySite(string siteId, ref string sResult, out List<VehicleTypesModel> list)
        {
            bool status = false;
            list = new List<VehicleTypesModel>();
            DataTable dt = new DataTable();
            try
            {
                // siteId is concatenated unquoted, so it must be a number. A NULL Veh_type_ID
                // becomes 0, so the string mapping below receives '0' rather than an empty string.
                string query = "SELECT R_Amount, Vehicle_Type, Rate_ID, isnull(Veh_type_ID,0) AS Veh_Type_ID " +
                           " FROM Tbl_Rate Where SiteID=" + siteId + " AND Status = '1'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = (from DataRow dr in dt.Rows
                            select new VehicleTypesModel()
                            {
                                // Convert.ToInt32 on Rate_ID throws on a NULL value; the catch
                                // then returns false and list keeps the empty list assigned at the
                                // top.
                                idRate = Convert.ToInt32(dr["Rate_ID"]),
                                vehType = dr["Vehicle_Type"].ToString(),
                                vehTypeId = dr["Veh_Type_ID"].ToString(),
                                rate = dr["R_Amount"].ToString()
                            }).ToList<VehicleTypesModel>();
                    status = true;
                }
            }
            catch (Exception ex)
            {


            }
            return status;
        }


        /// <summary>
        /// Issues the next receipt number for a site: reads the current counter and initials,
        /// increments the stored counter, and formats the value it read. Example: initials 'AB' and
        /// Max_Receipt_No 41 return 'AB00041' and leave 42 stored for the next call. Returns '-'
        /// when the site is absent or anything throws, including a siteId that long.Parse rejects.
        /// </summary>
        public string getReceiptNumber(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                // A site with no counter starts at 0, and one with no initials uses the first
                // three characters of Site_Name, uppercased below; a new site's first receipt
                // therefore ends in '00000'.
                string query = "SELECT ISNULL(Max_Receipt_No,0) AS Max_Receipt_No, " +
                               " ISNULL(Receipt_Initials,SUBSTRING(Site_Name, 1, 3)) AS Receipt_Initials " +
                               " FROM Tbl_Site WHERE [Site_ID]=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    string receiptInit = dt.Rows[0]["Receipt_Initials"].ToString().ToUpper();
                    string maxReceiptNo = dt.Rows[0]["Max_Receipt_No"].ToString().ToUpper();

                    // The increment runs after the read and before formatting, so the number
                    // returned is the value before the increment; the UPDATE's result does not
                    // affect what is returned.
                    query = "UPDATE Tbl_Site SET Max_Receipt_No= ISNULL(Max_Receipt_No,0)+1 WHERE Site_ID=" + long.Parse(siteId);

                    (new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult);
                    return generateOrderNo(receiptInit, long.Parse(maxReceiptNo));
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// Pads the number to at least five digits after the prefix: 7 gives '00007', while 123456
        /// keeps all six digits, because the format only sets a minimum width.
        /// </summary>
        private string generateOrderNo(string code, long id)
        {
            return code + id.ToString("00000");
        }

        /// <summary>
        /// Same read, increment and format sequence as getReceiptNumber, but the counter and prefix
        /// come from the site's Tbl_UniqueNumber row named 'Penalty'. With Initial 'pn' and MaxSize
        /// 9 it returns 'PN00009' and stores 10.
        /// </summary>
        public string getPenaltyNumber(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select Name,Initial,MaxSize,SiteID from  Tbl_UniqueNumber where Name='Penalty' AND SiteID=" + long.Parse(siteId);
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    string penaltyinit = dt.Rows[0]["Initial"].ToString().ToUpper();
                    string maxpenaltyNo = dt.Rows[0]["MaxSize"].ToString().ToUpper();

                    // ISNULL lets a NULL counter step to 1; the row is chosen by the same name and
                    // site as the read above.
                    query = "UPDATE Tbl_UniqueNumber SET MaxSize= ISNULL(MaxSize,0)+1 WHERE Name='Penalty' AND SiteID=" + long.Parse(siteId);
                    (new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult);

                    return generateOrderNo(penaltyinit, long.Parse(maxpenaltyNo));
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Pass counterpart of getPenaltyNumber, using the Tbl_UniqueNumber row named 'Pass'. Each
        /// successful call consumes one number, whether or not the caller goes on to save a pass
        /// with it.
        /// </summary>
        public string getPassNumber(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select  Name,Initial,MaxSize,SiteID from  Tbl_UniqueNumber where Name='Pass' AND SiteID=" + long.Parse(siteId);
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    string Passinit = dt.Rows[0]["Initial"].ToString().ToUpper();
                    string MaxpassNo = dt.Rows[0]["MaxSize"].ToString().ToUpper();

                    // The stored counter moves on before the number is formatted, so the returned
                    // value and the next call's value differ by one.
                    query = "UPDATE Tbl_UniqueNumber SET MaxSize= ISNULL(MaxSize,0)+1 WHERE Name='Pass' AND SiteID=" + long.Parse(siteId);
                    (new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult);

                    return generateOrderNo(Passinit, long.Parse(MaxpassNo));
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Returns the site's GSTNumber text, which is empty for a NULL column; '-' comes back only
        /// when no site row exists or the call throws, for example on a non-numeric siteId.
        /// </summary>
        public string getSiteGST(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select GSTNumber FROM Tbl_Site WHERE [Site_ID]=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["GSTNumber"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Address of the site as stored; '-' when the site is absent or siteId is not a number.
        /// </summary>
        public string getSiteAddress(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select Address FROM Tbl_Site WHERE [Site_ID]=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Address"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Site_Name of the site; '-' when the site is absent or siteId is not a number.
        /// </summary>
        public string getSiteName(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select Site_Name FROM Tbl_Site WHERE [Site_ID]=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Site_Name"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Returns the stored SiteTypename text as it is, unlike
        /// checkSiteAndDeviceRegistrationDetailsForTheUser, which derives ProRate or FlatRate from
        /// SiteType.
        /// </summary>
        public string getSiteType(string siteId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select SiteTypename FROM Tbl_Site WHERE [Site_ID]=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["SiteTypename"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Looks up DeviceName by numeric deviceId; long.Parse sits inside the try, so a
        /// non-numeric id becomes '-' rather than an exception.
        /// </summary>
        public string getDevice(string deviceId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select DeviceName FROM Tbl_Device WHERE [DeviceID]=" + long.Parse(deviceId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["DeviceName"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Free_Minutes of one rate row, limited to the given site; both ids are parsed as long,
        /// and a failure on either returns '-'.
        /// </summary>
        public string getFreeminute(string Rateid, string siteid, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select Free_Minutes FROM Tbl_Rate WHERE [Rate_ID]=" + long.Parse(Rateid) + "AND [SiteID]=" + long.Parse(siteid);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Free_Minutes"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// InitialTime of one rate row at the site; the exit methods use this column as the length,
        /// in minutes, of the block covered by the initial amount.
        /// </summary>
        public string getInitialTime(string Rateid, string siteid, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select InitialTime FROM Tbl_Rate WHERE [Rate_ID]=" + long.Parse(Rateid) + "AND [SiteID]=" + long.Parse(siteid);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["InitialTime"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// R_Amount is the amount charged first when a stay exceeds the free minutes; the exit
        /// methods read the same column as InitialAmount.
        /// </summary>
        public string getInitialAmount(string Rateid, string siteid, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select R_Amount FROM Tbl_Rate WHERE [Rate_ID]=" + long.Parse(Rateid) + "AND [SiteID]=" + long.Parse(siteid);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["R_Amount"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Returns the highest ParkingReqId recorded for the vehicle, which saveVehicleOutDetails
        /// uses as the entry to close. MAX always yields one row, so an unknown vehicle gives an
        /// empty string; '0' comes back only when the query throws.
        /// </summary>
        public string getPakingIDVehicle(string VehicleNo, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Max(ParkingReqId) as ParkingReqId FROM Tbl_Parking_Request WHERE Vehicle_No= '" + VehicleNo + "'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["ParkingReqId"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            // Reached only through the catch, since the aggregate query returns a row whenever it
            // runs.
            return "0";
        }

        /// <summary>
        /// SubsquenceAmount of the first Tbl_Rate_Slot row for the rate; the exit pricing
        /// multiplies this by the number of started slots.
        /// </summary>
        public string getSubsequntAmount(string Rateid, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select SubsquenceAmount FROM Tbl_Rate_Slot WHERE [Rate_ID]=" + long.Parse(Rateid);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["SubsquenceAmount"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }


        /// <summary>
        /// SubsquenceTime of the first slot row for the rate: the slot length that the exit pricing
        /// divides the remaining minutes by.
        /// </summary>
        public string getSubsequntTime(string Rateid, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "Select SubsquenceTime FROM Tbl_Rate_Slot WHERE [Rate_ID]=" + long.Parse(Rateid);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["SubsquenceTime"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Highest Rate_ID among rows with this vehicle and request id; since ParkingReqId is
        /// matched exactly, this is that entry's Rate_ID, and an empty string when nothing matches.
        /// </summary>
        public string getRateID(string ParkingReqId, string vehicleno, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT max(Rate_ID) as Rate_ID FROM Tbl_Parking_Request WHERE Vehicle_No='" + vehicleno + "' AND ParkingReqId=" + long.Parse(ParkingReqId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Rate_ID"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";

        }

        /// <summary>
        /// date may be any text Convert.ToDateTime accepts; only its calendar day is used. Returns
        /// the first matching row's ParkingAmount, or '-' when none matches or parsing fails.
        /// </summary>
        public string getparkingAmount(string userID, string vehicleno, string date, ref string sResult)
        {
            try
            {
                // .Date drops the time, so '14:30' on a given day and midnight of that day find
                // the same entries.
                DateTime parkingDate = Convert.ToDateTime(date).Date;
                DataTable dt = new DataTable();
                // Style 120 renders InTime as yyyy-mm-dd hh:mi:ss, and the ten-character cut keeps
                // the date part, which matches the C# yyyy-MM-dd text; entries that began at any
                // time that day are found.
                string query = "SELECT ParkingAmount FROM Tbl_Parking_Request WHERE Vehicle_No='" + vehicleno + "' AND UserId=" + long.Parse(userID) + " AND CONVERT(VARCHAR(10), InTime, 120)='" + parkingDate.ToString("yyyy-MM-dd") + "'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["ParkingAmount"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Inserts a vehicle's entry row with Status '0' and InTime from the database clock, after
        /// deciding from inParking.startdate and Enddate whether a pass covers it: '-' for both
        /// means no pass, equal dates a one-day pass, anything else a date range. A covering pass
        /// sets isValidPass 'true', fills the pass fields from the vehicle's active
        /// Tbl_Pass_Request rows and stores 0; otherwise PassID '0' is stored with the rate chosen
        /// by isPrepaid.
        /// </summary>
        public bool saveParkingInRequest(InRequestDetails inParking, ref string sResult)
        {
            bool status = false;
            try

            {
                // '0' is the only text treated as postpaid here; any other value, including
                // 'false', takes the prepaid branch that charges InitialAmount at entry, whereas
                // the exit methods also read 'false' as postpaid.
                if (inParking.isPrepaid == "0")
                {
                    // Postpaid entries store 0; the charge is worked out at exit from the rate
                    // row.
                    inParking.rate = "0";
                    // The client sends '-' for both dates when the vehicle has no pass.
                    if (inParking.startdate == "-" && inParking.Enddate == "-")
                    {
                        inParking.isValidPass = "False";
                        inParking.isPassID = "0";
                        inParking.passvalidity = "Null";

                        // Numeric fields (idRate, siteId, idUser, rate, deviceId) go into the text
                        // unquoted and the rest quoted, all by string interpolation, so the
                        // numeric ones must hold digits.
                        string query = $"INSERT INTO Tbl_Parking_Request " +
                                $" (Rate_ID,Site_Id, UserId,Vehicle_No,ParkingAmount, Device_Id, InTime,Status" +
                                $" ,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                                $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser}, '{inParking.vehNo}'," +
                                $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','" +
                                $"{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";

                        // status becomes true only when the data layer reports a positive count
                        // for the INSERT.
                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }

                    else if (inParking.startdate == inParking.Enddate)
                    {
                        // Equal start and end mean a one-day pass, valid from startdate until one
                        // second before the next midnight.
                        var Parse_inTime = Convert.ToDateTime(inParking.inTime);
                        var Parse_startdate = Convert.ToDateTime(inParking.startdate);
                        var startdateEnd = Parse_startdate.AddDays(1).AddSeconds(-1);
                        // A startdate parsed as midnight covers entry times up to 23:59:59 that
                        // day; an entry at 00:00:00 the day after falls to the expired branch.
                        if (Parse_inTime <= startdateEnd)
                        {
                            inParking.isValidPass = "true";

                            // Pass details come from the vehicle number and type, not from
                            // inParking.passID: the stored PassID is the highest active pass ID
                            // for that vehicle and type, while validity and amount come from the
                            // first active row.
                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            // A covered entry stores 0 whatever the prepaid flag was.
                            inParking.rate = "0";

                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";

                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }
                        else
                        {
                            // A one-day pass used after its day: the entry is saved as ordinary
                            // parking, and EXPIREDPASS deactivates the pass named by
                            // inParking.passID, keeping its 'true' or 'false' result in
                            // passexpired.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired 1 Day Pass";
                            // passexpired is only set on the object for the response; it is not
                            // part of the INSERT below.
                            inParking.passexpired = EXPIREDPASS(ref sResult, inParking.siteId, inParking.passID, inParking.vehNo);
                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;

                        }
                    }
                    else
                    {
                        // Range pass: the entry time is cut to its date by formatting and
                        // re-parsing, so only calendar days are compared.
                        var Parse_inTime = Convert.ToDateTime(inParking.inTime);
                        string date = Parse_inTime.ToString("yyyy/MM/dd");
                        var Parse_startdate = Convert.ToDateTime(inParking.startdate);
                        var Parse_EndDate = Convert.ToDateTime(inParking.Enddate);
                        var Parse_date = Convert.ToDateTime(date);

                        // Covered when startdate is on or before the entry day and Enddate on or
                        // after it: for a range from day 1 to day 30, an entry late on day 30 is
                        // still free.
                        if ((Parse_startdate.Date <= Parse_date.Date) && (Parse_EndDate.Date >= Parse_date.Date))
                        {
                            inParking.isValidPass = "true";

                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.rate = "0";

                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";

                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }
                        else if ((Parse_startdate.Date >= Parse_date.Date) && (Parse_EndDate.Date >= Parse_date.Date))
                        {
                            // Reached only when the pass starts after the entry day, since a start
                            // on the entry day was taken by the branch above; the pass stays
                            // active and the entry is charged normally.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Check Pass Date Pass Not Start Yet";
                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }
                        else
                        {
                            // Remaining case: the pass ended before the entry day, so it is
                            // deactivated in the database and the entry is saved as uncovered.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired Pass";
                            inParking.passexpired = EXPIREDPASS(ref sResult, inParking.siteId, inParking.passID, inParking.vehNo);
                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }

                    }
                }
                else
                {
                    inParking.rate = inParking.InitialAmount; //Initial rate is paid now here
                    // Prepaid entries go through the same three pass cases as postpaid; only the
                    // amount stored for an uncovered entry differs.
                    if (inParking.startdate == "-" && inParking.Enddate == "-")
                    {
                        inParking.isValidPass = "False";
                        inParking.isPassID = "0";
                        inParking.passvalidity = "Null";

                        // No pass: the row carries InitialAmount as ParkingAmount, paid at entry.
                        string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";

                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;

                    }

                    else if (inParking.startdate == inParking.Enddate)
                    {
                        var Parse_inTime = Convert.ToDateTime(inParking.inTime);
                        var Parse_startdate = Convert.ToDateTime(inParking.startdate);
                        var startdateEnd = Parse_startdate.AddDays(1).AddSeconds(-1);
                        // Same one-day window as the postpaid branch: up to 23:59:59 on the start
                        // day.
                        if (Parse_inTime <= startdateEnd)
                        {
                            inParking.isValidPass = "true";

                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            // Even for prepaid, a covering pass resets the amount to 0, replacing
                            // the InitialAmount set above.
                            inParking.rate = "0";

                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }
                        else
                        {
                            // Expired one-day pass on a prepaid entry: rate stays InitialAmount,
                            // and the pass row is deactivated.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired 1 Day Pass";
                            // The result goes only into passexpired; status still depends on the
                            // INSERT.
                            inParking.passexpired = EXPIREDPASS(ref sResult, inParking.siteId, inParking.passID, inParking.vehNo);
                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;

                        }
                    }

                    else
                    {
                        // Range pass for prepaid: entry day compared against the pass dates by
                        // date alone.
                        var Parse_inTime = Convert.ToDateTime(inParking.inTime);
                        string date = Parse_inTime.ToString("yyyy/MM/dd");
                        var Parse_startdate = Convert.ToDateTime(inParking.startdate);
                        var Parse_EndDate = Convert.ToDateTime(inParking.Enddate);
                        var Parse_date = Convert.ToDateTime(date);

                        // Inclusive at both ends, as in the postpaid branch.
                        if ((Parse_startdate.Date <= Parse_date.Date) && (Parse_EndDate.Date >= Parse_date.Date))
                        {
                            inParking.isValidPass = "true";

                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            // Covered prepaid entries store 0, so nothing is collected at entry
                            // for them.
                            inParking.rate = "0";

                            string query = $"INSERT INTO Tbl_Parking_Request" +
                        $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                        $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                        $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";


                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                        }
                        else if ((Parse_startdate.Date >= Parse_date.Date) && (Parse_EndDate.Date >= Parse_date.Date))
                        {
                            // Pass not yet started: stored with InitialAmount and the pass left
                            // active.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Check Pass Date Pass Not Start Yet";

                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";

                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;

                        }
                        else
                        {
                            // Pass already over: stored with InitialAmount, and EXPIREDPASS marks
                            // the pass inactive.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired Pass";
                            inParking.passexpired = EXPIREDPASS(ref sResult, inParking.siteId, inParking.passID, inParking.vehNo);
                            string query = $"INSERT INTO Tbl_Parking_Request" +
                      $" (Rate_ID,Site_Id,UserId,Vehicle_No,ParkingAmount,Device_Id,InTime,Status,IsPrepaid,VehicleTypeId,Veh_Type,Receipt_No,PassID,isValidPass)" +
                      $" VALUES({inParking.idRate},{inParking.siteId},{inParking.idUser},'{inParking.vehNo}'," +
                      $"{inParking.rate},{inParking.deviceId}, getdate(), '0' ,'{inParking.isPrepaid}','{inParking.vehTypeId}','{inParking.vehType}','{inParking.receiptNumber}','{inParking.isPassID}','{inParking.isValidPass}') ";
                            if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;

                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // An exception anywhere, including a date that fails to parse before any INSERT,
            // returns false.
            return status;
        }

        /// <summary>
        /// Closes the vehicle's latest open entry at this site: takes the highest ParkingReqId for
        /// vehNo, reloads that row while still Status 0, decides pass coverage, computes the
        /// amount, and updates the row with OutTime, operator, device, pass fields and Status 1.
        /// Postpaid pricing reads the rate row; prepaid pricing uses InitialAmount, InitialTime and
        /// freeMinutes carried in inParking. Returns true only when the UPDATE reports a positive
        /// count.
        /// </summary>
        public bool saveVehicleOutDetails(InRequestDetails inParking, ref string sResult)
        {
            bool status = false;
            try
            {
                // The id is looked up by vehicle alone; the SELECT below adds the site and Status
                // 0 checks, so a vehicle whose latest entry is at another site or already closed
                // finds no row and nothing is updated.
                inParking.idParkingRequest = getPakingIDVehicle(inParking.vehNo, ref sResult);

                if (inParking.startdate == "-" && inParking.Enddate == "-")
                {
                    inParking.isValidPass = "False";
                    inParking.isPassID = "0";
                    inParking.passvalidity = "Null";
                    // Status=0 limits the exit to an entry not yet closed, so a second exit for
                    // the same vehicle finds nothing and returns false.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE Vehicle_No='" + inParking.vehNo + "' AND Site_Id='" + inParking.siteId + "' AND ParkingReqId=" + inParking.idParkingRequest + " and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The stored row replaces what the client sent for rate id, amount,
                        // prepaid flag, vehicle type and receipt number.
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        // InTime was stamped by the database server's getdate() and outTime below
                        // comes from this machine's clock, so the two clocks must agree for the
                        // stay length to be right; both are kept in one text format so they parse
                        // back the same way.
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        // Unlike saveParkingInRequest, null, '0' and 'false' in any case all mean
                        // postpaid here; the null test comes first so ToLower is not called on
                        // null.
                        if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                        {
                            DataTable dt1 = null;
                            // The left join keeps a rate that has no slot rows; only an active
                            // rate (Status '1') is read, so an inactive rate falls to the zeroed
                            // branch below.
                            query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                            "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                            dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                            if (dt1 != null && dt1.Rows.Count > 0)
                            {
                                inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;

                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                // fTime is the initial block length in minutes, the same unit as
                                // duration, which it is compared with and subtracted from.
                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                // Whole minutes of the stay, with seconds dropped: in at 10:00:00
                                // and out at 12:31:45 gives 2 h 31 min, so 151.
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                // A missing or non-numeric Free_Minutes leaves freeMinute at 0, so
                                // the whole stay is chargeable.
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;

                                // A stay equal to the free minutes still counts as free.
                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    // Free minutes come off before pricing: 151 minutes with 15
                                    // free gives a duration of 136.
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                    {
                                        // Slot count: (duration − InitialTime) / SubsequentTime,
                                        // passed as hours so TimeSpan splits it and any fraction
                                        // survives as minutes. With duration 1500, InitialTime 60
                                        // and SubsequentTime 60 this is 24, a whole number of
                                        // slots.
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        // Days are folded back into minutes: 24 'hours' comes out
                                        // as 1 day 0 h 0 min, so fMinutes is 1440 and hours below
                                        // becomes 24.
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;

                                        // Any fractional slot is rounded up: 1.5 slots become 1 h
                                        // 30 min, i.e. 90 minutes, so hours 1 with remainder 30
                                        // turns into 2.
                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        // One SubsequentRate per started slot: 2 slots at 10 add
                                        // 20 to InitialAmount. SubsequentRate must be whole-number
                                        // text, since int.Parse rejects '10.5' and the catch then
                                        // returns false.
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        // Same slot pricing as the day-long case: duration 136,
                                        // InitialTime 60 and SubsequentTime 60 give 76/60, about
                                        // 1.27 slots, which rounds up to 2; with InitialAmount 20
                                        // and SubsequentRate 10 the amount is 40.
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;
                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        // Past the free minutes but inside the initial block: a
                                        // duration of 40 against InitialTime 60 pays InitialAmount
                                        // alone.
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // rate is not reset here; it keeps the stored ParkingAmount,
                                    // which saveParkingInRequest wrote as 0 for postpaid entries.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                // No active rate row: the amounts returned to the caller are
                                // zeroed, and rate keeps the stored ParkingAmount.
                                inParking.freeMinutes = "0";
                                inParking.InitialAmount = "0";
                                inParking.SubsequentRate = "0";
                            }
                        }
                        else
                        {
                            // Prepaid entries paid InitialAmount at entry; this branch re-derives
                            // the stay length and writes InitialAmount again whenever the stay
                            // exceeds the free minutes, whichever bracket it falls in.
                            Int64 hours = 0;
                            Int64 minutes = 0;
                            Int64 totalminutes = 0;
                            DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                            DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                            // InitialTime here is the caller's value, not re-read from Tbl_Rate,
                            // and Int64.Parse throws on empty or non-numeric text, which the catch
                            // reports as false.
                            Int64 fTime = Int64.Parse(inParking.InitialTime);
                            TimeSpan ts = timeOut - timeIn;
                            long fDays = ts.Days;
                            hours = ts.Hours;
                            minutes = ts.Minutes;
                            // Same minute count as the postpaid branch; seconds are dropped.
                            totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                            int freeMinute = 0;
                            int.TryParse(inParking.freeMinutes, out freeMinute);

                            hours = 0;
                            minutes = 0;

                            // freeMinutes is also the caller's value here; text that does not
                            // parse counts as 0.
                            if (totalminutes > freeMinute)// if parking time > free minutes
                            {
                                Int64 duration = totalminutes - freeMinute;      //Parked duration in Mins.
                                hours = 0;
                                minutes = 0;

                                // All three brackets give the same amount for prepaid stays in
                                // this path; the split only mirrors the postpaid branch.
                                if (duration >= 1440)              //1DAY = 24HRS=1440 MINS                                       
                                {
                                    float fAmount = float.Parse(inParking.InitialAmount);
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                                else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                {
                                    float fAmount = float.Parse(inParking.InitialAmount);
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                                else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                {
                                    float fAmount = float.Parse(inParking.InitialAmount);
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                            }
                            else
                            {
                                // Within the free minutes a prepaid stay is recorded as 0, unlike
                                // the postpaid path, which keeps the stored amount.
                                inParking.freeMinutes = "0";
                                inParking.InitialAmount = "0";
                                inParking.SubsequentRate = "0";
                                inParking.rate = "0";
                            }
                        }
                        // Stamps exit fields and Status 1 keyed on ParkingReqId alone; the SELECT
                        // above has already confirmed the id belongs to this vehicle and site and
                        // was still open. Every value, numeric or not, is quoted here.
                        query = "UPDATE tbl_parking_request SET ParkingAmount='" + inParking.rate + "', OutTime='" + inParking.outTime + "', " +
                            "OutUserID='" + inParking.idUser + "', OutDeviceID= '" + inParking.deviceId + "', isValidPass='" + inParking.isValidPass + "', PassID='" + inParking.isPassID + "', Status=1" +
                            " Where ParkingReqId='" + inParking.idParkingRequest + "'";

                        // status reflects the UPDATE only; earlier steps do not set it.
                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                }
                else if (inParking.startdate == inParking.Enddate)
                {
                    // One-day pass: the same row load as the no-pass path, but coverage is judged
                    // by the exit time rather than the entry time.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE Vehicle_No='" + inParking.vehNo + "' AND Site_Id='" + inParking.siteId + "' AND ParkingReqId=" + inParking.idParkingRequest + " and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Rate_Id must be numeric text; a NULL rate id throws here and the method
                        // returns false.
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        // outTime is taken now, before the pass check, so the same instant decides
                        // coverage and is written as OutTime.
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        var outtimeParse = Convert.ToDateTime(inParking.outTime);
                        var startdateParse = Convert.ToDateTime(inParking.startdate);
                        var startdateEnd = startdateParse.AddDays(1).AddSeconds(-1);
                        // The exit must fall on the pass day: a pass starting at midnight covers
                        // exits up to 23:59:59, and a later exit is priced as ordinary parking for
                        // the whole stay from InTime.
                        if (outtimeParse <= startdateEnd)
                        {
                            inParking.isValidPass = "true";
                            // getpassID returns MAX(ID), so it is empty text rather than '-' when
                            // no active pass remains for the vehicle and type.
                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            // A covered exit is free, whatever amount was stored at entry.
                            inParking.rate = "0";
                        }
                        else
                        {
                            // Unlike saveParkingInRequest, this path leaves the pass row's status
                            // untouched when the day has passed.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired 1 Day Pass";

                            // Postpaid pricing for an expired one-day pass, identical to the
                            // no-pass path.
                            if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                            {
                                DataTable dt1 = null;
                                query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                                        "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                                // The rate row is read by the entry's Rate_Id, not by anything the
                                // client sent.
                                dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                    inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                    inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                    inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                    inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                    Int64 hours = 0;
                                    Int64 minutes = 0;
                                    Int64 totalminutes = 0;

                                    DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                    DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                    Int64 fTime = Int64.Parse(inParking.InitialTime);
                                    TimeSpan ts = timeOut - timeIn;
                                    long fDays = ts.Days;
                                    hours = ts.Hours;
                                    minutes = ts.Minutes;
                                    // Worked example: in at 08:00, out the next day at 09:05 gives
                                    // 1 day 1 h 5 min, so 1440 + 60 + 5 = 1505 minutes.
                                    totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                    int freeMinute = 0;
                                    int.TryParse(inParking.freeMinutes, out freeMinute);

                                    hours = 0;
                                    minutes = 0;

                                    if (totalminutes > freeMinute)// if parking time > free minutes
                                    {
                                        // With 10 free minutes, 1505 becomes a duration of 1495.
                                        Int64 duration = totalminutes - freeMinute;         //Parked duration in Mins.
                                        hours = 0;
                                        minutes = 0;

                                        // The day threshold is checked on duration after the free
                                        // minutes are removed: (1495 − 60)/60 is about 23.9 slots,
                                        // which rounds up to 24.
                                        if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                        {
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;

                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            // 24 slots at a SubsequentRate of 5 add 120 to
                                            // InitialAmount.
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);


                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                        {
                                            // Under a day but past the initial block: the same
                                            // formula, so the two branches give equal amounts for
                                            // equal inputs.
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;
                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                        {
                                            // Short stay inside the initial block: InitialAmount
                                            // only.
                                            float fAmount = float.Parse(inParking.InitialAmount);
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                    }
                                    else
                                    {
                                        // Free stay: amounts zeroed for the response, rate left as
                                        // stored.
                                        inParking.freeMinutes = "0";
                                        inParking.InitialAmount = "0";
                                        inParking.SubsequentRate = "0";
                                    }
                                }
                                else
                                {
                                    // No active rate: nothing recalculated.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                // Unlike the no-pass prepaid branch, an expired one-day pass on a
                                // prepaid entry is charged for slots beyond the initial block,
                                // using the caller's InitialAmount, InitialTime, SubsequentTime
                                // and SubsequentRate.
                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;
                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                // Whole minutes of the stay from the stored InTime to the current
                                // outTime.
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;

                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    // A day or more after free minutes: slot pricing on top of
                                    // InitialAmount.
                                    if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                    {
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;

                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        // Caller-supplied SubsequentRate must be integer text or
                                        // the method returns false.
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        // Under a day but at least one initial block: slot pricing
                                        // as above.
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;
                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);


                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        // Shorter than the initial block: InitialAmount only.
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // Within the free minutes the prepaid stay is written as 0.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                    inParking.rate = "0";
                                }
                            }

                        }
                        // Same exit UPDATE as the no-pass path, keyed on the checked ParkingReqId.
                        query = "UPDATE tbl_parking_request SET ParkingAmount='" + inParking.rate +

                                "', OutTime='" + inParking.outTime +
                                "', OutUserID='" + inParking.idUser +
                                "', OutDeviceID= '" + inParking.deviceId + "'" +
                                ", isValidPass='" + inParking.isValidPass + "'" +
                                ", PassID='" + inParking.isPassID + "'" +
                                ", Status=1" +
                                " Where ParkingReqId='" + inParking.idParkingRequest + "'";

                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                    else
                    {
                        // No open entry: nothing is written, status stays false, and the zeroed
                        // amounts return to the caller through inParking.
                        inParking.freeMinutes = "0";
                        inParking.InitialAmount = "0";
                        inParking.SubsequentRate = "0";
                    }
                }
                else
                {
                    // Range pass: same row load as the other paths.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE Vehicle_No='" + inParking.vehNo + "' AND Site_Id='" + inParking.siteId + "' AND ParkingReqId=" + inParking.idParkingRequest + " and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        // Coverage is judged by the entry day, not the exit: an entry on the
                        // pass's last day that leaves the next day is still free.
                        var intimeParse = Convert.ToDateTime(inParking.inTime);
                        var date = intimeParse.ToString("yyyy/MM/dd");
                        var startdateParse = Convert.ToDateTime(inParking.startdate);
                        var enddateParse = Convert.ToDateTime(inParking.Enddate);
                        var indateParse = Convert.ToDateTime(date);
                        // Inclusive at both ends by date alone, matching the range check at entry.
                        if ((startdateParse.Date <= indateParse.Date) && (enddateParse.Date >= indateParse.Date))
                        {
                            inParking.isValidPass = "true";
                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.rate = "0";
                        }
                        else
                        {
                            // Outside the range, whether before the start or after the end, the
                            // stay is priced normally and the pass row is left as it is.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired Pass";

                            // Postpaid pricing, as in the no-pass path.
                            if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                            {
                                DataTable dt1 = null;
                                query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                                        "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                                dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                    inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                    inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                    inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                    inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                    Int64 hours = 0;
                                    Int64 minutes = 0;
                                    Int64 totalminutes = 0;

                                    DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                    DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                    // InitialTime from the rate row, in minutes.
                                    Int64 fTime = Int64.Parse(inParking.InitialTime);
                                    TimeSpan ts = timeOut - timeIn;
                                    long fDays = ts.Days;
                                    hours = ts.Hours;
                                    minutes = ts.Minutes;
                                    // Seconds are dropped, so a stay of 59 seconds counts as 0
                                    // minutes and is free whenever there are no free minutes to
                                    // subtract.
                                    totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                    int freeMinute = 0;
                                    int.TryParse(inParking.freeMinutes, out freeMinute);

                                    hours = 0;
                                    minutes = 0;

                                    if (totalminutes > freeMinute)// if parking time > free minutes
                                    {
                                        Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                        hours = 0;
                                        minutes = 0;

                                        // 1445 minutes parked with 10 free gives 1435, which is
                                        // priced in the next branch; both branches compute the
                                        // same amount, so the split does not change the result.
                                        if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                        {
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;

                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                        {
                                            // Worked example: in 09:00, out 09:50, 15 free,
                                            // InitialTime 30: duration 35, so (35 − 30)/30 is
                                            // about 0.17 slot, which rounds up to one.
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;
                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            // One slot at the slot amount plus InitialAmount gives
                                            // the total for the example above.
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                        {
                                            float fAmount = float.Parse(inParking.InitialAmount);
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                    }
                                    else
                                    {
                                        // Within the free minutes: amounts zeroed, rate left as
                                        // stored.
                                        inParking.freeMinutes = "0";
                                        inParking.InitialAmount = "0";
                                        inParking.SubsequentRate = "0";
                                    }
                                }
                                else
                                {
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                // Prepaid stay outside the range: InitialAmount in each bracket,
                                // as in the no-pass prepaid path.
                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;
                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                // Whole minutes from InTime to now.
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;

                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    // All three brackets write InitialAmount.
                                    if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                    {
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // A prepaid stay within the free minutes is written as 0.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                    inParking.rate = "0";
                                }
                            }

                        }
                        // Same exit UPDATE as the other two paths.
                        query = "UPDATE tbl_parking_request SET ParkingAmount='" + inParking.rate +

                                "', OutTime='" + inParking.outTime +
                                "', OutUserID='" + inParking.idUser +
                                "', OutDeviceID= '" + inParking.deviceId + "'" +
                                ", isValidPass='" + inParking.isValidPass + "'" +
                                ", PassID='" + inParking.isPassID + "'" +
                                ", Status=1" +
                                " Where ParkingReqId='" + inParking.idParkingRequest + "'";

                        // status is true only when the UPDATE reports a positive count.
                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                    else
                    {
                        // No open entry for this vehicle and site: nothing changes.
                        inParking.freeMinutes = "0";
                        inParking.InitialAmount = "0";
                        inParking.SubsequentRate = "0";
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Exceptions from parsing or the data layer come back as false.
            return status;
        }

        /// <summary>
        /// Lists a site's parking entries joined with the site, the entering operator, any linked
        /// pass and any penalty on the same vehicle number. type '1' treats search as a date, '2'
        /// matches vehicle numbers containing search, and any other type lists the site's entries
        /// unfiltered. Returns false only when something throws, leaving list as the empty list
        /// created first.
        /// </summary>
        public bool getVehicleRequests(ref List<RequestDetails> list, string type, string search, ref string sResult, string siteid)
        {
            try
            {
                // Assigned before anything can throw, so the caller gets an empty list, not null,
                // on failure.
                list = new List<RequestDetails>();


                // The pass and penalty columns are NULL for entries without a pass or penalty, so
                // ISNULL turns them into '-' or 0; amounts are converted to SQL float, which
                // arrives as double and is why the mapping reads them with Field<double>.
                string query = $"SELECT req.Vehicle_No,isnull((Convert(float,req.ParkingAmount)),'0') ParkingAmount, Convert(Varchar(20), req.InTime, 120) InTime," +
                $"ISNULL(Convert(Varchar(20), req.OutTime, 120), '-') outTime,convert(varchar(1),  isnull(req.Status,0)) vehstatus," +
$" site.SiteTypename,isnull(pass.PassUniqueNumber, '-') PassUniqueNumber,isnull(pass.PassHolderName, '-') PassHolderName,isnull(pass.Designation, '-') Designation ," +
$"isnull(pass.PassType, '-') PassType ,isnull(pass.Validity, '-') Validity, " +
$" ISNULL(Convert(Varchar(20), pass.StartDate, 120), '-') StartDate," +
$"ISNULL(Convert(Varchar(20), pass.EndDate, 120), '-') EndDate," +
$"isnull((Convert(float,pass.PassAmount)),'0') PassAmount, " +
$" req.IsPrepaid," +
$"isnull(req.Receipt_No, '-') Receipt_No , Site_Name, hr.User_Name, " +
$" isnull((Convert(int,pealt.No_of_penalty)),'0') No_of_penalty,isnull((Convert(float,pealt.PenaltyAmount)),'0') PenaltyAmount,isnull(pealt.PenaltyType, '-') PenaltyType," +
$" ISNULL(Convert(Varchar(20), pealt.InTime, 120), '-') pealtInTime,isnull(pealt.PenaltyUniqueNumber, '-') PenaltyUniqueNumber,req.Veh_Type " +
                 " FROM Tbl_Parking_Request req " +
                  $" JOIN TBL_Site site On site.Site_Id = req.Site_Id" +
                  $"  JOIN TBL_HR hr on hr.User_id = req.UserID " +
           $" left Join Tbl_Pass_Request as pass On pass.ID=req.PassID " +
         $"   left join Tbl_Peanalty_Request as pealt On pealt.VehicleNumber=req.Vehicle_No " +
         $"   where req.Site_Id=@siteid";
                // Penalties are joined on vehicle number alone, so an entry appears once per
                // penalty ever recorded for that vehicle, at any site or date, and once, with
                // zeros, when there is none.
                if (type == "1")
                {
                    // The date is formatted in C#; style 120 cut to ten characters gives InTime's
                    // yyyy-mm-dd, so the match is by calendar day. A search that is not a date
                    // throws and the method returns false.
                    query += "  AND CONVERT(VARCHAR(10), req.InTime,120) = '" + Convert.ToDateTime(search).ToString("yyyy-MM-dd") + "'";
                }
                else if (type == "2")
                {
                    // The % characters are added when the parameter is built below, so this is a
                    // contains match.
                    query += "  AND req.Vehicle_No like @search";
                }
                DataTable dt = new DataTable();
                // @search is supplied on every call, even when the query text does not use it.
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@siteid", siteid), new SqlParameter("@search", "%" + search + "%"));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Field<string> on a NULL column returns null and the ToString then throws, so
                    // a NULL in a column without ISNULL, such as Veh_Type or Site_Name, makes the
                    // method return false.
                    list = dt.AsEnumerable().Select(e => new RequestDetails()
                    {

                        vehno = e.Field<string>("Vehicle_No").ToString(),
                        vehtype = e.Field<string>("Veh_Type").ToString(),
                        receipt = e.Field<string>("Receipt_No").ToString(),
                        amount = (float)e.Field<double>("ParkingAmount"),
                        intime = e.Field<string>("InTime").ToString(),
                        outtime = e.Field<string>("outTime").ToString(),
                        sitename = e.Field<string>("Site_Name").ToString(),
                        sitetypename = e.Field<string>("SiteTypename").ToString(),
                        username = e.Field<string>("User_Name").ToString(),
                        status = e.Field<string>("vehstatus").ToString(),
                        operatorname = e.Field<string>("User_Name").ToString(),
                        passuniquenumber = e.Field<string>("PassUniqueNumber").ToString(),
                        passholdername = e.Field<string>("PassHolderName").ToString(),
                        passamount = (float)e.Field<double>("PassAmount"),
                        passstartdate = e.Field<string>("StartDate").ToString(),
                        passexpirydate = e.Field<string>("EndDate").ToString(),
                        passvalidity = e.Field<string>("Validity").ToString(),
                        passDesignation = e.Field<string>("Designation").ToString(),
                        passtype = e.Field<string>("PassType").ToString(),
                        No_of_penalty = e.Field<int>("No_of_penalty"),
                        penaltyamount = (float)e.Field<double>("PenaltyAmount"),
                        penaltytype = e.Field<string>("PenaltyType").ToString(),
                        penaltytime = e.Field<string>("pealtInTime").ToString(),
                        PenaltyUniqueNumber = e.Field<string>("PenaltyUniqueNumber").ToString()
                    }).ToList<RequestDetails>();
                }
                // true also when no rows matched; the list is then empty.
                return true;
            }
            catch (Exception ex)
            {
                // The caught exception's text is not returned.
                return false;
            }
        }

        
        /// <summary>
        /// Charges for one penalty type at a site, from the first matching row; penaltyType is a
        /// parameter and siteId is parsed as long.
        /// </summary>
        public string getPenaltyrate(string siteId, string penaltyType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Charges FROM Tbl_Penalty WHERE Penalty_Type=@penaltyType AND SiteID=" + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@penaltyType", penaltyType));
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Charges"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }


        /// <summary>
        /// Records at most one penalty per vehicle, site and device per day: a row already dated
        /// today makes it return false without inserting. Otherwise the amount is rate times count,
        /// e.g. penaltyrate '50' and no_of_time '3' give 150, saved with Status '1' and InTime from
        /// the database clock.
        /// </summary>
        public bool savePenaltydetails(PenaltyDetails penalty, ref string sResult)
        {
            bool status = false;
            try
            {
                // Today comes from this machine's date while InTime is stamped by the database's
                // getdate(), so the daily check assumes both agree on the date.
                DateTime today = DateTime.Now.Date;
                DataTable dt = new DataTable();
                // The date is compared as the yyyy-mm-dd prefix of InTime, as in getparkingAmount.
                string query = "SELECT No_of_penalty,PenaltyType FROM Tbl_Peanalty_Request WHERE VehicleNumber=@vehno " +
                " AND SiteID=@siteId AND DeviceID=@deviceId AND CONVERT(VARCHAR(10), Tbl_Peanalty_Request.InTime,120)='" + today.ToString("yyyy-MM-dd") + "'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@vehno", penalty.vehno), new SqlParameter("@siteId", penalty.siteId), new SqlParameter("@deviceId", penalty.deviceId));

                // A penalty already exists for today: nothing is inserted and the caller gets
                // false.
                if (dt != null && dt.Rows.Count > 0)
                {
                    status = false;
                }
                else
                {
                    // no_of_time must be integer text and penaltyrate numeric; a parse failure
                    // throws into the catch and returns false.
                    int penaltytimes = Convert.ToInt32(penalty.no_of_time);
                    float penaltyAmount = float.Parse(penalty.penaltyrate) * penaltytimes;
                    // penalty.amount is written back to the caller's object, so the response can
                    // show the computed total.
                    penalty.amount = Convert.ToString(penaltyAmount);
                    // The count and amount are concatenated into the text; the other values go in
                    // as parameters.
                    query = "INSERT INTO Tbl_Peanalty_Request" +
                  "(VehicleNumber,PenaltyType,PenaltyRate,No_of_penalty,SiteName,PenaltyAmount,SiteID,UserID,DeviceID,InTime,Status,Sitetypename,PenaltyUniqueNumber) " +
                  " VALUES(@vehno,@penaltyType,@penaltyrate,'" + penaltytimes.ToString() + "'," +
                  "@siteName," +
                  "'" + penalty.amount + "',@siteId,@idUser," +
                  "@deviceId, getdate(), '1' ,@siteType,@PenaltyNumber)";
                    // status is true only when the INSERT reports a positive count.
                    if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult, new SqlParameter("@vehno", penalty.vehno), new SqlParameter("@penaltyType", penalty.penaltyType),
                        new SqlParameter("@penaltyrate", penalty.penaltyrate), new SqlParameter("@siteName", penalty.siteName), new SqlParameter("@siteId", penalty.siteId),
                        new SqlParameter("@idUser", penalty.idUser), new SqlParameter("@deviceId", penalty.deviceId), new SqlParameter("@siteType", penalty.siteType),
                        new SqlParameter("@PenaltyNumber", penalty.PenaltyNumber)) > 0) status = true;
                }

            }
            catch (Exception ex)
            {
            }
            return status;
        }

        /// <summary>
        /// Lists the active Tbl_Penalty rows of a site as PenaltyTypesModel items; list is an empty
        /// list on no rows or failure, and status is true only with at least one row.
        /// </summary>
        public bool getPenaltyTypesRatesBySite(string siteId, ref string sResult, out List<PenaltyTypesModel> list)
        {
            bool status = false;
            list = new List<PenaltyTypesModel>();
            DataTable dt = new DataTable();
            try
            {
                // siteId is concatenated unquoted, so it must be numeric text.
                string query = "SELECT Penalty_ID, Penalty_Type, Charges,Reason " +
                           " FROM Tbl_Penalty Where SiteID=" + siteId + " AND Status = '1'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = (from DataRow dr in dt.Rows
                            select new PenaltyTypesModel()
                            {
                                // A NULL Penalty_ID throws here and the method returns false with
                                // the empty list.
                                idpenalty = Convert.ToInt32(dr["Penalty_ID"]),
                                penaltyType = dr["Penalty_Type"].ToString(),
                                charges = dr["Charges"].ToString(),
                                penaltyReason = dr["Reason"].ToString()

                            }).ToList<PenaltyTypesModel>();
                    status = true;
                }
            }
            catch (Exception ex)
            {
            }
            return status;
        }

        /// <summary>
        /// Lists the active pass types of a site with vehicle type, validity text, validity days
        /// and amount; same empty-list and status rules as the penalty list.
        /// </summary>
        public bool getPassTypesRatesBySite(string siteId, ref string sResult, out List<passTypesModel> list)
        {
            bool status = false;
            list = new List<passTypesModel>();
            DataTable dt = new DataTable();
            try
            {
                // siteId is concatenated unquoted and must be numeric text.
                string query = "SELECT Pass_ID, Pass_Type, Vehicle_Type,Validity,Amount,ValidityDays " +
                           " FROM Tbl_Pass Where SiteID=" + siteId + " AND Status = '1'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = (from DataRow dr in dt.Rows
                            select new passTypesModel()
                            {
                                // A NULL Pass_ID throws here and the method returns false with the
                                // empty list.
                                idpass = Convert.ToInt32(dr["Pass_ID"]),
                                passType = dr["Pass_Type"].ToString(),
                                VehicleType = dr["Vehicle_Type"].ToString(),
                                validity = dr["Validity"].ToString(),
                                ValidityDays = dr["ValidityDays"].ToString(),
                                passAmount = dr["Amount"].ToString()

                            }).ToList<passTypesModel>();
                    status = true;
                }
            }
            catch (Exception ex)
            {
            }
            return status;
        }

        /// <summary>
        /// Amount for a pass type and vehicle type at a site, from the first matching Tbl_Pass row;
        /// '-' when none matches or siteId is not a number.
        /// </summary>
        public string getPassAmountdetails(string siteId, string passType, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                // passType and vehicleType are placed inside quotes, so the query text depends on
                // their exact characters.
                string query = "SELECT Amount FROM Tbl_Pass WHERE Pass_Type='" + passType + "' AND Vehicle_Type='" + vehicleType + "' AND SiteID = " + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Amount"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Returns the highest Site_ID mapped to the employee with this email and password. MAX
        /// always returns one row, so no match gives empty text and '-' comes back only on an
        /// exception.
        /// </summary>
        public string getsiteidemail(string emailID, string password, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();

                // Matches on Email_ID, not UserLoginID as the login checks do.
                string query = "Select max(Tbl_Mapping_Site_Employee.Site_ID) As Site_ID "+
                               " from Tbl_Mapping_Site_Employee "+
                        " inner join Tbl_HR on Tbl_Mapping_Site_Employee.Emp_ID = Tbl_HR.User_ID" +
                        " where Tbl_HR.Email_ID =@emailID AND Tbl_HR.Password = @password";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@emailID", emailID), new SqlParameter("@password", password));
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Site_ID"].ToString();
                }
            }
    
            catch (Exception ex)
            {
            }
            return "-";
        }


        /// <summary>
        /// Validity text for a pass type and vehicle type at a site, first matching row.
        /// </summary>
        public string getPassValiditydetails(string siteId, string passType, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Validity FROM Tbl_Pass WHERE Pass_Type='" + passType + "' AND Vehicle_Type='" + vehicleType + "' AND SiteID = " + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Validity"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// ValidityDays for the pass type, the number savePassdetails turns into the end date.
        /// </summary>
        public string getPassValidityDays(string siteId, string passType, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT ValidityDays FROM Tbl_Pass WHERE Pass_Type='" + passType + "' AND Vehicle_Type='" + vehicleType + "' AND SiteID = " + long.Parse(siteId);

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["ValidityDays"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Reads STATUS from the first pass row for this vehicle, site and user and parses it with
        /// Convert.ToBoolean, which accepts 'True' or 'False' in any case; with no row it returns
        /// true.
        /// </summary>
        public bool ViewEXPIREDPASS(ref string sResult, string siteId, string userid, string vehNo)
        {
            bool status = true;
            DataTable dt = new DataTable();
            try
            {
                string query = "select Tbl_Pass_Request.STATUS from Tbl_Pass_Request where  Tbl_Pass_Request.VehicleNumber='" + vehNo + " ' " +
                "And SiteID= '" + siteId + "' and UserID = '" + userid + "'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Status text other than true or false throws into the catch, which leaves the
                    // initial true.
                    status = Convert.ToBoolean(dt.Rows[0]["STATUS"].ToString());
                }
                else
                {
                    // No pass rows for the vehicle, site and user are reported as true.
                    status = true;
                }
            }
            catch (Exception ex)
            { }
            return status;
        }

        /// <summary>
        /// Folds every pass of the vehicle for this site and user into one flag: STATUS as int, MAX
        /// taken, then back to bit, so the result is true if any of those rows is active.
        /// </summary>
        public bool GetPASSStatus(ref string sResult, string siteId, string userid, string vehNo)
        {
            bool status = true;
            DataTable dt = new DataTable();
            try
            {
                // With no matching rows MAX yields NULL, Convert.ToBoolean cannot parse it, and
                // the catch returns the initial true.
                string query = "select convert(bit, max(convert(int, Tbl_Pass_Request.STATUS))) as STATUS from Tbl_Pass_Request where  Tbl_Pass_Request.VehicleNumber='" + vehNo + " ' " +
                "And SiteID= '" + siteId + "' and UserID = '" + userid + "'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);

                if (dt != null && dt.Rows.Count > 0)
                {
                    status = Convert.ToBoolean(dt.Rows[0]["STATUS"].ToString());
                }
            }
            catch (Exception ex)
            { }
            return status;
        }

        /// <summary>
        /// Marks one pass row inactive with PassExpiredDate from the database clock and returns the
        /// string 'true' when the data layer reports a positive count, otherwise 'false'.
        /// </summary>
        public string EXPIREDPASS(ref string sResult, string siteId, string passid, string vehNo)
        {
            string status = "false";
            try
            {
                // The row is picked by vehicle, site and pass ID together, so a passid that does
                // not belong to that vehicle and site changes nothing.
                string query = "UPDATE Tbl_Pass_Request SET STATUS='FALSE',PassExpiredDate=getdate() where Tbl_Pass_Request.VehicleNumber='" + vehNo + "'" +
                    "And SiteID= '" + siteId + "' and ID = '" + passid + "'";
                // A caught exception leaves the result as 'false'.
                if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = "true";
            }
            catch (Exception ex)
            {
            }
            return status;
        }

        /// <summary>
        /// Creates a pass request unless this vehicle already got one from the same site and device
        /// today, and only when pass.passID is '0'. The end date comes from passValiditydays; the
        /// row gets Status '1' and CreateDateTime from the database clock, and pass.startdate and
        /// pass.Enddate are rewritten on the caller's object in yyyy/MM/dd form. Returns true only
        /// when the INSERT reports a positive count.
        /// </summary>
        public bool savePassdetails(PassDetails pass, ref string sResult)
        {
            bool status = false;
            try
            {
                // This machine's date is compared with the yyyy-mm-dd prefix of CreateDateTime
                // stamped by the database clock.
                DateTime today = DateTime.Now.Date;
                DataTable dt = new DataTable();

                string query = "SELECT VehicleNumber,PassType,PassAmount FROM Tbl_Pass_Request WHERE VehicleNumber=@vehno " +
                " AND SiteID=@siteId AND DeviceID=@deviceId AND CONVERT(VARCHAR(10), Tbl_Pass_Request.CreateDateTime,120)='" + today.ToString("yyyy-MM-dd") + "'";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@vehno", pass.vehno), new SqlParameter("@siteId", pass.siteId), new SqlParameter("@deviceId", pass.deviceId));
                // The request's values for the one INSERT below that runs.
                SqlParameter[] values = { new SqlParameter("@vehicleType", pass.vehicleType), new SqlParameter("@passType", pass.passType), new SqlParameter("@vehno", pass.vehno),
                    new SqlParameter("@passAmonut", pass.passAmonut), new SqlParameter("@passvalidity", pass.passvalidity), new SqlParameter("@passholderName", pass.passholderName),
                    new SqlParameter("@passholdercompanyName", pass.passholdercompanyName), new SqlParameter("@passholderdesignation", pass.passholderdesignation),
                    new SqlParameter("@passholdercontact", pass.passholdercontact), new SqlParameter("@passholderEmail", pass.passholderEmail), new SqlParameter("@idUser", pass.idUser),
                    new SqlParameter("@siteId", pass.siteId), new SqlParameter("@deviceId", pass.deviceId), new SqlParameter("@siteName", pass.siteName),
                    new SqlParameter("@siteType", pass.siteType), new SqlParameter("@PassNumber", pass.PassNumber) };
                // A pass already issued today from this site and device: nothing is inserted.
                if (dt != null && dt.Rows.Count > 0)
                {
                    status = false;
                }
                else if ((pass.expired == false) && (pass.passID == "0"))
                {
                    // Start date text must parse under the current culture, and passValiditydays
                    // must be integer text, or the catch returns false.
                    DateTime startdateParse = Convert.ToDateTime(pass.startdate);
                    int valiDays = Convert.ToInt32(pass.passValiditydays);
                    // A one-day pass gets equal start and end dates, which is what
                    // saveParkingInRequest and the exit methods read as a one-day pass.
                    if (valiDays == 1)
                    {
                        pass.startdate = startdateParse.ToString("yyyy/MM/dd");
                        pass.Enddate = startdateParse.ToString("yyyy/MM/dd");

                    }
                    else
                    {
                        // Longer passes end valiDays after the start: 30 days from day 1 ends on
                        // day 31, and the range checks include both ends.
                        var enddateParse = startdateParse.AddDays(valiDays);
                        pass.startdate = startdateParse.ToString("yyyy/MM/dd");
                        pass.Enddate = enddateParse.ToString("yyyy/MM/dd");
                    }
                    // The two dates go into the SQL as quoted yyyy/MM/dd text; the other values
                    // come from the values array.
                    query = "INSERT INTO Tbl_Pass_Request" +
                            "(VehicleType,PassType,VehicleNumber,PassAmount,Validity,StartDate,EndDate,PassHolderName,CompanyName,Designation,ContactNo,EmailID,UserID,SiteID,DeviceID,SiteName,SiteTypename,CreateDateTime,Status,PassUniqueNumber) " +
                            " VALUES(@vehicleType,@passType,@vehno,@passAmonut," +
                            "@passvalidity,'" + pass.startdate + "','" + pass.Enddate + "',@passholderName," +
                            "@passholdercompanyName,@passholderdesignation,@passholdercontact," +
                            "@passholderEmail,@idUser,@siteId,@deviceId," +
                            "@siteName,@siteType, getdate(), '1',@PassNumber)";

                    // true only when the INSERT reports a positive count.
                    if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult, values) > 0)
                    {
                        
                        status = true;
                    }

                }
                else if ((pass.expired == true) && (pass.passID == "0"))
                {
                    // Same end-date rule and the same INSERT as the branch above; pass.expired
                    // only decides which of the two runs.
                    DateTime startdateParse = Convert.ToDateTime(pass.startdate);
                    int valiDays = Convert.ToInt32(pass.passValiditydays);
                    if (valiDays == 1)
                    {
                        pass.startdate = startdateParse.ToString("yyyy/MM/dd");
                        pass.Enddate = startdateParse.ToString("yyyy/MM/dd");
                    }
                    else
                    {
                        var enddateParse = startdateParse.AddDays(valiDays);
                        pass.startdate = startdateParse.ToString("yyyy/MM/dd");
                        pass.Enddate = enddateParse.ToString("yyyy/MM/dd");
                    }
                    query = "INSERT INTO Tbl_Pass_Request" +
                             "(VehicleType,PassType,VehicleNumber,PassAmount,Validity,StartDate,EndDate,PassHolderName,CompanyName,Designation,ContactNo,EmailID,UserID,SiteID,DeviceID,SiteName,SiteTypename,CreateDateTime,Status,PassUniqueNumber) " +
                             " VALUES(@vehicleType,@passType,@vehno,@passAmonut,@passvalidity," +
                             "'" + pass.startdate + "','" + pass.Enddate + "',@passholderName,@passholdercompanyName,@passholderdesignation,@passholdercontact,@passholderEmail," +
                             "@idUser,@siteId,@deviceId,@siteName,@siteType, getdate(), '1',@PassNumber)";

                    if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult, values) > 0)
                    {
                        status = true;
                    }
                }
                else
                {
                    // A non-zero passID means an existing pass is being referred to, and nothing
                    // is inserted.
                    status = false;
                }
            }
            catch (Exception ex)
            {

            }
            return status;
        }

        /// <summary>
        /// Highest VehicleType text, compared as strings, among the vehicle's passes at the site,
        /// active or not; empty text when there are none.
        /// </summary>
        public string getpassvehicleType(string siteId, string vehNo, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                // siteId is concatenated unquoted and must be numeric text.
                string query = "SELECT max(VehicleType) as VehicleType  FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND SiteID=" + siteId;

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                   
                        return dt.Rows[0]["VehicleType"].ToString();                   
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// PassType of the first pass row for this vehicle and type, without a Status filter, so an
        /// inactive pass can be returned.
        /// </summary>
        public string getpassTypename(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT PassType FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["PassType"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// PassHolderName from the first active pass row for this vehicle and vehicle type.
        /// </summary>
        public string getpassHoldername(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT PassHolderName FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["PassHolderName"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// CompanyName from the first active pass row for this vehicle and vehicle type.
        /// </summary>
        public string getpassholdercompanyName(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT CompanyName FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["CompanyName"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// Validity text of the first active pass row; the entry and exit methods store it in
        /// passvalidity when a pass covers the stay.
        /// </summary>
        public string getpassvalidity(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Validity FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Validity"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Designation from the first active pass row for this vehicle and vehicle type.
        /// </summary>
        public string getholderdesignation(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Designation FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Designation"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// StartDate of the first active pass row, as the DataRow's text rather than a fixed
        /// format.
        /// </summary>
        public string getpassStartdate(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT StartDate FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["StartDate"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// EndDate of the first active pass row, as the DataRow's text.
        /// </summary>
        public string getpassEnddate(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT EndDate FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["EndDate"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }
        /// <summary>
        /// Highest active pass ID for the vehicle and type; MAX yields one row, so no active pass
        /// gives empty text instead of '-'.
        /// </summary>
        public string getpassID(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT max(ID) as ID FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["ID"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Highest active pass ID for the vehicle at the site as text, with '0' for none and '-'
        /// only on an exception.
        /// </summary>
        public string getmaxPassID(ref string sResult, string siteId, string userid, string vehNo)
        {
            try
            {
                string passid;
                DataTable dt = new DataTable();
                string query = "select max(ID) as ID from Tbl_Pass_Request " +
                               " where Tbl_Pass_Request.VehicleNumber='" + vehNo + "'" +
                               "And SiteID= '" + siteId + "' AND Status=1";
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    passid = dt.Rows[0]["ID"].ToString();
                    // A NULL MAX reads as empty text and is turned into '0' so callers can compare
                    // it with '0'.
                    if (passid == "")
                    {
                        passid = "0";
                    }
                }
                else
                {
                    passid = "0";
                }
                return passid;
            }
            catch (Exception ex)
            { }
            // Reached only when the query throws.
            return "-";
        }

        /// <summary>
        /// PassAmount of the first active pass row for this vehicle and vehicle type.
        /// </summary>
        public string getpassAmount1(string vehNo, string vehicleType, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT PassAmount FROM Tbl_Pass_Request WHERE VehicleNumber='" + vehNo + "' AND VehicleType='" + vehicleType + "' AND Status=1";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["PassAmount"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Same entry, pass and penalty columns as getVehicleRequests, limited to entries that
        /// began today by this machine's date and whose vehicle number contains search, across all
        /// sites.
        /// </summary>
        public bool getReprintVehicleRequests(ref List<ReprintRequestDetails> Reprintlist, string search, ref string sResult)
        {
            try
            {
                // The database's InTime and this machine's date have to agree on the day for an
                // entry to show.
                DateTime today = DateTime.Now.Date;
                Reprintlist = new List<ReprintRequestDetails>();

                // The penalty join is on vehicle number alone, so one entry can repeat once per
                // penalty recorded for that vehicle.
                string query = "SELECT req.Vehicle_No,isnull((Convert(float,req.ParkingAmount)),'0') ParkingAmount, Convert(Varchar(20), req.InTime, 120) InTime,ISNULL(Convert(Varchar(20), req.OutTime, 120), '-') outTime," +
                "convert(varchar(1),  isnull(req.Status,0)) vehstatus, site.SiteTypename,isnull(pass.PassUniqueNumber, '-') PassUniqueNumber,isnull(pass.PassHolderName, '-') PassHolderName,isnull(pass.Designation, '-') Designation ," +
                "isnull(pass.PassType, '-') PassType ,isnull(pass.Validity, '-') Validity,  ISNULL(Convert(Varchar(20), pass.StartDate, 120), '-') StartDate,ISNULL(Convert(Varchar(20), pass.EndDate, 120), '-') EndDate," +
                "isnull((Convert(float,pass.PassAmount)),'0') PassAmount,  req.IsPrepaid,isnull(req.Receipt_No, '-') Receipt_No ," +
                " Site_Name, hr.User_Name, " +
                " isnull((Convert(int,pealt.No_of_penalty)),'0') No_of_penalty,isnull((Convert(float,pealt.PenaltyAmount)),'0') PenaltyAmount,isnull(pealt.PenaltyType, '-') PenaltyType," +
                " ISNULL(Convert(Varchar(20), pealt.InTime, 120), '-') pealtInTime,isnull(pealt.PenaltyUniqueNumber, '-') PenaltyUniqueNumber,req.Veh_Type " +
                " FROM Tbl_Parking_Request req " +
                 " JOIN TBL_Site site On site.Site_Id = req.Site_Id" +
                 "  JOIN TBL_HR hr on hr.User_id = req.UserID " +
          " left Join Tbl_Pass_Request as pass On pass.ID=req.PassID " +
        "   left join Tbl_Peanalty_Request as pealt On pealt.VehicleNumber=req.Vehicle_No " +
        "   WHERE req.Vehicle_No like @search AND CONVERT(VARCHAR(10), req.InTime,120) = '" + today.ToString("yyyy-MM-dd") + "'";

                DataTable dt = new DataTable();
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@search", "%" + search + "%"));
                if (dt != null && dt.Rows.Count > 0)
                {
                    Reprintlist = dt.AsEnumerable().Select(e => new ReprintRequestDetails()
                    {

                        vehno = e.Field<string>("Vehicle_No").ToString(),
                        vehtype = e.Field<string>("Veh_Type").ToString(),
                        receipt = e.Field<string>("Receipt_No").ToString(),
                        amount = (float)e.Field<double>("ParkingAmount"),
                        intime = e.Field<string>("InTime").ToString(),
                        outtime = e.Field<string>("outTime").ToString(),
                        sitename = e.Field<string>("Site_Name").ToString(),
                        sitetypename = e.Field<string>("SiteTypename").ToString(),
                        username = e.Field<string>("User_Name").ToString(),
                        status = e.Field<string>("vehstatus").ToString(),
                        operatorname = e.Field<string>("User_Name").ToString(),
                        passuniquenumber = e.Field<string>("PassUniqueNumber").ToString(),
                        passholdername = e.Field<string>("PassHolderName").ToString(),
                        passamount = (float)e.Field<double>("PassAmount"),
                        passstartdate = e.Field<string>("StartDate").ToString(),
                        passexpirydate = e.Field<string>("EndDate").ToString(),
                        passvalidity = e.Field<string>("Validity").ToString(),
                        passDesignation = e.Field<string>("Designation").ToString(),
                        passtype = e.Field<string>("PassType").ToString(),
                        No_of_penalty = e.Field<int>("No_of_penalty"),
                        penaltyamount = (float)e.Field<double>("PenaltyAmount"),
                        penaltytype = e.Field<string>("PenaltyType").ToString(),
                        penaltytime = e.Field<string>("pealtInTime").ToString(),
                        PenaltyUniqueNumber = e.Field<string>("PenaltyUniqueNumber").ToString()
                    }).ToList<ReprintRequestDetails>();

                }


                // true also for an empty result.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Today's entries made by one operator, with the same columns and mapping as
        /// getVehicleRequests; userID is a parameter.
        /// </summary>
        public bool getDetailsRequestsByUserID(ref List<UserRequestDetails> Userlist, string userID, ref string sResult)
        {
            try
            {
                DateTime today = DateTime.Now.Date;
                Userlist = new List<UserRequestDetails>();

                // A NULL in an unwrapped column such as Veh_Type makes the mapping throw and the
                // method return false.
                string query = "SELECT req.Vehicle_No,isnull((Convert(float,req.ParkingAmount)),'0') ParkingAmount, Convert(Varchar(20), req.InTime, 120) InTime,ISNULL(Convert(Varchar(20), req.OutTime, 120), '-') outTime," +
                "convert(varchar(1),  isnull(req.Status,0)) vehstatus, site.SiteTypename,isnull(pass.PassUniqueNumber, '-') PassUniqueNumber,isnull(pass.PassHolderName, '-') PassHolderName,isnull(pass.Designation, '-') Designation ," +
                "isnull(pass.PassType, '-') PassType ,isnull(pass.Validity, '-') Validity,  ISNULL(Convert(Varchar(20), pass.StartDate, 120), '-') StartDate,ISNULL(Convert(Varchar(20), pass.EndDate, 120), '-') EndDate," +
                "isnull((Convert(float,pass.PassAmount)),'0') PassAmount,  req.IsPrepaid,isnull(req.Receipt_No, '-') Receipt_No ," +
                " Site_Name, hr.User_Name, " +
                " isnull((Convert(int,pealt.No_of_penalty)),'0') No_of_penalty,isnull((Convert(float,pealt.PenaltyAmount)),'0') PenaltyAmount,isnull(pealt.PenaltyType, '-') PenaltyType," +
                " ISNULL(Convert(Varchar(20), pealt.InTime, 120), '-') pealtInTime,isnull(pealt.PenaltyUniqueNumber, '-') PenaltyUniqueNumber,req.Veh_Type " +
                "FROM Tbl_Parking_Request req " +
                 " JOIN TBL_Site site On site.Site_Id = req.Site_Id" +
                 "  JOIN TBL_HR hr on hr.User_id = req.UserID " +
          " left Join Tbl_Pass_Request as pass On pass.ID=req.PassID " +
        "   left join Tbl_Peanalty_Request as pealt On pealt.VehicleNumber=req.Vehicle_No " +
        "   WHERE req.UserID = @userID AND CONVERT(VARCHAR(10), req.InTime,120) = '" + today.ToString("yyyy-MM-dd") + "'";

                DataTable dt = new DataTable();
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@userID", userID));
                if (dt != null && dt.Rows.Count > 0)
                {
                    Userlist = dt.AsEnumerable().Select(e => new UserRequestDetails()
                    {

                        vehno = e.Field<string>("Vehicle_No").ToString(),
                        vehtype = e.Field<string>("Veh_Type").ToString(),
                        receipt = e.Field<string>("Receipt_No").ToString(),
                        amount = (float)e.Field<double>("ParkingAmount"),
                        intime = e.Field<string>("InTime").ToString(),
                        outtime = e.Field<string>("outTime").ToString(),
                        sitename = e.Field<string>("Site_Name").ToString(),
                        sitetypename = e.Field<string>("SiteTypename").ToString(),
                        username = e.Field<string>("User_Name").ToString(),
                        status = e.Field<string>("vehstatus").ToString(),
                        operatorname = e.Field<string>("User_Name").ToString(),
                        passuniquenumber = e.Field<string>("PassUniqueNumber").ToString(),
                        passholdername = e.Field<string>("PassHolderName").ToString(),
                        passamount = (float)e.Field<double>("PassAmount"),
                        passstartdate = e.Field<string>("StartDate").ToString(),
                        passexpirydate = e.Field<string>("EndDate").ToString(),
                        passvalidity = e.Field<string>("Validity").ToString(),
                        passDesignation = e.Field<string>("Designation").ToString(),
                        passtype = e.Field<string>("PassType").ToString(),
                        No_of_penalty = e.Field<int>("No_of_penalty"),
                        penaltyamount = (float)e.Field<double>("PenaltyAmount"),
                        penaltytype = e.Field<string>("PenaltyType").ToString(),
                        penaltytime = e.Field<string>("pealtInTime").ToString(),
                        PenaltyUniqueNumber = e.Field<string>("PenaltyUniqueNumber").ToString()
                    }).ToList<UserRequestDetails>();

                }


                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Exit by entry id: the open row is found by inParking.idParkingRequest rather than by
        /// vehicle and site, then priced and updated like saveVehicleOutDetails. The differences:
        /// the UPDATE writes ParkingAmount unquoted and sets neither OutUserID nor OutDeviceID, and
        /// prepaid pricing treats a SubsequentTime of '-' as '0' and charges slots beyond the
        /// initial block only for stays of a day or more.
        /// </summary>
        public bool saveVehicleOutQRDetails(InRequestDetails inParking, ref string sResult)
        {
            bool status = false;
            try
            {

                // The pass dates still come from the caller, not from the entry row.
                if (inParking.startdate == "-" && inParking.Enddate == "-")
                {
                    inParking.isValidPass = "False";
                    inParking.isPassID = "0";
                    inParking.passvalidity = "Null";
                    // Only Status 0 rows match, so an entry already closed cannot be closed twice.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE ParkingReqId=@idParkingRequest and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult, new SqlParameter("@idParkingRequest", inParking.idParkingRequest));
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        // The id is re-read from the row so the UPDATE below uses the database's
                        // value, which goes into the text unquoted.
                        inParking.idParkingRequest = dt.Rows[0]["ParkingReqId"].ToString();
                        // outTime comes from this machine's clock, InTime from the database's;
                        // both are in the same text format.
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        // null, '0' and 'false' in any case mean postpaid, as in
                        // saveVehicleOutDetails.
                        if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                        {
                            DataTable dt1 = null;
                            query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                            "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                            // Only an active rate row is read; an inactive rate leads to zeroed
                            // amounts and the stored ParkingAmount.
                            dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                            if (dt1 != null && dt1.Rows.Count > 0)
                            {
                                inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;

                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                // Worked example: in at 14:10:30, out at 15:45:10 gives 1 h 34
                                // min, so 94 minutes.
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;

                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    // With 0 free minutes and a duration of 2000, InitialTime 60
                                    // and SubsequentTime 120: (2000 − 60)/120 is about 16.2 slots,
                                    // rounded up to 17.
                                    if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                    {
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;

                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        // 17 slots at a SubsequentRate of 10 add 170 to
                                        // InitialAmount.
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        // Under a day: same formula; with duration 94, InitialTime
                                        // 60 and SubsequentTime 30, 34/30 is about 1.13 slots,
                                        // which rounds up to 2.
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;
                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        // Inside the initial block: InitialAmount only.
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // Within the free minutes: rate keeps the stored
                                    // ParkingAmount.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                inParking.freeMinutes = "0";
                                inParking.InitialAmount = "0";
                                inParking.SubsequentRate = "0";
                            }
                        }
                        else
                        {
                            // Prepaid stay: InitialAmount, InitialTime, freeMinutes,
                            // SubsequentTime and SubsequentRate all come from the caller here.
                            Int64 hours = 0;
                            Int64 minutes = 0;
                            Int64 totalminutes = 0;
                            DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                            DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                            Int64 fTime = Int64.Parse(inParking.InitialTime);
                            TimeSpan ts = timeOut - timeIn;
                            long fDays = ts.Days;
                            hours = ts.Hours;
                            minutes = ts.Minutes;
                            totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                            int freeMinute = 0;
                            int.TryParse(inParking.freeMinutes, out freeMinute);

                            hours = 0;
                            minutes = 0;
                            // '-' becomes '0' so the check below can skip slot pricing instead of
                            // parsing '-'.
                            if (inParking.SubsequentTime == "-")
                            {
                                inParking.SubsequentTime = "0";
                            }
                            // A stay equal to the free minutes is free.
                            if (totalminutes > freeMinute)// if parking time > free minutes
                            {
                                Int64 duration = totalminutes - freeMinute;      //Parked duration in Mins.
                                hours = 0;
                                minutes = 0;
                                if (inParking.SubsequentTime == "-")
                                {
                                    inParking.SubsequentTime = "0";
                                }
                                // Slots are charged only from a day up, after free minutes, and
                                // only with a non-zero slot length. Example: duration 1500,
                                // InitialTime 60, SubsequentTime 60 and SubsequentRate 5 add 24 ×
                                // 5 = 120 to InitialAmount.
                                if (duration >= 1440 && inParking.SubsequentTime != "0")              //1DAY = 24HRS=1440 MINS                                       
                                {
                                    TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                    var fDays1 = result.Days;
                                    hours = result.Hours;
                                    minutes = result.Minutes;
                                    long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                    hours = fMinutes / 60;
                                    minutes = fMinutes % 60;

                                    if (minutes > 0)
                                    {
                                        hours = hours + 1;
                                    }
                                    int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                    //Subsequent Amount = Max Hours * Subsequent Rate
                                    float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                                else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                {
                                    // Under a day: the prepaid stay pays InitialAmount again, with
                                    // no slots.
                                    float fAmount = float.Parse(inParking.InitialAmount);
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                                else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                {
                                    float fAmount = float.Parse(inParking.InitialAmount);
                                    inParking.rate = Convert.ToString(fAmount);
                                }
                            }
                            else
                            {
                                // A prepaid stay within the free minutes is written as 0.
                                inParking.freeMinutes = "0";
                                inParking.InitialAmount = "0";
                                inParking.SubsequentRate = "0";
                                inParking.rate = "0";
                            }
                        }
                        // ParkingAmount and ParkingReqId go into the text unquoted, so both must
                        // be numeric text; OutUserID and OutDeviceID are left as they were.
                        query = "UPDATE tbl_parking_request SET ParkingAmount=" + inParking.rate +
                                ", OutTime='" + inParking.outTime + "'" +
                                   ", isValidPass='" + inParking.isValidPass + "'" +
                                   ", PassID='" + inParking.isPassID + "', Status=1" +
                                   " Where ParkingReqId=" + inParking.idParkingRequest;

                        // true only when the UPDATE reports a positive count.
                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                }
                else if (inParking.startdate == inParking.Enddate)
                {
                    // One-day pass, entry found by id.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE ParkingReqId=@idParkingRequest and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult, new SqlParameter("@idParkingRequest", inParking.idParkingRequest));
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        // Re-read id, used unquoted in the UPDATE.
                        inParking.idParkingRequest = dt.Rows[0]["ParkingReqId"].ToString();
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        var outtimeParse = Convert.ToDateTime(inParking.outTime);
                        var startdateParse = Convert.ToDateTime(inParking.startdate);
                        var startdateEnd = startdateParse.AddDays(1).AddSeconds(-1);
                        // Coverage is judged by exit time: up to 23:59:59 on the pass's start day.
                        if (outtimeParse <= startdateEnd)
                        {
                            inParking.isValidPass = "true";
                            // Highest active pass ID for the vehicle and type, empty text when
                            // none remains.
                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.rate = "0";
                        }
                        else
                        {
                            // Exit after the pass day: priced as ordinary parking, and the pass
                            // row is not changed.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired 1 Day Pass";

                            // Postpaid pricing as in the no-pass QR path.
                            if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                            {
                                DataTable dt1 = null;
                                query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                                        "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                                dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                    inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                    inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                    inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                    inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                    Int64 hours = 0;
                                    Int64 minutes = 0;
                                    Int64 totalminutes = 0;

                                    DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                    DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                    // InitialTime from the rate row, in minutes.
                                    Int64 fTime = Int64.Parse(inParking.InitialTime);
                                    TimeSpan ts = timeOut - timeIn;
                                    long fDays = ts.Days;
                                    hours = ts.Hours;
                                    minutes = ts.Minutes;
                                    totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                    int freeMinute = 0;
                                    int.TryParse(inParking.freeMinutes, out freeMinute);

                                    hours = 0;
                                    minutes = 0;

                                    if (totalminutes > freeMinute)// if parking time > free minutes
                                    {
                                        Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                        hours = 0;
                                        minutes = 0;

                                        // At least a day after the free minutes: slot pricing on
                                        // top of InitialAmount.
                                        if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                        {
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;

                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                        {
                                            // Under a day, past the initial block: the same
                                            // formula as above.
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;
                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                        {
                                            // Inside the initial block: InitialAmount only.
                                            float fAmount = float.Parse(inParking.InitialAmount);
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                    }
                                    else
                                    {
                                        inParking.freeMinutes = "0";
                                        inParking.InitialAmount = "0";
                                        inParking.SubsequentRate = "0";
                                    }
                                }
                                else
                                {
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                // Same prepaid rule as the no-pass QR path: slot pricing only from
                                // a day up and with a non-zero SubsequentTime.
                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;
                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;
                                // '-' becomes '0' so the slot branch is skipped rather than
                                // parsing '-'.
                                if (inParking.SubsequentTime == "-")
                                {
                                    inParking.SubsequentTime = "0";
                                }

                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    // Example: duration 1600, InitialTime 60, SubsequentTime 60:
                                    // (1600 − 60)/60 is about 25.7, which rounds up to 26 slots.
                                    if (duration >= 1440 && inParking.SubsequentTime != "0")              //1DAY = 24HRS=1440 MINS
                                    {
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));
                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;

                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        // Under a day: InitialAmount only for prepaid.
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // Within the free minutes: written as 0.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                    inParking.rate = "0";
                                }
                            }

                        }
                        // Same unquoted UPDATE as the no-pass QR path.
                        query = "UPDATE tbl_parking_request SET ParkingAmount=" + inParking.rate +
                                ", OutTime='" + inParking.outTime + "'" +
                                   ", isValidPass='" + inParking.isValidPass + "'" +
                                   ", PassID='" + inParking.isPassID + "', Status=1" +
                                   " Where ParkingReqId=" + inParking.idParkingRequest;

                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                    else
                    {
                        // No open entry with this id: nothing is written and status stays false.
                        inParking.freeMinutes = "0";
                        inParking.InitialAmount = "0";
                        inParking.SubsequentRate = "0";
                    }
                }
                else
                {
                    // Range pass, entry found by id.
                    string query = "SELECT * FROM Tbl_Parking_Request WHERE ParkingReqId=@idParkingRequest and Status=0 ";

                    DataTable dt = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult, new SqlParameter("@idParkingRequest", inParking.idParkingRequest));
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        inParking.idRate = Convert.ToInt32(dt.Rows[0]["Rate_Id"].ToString());
                        inParking.rate = dt.Rows[0]["ParkingAmount"].ToString();
                        inParking.isPrepaid = dt.Rows[0]["IsPrepaid"].ToString();
                        inParking.inTime = Convert.ToDateTime(dt.Rows[0]["InTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.idParkingRequest = dt.Rows[0]["ParkingReqId"].ToString();
                        inParking.outTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        inParking.vehType = dt.Rows[0]["Veh_Type"].ToString();
                        inParking.receiptNumber = dt.Rows[0]["Receipt_No"].ToString();

                        var intimeParse = Convert.ToDateTime(inParking.inTime);
                        // The entry time is cut to its date, so only calendar days are compared.
                        var date = intimeParse.ToString("yyyy/MM/dd");
                        var startdateParse = Convert.ToDateTime(inParking.startdate);
                        var enddateParse = Convert.ToDateTime(inParking.Enddate);
                        var indateParse = Convert.ToDateTime(date);
                        // Inclusive range check on the entry day, as in saveVehicleOutDetails.
                        if ((startdateParse.Date <= indateParse.Date) && (enddateParse.Date >= indateParse.Date))
                        {
                            inParking.isValidPass = "true";
                            inParking.isPassID = getpassID(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passvalidity = getpassvalidity(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.passAmount = getpassAmount1(inParking.vehNo, inParking.vehType, ref sResult);
                            inParking.rate = "0";
                        }
                        else
                        {
                            // Outside the range: priced normally, and the pass row is left as it
                            // is.
                            inParking.isValidPass = "False";
                            inParking.isPassID = "0";
                            inParking.passvalidity = "Expired Pass";

                            // Postpaid pricing, as in the other QR paths.
                            if (inParking.isPrepaid == null || inParking.isPrepaid == "0" || inParking.isPrepaid.ToLower() == "false")
                            {
                                DataTable dt1 = null;
                                query = "Select R_Amount,InitialTime,Tbl_Rate.Free_Minutes,SubsquenceAmount,SubsquenceTime from Tbl_Rate " +
                                        "left join Tbl_Rate_Slot on Tbl_Rate_Slot.Rate_ID = Tbl_Rate.Rate_ID WHERE Tbl_Rate.Rate_ID = "
                                        + inParking.idRate + " AND Tbl_Rate.Status = '1' ";
                                dt1 = new SqlServerDataAccess().SqlQueryExecutor(query, ref sResult);

                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    inParking.freeMinutes = dt1.Rows[0]["Free_Minutes"].ToString();
                                    inParking.InitialAmount = dt1.Rows[0]["R_Amount"].ToString();
                                    inParking.InitialTime = dt1.Rows[0]["InitialTime"].ToString();
                                    inParking.SubsequentTime = dt1.Rows[0]["SubsquenceTime"].ToString();
                                    inParking.SubsequentRate = dt1.Rows[0]["SubsquenceAmount"].ToString();

                                    Int64 hours = 0;
                                    Int64 minutes = 0;
                                    Int64 totalminutes = 0;

                                    DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                    DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                    // InitialTime in minutes from the rate row.
                                    Int64 fTime = Int64.Parse(inParking.InitialTime);
                                    TimeSpan ts = timeOut - timeIn;
                                    long fDays = ts.Days;
                                    hours = ts.Hours;
                                    minutes = ts.Minutes;
                                    totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                    int freeMinute = 0;
                                    int.TryParse(inParking.freeMinutes, out freeMinute);

                                    hours = 0;
                                    minutes = 0;

                                    if (totalminutes > freeMinute)// if parking time > free minutes
                                    {
                                        Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                        hours = 0;
                                        minutes = 0;

                                        // At least a day after the free minutes: slot pricing.
                                        if (duration >= 1440)              //1DAY = 24HRS=1440 MINS
                                        {
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;

                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                        {
                                            // Under a day, past the initial block: same slot
                                            // formula.
                                            TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                            var fDays1 = result.Days;
                                            hours = result.Hours;
                                            minutes = result.Minutes;
                                            long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                            hours = fMinutes / 60;
                                            minutes = fMinutes % 60;
                                            if (minutes > 0)
                                            {
                                                hours = hours + 1;
                                            }
                                            int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                            //Subsequent Amount = Max Hours * Subsequent Rate
                                            float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                        else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                        {
                                            // Inside the initial block: InitialAmount only.
                                            float fAmount = float.Parse(inParking.InitialAmount);
                                            inParking.rate = Convert.ToString(fAmount);
                                        }
                                    }
                                    else
                                    {
                                        inParking.freeMinutes = "0";
                                        inParking.InitialAmount = "0";
                                        inParking.SubsequentRate = "0";
                                    }
                                }
                                else
                                {
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                }
                            }
                            else
                            {
                                // Prepaid range-pass stay, priced with caller-supplied values.
                                Int64 hours = 0;
                                Int64 minutes = 0;
                                Int64 totalminutes = 0;
                                DateTime timeIn = Convert.ToDateTime(inParking.inTime);
                                DateTime timeOut = Convert.ToDateTime(inParking.outTime);

                                Int64 fTime = Int64.Parse(inParking.InitialTime);
                                TimeSpan ts = timeOut - timeIn;
                                long fDays = ts.Days;
                                hours = ts.Hours;
                                minutes = ts.Minutes;
                                totalminutes = (fDays * 24 * 60) + (hours * 60) + minutes;

                                int freeMinute = 0;
                                int.TryParse(inParking.freeMinutes, out freeMinute);

                                hours = 0;
                                minutes = 0;
                                // '-' becomes '0' so the slot branch is skipped.
                                if (inParking.SubsequentTime == "-")
                                {
                                    inParking.SubsequentTime = "0";
                                }

                                if (totalminutes > freeMinute)// if parking time > free minutes
                                {
                                    Int64 duration = totalminutes - freeMinute;        //Parked duration in Mins.
                                    hours = 0;
                                    minutes = 0;

                                    // Slots only from a day up and with a non-zero slot length.
                                    if (duration >= 1440 && inParking.SubsequentTime != "0")              //1DAY = 24HRS=1440 MINS
                                    {
                                        TimeSpan result = TimeSpan.FromHours(((duration - Int64.Parse(inParking.InitialTime)) / float.Parse(inParking.SubsequentTime)));

                                        var fDays1 = result.Days;
                                        hours = result.Hours;
                                        minutes = result.Minutes;
                                        long fMinutes = (fDays1 * 24 * 60) + (hours * 60) + minutes;

                                        hours = fMinutes / 60;
                                        minutes = fMinutes % 60;

                                        if (minutes > 0)
                                        {
                                            hours = hours + 1;
                                        }
                                        int subsequentAmount = Convert.ToInt32(hours) * int.Parse(inParking.SubsequentRate);

                                        //Subsequent Amount = Max Hours * Subsequent Rate
                                        float fAmount = float.Parse(inParking.InitialAmount) + subsequentAmount;
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else if (duration >= fTime)                  //fTime = 01:00;Initial 1hr  1hr - 59mins
                                    {
                                        // Under a day: InitialAmount only.
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                    else                        //below 01:00 if only Initial Time = 25 Mins (25mins< Initial 1hr)
                                    {
                                        float fAmount = float.Parse(inParking.InitialAmount);
                                        inParking.rate = Convert.ToString(fAmount);
                                    }
                                }
                                else
                                {
                                    // Within the free minutes: written as 0.
                                    inParking.freeMinutes = "0";
                                    inParking.InitialAmount = "0";
                                    inParking.SubsequentRate = "0";
                                    inParking.rate = "0";
                                }
                            }

                        }
                        // Same unquoted UPDATE as the other QR paths.
                        query = "UPDATE tbl_parking_request SET ParkingAmount=" + inParking.rate +
                                ", OutTime='" + inParking.outTime + "'" +
                                   ", isValidPass='" + inParking.isValidPass + "'" +
                                   ", PassID='" + inParking.isPassID + "', Status=1" +
                                   " Where ParkingReqId=" + inParking.idParkingRequest;

                        if ((new SqlServerDataAccess()).SqlNonQueryExecutor(query, ref sResult) > 0) status = true;
                    }
                    else
                    {
                        // No open entry with this id: nothing changes.
                        inParking.freeMinutes = "0";
                        inParking.InitialAmount = "0";
                        inParking.SubsequentRate = "0";
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Exceptions from parsing or the data layer return false.
            return status;
        }

        /// <summary>
        /// ParkingReqId of the first entry with this receipt number; '-' when none matches or the
        /// query throws.
        /// </summary>
        public string getPakingIDReceipt(string ReceiptNo, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                // ReceiptNo is placed inside quotes, so the query text depends on its exact
                // characters.
                string query = "SELECT ParkingReqId FROM Tbl_Parking_Request WHERE Receipt_No= '" + ReceiptNo + "'";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["ParkingReqId"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Vehicle_No of the entry with this id, passed as a parameter; '-' when none matches.
        /// </summary>
        public string getPakingIDVehicleNum(string ParkingReqId, ref string sResult)
        {
            try
            {
                DataTable dt = new DataTable();
                string query = "SELECT Vehicle_No FROM Tbl_Parking_Request WHERE ParkingReqId= @ParkingReqId";

                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult, new SqlParameter("@ParkingReqId", ParkingReqId));
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["Vehicle_No"].ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        /// <summary>
        /// Today's takings for one operator in three groups joined by UNION: penalties by type,
        /// passes by type, and parking not covered by a pass (PassID = 0) by vehicle type, each
        /// with a row count and summed amount. UNION takes column names from the first SELECT, so
        /// every row reads as ParkingType, NoofCount and Amount, and it also drops rows identical
        /// in all three columns.
        /// </summary>
        public bool getDetailsCountRequestsByUserID(ref List<UserSaleDetails1> usercntlist, string userID, ref string sResult)
        {
            try
            {
                DateTime today = DateTime.Now.Date;
                usercntlist = new List<UserSaleDetails1>();
                // COUNT(No_of_penalty) counts penalty rows whose No_of_penalty is not NULL, not
                // the number of penalties they record. COUNT is int and SUM of float is float,
                // which matches the Field<int> and Field<double> reads below. userID is
                // concatenated unquoted and must be numeric text.
                string query = "select Tbl_Peanalty_Request.PenaltyType As ParkingType,COUNT(Tbl_Peanalty_Request.No_of_penalty) AS NoofCount,\n"+
 " SUM(isnull((Convert(float,Tbl_Peanalty_Request.PenaltyAmount)),'0')) AS Amount from Tbl_Peanalty_Request \n"+
 " where CONVERT(VARCHAR(10), Tbl_Peanalty_Request.InTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n"+
 " AND Tbl_Peanalty_Request.UserID=" + userID + "\n"+
  " Group by PenaltyType\n"+
  " Union \n"+
 " select Distinct(Tbl_Pass_Request.PassType),COUNT(Tbl_Pass_Request.ID) AS PassCount,\n"+
 " SUM(isnull((Convert(float,Tbl_Pass_Request.PassAmount)),'0')) AS Amount from Tbl_Pass_Request\n"+
 " where CONVERT(VARCHAR(10), Tbl_Pass_Request.CreateDateTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n"+
 " AND Tbl_Pass_Request.UserID=" + userID + "\n"+
  " Group by PassType\n"+
  " Union\n"+
 " SELECT Distinct(Tbl_VehicleTypes.Vehicles_Type) AS Vehicles_Type,COUNT(Tbl_Parking_Request.VehicleTypeId) AS VehicleCount,\n"+
 " SUM(isnull((Convert(float,Tbl_Parking_Request.ParkingAmount)),'0'))AS Amount FROM Tbl_Parking_Request\n"+
 " Inner Join Tbl_VehicleTypes ON Tbl_VehicleTypes.ID=Tbl_Parking_Request.VehicleTypeId\n"+
 " where Tbl_Parking_Request.PassID = 0 \n"+
 " AND CONVERT(VARCHAR(10), Tbl_Parking_Request.InTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n"+
 " AND UserId=" + userID + "\n"+
 " Group by Vehicles_Type";

                DataTable dt = new DataTable();
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A NULL group name, such as a penalty row without PenaltyType, makes ToString
                    // throw and the method return false.
                    usercntlist = dt.AsEnumerable().Select(e => new UserSaleDetails1()
                    {
                        ParkingType = e.Field<string>("ParkingType").ToString(),
                        NoofCount = e.Field<int>("NoofCount"),
                        Amount = (float) e.Field<double>("Amount")
                    }).ToList<UserSaleDetails1>();
                }

                // true also when the day has no rows.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Site-wide version of getDetailsCountRequestsByUserID: the same three grouped totals for
        /// today, filtered by site instead of operator.
        /// </summary>
        public bool getDetailsCountRequestsBySiteID(ref List<SiteSaleDetails1> sitecntlist, string siteID, ref string sResult)
        {
            try
            {
                DateTime today = DateTime.Now.Date;
                sitecntlist = new List<SiteSaleDetails1>();
                // siteID is concatenated unquoted into all three SELECTs and must be numeric text;
                // the parking part filters on Site_Id, the others on SiteID.
                string query = "select Tbl_Peanalty_Request.PenaltyType As ParkingType,COUNT(Tbl_Peanalty_Request.No_of_penalty) AS NoofCount,\n" +
 " SUM(isnull((Convert(float,Tbl_Peanalty_Request.PenaltyAmount)),'0')) AS Amount from Tbl_Peanalty_Request \n" +
 " where CONVERT(VARCHAR(10), Tbl_Peanalty_Request.InTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n" +
 " AND Tbl_Peanalty_Request.SiteID=" + siteID + "\n" +
  " Group by PenaltyType\n" +
  " Union \n" +
 " select Distinct(Tbl_Pass_Request.PassType),COUNT(Tbl_Pass_Request.ID) AS PassCount,\n" +
 " SUM(isnull((Convert(float,Tbl_Pass_Request.PassAmount)),'0')) AS Amount from Tbl_Pass_Request\n" +
 " where CONVERT(VARCHAR(10), Tbl_Pass_Request.CreateDateTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n" +
 " AND Tbl_Pass_Request.SiteID=" + siteID + "\n" +
  " Group by PassType\n" +
  " Union\n" +
 " SELECT Distinct(Tbl_VehicleTypes.Vehicles_Type) AS Vehicles_Type,COUNT(Tbl_Parking_Request.VehicleTypeId) AS VehicleCount,\n" +
 " SUM(isnull((Convert(float,Tbl_Parking_Request.ParkingAmount)),'0'))AS Amount FROM Tbl_Parking_Request\n" +
 " Inner Join Tbl_VehicleTypes ON Tbl_VehicleTypes.ID=Tbl_Parking_Request.VehicleTypeId\n" +
 " where Tbl_Parking_Request.PassID = 0 \n" +
 " AND CONVERT(VARCHAR(10), Tbl_Parking_Request.InTime,120)='" + today.ToString("yyyy-MM-dd") + "'\n" +
 " AND Site_Id=" + siteID + "\n" +
 " Group by Vehicles_Type";

                DataTable dt = new DataTable();
                dt = (new SqlServerDataAccess()).SqlQueryExecutor(query, ref sResult);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Same mapping and NULL behaviour as the per-operator totals.
                    sitecntlist = dt.AsEnumerable().Select(e => new SiteSaleDetails1()
                    {
                        ParkingType = e.Field<string>("ParkingType").ToString(),
                        NoofCount = e.Field<int>("NoofCount"),
                        Amount = (float)e.Field<double>("Amount")
                    }).ToList<SiteSaleDetails1>();
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
