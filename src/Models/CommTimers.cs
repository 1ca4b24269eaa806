namespace Dchecker.Models
{
    /// <summary>
    /// Timeouts (ms) and retry counts of the unit link. A "[3G]" port gets the long set.
    /// </summary>
    public static class CommTimers
    {
        public static int TcpConnectTimeout;
        public static int BtscRespTimeout;
        public static int TryDetectTimeout;
        public static int AirconSamplingInterval = 5000;
        public static int AirconRespTimeout;
        public static int AirconCommRetry;

        static CommTimers()
        {
            SetShortTimers();
        }

        public static void SetShortTimers()
        {
            setTimers(3000, 1000, 30000, 500, 3);
        }

        public static void SetLongTimers()
        {
            setTimers(12000, 3000, 90000, 2000, 5);
        }

        private static void setTimers(int connect, int btsc, int detect, int response, int retry)
        {
            TcpConnectTimeout = connect;
            BtscRespTimeout = btsc;
            TryDetectTimeout = detect;
            AirconRespTimeout = response;
            AirconCommRetry = retry;
        }
    }
}
