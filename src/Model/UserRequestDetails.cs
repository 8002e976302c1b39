/*
 * Holds per-user parking records and two sale summaries as plain data. UserRequestDetails repeats
 * the vehicle, pass and penalty properties of RequestDetails and adds passID. UserSaleDetails1 and
 * SiteSaleDetails1 share one shape, a parking type with a count and a float amount, and differ
 * only in their wrapper and list field name. Every list is a public field left null until
 * assigned.
 */
using System.Collections.Generic;

namespace ApiDbProcessor.Model
{
    public class UserDetaisDetailsMain
    {
        public List<UserRequestDetails> Userlist;
    }
    public class UserRequestDetails
    {
        public string vehno { get; set; }
        public string intime { get; set; }
         public string outtime { get; set; }
        public string operatorname { get; set; }
        public string status { get; set; }
        public float amount { get; set; }
        public string vehtype { get; set; }
        public string receipt { get; set; }
        public string sitename { get; set; }
        public string sitetypename { get; set; }
        public string username { get; set; }
        public string passuniquenumber { get; set; }
        public string passholdername { get; set; }
        public float passamount { get; set; }
        public string passstartdate { get; set; }
        public string passexpirydate { get; set; }
        public string passvalidity { get; set; }
        public string passDesignation { get; set; }
        public string passtype { get; set; }

        /// <summary>
        /// passID, a string, is the one property this record has beyond the properties of
        /// RequestDetails.
        /// </summary>
        public string passID { get; set; }

        public int No_of_penalty { get; set; }
        public float penaltyamount { get; set; }

        public string penaltytype { get; set; }
        public string penaltytime { get; set; }

        public string PenaltyUniqueNumber { get; set; }

    }
    public class UserSaleDetails
    {
        public List<UserSaleDetails1> UserSalelist;
    }
    public class UserSaleDetails1
    {
        public string ParkingType { get; set; }
        /// <summary>
        /// NoofCount is int and Amount is float, so any total built from these rows carries float
        /// rounding.
        /// </summary>
        public int NoofCount { get; set; }
        public float Amount { get; set; }
    }

    public class SiteSaleDetails
    {
        public List<SiteSaleDetails1> SaleCountlist;
    }
    public class SiteSaleDetails1
    {
        public string ParkingType { get; set; }
        public int NoofCount { get; set; }
        public float Amount { get; set; }
    }
}
