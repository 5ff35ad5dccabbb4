/*
 * Asks the Windows wininet library whether an internet connection is reported, and returns that
 * answer as true or false.
 */
namespace RenviRo.Tools
{
    public class NetConnectionsHelper
    {
        [System.Runtime.InteropServices.DllImport("wininet")]
        private extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        public static bool IsConnectedInternet()
        {
            int result = 0;
            // The connection flags written to result are ignored; only the call's return value
            // decides.
            if (InternetGetConnectedState(out result, 0))
            {
                return true;

            }
            return false;
        }
    }
}
