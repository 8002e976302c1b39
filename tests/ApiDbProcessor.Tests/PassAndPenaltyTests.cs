/*
 * Covers AppUserLogin's penalty and pass features: listing a site's active penalty and pass types,
 * recording penalties, issuing and renewing passes, the pass getters, and the status and expiry
 * checks. NewPass builds the PassDetails that the API sends for user and site 60, with the pass
 * starting today and the validity days given as text. Pass reads one column of the vehicle's pass
 * row back. Several cases put apostrophes into names and types to show that such values are stored
 * and matched as written.
 */
using ApiDbProcessor.Model;
using Xunit;

namespace ApiDbProcessor.Tests;

[Collection("db")]
public class PassAndPenaltyTests
{
    string sResult = "";
    readonly AppUserLogin login = new AppUserLogin();

    /// <summary>
    /// passID "0" marks a new pass; the renewals below reuse this builder but set expired and a
    /// different device.
    /// </summary>
    static PassDetails NewPass(string vehNo, string days, string deviceId = "1") => new PassDetails
    {
        idUser = "60", siteId = "60", deviceId = deviceId, vehno = vehNo, vehicleType = "Car", passAmonut = "500", passType = "Monthly",
        passvalidity = "30 Days", passValiditydays = days, siteName = "Lot 60", siteType = "Postpaid", passholderName = "Ravi",
        passholdercompanyName = "Acme", passholderdesignation = "Manager", passholdercontact = "555", passholderEmail = "ravi@acme.example",
        startdate = DateTime.Today.ToString("yyyy-MM-dd"), PassNumber = "PS-" + vehNo, passID = "0",
    };

    /// <summary>
    /// The column name is spliced into the SQL text, and only the vehicle number is a parameter.
    /// </summary>
    static object Pass(string column, string vehNo) => StandIn.Get($"SELECT {column} FROM Tbl_Pass_Request WHERE VehicleNumber = @p0", vehNo);

    [Fact]
    public void PenaltyTypesRatesAndOnePenaltyADay()
    {
        // Type 2 has Status 0, so only the active type of site 61 is listed, with its charges
        // given as text.
        StandIn.Add("INSERT INTO Tbl_Penalty (Penalty_ID, Penalty_Type, Charges, Reason, SiteID, Status) VALUES (1, 'No helmet', 100, 'Rider', 61, 1), (2, 'Wrong lane', 50, 'Lane', 61, 0)");
        Assert.True(login.getPenaltyTypesRatesBySite("61", ref sResult, out var types));
        var type = Assert.Single(types);
        Assert.Equal((1, "No helmet", "100", "Rider"), (type.idpenalty, type.penaltyType, type.charges, type.penaltyReason));
        // The rate is found by site and penalty type name.
        Assert.Equal("100", login.getPenaltyrate("61", "No helmet", ref sResult));

        var penalty = new PenaltyDetails { idUser = "61", siteId = "61", deviceId = "1", vehno = "PEN-1", penaltyType = "No helmet", penaltyrate = "100", no_of_time = "3", siteName = "Lot 61", siteType = "Postpaid", PenaltyNumber = "PN00001" };
        // The stored amount is the rate times the count, 100 × 3 = 300, saved along with the given
        // penalty number.
        Assert.True(login.savePenaltydetails(penalty, ref sResult));
        Assert.Equal((300.0, 3, "PN00001"), ((double)StandIn.Get("SELECT PenaltyAmount FROM Tbl_Peanalty_Request WHERE VehicleNumber = 'PEN-1'"),
            (int)StandIn.Get("SELECT No_of_penalty FROM Tbl_Peanalty_Request WHERE VehicleNumber = 'PEN-1'"), (string)StandIn.Get("SELECT PenaltyUniqueNumber FROM Tbl_Peanalty_Request WHERE VehicleNumber = 'PEN-1'")));
        // The same penalty for the same vehicle again on the same day is refused.
        Assert.False(login.savePenaltydetails(penalty, ref sResult));

        // A type name with an apostrophe is looked up and stored like any other, giving 500 × 1 =
        // 500.
        StandIn.Add("INSERT INTO Tbl_Penalty (Penalty_ID, Penalty_Type, Charges, Reason, SiteID, Status) VALUES (3, @p0, 500, 'Licence', 61, 1)", "No driver's licence");
        var licence = new PenaltyDetails { idUser = "61", siteId = "61", deviceId = "1", vehno = "PEN-2", penaltyType = "No driver's licence", no_of_time = "1", siteName = "Lot 61", siteType = "Postpaid", PenaltyNumber = "PN00002" };
        licence.penaltyrate = login.getPenaltyrate("61", licence.penaltyType, ref sResult);
        Assert.True(login.savePenaltydetails(licence, ref sResult));
        Assert.Equal(500.0, StandIn.Get("SELECT PenaltyAmount FROM Tbl_Peanalty_Request WHERE VehicleNumber = 'PEN-2'"));
    }

