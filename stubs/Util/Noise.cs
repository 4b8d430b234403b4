// Stand-in for the Util.Noise snippet: a plain 3D gradient noise of its own, smooth, in about [-1, 1].
using System;

namespace Util
{
	public class Noise
	{
		// The twelve edge directions of a cube, one picked per lattice corner by a hash.
		static readonly int[,] Directions =
		{
			{ 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
			{ 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
			{ 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 },
		};

		public static float GetNoise(double xin, double yin, double zin)
		{
			long x0 = (long)Math.Floor(xin), y0 = (long)Math.Floor(yin), z0 = (long)Math.Floor(zin);
			double fx = xin - x0, fy = yin - y0, fz = zin - z0;
			double u = Fade(fx), v = Fade(fy), w = Fade(fz);

			double x00 = Lerp(Corner(x0, y0, z0, fx, fy, fz), Corner(x0 + 1, y0, z0, fx - 1, fy, fz), u);
			double x10 = Lerp(Corner(x0, y0 + 1, z0, fx, fy - 1, fz), Corner(x0 + 1, y0 + 1, z0, fx - 1, fy - 1, fz), u);
			double x01 = Lerp(Corner(x0, y0, z0 + 1, fx, fy, fz - 1), Corner(x0 + 1, y0, z0 + 1, fx - 1, fy, fz - 1), u);
			double x11 = Lerp(Corner(x0, y0 + 1, z0 + 1, fx, fy - 1, fz - 1), Corner(x0 + 1, y0 + 1, z0 + 1, fx - 1, fy - 1, fz - 1), u);
			double value = Lerp(Lerp(x00, x10, v), Lerp(x01, x11, v), w);
			return (float)Math.Max(-1.0, Math.Min(1.0, value));
		}

		// The dot product of the corner's direction with the offset from that corner.
		static double Corner(long x, long y, long z, double dx, double dy, double dz)
		{
			int d = (int)(Hash(x, y, z) % 12);
			return Directions[d, 0] * dx + Directions[d, 1] * dy + Directions[d, 2] * dz;
		}

		static ulong Hash(long x, long y, long z)
		{
			ulong h = (ulong)x * 0x9E3779B97F4A7C15UL ^ (ulong)y * 0xC2B2AE3D27D4EB4FUL ^ (ulong)z * 0x165667B19E3779F9UL;
			h ^= h >> 31;
			h *= 0xBF58476D1CE4E5B9UL;
			h ^= h >> 29;
			return h;
		}

		static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
		static double Lerp(double a, double b, double t) { return a + (b - a) * t; }
	}
}
