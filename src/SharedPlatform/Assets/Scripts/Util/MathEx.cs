/*
 * Single-precision constants for common mathematical values, plus a helper giving a line's
 * direction in radians.
 */
using UnityEngine;

namespace Alpha {
	public static class MathEx {
		public const float M_E = 2.71828174591064f;
		public const float M_LOG2E = 1.44269502162933f;
		public const float M_LOG10E = 0.43429449200630f;
		public const float M_LN2 = 0.69314718055995f;
		public const float M_LN10 = 2.30258512496948f;
		public const float M_PI = 3.14159274101257f;
		public const float M_PI_2 = 1.57079637050629f;
		public const float M_PI_4 = 0.78539818525314f;
		public const float M_1_PI = 0.31830987334251f;
		public const float M_2_PI = 0.63661974668503f;
		public const float M_PI_X_2 = 6.28318548202515f;
		public const float M_2_SQRTPI = 1.12837922573090f;
		public const float M_SQRT2 = 1.41421353816986f;
		public const float M_SQRT1_2 = 0.70710676908493f;

		public static float AngleForLine(Vector2 from, Vector2 to) {
			float y = to.y - from.y;
			float x = to.x - from.x;
			// Atan of y/x, made positive, is the reference angle in [0, π/2]; the signs of x and y
			// then place it in [0, 2π). Example: from (0,0) to (-1,-1) gives π/4, then π + π/4 =
			// 5π/4.
			float angle = Mathf.Abs(Mathf.Atan(y / x));
			// With x zero, y/x is infinite and the reference angle is π/2, so y above gives π/2
			// and below gives 3π/2; equal points give NaN.
			if (x >= 0.0f) {
				if (y < 0.0f) {
					angle = (MathEx.M_PI_X_2 - angle);
				}
			} else if (y >= 0.0f) {
				angle = (MathEx.M_PI - angle);
			} else {
				angle = (MathEx.M_PI + angle);
			}

			return angle;
		}
	}
}
