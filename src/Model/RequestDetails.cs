/*
 * Carries request records as plain data. The properties match ReprintRequestDetails one for one,
 * and the list is a public field named list that stays null until assigned.
 */
using System.Collections.Generic;

namespace ApiDbProcessor.Model
{
    public class RequestDetailsMain
    {
        public List<RequestDetails> list;
    }
    public class RequestDetails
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
        /// No_of_penalty is the only int here. penaltyamount, amount and passamount are float, and
        /// every time, date and status value is a string left for the caller to parse.
        /// </summary>
        public int No_of_penalty { get; set; }
        public float penaltyamount { get; set; }

        public string penaltytype { get; set; }
        public string penaltytime { get; set; }

        public string PenaltyUniqueNumber { get; set; }

    }
}
