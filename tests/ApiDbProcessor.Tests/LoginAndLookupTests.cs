/*
 * Covers AppUserLogin's login and lookup methods: active-user checks, token generation, site and
 * device registration, the login session, per-site rates, running receipt, penalty and pass
 * numbers, and parking look-ups. The Operator helper seeds a site, a device mapped to it, and an
 * active employee mapped to the same site, all keyed by one id. It then runs the credential check
 * and stores a fresh token on the user, which the registration and session checks later use. Most
 * single-value lookups return "-" when nothing matches.
 */
using ApiDbProcessor.Model;
using Xunit;

namespace ApiDbProcessor.Tests;

[Collection("db")]
public class LoginAndLookupTests
{
    /// <summary>
    /// Shared ref target for the lookups' messages. These tests pass it along but never assert on
    /// it.
    /// </summary>
    string sResult = "";

    /// <summary>A site with one device and one active operator, as the login jobs find them.</summary>
    static AppUserLogin Operator(int id, int siteType, string initials = "HBR", string name = "op")
    {
        // The SiteType bit is set from siteType == 1. Registration later labels a 1 site FlatRate
        // and a 0 site ProRate, whatever text SiteTypename holds.
        StandIn.Add("INSERT INTO Tbl_Site (Site_ID, Site_Name, Address, SiteType, SiteTypename, Receipt_Initials, GSTNumber) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
            id, "Harbour Lot " + id, id + " Quay St", siteType == 1, "Postpaid", initials, "GST" + id);
        StandIn.Add("INSERT INTO TBL_DEVICE (DeviceID, DeviceName, DeviceNumber, IMEINumber) VALUES (@p0, @p1, @p2, @p3)", id, "Gate " + id, "D-" + id, "IMEI-" + id);
        // @p0 fills both columns, so the device ID equals the site ID; the site-employee mapping
        // below does the same with the employee.
        StandIn.Add("INSERT INTO Tbl_Mapping_Dev_Site_Emp (DeviceID, Site_ID) VALUES (@p0, @p0)", id);
        StandIn.Add("INSERT INTO Tbl_HR (User_ID, UserLoginID, Password, User_Name, Mobil_No, Email_ID, Status) VALUES (@p0, @p1, 'pw', 'Op', '555', @p1, 1)", id, name + id + "@lot.example");
        StandIn.Add("INSERT INTO Tbl_Mapping_Site_Employee (Site_ID, Emp_ID) VALUES (@p0, @p0)", id);
        var user = new AppUserLogin { emailID = name + id + "@lot.example", password = "pw", imei = "IMEI-" + id };
        string error = "";
        // Running the credential check first fills the user's name, mobile number and ID from the
        // seeded Tbl_HR row.
        user.checkAppUserIsValidLoginCredentials(ref error);
        user.token = user.generateTokenForTheCustomer();
        return user;
    }

    [Fact]
    public void TokenIsANewSha1HexEachCall()
    {
        var user = new AppUserLogin { imei = "IMEI-1", mobileNo = "555" };
        string first = user.generateTokenForTheCustomer();
        // Forty upper-case hex digits is the size of a SHA-1 digest. A second call on the same
        // unchanged user gives a different value, so the token does not depend on the user's
        // fields alone.
        Assert.Matches("^[0-9A-F]{40}$", first);
        Assert.NotEqual(first, user.generateTokenForTheCustomer());
    }

    [Fact]
    public void UserChecksFindOnlyActiveUsers()
    {
        // User 31 has Status 0, and both lookups below treat it exactly like an unknown address.
        StandIn.Add("INSERT INTO Tbl_HR (User_ID, UserLoginID, Status) VALUES (30, 'on@lot.example', 1), (31, 'off@lot.example', 0)");
        var login = new AppUserLogin();
        Assert.Single(login.GetAppUserDetailsByEmail("on@lot.example").Rows);
        Assert.Empty(login.GetAppUserDetailsByEmail("off@lot.example").Rows);
        Assert.True(login.checkAppUserExistsOrNot("on@lot.example", ref sResult));
        Assert.False(login.checkAppUserExistsOrNot("off@lot.example", ref sResult));
        Assert.False(login.checkAppUserExistsOrNot("nobody@lot.example", ref sResult));
    }

