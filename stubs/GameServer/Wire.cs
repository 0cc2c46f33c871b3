// Stand-in for the game server's side of the wire: the framing NetworkManager uses on its socket and the
// small protobuf-style message encoding that the game's Lua protocol helper (assets/lua/protocol/
// protocolhelper.lua) writes and reads.
//
// Frame:   [4-byte big-endian body length][4-byte big-endian proto id][body]
// Body:    protobuf wire format, fields as (field number << 3 | wire type) varint keys;
//          wire type 0 = varint (int32/int64/bool; negatives as 10-byte two's complement),
//          wire type 2 = length-delimited (string, bytes, embedded message). Repeated fields repeat the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
    /// <summary>One frame: the proto id and its encoded body.</summary>
    public sealed class Frame
    {
        public int ProtoId;
        public byte[] Body;
        public Frame(int protoId, byte[] body) { ProtoId = protoId; Body = body ?? new byte[0]; }

        /// <summary>Largest body accepted; anything bigger means the stream is out of step.</summary>
        public const int MaxBody = 1 << 20;

        public static byte[] Encode(int protoId, byte[] body)
        {
            body = body ?? new byte[0];
            byte[] buf = new byte[8 + body.Length];
            WriteInt(buf, 0, body.Length);
            WriteInt(buf, 4, protoId);
            Buffer.BlockCopy(body, 0, buf, 8, body.Length);
            return buf;
        }

        /// <summary>Reads one frame; null at a clean end of stream. Throws on a cut or malformed frame.</summary>
        public static Frame Read(Stream s)
        {
            byte[] head = new byte[8];
            int got = s.ReadAtLeast(head, 8, false);
            if (got == 0) return null;
            if (got < 8) throw new EndOfStreamException("frame header cut");
            int len = ReadInt(head, 0);
            if (len < 0 || len > MaxBody) throw new InvalidDataException("bad frame length " + len);
            byte[] body = new byte[len];
            if (s.ReadAtLeast(body, len, false) < len) throw new EndOfStreamException("frame body cut");
            return new Frame(ReadInt(head, 4), body);
        }

        static void WriteInt(byte[] b, int off, int v)
        {
            b[off] = (byte)(v >> 24); b[off + 1] = (byte)(v >> 16); b[off + 2] = (byte)(v >> 8); b[off + 3] = (byte)v;
        }
        static int ReadInt(byte[] b, int off) { return (b[off] << 24) | (b[off + 1] << 16) | (b[off + 2] << 8) | b[off + 3]; }
    }

    /// <summary>A decoded message: the raw values of each field number, in arrival order.</summary>
    public sealed class WireMessage
    {
        readonly Dictionary<int, List<object>> m_fields = new Dictionary<int, List<object>>();

        public static WireMessage Decode(byte[] data)
        {
            WireMessage m = new WireMessage();
            int pos = 0;
            data = data ?? new byte[0];
            while (pos < data.Length)
            {
                ulong key = ReadVarint(data, ref pos);
                int field = (int)(key >> 3), type = (int)(key & 7);
                object v;
                switch (type)
                {
                    case 0: v = ReadVarint(data, ref pos); break;
                    case 2:
                        {
                            int len = (int)ReadVarint(data, ref pos);
                            if (len < 0 || pos + len > data.Length) throw new InvalidDataException("length-delimited field past the end");
                            byte[] b = new byte[len];
                            Buffer.BlockCopy(data, pos, b, 0, len);
                            pos += len;
                            v = b;
                            break;
                        }
                    case 1: pos += 8; continue;
                    case 5: pos += 4; continue;
                    default: throw new InvalidDataException("wire type " + type);
                }
                List<object> l;
                if (!m.m_fields.TryGetValue(field, out l)) m.m_fields[field] = l = new List<object>();
                l.Add(v);
            }
            return m;
        }

        object Last(int field) { List<object> l; return m_fields.TryGetValue(field, out l) ? l[l.Count - 1] : null; }

        public long Long(int field) { object v = Last(field); return v is ulong ? (long)(ulong)v : 0; }
        public int Int(int field) { return (int)Long(field); }
        public byte[] Bytes(int field) { return Last(field) as byte[] ?? new byte[0]; }
        public string Str(int field) { return Encoding.UTF8.GetString(Bytes(field)); }

        internal static ulong ReadVarint(byte[] data, ref int pos)
        {
            ulong r = 0;
            for (int shift = 0; shift < 70; shift += 7)
            {
                if (pos >= data.Length) throw new InvalidDataException("varint past the end");
                byte b = data[pos++];
                r |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return r;
            }
            throw new InvalidDataException("varint too long");
        }
    }

    /// <summary>Builds a message body field by field.</summary>
    public sealed class WireWriter
    {
        readonly MemoryStream m_out = new MemoryStream();

        public WireWriter Long(int field, long v) { Key(field, 0); Varint((ulong)v); return this; }
        public WireWriter Int(int field, int v) { return Long(field, v); }
        public WireWriter Bool(int field, bool v) { return Long(field, v ? 1 : 0); }
        public WireWriter Bytes(int field, byte[] v)
        {
            v = v ?? new byte[0];
            Key(field, 2); Varint((ulong)v.Length); m_out.Write(v, 0, v.Length); return this;
        }
        public WireWriter Str(int field, string v) { return Bytes(field, Encoding.UTF8.GetBytes(v ?? "")); }
        public WireWriter Message(int field, WireWriter m) { return Bytes(field, m.ToArray()); }
        public byte[] ToArray() { return m_out.ToArray(); }

        void Key(int field, int type) { Varint((ulong)((field << 3) | type)); }
        void Varint(ulong v)
        {
            while (v >= 0x80) { m_out.WriteByte((byte)(v | 0x80)); v >>= 7; }
            m_out.WriteByte((byte)v);
        }
    }
}
