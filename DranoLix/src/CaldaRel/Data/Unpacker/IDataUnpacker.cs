using System.Collections.Generic;

namespace CaldaRel.Data.Unpacker
{
  /// <summary>
  /// Three overloads of one parse step. Each returns false when the data cannot be unpacked, so
  /// callers must check the result before using parsed state.
  /// </summary>
  public interface IDataUnpacker
  {
    /// <summary>
    /// 解析資料
    /// 會受到 IsDoingLerning、IsConnectICMserver、datasPerBlockLen、crc、file entry 影響解析結果
    /// </summary>
    /// <param name="datas">接收到的原始資料</param>
    /// <returns>true for 解析成功</returns>
    bool Unpack(byte[] datas);

    /// <summary>
    /// 解析資料
    /// 會受到 IsDoingLerning、IsConnectICMserver、datasPerBlockLen、crc、file entry 影響解析結果
    /// </summary>
    /// <param name="datas">接收到的原始資料</param>
    /// <param name="perDataBlockLen">datas的元素length</param>
    /// <param name="firmwareNum">要解析第幾個firmware，-1表示全部解析</param>
    /// <returns>true for 解析成功</returns>
    bool Unpack(byte[] datas, int perDataBlockLen, int startPos, int dataLen, int firmwareNum = -1, string customerCompanyName = "");

    /// <summary>
    /// 解析資料
    /// 會受到 IsDoingLerning、IsConnectICMserver、datasPerBlockLen、crc、file entry 影響解析結果
    /// </summary>
    /// <param name="datasList">接收到的原始資料</param>
    /// <param name="firmwareNum">要解析第幾個firmware，-1表示全部解析</param>
    /// <returns>true for 解析成功</returns>
    bool Unpack(List<byte[]> datasList, int firmwareNum = -1, string customerCompanyName = "");
  }
}
