using System;

namespace CommonLib.CaldaRel.Data
{
    /// <summary>
    /// One ECU_GROUP row: which group an ECU belongs to and how it is reached.
    /// </summary>
    public class EcuGroupData : ICloneable
    {
        public uint EcuID;
        public uint GroupID;
        public uint DisplayOrder;
        public string GroupName = "";
        public string EcuName = "";
        public EcuCommunicationType EcuCommunicationType;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// One GroupDefine row: a group's name, button images and supported functions bit mask.
    /// </summary>
    public class EcuGroupDefineData : ICloneable
    {
        public uint GroupId;
        public uint DisplayOrder;
        public uint FunctionsSupportedDisplayCode;
        public string GroupName = "";
        public string InternalUnpressedBtnImagePathStr = "";
        public string InternalPressedBtnImagePathStr = "";
        public string ExternalUnpressedBtnImagePathStr = "";
        public string ExternalPressedBtnImagePathStr = "";

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// One multi-language row: the text of IdString for an ECU in the chosen language.
    /// </summary>
    public class IcmMultiLangData : ICloneable
    {
        public uint EcuID;
        public string IdString = "";
        public string Value = "";

        public object Clone()
        {
            return MemberwiseClone();
        }

        public void Clear()
        {
            EcuID = 0;
            IdString = "";
            Value = "";
        }
    }
}
