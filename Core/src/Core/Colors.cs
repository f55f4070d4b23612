/*
 * Fixed app palette as System.Drawing colors. The nested Warning class holds the colors for active
 * and disabled warning states.
 */
using System.Drawing;

namespace Core
{
	public static class Colors
	{
        public static Color Transparent { get; } = Color.Transparent;
        public static Color Yellow { get; } = Color.FromArgb(247, 221, 100);
        public static Color White { get; } = Color.FromArgb(255, 255, 255);
        /// <summary>
        /// FromArgb with four arguments puts alpha first, so 127 of 255 is about 50% opacity; calls
        /// with three arguments are fully opaque.
        /// </summary>
        public static Color WhiteLight { get; } = Color.FromArgb(127, 255, 255, 255);//50%
        public static Color Text { get; } = Color.FromArgb(255, 0, 49, 107);
        public static Color TextLight { get; } = Color.FromArgb(102, 0, 49, 107);//40%
        public static Color Hint { get; } = Color.FromArgb(127, 4, 62, 130);//50%
        public static Color Blue { get; } = Color.FromArgb(255, 5, 61, 130);
        public static Color BlueTrans { get; } = Color.FromArgb(180, 5, 61, 130);
        public static Color LightBlue { get; } = Color.FromArgb(255, 0, 108, 201);
        public static Color LightRed { get; } = Color.FromArgb(255, 235, 87, 87);


        public class Warning
        {
            /// <summary>
            /// Alpha 33 of 255 gives about 13% opacity, a faint tint over whatever lies behind.
            /// </summary>
            public static Color BackgroundActive { get; } = Color.FromArgb(33, 110, 213, 81);
            public static Color BackgroundDisabled { get; } = Color.FromArgb(33, 247, 221, 100);
            public static Color TextActive { get; } = Color.FromArgb(255, 150, 190, 138);
            public static Color TextDisable { get; } = Color.FromArgb(66, 216, 60, 83);
        }
    }
}
