/*
 * Packs the values of a row into bytes and back, for the program's export files and XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CMN
{
    /// <summary>
    /// Turns named or plain values into a byte array and back. Each value is written as a one-byte
    /// Kind tag followed by its data, and the matching read method undoes it.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// The tag values follow the member order, with Null being 0, so reordering or inserting
        /// members changes how bytes already packed are read back.
        /// </summary>
        private enum Kind : byte { Null, String, Int, UInt, Long, ULong, Bool, Double, Decimal, Date, Bytes, Time, Float, Short, Byte, SByte, UShort }

        /// <summary>
        /// The values named in fields (separated by spaces or commas; all when null) as bytes.
        /// </summary>
        public static byte[] PackRecord(Dictionary<string, object> values, string fields = null)
        {
            // When fields is given, names missing from values are dropped. For example, "date,
            // client x" splits on spaces and commas into date, client and x, and x is dropped when
            // values has no such key. A name listed twice is written twice, and unpacking keeps
            // its last value.
            string[] names = fields == null ? values.Keys.ToArray()
                : fields.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Where(values.ContainsKey).ToArray();
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
            // Layout: the name count as a four-byte int, then for each name its length-prefixed
            // UTF-8 text followed by its tagged value.
            w.Write(names.Length);
            foreach (string name in names)
            {
                w.Write(name);
                write(w, values[name]);
            }
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// Puts the packed values back into values; false when the bytes are not a packed record.
        /// </summary>
        public static bool UnpackRecord(Dictionary<string, object> values, byte[] data)
        {
            // Null or too-short bytes throw and give false, but values already holds whatever
            // names were read before the failure.
            try
            {
                BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    string name = r.ReadString();
                    values[name] = read(r);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Values (for instance alternating names and values) as bytes.
        /// </summary>
        public static byte[] PackTypeObjectList(object[] list)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
            // Same layout as PackRecord but without the names. CCNF.ImportFromNative passes
            // alternating names and values here, so the pairing lives only in the list order.
            w.Write(list.Length);
            foreach (object o in list) write(w, o);
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// The values packed by PackTypeObjectList; null when there are no bytes or they are not such a list.
        /// </summary>
        public static object[] UnpackTypeObjectList(byte[] data)
        {
            if (data == null) return null;
            try
            {
                BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
                // The stored count sizes the array; a negative count throws and, like empty bytes,
                // gives null.
                object[] list = new object[r.ReadInt32()];
                for (int i = 0; i < list.Length; i++) list[i] = read(r);
                return list;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The order of the tests decides the tag. A DTime or a DateTime is stored as
        /// DateTime.ToBinary under the one Date tag. A value of any other unlisted type is stored
        /// as its ToString text, so a char 'x' comes back as the string "x".
        /// </summary>
        private static void write(BinaryWriter w, object v)
        {
            if (v == null) w.Write((byte)Kind.Null);
            else if (v is string) { w.Write((byte)Kind.String); w.Write((string)v); }
            else if (v is int) { w.Write((byte)Kind.Int); w.Write((int)v); }
            else if (v is uint) { w.Write((byte)Kind.UInt); w.Write((uint)v); }
            else if (v is long) { w.Write((byte)Kind.Long); w.Write((long)v); }
            else if (v is ulong) { w.Write((byte)Kind.ULong); w.Write((ulong)v); }
            else if (v is short) { w.Write((byte)Kind.Short); w.Write((short)v); }
            else if (v is ushort) { w.Write((byte)Kind.UShort); w.Write((ushort)v); }
            else if (v is byte) { w.Write((byte)Kind.Byte); w.Write((byte)v); }
            else if (v is sbyte) { w.Write((byte)Kind.SByte); w.Write((sbyte)v); }
            else if (v is bool) { w.Write((byte)Kind.Bool); w.Write((bool)v); }
            else if (v is double) { w.Write((byte)Kind.Double); w.Write((double)v); }
            else if (v is float) { w.Write((byte)Kind.Float); w.Write((float)v); }
            else if (v is decimal) { w.Write((byte)Kind.Decimal); w.Write((decimal)v); }
            else if (v is global::DTime) { w.Write((byte)Kind.Date); w.Write(((global::DTime)v).Value.ToBinary()); }
            else if (v is DateTime) { w.Write((byte)Kind.Date); w.Write(((DateTime)v).ToBinary()); }
            else if (v is TimeSpan) { w.Write((byte)Kind.Time); w.Write(((TimeSpan)v).Ticks); }
            else if (v is byte[]) { w.Write((byte)Kind.Bytes); w.Write(((byte[])v).Length); w.Write((byte[])v); }
            else { w.Write((byte)Kind.String); w.Write(v.ToString()); }
        }

        private static object read(BinaryReader r)
        {
            // A Null tag, or a byte that names no Kind, gives null and reads nothing more.
            switch ((Kind)r.ReadByte())
            {
                case Kind.String: return r.ReadString();
                case Kind.Int: return r.ReadInt32();
                case Kind.UInt: return r.ReadUInt32();
                case Kind.Long: return r.ReadInt64();
                case Kind.ULong: return r.ReadUInt64();
                case Kind.Short: return r.ReadInt16();
                case Kind.UShort: return r.ReadUInt16();
                case Kind.Byte: return r.ReadByte();
                case Kind.SByte: return r.ReadSByte();
                case Kind.Bool: return r.ReadBoolean();
                case Kind.Double: return r.ReadDouble();
                case Kind.Float: return r.ReadSingle();
                case Kind.Decimal: return r.ReadDecimal();
                // Every Date comes back as a DTime, even when a plain DateTime was packed.
                case Kind.Date: return new global::DTime(DateTime.FromBinary(r.ReadInt64()));
                case Kind.Time: return new TimeSpan(r.ReadInt64());
                case Kind.Bytes: return r.ReadBytes(r.ReadInt32());
                default: return null;
            }
        }
    }
}
