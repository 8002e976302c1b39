// A caller's part, as an API plays it, against a freshly started SQL Server stand-in:
//   dotnet run --project stubs/SqlServer -- src/Schema.sql    then, in another shell:
//   dotnet run --project example
using System.Data.SqlClient;
using System.Text.Json;
using ApiDbProcessor;
using ApiDbProcessor.Model;

var json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
string sResult = "";

// Each answer goes out in the model's envelope, as the API would send it.
void Send(string message, bool ok, object data, string token = null) =>
    Console.WriteLine(JsonSerializer.Serialize(new APIMainData
    {
        ServerTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        Message = message,
        ShResult = ok ? (data == null ? ResponseCodes.SUCCESS_WITHOUT_DATA : ResponseCodes.SUCCESS_WITH_DATA) : ResponseCodes.FAILED,
        Data = data,
        Token = token,
    }, json));

// One site, device, operator and car rate, added on the library's shared connection.
var data = new SqlServerDataAccess();
data.OpenConnection(ref sResult);
void Add(string sql, params object[] values)
{
    using var command = new SqlCommand(sql, data.connection);
    for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
    command.ExecuteNonQuery();
}
Add("INSERT INTO Tbl_Site (Site_ID, Site_Name, Address, SiteType, SiteTypename, Receipt_Initials, GSTNumber) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
    1, "Harbour Lot", "1 Quay Street", false, "Postpaid", "HBR", "GST0001");
Add("INSERT INTO TBL_DEVICE (DeviceID, DeviceName, DeviceNumber, IMEINumber) VALUES (@p0, @p1, @p2, @p3)", 1, "Gate 1", "D-1", "358240051111110");
Add("INSERT INTO Tbl_Mapping_Dev_Site_Emp (DeviceID, Site_ID) VALUES (@p0, @p1)", 1, 1);
Add("INSERT INTO Tbl_HR (User_ID, UserLoginID, Password, User_Name, Mobil_No, Status) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
    1, "asha@harbour.example", "secret", "Asha", "5550100", true);
// Cars: 10 free minutes, 30 for the first hour, then 20 for each hour begun.
Add("INSERT INTO Tbl_Rate (Rate_ID, SiteID, Vehicle_Type, Veh_type_ID, R_Amount, InitialTime, Free_Minutes, Status) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
    1, 1, "Car", 1, 30.0, 60, 10, true);
Add("INSERT INTO Tbl_Rate_Slot (Rate_ID, SubsquenceAmount, SubsquenceTime) VALUES (@p0, @p1, @p2)", 1, 20, 60.0);

var user = new AppUserLogin { emailID = "asha@harbour.example", password = "secret", imei = "358240051111110" };
bool ok = user.checkAppUserIsValidLoginCredentials(ref sResult);
user.token = user.generateTokenForTheCustomer();
ok = ok && user.checkSiteAndDeviceRegistrationDetailsForTheUser();
Send("Login", ok, new { user.userName, user.siteName, user.siteId, user.deviceId, user.siteTypeName }, user.token);

ok = user.getVehicleTypesRatesBySite(user.siteId, ref sResult, out var rates);
Send("Vehicle rates", ok, new VehicleTypesRes { list = rates });

string receipt = user.getReceiptNumber(user.siteId, ref sResult);
Send("Receipt number", receipt != "-", receipt);

var car = new InRequestDetails
{
    idRate = rates[0].idRate, vehTypeId = rates[0].vehTypeId, vehType = rates[0].vehType, idUser = user.idCustomer, siteId = user.siteId,
    deviceId = user.deviceId, isPrepaid = "0", vehNo = "KA01AB1234", receiptNumber = receipt, startdate = "-", Enddate = "-",
    inTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
};
ok = user.saveParkingInRequest(car, ref sResult);
Send("Vehicle in", ok, new { car.vehNo, car.vehType, car.receiptNumber });

// The car stays two hours: its entry is moved back, so that the exit has a fee to compute.
Add("UPDATE Tbl_Parking_Request SET InTime = @p0 WHERE Receipt_No = @p1", DateTime.Now.AddHours(-2), receipt);

var list = new List<RequestDetails>();
ok = user.getVehicleRequests(ref list, "1", DateTime.Today.ToString("yyyy-MM-dd"), ref sResult, user.siteId);
Send("Vehicles of the day", ok, new RequestDetailsMain { list = list });

ok = user.saveVehicleOutDetails(car, ref sResult);
Send("Vehicle out", ok, new { car.vehNo, car.inTime, car.outTime, fee = car.rate });

Send("Logout", user.logoutUser(ref sResult), null);
data.CloseConnection(ref sResult);