    [Fact]
    public void PassTypesOfASite()
    {
        // Pass type 2 is inactive and so is not listed.
        StandIn.Add("INSERT INTO Tbl_Pass (Pass_ID, Pass_Type, Vehicle_Type, Validity, Amount, ValidityDays, SiteID, Status) VALUES (1, 'Monthly', 'Car', '30 Days', 500, 30, 62, 1), (2, 'Yearly', 'Car', '1 Year', 5000, 365, 62, 0)");
        Assert.True(login.getPassTypesRatesBySite("62", ref sResult, out var passes));
        var pass = Assert.Single(passes);
        Assert.Equal((1, "Monthly", "Car", "30 Days", "500", "30"), (pass.idpass, pass.passType, pass.VehicleType, pass.validity, pass.passAmount, pass.ValidityDays));
        // Lower-case "monthly" and "car" still find the row, so this match ignores case.
        Assert.Equal("500", login.getPassAmountdetails("62", "monthly", "car", ref sResult));
        Assert.Equal("30 Days", login.getPassValiditydetails("62", "Monthly", "Car", ref sResult));
        Assert.Equal("30", login.getPassValidityDays("62", "Monthly", "Car", ref sResult));
        // An unknown pass type gives "-".
        Assert.Equal("-", login.getPassValidityDays("62", "Weekly", "Car", ref sResult));
    }

    [Fact]
    public void IssueAPassOncePerDayAndRenewAnExpiredOne()
    {
        // The end date is the start date plus passValiditydays, so 30 days gives today + 30, and
        // the new pass is active.
        Assert.True(login.savePassdetails(NewPass("PASS-30", "30"), ref sResult));
        Assert.Equal((DateTime.Today, DateTime.Today.AddDays(30), true), ((DateTime)Pass("StartDate", "PASS-30"), (DateTime)Pass("EndDate", "PASS-30"), (bool)Pass("Status", "PASS-30")));
        // A second pass for the same vehicle on the same day is refused.
        Assert.False(login.savePassdetails(NewPass("PASS-30", "30"), ref sResult));
        var quoted = NewPass("PASS-OB", "30");
        quoted.passholdercompanyName = "O'Reilly & Sons";
        // A company name with an apostrophe and an ampersand is stored exactly as given.
        Assert.True(login.savePassdetails(quoted, ref sResult));
        Assert.Equal("O'Reilly & Sons", Pass("CompanyName", "PASS-OB"));

        // With one validity day, the end date is today itself, so a one-day pass covers only the
        // day it is issued.
        Assert.True(login.savePassdetails(NewPass("PASS-1", "1"), ref sResult));
        Assert.Equal(DateTime.Today, Pass("EndDate", "PASS-1"));

        // A renewal marked expired is accepted for the same vehicle on the same day. It adds a
        // second row rather than changing the first.
        var renewal = NewPass("PASS-30", "30", "2");
        renewal.expired = true;
        renewal.passholderName = "Sean O'Brien";
        Assert.True(login.savePassdetails(renewal, ref sResult));
        Assert.Equal(2, StandIn.Get("SELECT COUNT(*) FROM Tbl_Pass_Request WHERE VehicleNumber = 'PASS-30'"));

        var oneDayRenewal = NewPass("PASS-1", "1", "2");
        oneDayRenewal.expired = true;
        Assert.True(login.savePassdetails(oneDayRenewal, ref sResult));
        // The one-day renewal also ends today.
        Assert.Equal(DateTime.Today, StandIn.Get("SELECT MAX(EndDate) FROM Tbl_Pass_Request WHERE VehicleNumber = 'PASS-1'"));
    }

