/*
 * Gathers numeric status codes as compile-time constants, with no lookup or mapping logic. Values
 * fall mostly in 100–132 and 200–203, plus 333 for the direction failure, which is typed short
 * rather than int. Because they are const, each value is copied into any calling assembly at
 * compile time, so changing a number means rebuilding every assembly that uses it.
 */
namespace ApiDbProcessor.Model
{
    public class ResponseCodes
    {

        public const int SUCCESS = 100;
        public const int VER_EXPIRED = 121;
        public const int VER_OK = 122;
        public const int VEH_NOT_REGISTERED = 123;
        public const int ADD_WALLET_MONEY = 124;
        public const int START_SOCKET = 125;
        public const int DO_ONLINE_PAYMENT = 126;
        public const int START_SOCKET_FOR_CHK_VEHICLE = 127;
        public const int INVALID_PASSWORD = 120;
        public const int RIDE_ALREADY_RUNNING = 128;
        public const int INVALI_DUTY_OTP = 130;
        /// <summary>
        /// 201 is shared by this constant, INVALID_PKP_FENCE and CUSTOMER_NOT_EXISTS, so a received
        /// 201 alone cannot say which one was meant, and no two of them can be case labels in the
        /// same switch.
        /// </summary>
        public const int SUBFFICIENT_BAL_MAKE_CONFIRM_BOOKING = 201;
        public const int LAUNCHING_SOON = 131;
        public const int REGISTER_VOLUNTEER = 132;

        /*DIRECTION CODE*/
        public const short DIRECTION_RESPONSE_FAILED = 333;

        public const int INVALID_PKP_FENCE = 201;
        public const int SERVICE_NOT_AVAILABLE = 202;
        public const int INVALID_OTP_ATTEMPT_LIMIT_REACHED = 129;
        public const int API_DEPRECATED = 203;




        public const int COMPANY_EMAIL_MISMATCH = 119;
        public const int FAILED = 117;
        public const int SUCCESS_WITH_DATA = 101;
        public const int SUCCESS_WITHOUT_DATA = 102;
        public const int EXCEPTION = 103;
        public const int TIMEOUT = 104;
        public const int BAD_REQUEST = 105;
        public const int INVALID_LOGIN = 106;

        public const int MEMBERSHIP_EXPIRED = 107;
        public const int DUPLICATE_REGISTRATION = 118;

        public const int IMEI_NOT_EXIST = 108;
        public const int HASH_MISMATCH = 110;
        public const int UN_AUTHORIZED_USER = 111;
        public const int INVALID_USER = 112;
        public const int CODE_NOT_DEFINED = 113;
        public const int PASS_TRANSACTION_FAILED = 114;
        public const int INVALID_PARAMETER = 115;
        public const int IMEI_BLOCKED = 116;
        public const int PASSENGER_NOT_EXIST = 109;
        public const int CUSTOMER_EXISTS = 200;
        public const int CUSTOMER_NOT_EXISTS = 201;

    }
}
