// Stand-in for the Unity engine: the 2D texture (its size and format; no pixels are kept).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D texture. It keeps its size and format but no pixels: EncodeToPNG writes a PNG header that
    /// LoadImage reads back, and PackTextures lays the packed textures out left to right.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private int _width;
        private int _height;
        private TextureFormat _format;

        /// <summary>A blank 2 x 2 texture (a placeholder for art).</summary>
        internal Texture2D()
            : this(2, 2)
        {
        }

        /// <summary>
        /// A texture of that size (RGBA32, with mipmaps).
        /// </summary>
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// A texture of that size and format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = width;
            _height = height;
            _format = format;
            name = string.Empty;
        }

        #region Properties

        /// <summary>Width in pixels.</summary>
        public override int width { get { return _width; } }

        /// <summary>Height in pixels.</summary>
        public override int height { get { return _height; } }

        /// <summary>Pixel format.</summary>
        public TextureFormat format { get { return _format; } }

        #endregion

        #region Encoding

        /// <summary>
        /// PNG bytes of the texture: the signature, an IHDR chunk with the texture's size, and IEND.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            byte[] ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, (uint)_width);
            WriteBigEndian(ihdr, 4, (uint)_height);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // colour type: RGBA
            byte[] bytes = new byte[PngSignature.Length + 12 + ihdr.Length + 12];
            Array.Copy(PngSignature, bytes, PngSignature.Length);
            int at = WriteChunk(bytes, PngSignature.Length, "IHDR", ihdr);
            WriteChunk(bytes, at, "IEND", new byte[0]);
            return bytes;
        }

        /// <summary>
        /// Loads image bytes: a PNG sets the texture's size from its IHDR; a JPEG keeps the size. False (and no
        /// change) for bytes that are neither.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 2)
            {
                return false;
            }
            if (IsPng(data))
            {
                if (data.Length < 24)
                {
                    return false;
                }
                _width = (int)ReadBigEndian(data, 16);
                _height = (int)ReadBigEndian(data, 20);
                _format = TextureFormat.ARGB32;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                _format = TextureFormat.RGB24;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Packs textures into this one, left to right with padding between them, and answers each one's place
        /// as a rectangle in UV space (0 to 1). The atlas takes the row's size, capped at maximumAtlasSize.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            Rect[] rects = new Rect[textures.Length];
            int totalWidth = 0;
            int maxHeight = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                if (i > 0)
                {
                    totalWidth += padding;
                }
                int w = textures[i] == null ? 0 : textures[i].width;
                int h = textures[i] == null ? 0 : textures[i].height;
                rects[i] = new Rect(totalWidth, 0f, w, h);
                totalWidth += w;
                maxHeight = Math.Max(maxHeight, h);
            }
            for (int i = 0; i < rects.Length; i++)
            {
                Rect r = rects[i];
                rects[i] = new Rect(totalWidth > 0 ? r.x / totalWidth : 0f, 0f,
                    totalWidth > 0 ? r.width / totalWidth : 0f, maxHeight > 0 ? r.height / maxHeight : 0f);
            }
            if (totalWidth > 0 && maxHeight > 0)
            {
                _width = Math.Min(totalWidth, maximumAtlasSize);
                _height = Math.Min(maxHeight, maximumAtlasSize);
            }
            return rects;
        }

        /// <summary>
        /// Packs textures into this one (see the four-argument form).
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            return PackTextures(textures, padding, maximumAtlasSize, false);
        }

        #endregion

        #region PNG helpers

        private static bool IsPng(byte[] data)
        {
            if (data.Length < PngSignature.Length)
            {
                return false;
            }
            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (data[i] != PngSignature[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static int WriteChunk(byte[] bytes, int at, string type, byte[] data)
        {
            WriteBigEndian(bytes, at, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                bytes[at + 4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, bytes, at + 8, data.Length);
            WriteBigEndian(bytes, at + 8 + data.Length, Crc(bytes, at + 4, 4 + data.Length));
            return at + 12 + data.Length;
        }

        private static uint Crc(byte[] bytes, int start, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static void WriteBigEndian(byte[] bytes, int at, uint value)
        {
            bytes[at] = (byte)(value >> 24);
            bytes[at + 1] = (byte)(value >> 16);
            bytes[at + 2] = (byte)(value >> 8);
            bytes[at + 3] = (byte)value;
        }

        private static uint ReadBigEndian(byte[] bytes, int at)
        {
            return ((uint)bytes[at] << 24) | ((uint)bytes[at + 1] << 16) | ((uint)bytes[at + 2] << 8) | bytes[at + 3];
        }

        #endregion
    }
}