    [Fact]
    public void PassLookUps()
    {
        login.savePassdetails(NewPass("LOOK-1", "30"), ref sResult);
        string id = Pass("ID", "LOOK-1").ToString();
        // This getter takes the site ID and the vehicle, while the others key on the vehicle
        // number and type.
        Assert.Equal("Car", login.getpassvehicleType("60", "LOOK-1", ref sResult));
        Assert.Equal("Monthly", login.getpassTypename("LOOK-1", "Car", ref sResult));
        Assert.Equal("Ravi", login.getpassHoldername("LOOK-1", "Car", ref sResult));
        Assert.Equal("Acme", login.getpassholdercompanyName("LOOK-1", "Car", ref sResult));
        Assert.Equal("30 Days", login.getpassvalidity("LOOK-1", "Car", ref sResult));
        Assert.Equal("Manager", login.getholderdesignation("LOOK-1", "Car", ref sResult));
        Assert.Equal(DateTime.Today, Convert.ToDateTime(login.getpassStartdate("LOOK-1", "Car", ref sResult)));
        Assert.Equal(DateTime.Today.AddDays(30), Convert.ToDateTime(login.getpassEnddate("LOOK-1", "Car", ref sResult)));
        Assert.Equal(id, login.getpassID("LOOK-1", "Car", ref sResult));
        Assert.Equal("500", login.getpassAmount1("LOOK-1", "Car", ref sResult));
        // getmaxPassID returns the newest pass ID for the user, site and vehicle, or "0" when
        // there is none, unlike the other getters' "-".
        Assert.Equal(id, login.getmaxPassID(ref sResult, "60", "60", "LOOK-1"));
        Assert.Equal("0", login.getmaxPassID(ref sResult, "60", "60", "LOOK-NONE"));
        Assert.Equal("-", login.getpassHoldername("LOOK-NONE", "Car", ref sResult));
    }

    [Fact]
    public void PassStatusAndExpiry()
    {
        // True for a vehicle with no pass, and false while one is active, as the next call shows.
        Assert.True(login.checkpassExistStatus("EXP-NONE", ref sResult));

        login.savePassdetails(NewPass("EXP-RUN", "30"), ref sResult);
        Assert.False(login.checkpassExistStatus("EXP-RUN", ref sResult));
        // GetPASSStatus and ViewEXPIREDPASS are both true while the pass runs. EXPIREDPASS ends
        // the pass by ID and returns "true", after which both checks turn false.
        Assert.True(login.GetPASSStatus(ref sResult, "60", "60", "EXP-RUN"));
        Assert.True(login.ViewEXPIREDPASS(ref sResult, "60", "60", "EXP-RUN"));
        Assert.Equal("true", login.EXPIREDPASS(ref sResult, "60", Pass("ID", "EXP-RUN").ToString(), "EXP-RUN"));
        Assert.False(login.ViewEXPIREDPASS(ref sResult, "60", "60", "EXP-RUN"));
        Assert.False(login.GetPASSStatus(ref sResult, "60", "60", "EXP-RUN"));

        login.savePassdetails(NewPass("EXP-END", "1"), ref sResult);
        // After a one-day pass is saved and this check runs, the check is true and the pass row is
        // inactive with PassExpiredDate set.
        Assert.True(login.checkpassExistStatus("EXP-END", ref sResult));
        Assert.False((bool)Pass("Status", "EXP-END"));
        Assert.NotNull(Pass("PassExpiredDate", "EXP-END") as DateTime?);
        Assert.False(login.GetPASSStatus(ref sResult, "60", "60", "EXP-END"));
        // GetPASSStatus is true for a vehicle with no pass at all, so only a pass that has been
        // ended makes it false.
        Assert.True(login.GetPASSStatus(ref sResult, "60", "60", "EXP-NONE"));
    }
}
