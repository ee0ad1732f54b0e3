/*
 * Two process-wide flags with no initializer, so both start false until they are set.
 */
namespace MelviLix.Helpers
{
    public static class Development
    {
        public static bool InDevelopment { get; set; }
        public static bool LocalCloud { get; set; }
    }
}
