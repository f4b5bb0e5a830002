// Stand-in for UnityEngine.Texture2D: a pixel buffer; LoadImage reads a PNG/JPEG's size from its header
// and keeps the file bytes (no pixels are decoded); EncodeToPNG gives those bytes back or encodes the pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// A texture with a pixel buffer. LoadImage takes the size and alpha from a PNG or JPEG header and
    /// keeps the bytes; bytes that are no image turn the texture into Unity's 8x8 placeholder image.
    /// </summary>
    public class Texture2D : Texture
    {
        private static Texture2D m_BlackTexture;

        private TextureFormat m_Format;
        private Color[] m_Pixels;
        private byte[] m_ImageBytes;

        public Texture2D(int _Width, int _Height) : this(_Width, _Height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int _Width, int _Height, TextureFormat _Format, bool _MipMap)
        {
            m_Width = _Width;
            m_Height = _Height;
            m_Format = _Format;
            m_Pixels = new Color[_Width * _Height];
        }

        /// <summary>A 4x4 opaque black texture.</summary>
        public static Texture2D blackTexture
        {
            get
            {
                if (m_BlackTexture == null)
                {
                    m_BlackTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    m_BlackTexture.SetPixels(Fill(16, Color.black));
                }
                return m_BlackTexture;
            }
        }

        public TextureFormat format { get { return m_Format; } }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] _Colors)
        {
            if (_Colors.Length != m_Width * m_Height)
            {
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of the texture");
            }
            m_Pixels = (Color[])_Colors.Clone();
            m_ImageBytes = null;
        }

        public void SetPixel(int _X, int _Y, Color _Color)
        {
            if (_X >= 0 && _Y >= 0 && _X < m_Width && _Y < m_Height)
            {
                m_Pixels[_Y * m_Width + _X] = _Color;
                m_ImageBytes = null;
            }
        }

        /// <summary>Uploads the pixels to the GPU; nothing is drawn here, so the buffer is all there is.</summary>
        public void Apply()
        {
        }

        public bool Resize(int _Width, int _Height)
        {
            m_Width = _Width;
            m_Height = _Height;
            m_Pixels = new Color[_Width * _Height];
            m_ImageBytes = null;
            return true;
        }

        /// <summary>
        /// Reads a screen (or RenderTexture.active) rectangle into the pixels at (_DestX, _DestY). Nothing
        /// is rendered, so the pixels read are transparent black.
        /// </summary>
        public void ReadPixels(Rect _Source, int _DestX, int _DestY)
        {
            int w = (int)_Source.width;
            int h = (int)_Source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel(_DestX + x, _DestY + y, new Color(0f, 0f, 0f, 0f));
                }
            }
            m_ImageBytes = null;
        }

        /// <summary>
        /// Takes size and format from PNG or JPEG bytes and keeps the bytes. Other bytes make the texture
        /// Unity's 8x8 placeholder and return false.
        /// </summary>
        public bool LoadImage(byte[] _Data)
        {
            int w;
            int h;
            bool alpha;
            if (_Data == null || !(ReadPngHeader(_Data, out w, out h, out alpha) || ReadJpegHeader(_Data, out w, out h, out alpha)))
            {
                m_Width = 8;
                m_Height = 8;
                m_Format = TextureFormat.RGB24;
                m_Pixels = Fill(64, new Color(1f, 0f, 1f, 1f));
                m_ImageBytes = null;
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_Pixels = new Color[w * h];
            m_ImageBytes = (byte[])_Data.Clone();
            return true;
        }

        /// <summary>
        /// The PNG bytes LoadImage kept, while the pixels are unchanged; otherwise the pixels encoded
        /// as an 8-bit RGBA PNG.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            if (m_ImageBytes != null && IsPng(m_ImageBytes))
            {
                return (byte[])m_ImageBytes.Clone();
            }
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                // PNG rows run top to bottom; the texture's row 0 is the bottom one.
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        zlib.WriteByte(c.r);
                        zlib.WriteByte(c.g);
                        zlib.WriteByte(c.b);
                        zlib.WriteByte(c.a);
                    }
                }
            }
            byte[] header = new byte[13];
            WriteInt32BE(header, 0, m_Width);
            WriteInt32BE(header, 4, m_Height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt32BE(byte[] _Data, int _Offset, int _Value)
        {
            _Data[_Offset] = (byte)(_Value >> 24);
            _Data[_Offset + 1] = (byte)(_Value >> 16);
            _Data[_Offset + 2] = (byte)(_Value >> 8);
            _Data[_Offset + 3] = (byte)_Value;
        }

        /// <summary>Writes length, type, data and the CRC-32 of type and data.</summary>
        private static void WriteChunk(Stream _Stream, string _Type, byte[] _Data)
        {
            byte[] typeAndData = new byte[4 + _Data.Length];
            System.Text.Encoding.ASCII.GetBytes(_Type, 0, 4, typeAndData, 0);
            Array.Copy(_Data, 0, typeAndData, 4, _Data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            crc ^= 0xFFFFFFFF;
            byte[] number = new byte[4];
            WriteInt32BE(number, 0, _Data.Length);
            _Stream.Write(number, 0, 4);
            _Stream.Write(typeAndData, 0, typeAndData.Length);
            WriteInt32BE(number, 0, (int)crc);
            _Stream.Write(number, 0, 4);
        }

        private static Color[] Fill(int _Count, Color _Color)
        {
            Color[] pixels = new Color[_Count];
            for (int i = 0; i < _Count; i++)
            {
                pixels[i] = _Color;
            }
            return pixels;
        }

        private static bool IsPng(byte[] _Data)
        {
            return _Data.Length >= 8 && _Data[0] == 0x89 && _Data[1] == 0x50 && _Data[2] == 0x4E && _Data[3] == 0x47
                && _Data[4] == 0x0D && _Data[5] == 0x0A && _Data[6] == 0x1A && _Data[7] == 0x0A;
        }

        private static int ReadInt32BE(byte[] _Data, int _Offset)
        {
            return (_Data[_Offset] << 24) | (_Data[_Offset + 1] << 16) | (_Data[_Offset + 2] << 8) | _Data[_Offset + 3];
        }

        /// <summary>Size from the IHDR chunk; alpha from the colour type (4, 6) or a tRNS chunk.</summary>
        private static bool ReadPngHeader(byte[] _Data, out int _Width, out int _Height, out bool _Alpha)
        {
            _Width = _Height = 0;
            _Alpha = false;
            if (!IsPng(_Data) || _Data.Length < 33 || _Data[12] != 'I' || _Data[13] != 'H' || _Data[14] != 'D' || _Data[15] != 'R')
            {
                return false;
            }
            _Width = ReadInt32BE(_Data, 16);
            _Height = ReadInt32BE(_Data, 20);
            int colorType = _Data[25];
            _Alpha = colorType == 4 || colorType == 6;
            for (int pos = 8; !_Alpha && pos + 8 <= _Data.Length;)
            {
                int length = ReadInt32BE(_Data, pos);
                string type = System.Text.Encoding.ASCII.GetString(_Data, pos + 4, 4);
                if (type == "tRNS")
                {
                    _Alpha = true;
                }
                if (type == "IDAT" || type == "IEND" || length < 0)
                {
                    break;
                }
                pos += 12 + length;
            }
            return _Width > 0 && _Height > 0;
        }

        /// <summary>Size from the first start-of-frame segment (SOF0..SOF15 but DHT, JPG and DAC).</summary>
        private static bool ReadJpegHeader(byte[] _Data, out int _Width, out int _Height, out bool _Alpha)
        {
            _Width = _Height = 0;
            _Alpha = false;
            if (_Data.Length < 4 || _Data[0] != 0xFF || _Data[1] != 0xD8)
            {
                return false;
            }
            int pos = 2;
            while (pos + 4 <= _Data.Length)
            {
                if (_Data[pos] != 0xFF)
                {
                    return false;
                }
                byte marker = _Data[pos + 1];
                if (marker == 0xFF)
                {
                    pos++;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                int length = (_Data[pos + 2] << 8) | _Data[pos + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof && pos + 9 <= _Data.Length)
                {
                    _Height = (_Data[pos + 5] << 8) | _Data[pos + 6];
                    _Width = (_Data[pos + 7] << 8) | _Data[pos + 8];
                    return _Width > 0 && _Height > 0;
                }
                pos += 2 + length;
            }
            return false;
        }
    }
}
