/*
 * Stores diagnostic results in two places: PelvetroSqlite writes to a local SQLite file through
 * sqlite-net, and PelvetroSchema writes to a MySQL server. Both record interface versions, vehicle
 * sessions, live-data values and trouble codes, tagged with a session ID, an ECU ID and a
 * timestamp. The dictionary-based local live-data writer buffers rows across calls and writes them
 * only when a batch is flushed. The MySQL methods open one shared connection on demand, leave it
 * open and return -1 on a MySqlException.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.Concurrent;


namespace DranoLix.SRC
{
	public class PelvetroSqlite {
		/// <summary>
		/// InterfaceSN is the primary key, so InsertOrReplace with an existing serial overwrites
		/// that row instead of adding one.
		/// </summary>
		public class InterfaceInfo {
			[PrimaryKey]
			public string InterfaceSN { get; set; }
			public string FW_Version { get; set; }
			public string SW_Version { get; set; }
		}

		/// <summary>
		/// SQLite assigns ID on insert and writes it back into the object; PutVehicleInfo returns
		/// it as the session ID.
		/// </summary>
		public class VehicleInfo {
			[PrimaryKey, AutoIncrement]
			public int ID { get; set; }
			public string InterfaceSN { get; set; }
			public int EcuID { get; set; }
			public string ModCode { get; set; }
			public string Brand { get; set; }
			public string VehicleName { get; set; }
			public long DiagTimestamp { get; set; }
		}

		/// <summary>
		/// No primary key is declared, so ID is whatever the caller passes and many rows may share
		/// it, for example one per value in a batch.
		/// </summary>
		public class LvDataSql {
			public int ID { get; set; }
			public int EcuID { get; set; }
			public int LV_ID { get; set; }
			public float LV_Val { get; set; }
			public long DiagTimestamp { get; set; }
		}
		/// <summary>
		/// ID is caller-supplied here too; a list of codes yields one row per code, all with the
		/// same ID, ECU and timestamp.
		/// </summary>
		public class DtcDataSql {
			public int ID { get; set; }
			public int EcuID { get; set; }
			public int HexCode { get; set; }
			public long DiagTimestamp { get; set; }
		}

		private string dbName = "PELVETRO_SCHEMA";
		private string dbPath;
		private SQLite.SQLiteConnection db;

		/// <summary>
		/// Call counter for the buffered PutLvDataSql overload. Any value of 50 or more, like the
		/// initial 500, makes the next call start a fresh batch.
		/// </summary>
		private int LVDataInListTimes = 500;
		private List<LvDataSql> LvDatas = new List<LvDataSql>();
		long LvDataStartTimeStamp;

		/// <summary>
		/// Creates the PELVETRO_DB folder under external storage if absent, opens the .db3 file
		/// there and creates any of the four tables not yet present.
		/// </summary>
		public PelvetroSqlite() {
			var PELVETRO_DB_Path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/PELVETRO_DB";
			Java.IO.File sdCartRootPath = new Java.IO.File(PELVETRO_DB_Path);

			if (!sdCartRootPath.Exists())
				sdCartRootPath.Mkdirs();

			dbPath = System.IO.Path.Combine(PELVETRO_DB_Path, dbName + ".db3");
			db = new SQLite.SQLiteConnection(dbPath, true);
			db.CreateTable<InterfaceInfo>();
			db.CreateTable<VehicleInfo>();
			db.CreateTable<LvDataSql>();
			db.CreateTable<DtcDataSql>();

		}

		public void PutInterfaceInfo(string SN, string FW, string SW) {
			InterfaceInfo info = new InterfaceInfo {
				InterfaceSN = SN, FW_Version = FW, SW_Version = SW
			};
			db.InsertOrReplace(info);

			int count = db.ExecuteScalar<int>("select count(*) from InterfaceInfo");
			Console.WriteLine(String.Format("Found '{0}' InterfaceInfo items.", count)); 
		}

		/// <summary>
		/// Upserts two fixed interface rows with serials "5" and "6", then prints every stored
		/// serial to the console.
		/// </summary>
		public void GetsInterfaceInfo() {
			IEnumerable<InterfaceInfo> results = Enumerable.Empty<InterfaceInfo>();
			var InterfaceList = new List<InterfaceInfo> ();
			InterfaceList.Add (new InterfaceInfo { InterfaceSN = "5", FW_Version="FW", SW_Version="SW" });
			InterfaceList.Add (new InterfaceInfo { InterfaceSN = "6", FW_Version="FW", SW_Version="SW" });
			foreach (var iface in InterfaceList)
				db.InsertOrReplace (iface);

			var info = db.Table<InterfaceInfo>().ToList();
			foreach (var item in info) {
				System.Console.WriteLine ("InterfaceSN: " + item.InterfaceSN);

			}
		}

		public int PutVehicleInfo(string interfaceSN, int ecuID, string modCode, string brand, string vehicleName, long diagTimestamp) {
			VehicleInfo vInfo = new VehicleInfo { 
				InterfaceSN = interfaceSN, EcuID = ecuID, ModCode = modCode,
				Brand = brand, VehicleName = vehicleName, DiagTimestamp = diagTimestamp 
			};
			// Insert returns the number of rows added. On 1 the generated ID is already in vInfo;
			// otherwise 0 is returned.
			if(db.Insert(vInfo).Equals(1))
				return vInfo.ID;
			else 
				return 0;
		}

		public void PutDtcDataSql(int id, int ecuID, int hexCode, long diagTimestamp) {
			DtcDataSql DTCD = new DtcDataSql {
				ID = id, EcuID = ecuID, 
				HexCode = hexCode, DiagTimestamp = diagTimestamp
			};
			db.Insert (DTCD);
		}

		public void PutDtcDataSql(int id, int ecuID, List<int> hexCode, long diagTimestamp) {
			// Closes and reopens the connection on the same file before each list insert,
			// replacing the db field.
			db.Close ();
			db = new SQLiteConnection(dbPath, true);
			var DTCDList = new List<DtcDataSql> ();
			foreach (var code in hexCode) {
				DTCDList.Add (new DtcDataSql {
						ID = id, EcuID = ecuID, 
						HexCode = code, DiagTimestamp = diagTimestamp
					}
				);
			}
			// All codes go in within one transaction; an empty list inserts nothing.
			db.BeginTransaction ();
			db.InsertAll (DTCDList,true);
			db.Commit ();
		}

		public void PutLvDataSql(int id, int ecuID, int lv_id, float lv_val, long diagTimestamp) {
			LvDataSql LVD = new LvDataSql {
					ID = id, EcuID = ecuID, LV_ID = lv_id, 
					LV_Val = lv_val, DiagTimestamp = diagTimestamp
			};
			db.Insert (LVD);

		}

		/// <summary>
		/// Adds one buffered row per dictionary entry. The buffer is written once 50 calls have
		/// built up, or once the timestamp is 1000 or more past the batch start. Example: a call at
		/// T=0 clears the buffer and leaves the count at 1; calls at T=100…900 keep buffering; a
		/// call at T=1000 writes every row and sets the count to 500. The next call then clears the
		/// buffer and starts a new batch. Rows of an unfinished batch exist only in memory.
		/// </summary>
		public void PutLvDataSql(int id, int ecuID, ConcurrentDictionary<int, float> LvValues, 
								 long diagTimestamp) {
			db.Close ();
			db = new SQLiteConnection(dbPath, true);
			if (LVDataInListTimes >= 50) {
				LvDatas.Clear ();	
				LVDataInListTimes = 0;
				LvDataStartTimeStamp = diagTimestamp;
			}

			foreach (var lv in LvValues) {
				this.LvDatas.Add (new LvDataSql {
						ID = id, EcuID = ecuID, LV_ID = lv.Key, 
						LV_Val = lv.Value, DiagTimestamp = diagTimestamp
					}
				);
			}
			LVDataInListTimes++;
			if (LVDataInListTimes >= 50 || diagTimestamp - LvDataStartTimeStamp >= 1000) {

				db.InsertAll (LvDatas,true);
				// Marks the batch as written, so the next call clears the list instead of
				// inserting the same rows again.
				LVDataInListTimes = 500;
			}
		}

	} // end of SQLite

	public class PelvetroSchema {

		private string dbHost = DataModel.ExternalDbHost;
		private string dbUser = DataModel.ExternalDbUser;
		private string dbPass = DataModel.ExternalDbPass;
		private string dbName = "PELVETRO_SCHEMA";

		/// <summary>
		/// MySQL REPLACE deletes any row with the same unique key before inserting, so a repeated
		/// serial updates its versions.
		/// </summary>
		private static string sqlInterfaceInfo = " REPLACE into INTERFACE_INFO ( InterfaceSN, FW_Version, SW_Version) "+
													" VALUES ( @InterfaceSN, @FW_Version, @SW_Version)";

		/// <summary>
		/// Copies Brand and VehicleName from MOD_CODE_INFO for the matching ECU and mod code; if
		/// nothing matches, no row is inserted.
		/// </summary>
		private static string sqlVehicleInfo = 
			"insert into VEHICLE_INFO (InterfaceSN, EcuID, ModCode, Brand, VehicleName, DiagTimestamp) "+
			" SELECT @InterfaceSN,@EcuID,@ModCode, Brand, VehicleName, @DiagTimestamp "+
			" FROM MOD_CODE_INFO "+
			" WHERE  EcuID = @EcuID "+
			" AND  ModCode = @ModCode";

		private static string sqlVehicleInfoAll =
			"insert into VEHICLE_INFO (InterfaceSN, EcuID, ModCode, Brand, VehicleName, DiagTimestamp) " +
			" VALUES (@InterfaceSN,@EcuID,@ModCode, @Brand, @VehicleName, @DiagTimestamp )";

		private static string sqlLVDataAll = "insert into LV_DATA  (ID,EcuID,LV_ID,LV_Val,DiagTimestamp) VALUES ";

		private static string sqlLVData = 
				"insert into LV_DATA  (ID,EcuID,LV_ID,LV_Val,DiagTimestamp) "+
				" VALUES (@ID,@EcuID,@LV_ID,@LV_Val,@DiagTimestamp)";

		private static string sqlDTCData = 
				"insert into DTC_DATA  (ID,EcuID,HexCode,DiagTimestamp) "+
					" VALUES (@ID,@EcuID,@HexCode,@DiagTimestamp)";

		private MySql.Data.MySqlClient.MySqlConnection conn;

		/// <summary>
		/// Only builds the connection string (port 3306, utf8); the first Add call opens the
		/// connection.
		/// </summary>
		public PelvetroSchema() {
			string strConn = "server=" + dbHost + ";port=3306;database=" + dbName + ";user id=" + dbUser 
			                      + ";password=" + dbPass + ";charset=utf8";
			conn = new MySql.Data.MySqlClient.MySqlConnection (strConn);
		}

		public int AddInterfaceInfo(string InterfaceSN, string FW_Version, string SW_Version){
			try
			{
				if(conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				MySql.Data.MySqlClient.MySqlCommand command = new MySql.Data.MySqlClient.MySqlCommand(sqlInterfaceInfo, conn);
				command.Parameters.AddWithValue("@InterfaceSN", InterfaceSN);
				command.Parameters.AddWithValue("@FW_Version", FW_Version);
				command.Parameters.AddWithValue("@SW_Version", SW_Version);

				command.ExecuteNonQuery();
			}
			catch (MySql.Data.MySqlClient.MySqlException ex)
			{
				Console.WriteLine(ex.ToString());return (-1);
			}

			return (0);
		}

		public int AddVehicleInfo(string InterfaceSN, int EcuID, string ModCode, string Brand, string VehicleName, long DiagTimestamp){
			try
			{
				if(conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				MySql.Data.MySqlClient.MySqlCommand command; 
				// Mod codes shorter than 20 characters take the lookup insert and ignore the Brand
				// and VehicleName arguments, so "A12" takes its names from MOD_CODE_INFO. Longer
				// codes insert the given names directly. A null ModCode throws here, outside the
				// MySqlException catch.
				if (ModCode.Length < 20) {
					command = new MySql.Data.MySqlClient.MySqlCommand (sqlVehicleInfo, conn);
					command.Parameters.AddWithValue ("@InterfaceSN", InterfaceSN);
					command.Parameters.AddWithValue ("@EcuID", EcuID);
					command.Parameters.AddWithValue ("@ModCode", ModCode);
					command.Parameters.AddWithValue ("@DiagTimestamp", DiagTimestamp);
				} else {
					command = new MySql.Data.MySqlClient.MySqlCommand (sqlVehicleInfoAll, conn);
					command.Parameters.AddWithValue ("@InterfaceSN", InterfaceSN);
					command.Parameters.AddWithValue ("@EcuID", EcuID);
					command.Parameters.AddWithValue ("@ModCode", ModCode);
					command.Parameters.AddWithValue ("@Brand", Brand);
					command.Parameters.AddWithValue ("@VehicleName", VehicleName);
					command.Parameters.AddWithValue ("@DiagTimestamp", DiagTimestamp);
				}

				command.ExecuteNonQuery();
				// LastInsertedId, the key MySQL generated for the inserted row, is narrowed to int
				// and returned.
				return ((int)command.LastInsertedId);
			}
			catch (MySql.Data.MySqlClient.MySqlException ex)
			{
				Console.WriteLine(ex.ToString());return (-1);
			}
		}

		public int AddLVData(int ID, int EcuID, int LV_ID, double LV_Val, long DiagTimestamp){
			try
			{
				if(conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				MySql.Data.MySqlClient.MySqlCommand command = new MySql.Data.MySqlClient.MySqlCommand(sqlLVData, conn);
				command.Parameters.AddWithValue("@ID", ID);
				command.Parameters.AddWithValue("@EcuID", EcuID);
				command.Parameters.AddWithValue("@LV_ID", LV_ID);
				command.Parameters.AddWithValue("@LV_Val", LV_Val);
				command.Parameters.AddWithValue("@DiagTimestamp", DiagTimestamp);

				command.ExecuteNonQuery();
			}
			catch (MySql.Data.MySqlClient.MySqlException ex)
			{
				Console.WriteLine(ex.ToString());return (-1);
			}

			return (0);
		}

		/// <summary>
		/// The argument is appended straight after VALUES. It must be one or more parenthesised
		/// tuples in LV_DATA column order, for example "(7,1,20,3.5,1000),(7,1,21,80,1000)".
		/// </summary>
		public int AddLVData(string sql){
			
			try
			{
				if(conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				MySql.Data.MySqlClient.MySqlCommand command = new MySql.Data.MySqlClient.MySqlCommand(sqlLVDataAll+sql, conn);

				command.ExecuteNonQuery();
			}
			catch (MySql.Data.MySqlClient.MySqlException ex)
			{
				Console.WriteLine(ex.ToString());return (-1);
			}

			return (0);
		}
		public int AddDTCData(int ID, int EcuID, int HexCode, long DiagTimestamp){
			try
			{
				if(conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				MySql.Data.MySqlClient.MySqlCommand command = new MySql.Data.MySqlClient.MySqlCommand(sqlDTCData, conn);
				command.Parameters.AddWithValue("@ID", ID);
				command.Parameters.AddWithValue("@EcuID", EcuID);
				command.Parameters.AddWithValue("@HexCode", HexCode);
				command.Parameters.AddWithValue("@DiagTimestamp", DiagTimestamp);

				command.ExecuteNonQuery();
			}	
			catch (MySql.Data.MySqlClient.MySqlException ex)
			{
				Console.WriteLine(ex.ToString());return (-1);
			}

			return (0);
		}
	}
}
