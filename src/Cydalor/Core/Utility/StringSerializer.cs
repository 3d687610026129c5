/*
 * Deserialize<T> casts the object built by a private type switch; vectors and colors go through
 * ParseFloats, and every number through ParseFloat in invariant culture, so a comma is always a
 * separator and never a decimal point. Errors surface as exceptions: FormatException for bad text
 * and NotSupportedException for an unknown type.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Cydalor.Core.Utility {
    /// <summary>
    /// Parses values stored as invariant-culture text: Vector3 "x,y,z" (parentheses and spaces allowed), Color "r,g,b,a", bool, float.
    /// </summary>
    public static class StringSerializer {
        public static T Deserialize<T>(string text) {
            return (T)Deserialize(typeof(T), text);
        }

        static object Deserialize(Type type, string text) {
            if (type == typeof(Vector3)) {
                float[] v = ParseFloats(text, 3, 3);
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Color)) {
                float[] c = ParseFloats(text, 3, 4);
                // A three-number color gets alpha 1: "1,0,0" gives opaque red (1,0,0,1).
                return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
            }
            if (type == typeof(bool)) {
                // bool.Parse takes "true" or "false" in any letter case and throws FormatException
                // otherwise.
                return bool.Parse(text.Trim());
            }
            if (type == typeof(float)) {
                return ParseFloat(text);
            }

            // Any other T, even int or Vector2, throws here.
            throw new NotSupportedException("StringSerializer cannot read " + type.Name);
        }

        static float[] ParseFloats(string text, int minCount, int maxCount) {
            // Trimming comes before the parentheses are stripped, so " (1, 2, 3) " becomes "1, 2,
            // 3" and splits into three parts; ParseFloat then trims each part's spaces.
            string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
            // Empty text splits into one part, so it fails this count check before any number is
            // parsed.
            if (parts.Length < minCount || parts.Length > maxCount) {
                throw new FormatException("Expected " + minCount + " to " + maxCount + " numbers: " + text);
            }

            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++) {
                values[i] = ParseFloat(parts[i]);
            }
            return values;
        }

        static float ParseFloat(string text) {
            return float.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
