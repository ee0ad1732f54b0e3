/*
 * A palette of fixed colors, each given to FromArgb as alpha, red, green, blue.
 */
using MelviLix.Drawing;

namespace MelviLix.Helpers
{
    public static class NORSAVANColors
    {
        /// <summary>
        /// Alpha 0 makes both colors fully transparent, so only their hidden RGB values differ.
        /// </summary>
        public static Color TransBlack = Color.FromArgb(0, 0, 0, 0);
        public static Color TransWhite = Color.FromArgb(0, 255, 255, 255);

        /// <summary>
        /// Label, Frame and Button are partly transparent overlays, with alpha 50, 150 and 180 out
        /// of 255.
        /// </summary>
        public static Color Label = Color.FromArgb(50, 0, 0, 0);
        public static Color Frame = Color.FromArgb(150, 20, 20, 20);
        public static Color Button = Color.FromArgb(180, 255, 255, 255);

        public static Color TextDark = Color.FromArgb(255, 50, 50, 50);
        public static Color TextBright = Color.FromArgb(255, 220, 220, 220);
        public static Color TextSelected = Color.FromArgb(255, 234, 130, 35);

        public static Color StatusLight = Color.FromArgb(255, 249, 245, 90);
        public static Color StatusDevice = Color.FromArgb(255, 1, 200, 133);
        public static Color StatusShades = Color.FromArgb(255, 39, 170, 225);
        public static Color StatusAlert = Color.FromArgb(255, 255, 86, 73);

        /// <summary>
        /// These repeat the status colors above with alpha 180 instead of 255, which is about 71
        /// percent opaque.
        /// </summary>
        public static Color StatusLightTrans = Color.FromArgb(180, 249, 245, 90);
        public static Color StatusDeviceTrans = Color.FromArgb(180, 1, 200, 133);
        public static Color StatusShadesTrans = Color.FromArgb(180, 39, 170, 225);
        public static Color StatusAlertTrans = Color.FromArgb(180, 255, 86, 73);
    }
}