    [Fact]
    public void RegistrationFillsSiteAndDeviceAndWritesTheLogin()
    {
        var user = Operator(20, 0);
        // Registration matches the user's IMEI to a device, copies the site and device fields onto
        // the user, and writes a Tbl_HR_App_Login row holding the token, User_ID and Status 1.
        Assert.True(user.checkSiteAndDeviceRegistrationDetailsForTheUser());
        // siteType comes back as the text "False" of the bit. deviceId and siteId are both 20
        // because Operator maps them with one id, and deviceNumber holds the device's name.
        Assert.Equal(("Harbour Lot 20", "20 Quay St", "20", "Gate 20", "20", "False", "ProRate"),
            (user.siteName, user.siteAddress, user.deviceId, user.deviceNumber, user.siteId, user.siteType, user.siteTypeName));
        Assert.Equal(1, StandIn.Get("SELECT COUNT(*) FROM Tbl_HR_App_Login WHERE Token = @p0 AND User_ID = 20 AND Status = 1", user.token));

        var flat = Operator(21, 1);
        Assert.True(flat.checkSiteAndDeviceRegistrationDetailsForTheUser());
        Assert.Equal("FlatRate", flat.siteTypeName);

        // An IMEI with no matching device makes registration fail.
        flat.imei = "IMEI-UNKNOWN";
        Assert.False(flat.checkSiteAndDeviceRegistrationDetailsForTheUser());
    }

    [Fact]
    public void SessionHoldsUntilLogout()
    {
        var user = Operator(22, 0);
        user.checkSiteAndDeviceRegistrationDetailsForTheUser();
        // The check is true while the token's login row is active. logoutUser ends that session,
        // after which the same check returns false.
        Assert.True(user.checkLoginStatus(ref sResult));
        Assert.True(user.logoutUser(ref sResult));
        Assert.False(user.checkLoginStatus(ref sResult));

        // An apostrophe in the login is a value like any other.
        var quoted = Operator(28, 0, name: "o'neil");
        // The apostrophe in the login does not stop the credential check from finding the user and
        // filling the ID.
        Assert.Equal("28", quoted.idCustomer);
        quoted.checkSiteAndDeviceRegistrationDetailsForTheUser();
        Assert.True(quoted.checkLoginStatus(ref sResult));
        Assert.True(quoted.logoutUser(ref sResult));
    }

    [Fact]
    public void SiteAndDeviceLookUps()
    {
        var user = Operator(23, 0);
        // getsiteidemail finds the site from the login and password, while the other getters take
        // the site ID as text.
        Assert.Equal("23", user.getsiteidemail("op23@lot.example", "pw", ref sResult));
        Assert.Equal("GST23", user.getSiteGST("23", ref sResult));
        Assert.Equal("23 Quay St", user.getSiteAddress("23", ref sResult));
        Assert.Equal("Harbour Lot 23", user.getSiteName("23", ref sResult));
        // This returns the stored SiteTypename text, unlike registration, which derives ProRate or
        // FlatRate from the bit.
        Assert.Equal("Postpaid", user.getSiteType("23", ref sResult));
        Assert.Equal("Gate 23", user.getDevice("23", ref sResult));
        // An unknown site or device gives "-".
        Assert.Equal("-", user.getSiteName("999", ref sResult));
        Assert.Equal("-", user.getDevice("999", ref sResult));
    }

