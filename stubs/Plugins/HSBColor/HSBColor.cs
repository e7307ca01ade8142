// Plug-in stand-in (replaces the HSBColor helper): a colour as hue, saturation, brightness and alpha (each 0..1), converted to and from UnityEngine.Color.
using System;
using UnityEngine;

namespace SellaRo.Assets.Plugins
{
	[Serializable]
	public struct HSBColor
	{
		public float h;
		public float s;
		public float b;
		public float a;

		public HSBColor(float h, float s, float b, float a)
		{
			this.h = h;
			this.s = s;
			this.b = b;
			this.a = a;
		}

		public HSBColor(Color color)
		{
			HSBColor converted = FromColor(color);
			h = converted.h;
			s = converted.s;
			b = converted.b;
			a = converted.a;
		}

		public static HSBColor FromColor(Color color)
		{
			float max = Math.Max(color.r, Math.Max(color.g, color.b));
			float min = Math.Min(color.r, Math.Min(color.g, color.b));
			float delta = max - min;

			float hue = 0f;
			if (delta > 0f)
			{
				if (max == color.r)
				{
					hue = (color.g - color.b) / delta;
				}
				else if (max == color.g)
				{
					hue = 2f + (color.b - color.r) / delta;
				}
				else
				{
					hue = 4f + (color.r - color.g) / delta;
				}
				hue /= 6f;
				if (hue < 0f)
				{
					hue += 1f;
				}
			}

			return new HSBColor(hue, max > 0f ? delta / max : 0f, max, color.a);
		}

		public Color ToColor()
		{
			float value = b;
			if (s <= 0f)
			{
				return new Color(value, value, value, a);
			}

			float sector = (h - (float)Math.Floor(h)) * 6f;
			int index = (int)Math.Floor(sector);
			float fraction = sector - index;
			float p = value * (1f - s);
			float q = value * (1f - s * fraction);
			float t = value * (1f - s * (1f - fraction));

			switch (index)
			{
				case 0: return new Color(value, t, p, a);
				case 1: return new Color(q, value, p, a);
				case 2: return new Color(p, value, t, a);
				case 3: return new Color(p, q, value, a);
				case 4: return new Color(t, p, value, a);
				default: return new Color(value, p, q, a);
			}
		}

		/// <summary>
		/// Hue takes the short way round the circle; a black or grey end borrows the other end's
		/// hue (and, if black, its saturation) so the blend does not swing through other hues.
		/// </summary>
		public static HSBColor Lerp(HSBColor from, HSBColor to, float t)
		{
			t = Math.Max(0f, Math.Min(1f, t));

			float h1 = from.h, s1 = from.s;
			float h2 = to.h, s2 = to.s;
			if (from.b <= 0f)
			{
				h1 = h2;
				s1 = s2;
			}
			else if (to.b <= 0f)
			{
				h2 = h1;
				s2 = s1;
			}
			else if (from.s <= 0f)
			{
				h1 = h2;
			}
			else if (to.s <= 0f)
			{
				h2 = h1;
			}

			float diff = h2 - h1;
			if (diff > 0.5f)
			{
				diff -= 1f;
			}
			else if (diff < -0.5f)
			{
				diff += 1f;
			}
			float hue = h1 + diff * t;
			hue -= (float)Math.Floor(hue);

			return new HSBColor(hue, s1 + (s2 - s1) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}
}
