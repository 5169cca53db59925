/*
 * Splits the parameters loaded by InitParams into NODOData records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Models.Aqo
{
	public class NODO : BaseData
	{
		public class NODOData : ParamSet
		{
		}

		public NODOData[] Data { get; set; }

		public NODO(byte[] data)
		{
			InitParams(data);
			this.Data = GenerateData.ToArray();
		}

		public IEnumerable<NODOData> GenerateData
		{
			get
			{
				NODOData d = new NODOData();
				// IDs 252 and 253 are skipped, 254 closes the current record, and any other ID
				// throws. For example, IDs 252, 254, 253 give two records, and the last record is
				// yielded even if it is empty.
				foreach (var p in Params)
				{
					switch (p.ID)
					{
						case 252:
						case 253:
							continue;
						case 254:
							yield return d;
                            d = new NODOData();
							break;
						default:
							throw new Exception();
					}
				}
				yield return d;
			}
		}
	}
}
