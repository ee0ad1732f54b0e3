/*
 * Serializable record that ties a name and a path to a Color.
 */
using System;

namespace MelviLix.Drawing
{
    [Serializable]
    public class SystemColor
    {
        public SystemColor(string name, Color color, string path)
        {
            Name = name;
            Color = color;
            Path = path;
        }

        public string Name { get; set; }
        public Color Color { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// Uses the color's own ToString, so an empty color gives "Name()".
        /// </summary>
        public override string ToString()
        {
            return Name + "(" + Color + ")";
        }
    }
}
