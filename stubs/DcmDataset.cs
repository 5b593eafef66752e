// Part of the stand-in NM writer (NovelSaveDcmNM): one DICOM data set, encoded in explicit VR
// little endian with its elements in ascending tag order and every value padded to even length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NovelSaveDcmFactory.NM
{
    internal class DcmDataset
    {
        private static readonly string[] LongVRs = { "OB", "OW", "OF", "SQ", "UT", "UN" };
        private readonly SortedDictionary<uint, byte[]> elements = new SortedDictionary<uint, byte[]>();

        /// <summary>Text values joined by backslashes (UTF-8); nothing is added when every value is null.</summary>
        public void Text(uint tag, string vr, params string[] values)
        {
            if (null != values && values.Any(v => null != v))
            {
                Add(tag, vr, Encoding.UTF8.GetBytes(string.Join("\\", values)));
            }
        }

        /// <summary>Unsigned 16-bit values; nothing is added for a null array.</summary>
        public void UShort(uint tag, params ushort[] values)
        {
            if (null != values)
            {
                Add(tag, "US", values.SelectMany(v => new[] { (byte)v, (byte)(v >> 8) }).ToArray());
            }
        }

        /// <summary>A sequence of defined length, one item a data set.</summary>
        public void Sequence(uint tag, IEnumerable<DcmDataset> items)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (DcmDataset item in items)
            {
                byte[] itemBytes = item.ToBytes();
                writer.Write((ushort)0xFFFE);
                writer.Write((ushort)0xE000);
                writer.Write((uint)itemBytes.Length);
                writer.Write(itemBytes);
            }
            Add(tag, "SQ", stream.ToArray());
        }

        public void Add(uint tag, string vr, byte[] value)
        {
            if (0 != value.Length % 2)
            {
                value = value.Append((byte)("UI" == vr || "OB" == vr ? 0 : ' ')).ToArray();
            }
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((ushort)(tag >> 16));
            writer.Write((ushort)tag);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            if (LongVRs.Contains(vr))
            {
                writer.Write((ushort)0);
                writer.Write((uint)value.Length);
            }
            else if (ushort.MaxValue < value.Length)
            {
                throw new InvalidDataException(string.Format("({0:X4},{1:X4}) is too long for VR {2}", tag >> 16, tag & 0xFFFF, vr));
            }
            else
            {
                writer.Write((ushort)value.Length);
            }
            writer.Write(value);
            elements[tag] = stream.ToArray();
        }

        public byte[] ToBytes()
        {
            MemoryStream stream = new MemoryStream();
            foreach (byte[] element in elements.Values)
            {
                stream.Write(element);
            }
            return stream.ToArray();
        }
    }
}
