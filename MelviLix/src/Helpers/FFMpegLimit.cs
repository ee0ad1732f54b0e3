/*
 * Holds one shared integer setting that starts at 1 and that any code may change.
 */
namespace MelviLix.Helpers
{
    public static class FFMpegLimit
    {
        public static int Limit { get; set; } = 1;
    }
}
