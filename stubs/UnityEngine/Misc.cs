// Stand-in for UnityEngine: Renderer, Material, Camera, Texture2D (real PNG of a blank capture), enums, Touch, the Android bridge.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		public Material material => mat ??= new Material();
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera[] allCameras => Scene.Components(typeof(Camera)).Cast<Camera>().Where(c => c.on).ToArray();
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		int w, h;
		byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			pixels = new byte[w * h * 3];
		}

		// Nothing is rendered here: the screen is blank (black), and that is what is read.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int cw = Math.Min((int)source.width, Math.Min(Screen.width - (int)source.x, w - destX));
			for (int y = 0; y < Math.Min((int)source.height, Math.Min(Screen.height - (int)source.y, h - destY)); y++) Array.Clear(pixels, ((destY + y) * w + destX) * 3, cw * 3);
		}

		// There is no GPU to upload to: EncodeToPNG reads the pixels themselves.
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var raw = new byte[(w * 3 + 1) * h];
			for (int y = 0; y < h; y++) Array.Copy(pixels, (h - 1 - y) * w * 3, raw, y * (w * 3 + 1) + 1, w * 3);
			var z = new MemoryStream();
			using (var d = new ZLibStream(z, CompressionLevel.Optimal)) d.Write(raw);
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
			ihdr[8] = 8;
			ihdr[9] = 2;
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint c = ~0u;
			for (int i = 4; i < data.Length + 8; i++)
			{
				c ^= b[i];
				for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(data.Length + 8), ~c);
			s.Write(b);
		}
	}

	/// <summary>
	/// Only some of Unity's languages, numbered from zero in this order, so their integer values
	/// differ from Unity's.
	/// </summary>
	public enum SystemLanguage { Chinese, English, German, Indonesian, Japanese, Korean, Portuguese, Russian, Spanish, Thai, Vietnamese }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
	}

	// The device bridge: only UnityPlayer.currentActivity and its getPackageName() exist.
	public class AndroidJavaObject
	{
		internal string className;

		internal AndroidJavaObject(string className) { this.className = className; }

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			// Any other field fails with a plain Exception carrying the Java error text, whereas
			// Unity throws an AndroidJavaException.
			throw new Exception($"java.lang.NoSuchFieldError: {className}.{fieldName}");
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (className == "com.unity3d.player.UnityPlayerActivity" && methodName == "getPackageName" && args.Length == 0 && typeof(ReturnType) == typeof(string))
				return (ReturnType)(object)Engine.ApplicationIdentifier;
			throw new Exception($"java.lang.NoSuchMethodError: {className}.{methodName}");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
