/*
 * Runs a background worker that takes BLE requests from a queue and carries each one out through a
 * wrapped BLEWrapper. Start queues CONNECT, then launches a task that dequeues at most one
 * CommMode every 20 ms and passes it to ComProcess(CommMode). That method selects a protocol type
 * on the wrapper, sends a command from VdiCommand or the buffer set by SettingCmd, and returns the
 * reply length, 1, or -1. Callers share the queue (guarded by QUEUE_LOCKER), mCmdBuffer, and the
 * static VdiCommand arrays, whose leading bytes serve as block indexes and are reset after block
 * loops. BindDataModel must run before modes that touch mDataModel; the other members forward to
 * the wrapper and return defaults when it is null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Content;
using CommonLib.CaldaRel.Communication.BLE;
using SyviTec.Communication.BLE;
using SyviTec.Communication.BLE.AndroidBLE;
using CaldaRel.Data;
using Icm.AndroidOS.UI.Fragments;

namespace DranoLix.SRC
{
	/// <summary>
	/// Callers queue requests and read results through the forwarding properties; the worker task
	/// is the only code that dequeues, except for ClearMessageQueue.
	/// </summary>
	public class CommunicationModel
	{
		/// <summary>
		/// Used only to build the wrapper in the constructor.
		/// </summary>
		private Activity mActivity;
		/// <summary>
		/// Replaced on each Start that launches a task, so Stop always cancels the most recently
		/// started loop.
		/// </summary>
		private CancellationTokenSource mCts = new CancellationTokenSource();
		/// <summary>
		/// Null or completed means Start may launch a new worker.
		/// </summary>
		private Task mComTask;
		public BLEWrapper mBLECentral;
		/// <summary>
		/// Stays empty unless the constructor or BindBLEDevice is given an address.
		/// </summary>
		public string mTargetBLEMacAddr = "";
		/// <summary>
		/// A private copy taken by SettingCmd. Buffer-based modes read it when the worker processes
		/// them, so a later SettingCmd replaces the bytes used by a request that is still queued.
		/// </summary>
		byte[] mCmdBuffer;
		DataModel mDataModel;
		/// <summary>
		/// Held for an entire DTC exchange, so two DTC requests never interleave their block reads.
		/// </summary>
		readonly object DTC_OP_LOCKER = new object();
		readonly object QUEUE_LOCKER = new object();

		/// <summary>
		/// FIFO of pending requests. Duplicates are allowed, and every read or change happens under
		/// QUEUE_LOCKER.
		/// </summary>
		private Queue<CommMode> messageQueue = new Queue<CommMode>();
		/// <summary>
		/// Rebuilt on each completed DTC read and handed to the DTC fragment.
		/// </summary>
		private List<DtcData> dtcList = new List<DtcData>();

		#region Flash Device
		/// <summary>
		/// Set after a successful init or record-mode reply, and cleared when the test-present
		/// write reports -100.
		/// </summary>
		public bool IsSendInitCommand = false;
		#endregion

		/// <summary>
		/// Static, so it is shared by all instances. COMMUNICATION_INIT clears it and
		/// COMMUNICATION_LV_ID sets it, so LV IDs are fetched only once per init.
		/// </summary>
		private static bool IsAlreadGetLvIDs = false;
		#region ComProcess Method Used Parameter
		/// <summary>
		/// Written by both ComProcess overloads and by most modes; it holds the outcome of the last
		/// step run.
		/// </summary>
		int recvLen = 0;
		byte[] resultVal;

		int lvIdCount = 0;
		byte[] sendCmd;
		byte[] recvCmd;
		byte[] lvIdCmd = new byte[1];
		#endregion ComProcess Method Used Parameter

		#region GetLogFile Method Used Parameter
		/// <summary>
		/// Set only when the count reply succeeds, so a failed count request leaves the previous
		/// value for the block loop.
		/// </summary>
		int logBlockCount = 0;
		#endregion GetLogFile Method Used Parameter

		#region Remote Diagnositc Use J1939 DataLink Protocol
		/// <summary>
		/// Read by the remote-diagnostic write and read loops. When false, those loops stop
		/// retrying and return -1.
		/// </summary>
		private bool isStartJ1939DataLinkProtocol = false;
		#endregion

		/// <summary>
		/// Creates the wrapper immediately. A null or empty target address keeps the default empty
		/// string.
		/// </summary>
		public CommunicationModel(Activity activity, string deviceName, string TargetBLEMacAddr)
		{
			mActivity = activity;

			mBLECentral = new BLEWrapper(mActivity, deviceName);

			if(TargetBLEMacAddr != null && ! TargetBLEMacAddr.Equals(""))
			{
				mTargetBLEMacAddr = TargetBLEMacAddr;
			}

		}

		/// <summary>
		/// Returns false when there is no wrapper; otherwise it returns the wrapper's read result.
		/// </summary>
		public bool ReadGestureValue()
		{
			return (mBLECentral != null) ? mBLECentral.ReadGestureCharacteristic() : false;
		}


		/**
		 * 設定 Data Model 及 Bind LVValue 資料轉換實體
		 **/
		public void BindDataModel(DataModel dataModel)
		{
			// Must be called before LV, DTC and INFO requests are processed, since those modes use
			// mDataModel without a null check. The unpackers are bound so the wrapper can decode
			// replies into the model.
			mDataModel = dataModel;
			mBLECentral.BindLVUnpacker(dataModel.VdiUnpacker);
			mBLECentral.BindDtcUnpacker(dataModel.DtcUnpacker);
			mBLECentral.BindIPEReadWriteMemoryValue(dataModel.IPEReadWriteMemoryValue);
			mBLECentral.BindBleDeviceInfo(dataModel.BleDeviceInfo);
		}

		/**
		 * 指定特定的Cgm Device來執行資料收集與控制
		 **/
		public void BindBLEDevice(string BleMacAddr)
		{
			mTargetBLEMacAddr = BleMacAddr;
		}

		/**
		 * 初始化並啟動執行緒
		 **/ 
		public void Start()
		{
			// While a worker is still running, Start does nothing, so repeated calls never create
			// two loops.
			if (mComTask == null || mComTask.IsCompleted)
			{
				// A Start after Stop gets a new token source, as the stopped task has ended.
				mCts = new CancellationTokenSource();
				// CONNECT goes to the back of the queue. After a Stop, the queue is empty, so
				// CONNECT is then the first request.
				lock (QUEUE_LOCKER)
				{
					messageQueue.Enqueue(CommMode.CONNECT);
				}

				// Each pass handles at most one queued request and then sleeps 20 ms. A long mode,
				// such as a DTC or log read, blocks the queue until it returns.
				mComTask = Task.Run(delegate
				{
					while (true)
					{
						// Queued requests are dropped on cancel so they do not run after a later
						// Start. ThrowIfCancellationRequested throws, so the two lines after it
						// never run; the ended task lets a later Start launch a new one.
						if (mCts.IsCancellationRequested)
						{
							ClearMessageQueue();//clear message which be blocked in Queue
							mCts.Token.ThrowIfCancellationRequested();
							mComTask = null;
							return;
						}

						// A failed request only makes this return -1; the loop keeps running.
						this.ComProcess();

						Thread.Sleep(20);
					}
				}, mCts.Token);
			}
		}

		public void Stop()
		{
			// Only signals the token. A request that is in progress runs to its end before the
			// loop sees the cancel.
			mCts.Cancel();
		}

		public void StartScan()
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.StartScanning();
		}

		public void StopScan()
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.StopScanning();
		}

		public bool SetMessageQueue(CommMode msg)
		{
			// Appends even when the same mode is already queued.
			if (messageQueue == null)
			{
				return false;
			}
			lock (QUEUE_LOCKER)
			{
				messageQueue.Enqueue(msg);
			}
			return true;
		}

		public bool InsertMessageQueueToFirst(CommMode msg)
		{
			// Fails when the queue is empty, so a caller needs SetMessageQueue to queue into an
			// empty queue.
			return InsertMessageQueueAtPosition(msg, 0);
		}

		/// <summary>
		/// Rebuilds the queue with msg at the given index. For example, [A,B] at 1 gives [A,msg,B],
		/// at 2 gives [A,B,msg], and at 3 returns false.
		/// </summary>
		public bool InsertMessageQueueAtPosition(CommMode msg, int position)
		{
			try
			{
				lock (QUEUE_LOCKER)
				{
					CommMode[] oldMessageArray = messageQueue.ToArray();
					if (oldMessageArray == null)
					{
						return false;
					}

					int oldMessageLen = oldMessageArray.Length;
					// An empty queue or a position past the end leaves the queue unchanged and
					// returns false.
					if (oldMessageLen == 0 || position > oldMessageLen)
					{
						return false;
					}

					// Cleared and refilled under the same lock, so the worker never sees a partly
					// rebuilt queue.
					messageQueue.Clear();

					for (int i = 0; i < oldMessageLen; i ++)
					{
						if (i == position)
						{
							messageQueue.Enqueue(msg);
						}
						messageQueue.Enqueue(oldMessageArray[i]);
					}

					// The loop above only inserts before an existing item, so appending at the end
					// is handled here.
					if (position == oldMessageLen)
					{
						messageQueue.Enqueue(msg);
					}

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool MessageIsExist(CommMode msg)
		{
			if (messageQueue == null)
			{
				return false;
			}
			// Taken under the lock because the worker may be dequeuing at the same time.
			lock (QUEUE_LOCKER)
			{
				return messageQueue.Contains(msg);
			}
		}

		public void ClearMessageQueue()
		{
			if (messageQueue == null)
			{
				return;
			}

			// Also called by the worker on cancel, so queued requests do not survive a Stop.
			lock (QUEUE_LOCKER)
			{
				messageQueue.Clear();
			}
		}

		public bool IsConnected
		{
			get
			{
				// Both a wrapper and a GATT object must exist before the wrapper's own flag is
				// consulted.
				if (mBLECentral == null)
				{
					return false;
				}

				if (mBLECentral.GetBluetoothGatt() == null)
				{
					return false;
				}
				return mBLECentral.IsConnected;
			}
		}

		public int ConnectionState
		{
			get
			{
				// -1 means there is no wrapper; any other value comes straight from the wrapper.
				if (mBLECentral == null)
				{
					return -1;
				}

				return mBLECentral.ConnectionState;
			}
		}

		public void SettingCmd(byte[] cmd)
		{
			// Cloned so that later changes to the caller's array do not alter what is sent. A null
			// argument throws here.
			mCmdBuffer = (byte[])cmd.Clone();
		}	

		public byte[] InfoValue
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				return mBLECentral.GetInfoValue();
			}
		}

		public byte[] LvDataValue
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				return mBLECentral.GetLvDataValue();
			}
		}

		public byte[] LvDataItemValue
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				return mBLECentral.GetLvIdValue();
			}
		}

		public int LvDataItemCount
		{
			get
			{
				if (mBLECentral == null)
				{
					return 0;
				}
				return mBLECentral.GetLvIdCount();
			}
		}

		public byte[] LogValue
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				return mBLECentral.GetLogValue();
			}
		}

		public byte[] ReadWriteMemoryValue
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				return mBLECentral.GetRWMemoryValue();
			}
		}

		public byte[] DtcValue
		{
			get
			{			
				return mBLECentral.GetDTCValue();
			}
		}

		public int DtcCount
		{
			get
			{
				return mBLECentral.GetDTCBlocksCount();
			}
		}

		/// <summary>
		/// Returns 0 when the queue is empty, the mode's result otherwise, and -1 if anything
		/// throws.
		/// </summary>
		public int ComProcess()
		{
			try
			{			
				recvLen = 0;

				// The request is taken under the queue's lock and handled outside it.
				CommMode msg = CommMode.NONE;
				lock (QUEUE_LOCKER)
				{
					if (messageQueue.Count > 0)
					{
						// Only the worker should call this overload. Dequeuing under the lock and
						// sending outside it keeps enqueuers from waiting on BLE traffic.
						msg = messageQueue.Dequeue();
					}
				}

				if (msg != CommMode.NONE)
				{
					recvLen = ComProcess(msg);
				}

				return recvLen;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// A positive reply length or 1 means success, and -1 means failure. Modes that break out
		/// of the switch return the current recvLen, which is 0 unless the mode set it.
		/// </summary>
		public int ComProcess(CommMode msg)
		{
			try
			{
				recvLen = 0;
				switch (msg)
				{
					case CommMode.BLE_INIT:
						{							
							// Blocks the worker until the wrapper's async init finishes.
							return (mBLECentral.InitAsync().Result) ? 1 : -1;
						}

					case CommMode.SCAN:
						{
							mBLECentral.StartScanning();
						}
						break;

					case CommMode.STOP_SCAN:
						{
							mBLECentral.StopScanning();
						}
						break;

					case CommMode.CONNECT:
						{
							// Also returns -1 when already connected, so a queued CONNECT after a
							// connect reports failure.
							if (mBLECentral != null && ! mBLECentral.IsConnected)
							{
								return (mBLECentral.Connect()) ? 1 : -1;
							}
							return -1;
						}

					case CommMode.DISCONNECT:
						{
							mBLECentral.Disconnect();
						}
						break;

					case CommMode.COMMUNICATION_INIT:
						{

							// Every step here is skipped when disconnected, and the mode returns
							// -1.
							if (mBLECentral.IsConnected == true)
							{
								// Clearing the flag and zeroing both leading index bytes makes the
								// next LV_ID and DTC requests start from the count query at index
								// 0.
								IsAlreadGetLvIDs = false; //尚未取得LVID
								VdiCommand.GetDMItemMultiBlockIdCmd[0] = 0;
								VdiCommand.GetDtcItemMultiBlockIdCmd[0] = 0;

								mBLECentral.Setting(ProtocolType.SETTING);

								// Blocks until the reply arrives. A null reply is turned into -1
								// on the next line.
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.InitCmd).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;

								if (recvLen > 0)
								{
									IsSendInitCommand = true;

									return recvLen;
								}
							}

							return -1;
						}

					case CommMode.COMMUNICATION_CHANGE_TO_RECORD_MODE:
						{
							if (mBLECentral.IsConnected == true)
							{
								mBLECentral.Setting(ProtocolType.SETTING);

								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.RecordModeCmd).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;

								if (recvLen > 0)
								{
									IsSendInitCommand = true;

									return recvLen;
								}
							}

							return -1;
						}
					case CommMode.COMMUNICATION_RESET_MEMORY:
						{

							if (mBLECentral.IsConnected == true)
							{								
								mBLECentral.Setting(ProtocolType.SETTING);
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.eraseMemoryCmd).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;
								if (recvLen > 0)
								{
									return recvLen;
								}
							}
							return -1;
						}
					case CommMode.COMMUNICATION_ACT_VALVE:
						{
							// The valve value is read from the state machine's data model and
							// written into byte 2 of the shared command.
							int ValveValue = StateMachine.DataModel.ValveValue;

							mBLECentral.Setting(ProtocolType.SETTING);

							VdiCommand.ActValveControlCmd[2] = (byte)ValveValue;
							resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.ActValveControlCmd).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;
							if (recvLen > 0)
							{
								//檢查ECU是否可以接收這個命令
								bool? result = mBLECentral.GetSettingResult();

								// Byte 2 is reset to 0 only after the ECU accepts the command. A
								// rejected or failed send leaves the last value in the shared
								// array.
								if (result == true)
								{
									VdiCommand.ActValveControlCmd[2] = 0x00;
									return recvLen;
								}

								return -1;
							}

							return -1;
						}
					// Index byte 0 asks for the block count, and indexes 1 through the count ask
					// for each block. For example, a count of 3 gives requests 1, 2 and 3.
					case CommMode.COMMUNICATION_LV_ID:
						{							
							if (IsAlreadGetLvIDs == false)
							{
								// Repeats of this mode after success return -1 until
								// COMMUNICATION_INIT clears the flag.
								mBLECentral.Setting(ProtocolType.DATA_MONITOR_ITEM);
								//取得LV項目數
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetDMItemMultiBlockIdCmd).Result;

								recvLen = (resultVal == null) ? -1 : resultVal.Length;
								// A failed count reply reads no blocks.
								lvIdCount = 0;
								// The raw-bytes list is cleared only when a new count arrives, so
								// a failed count keeps the earlier blocks.
								if (recvLen > 0)
								{									
									lvIdCount = mBLECentral.GetLvIdCount();
									mDataModel.LvItemsRawBytesList.Clear();
								}

								//取得所有LVID
								for (int i = 0; i < lvIdCount; i++)
								{
									// The index byte advances by one for each block. It is not
									// reset after the loop; COMMUNICATION_INIT resets it.
									VdiCommand.GetDMItemMultiBlockIdCmd[0] = (byte)(VdiCommand.GetDMItemMultiBlockIdCmd[0] + 1);
									resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetDMItemMultiBlockIdCmd).Result;
									recvLen = (resultVal == null) ? -1 : resultVal.Length;
									if (recvLen > 0)
									{
										//得到原本預設的LVIDs
										mDataModel.CollectSupportedEcuLvIds(mBLECentral.GetLvIdValue());

										// 一次只存10個的LVID在byte[]容器裡，後面會抽取LVID值進行BLE的Command設定
										mDataModel.LvItemsRawBytesList.Add(resultVal);
									}
									else
									{
										//  不成功的場合: the same block is requested again
										VdiCommand.GetDMItemMultiBlockIdCmd[0] = (byte)(VdiCommand.GetDMItemMultiBlockIdCmd[0] - 1);
										// Together with the decremented index byte, this makes the
										// next pass request the same block again. The loop only
										// ends once every block has a reply.
										i = i - 1;
									}
								}

								IsAlreadGetLvIDs = true;
								// Returns the length of the last block reply, or of the count
								// reply when the count is 0.
								return recvLen;
							}

							return -1;
						}
					case CommMode.COMMUNICATION_GESTURE:
						{							
							// Turns on notifications for the custom read UUID instead of sending a
							// command.
							return mBLECentral.SetNotifyCh(LorbefenUuid.CUSTOM_READ_UUID, true) ? 1 : -1;
						}
					case CommMode.COMMUNICATION_LV:
						{							
							// The selected LV IDs are taken from the same buffer that is sent, so
							// SettingCmd must hold the LV command before this mode is queued.
							mDataModel.SettingSelectedLvIds(mCmdBuffer);
							mBLECentral.Setting(ProtocolType.DATA_MONITOR);
							resultVal = mBLECentral.SendAndReadDataAsync((Byte[])mCmdBuffer.Clone()).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;

							if (recvLen > 0)
							{
								return recvLen;
							}

							return -1;
						}
					case CommMode.COMMUNICATION_READ_LV_VALUE:
						{
							// Unpacks whatever LV data the wrapper last received and requeues this
							// mode. It therefore repeats on every worker pass until the queue is
							// cleared, and it returns 0.
							byte[] bytes = mBLECentral.GetLvDataValue();
							mDataModel.UnpackLvDatas(bytes);

							SetMessageQueue(CommMode.COMMUNICATION_READ_LV_VALUE);
						}
						break;
					case CommMode.COMMUNICATION_LV_STOP:
						{
							// Local LV data is cleared before the stop command. The mode returns 1
							// even when no reply comes back.
							mDataModel.ClearLvDatas();
							mBLECentral.Setting(ProtocolType.DATA_MONITOR);

							resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.StopLVCmd).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;

							if (recvLen > 0)
							{
								return recvLen;
							}

							return 1;
						}
					case CommMode.COMMUNICATION_DTC:
						{
							lock (DTC_OP_LOCKER)
							{
								mBLECentral.Setting(ProtocolType.SETTING);
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.DtcSettingCmd).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;

								if (recvLen > 0)
								{
									// The settings reply must start with 0x01 before any DTC block
									// is requested.
									if (mBLECentral.GetSettingValue()[0] != 0x01)
									{
										return -1;
									}

									mBLECentral.Setting(ProtocolType.DTC);
									Console.WriteLine("***** DTC COMMUNICATION START *****");

									// Each pass first asks for the block count with index 0. A
									// count of 0xFF is not handled by either branch below, so the
									// loop asks again.
									while (true)
									{
										// Leaving the test pages ends the read and drops any
										// pending DTC commands from the state machine.
										if (UIModel.Instance.CurrentPage != Page.TestFunc && UIModel.Instance.CurrentPage != Page.TestFunc_DM)
										{
											StateMachine.Instance.RemoveAllSpecificMessage(StateMachineStatus.DTCCmd);
											return 1;
										}
										resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetDtcItemMultiBlockIdCmd).Result;
										recvLen = (resultVal == null) ? -1 : resultVal.Length;

										if (recvLen <= 0)
										{
											Console.WriteLine("***** DTC COMMUNICATION END - FAILED *****");
											return -1;
										}

										int numOfDtcBlocks = mBLECentral.GetDTCBlocksCount();
										if (numOfDtcBlocks == 0)
										{
											// No DTC blocks: a new DTC command is posted to the
											// state machine and this request returns -1.
											StateMachine.Instance.SendMessage(StateMachineStatus.DTCCmd);
											return -1;
										}
										else if (numOfDtcBlocks != 0xFF)
										{
											for (int i = 1; i <= numOfDtcBlocks; i++)
											{
												if (UIModel.Instance.CurrentPage != Page.TestFunc && UIModel.Instance.CurrentPage != Page.TestFunc_DM)
												{
													StateMachine.Instance.RemoveAllSpecificMessage(StateMachineStatus.DTCCmd);
													// Reset MUX01 to 00, so the next read asks for the count.
													VdiCommand.GetDtcItemMultiBlockIdCmd[0] = 0x00;
													return 1;
												}

												if (numOfDtcBlocks == 255)
												{
													//MCU 無回應，重作上一個
													i--;
													if (i < 1)
													{
														i = 0;
													}
													continue;
												}

												// Blocks are requested by their 1-based index in
												// byte 0.
												VdiCommand.GetDtcItemMultiBlockIdCmd[0] = (byte)i;



												resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetDtcItemMultiBlockIdCmd).Result;

												recvLen = (resultVal == null) ? -1 : resultVal.Length;
												Console.WriteLine($"i = {i}, recvLen = {recvLen}, value = {((resultVal == null) ? "NULL" : BitConverter.ToString(resultVal))}");

												// After a failed block, the loop's i++ brings i back
												// to the same block. When the failed block is 1, i
												// becomes 0 and then 1 again.
												if (recvLen <= 0)
												{
													//不成功，需再取回先前那個值
													i--;
													if (i < 1)
													{
														i = 0;
													}
												}
											}

											// Reset MUX01 to 00
											VdiCommand.GetDtcItemMultiBlockIdCmd[0] = 0x00;
											// Only the first ECU ID in the map is used for the
											// list shown.
											uint[] idArray = StateMachine.DataModel.DtcValuesMap.Keys.ToArray<uint>();

											if (idArray != null && idArray.Length == 0)
											{
												// Usually, no possible happend
												Console.WriteLine($"***** DTC COMMUNICATION END - NO ECU ID *****");
												return -1;
											}

											// Then issue .NET gets value from Dictionary
											ConcurrentDictionary<int, DtcData> ecuIDDtcValuesMap = StateMachine.DataModel.DtcValuesMap[idArray[0]];
											// Rebuilt on each pass. When that ECU has no map, the
											// list holds only the NoDtcData placeholder.
											dtcList.Clear();

											if (ecuIDDtcValuesMap != null)
											{
												foreach (DtcData dtcData in ecuIDDtcValuesMap.Values)
												{
													dtcList.Add(dtcData);
												}
											}
											else
											{
												dtcList.Add(DataModel.NoDtcData);
											}

											// Looked up by key in the fragment table and cast, so
											// a missing fragment is skipped.
											DTCFragment dtcFragment = (DTCFragment)StateMachine.UIModel.FragmentTable["dtcFragment"];
											if (dtcFragment != null)
											{
												dtcFragment.Value = dtcList;
											}										

											switch (StateMachine.UIModel.CurrentPage)
											{
												case Page.TestDetail:
													{
														TestFuncFragment testFuncFragment = (TestFuncFragment)StateMachine.UIModel.FragmentTable["testFuncFragment"];
														if (testFuncFragment != null)
														{
															// A copy is stored, so later rebuilds of dtcList do
															// not change the published list.
															StateMachine.DataModel.CurrentDtcCodesList = new List<DtcData>(dtcList);
															if (TestFuncFragment.IsStartAqmCommunication)
															{
																// Sent on its own thread so the worker is not held
																// up by the send.
																new Thread(new ThreadStart(delegate
																{
																	testFuncFragment.SendDtcByAMQ();
																})).Start();
															}
														}
													}
													break;
												case Page.TestFunc_DM:
													{
														DataMonitorFragment dmFragment = StateMachine.UIModel.DMFragment;
														if (dmFragment != null)
														{
															StateMachine.DataModel.CurrentDtcCodesList = new List<DtcData>(dtcList);
															if (DataMonitorFragment.IsStartAqmCommunication)
															{
																new Thread(new ThreadStart(delegate
																{
																	dmFragment.SendDtcByAMQ();
																})).Start();
															}
														}
													}
													break;
											}

											Console.WriteLine("***** DTC COMMUNICATION END *****");
											return 1;
										}
									}
								}
							}

							return -1;
						}
					case CommMode.COMMUNICATION_SETTING:
						{							
							mBLECentral.Setting(ProtocolType.SETTING);
							// Sends whatever SettingCmd last stored.
							resultVal = mBLECentral.SendAndReadDataAsync(mCmdBuffer).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;
							if (recvLen > 0)
							{
								return recvLen;
							}
							return -1;
						}
					case CommMode.COMMUNICATION_INFO:
						{
							mBLECentral.Setting(ProtocolType.INFO);
							resultVal = mBLECentral.SendAndReadDataAsync(mCmdBuffer).Result; //答
							recvLen = (resultVal == null) ? -1 : resultVal.Length;

							if (recvLen > 0)
							{
								//setting ECU id
								if (mCmdBuffer[0] == VdiCommand.GetEcuIdCmd[0] && mCmdBuffer[1] == VdiCommand.GetEcuIdCmd[1])
								{
									uint EcuId = ((uint)resultVal[0] << 8) | (uint)(resultVal[1]);

									// The ECU ID is stored only when a DTC unpacker is bound.
									if (mDataModel.DtcUnpacker != null)
									{
										mDataModel.EcuID = EcuId;
										mDataModel.DtcUnpacker.EcuID = EcuId;
									}
								}

								mDataModel.InfoValue = mBLECentral.GetInfoValue();
								return recvLen;
							}

							return -1;
						}

					case CommMode.COMMUNICATION_LOG:
						{
							if (mBLECentral.IsConnected == true)
							{
								mBLECentral.Setting(ProtocolType.LOG);

								// Byte 1 still holds 0 from the last reset, so this first request
								// asks for the total log count.
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetLogItemMultiBlockIdCmd).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;

								if (recvLen > 0)
								{
									//取得Log的總筆數
									logBlockCount = mBLECentral.GetLogBlocksCount();
								}

								// Blocks are requested by their 1-based index in byte 1, up to the
								// count.
								for (int i = 1; i <= logBlockCount; i++)
								{
									//MCU 目前只支援Pos向上索引值(ex: 總筆數10 mcu Pos 1 2 3...10)
									if (i < 0xFF)
									{
										VdiCommand.GetLogItemMultiBlockIdCmd[1] = (byte)i;
									}
									else
									{
										VdiCommand.GetLogItemMultiBlockIdCmd[0] = (byte)(0xFF & (logBlockCount >> 8));
										VdiCommand.GetLogItemMultiBlockIdCmd[1] = (byte)(0xFF & logBlockCount);
									}

									resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.GetLogItemMultiBlockIdCmd).Result;
									recvLen = (resultVal == null) ? -1 : resultVal.Length;

									if (recvLen <= 0)
									{
										// The read stops on disconnect. Any other failure retries
										// the same block, because the loop's i++ undoes the
										// decrement.
										if (mBLECentral.IsConnected == false)
										{
											return -1;
										}

										//不成功，需再取回先前那個值
										if (i <= 1)
										{
											i = 0;
										}
										else
										{
											i = i - 1;
										}
									}
								}

								//Reset MUX01 to 00 for Log
								VdiCommand.GetLogItemMultiBlockIdCmd[0] = 0x00;
								VdiCommand.GetLogItemMultiBlockIdCmd[1] = 0x00;

								return recvLen;
							}

							return -1;
						}
					case CommMode.COMMUNICATION_READ_WRITE_MEMORY:
						{
							mBLECentral.Setting(ProtocolType.READ_WRITE_MEMORY);
							resultVal = mBLECentral.SendAndReadDataAsync(mCmdBuffer).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;
							if (recvLen > 0)
							{
								return recvLen;
							}
							return -1;
						}
					case CommMode.COMMUNICATION_TEST_PRESENT:
						{
							// A result of -100 clears the init flag, so callers checking
							// IsSendInitCommand know the init command must be sent again.
							recvLen = mBLECentral.WriteTestPresentCharacteristic();
							if (recvLen == -100)
							{
								IsSendInitCommand = false;
							}
							return recvLen;
						}
					case CommMode.COMMUNICATION_FLASH_TEST:
						{
							// Sends 512000 / 20 = 25600 packets of 20 bytes. Each packet holds
							// five big-endian 4-byte counters: the first holds 1 to 5, the second
							// 6 to 10. The mode returns 0.
							mBLECentral.Setting(ProtocolType.READ_WRITE_MEMORY);

							int fileLen = 512000; //檔案長度
							int retInt = 0; //回覆值檢核
							int size = fileLen / 20;
							byte[] sendBuf = new byte[20]; //每次最多送20 byte               
							int sendIdx = 1; //每一次最後2個索引值

							long start = System.DateTime.Now.Ticks;

							Console.WriteLine($"FLASH START. Time : {System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.ffff")}");

							for (int index = 0; index < size; index++)
							{
								for (int i = 3; i < 20; i += 4) //index (0,1,2,3)
								{
									// These four lines split the counter into its bytes from most
									// to least significant. The shift pair on the second line
									// isolates bits 16 to 23.
									sendBuf[i - 3] = (byte)(sendIdx >> 24);
									sendBuf[i - 2] = (byte)((sendIdx << 8) >> 24);
									sendBuf[i - 1] = (byte)((sendIdx << 16) >> 24);
									sendBuf[i] = (byte)(sendIdx);
									sendIdx++;
								}

								retInt = mBLECentral.SendDataAsync(sendBuf).Result;

								long duration_flash = (System.DateTime.Now.Ticks - start);
								DateTime duration = new DateTime(duration_flash);

								String durationStr = duration.ToString("yyyy-MM-dd hh:mm:ss.ffff");

								Console.WriteLine($"Current Percent : {(float)(index + 1) / (float)size * 100.0f} %");

								Console.WriteLine("FLASH " + (size + 1) + " Times, Result: " + retInt + ", Cost Time: " + durationStr + " ms.");
							}

							Console.WriteLine($"FLASH COMPLETED. Time : {System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.ffff")}");
						}
						break;
					case CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE:
						{
							mBLECentral.Setting(ProtocolType.DATA_LINK_J1939);

							// Build splits mCmdBuffer into packets, kept in SendDataValues, and
							// forms the opening command that is sent next.
							RemoteDiagnositcVdiCommand.Build(mCmdBuffer, RemoteDiagnositcVdiCommand.Mode.Transaction);

							List<List<byte>> sendDataValues = RemoteDiagnositcVdiCommand.SendDataValues;

							resultVal = mBLECentral.SendAndReadDataAsync(RemoteDiagnositcVdiCommand.SendCommand).Result;
							recvLen = (resultVal == null) ? -1 : resultVal.Length;

							// A failed opening exchange breaks out with its non-positive recvLen.
							if (recvLen <= 0)
							{
								//Fail case! 
								break;
							}

							int count = -1;
							int psn = -1;
							byte[] sendBytes = null;
							// Each reply either ends the exchange or asks for a run of packets. A
							// 4-byte reply starting with 0x90 ends it and returns 4.
							while (resultVal[0] != 0x93)
							{
								if (resultVal.Length == 4 && resultVal[0] == 0x90)
								{
									return resultVal.Length;
								}

								try
								{
									// Byte 1 of the reply is the number of packets to send and
									// byte 2 the 1-based index in sendDataValues of the first.
									count = resultVal[1];
									psn = resultVal[2];
									sendBytes = null;

									for (int j = 0; j < count; j++)
									{
										// For example, a reply with byte 1 = 3 and byte 2 = 2
										// sends list entries 1, 2 and 3 (0-based), which are
										// packets 2 to 4.
										sendBytes = sendDataValues[psn - 1 + j].ToArray();
										recvLen = mBLECentral.SendDataAsync(sendBytes).Result;

										if (recvLen < 0)
										{
											if (!isStartJ1939DataLinkProtocol)
											{
												break;
											}

											// A failed send is retried for the same packet while
											// the protocol flag is set, and gives up on
											// disconnect.
											j--;

											if (j < 0)
											{
												j = 0;
											}

											if (!mBLECentral.IsConnected)
											{
												return -1;
											}
										}
									}

									if (!isStartJ1939DataLinkProtocol)
									{
										return -1;
									}

									// Reads the next reply. A null read keeps the previous reply,
									// so the same run of packets is sent again.
									byte[] tempByteArray = mBLECentral.RecvDataAsync(sendBytes).Result;

									if (tempByteArray != null)
									{
										resultVal = tempByteArray;
									}

									// A write the data-link protocol reports as complete ends the
									// exchange with the last send result.
									if (mBLECentral.DataLinkProtocol.IsWriteOk)
									{
										return recvLen;
									}

								}
								catch (Exception)
								{
									return -1;
								}
							}

							return recvLen;
						}

					case CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ:
						{
							// The wrapper's data-link state is polled; its flags and indexes are
							// set outside this method as blocks arrive.
							DataLinkProtocol dlp = mBLECentral.DataLinkProtocol;
							int maxRecvCount = 5;

							while (!dlp.IsReadCompleted)
							{
								// Block requests are sent only once the last value read is a
								// 4-byte message starting with 0x90.
								if (dlp.ReadValue != null && dlp.ReadValue.Length == 4 && dlp.ReadValue[0] == 0x90)
								{									
									if (dlp.ReadValue[0] == 0x93)
									{
										break;
									}

									int writeCount = -1;
									int transBlockCount = -1;
									int blockStartIndex = -1;

									// Blocks are requested at most 5 at a time. For example, 12
									// blocks gives 3 requests, of 5, 5 and 2 blocks, because
									// ceil(12/5) is 3.
									if (dlp.RecvTotalBlockCount <= maxRecvCount)
									{
										transBlockCount = dlp.RecvTotalBlockCount;
										writeCount = 1;
									}
									else
									{
										transBlockCount = maxRecvCount;
										writeCount = (int)Math.Ceiling((dlp.RecvTotalBlockCount / (double)maxRecvCount));
									}

									// Each request is [0x91, block count, first block index], with
									// block indexes counted from 1.
									byte[] retryWriteValues = { 0x91, 0, 0 };
									blockStartIndex = 1;
									retryWriteValues[1] = (byte)transBlockCount;
									retryWriteValues[2] = (byte)blockStartIndex;

									for (int k = 0; k < writeCount; k++)
									{
										recvLen = mBLECentral.SendDataAsync(retryWriteValues).Result;

										if (recvLen > 0)
										{
											Stopwatch sw = new Stopwatch();
											long timeout = 1000;
											bool isReady = false;
											sw.Start();

											// Polls every 100 ms for about a second until the
											// protocol reports the batch either ready to check or
											// incomplete.
											do
											{
												Thread.Sleep(100);

												if (dlp.IsReadyForCheck || dlp.IsRecvIncompleted)
												{
													isReady = true;
													break;
												}

												if (!isStartJ1939DataLinkProtocol || !mBLECentral.IsConnected)
												{
													//Fail!
													return -1;
												}
											} while (sw.ElapsedMilliseconds <= timeout);

											sw.Stop();
											//當配對好的情況，w4b時間超過1秒，滾回到0x90
											if (!isReady)
											{
												//Fail!
												return -1;
											}

											// For a partial batch the same round is repeated,
											// starting from the block where reception stopped and
											// asking for the rest of the batch just requested.
											if (dlp.IsRecvIncompleted)
											{
												k--;
												if (k < 0)
												{
													k = 0;
												}

												blockStartIndex = (byte)dlp.CurrentRecvBlockIndex;
												// For example, a request for 5 blocks from block 6
												// that stopped at block 8 asks next for 6 + 5 - 8 =
												// 3 blocks from block 8.
												retryWriteValues[1] = (byte)(retryWriteValues[2] + retryWriteValues[1] - blockStartIndex);
											}
											else
											{
												// The next round, k+1, starts at block 5(k+1)+1 and asks
												// for at most 5 blocks, up to the last. For example, with
												// 12 blocks round 2 asks for blocks 11 and 12.
												blockStartIndex = (maxRecvCount * (k + 1)) + 1;									
												retryWriteValues[1] = (byte)Math.Min(transBlockCount, dlp.RecvTotalBlockCount - blockStartIndex + 1);
											}

											retryWriteValues[2] = (byte)blockStartIndex;
										}

										if (!isStartJ1939DataLinkProtocol)
										{
											//Fail!
											return -1;
										}
									}
								}
							}

							// The received bytes are saved to the data model, then acknowledged
							// with 0x93, the big-endian total length, and the block count. For
							// example, 300 bytes give 0x01, 0x2C.
							if (dlp.IsReadCompleted)
							{
								byte[] retBytes = dlp.AllRecvDataBytes;

								if (retBytes != null)
								{
									StateMachine.DataModel.RemoteDiagRecvValues = retBytes.Clone() as byte[];
								}

								byte[] tempBytes = { 0x93, 0, 0, 0 };
								int byteLength = retBytes.Length;
								tempBytes[1] = (byte)(byteLength >> 8);
								tempBytes[2] = (byte)byteLength;
								tempBytes[3] = (byte)dlp.RecvTotalBlockCount;

								byteLength = mBLECentral.SendDataAsync(tempBytes).Result;
								if (byteLength <= 0)
								{
									// A failed acknowledgement breaks out and returns the current
									// recvLen.
									break;
								}								

								return retBytes.Length;
							}

							//Fail!
							return -1;
						}

					case CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_EXIT:
						{
							// Switches back to the settings protocol before sending the exit
							// command; when disconnected, returns -1 without sending.
							if (mBLECentral.IsConnected == true)
							{
								// Restore BLE setting to GATT Trans1 Mode
								mBLECentral.Setting(ProtocolType.SETTING);

								// Send CMD_EndRemoteDiagnostic
								resultVal = mBLECentral.SendAndReadDataAsync(VdiCommand.RemoteDiagnosticExit).Result;
								recvLen = (resultVal == null) ? -1 : resultVal.Length;

								if (recvLen > 0)
								{
									return recvLen;
								}
							}

							return -1;
						}
					default:
						{
							// DO NOTHING
						}
						break;
				}
			}
			catch (Exception)
			{
				return -1;
			}

			// Reached only by modes that break, including failed remote-diagnostic steps.
			return (recvLen);
		}

		public int ReadRssi()
		{
			// Requests an RSSI read and then returns the wrapper's current RSSI property.
			mBLECentral.ReadRssiValue();
			return mBLECentral.RSSI;
		}

		public bool? SettingResultValue
		{
			get
			{
				// Forwards the wrapper's nullable result for the last settings command.
				return mBLECentral.GetSettingResult();
			}
		}

		#region BLE Event
		/// <summary>
		/// The callback setters below only forward to the wrapper, and do nothing when there is no
		/// wrapper.
		/// </summary>
		public BLEWrapper.CustomFunc BLEConnectedAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEConnectedAction = value;
			}
		}

		public BLEWrapper.CustomFunc BLEDisconnectedAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEDisconnectedAction = value;
			}
		}

		public BLEWrapper.CustomFunc BLEScanFailedAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEScanFailedAction = value;
			}
		}

		public BLEWrapper.DiscoveredDeviceCustomFunc BLEDiscoveredDeviceAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEDiscoveredDeviceAction = value;
			}
		}

		public BLEWrapper.GetLogRawValueFunc BLEGetLogRawValueAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEGetLogRawValueAction = value;
			}
		}

		public BLEWrapper.CustomFunc BLEConnectOverTime
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEConnectOverTime = value;
			}
		}

		public BLEWrapper.GetLvDataFunc BLEGetLvDataAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.GetLvDataAction = value;
			}
		}

		public BLEWrapper.ConnectionStateChangeFunc BLEConnectionStateChangeAction
		{
			set
			{
				if (mBLECentral == null)
				{
					return;
				}
				mBLECentral.BLEConnectionStateChangeAction = value;
			}
		}


		public bool IsBtEnabled
		{
			get
			{
				if (mBLECentral == null)
				{
					return false;
				}
				// False when there is no wrapper; otherwise the adapter state as the wrapper
				// reports it.
				return mBLECentral.IsBtEnabled();
			}
		}

		public void ShowEnableBTDialog()
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.ShowEnableBTDialog();
		}

		public bool EnableBT()
        {
			if (mBLECentral == null)
			{
				return false;
			}
			return mBLECentral.EnableBT();
		}

		public bool DisableBT()
		{
			if (mBLECentral == null)
			{
				return false;
			}
			return mBLECentral.DisableBT();
		}


		public bool IsCanConnect
		{
			get
			{
				if (mBLECentral == null)
				{
					return false;
				}
				return mBLECentral.IsCanConnect;
			}
		}

		public void Scan()
		{
			if (mBLECentral == null)
			{
				return;
			}
			// Does the same as StartScan.
			mBLECentral.StartScanning();
		}

		public List<BluetoothDevice> BleDevices
		{
			get
			{
				if (mBLECentral == null)
				{
					return null;
				}
				// Builds a new list from the values of the wrapper's device map on each call.
				return mBLECentral.GetDevices().Values.ToList();
			}
		}

		public void ReadSerialNumber()
		{
			if (mBLECentral == null)
			{
				return;
			}

			// These device-information reads are skipped silently when not connected, as in the
			// two methods that follow.
			if (!mBLECentral.IsConnected)
			{
				return;
			}

			mBLECentral.ReadSerialNumber();
		}

		public void ReadFirmwareRevision()
		{
			if (mBLECentral == null)
			{
				return;
			}

			if (!mBLECentral.IsConnected)
			{
				return;
			}

			mBLECentral.ReadFirmwareRevision();
		}

		public void ReadSoftwareRevision()
		{
			if (mBLECentral == null)
			{
				return;
			}

			if (!mBLECentral.IsConnected)
			{
				return;
			}

			mBLECentral.ReadSoftwareRevision();
		}

		public string DeviceName
		{
			get
			{
				if (mBLECentral == null)
				{
					return "";
				}

				return mBLECentral.DeviceName;
			}
		}

		public void BindDeviceName(string deviceName)
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.BindDeviceName(deviceName);
		}

		public bool IsScanning
		{
			get
			{
				if (mBLECentral == null)
				{
					return false;
				}
				return mBLECentral.IsScanning;
			}
		}

		public void SetScanTimeout(int scanTimeoutInMillisec)
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.SetScanTimeout(scanTimeoutInMillisec);
		}
		//20170816 add for disconnect BLE
		public void Disconnect()
		{
			if (mBLECentral == null)
			{
				return;
			}
			mBLECentral.Disconnect();
		}

		public bool IsSupport32LvItems
        {
			get
            {
				if (mBLECentral == null)
				{
					return false;
				}

				// The firmware major version is compared with the character code for 'C', so
				// version 'C' and later report 32-item support.
				if (mBLECentral.FirmwareMajorVersion >= 0x43/*'C'*/)
				{
					return true;
				}
				return false;
            }
        }
		#endregion
		public bool IsStartJ1939DataLinkProtocol
		{
			get
			{
				return isStartJ1939DataLinkProtocol;
			}

			set
			{
				// Setting this to false makes the remote-diagnostic loops return -1 at their next
				// check.
				isStartJ1939DataLinkProtocol = value;
			}
		}
	}
	
}
