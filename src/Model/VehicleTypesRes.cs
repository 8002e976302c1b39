/*
 * Defines the data shapes for vehicle rates, entry requests, penalties and passes, plus list
 * wrappers for rate, penalty and pass types. No type has methods or validation. Almost every
 * value, including ids, amounts, flags and dates, is a string, so parsing and checks fall to the
 * code that fills or reads these objects. Each wrapper exposes its list as a public field that is
 * null until assigned.
 */
using System.Collections.Generic;

namespace ApiDbProcessor.Model
{
    public class VehicleTypesRes
    {
        public List<VehicleTypesModel> list;
    }
    public class VehicleTypesModel
    {
        /// <summary>
        /// idRate is the only numeric member here; vehTypeId and rate are strings, so matching a
        /// rate to a vehicle type compares text.
        /// </summary>
        public int idRate { get; set; }
        public string vehType { get; set; }
        public string vehTypeId { get; set; }
        public string rate { get; set; }
    }

    /// <summary>
    /// Gathers the entry request, site and device, tariff and any pass into one object, all as
    /// strings except the int idRate.
    /// </summary>
    public class InRequestDetails
    {
        public int idRate { get; set; }
        public string idUser { get; set; }
        public string isPrepaid { get; set; }
        public string siteId { get; set; }
        public string deviceId { get; set; }
        public string vehTypeId { get; set; }
        /// <summary>
        /// isPrint, isPrepaid and the pass flags below are strings rather than bool, so the values
        /// they accept are set by the code that reads them.
        /// </summary>
        public string isPrint { get; set; }
        public string totalAmount { get; set; }
        public string idParkingRequest { get; set; }

        public string receiptNumber { get; set; }
        public string siteaddress { get; set; }
        public string siteGst { get; set; }
        public string device { get; set; }
        public string siteName { get; set; }
        public string siteType { get; set; }
        /// <summary>
        /// freeMinutes, InitialTime, InitialAmount, SubsequentTime and SubsequentRate are kept as
        /// text and must be parsed before any arithmetic.
        /// </summary>
        public string freeMinutes { get; set; }
        public string InitialTime { get; set; }
        public string InitialAmount { get; set; }
        public string SubsequentTime { get; set; }
        public string SubsequentRate { get; set; }
        public string vehNo { get; set; }
        public string vehType { get; set; }
        public string inTime { get; set; }
        public string outTime { get; set; }
        public string rate { get; set; }

        public string isPassID { get; set; }
        public string isValidPass { get; set; }
        public string passvalidity { get; set; }
        public string passID { get; set; }
        public string passexpired { get; set; }
        public string passType { get; set; }
        public string passholderName { get; set; }
        public string passholdercompanyName { get; set; }
        public string passholderdesignation { get; set; }
        public string passAmount { get; set; }
        public string startdate { get; set; }
        public string Enddate { get; set; }
    }

    public class PenaltyDetails
    {
        public string idUser { get; set; }
        public string siteId { get; set; }
        public string deviceId { get; set; }
        public string vehno { get; set; }
        public string penaltyrate { get; set; }
       
        public string penaltyType { get; set; }
        public string isPrint { get; set; }
        public string no_of_time { get; set; }
        public string amount { get; set; }
        public string siteaddress { get; set; }
        public string siteGst { get; set; }
        public string device { get; set; }
        public string siteName { get; set; }
        public string PenaltyNumber { get; set; }
        public string siteType { get; set; }

    }

    /// <summary>
    /// Unlike the other records here, this one has two bool members, passstatus and expired, beside
    /// string ones such as passexpired1; both bools read false when never set.
    /// </summary>
    public class PassDetails
    {
        public string idUser { get; set; }
        public string siteId { get; set; }
        public string deviceId { get; set; }
        public string vehno { get; set; }
        public string vehicleType { get; set; }
        /// <summary>
        /// Under a name-based serializer such as JSON, renaming passAmonut would change the key it
        /// reads and writes.
        /// </summary>
        public string passAmonut { get; set; }
        public string passType { get; set; }
        public string passvalidity { get; set; }
        public string passValiditydays { get; set; }
        public string siteaddress { get; set; }
        public string siteGst { get; set; }
        public string device { get; set; }
        public string siteName { get; set; }
        public string siteType { get; set; }
        public string isPrint { get; set; }
        public string passholderName { get; set; }
        public string passholdercompanyName { get; set; }
        public string passholderdesignation { get; set; }
        public string passholdercontact { get; set; }
        public string passholderEmail { get; set; }
        public string passexpired1 { get; set; }
        public string startdate { get; set; }
        public string Enddate { get; set; }
        public bool passstatus { get; set; }
        /// <summary>
        /// oldstartdate and oldEnddate sit beside startdate and Enddate as separate strings, so one
        /// object can hold two date pairs at once.
        /// </summary>
        public string oldstartdate { get; set; }
        public string oldEnddate { get; set; }
        public string PassNumber { get; set; }
        public bool expired { get; set; }
        public string passID { get; set; }

    }

    public class PenaltyTypesRes
    {
        public List<PenaltyTypesModel> penaltylist;
    }

    public class PenaltyTypesModel
    {
        
        public int idpenalty { get; set; }
        public string penaltyType { get; set; }

        public string penaltyReason { get; set; }
        /// <summary>
        /// charges is a string, as are passAmount and ValidityDays below, while idpenalty and
        /// idpass are int.
        /// </summary>
        public string charges { get; set; }
    }

    public class passTypesRes
    {
        public List<passTypesModel> passlist;
    }

    public class passTypesModel
    {

        public int idpass { get; set; }
        public string passType { get; set; }

        public string validity { get; set; }
        public string passAmount { get; set; }

        public string VehicleType { get; set; }
        public string ValidityDays { get; set; }
      
    }
}
