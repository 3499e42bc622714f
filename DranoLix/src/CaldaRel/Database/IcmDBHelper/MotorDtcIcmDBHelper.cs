/*
 * Loads motor diagnostic tables from an IcmDB and turns raw trouble-code numbers into DtcData
 * records grouped by ECU. Each constructor lets the base class open the database, then fills three
 * lookups in turn: decoder rows per ECU, read-DTC commands per ECU and clear-DTC commands per ECU.
 * Each load sits in its own try, so a missing or unreadable table leaves only that lookup empty.
 * GetInfoFromIcmDB is the per-scan step: it rebuilds mEcuDtcDatasMapping from the caller's codes,
 * and ValuesMap hands out that same dictionary. GetDecoders and the EcuID field remember the last
 * non-zero ECU asked for.
 */
using CaldaRel.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CaldaRel.Database.IcmDBHelper
{
	
	public class MotorDtcIcmDBHelper: DtcIcmDBHelper
	{
		
		#region Field
		
		/// <summary>
		/// When true, a code with no matching row, or with rows only under other ECUs, is stored as
		/// an "Unknown" placeholder instead of being dropped.
		/// </summary>
		private bool isShowUnknownDTC = false;		
		/// <summary>
		/// Last non-zero ECU passed to GetDecoders; a later call with 0 falls back to it.
		/// </summary>
		protected uint EcuID;
		
		private bool IsShowUnknownDTC
		{
			get{return isShowUnknownDTC;}
			set{isShowUnknownDTC = value;}
		}
		
		#endregion
		
		#region Constuctor

		public MotorDtcIcmDBHelper(Stream stream, string fileName, string iso3CountryCodeStr = null,
			Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null,
			MultiLangIcmDBHelper patternMultiLangDb = null)
			: base(stream, fileName, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb)
		{
			
			Init();
			
			// Each loader throws when its table is missing, so catching them one by one lets the
			// later loaders still run.
			try
			{
				GetMotorDtcDecoderInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetClearDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
		}
		
		public MotorDtcIcmDBHelper(string dtcIcmDbPath, string iso3CountryCodeStr = null, Encoding encoding = null,
			MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
			:base(dtcIcmDbPath, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb)
		{
			Init();
			
			// Same three guarded loads as the stream constructor, in the same order.
			try
			{
				GetMotorDtcDecoderInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetClearDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
		}
		
		public MotorDtcIcmDBHelper(IcmDB dtcDB, string iso3CountryCodeStr = null, Encoding encoding = null,
			MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
			:base(dtcDB, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb)
		{
			Init();
			// Same three guarded loads as the other constructors, in the same order.
			try
			{
				GetMotorDtcDecoderInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
			
			try
			{
				GetClearDtcCommandInfo();
			}
			catch(Exception)
			{
				// Ignore
			}
		}

		
		#endregion
		
		#region Private Method
		
		private void Init()
		{
			
		}
		
		/// <summary>
		/// Empties every per-ECU dictionary before dropping the outer keys. The key list is copied
		/// with ToList because the loop writes to the dictionary it walks.
		/// </summary>
		protected void ClearMappingData()
		{
			if(mEcuDtcDatasMapping.Count > 0)
			{
				foreach(var key in mEcuDtcDatasMapping.Keys.ToList())
				{
					mEcuDtcDatasMapping[key].Clear();
					mEcuDtcDatasMapping[key] = null;
				}
				mEcuDtcDatasMapping.Clear();
			}
		}
		
		#endregion
		
		#region Protected Member Field
		
		/// <summary>
		/// Maps ECU id to (raw code to resolved DtcData). Each GetInfoFromIcmDB call rebuilds it,
		/// and ValuesMap exposes it live.
		/// </summary>
		protected Dictionary<uint, ConcurrentDictionary<int, DtcData>> mEcuDtcDatasMapping = new Dictionary<uint, ConcurrentDictionary<int, DtcData>>();
		/// <summary>
		/// Maps ECU id to the read-DTC commands listed for it, in table order.
		/// </summary>
		public Dictionary<uint, List<DtcCmdInfo>> DtcCmdsDict = new Dictionary<uint, List<DtcCmdInfo>>();
		public Dictionary<uint, List<DtcCmdInfo>> ClearDtcCmdsDict = new Dictionary<uint, List<DtcCmdInfo>>();
		
		#endregion
		
		#region Private Member Field

		/// <summary>
		/// Maps ECU id to decoder rows. GetMotorDtcDecoderInfo fills it and GetDecoders reads it.
		/// </summary>
		private Dictionary<uint, List<EcuDecoder>> MotorDtcDecodersMapping = new Dictionary<uint, List<EcuDecoder>>();

		#endregion
		
		#region Public Method
		
		/// <summary>
		/// Groups every DTC_CMD row under its ECU_ID. One DtcCmdInfo is reused as scratch: each row
		/// is cloned into the list and then cleared, so list entries never share an instance.
		/// Nothing empties DtcCmdsDict first, so entries build up across calls.
		/// </summary>
		public void GetDtcCommandInfo()
		{
			IcmDB.Table table = GetDtcCommandI18NTable();
			if(table == null)
			{
				throw new Exception("NO DTC_CMD TABLE.");
			}
			
			string[][] values = table.GetAll(TextEncoding);
			DtcCmdInfo dCInfo = new DtcCmdInfo();
			
			uint idx;
			uint tmpU;
			int tmpI;
			DtcType tmpDT;
			
			for(int i=0; i < values.Length; i++)
			{
				idx = table.GetFeildIndexByName("DTC_Cmd_ID");
				// A value that does not parse leaves 0, so such rows land under command 0 or ECU
				// 0.
				uint.TryParse(values[i][idx], out tmpU);
				dCInfo.DtcCmd = tmpU;
				
				idx = table.GetFeildIndexByName("ECU_ID");
				uint.TryParse(values[i][idx], out tmpU);
				dCInfo.EcuID = tmpU;
				
				idx = table.GetFeildIndexByName("DTC_Cmd_Name");
				dCInfo.DtcCmdName = values[i][idx];
				
				idx = table.GetFeildIndexByName("DTC_Type");
				uint.TryParse(values[i][idx], out tmpU);
				try
				{
					tmpDT = (DtcType)tmpU;
				}
				catch(Exception)
				{
					tmpDT = DtcType.None;
				}
				dCInfo.DtcType = tmpDT;
				
				// The decode-type column is optional. If anything in this block throws, the row is
				// still added, just without DtcDecodeTypeRawValue being set here.
				try
				{
					idx = table.GetFeildIndexByName(dtcDecodeType);
					tmpU = 0;
					
					string str = values[i][idx];
					// The value is normalised before parsing. " 0X1F " becomes "0x1f" and is read
					// as hex 31. "31" is read as decimal 31. Anything that does not parse gives 0.
					str = str.ToLower();
					str = Regex.Replace(str, @"\s+", string.Empty);
					
					if(str.StartsWith("0x"))
					{
						str = str.Replace("0x", "");
						int.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tmpI);
					}
					else
					{
						int.TryParse(str, out tmpI);
					}
					
					dCInfo.DtcDecodeTypeRawValue = tmpI ;
				}
				catch(Exception)
				{
					
				}
				
				uint tmpEcuId = dCInfo.EcuID;
				if(!DtcCmdsDict.ContainsKey(tmpEcuId))
				{
					DtcCmdsDict.Add(tmpEcuId, new List<DtcCmdInfo>());
				}
				DtcCmdsDict[tmpEcuId].Add(dCInfo.Clone() as DtcCmdInfo);
				dCInfo.Clear();
			}
			
			Console.WriteLine("DtcCmd Dict Count : " + DtcCmdsDict.Count);
		}
		
		/// <summary>
		/// Same row-to-ECU grouping as GetDtcCommandInfo, reading only the command id, ECU and name
		/// from CLEAR_DTC_CMD into ClearDtcCmdsDict.
		/// </summary>
		public void GetClearDtcCommandInfo()
		{
			IcmDB.Table table = GetClearDtcCommandI18NTable();
			if(table == null)
			{
				throw new Exception("NO CLEAR_DTC_CMD TABLE.");
			}
			
			string[][] values = table.GetAll(TextEncoding);
			DtcCmdInfo dCInfo = new DtcCmdInfo();
			
			uint idx;
			uint tmpU;
			for(int i=0; i < values.Length; i++)
			{
				idx = table.GetFeildIndexByName("DTC_Cmd_ID");
				uint.TryParse(values[i][idx], out tmpU);
				dCInfo.DtcCmd = tmpU;
				
				idx = table.GetFeildIndexByName("ECU_ID");
				uint.TryParse(values[i][idx], out tmpU);
				dCInfo.EcuID = tmpU;
				
				idx = table.GetFeildIndexByName("DTC_Cmd_Name");
				dCInfo.DtcCmdName = values[i][idx];
				
				uint tmpEcuId = dCInfo.EcuID;
				if(!ClearDtcCmdsDict.ContainsKey(tmpEcuId))
				{
					ClearDtcCmdsDict.Add(tmpEcuId, new List<DtcCmdInfo>());
				}
				ClearDtcCmdsDict[tmpEcuId].Add(dCInfo.Clone() as DtcCmdInfo);
				dCInfo.Clear();
			}
			
			Console.WriteLine("ClearDtcCmd Dict Count : " + ClearDtcCmdsDict.Count);
		}
		
		/// <param name="allEcuDtcDatas">
		/// K: EcuId
		/// V: List of DTC Data(int type)
		/// </param>
		public void GetInfoFromIcmDB(ref ConcurrentDictionary<uint, List<int>> allEcuDtcDatas, uint dataBytesPerBlock = 2)
		{
			
			// The DTC table is looked up once and kept in dtcTable. Without it the method returns
			// before clearing, so the previous results stay in place.
			if(dtcTable == null)
			{
				dtcTable = GetDtcI18NTable();
			}
			
			 if(dtcTable == null)
			 {
			 	return ;
			 }
			
			// Clear all datas
			ClearMappingData();
			
			string ecuIdStr = "";
			string dtcNumberStr = "";
			uint[] matchedIndices;
			uint matchedIndex = 0;
			uint tmpIndex = 0;
			uint tmpEcuId = 0;
			DtcData dtcData = new DtcData();
			// The outer loops work on ToList copies of the caller's keys and lists. For each code,
			// the method finds rows whose code column matches the padded hex text, keeps the first
			// of them whose ECU_ID text equals this ECU, and stores it by raw code.
			foreach(var ecuId in allEcuDtcDatas.Keys.ToList())
			{
				// ECU ids are compared as decimal text, so ECU 16 only matches a row whose ECU_ID
				// is exactly "16".
				ecuIdStr = string.Intern( ecuId.ToString().ToUpper());
				foreach(int dtcDataInt in allEcuDtcDatas[ecuId].ToList())
				{
					ConcurrentDictionary<int, DtcData> dtcDataDic = null;
					// Pads the code to two hex digits per byte: with dataBytesPerBlock 2 the
					// format is "X04", so 419 becomes "01A3".
					string dtcNumberFormater = string.Format("X0{0}", dataBytesPerBlock * 2);
					dtcNumberStr = string.Intern( dtcDataInt.ToString(dtcNumberFormater).ToUpper());
					
					// Search the dtc data from user's dtc number
					uint fieldIndex = dtcTable.GetFeildIndexByName(dtcCodeFieldStr);
					// The search is on the code column alone, so rows from any ECU can come back;
					// the ECU check below is what ties a row to this ECU.
					var indices = dtcTable.SearchField(dtcNumberStr, fieldIndex, IcmDB.SearchMode.Match, TextEncoding);
					if(indices == null || indices.Count() == 0)
					{
						// No matched row
						if(isShowUnknownDTC)
						{
							// The placeholder keeps the code visible as "0x" plus its padded hex,
							// for example "0x01A3".
							dtcData.DtcCodeForDisplay = "Unknown";
							dtcData.DtcName = "0x" + dtcNumberStr;
							
							if(!mEcuDtcDatasMapping.ContainsKey(ecuId))
							{
								mEcuDtcDatasMapping.Add( ecuId, new ConcurrentDictionary<int, DtcData>());
							}
							dtcDataDic = mEcuDtcDatasMapping[ecuId];
							if(!dtcDataDic.ContainsKey(dtcDataInt))
							{
								dtcDataDic.TryAdd(dtcDataInt, dtcData.Clone() as DtcData);
							}
							else
							{
								dtcDataDic[dtcDataInt] = dtcData.Clone() as DtcData;
							}
							dtcData.Clear();
						}
						
						// No processing!
						continue;
					}
					else
					{
						matchedIndices = indices.ToArray();
						if(matchedIndices == null || matchedIndices.Length == 0)
						{
							// No matched row
							// No processing!
							continue;
						}
					}
					
					foreach(uint matchedIndex2 in matchedIndices.ToList())
					{
						{
							matchedIndex = matchedIndex2;
							
							// Check the first field is Ecu_ID or Dtc_ID ??
							fieldIndex = dtcTable.GetFeildIndexByName(dtcEcuIdFieldStr);
							// A row from another ECU is skipped. With isShowUnknownDTC the code
							// gets a placeholder, which a later row that matches this ECU
							// overwrites.
							if(!dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding).Equals(ecuIdStr))
							{
								// No matched row
								if(isShowUnknownDTC)
								{
									if(!mEcuDtcDatasMapping.ContainsKey(ecuId))
									{
										mEcuDtcDatasMapping.Add( ecuId, new ConcurrentDictionary<int, DtcData>());
									}
									dtcDataDic = mEcuDtcDatasMapping[ecuId];
									if((!dtcDataDic.ContainsKey(dtcDataInt)) || (!dtcDataDic[dtcDataInt].Equals("Unknown")))
									{
										dtcData.DtcCodeForDisplay = "Unknown";
										dtcData.DtcName = "0x" + dtcNumberStr;
										if(!dtcDataDic.ContainsKey(dtcDataInt))
										{
											dtcDataDic.TryAdd(dtcDataInt, dtcData.Clone() as DtcData);
										}
										else
										{
											dtcDataDic[dtcDataInt] = dtcData.Clone() as DtcData;
										}
										dtcData.Clear();
									}
								}
								
								// No processing!
								continue;
							}
							
							// *** MATCHED !! ***
							// Save the data into our map ...
							tmpIndex = 0;
							tmpEcuId = 0;
							
							fieldIndex = dtcTable.GetFeildIndexByName(dtcEcuIdFieldStr);
							// The ECU id is read back from the matched row, whose text has just
							// been checked against ecuId.
							uint.TryParse(dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding), out tmpEcuId);
							dtcData.EcuId = tmpEcuId;
							
							dtcData.DtcHexNumber = dtcDataInt;
							
							fieldIndex = dtcTable.GetFeildIndexByName(dtcNameFieldStr);
							dtcData.DtcName = dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding);
							
							fieldIndex = dtcTable.GetFeildIndexByName(dtcCodeDisplayFieldStr);
							dtcData.DtcCodeForDisplay = dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding);
							
							fieldIndex = dtcTable.GetFeildIndexByName(dtcImgName);
							dtcData.ImgName = dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding);
							
							// Same optional, normalised decode-type parse as in GetDtcCommandInfo,
							// but into a uint.
							try
							{
								fieldIndex = dtcTable.GetFeildIndexByName(dtcDecodeType);
								tmpIndex = 0;
								
								string str = dtcTable.GetItemAt(matchedIndex, fieldIndex, TextEncoding);
								str = str.ToLower();
								str = Regex.Replace(str, @"\s+", string.Empty);
								
								if(str.StartsWith("0x"))
								{
									str = str.Replace("0x", "");
									uint.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tmpIndex);
								}
								else
								{
									uint.TryParse(str, out tmpIndex);
								}
								
								dtcData.DtcDecodeTypeRawValue = tmpIndex;
							}
							catch(Exception)
							{
								
							}
							
							
							// Runs after all table fields are filled, just before the record is
							// cloned into the map.
							SearchAndReplaceMultiLangStr(dtcData);
							
							if(!mEcuDtcDatasMapping.ContainsKey(ecuId))
							{
								mEcuDtcDatasMapping.Add( ecuId, new ConcurrentDictionary<int, DtcData>());
							}
							dtcDataDic = mEcuDtcDatasMapping[ecuId];
							if((!dtcDataDic.ContainsKey(dtcDataInt)))
							{
								dtcDataDic.TryAdd(dtcDataInt, dtcData.Clone() as DtcData);
							}
							else
							{
								dtcDataDic[dtcDataInt] = dtcData.Clone() as DtcData;
							}
							// Clearing the scratch record keeps this code's fields from carrying
							// into the next one.
							dtcData.Clear();
							
							// Only the first row that matches this ECU is used.
							break;
						}
					}
				}
			}
			
			// No DTC Handle
			dtcData.DtcHexNumber = 0;
			// Every ECU key from the input whose dictionary ends up empty gets this record under
			// key 0. That includes an ECU whose codes all went unmatched.
			dtcData.DtcName = "No Trouble Code.";
			dtcData.DtcCodeForDisplay = "No DTC";
			dtcData.ImgName = "img_p0000";
			
			foreach(var ecuId in allEcuDtcDatas.Keys.ToList())
			{
				if(!mEcuDtcDatasMapping.ContainsKey(ecuId))
				{
					mEcuDtcDatasMapping.Add( ecuId, new ConcurrentDictionary<int, DtcData>());
				}
				ConcurrentDictionary<int, DtcData> dtcDataDic = mEcuDtcDatasMapping[ecuId];
				if(dtcDataDic.Count == 0)
				{
					if(!dtcDataDic.ContainsKey(0))
					{
						dtcDataDic.TryAdd(0, dtcData.Clone() as DtcData);
					}
					else
					{
						dtcDataDic[0] = dtcData.Clone() as DtcData;
					}
				}
			}
			dtcData.Clear();
			dtcData = null;
		}
		
		/// <summary>
		/// Returns the live dictionary, so the next GetInfoFromIcmDB or Clear call changes what
		/// callers hold.
		/// </summary>
		public Dictionary<uint, ConcurrentDictionary<int, DtcData>> ValuesMap
		{
			get{return mEcuDtcDatasMapping;}
		}
		
		public override void Clear()
		{
			ClearMappingData();
		}
		
		#endregion

		#region Private Method

		private IcmDB.Table GetMotorVinDecoderInfoI18NTable()
		{
			return GetI18NTable("DECODER");
		}
		
		private void ClearMotorDtcDecoderMapping()
		{
			if(MotorDtcDecodersMapping.Count > 0)
			{
				foreach(var lst in MotorDtcDecodersMapping.Values.ToList())
				{
					foreach(EcuDecoder item in lst.ToList())
					{
						item.Clear();
					}
				}
				MotorDtcDecodersMapping.Clear();
			}
		}

		private void GetMotorDtcDecoderInfo()
		{
			// Previous decoder lists are emptied first, so a reload replaces them rather than
			// appending.
			ClearMotorDtcDecoderMapping();
			
			IcmDB.Table table = GetMotorVinDecoderInfoI18NTable();
			if(table == null)
			{
				throw new Exception("NO DECODER TABLE.");
			}

			// Rows here are read with a null encoding, unlike the other tables, which use
			// TextEncoding.
			string[][] values = table.GetAll(null);
			EcuDecoder decoder = new EcuDecoder();

			uint idx;
			uint tmpU = 0;
			int tmpI = 0;
			for(int i = 0; i < values.Length; i++)
			{
				// Block_Length is optional. A throw on any other column skips the row without
				// adding a decoder.
				try
				{
					idx = table.GetFeildIndexByName("ECU_ID");
					string ecuIDStr = values[i][idx];
					if(TextEncoding == Encoding.Unicode)
					{
						byte[] bytes = Encoding.ASCII.GetBytes(ecuIDStr);
						ecuIDStr = Encoding.ASCII.GetString(Encoding.Convert(Encoding.Unicode, Encoding.ASCII, bytes));
					}
					uint.TryParse(ecuIDStr, out tmpU);
					decoder.EcuID = tmpU;
					try{
						idx = table.GetFeildIndexByName("Block_Length");
						int.TryParse(values[i][idx], out tmpI);
						decoder.BlockLength = tmpI;
					}
					catch(Exception){}
					idx = table.GetFeildIndexByName("Start_Position");
					int.TryParse(values[i][idx], out tmpI);
					decoder.StartPosition = tmpI;
					idx = table.GetFeildIndexByName("Data_Length");
					int.TryParse(values[i][idx], out tmpI);
					decoder.DataLength = tmpI;
				}
				catch (Exception)
				{
					continue;
				}

				if (!MotorDtcDecodersMapping.ContainsKey(decoder.EcuID))
				{
					MotorDtcDecodersMapping.Add(decoder.EcuID, new List<EcuDecoder>());
				}
				// A clone is stored so the scratch decoder can be cleared and reused for the next
				// row; one ECU can hold several decoders.
				MotorDtcDecodersMapping[decoder.EcuID].Add(decoder.Clone() as EcuDecoder);

				decoder.Clear();
			}

			Console.WriteLine("Decoder EcuId Count : " + MotorDtcDecodersMapping.Count);
			foreach (var ecuId in MotorDtcDecodersMapping.Keys.ToList())
			{
				Console.WriteLine("EcuId : {0} , Contain Decoders : {1}", ecuId, MotorDtcDecodersMapping[ecuId].Count);
			}
		}
		
		/// <summary>
		/// Return <c> Null </c> if <paramref name="ecuId"/> is invalid.
		/// </summary>
		/// <param name="ecuId"></param>
		/// <returns></returns>
		public List<EcuDecoder> GetDecoders(uint ecuId)
		{
			// Check whether the EcuId is the same as currentEcuID.
			if (ecuId != 0 && EcuID != ecuId)
			{
				// A non-zero id becomes the remembered ECU and 0 reuses it. After GetDecoders(5),
				// GetDecoders(0) still returns ECU 5's list.
				EcuID = ecuId;
			}

			// Null when no ECU has been remembered yet.
			if (EcuID == 0)
			{
				return null;
			}

			if (MotorDtcDecodersMapping.ContainsKey(EcuID))
			{
				// The stored list itself is returned, so changes made by the caller show up in
				// later calls.
				return MotorDtcDecodersMapping[EcuID];
			}

			return null;
		}
		
		#endregion
	}
	
}
