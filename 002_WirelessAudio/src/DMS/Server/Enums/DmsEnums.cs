/*
 * Extension methods that give the numeric value and the name of five server enums. The enums
 * themselves are declared elsewhere in this namespace.
 */
namespace WirelessAudio.DMS.Server.Enums
{
    public static class RegisterContentsTypeEx
    {
        public static int Value(this RegisterContentsType target)
        {
            // The cast gives the member's underlying numeric value.
            return (int)target;
        }

        public static string Text(this RegisterContentsType target)
        {
            // Enum.ToString returns the member name, or the number itself when the value matches
            // no declared member.
            return target.ToString();
        }
    }

    public static class ServerStartEx
    {
        public static int Value(this ServerStart target)
        {
            // The same pattern is repeated for each enum, so callers can write Value() and Text()
            // on any of them.
            return (int)target;
        }

        public static string Text(this ServerStart target)
        {
            return target.ToString();
        }
    }

    public static class ServerStartResultEx
    {
        public static int Value(this ServerStartResult target)
        {
            return (int)target;
        }

        public static string Text(this ServerStartResult target)
        {
            return target.ToString();
        }
    }

    public static class ServerStopResultEx
    {
        public static int Value(this ServerStopResult target)
        {
            return (int)target;
        }

        public static string Text(this ServerStopResult target)
        { 
            return target.ToString();
        }
    }

    public static class AddDeviceIconResultEx
    {
        public static int Value(this AddDeviceIconResult target)
        {
            return (int)target;
        }

        public static string Text(this AddDeviceIconResult target)
        {
            return target.ToString();
        }
    }
}
