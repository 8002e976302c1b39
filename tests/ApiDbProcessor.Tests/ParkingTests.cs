/*
 * Drives AppUserLogin's parking flow from end to end: vehicle in, vehicle out by number or by
 * scanned receipt, fee calculation, the per-day lists, and sales totals. Site seeds a site, an
 * operator, a car rate, its slot and a vehicle type, all numbered with the same id, and Vehicle
 * builds the InRequestDetails the API would send for that site. Pass stores a pass row, ParkedFor
 * backdates InTime so exit fees can be tested without waiting, and Row reads one column back. Each
 * exit test first calls saveParkingInRequest, because the exit updates the open entry that the
 * in-request created.
 */
using ApiDbProcessor.Model;
using Xunit;

namespace ApiDbProcessor.Tests;

[Collection("db")]
public class ParkingTests
{
    /// <summary>
    /// Shared message target; the tests only pass it along and never assert on it.
    /// </summary>
    string sResult = "";
    /// <summary>
    /// One AppUserLogin serves every call within a test, and xUnit builds a fresh instance of this
    /// class for each test.
    /// </summary>
    readonly AppUserLogin login = new AppUserLogin();

    /// <summary>A site with its operator (both numbered id) and one car rate: 10 free minutes, 30 for the first 60, then 20 an hour.</summary>
    static InRequestDetails Site(int id, string vehNo, string isPrepaid = "0")
    {
        StandIn.Add("INSERT INTO Tbl_Site (Site_ID, Site_Name, SiteTypename) VALUES (@p0, @p1, 'Postpaid')", id, "Lot " + id);
        StandIn.Add("INSERT INTO Tbl_HR (User_ID, UserLoginID, User_Name, Status) VALUES (@p0, @p1, @p2, 1)", id, "op" + id, "Operator " + id);
        // The rate ID, site and vehicle type ID all equal id, which Vehicle relies on when it sets
        // idRate and vehTypeId to the site number.
        StandIn.Add("INSERT INTO Tbl_Rate (Rate_ID, SiteID, Vehicle_Type, Veh_type_ID, R_Amount, InitialTime, Free_Minutes, Status) VALUES (@p0, @p0, 'Car', @p0, 30, 60, 10, 1)", id);
        StandIn.Add("INSERT INTO Tbl_Rate_Slot (Rate_ID, SubsquenceAmount, SubsquenceTime) VALUES (@p0, 20, 60)", id);
        StandIn.Add("INSERT INTO Tbl_VehicleTypes (ID, Vehicles_Type) VALUES (@p0, 'Car')", id);
        // Returns a postpaid request unless isPrepaid is "1".
        return Vehicle(id, vehNo, isPrepaid);
    }

    /// <summary>What the API hands in for a vehicle at that site, with no pass.</summary>
    static InRequestDetails Vehicle(int site, string vehNo, string isPrepaid = "0") => new InRequestDetails
    {
        idRate = site, idUser = site.ToString(), siteId = site.ToString(), deviceId = "1", vehTypeId = site.ToString(), vehType = "Car",
        isPrepaid = isPrepaid, vehNo = vehNo, receiptNumber = "R-" + vehNo, InitialAmount = "30", InitialTime = "60", freeMinutes = "10",
        startdate = "-", Enddate = "-", inTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
    };

    /// <summary>A running or past pass of the vehicle, as savePassdetails stores it; returns its ID.</summary>
    static string Pass(int site, string vehNo, int startDays, int endDays)
    {
        // Seeds an active pass for the vehicle at the site, running from startDays to endDays
        // relative to today. Callers also copy these dates onto the request in yyyy/MM/dd form.
        StandIn.Add("INSERT INTO Tbl_Pass_Request (VehicleNumber, VehicleType, PassType, PassAmount, Validity, StartDate, EndDate, PassHolderName, Designation, PassUniqueNumber, UserID, SiteID, CreateDateTime, Status) " +
            "VALUES (@p0, 'Car', 'Monthly', 500, '30 Days', @p1, @p2, 'Ravi', 'Manager', 'PS-1', @p3, @p3, getdate(), 1)", vehNo, DateTime.Today.AddDays(startDays), DateTime.Today.AddDays(endDays), site);
        // The highest ID is this pass's own, because tests in the collection never run at the same
        // time.
        return StandIn.Get("SELECT MAX(ID) FROM Tbl_Pass_Request").ToString();
    }

    /// <summary>
    /// Moves InTime back by the given span for every request of the vehicle, so the exit sees that
    /// much parked time.
    /// </summary>
    static void ParkedFor(string vehNo, TimeSpan time) => StandIn.Add("UPDATE Tbl_Parking_Request SET InTime = @p0 WHERE Vehicle_No = @p1", DateTime.Now - time, vehNo);

