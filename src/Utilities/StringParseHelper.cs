using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Reads values the game data writes as text, and breaks display text into lines.
    /// </summary>
    public static class StringParseHelper
    {
        /// <summary>
        /// "x,y,z" (missing parts are 0) as a Vector3; an empty text is the zero vector.
        /// </summary>
        public static Vector3 ParseVector3(string text)
        {
            float[] parts = ParseFloats(text, 3, 0f);
            return new Vector3(parts[0], parts[1], parts[2]);
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out), or "r,g,b[,a]" with parts from 0 to
        /// 1, as a Color; an empty text is white.
        /// </summary>
        public static Color ConvertToColor(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Color.white;
            }
            if (text.IndexOf(',') < 0)
            {
                string hex = text.TrimStart('#');
                uint rgba = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (hex.Length <= 6)
                {
                    rgba = (rgba << 8) | 0xff;
                }
                return NGUIMath.HexToColor(rgba);
            }
            float[] parts = ParseFloats(text, 4, 1f);
            return new Color(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>
        /// The text broken at spaces into lines of at most maxCharacters (a longer word keeps a
        /// line of its own).
        /// </summary>
        public static List<string> Truncate(string text, int maxCharacters)
        {
            List<string> lines = new List<string>();
            string line = string.Empty;
            foreach (string word in text.Split(' '))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > maxCharacters)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                {
                    line = line.Length > 0 ? line + " " + word : word;
                }
            }
            lines.Add(line);
            return lines;
        }

        private static float[] ParseFloats(string text, int count, float fill)
        {
            float[] values = new float[count];
            string[] parts = string.IsNullOrEmpty(text) ? new string[0] : text.Split(',');
            for (int i = 0; i < count; i++)
            {
                values[i] = i < parts.Length ? float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture) : fill;
            }
            return values;
        }
    }
}
