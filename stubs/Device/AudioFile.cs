// Reads what the Android media scanner would from an audio file: title/artist tags, WAV header, duration.
using System;
using System.IO;
using System.Text;
using NLayer;

namespace Device
{
	internal static class AudioFile
	{
		public static bool IsWav(string path)
		{
			var head = new byte[12];
			using (var stream = File.OpenRead(path)) {
				if (stream.Read(head, 0, 12) < 12)
					return false;
			}
			return Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE";
		}

		public static long DurationMs(string path)
		{
			if (IsWav(path)) {
				int rate, channels, bits;
				long bytes;
				using (OpenWav(path, out rate, out channels, out bits, out bytes)) {
					return bytes * 8000 / ((long)channels * bits * rate);
				}
			}
			using (var mp3 = new MpegFile(path)) {
				return (long)mp3.Duration.TotalMilliseconds;
			}
		}

		// Returns the file positioned at the first byte of the samples.
		public static Stream OpenWav(string path, out int rate, out int channels, out int bits, out long dataBytes)
		{
			rate = channels = bits = 0;
			var stream = File.OpenRead(path);
			var reader = new BinaryReader(stream);
			stream.Position = 12;
			while (stream.Position + 8 <= stream.Length) {
				string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
				long size = reader.ReadUInt32();
				long next = stream.Position + size + (size & 1);
				if (id == "fmt ") {
					int format = reader.ReadUInt16();
					channels = reader.ReadUInt16();
					rate = reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadUInt16();
					bits = reader.ReadUInt16();
					if (format != 1 && format != 0xFFFE)
						break;
				} else if (id == "data" && channels > 0 && rate > 0 && bits > 0) {
					dataBytes = Math.Min(size, stream.Length - stream.Position);
					return stream;
				}
				stream.Position = next;
			}
			stream.Dispose();
			throw new InvalidDataException("Not a PCM WAV file: " + path);
		}

		// ID3v2 TIT2/TPE1 (TT2/TP1 in v2.2) first, then the ID3v1 tag.
		public static void ReadTags(string path, out string title, out string artist)
		{
			title = artist = null;
			using (var stream = File.OpenRead(path)) {
				var header = new byte[10];
				if (stream.Read(header, 0, 10) == 10 && Encoding.ASCII.GetString(header, 0, 3) == "ID3") {
					var tag = new byte[Synchsafe(header, 6)];
					int length = stream.Read(tag, 0, tag.Length);
					ReadId3v2(tag, length, header[3], header[5], ref title, ref artist);
				}
				if ((title == null || artist == null) && stream.Length >= 128) {
					var v1 = new byte[128];
					stream.Position = stream.Length - 128;
					stream.Read(v1, 0, 128);
					if (Encoding.ASCII.GetString(v1, 0, 3) == "TAG") {
						title = title ?? Clean(Encoding.Latin1.GetString(v1, 3, 30));
						artist = artist ?? Clean(Encoding.Latin1.GetString(v1, 33, 30));
					}
				}
			}
		}

		static void ReadId3v2(byte[] tag, int length, int version, int flags, ref string title, ref string artist)
		{
			if (version < 2 || version > 4)
				return;
			int pos = 0;
			if ((flags & 0x40) != 0 && version > 2)
				pos = version == 4 ? Synchsafe(tag, 0) : 4 + BigEndian(tag, 0, 4);
			int headerSize = version == 2 ? 6 : 10;
			while (pos >= 0 && pos + headerSize <= length && tag[pos] != 0) {
				string id = Encoding.ASCII.GetString(tag, pos, version == 2 ? 3 : 4);
				int size = version == 2 ? BigEndian(tag, pos + 3, 3) : version == 4 ? Synchsafe(tag, pos + 4) : BigEndian(tag, pos + 4, 4);
				int body = pos + headerSize;
				if (size <= 0 || body + size > length)
					break;
				if (id == "TIT2" || id == "TT2")
					title = title ?? DecodeText(tag, body, size);
				else if (id == "TPE1" || id == "TP1")
					artist = artist ?? DecodeText(tag, body, size);
				pos = body + size;
			}
		}

		static string DecodeText(byte[] data, int start, int size)
		{
			Encoding encoding;
			switch (data[start]) {
				case 1: encoding = Encoding.Unicode; break;
				case 2: encoding = Encoding.BigEndianUnicode; break;
				case 3: encoding = Encoding.UTF8; break;
				default: encoding = Encoding.Latin1; break;
			}
			int offset = start + 1, count = size - 1;
			if (data[start] == 1 && count >= 2 && data[offset] == 0xFE && data[offset + 1] == 0xFF)
				encoding = Encoding.BigEndianUnicode;
			if (data[start] == 1 && count >= 2 && (data[offset] == 0xFE || data[offset] == 0xFF)) {
				offset += 2;
				count -= 2;
			}
			return Clean(encoding.GetString(data, offset, count));
		}

		static string Clean(string text)
		{
			text = text.Split('\0')[0].Trim();
			return text.Length == 0 ? null : text;
		}

		static int Synchsafe(byte[] data, int start)
		{
			return (data[start] & 0x7F) << 21 | (data[start + 1] & 0x7F) << 14 | (data[start + 2] & 0x7F) << 7 | (data[start + 3] & 0x7F);
		}

		static int BigEndian(byte[] data, int start, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
				value = value << 8 | data[start + i];
			return value;
		}
	}
}
