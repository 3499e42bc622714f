/*
 * Turns a comma-separated pattern description into a list of field decoders, then uses that list
 * to render a byte response as one line of text. Parse must run first. It splits the pattern on
 * commas, pulls optional quoted prefix and suffix text out of each field, reads the field's
 * space-separated numbers into a Patterncode and appends it to the shared list. Unpack then walks
 * that list, seeks to each field's byte offset and reads enough whole bytes for its bit length;
 * for standard-length fields it appends prefix, decoded value and suffix to Result, using
 * ExtractDatas to cut out the bits and Decode to turn them into text.
 */
using CommonLib.CaldaRel.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CaldaRel.Data.Unpacker
{
    /// <summary>
    /// Parses a comma-separated pattern string into Patterncode entries, then decodes a response
    /// byte array field by field into one text Result.
    /// </summary>
    public class PatterncodeUnpacker
    {
        #region ==================== PATTERNCODE的显示字符串 PatternDisplayStr ====================    
        /// <summary>
        /// PATTERNCODE的显示字符串
        /// 访问权限： 公开 只读
        /// </summary>
        public string PatternDisplayStr
        {
            get { return mPatternDisplayStr; }
        }
        #endregion
        /// <summary>
        /// PATTERNCODE的显示字符串
        /// </summary>
        protected string mPatternDisplayStr = "";

        /// <summary>
        /// Unpack clears this text before decoding, so it holds only the last call's output; a null
        /// input returns before the clear, so the previous text stays.
        /// </summary>
        private string result = "";
        #region ==================== 模式解码的结果字符串 Result ====================    
        /// <summary>
        /// 模式解码的结果字符串
        /// 访问权限： 公开 只读
        /// </summary>
        public string Result
        {
            get { return result; }
        }
        #endregion

        #region ==================== 读取得到的模式结构集合 Patterncodes ====================    
        /// <summary>
        /// The getter hands out this same list, so callers see, and can change, the codes that
        /// Unpack will walk.
        /// </summary>
        private List<Patterncode> mPatterncodes = new List<Patterncode>();
        /// <summary>
        /// 读取得到的模式结构集合
        /// 访问权限： 公开 只读
        /// </summary>
        public List<Patterncode> Patterncodes
        {
            get { return mPatterncodes; }
        }
        #endregion

        #region ==================== 解析模式码 ====================    
        /// <summary>
        /// 解析模式码
        /// </summary>
        /// <returns></returns>
        public bool Parse(string patterncodeStr)
        {
            // This local shadows the result field, so Parse never touches the decoded text.
            bool result = false;
            //存储显示字符串
            mPatternDisplayStr = patterncodeStr;

            //取出字符串即
            Regex strReg = new Regex("\"[^\"]*\"");

            // Any exception in the loop, such as a field with too few numbers or nothing left
            // after removing its quoted text, is caught and turns into false; the codes added
            // before it stay in the list.
            try
            {
                //用逗号分隔获取每一个数据信息
                string[] tmpInfostrs = mPatternDisplayStr.Split(',');

                // One list is reused for every field and cleared at the start of each, so a field
                // only sees its own quoted strings.
                List<string> strParams = new List<string>();

                //解析
                foreach (string tmpInfoStr in tmpInfostrs)
                {
                    strParams.Clear();

                    Patterncode tmpPatterncode = new Patterncode();

                    string deCodeStr = tmpInfoStr;


                    // Each regex match keeps its enclosing quote marks; the marks stay until the
                    // layout is chosen, and the full match is later cut out of the number text.
                    if (tmpInfoStr.Contains("\""))
                    {
                        foreach (Match m in strReg.Matches(tmpInfoStr))
                        {
                            strParams.Add(m.Value);
                        }
                    }

                    // Quote positions decide the layout: two quotes at index 0 mean a leading
                    // string, two elsewhere a trailing one, four mean both. An odd count rejects
                    // the whole pattern string, and codes already added from earlier fields stay
                    // in the list.
                    int[] strPoses = Enumerable.Range(0, tmpInfoStr.Length).Where(x => tmpInfoStr[x] == '"').ToArray();

                    if (strPoses.Length % 2 != 0)
                        return false;

                    //前置字符串 前后置字符串
                    if (strPoses.Length == 2 && strParams.Count == 1)
                    {
                        // A quote at index 0 makes the text a prefix: in the field "ID:" 2 0 … the
                        // quotes sit at 0 and 4, so ContactStringBefore gets the quoted text; a
                        // quote pair elsewhere gives a suffix.
                        if (strPoses[0] == 0)
                            tmpPatterncode.ContactStringBefore = strParams[0];
                        else
                            tmpPatterncode.ContactStringAfter = strParams[0];
                    }

                    else if (strPoses.Length == 4 && strParams.Count == 2)
                    {
                        // With two quoted strings the first match found becomes the prefix and the
                        // second the suffix, wherever they stand in the field.
                        tmpPatterncode.ContactStringBefore = strParams[0];
                        tmpPatterncode.ContactStringAfter = strParams[1];
                    }
                    // A match cannot contain a quote inside, so removing every quote leaves just
                    // the inner text.
                    if (!(tmpPatterncode.ContactStringBefore.Equals("")))
                        tmpPatterncode.ContactStringBefore = tmpPatterncode.ContactStringBefore.Replace("\"", "");
                    if (!(tmpPatterncode.ContactStringAfter.Equals("")))
                        tmpPatterncode.ContactStringAfter = tmpPatterncode.ContactStringAfter.Replace("\"", "");

                    // Quoted text is removed before splitting on spaces so that spaces inside a
                    // leading or trailing string do not shift the numeric fields.
                    for (int i = 0; i < strParams.Count; i++)
                        deCodeStr = deCodeStr.Replace(strParams[i], "");

                    //去除前部空格
                    if (deCodeStr.First() == ' ')
                        deCodeStr = deCodeStr.Remove(0, 1);
                    //去除尾部空格
                    if (deCodeStr.Last() == ' ')
                        deCodeStr = deCodeStr.Remove(deCodeStr.Length - 1, 1);

                    // Only one space is trimmed at each end, so tokens are read by position: 0 is
                    // BytePos, 1 BitPos, 2 data type, 3 encoding, 4 byte order, 5 length type, and
                    // the rest depend on the length type.
                    string[] paramStrs = deCodeStr.Split(' ');
                  
                    // int.TryParse sets its out value to 0 when the token is not a number, so a
                    // bad token silently becomes 0 instead of failing the parse.
                    int param = 0;

                    //每个参数依次解释
                    int.TryParse(paramStrs[0], out param);
                    // This is the absolute offset in the response where Unpack starts reading the
                    // field.
                    tmpPatterncode.BytePos = param;
                     param = 0;
                   
                    int.TryParse(paramStrs[1], out param);
                    // ExtractDatas counts this bit offset from the lowest bit of the first byte
                    // read, and only for fields whose bit length is not a whole number of bytes.
                    tmpPatterncode.BitPos = param;
                    param = 0;
                   
                    int.TryParse(paramStrs[2], out param);
                    // The numbers are cast straight to the enums, so a value matching no member
                    // reaches no named case in the later switches.
                    tmpPatterncode.DataType = (AsamBaseDataType)param;
                    param = 0;
                    
                    int.TryParse(paramStrs[3], out param);
                    tmpPatterncode.EncodingType = (AsamEncodingType)param;
                    param = 0;

                    int.TryParse(paramStrs[4], out param);
                    // Decode applies the byte order only for Int32, the non-BCD UInt32 path and
                    // the two float types.
                    tmpPatterncode.ByteOrder = (ByteOrder)param;
                    param = 0;
                    
                    int.TryParse(paramStrs[5], out param);
                    // The length type decides how many further tokens are read and, in Unpack,
                    // whether the field produces text at all.
                    tmpPatterncode.LengthType = (AsamDiagCodedType)param;
                    param = 0;
                    
                    //依据长度参数类型依次确定
                    switch (tmpPatterncode.LengthType)
                    {
                        // This layout needs eight tokens; Unpack reads such a field but appends
                        // nothing for it.
                        case AsamDiagCodedType.MinMaxLengthType:                            
                            //最小
                            param = 0;
                            int.TryParse(paramStrs[6], out param);
                            tmpPatterncode.MinByteLength = param;
                            //最大
                            param = 0;
                            int.TryParse(paramStrs[7], out param);
                            tmpPatterncode.MaxByteLength = param;
                            break;
                        // Standard fields need nine tokens: the bit length, a BitMask applied
                        // after shifting, and a Condensed flag where any positive number means
                        // true.
                        case AsamDiagCodedType.StandardLengthType:
                            //比特长度
                            param = 0;
                            int.TryParse(paramStrs[6], out param);
                            tmpPatterncode.BitLength = param;
                            //BitMask
                            param = 0;
                            int.TryParse(paramStrs[7], out param);
                            tmpPatterncode.BitMask = param;
                            //Condensed
                            param = 0;
                            int.TryParse(paramStrs[8], out param);
                            tmpPatterncode.Condensed = (param > 0 ? true : false);

                            break;
                        // These two types need seven tokens and set only the bit length; Unpack
                        // still seeks and reads their bytes but adds no text.
                        case AsamDiagCodedType.None:
                        case AsamDiagCodedType.LeadingLengthInfoType:
                            param = 0;
                            int.TryParse(paramStrs[6], out param);
                            tmpPatterncode.BitLength = param;
                            break;
                        default:
                            break;
                    }



                    // Codes are appended and never cleared, so calling Parse twice keeps the
                    // fields from both calls.
                    mPatterncodes.Add(tmpPatterncode);
                }
                // Reached only when every field parsed; an empty pattern string still splits into
                // one empty field, which throws on the empty text and so gives false.
                result = true;
            }
            catch (Exception e)
            {
                // The stack trace goes to standard output and the exception is not rethrown.
                Console.WriteLine(e.StackTrace);
                result = false;
            }

            return result;
        }
        #endregion



        #region ==================== 模式解码 Unpack ====================    
        /// <summary>
        /// 模式解码
        /// </summary>
        /// <returns></returns>
        public bool Unpack(byte[] datas)
        {
            //若传参数据为NULL，那么就直接返回false
            if (datas == null)
            {
                return false;
            }

            bool ret = false;

            try
            {


                //进行解码操作。
                result = "";

                // The stream wraps the caller's array without copying, and its positions are
                // absolute offsets into that array.
                using (MemoryStream ms = new MemoryStream(datas))
                {
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        // Fields are decoded in the order Parse added them, and their texts are
                        // concatenated in that order.
                        foreach (Patterncode pcode in mPatterncodes)
                        {
                            //获取相对应的数据
                            int curStart = pcode.BytePos;
                            // Each field seeks to its absolute BytePos, so the order of fields in
                            // the pattern does not need to match the byte order in the data.
                            ms.Position = curStart;

                            //读的比特数据长度 然后转换为byte数据长度即可
                            int readByteLength = pcode.BitLength / 8;
                            // Partial bytes round up: a BitLength of 12 gives 12 / 8 = 1, plus 1
                            // for the remainder, so two bytes are read.
                            if (pcode.BitLength % 8 != 0)
                                readByteLength++;


                            // ReadBytes returns fewer bytes when the data ends early, and an empty
                            // array when BytePos lies past the end, since a MemoryStream position
                            // may be set beyond its length; a negative BytePos throws when the
                            // position is set and ends the loop with false.
                            byte[] rdatas = br.ReadBytes(readByteLength);



                            //根据长度类型依次确定是否要再抠取==============================
                            switch (pcode.LengthType)
                            {
                                // An exception from Decode, such as a float field with too few
                                // bytes, stops the remaining fields.
                                case AsamDiagCodedType.StandardLengthType:
                                    result += pcode.ContactStringBefore;
                                    result += Decode(rdatas, pcode);
                                    result += pcode.ContactStringAfter;
                                    break;
                                // These types read their bytes and then drop them, adding nothing
                                // to Result.
                                case AsamDiagCodedType.None:
                                case AsamDiagCodedType.LeadingLengthInfoType:
                                case AsamDiagCodedType.ParamLengthInfo:
                                case AsamDiagCodedType.MinMaxLengthType:
                                    break;
                                default:
                                    break;
                            }

                            // ret becomes true once any field is processed, so an empty code list
                            // returns false. An exception in any field discards that status,
                            // though Result keeps the text already added.
                            ret = true;
                        }
                    }
                }


            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }



        /// <summary>
        /// 数据抠取
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="patterncode"></param>
        /// <returns></returns>
        protected byte[] ExtractDatas(byte[] datas, Patterncode patterncode)
        {
            //首先对数据处理

            //bit长度数
            int bitLength = patterncode.BitLength;
            //可以算出来byte长度数据
            int trueBytelength = bitLength / 8;

            //不能整除的时候 需要特殊处理
            if (bitLength % 8 != 0)
            {
                // The bit path runs only when BitLength is not a whole number of bytes; whole-byte
                // fields keep their bytes unmasked, and BitPos is ignored for them.
                trueBytelength++;

                int BitPos = patterncode.BitPos;
                int BytePos = patterncode.BytePos;
                //先取出一些数据
                datas = datas.Take(trueBytelength).ToArray();
                // The bytes are packed with the first byte lowest, so bit i of fdata is bit i % 8
                // of byte i / 8 whatever the field's ByteOrder; this holds for up to eight bytes.
                long fdata = 0;
                for (int i = 0; i < datas.Length; i++)
                    fdata |= (long)datas[i] << (8 * i);

                // Example: for BitPos 4 and BitLength 4 on the byte 0xAB the mask is 0xF0, masking
                // gives 0xA0, the shift gives 0x0A, and that byte is returned.
                long maskData = 0;
                //抠取mask
                for (int i = BitPos; i < BitPos + patterncode.BitLength; i++)
                {
                    // The mask spans all bytes of the field, counting bits from the lowest byte.
                    maskData += (long)1 << i;
                }

                if (maskData != 0)
                    fdata &= maskData;

                fdata >>= BitPos;

                // BitMask is applied after the shift, so it is relative to bit 0 of the extracted
                // value; a BitMask of 0 means no extra mask.
                if (patterncode.BitMask != 0)
                    fdata &= patterncode.BitMask;

                // Take made a fresh array, so writing the value back, lowest byte first, does not
                // alter the caller's bytes; bytes above the extracted width become zero.
                for (int i = 0; i < datas.Length; i++)
                    datas[i] = (byte)(fdata >> (8 * i));
            }
            else
            {
                //根据bytelength取出操作
                if (trueBytelength != datas.Length)
                {
                    int BytePos = patterncode.BytePos;

                    // When the lengths differ, datas is treated as the whole response and the
                    // field is cut from BytePos; Skip and Take yield fewer bytes, or none, when
                    // the array is too short.
                    datas = datas.Skip(BytePos).Take(trueBytelength).ToArray();
                }
            }
            // On the whole-byte path with matching length the caller's array is returned as it is.
            return datas;
        }

        /// <summary>
        /// 解码转换方式
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="patterncode"></param>
        /// <returns></returns>
        virtual protected string Decode(byte[] datas, Patterncode patterncode)
        {
            // An unmatched data type or encoding returns this empty string.
            string resultStr = "";

            // Two hex digits per byte set the zero-padded width: 16 bits gives format "D4", so 5
            // prints as "0005".
            int byteLength = patterncode.BitLength / 8 * 2;

            // The width counts whole bytes only: a BitLength of 12 gives 12 / 8 * 2 = 2, so "D2".
            string fmt = "D" + byteLength;

            // Extraction runs before any byte-order reversal, so BitPos always counts in the order
            // the bytes arrived.
            datas = ExtractDatas(datas, patterncode);

            //根据数据类型转换数据
            switch (patterncode.DataType)
            {

                // Example: a big-endian 16-bit field 01 02 is reversed to 02 01, padded to 02 01
                // 00 00 and read as 258, printed "0258"; padding after the reversal puts the zeros
                // in the high bytes, and beyond four bytes only the first four are read.
                case AsamBaseDataType.Int32:
                    // A big-endian field is reversed to the little-endian order BitConverter reads.
                    if (patterncode.ByteOrder == ByteOrder.BIG_ENDIAN)
                        Array.Reverse(datas);
                    // A field shorter than 4 bytes is zero-filled up to the 4 bytes BitConverter reads.
                    if (datas.Length < 4)
                        Array.Resize(ref datas, 4);
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        //1补码
                        case AsamEncodingType.OnesComplement:
                            int tmpReuslt = BitConverter.ToInt32(datas, 0);
                            resultStr = tmpReuslt.ToString(fmt);
                            break;

                        //原码
                        case AsamEncodingType.SignMagnitue:
                            resultStr = BitConverter.ToInt32(datas, 0).ToString(fmt);
                            break;
                        //补码
                        case AsamEncodingType.TwosComplement:
                        case AsamEncodingType.None:
                        case AsamEncodingType.BinaryCodedDecinal_UP:
                        default:
                            tmpReuslt = BitConverter.ToInt32(datas, 0);
                            // Default and two's-complement values are printed as read.
                            // BitConverter reads host (little-endian) order and needs at least 4
                            // bytes.
                            resultStr = tmpReuslt.ToString(fmt);
                            break;
                    }
                    break;
                case AsamBaseDataType.UInt32:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        //BCD-P
                        case AsamEncodingType.BinaryCodedDecimal_Packed:
                            // BcdUtils does the BCD conversion on the bytes in their received
                            // order, since only the default path below applies ByteOrder; the
                            // result uses the same zero-padded width.
                            long tmpResult = CaldaRel.Utilities.BcdUtils.ToLong(datas, CaldaRel.Utilities.BcdUtils.BcdType.None);
                            resultStr = tmpResult.ToString(fmt);
                            break;
                        //BCD-UP
                        case AsamEncodingType.BinaryCodedDecinal_UP:
                            tmpResult = CaldaRel.Utilities.BcdUtils.ToLong(datas, CaldaRel.Utilities.BcdUtils.BcdType.BCD_UP);
                            resultStr = tmpResult.ToString(fmt);
                            break;

                        case AsamEncodingType.None:
                        default:
                            if (patterncode.ByteOrder == ByteOrder.BIG_ENDIAN)
                                Array.Reverse(datas);
                            //特别判断一个字节和两个字节的情况
                            if (datas.Length == 1)
                            {
                                // A single byte is printed without the width format, so 5 in an
                                // 8-bit field prints "5", where "D2" would give "05".
                                resultStr = datas[0].ToString();
                            }
                            else if (datas.Length == 2)
                            {
                                // Example: the bytes 34 12 are read low byte first as 0x1234 =
                                // 4660 and printed "4660" with "D4".
                                resultStr = BitConverter.ToUInt16(datas, 0).ToString(fmt);
                            }
                            else
                            {
                                // A field shorter than 4 bytes is zero-filled up to the 4 bytes BitConverter reads.
                                if (datas.Length < 4)
                                    Array.Resize(ref datas, 4);
                                // Three bytes are zero-padded to four; with more than four,
                                // ToUInt32 reads only the first four.
                                resultStr = BitConverter.ToUInt32(datas, 0).ToString(fmt);
                            }


                            break;
                    }
                    break;

                // Byte order is not applied here, so bytes appear as received.
                case AsamBaseDataType.ByteField:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        //BCD-P
                        case AsamEncodingType.BinaryCodedDecimal_Packed:
                            long tmpResult = CaldaRel.Utilities.BcdUtils.ToLong(datas, CaldaRel.Utilities.BcdUtils.BcdType.None);
                            resultStr = tmpResult.ToString(fmt);
                            break;
                        //BCD-UP
                        case AsamEncodingType.BinaryCodedDecinal_UP:
                            tmpResult = CaldaRel.Utilities.BcdUtils.ToLong(datas, CaldaRel.Utilities.BcdUtils.BcdType.BCD_UP);
                            resultStr = tmpResult.ToString(fmt);
                            break;

                        case AsamEncodingType.None:
                        default:
                            // Raw bytes are shown as hyphen-separated hex, for example "0A-FF".
                            resultStr = BitConverter.ToString(datas);
                            // An empty field gives an empty string.
                            break;
                    }
                    break;
                case AsamBaseDataType.Float32:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        default:
                            if (patterncode.ByteOrder == ByteOrder.BIG_ENDIAN)
                                Array.Reverse(datas);
                            // ToSingle needs at least four bytes; fewer make BitConverter throw,
                            // which reaches Unpack's catch.
                            resultStr = BitConverter.ToSingle(datas, 0).ToString();
                            break;
                    }
                    break;
                case AsamBaseDataType.Float64:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        default:
                            if (patterncode.ByteOrder == ByteOrder.BIG_ENDIAN)
                                Array.Reverse(datas);
                            resultStr = BitConverter.ToDouble(datas, 0).ToString();
                            break;
                    }
                    break;
                case AsamBaseDataType.AsciiString:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        case AsamEncodingType.ISO_8859_2:
                            resultStr = System.Text.Encoding.GetEncoding("iso-8859-2").GetString(datas);
                            break;
                        case AsamEncodingType.Windows1252:
                            resultStr = System.Text.Encoding.GetEncoding("Windows-1252").GetString(datas);
                            break;
                        case AsamEncodingType.ISO_8859_1:
                            resultStr = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(datas);
                            break;
                        case AsamEncodingType.None:                          
                        default:
                            // Encoding.Default depends on the runtime: the system ANSI code page
                            // on .NET Framework, UTF-8 on .NET Core and later.
                            resultStr = System.Text.Encoding.Default.GetString(datas);
                            break;
                    }
                    break;
                case AsamBaseDataType.Utf8String:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        case AsamEncodingType.None:
                        default:
                            // Invalid UTF-8 sequences become replacement characters rather than
                            // throwing.
                            resultStr = System.Text.Encoding.UTF8.GetString(datas);
                            break;
                    }
                    break;
                case AsamBaseDataType.Unicode2String:
                    //根据解码参数确定解码细节
                    switch (patterncode.EncodingType)
                    {
                        case AsamEncodingType.None:
                        case AsamEncodingType.Ucs2:
                            // Encoding.Unicode reads UTF-16 little-endian, two bytes per
                            // character, ignoring ByteOrder; encodings other than None and Ucs2
                            // leave the text empty.
                            resultStr = System.Text.Encoding.Unicode.GetString(datas);
                            break;
                    }
                    break;
                // These give an empty value, which Unpack still wraps in the field's prefix and
                // suffix.
                case AsamBaseDataType.None:
                default:
                    break;
            }
            return resultStr;
        }
        #endregion
    }
}