    [Fact]
    public void RatesOfASite()
    {
        // Rate 241 has Status 0, so only the car rate is listed.
        StandIn.Add("INSERT INTO Tbl_Rate (Rate_ID, SiteID, Vehicle_Type, Veh_type_ID, R_Amount, InitialTime, Free_Minutes, Status) VALUES (240, 24, 'Car', 1, 30, 60, 10, 1), (241, 24, 'Bus', 2, 90, 60, 0, 0)");
        StandIn.Add("INSERT INTO Tbl_Rate_Slot (Rate_ID, SubsquenceAmount, SubsquenceTime) VALUES (240, 20, 60)");
        var login = new AppUserLogin();
        Assert.True(login.getVehicleTypesRatesBySite("24", ref sResult, out var rates));
        var car = Assert.Single(rates);
        Assert.Equal((240, "Car", "1", "30"), (car.idRate, car.vehType, car.vehTypeId, car.rate));
        // These getters read rate 240 only at site 24; asking with site 25 at the end gives "-",
        // so both IDs must match.
        Assert.Equal("10", login.getFreeminute("240", "24", ref sResult));
        Assert.Equal("60", login.getInitialTime("240", "24", ref sResult));
        Assert.Equal("30", login.getInitialAmount("240", "24", ref sResult));
        // Subsequent amount and time come from the Tbl_Rate_Slot row and need only the rate ID.
        Assert.Equal("20", login.getSubsequntAmount("240", ref sResult));
        Assert.Equal("60", login.getSubsequntTime("240", ref sResult));
        Assert.Equal("-", login.getInitialAmount("240", "25", ref sResult));
    }

    [Fact]
    public void NumbersCountUpPerSite()
    {
        // Site 25's initials "hbr" come back upper-cased. Site 26 has none, and its prefix becomes
        // "HAR", the upper-cased first three letters of "Harbour Lot 26".
        Operator(25, 0, "hbr");
        Operator(26, 0, null);
        var login = new AppUserLogin();
        // Each call returns the site's current counter padded to five digits and then advances it,
        // so the receipts go 00000, then 00001.
        Assert.Equal("HBR00000", login.getReceiptNumber("25", ref sResult));
        Assert.Equal("HBR00001", login.getReceiptNumber("25", ref sResult));
        Assert.Equal("HAR00000", login.getReceiptNumber("26", ref sResult));

        // Penalty and pass numbers use their own Tbl_UniqueNumber rows, with their own prefix and
        // counter. A MaxSize of 7 makes the first penalty number PN00007 and the next PN00008.
        StandIn.Add("INSERT INTO Tbl_UniqueNumber (Name, Initial, MaxSize, SiteID) VALUES ('Penalty', 'pn', 7, 25), ('Pass', 'ps', 0, 25)");
        Assert.Equal("PN00007", login.getPenaltyNumber("25", ref sResult));
        Assert.Equal("PN00008", login.getPenaltyNumber("25", ref sResult));
        Assert.Equal("PS00000", login.getPassNumber("25", ref sResult));
        Assert.Equal("PS00001", login.getPassNumber("25", ref sResult));
        // Site 26 has no Pass row, so the lookup gives "-".
        Assert.Equal("-", login.getPassNumber("26", ref sResult));
    }

    [Fact]
    public void ParkingLookUps()
    {
        // Vehicle KA27 gets two requests: one at 10:30 today by user 5 with amount 40, and a later
        // one by user 6 with amount 0 and Status 0.
        StandIn.Add("INSERT INTO Tbl_Parking_Request (Rate_ID, Site_Id, UserId, Vehicle_No, ParkingAmount, InTime, Status) VALUES (270, 27, 5, 'KA27', 40, @p0, 1)", DateTime.Today.AddHours(10.5));
        StandIn.Add("INSERT INTO Tbl_Parking_Request (Rate_ID, Site_Id, UserId, Vehicle_No, ParkingAmount, InTime, Status) VALUES (271, 27, 6, 'KA27', 0, getdate(), 0)");
        var login = new AppUserLogin();
        // The vehicle's latest request is the one with the highest ParkingReqId, which is the
        // second insert.
        string latest = login.getPakingIDVehicle("KA27", ref sResult);
        Assert.Equal(StandIn.Get("SELECT MAX(ParkingReqId) FROM Tbl_Parking_Request").ToString(), latest);
        // getRateID returns that request's Rate_ID, 271.
        Assert.Equal("271", login.getRateID(latest, "KA27", ref sResult));
        // The amount is matched by user, vehicle and the calendar day of InTime, so the same query
        // for yesterday gives "-".
        Assert.Equal("40", login.getparkingAmount("5", "KA27", DateTime.Today.ToString("yyyy-MM-dd"), ref sResult));
        Assert.Equal("-", login.getparkingAmount("5", "KA27", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), ref sResult));
    }
}
