// A plain stand-in of the game's engine types that the mod uses: not the game's own code.
using System;
using System.IO;

namespace Engine
{
	public record struct Vector2(float X, float Y)
	{
		public Vector2(float v) : this(v, v)
		{
		}
	}

	public record struct Vector3(float X, float Y, float Z)
	{
		public static readonly Vector3 Zero = default;
	}

	public record struct Point2(int X, int Y);

	public record struct Point3(int X, int Y, int Z);

	public record struct Color(int R, int G, int B)
	{
		public static readonly Color White = new Color(255, 255, 255);
		public static readonly Color LightYellow = new Color(255, 255, 224);
	}

	public struct Matrix
	{
	}

	public static class MathUtils
	{
		public static float Min(float x1, float x2) => Math.Min(x1, x2);
	}
}

namespace Engine.Media
{
	public class Image
	{
		public int Width;
		public int Height;

		// Reads the size from a PNG file's header chunk.
		public static Image Load(Stream stream)
		{
			byte[] header = new byte[24];
			stream.ReadExactly(header);
			return new Image { Width = ReadInt(header, 16), Height = ReadInt(header, 20) };
		}

		static int ReadInt(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
	}
}

namespace Engine.Graphics
{
	public class Texture2D
	{
		public int Width;
		public int Height;

		public Texture2D(Media.Image image)
		{
			Width = image.Width;
			Height = image.Height;
		}
	}
}