    /// <summary>
    /// The column name is spliced into the SQL text, and only the vehicle number is a parameter.
    /// </summary>
    static object Row(string column, string vehNo) => StandIn.Get($"SELECT {column} FROM Tbl_Parking_Request WHERE Vehicle_No = @p0", vehNo);

    [Fact]
    public void VehicleInStoresAnOpenEntry()
    {
        // A postpaid entry stores amount 0, Status false (still parked), the receipt number and
        // PassID 0.
        Assert.True(login.saveParkingInRequest(Site(40, "IN-POST"), ref sResult));
        Assert.Equal((0.0, false, "R-IN-POST", 0), ((double)Row("ParkingAmount", "IN-POST"), (bool)Row("Status", "IN-POST"), (string)Row("Receipt_No", "IN-POST"), (int)Row("PassID", "IN-POST")));

        // A prepaid entry records the initial amount of 30 on the way in.
        Assert.True(login.saveParkingInRequest(Vehicle(40, "IN-PRE", "1"), ref sResult));
        Assert.Equal(30.0, Row("ParkingAmount", "IN-PRE"));
    }

    [Fact]
    public void VehicleInOnAPass()
    {
        var running = Site(41, "IN-PASS");
        string passId = Pass(41, "IN-PASS", -2, 20);
        (running.startdate, running.Enddate) = (DateTime.Today.AddDays(-2).ToString("yyyy/MM/dd"), DateTime.Today.AddDays(20).ToString("yyyy/MM/dd"));
        // Although passID is not set on the request, the entry finds the vehicle's running pass.
        // It stores that pass's ID with isValidPass true and amount 0.
        Assert.True(login.saveParkingInRequest(running, ref sResult));
        Assert.Equal((0.0, passId, true), ((double)Row("ParkingAmount", "IN-PASS"), Row("PassID", "IN-PASS").ToString(), (bool)Row("isValidPass", "IN-PASS")));

        var expired = Vehicle(41, "IN-OLD", "1");
        expired.passID = Pass(41, "IN-OLD", -30, -1);
        (expired.startdate, expired.Enddate) = (DateTime.Today.AddDays(-30).ToString("yyyy/MM/dd"), DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd"));
        // A pass whose end date has passed is expired as the vehicle comes in. The request's
        // passexpired becomes "true", the pass row's Status turns false, and the entry is charged
        // like any other prepaid one, with PassID 0.
        Assert.True(login.saveParkingInRequest(expired, ref sResult));
        Assert.Equal("true", expired.passexpired);
        Assert.False((bool)StandIn.Get("SELECT Status FROM Tbl_Pass_Request WHERE ID = @p0", int.Parse(expired.passID)));
        Assert.Equal((30.0, 0, false), ((double)Row("ParkingAmount", "IN-OLD"), (int)Row("PassID", "IN-OLD"), (bool)Row("isValidPass", "IN-OLD")));

        var early = Vehicle(41, "IN-SOON", "1");
        early.passID = Pass(41, "IN-SOON", 3, 30);
        (early.startdate, early.Enddate) = (DateTime.Today.AddDays(3).ToString("yyyy/MM/dd"), DateTime.Today.AddDays(30).ToString("yyyy/MM/dd"));
        // A pass that has not yet started is ignored for billing, but it stays active.
        Assert.True(login.saveParkingInRequest(early, ref sResult));
        Assert.Equal((30.0, 0), ((double)Row("ParkingAmount", "IN-SOON"), (int)Row("PassID", "IN-SOON")));
        Assert.True((bool)StandIn.Get("SELECT Status FROM Tbl_Pass_Request WHERE ID = @p0", int.Parse(early.passID)));
    }

    /// <summary>
    /// The fee is 0 within the 10 free minutes, 30 up to the initial 60, and otherwise 30 plus 20
    /// for each started hour beyond. For example, 180 minutes gives 30 + 2 × 20 = 70, and 1560
    /// minutes gives 30 + 25 × 20 = 530.
    /// </summary>
    [Theory]
    [InlineData(50, "OUT-FREE", 5, 0)]       // within the free minutes
    [InlineData(51, "OUT-INIT", 40, 30)]     // within the initial time: the initial amount
    [InlineData(52, "OUT-SLOTS", 180, 70)]   // 110 minutes past it: two started slots of 20
    [InlineData(53, "OUT-DAY", 1560, 530)]   // over a day: 25 started slots
    public void VehicleOutChargesByTheRates(int site, string vehNo, int minutes, double fee)
    {
        var car = Site(site, vehNo);
        login.saveParkingInRequest(car, ref sResult);
        ParkedFor(vehNo, TimeSpan.FromMinutes(minutes));
        // The exit closes the open entry, setting the amount, Status true, the exiting user and
        // OutTime.
        Assert.True(login.saveVehicleOutDetails(car, ref sResult));
        Assert.Equal((fee, true, site), ((double)Row("ParkingAmount", vehNo), (bool)Row("Status", vehNo), (int)Row("OutUserID", vehNo)));
        Assert.NotNull(Row("OutTime", vehNo) as DateTime?);

        // A second exit for the same vehicle fails, because no open entry remains.
        Assert.False(login.saveVehicleOutDetails(Vehicle(site, vehNo), ref sResult));
    }

    [Fact]
    public void PrepaidAndPassExits()
    {
        var prepaid = Site(43, "OUT-PRE", "1");
        login.saveParkingInRequest(prepaid, ref sResult);
        ParkedFor("OUT-PRE", TimeSpan.FromMinutes(180));
        // A prepaid exit keeps the 30 paid on entry, even after 180 minutes.
        Assert.True(login.saveVehicleOutDetails(prepaid, ref sResult));
        Assert.Equal(30.0, Row("ParkingAmount", "OUT-PRE"));

        var holder = Vehicle(43, "OUT-PASS");
        string passId = Pass(43, "OUT-PASS", -2, 20);
        (holder.startdate, holder.Enddate) = (DateTime.Today.AddDays(-2).ToString("yyyy/MM/dd"), DateTime.Today.AddDays(20).ToString("yyyy/MM/dd"));
        login.saveParkingInRequest(holder, ref sResult);
        ParkedFor("OUT-PASS", TimeSpan.FromMinutes(180));
        // An exit under a running pass costs nothing and keeps the pass ID on the row.
        Assert.True(login.saveVehicleOutDetails(holder, ref sResult));
        Assert.Equal((0.0, passId, true), ((double)Row("ParkingAmount", "OUT-PASS"), Row("PassID", "OUT-PASS").ToString(), (bool)Row("Status", "OUT-PASS")));
    }

    [Fact]
    public void VehicleOutByQrReceipt()
    {
        var car = Site(44, "OUT-QR");
        login.saveParkingInRequest(car, ref sResult);
        ParkedFor("OUT-QR", TimeSpan.FromMinutes(180));

        var scanned = Vehicle(44, null);
        // The receipt number leads to the parking request ID, and that ID leads to the vehicle, so
        // a QR exit needs no vehicle number on the request.
        scanned.idParkingRequest = login.getPakingIDReceipt("R-OUT-QR", ref sResult);
        Assert.Equal("OUT-QR", login.getPakingIDVehicleNum(scanned.idParkingRequest, ref sResult));
        Assert.True(login.saveVehicleOutQRDetails(scanned, ref sResult));
        // Postpaid at 180 minutes comes to 70, the same as the exit by number.
        Assert.Equal((70.0, true), ((double)Row("ParkingAmount", "OUT-QR"), (bool)Row("Status", "OUT-QR")));

        // Prepaid, over a day, with no subsequent time ("-", as getSubsequntTime gives for a rate with no slot): the initial amount.
        login.saveParkingInRequest(Vehicle(44, "OUT-QR-PRE", "1"), ref sResult);
        ParkedFor("OUT-QR-PRE", TimeSpan.FromHours(26));
        var prepaid = Vehicle(44, null, "1");
        prepaid.SubsequentTime = "-";
        prepaid.idParkingRequest = login.getPakingIDReceipt("R-OUT-QR-PRE", ref sResult);
        Assert.True(login.saveVehicleOutQRDetails(prepaid, ref sResult));
        // The prepaid QR exit keeps the initial 30 after 26 hours.
        Assert.Equal((30.0, true), ((double)Row("ParkingAmount", "OUT-QR-PRE"), (bool)Row("Status", "OUT-QR-PRE")));
    }

    [Fact]
    public void VehicleListByDayAndByNumber()
    {
        var plain = Site(45, "LIST-1");
        login.saveParkingInRequest(plain, ref sResult);
        var holder = Vehicle(45, "LIST-2");
        Pass(45, "LIST-2", -2, 20);
        (holder.startdate, holder.Enddate) = (DateTime.Today.AddDays(-2).ToString("yyyy/MM/dd"), DateTime.Today.AddDays(20).ToString("yyyy/MM/dd"));
        login.saveParkingInRequest(holder, ref sResult);
        StandIn.Add("INSERT INTO Tbl_Peanalty_Request (VehicleNumber, PenaltyType, No_of_penalty, PenaltyAmount, SiteID, UserID, InTime, PenaltyUniqueNumber) VALUES ('LIST-2', 'No helmet', 2, 200, 45, 45, getdate(), 'PN-1')");

        var list = new List<RequestDetails>();
        // Mode "1" lists the site's entries for the given date. Each call leaves only its own rows
        // in the list, so the list can be reused.
        Assert.True(login.getVehicleRequests(ref list, "1", DateTime.Today.ToString("yyyy-MM-dd"), ref sResult, "45"));
        Assert.Equal(new[] { "LIST-1", "LIST-2" }, list.Select(r => r.vehno).OrderBy(v => v));

        // Mode "2" matches part of the vehicle number: "ST-1" finds only LIST-1, and the
        // lower-case "list-2" below still finds LIST-2.
        Assert.True(login.getVehicleRequests(ref list, "2", "ST-1", ref sResult, "45"));
        var row = Assert.Single(list);
        // Missing fields come back as "-" for text and 0 for numbers, and status "0" marks a
        // vehicle that is still parked.
        Assert.Equal(("Car", "R-LIST-1", 0f, "-", "0", "Lot 45", "Postpaid", "Operator 45"), (row.vehtype, row.receipt, row.amount, row.outtime, row.status, row.sitename, row.sitetypename, row.operatorname));
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", row.intime);
        Assert.Equal(("-", "-", 0f, "-", 0, 0f, "-"), (row.passuniquenumber, row.passholdername, row.passamount, row.passstartdate, row.No_of_penalty, row.penaltyamount, row.penaltytype));

        login.getVehicleRequests(ref list, "2", "list-2", ref sResult, "45");
        row = Assert.Single(list);
        // A vehicle with both a running pass and a penalty carries the details of both in one row.
        // The pass expiry is formatted with a midnight time.
        Assert.Equal(("PS-1", "Ravi", 500f, "Monthly", "30 Days", "Manager", DateTime.Today.AddDays(20).ToString("yyyy-MM-dd 00:00:00")),
            (row.passuniquenumber, row.passholdername, row.passamount, row.passtype, row.passvalidity, row.passDesignation, row.passexpirydate));
        Assert.Equal((2, 200f, "No helmet", "PN-1"), (row.No_of_penalty, row.penaltyamount, row.penaltytype, row.PenaltyUniqueNumber));
    }

    [Fact]
    public void ReprintAndOperatorListsHoldTodaysRows()
    {
        login.saveParkingInRequest(Site(46, "RE-46-A"), ref sResult);
        login.saveParkingInRequest(Vehicle(46, "RE-46-B"), ref sResult);
        ParkedFor("RE-46-B", TimeSpan.FromDays(2));
        login.saveParkingInRequest(Site(146, "RE-146"), ref sResult); // user 146, whose id holds 46

        var reprint = new List<ReprintRequestDetails>();
        // The reprint list matches part of the vehicle number regardless of case, and keeps only
        // entries that began today. RE-46-B was backdated two days, so it drops out.
        Assert.True(login.getReprintVehicleRequests(ref reprint, "re-46", ref sResult));
        Assert.Equal("RE-46-A", Assert.Single(reprint).vehno);

        var mine = new List<UserRequestDetails>();
        // User 146's entry is left out, even though its ID contains 46, so the user ID is matched
        // whole; the backdated entry is excluded here too.
        Assert.True(login.getDetailsRequestsByUserID(ref mine, "46", ref sResult));
        Assert.Equal("RE-46-A", Assert.Single(mine).vehno);
    }

    [Fact]
    public void DaySalesByUserAndBySite()
    {
        login.saveParkingInRequest(Site(47, "SALE-1", "1"), ref sResult);
        login.saveParkingInRequest(Vehicle(47, "SALE-2", "1"), ref sResult);
        Pass(47, "SALE-3", 0, 30);
        StandIn.Add("INSERT INTO Tbl_Peanalty_Request (VehicleNumber, PenaltyType, No_of_penalty, PenaltyAmount, SiteID, UserID, InTime) VALUES ('SALE-1', 'No helmet', 1, 100, 47, 47, getdate())");

        var byUser = new List<UserSaleDetails1>();
        // Totals are grouped by type. Two prepaid car entries at 30 give (Car, 2, 60), and the
        // pass sold today (500) and the penalty (100) each count once.
        Assert.True(login.getDetailsCountRequestsByUserID(ref byUser, "47", ref sResult));
        var expected = new[] { ("Car", 2, 60f), ("Monthly", 1, 500f), ("No helmet", 1, 100f) };
        Assert.Equal(expected, byUser.Select(s => (s.ParkingType, s.NoofCount, s.Amount)).OrderBy(s => s.ParkingType));

        var bySite = new List<SiteSaleDetails1>();
        // The site totals equal the user totals here because one operator made every sale at the
        // site.
        Assert.True(login.getDetailsCountRequestsBySiteID(ref bySite, "47", ref sResult));
        Assert.Equal(expected, bySite.Select(s => (s.ParkingType, s.NoofCount, s.Amount)).OrderBy(s => s.ParkingType));
    }
}
