// This machine's stand-in for the Android half of the audio plugin (what MediaRecorder writes and MediaPlayer reads):
// writes a recording as an MPEG-4 audio file (.m4a, "audio/mp4", as the shared part names it) holding 16-bit PCM
// ('sowt' samples), and reads the duration of MPEG-4 (.m4a/.mp4) and WAV files for playback.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Writes recordings and reads audio lengths for the Host halves of AudioRecordingItem and
    /// AudioPlaybackItem.
    /// </summary>
    internal static class HostAudioFile
    {
        /// <summary>
        /// Also used as the written file's time scale, so one time unit equals one sample.
        /// </summary>
        internal const int SampleRate = 16000;

        /// <summary>
        /// What this machine's microphone hears: it has none, so a quiet 440 Hz hum, faded in and out, as long as the
        /// recording ran.
        /// </summary>
        internal static short[] HearMicrophone(TimeSpan length)
        {
            // At least one sample, so a zero-length recording still gives a file. For example, 2.5
            // s gives 40,000 samples.
            var count = Math.Max(1, (int)Math.Round(length.TotalSeconds * SampleRate));
            var samples = new short[count];
            // 320 samples, which is 20 ms of ramp at each end.
            var fade = SampleRate / 50;
            for (var i = 0; i < count; i++)
            {
                // The distance to the nearer end divided by the fade length, capped at 1. Sample
                // 160 gets 0.5, while the first and last samples get 0. A recording under 640
                // samples never reaches full level.
                var envelope = Math.Min(1.0, Math.Min(i, count - 1 - i) / (double)fade);
                // The peak is 3000 of the 32767 a 16-bit sample allows.
                samples[i] = (short)Math.Round(3000 * envelope * Math.Sin(2 * Math.PI * 440 * i / SampleRate));
            }

            return samples;
        }

        internal static void WriteM4a(string path, short[] samples)
        {
            // Two bytes per sample, low byte first, to match the 'sowt' sample entry below.
            var pcm = new byte[samples.Length * 2];
            for (var i = 0; i < samples.Length; i++)
            {
                BinaryPrimitives.WriteInt16LittleEndian(pcm.AsSpan(i * 2), samples[i]);
            }

            // A 28-byte file type box: 8 bytes of header plus five 4-byte fields.
            var ftyp = Box("ftyp", Ascii("M4A "), U32(0x200), Ascii("M4A "), Ascii("mp42"), Ascii("isom"));
            // The PCM starts after ftyp and the 8-byte mdat header, at byte 36. The one chunk
            // offset in stco points there, so the order of the writes below must not change.
            var mdatOffset = ftyp.Length + 8;
            // Because the time scale equals SampleRate, the duration in units is the sample count:
            // 40,000 samples read back as 2.5 s.
            var n = (uint)samples.Length;
            var rate = (uint)SampleRate;

            var matrix = Concat(U32(0x00010000), U32(0), U32(0), U32(0), U32(0x00010000), U32(0), U32(0), U32(0), U32(0x40000000));
            // A version 0 movie header with zero creation and modification times, then the time
            // scale, duration, rate, volume, matrix and next track ID. That ID is 2, one past the
            // only track.
            var mvhd = FullBox("mvhd", 0, 0, U32(0), U32(0), U32(rate), U32(n), U32(0x00010000), U16(0x0100), new byte[10],
                matrix, new byte[24], U32(2));
            // The header for track 1, with the same duration. Flags 7 mark it enabled, in the
            // movie and in the preview.
            var tkhd = FullBox("tkhd", 0, 7, U32(0), U32(0), U32(1), U32(0), U32(n), new byte[8], U16(0), U16(0), U16(0x0100), U16(0),
                matrix, U32(0), U32(0));
            var mdhd = FullBox("mdhd", 0, 0, U32(0), U32(0), U32(rate), U32(n), U16(0x55C4) /* und */, U16(0));
            var hdlr = FullBox("hdlr", 0, 0, U32(0), Ascii("soun"), new byte[12], Ascii("SoundHandler\0"));
            var smhd = FullBox("smhd", 0, 0, U16(0), U16(0));
            // A single data reference whose flag 1 says the samples are in this same file.
            var dinf = Box("dinf", FullBox("dref", 0, 0, U32(1), FullBox("url ", 0, 1)));
            // The last field is the rate in 16.16 fixed point: 16000 << 16 = 1,048,576,000, which
            // still fits in 32 bits.
            var sowt = Box("sowt", new byte[6], U16(1), new byte[8], U16(1) /* mono */, U16(16) /* bits */, U16(0), U16(0), U32(rate << 16));
            // One table covers all samples. stts gives each sample 1 unit, stsc puts all n samples
            // in chunk 1, stsz gives each 2 bytes, and stco places the chunk at mdatOffset.
            var stbl = Box("stbl",
                FullBox("stsd", 0, 0, U32(1), sowt),
                FullBox("stts", 0, 0, U32(1), U32(n), U32(1)),
                FullBox("stsc", 0, 0, U32(1), U32(1), U32(n), U32(1)),
                FullBox("stsz", 0, 0, U32(2), U32(n)),
                FullBox("stco", 0, 0, U32(1), U32((uint)mdatOffset)));
            // moov is written after mdat, which works because mdatOffset is known beforehand.
            var moov = Box("moov", mvhd, Box("trak", tkhd, Box("mdia", mdhd, hdlr, Box("minf", smhd, dinf, stbl))));

            using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            file.Write(ftyp);
            // The mdat size counts its own 8-byte header, so 40,000 samples give 80,008.
            file.Write(U32((uint)(pcm.Length + 8)));
            file.Write(Ascii("mdat"));
            file.Write(pcm);
            file.Write(moov);
        }

        /// <summary>The duration of an MPEG-4 or WAV audio file; other files cannot be played here.</summary>
        internal static TimeSpan ReadDuration(string path)
        {
            using var file = File.OpenRead(path);
            using var reader = new BinaryReader(file);
            // Both format checks read the first 12 bytes, so a shorter file is refused first.
            if (file.Length < 12)
            {
                throw new InvalidDataException("Not an audio file: " + path);
            }

            var head = reader.ReadBytes(12);
            // Rewinds so each reader starts at the file start. The WAV reader then seeks past the
            // header itself.
            file.Position = 0;
            if (Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
            {
                return ReadWavDuration(reader);
            }

            // An MPEG-4 file begins with an ftyp box, whose type sits in bytes 4 to 7 after its
            // size. The whole file is then walked as top-level boxes.
            if (Encoding.ASCII.GetString(head, 4, 4) == "ftyp")
            {
                return ReadMp4Duration(reader, 0, file.Length);
            }

            throw new InvalidDataException("Unsupported audio format: " + path);
        }

        /// <summary>
        /// Walks the RIFF chunks after the 12-byte header and divides the data size by the byte
        /// rate taken from fmt.
        /// </summary>
        private static TimeSpan ReadWavDuration(BinaryReader reader)
        {
            var stream = reader.BaseStream;
            stream.Position = 12;
            uint byteRate = 0;
            while (stream.Position + 8 <= stream.Length)
            {
                var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var size = reader.ReadUInt32();
                // RIFF chunks are padded to an even length, so a 7-byte chunk is followed by one
                // pad byte.
                var next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    // Skips the format tag, channel count and sample rate to reach the byte rate.
                    // The rest of fmt is passed over by the seek to next.
                    reader.ReadUInt16();
                    reader.ReadUInt16();
                    reader.ReadUInt32();
                    byteRate = reader.ReadUInt32();
                }
                else if (id == "data")
                {
                    // Without an earlier fmt chunk the byte rate is unknown, and the division
                    // below would be by zero.
                    if (byteRate == 0)
                    {
                        throw new InvalidDataException("WAV data before its format");
                    }

                    // A declared size beyond the end of the file is cut to the bytes present. For
                    // example, 64,000 bytes at 32,000 bytes per second give 2 s.
                    var length = Math.Min(size, stream.Length - stream.Position);
                    return TimeSpan.FromSeconds(length / (double)byteRate);
                }

                stream.Position = next;
            }

            throw new InvalidDataException("WAV file without data");
        }

        /// <summary>
        /// Walks sibling boxes in [start, end), descends into moov, and reads the time scale and
        /// duration from mvhd. Any other box is stepped over by its size.
        /// </summary>
        private static TimeSpan ReadMp4Duration(BinaryReader reader, long start, long end)
        {
            var stream = reader.BaseStream;
            var position = start;
            while (position + 8 <= end)
            {
                stream.Position = position;
                long size = BinaryPrimitives.ReadUInt32BigEndian(reader.ReadBytes(4));
                var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var header = 8L;
                // Size 1 means a 64-bit size follows the type, which makes the header 16 bytes.
                if (size == 1)
                {
                    size = (long)BinaryPrimitives.ReadUInt64BigEndian(reader.ReadBytes(8));
                    header = 16;
                }
                else if (size == 0)
                {
                    // Size 0 means the box runs to the end of its parent range.
                    size = end - position;
                }

                // A size smaller than its header would not move the position forward, so the walk
                // stops and the method throws.
                if (size < header)
                {
                    break;
                }

                if (type == "moov")
                {
                    // Returns what the moov contents give, so a moov without mvhd throws from the
                    // inner call.
                    return ReadMp4Duration(reader, position + header, position + size);
                }

                if (type == "mvhd")
                {
                    // The version byte, then the 3 flag bytes, which are skipped.
                    var version = reader.ReadByte();
                    reader.ReadBytes(3);
                    // Version 1 has 64-bit creation and modification times and a 64-bit duration,
                    // while version 0 has 32-bit ones. That is why the two branches skip different
                    // amounts.
                    if (version == 1)
                    {
                        reader.ReadBytes(16);
                        var timescale = BinaryPrimitives.ReadUInt32BigEndian(reader.ReadBytes(4));
                        var duration = BinaryPrimitives.ReadUInt64BigEndian(reader.ReadBytes(8));
                        return Duration(duration, timescale);
                    }
                    else
                    {
                        reader.ReadBytes(8);
                        var timescale = BinaryPrimitives.ReadUInt32BigEndian(reader.ReadBytes(4));
                        var duration = BinaryPrimitives.ReadUInt32BigEndian(reader.ReadBytes(4));
                        return Duration(duration, timescale);
                    }
                }

                position += size;
            }

            throw new InvalidDataException("MPEG-4 file without a movie header");
        }

        private static TimeSpan Duration(ulong units, uint timescale)
        {
            // A zero scale would make the division below a division by zero.
            if (timescale == 0)
            {
                throw new InvalidDataException("MPEG-4 time scale is zero");
            }

            // For the file written above, 40,000 units at a scale of 16,000 give 2.5 s.
            return TimeSpan.FromSeconds(units / (double)timescale);
        }

        /// <summary>
        /// The 4-byte big-endian size includes the 8 header bytes. The type must be exactly 4 ASCII
        /// characters, hence "url " with a space.
        /// </summary>
        private static byte[] Box(string type, params byte[][] content)
        {
            var body = Concat(content);
            return Concat(U32((uint)(body.Length + 8)), Ascii(type), body);
        }

        /// <summary>
        /// Puts one word before the content: the version in the top byte and the flags in the low
        /// 24 bits, so flags 7 gives 0x00000007.
        /// </summary>
        private static byte[] FullBox(string type, byte version, uint flags, params byte[][] content)
            => Box(type, Concat(U32(((uint)version << 24) | (flags & 0xFFFFFF))), Concat(content));

        /// <summary>
        /// MPEG-4 fields are big-endian, unlike the PCM samples.
        /// </summary>
        private static byte[] U32(uint value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            return bytes;
        }

        private static byte[] U16(ushort value)
        {
            var bytes = new byte[2];
            BinaryPrimitives.WriteUInt16BigEndian(bytes, value);
            return bytes;
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>
        /// Joins the parts in order. No parts give an empty array.
        /// </summary>
        private static byte[] Concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (var part in parts)
            {
                all.AddRange(part);
            }

            return all.ToArray();
        }
    }
}
