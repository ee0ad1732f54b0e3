/*
 * Enumerations for the leap indicator, stratum and mode fields; members take implicit values
 * counting up from 0 in declaration order.
 */
namespace DorroFen.Drivers
{
    public enum _LeapIndicator
    {
        NoWarning, //0
        LastMinute61,
        LastMinute59,
        Alarm
    };

    public enum _Stratum
    {
        Unspecified, //0
        PrimaryReference,
        SecondaryReference,
        Reserved
    };

    public enum _Mode
    {
        SymmetricActive, //0
        SymmetricPassive,
        Client,
        Server,
        Broadcast,
        Unknown
    };
}
