/*
 * Carries reprint records as plain data with no behaviour. The wrapper's public Reprintlist field
 * starts null until something assigns it. Each record holds a vehicle's entry and exit, pass and
 * penalty details as settable properties.
 */
using System.Collections.Generic;

namespace ApiDbProcessor.Model
{
    public class ReprintDetailsMain
    {
        public List<ReprintRequestDetails> Reprintlist;
    }
    public class ReprintRequestDetails
    {
        public string vehno { get; set; }
        public string intime { get; set; }
         public string outtime { get; set; }
        public string operatorname { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Money is float and times and dates are strings, so callers must parse before doing
        /// arithmetic or date comparison; float also stores most decimal fractions inexactly.
        /// </summary>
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
        public int No_of_penalty { get; set; }
        public float penaltyamount { get; set; }

        public string penaltytype { get; set; }
        public string penaltytime { get; set; }

        public string PenaltyUniqueNumber { get; set; }

    }
}
