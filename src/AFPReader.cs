/*
 * Parses a binary model stream into an AFPFile. Read calls LoadHeaders to skip the optional afp
 * and aqo headers and get the next four-byte tag, which must be VTBF. It then reads the VTBF
 * fields, and LoadChunks hands each vtc0 chunk payload to a parser chosen by its subtype tag.
 * Every step reads from the one shared BinaryReader at its current position, so the steps must run
 * in this order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Models;

namespace Models.Aqo
{
	public class AFPReader : IDisposable
	{
		public BinaryReader Reader { get; set; }

		public AFPReader(string file)
		{
			Reader = new BinaryReader(File.OpenRead(file));
		}

		public AFPReader(Stream s)
		{
			Reader = new BinaryReader(s);
		}

		public void Dispose()
		{
			if (Reader != null)
			{
				Reader.Dispose();
				Reader = null;
			}
		}

		public AFPFile Read()
		{
			var br = this.Reader;
			var data = new AFPFile();
			var t = LoadHeaders(data);

			// FileName is filled only when the reader wraps a FileStream; other streams leave it
			// unset.
			if (Reader.BaseStream is FileStream)
			{
				data.FileName = ((FileStream)Reader.BaseStream).Name;
			}

			switch (t)
			{
				case "VTBF":
					data.VTBF = t;
					data.Unknown1 = br.ReadUInt32();
					data.AQGF = Encoding.ASCII.GetString(br.ReadBytes(4));
					data.Unknown2 = br.ReadUInt32();
					Assert(data.Unknown2 == 0x4C000001);
					LoadChunks(data);
					break;
				default:
					throw new FormatException("無効なファイル形式です");
			}

			data.Dictionary = data.AsDictionary();

			return data;
		}

		string LoadHeaders(AFPFile data)
		{
			var br = this.Reader;
			var t = Encoding.ASCII.GetString(br.ReadBytes(4));
			// Both the afp and aqo headers are optional and are checked in that order; whatever
			// tag follows them is returned for Read to dispatch on.
			if (t == @"afp" + "\0")
			{
				data.afp = t;
				data.Unknown0 = br.ReadBytes(44);
				data.Size1 = br.ReadUInt32();
				data.Size2 = br.ReadUInt32();
				data.Size3 = br.ReadUInt32();

				t = Encoding.ASCII.GetString(br.ReadBytes(4));
			}
			if (t == @"aqo" + "\0")
			{
				data.aqo = t;

				t = Encoding.ASCII.GetString(br.ReadBytes(4));
			}
			return t;
		}

		void LoadChunks(AFPFile data)
		{
			var br = this.Reader;
			// When Size1 is zero, as it is without an afp header, chunks run to the stream's end.
			// Otherwise, for example with Size1 1000 and the stream at 80, end is 1064 and chunks
			// are read while the position is below 1048.
			var end = data.Size1 == 0 ? br.BaseStream.Length : data.Size1 + br.BaseStream.Position - 16;
			while (br.BaseStream.Position < end - 16)
			{
				var d = new vtc0();
				d.Position = br.BaseStream.Position;
				d.Type = Encoding.ASCII.GetString(br.ReadBytes(4));
				d.Size = br.ReadInt32();
				d.SubType = Encoding.ASCII.GetString(br.ReadBytes(4));

				Assert(d.Type == @"vtc0");
				Assert(d.Size >= 4 && d.Size < 1024 * 1024 * 256);

				// Size counts the four SubType bytes already read, so the payload is Size minus 4;
				// the range check above keeps this count from going negative.
				d.Data = br.ReadBytes(d.Size - 4);

				switch (d.SubType)
				{
					case "ROOT":
						d.DataObj = new ROOT(d.Data);
						break;
					case "OBJC":
						d.DataObj = new OBJC(d.Data);
						break;
					case "VSET":
						d.DataObj = new VSET(d.Data);
						break;
					case "VTXE":
						d.DataObj = new VTXE(d.Data);
						break;
					case "VTXL":
						d.DataObj = new VTXL(d.Data);
						break;
					case "PSET":
						d.DataObj = new PSET(d.Data);
						break;
					case "MESH":
						d.DataObj = new MESH(d.Data);
						break;
					case "MATE":
						d.DataObj = new MATE(d.Data);
						break;
					case "REND":
						d.DataObj = new REND(d.Data);
						break;
					case "SHAD":
						d.DataObj = new SHAD(d.Data);
						break;
					case "SHAP":
						d.DataObj = new SHAP(d.Data);
						break;
					case "TSTA":
						d.DataObj = new TSTA(d.Data);
						break;
					case "TSET":
						d.DataObj = new TSET(d.Data);
						break;
					case "TEXF":
						d.DataObj = new TEXF(d.Data);
						break;
					case "UNRM":
						d.DataObj = new UNRM(d.Data);
						break;
					case "NDTR":
						d.DataObj = new NDTR(d.Data);
						break;
					case "NODE":
						d.DataObj = new NODE(d.Data);
						break;
					case "NODO":
						d.DataObj = new NODO(d.Data);
						break;
					default:
						throw new Exception();
				}
				data.VTC0.Add(d);
			}
		}

		public static void Assert(bool b)
		{
			if (!b) { throw new Exception(); }
		}
	}



}
